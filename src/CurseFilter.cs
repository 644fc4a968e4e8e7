using System.Collections.Generic;

/// <summary>
/// Checks names and texts against the prohibited word list of the game data (Curses.txt),
/// without regard to case.
/// </summary>
public class CurseFilter
{
	List<string> curseWords;

	/// <summary>
	/// font is the font the text will be shown in.
	/// </summary>
	public CurseFilter(UIFont font)
	{
		curseWords = GameDB.instance.LoadCurseWordList();
	}

	/// <summary>
	/// True when the text holds no prohibited word.
	/// </summary>
	public bool FilterCurse(string text)
	{
		string lower = text.ToLower();
		foreach (string word in curseWords)
		{
			if (!string.IsNullOrEmpty(word) && lower.Contains(word))
				return false;
		}
		return true;
	}
}
