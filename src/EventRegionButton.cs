/*
 * Clicking the button loads the EventDungeon scene; Init does nothing.
 */
using UnityEngine;

public class EventRegionButton : MonoBehaviour 
{
	
	public void Init()
	{
	}

	void OnClick()
	{
		CommonTools.LoadLevel("EventDungeon");
	}
}
