/*
 * Lists the event's rank rewards from GameDB as one row per entry under grid, then repositions the
 * grid. OnClose destroys the whole panel.
 */
using UnityEngine;

public class CustomEventRankingRewardList : MonoBehaviour {
	
	public UIGrid grid;
	public GameObject templateListItem;
	
	public void Initialize()
	{
		System.Collections.Generic.List<GameDB.CustomEventRankReward> ranklist = GameDB.instance.GetCustomEventRankReward();
		
		for(int i = 0; i < ranklist.Count; ++i)
		{
			GameObject newObject = CommonTools.AddChild(grid.gameObject, templateListItem);
			newObject.GetComponent<CustomEventRankingRewardListItem>().SetItem(ranklist[i]);
		}
		
		grid.Reposition();
	}

	public void OnClose()  { NGUITools.Destroy(gameObject); }
}
