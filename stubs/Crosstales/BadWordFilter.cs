// Stands in for the Crosstales "Bad Word Filter" asset (Crosstales.BadWord): MultiManager.ReplaceAll with the bad-word manager.
// Each source name is a word list in this folder (<source>.txt, one word a line, # a comment); sources without a list are skipped.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Crosstales.BadWord
{
	[Flags]
	public enum ManagerMask
	{
		BadWord = 1
	}

	public static class MultiManager
	{
		private static readonly Dictionary<string, Regex> sources = new Dictionary<string, Regex>();

		/// <summary>
		/// Replaces every whole word found in the sources' lists by one '*' per character, ignoring case.
		/// </summary>
		public static string ReplaceAll(string text, ManagerMask mask, string[] sourceNames)
		{
			if (string.IsNullOrEmpty(text) || (mask & ManagerMask.BadWord) == 0)
			{
				return text;
			}
			foreach (string name in sourceNames)
			{
				Regex words = Source(name);
				if (words != null)
				{
					text = words.Replace(text, m => new string('*', m.Length));
				}
			}
			return text;
		}

		private static Regex Source(string name)
		{
			lock (sources)
			{
				Regex words;
				if (!sources.TryGetValue(name, out words))
				{
					string path = Path.Combine(AppContext.BaseDirectory, "stubs", "Crosstales", name + ".txt");
					List<string> list = new List<string>();
					if (File.Exists(path))
					{
						foreach (string line in File.ReadAllLines(path))
						{
							if (line.Trim().Length > 0 && !line.StartsWith("#"))
							{
								list.Add(Regex.Escape(line.Trim()));
							}
						}
					}
					words = list.Count == 0 ? null : new Regex(@"\b(" + string.Join("|", list) + @")\b", RegexOptions.IgnoreCase);
					sources[name] = words;
				}
				return words;
			}
		}
	}
}
