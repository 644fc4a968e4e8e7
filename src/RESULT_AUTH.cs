/// <summary>
/// Result of answering a guild join request (RESULT_JOIN).
/// </summary>
public enum RESULT_AUTH
{
	SUCCESS = 1
}
