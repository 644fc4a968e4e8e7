/*
 * Create makes a named GameObject that carries this component, which passes that GameObject to
 * DontDestroyableOnLoad.Join in Awake.
 */
using UnityEngine;

public class FFDeviceTokenListener : MonoBehaviour
{
	public static void Create()
	{
		new GameObject("FFDeviceTokenListener").AddComponent<FFDeviceTokenListener >();
	}

	void Awake()
	{
		DontDestroyableOnLoad.Join(gameObject);
	}
}
