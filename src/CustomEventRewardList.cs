/*
 * Lists custom event score rewards as grid items copied from a template, one per dictionary entry,
 * and on close runs the stored refresh callback before destroying itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomEventRewardList : MonoBehaviour
{
	public UIGrid grid;
	public GameObject templateListItem;
	
	public void Initialize(delegateRefresh callback)
	{
		Dictionary<int, GameDB.CustomEventScoreReward> customeventScoreReward = GameDB.instance.GetCustomEventScoreReward();
		
		foreach(KeyValuePair<int, GameDB.CustomEventScoreReward> e in customeventScoreReward)
		{
			GameObject addChild = CommonTools.AddChild(grid.gameObject, templateListItem, true);
			
			addChild.GetComponent<CustomEventRewardListItem>().SetItem (e.Value);
		}

		// Lays out the newly added children in the grid.
		grid.Reposition();
		
		_delegateRefresh = callback;
	}
	
	public void OnClose()
	{
		if (_delegateRefresh != null)
			_delegateRefresh();
		
		NGUITools.Destroy(this.gameObject);
	}
	
	private delegateRefresh _delegateRefresh;
	
	public delegate void delegateRefresh();
}
