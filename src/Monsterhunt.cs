/*
 * Waits three seconds, then restarts and plays the first child TweenScale and TweenPosition, only
 * if both exist; OnClickEvent loads EventScene.
 */
using System.Collections;
using UnityEngine;

public class Monsterhunt : MonoBehaviour {
	// Use this for initialization
	 public IEnumerator monsterHuntingEventBtnScale()
	 {
		yield return new WaitForSeconds(3.0f);
		
		if( null != GetComponentInChildren<TweenScale>() && null != GetComponentInChildren<TweenPosition>() )
		{
			GetComponentInChildren<TweenScale>().Reset();
			GetComponentInChildren<TweenPosition>().Reset();
			GetComponentInChildren<TweenScale>().Play(true);
			GetComponentInChildren<TweenPosition>().Play(true);
		}
	 }

	void OnClickEvent()
	{
		CommonTools.LoadLevel("EventScene" , true, false ,false);
	}
}
