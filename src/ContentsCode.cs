/// <summary>
/// Codes of the game's contents.
/// </summary>
public static class ContentsCode
{
	/// <summary>
	/// Discover shortcut and lock types (GameDB.DiscoverTbl.contents_type).
	/// </summary>
	public enum GameMode
	{
		PVE = 1,
		CAMPAIGN = 2,
		PVP = 3,
		RANDOM = 4,
		SUMMONSTONE = 5,
		GUILD_EXPLORE = 7,
		ARENA = 8
	}
}
