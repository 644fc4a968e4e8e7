/// <summary>
/// Battle camera measures.
/// </summary>
public static class CameraManager
{
	/// <summary>
	/// Half the screen width in world units at the default zoom (orthographic size 700 on the
	/// 960x640 layout: 700 * 1.5).
	/// </summary>
	public const int CameraHalfWidthDistance = 1050;
}
