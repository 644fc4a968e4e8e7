/// <summary>
/// Codes shared with the server.
/// </summary>
public static class CommonDB
{
	/// <summary>
	/// What pays for a revival in battle (RevivalByCrystal's type).
	/// </summary>
	public enum Revival_Type
	{
		ResurrectionStone = 1,
		Crystal = 2
	}
}
