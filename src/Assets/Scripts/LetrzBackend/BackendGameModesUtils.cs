/*
 * Reports each backend game mode's traits (multiplayer, turn-based, booster support) and converts
 * modes to and from two-letter codes. Each switch throws for any mode it doesn't list.
 */
using System;

namespace LetrzBackend
{
    public static class BackendGameModesUtils
    {
        public static bool IsMultiplayer(this BackendGameModes mode)
        {
            switch (mode)
            {
                case BackendGameModes.ClassicMultiplayer:
                case BackendGameModes.SelectLettersMultiplayer: return true;
                case BackendGameModes.BlitzSingleplayer: return false;
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Because this negates IsMultiplayer, it throws for the same unlisted modes instead of
        /// returning true.
        /// </summary>
        public static bool IsSingleplayer(this BackendGameModes mode)
        {
            return !mode.IsMultiplayer();
        }

        /// <summary>
        /// Only SelectLettersMultiplayer is turn-based; ClassicMultiplayer is multiplayer but not
        /// turn-based.
        /// </summary>
        public static bool IsTurnBased(this BackendGameModes mode)
        {
            switch (mode)
            {
                case BackendGameModes.SelectLettersMultiplayer: return true;
                case BackendGameModes.ClassicMultiplayer:
                case BackendGameModes.BlitzSingleplayer: return false;
                default: throw new NotImplementedException();
            }
        }

        public static bool AreBoostersSupported(this BackendGameModes mode)
        {
            switch (mode)
            {
                case BackendGameModes.ClassicMultiplayer:
                case BackendGameModes.SelectLettersMultiplayer: return true;
                case BackendGameModes.BlitzSingleplayer: return false;
                default: throw new NotImplementedException();
            }
        }

        public static string ToShortString(this BackendGameModes mode)
        {
            switch (mode)
            {
                case BackendGameModes.ClassicMultiplayer: return "CL";
                case BackendGameModes.SelectLettersMultiplayer: return "SL";
                case BackendGameModes.BlitzSingleplayer: return "BL";
                default: throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Matching ignores case, so "sl" gives SelectLettersMultiplayer. An empty string maps to
        /// ClassicMultiplayer, unlike the language parser, which rejects empty input. Null fails on
        /// ToUpper before the switch.
        /// </summary>
        public static BackendGameModes FromShortString(string abbreviation)
        {
            switch (abbreviation.ToUpper())
            {
                case "":
                case "CL": return BackendGameModes.ClassicMultiplayer;
                case "SL": return BackendGameModes.SelectLettersMultiplayer;
                case "BL": return BackendGameModes.BlitzSingleplayer;
                default: throw new NotSupportedException($"No known match type found with abbreviation {abbreviation}");
            }
        }
    }
}
