using UnityEngine;

/// <summary>
/// Turns the object around its local axes while enabled.
/// </summary>
public class Spin : MonoBehaviour
{
	/// <summary>
	/// Turns per second around x, y and z.
	/// </summary>
	public Vector3 rotationsPerSecond = new Vector3(0f, 0f, 0.1f);

	void Update()
	{
		transform.localRotation = transform.localRotation * Quaternion.Euler(rotationsPerSecond * 360f * Time.deltaTime);
	}
}
