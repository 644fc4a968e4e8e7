using UnityEngine;

/// <summary>
/// Remembers the object this script is attached to as the root for HUD entries.
/// </summary>

[AddComponentMenu("NGUI/Examples/HUD Root")]
public class HUDRoot : MonoBehaviour
{
	static public GameObject go;

	void Awake ()
	{
		// The last HUDRoot to wake becomes the shared root.
		go = gameObject;
	}
}
