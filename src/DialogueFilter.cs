using System.Text.RegularExpressions;

/// <summary>
/// Cleans dialogue text before it is shown: each filtered word, matched as a whole word and
/// case-insensitively, is replaced by asterisks of the same length.
/// </summary>
public class DialogueFilter
{
	private static readonly string[] FILTERED_WORDS = { "damn", "crap", "bastard" };

	private static DialogueFilter _instance = null;
	public static DialogueFilter Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DialogueFilter();
			}
			return _instance;
		}
	}

	private Regex _filterRegex;

	private DialogueFilter()
	{
		_filterRegex = new Regex(@"\b(" + string.Join("|", FILTERED_WORDS) + @")\b", RegexOptions.IgnoreCase);
	}

	public string FilterDialogue(string dialogue)
	{
		if (string.IsNullOrEmpty(dialogue))
		{
			return dialogue;
		}
		return _filterRegex.Replace(dialogue, match => new string('*', match.Length));
	}
}
