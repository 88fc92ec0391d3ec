// Stand-in for Inter Illusion's I2 Localization (I2.Loc; outside code, not rebuilt): a small working replacement.
// Terms come from AppContext.BaseDirectory/Resources/I2Languages.csv (RFC-4180): header "Key,<Language> [<code>],…",
// then one line a term. The languages are enabled; the current one starts as the first column ("English").
// A term the file lacks (or an empty cell) translates to null, as the callers' fallbacks expect
// (BackendError.GetLocalizedMessage, FacebookUtility and FriendsMenuManager test IsNullOrEmpty and try the next term).
// Host: LocalizationManager.CurrentLanguage = "English" resets the language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	public class LanguageData
	{
		public string Name, Code;
		public bool IsEnabled() { return true; }
	}

	public class LanguageSource
	{
		public List<LanguageData> mLanguages = new List<LanguageData>();
		internal Dictionary<string, string[]> mTerms = new Dictionary<string, string[]>();
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class TermsPopup : Attribute
	{
		public TermsPopup(string filter = null) { }
	}

	public static class LocalizationManager
	{
		static List<LanguageSource> sources;
		static string currentLanguage;

		public static List<LanguageSource> Sources
		{
			get
			{
				if (sources == null)
				{
					sources = new List<LanguageSource>();
					string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
					if (File.Exists(path))
						sources.Add(Load(File.ReadAllText(path)));
				}
				return sources;
			}
		}

		public static string CurrentLanguage
		{
			get
			{
				if (currentLanguage == null && Sources.Count > 0 && Sources[0].mLanguages.Count > 0)
					currentLanguage = Sources[0].mLanguages[0].Name;
				return currentLanguage;
			}
			set { if (Find(value, false) != null) currentLanguage = value; }
		}

		public static string CurrentLanguageCode { get { return Find(CurrentLanguage, false)?.Code; } }

		public static string GetLanguageFromCode(string Code, bool exactMatch = true)
		{
			return Find(Code, true, exactMatch)?.Name;
		}

		public static string GetTranslation(string Term)
		{
			return Translate(Term, CurrentLanguage);
		}

		public static string GetTermTranslation(string Term, bool FixForRTL, int maxLineLengthForRTL, bool ignoreRTLnumbers,
			bool applyParameters, GameObject localParametersRoot, string overrideLanguage)
		{
			return Translate(Term, overrideLanguage ?? CurrentLanguage);
		}

		static string Translate(string term, string language)
		{
			foreach (var source in Sources)
			{
				int i = source.mLanguages.FindIndex(l => l.Name == language);
				if (i >= 0 && term != null && source.mTerms.TryGetValue(term, out var row) && !string.IsNullOrEmpty(row[i]))
					return row[i];
			}
			return null;
		}

		static LanguageData Find(string key, bool byCode, bool exact = true)
		{
			if (string.IsNullOrEmpty(key))
				return null;
			foreach (var source in Sources)
				foreach (var lang in source.mLanguages)
				{
					string v = byCode ? lang.Code : lang.Name;
					if (v == key || (!exact && byCode && key.Length >= 2 && string.Equals(v, key.Substring(0, 2), StringComparison.OrdinalIgnoreCase)))
						return lang;
				}
			return null;
		}

		static LanguageSource Load(string text)
		{
			var source = new LanguageSource();
			var rows = ParseCsv(text);
			if (rows.Count == 0)
				return source;
			for (int c = 1; c < rows[0].Count; c++)
			{
				string h = rows[0][c].Trim();
				int b = h.IndexOf('[');
				source.mLanguages.Add(b < 0 ? new LanguageData { Name = h, Code = h }
					: new LanguageData { Name = h.Substring(0, b).Trim(), Code = h.Substring(b + 1).TrimEnd(']', ' ') });
			}
			for (int r = 1; r < rows.Count; r++)
			{
				if (string.IsNullOrEmpty(rows[r][0]))
					continue;
				var row = new string[source.mLanguages.Count];
				for (int c = 0; c < row.Length; c++)
					row[c] = c + 1 < rows[r].Count ? rows[r][c + 1] : null;
				source.mTerms[rows[r][0]] = row;
			}
			return source;
		}

		// RFC-4180: fields split by commas, records by CRLF/LF; a quoted field may hold commas, line breaks and "" for a quote.
		static List<List<string>> ParseCsv(string text)
		{
			var rows = new List<List<string>>();
			var row = new List<string>();
			var field = new StringBuilder();
			bool quoted = false, any = false;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (quoted)
				{
					if (ch != '"') field.Append(ch);
					else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); i++; }
					else quoted = false;
				}
				else if (ch == '"') { quoted = true; any = true; }
				else if (ch == ',') { row.Add(field.ToString()); field.Clear(); any = true; }
				else if (ch == '\n' || ch == '\r')
				{
					if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
					if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
					row = new List<string>(); field.Clear(); any = false;
				}
				else { field.Append(ch); any = true; }
			}
			if (any || field.Length > 0) { row.Add(field.ToString()); rows.Add(row); }
			return rows;
		}
	}
}
