/// <summary>
/// Codes of the ultimate skill table.
/// </summary>
public static class UltimateSkillTool
{
	/// <summary>
	/// What an ultimate skill's status effect does to its target.
	/// </summary>
	public enum ACTValueActionType
	{
		Buff = 1
	}
}
