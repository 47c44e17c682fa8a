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
	static string _language;
	static int _languageIndex;

	// The selected language; until one is chosen, the first column of the file.
	public static string language
	{
		get
		{
			EnsureLoaded();
			if (_language == null && _languages.Count > 0)
				return _languages[0];
			return _language;
		}
		set
		{
			EnsureLoaded();
			int index = _languages.IndexOf(value);
			// A language the file does not have leaves the selection as it was.
			if (index < 0)
				return;
			_language = value;
			_languageIndex = index;
		}
	}

	public static string Get(string key)
	{
		EnsureLoaded();
		string[] texts;
		if (key != null && _dictionary.TryGetValue(key, out texts) && _languageIndex < texts.Length && !string.IsNullOrEmpty(texts[_languageIndex]))
			return texts[_languageIndex];
		return key;
	}

	// merge keeps what was loaded before and lays the new rows over it, matching languages by name.
	public static bool LoadCSV(TextAsset asset, bool merge)
	{
		List<List<string>> rows = ReadCSV(asset.text);
		if (rows.Count == 0)
			return false;
		_loaded = true;
		if (!merge)
		{
			_languages.Clear();
			_dictionary.Clear();
		}

		List<string> header = rows[0];
		int[] columns = new int[header.Count];
		for (int c = 1; c < header.Count; ++c)
		{
			columns[c] = _languages.IndexOf(header[c]);
			if (columns[c] < 0)
			{
				_languages.Add(header[c]);
				columns[c] = _languages.Count - 1;
			}
		}

		for (int r = 1; r < rows.Count; ++r)
		{
			List<string> row = rows[r];
			if (row.Count == 0 || string.IsNullOrEmpty(row[0]))
				continue;
			string[] texts;
			if (!_dictionary.TryGetValue(row[0], out texts))
				texts = new string[0];
			if (texts.Length < _languages.Count)
				Array.Resize(ref texts, _languages.Count);
			for (int c = 1; c < row.Count && c < header.Count; ++c)
				texts[columns[c]] = row[c].Replace("\\n", "\n");
			_dictionary[row[0]] = texts;
		}
		// The chosen language stays chosen if the new file has it.
		_languageIndex = _language != null ? _languages.IndexOf(_language) : 0;
		if (_languageIndex < 0)
		{
			_language = null;
			_languageIndex = 0;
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
