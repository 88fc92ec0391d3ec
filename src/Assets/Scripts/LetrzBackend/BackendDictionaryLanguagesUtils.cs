/*
 * Converts dictionary languages between enum values and two-letter codes, and looks up their
 * display names. The support checks reuse these converters and treat a thrown exception as "not
 * supported".
 */
using System;
// ReSharper disable StringLiteralTypo

namespace LetrzBackend
{
    public static class BackendDictionaryLanguagesUtils
    {
        /// <summary>
        /// Matching ignores case, so "nl" and "NL" both give Dutch; null, empty or any other code
        /// throws NotSupportedException.
        /// </summary>
        public static BackendDictionaryLanguages FromShortString(string abbr)
        {
            if (string.IsNullOrEmpty(abbr))
            {
                throw new NotSupportedException(abbr);
            }

            switch (abbr.ToUpper())
            {
                case "NL": return BackendDictionaryLanguages.Dutch;
                case "EN": return BackendDictionaryLanguages.English;
                default: throw new NotSupportedException(abbr);
            }
        }

        public static string ToShortString(this BackendDictionaryLanguages lang)
        {
            switch (lang)
            {
                case BackendDictionaryLanguages.Dutch: return "NL";
                case BackendDictionaryLanguages.English: return "EN";
                default: throw new NotSupportedException(lang.ToString());
            }
        }

        public static string ToLocalizedString(this BackendDictionaryLanguages lang)
        {
            // The key is built from the enum member name, so Dutch looks up "Dictionaries/Dutch".
            return I2.Loc.LocalizationManager.GetTranslation("Dictionaries/" + lang);
        }

        public static bool IsSupported(this BackendDictionaryLanguages lang)
        {
            // The IsDefined check runs first, so an out-of-range value returns false instead of
            // reaching ToShortString's throwing default branch.
            return Enum.IsDefined(typeof(BackendDictionaryLanguages), lang) && IsSupported(ToShortString(lang));
        }

        /// <summary>
        /// Any exception from the parse, including the one for null or empty input, becomes false.
        /// </summary>
        public static bool IsSupported(string abbr)
        {
            try
            {
                FromShortString(abbr);

                return true;
            }
            catch { }

            return false;
        }
    }
}
