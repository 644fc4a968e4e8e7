using UnityEngine;

/// <summary>
/// Component with empty Start and Update methods; it does nothing.
/// </summary>
public class PVPWarBaseSelectUI : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
