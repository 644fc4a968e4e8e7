using UnityEngine;

/// <summary>
/// Has no behaviour of its own; Awake and Start are empty.
/// </summary>
public class EventNoticeText : MonoBehaviour 
{
	void Awake () 
	{
	}
	
	// Use this for initialization
	void Start () 
	{
	}
}
