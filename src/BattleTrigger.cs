/*
 * Plays a scripted sequence of actions on its own GameObject. On Start it registers with
 * BattleController, if one exists. Each StartAction call runs the Action array once in a coroutine
 * and uses up one of actionCount. When the count reaches zero, triggerType becomes None. Inside a
 * run, the actions go one per frame in array order, and a WaitForSeconds entry holds back
 * everything after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;


using UnityEngine;

public class BattleTrigger : MonoBehaviour {

	public enum TriggerType
	{
		None,
		ActorDie,
		TurnStart,
		OnZone
	}
	
	public enum ActionType
	{
		None,
		WaitForSeconds,
		CameraFocus,
		TweenPosition,
		TweenAlpha,
		TweenScale,
		Active,
		EnableCollider,
		EnableRenderer,
		Win,
		Tk2dTweenAlpha,
		PlayEffect,
	}
	
	
	[System.Serializable]
    public class Action
    {
        public ActionType   type;
        /// <summary>
        /// Read as a switch by most actions: a value above 0 means play forward or enable, and 0 or
        /// below means reverse or disable. WaitForSeconds reads it as a duration.
        /// </summary>
        public float        value;
		/// <summary>
		/// Only PlayEffect reads this, as the effect name.
		/// </summary>
		public string		value_str = string.Empty;
	}

	public TriggerType		triggerType;
	public GameObject		triggerObj;
	public int				triggerValue;
	public Action[]			actions;
	/// <summary>
	/// For example, with the default of 1, the first StartAction plays the sequence and then sets
	/// triggerType to None.
	/// </summary>
	public int				actionCount = 1;
	
	/// <summary>
	/// The action index is reset at the start of each run, so every StartAction plays the actions
	/// from the first one.
	/// </summary>
	int		index = 0;
	
	void Start()
	{
		if (BattleController.instance != null)
			BattleController.instance.AddTrigger(this);
	}
	
	//action count만큼만 반복 가능.
	public void StartAction()
	{			
		StartCoroutine (DoAction ());
		
		// The coroutine has already started, so the run that uses up the last count still plays in
		// full.
		actionCount--;
		if (actionCount <= 0)
			triggerType = TriggerType.None;
	}
	
	IEnumerator DoAction()
	{
	    float actionValue = 0;
	    string actionValueStr = string.Empty;
		index = 0;
		while (index < actions.Length) {
		    actionValue = actions [index].value;
		    actionValueStr = actions [index].value_str;
			// Action types with no case here do nothing but still take their one-frame step.
			switch (actions [index].type) {
				case ActionType.TweenPosition:
				{
					TweenPosition twPos = GetComponent<TweenPosition>();
					if (twPos)
						twPos.Play(actionValue > 0 ? true : false);
				}
				break;
				case ActionType.TweenAlpha:
				{
					TweenAlpha twAlpha = GetComponent<TweenAlpha>();
					if (twAlpha)
						twAlpha.Play(actionValue > 0 ? true : false);
				}
				break;
				case ActionType.TweenScale:
				{
					TweenScale twScale = GetComponent<TweenScale>();
					if (twScale)
						twScale.Play(actionValue > 0 ? true : false);
				}
				break;
				case ActionType.WaitForSeconds:
				{
					yield return new WaitForSeconds(actionValue);
				}
				break;
				case ActionType.CameraFocus:
				{
					if (BattleController.instance != null)
						BattleController.instance.battleCamera.ChaseTransform(transform, true);
				}		
				break;
				case ActionType.Active:
				{
					gameObject.SetActive(actionValue > 0 ? true : false);
				}
				break;
				case ActionType.EnableCollider:
				{
					collider.enabled = actionValue > 0 ? true : false;
				}
				break;
				case ActionType.EnableRenderer:
				{
					renderer.enabled = actionValue > 0 ? true : false;
				}
				break;
				case ActionType.Tk2dTweenAlpha:
				{
					tk2dTweenAlpha tk2dTwAlpha = GetComponent<tk2dTweenAlpha>();
					if (tk2dTwAlpha)
						tk2dTwAlpha.Play(actionValue > 0 ? true : false);				
				}
				break;
				case ActionType.PlayEffect:
			    {
			        EffectManager.PlayFxEffect(actionValueStr, transform, new Vector3(0, 0, 0), true);
                }
                break;				
			}
			index++;
			// Yielding here spreads the actions over frames, so even zero-wait actions never all
			// happen in one frame.
			yield return null;
		}
	}
}
