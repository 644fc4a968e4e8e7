using UnityEngine;

/// <summary>
/// Closes itself by destroying its own GameObject.
/// </summary>
public class Helphighscore : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{

	}

	void CloseHelp()
	{
		Destroy(gameObject);
	}
}
