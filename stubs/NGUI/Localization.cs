// Stand-in for NGUI's Localization (NGUI UI plug-in, not available here): texts by key from a CSV
// whose header is KEY,<language>,<language>...; one column per language. Loads
// Resources/Localization.csv on first use unless LoadCSV was called; a missing text gives the key.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class Localization
{
	static List<string> _languages = new List<string>();
	static Dictionary<string, string[]> _dictionary = new Dictionary<string, string[]>();
	static bool _loaded;
	// The selected language, kept in PlayerPrefs "Language" as NGUI does; until one is chosen, the
	// first column of the file.
	public static string language
	{
		get
		{
			EnsureLoaded();
			string saved = PlayerPrefs.GetString("Language", "");
			if (_languages.Contains(saved))
				return saved;
			return _languages.Count > 0 ? _languages[0] : null;
		}
		set
		{
			EnsureLoaded();
			// A language the file does not have leaves the selection as it was.
			if (_languages.Contains(value))
				PlayerPrefs.SetString("Language", value);
		}
	}

	public static string Get(string key)
	{
		EnsureLoaded();
		string[] texts;
		int index = Math.Max(0, _languages.IndexOf(language));
		if (key != null && _dictionary.TryGetValue(key, out texts) && index < texts.Length && !string.IsNullOrEmpty(texts[index]))
			return texts[index];
		return key;
	}

	// Each load replaces what was loaded before; the game only loads with merge false.
	public static bool LoadCSV(TextAsset asset, bool merge)
	{
		List<List<string>> rows = ReadCSV(asset.text);
		if (rows.Count == 0)
			return false;
		_loaded = true;
		_languages = rows[0].GetRange(1, rows[0].Count - 1);
		_dictionary.Clear();

		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
				continue;
			string[] texts = new string[_languages.Count];
			for (int c = 1; c < row.Count && c <= _languages.Count; ++c)
				texts[c - 1] = row[c].Replace("\\n", "\n");
			_dictionary[row[0]] = texts;
		}
		return true;
	}

	static void EnsureLoaded()
	{
		if (_loaded)
			return;
		TextAsset asset = Resources.Load<TextAsset>("Localization");
		if (asset != null)
			LoadCSV(asset, false);
	}

	// Fields may be quoted; quoted fields hold commas, line breaks and doubled quotes.
	static List<List<string>> ReadCSV(string text)
	{
		List<List<string>> rows = new List<List<string>>();
		List<string> row = new List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		for (int i = 0; i < text.Length; ++i)
		{
			char ch = text[i];
			if (quoted)
			{
				if (ch == '"' && i + 1 < text.Length && text[i + 1] == '"')
				{
					field.Append('"');
					++i;
				}
				else if (ch == '"')
					quoted = false;
				else
					field.Append(ch);
			}
			else if (ch == '"')
				quoted = true;
			else if (ch == ',')
			{
				row.Add(field.ToString());
				field.Length = 0;
			}
			else if (ch == '\n' || ch == '\r')
			{
				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					++i;
				row.Add(field.ToString());
				field.Length = 0;
				if (row.Count > 1 || row[0].Length > 0)
					rows.Add(row);
				row = new List<string>();
			}
			else
				field.Append(ch);
		}
		row.Add(field.ToString());
		if (row.Count > 1 || row[0].Length > 0)
			rows.Add(row);
		return rows;
	}
}
