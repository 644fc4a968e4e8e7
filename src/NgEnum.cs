using UnityEngine;

/// <summary>
/// 자주 사용하는 enum, struct 등에 대한 모음
/// </summary>
public class NgEnum 
{
    public enum AXIS { X, Y, Z }
    public enum TRANSFORM { POSITION, ROTATION, SCALE };
    public static string[] m_TextureSizeStrings = 
	{
	    "32", "64", "128", "256", "512", "1024", "2048", "4096"
	};

    /// <summary>
    /// Matches m_TextureSizeStrings index for index, e.g. entry 3 is 256 in both.
    /// </summary>
    public static int[] m_TextureSizeIntters = 
	{
	    32, 64, 128, 256, 512, 1024, 2048, 4096
	};
}
