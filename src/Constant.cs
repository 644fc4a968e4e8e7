/// <summary>
/// Codes of the server's event data.
/// </summary>
public static class Constant
{
	/// <summary>
	/// Fever event types: COMMON gives bonus exp, silver and honor; type 1 is the buff fever
	/// (BuffInfo).
	/// </summary>
	public enum FEVER_TYPE
	{
		COMMON = 0
	}
}
