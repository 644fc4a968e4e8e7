using UnityEngine;

/// <summary>
/// Mirrors the 2D battle camera's position and orthographic size each frame.
/// </summary>
public class BattleCamera3D : MonoBehaviour
{

	
	
	/// <summary>
	/// Sets the camera.
	/// </summary>
	/// <param name='cam'>
	/// Camera.
	/// </param>
	public void SetCamera(BattleCamera cam)
	{
	}
	
	public void UpdateInfo(Vector3 pos, float orthographicSize)
	{
		transform.position = pos;
		camera.orthographicSize = orthographicSize;
	}
}
