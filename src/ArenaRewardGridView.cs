/*
 * Builds the arena reward table grid with one item per reward entry from game data. Each frame, it
 * turns children on or off by their distance from the panel's scroll offset.
 */
using UnityEngine;
using System;

public class ArenaRewardGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	public void Init()
	{
		Clear();
		
		foreach(GameDB.ArenaRewardInfo info in GameDB.instance.GetArenaRewardList())
		{
			GameObject gridItemObj	= CommonTools.AddChild(gameObject, gridItemPrefab, true);
			ArenaRewardInfoItem item	= gridItemObj.GetComponent<ArenaRewardInfoItem>();
			item.Init(info);
		}
	}

	private void Start()
	{
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	public void Clear()
	{
		ArenaRewardInfoItem[] slots = gameObject.GetComponentsInChildren<ArenaRewardInfoItem>(true);
		foreach(ArenaRewardInfoItem s in slots) NGUITools.Destroy(s.gameObject);
	}

	public void DeleteGridItem(GameObject go)
	{
		NGUITools.Destroy(go);
		gameObject.GetComponent<UIGrid>().Reposition();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	void Update()
	{
		Vector3 panelLocalPos = transform.parent.transform.localPosition;
		float oriy = panelLocalPos.y;
		
		// Rows farther than three times the clip height are deactivated; with a clip height of
		// 200, the cutoff is 600 units.
		int panelYMax = (int)transform.parent.GetComponent<UIPanel>().clipRange.w * 3;
		
		GameObject child = null;
		
		for (int i = 0;i < transform.childCount;i++)
		{
			child = transform.GetChild(i).gameObject;
			
			// Adding the panel's y to the child's y gives the row's offset from the panel's scroll
			// position.
			float childY = Math.Abs(child.transform.localPosition.y + oriy);
			
			if ( childY <= panelYMax)
			{
				child.SetActive(true);
			}
			else
			{
				child.SetActive(false);
			}
		}
	}
}
