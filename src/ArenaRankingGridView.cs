/*
 * Fills a scrolling ranking list with one ArenaRankingItem per ArenaRankerInfo and manages its
 * layout. Init clears old items before adding new ones. Update activates only the children near
 * the visible area of the parent panel's clip range. The parent must carry a UIPanel and a
 * UIDraggablePanel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArenaRankingGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	public void Init(List<ArenaRankerInfo> list)
	{
		this.Clear();

		foreach(var info in list)
		{
			GameObject gridItem = CommonTools.AddChild(this.gameObject, gridItemPrefab);
			ArenaRankingItem item = gridItem.GetComponent<ArenaRankingItem>();
			item.Init(info);
		}
	}

	void Start()
	{
		// Puts the scroll back at its start once the grid exists.
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	public void Clear()
	{
		ArenaRankingItem[] rankingItems = this.gameObject.GetComponentsInChildren<ArenaRankingItem>(true);
		foreach(var item in rankingItems)
		{
			NGUITools.Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// The grid is re-laid out right after the destroy so the remaining rows close the gap.
	/// </summary>
	public void DeleteGridItem(GameObject go)
	{
		NGUITools.Destroy(go);
		this.gameObject.GetComponent<UIGrid>().Reposition();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	/// <summary>
	/// A child stays active while its Y offset from the panel is within three clip heights; with a
	/// 400 clip height, rows more than 1200 away are turned off.
	/// </summary>
	void Update()
	{
		var panelPos = transform.parent.transform.localPosition;
		var panelPosY = panelPos.y;

		var clipSize = (int)(transform.parent.GetComponent<UIPanel>().clipRange.w);
		GameObject SpecificCharacterSlot = null;
		var ViewableHeight = clipSize * 3;
		
		for (int i = 0; i < transform.childCount; i++)
		{
			SpecificCharacterSlot = transform.GetChild(i).gameObject;
			var slotPosY = System.Math.Abs(SpecificCharacterSlot.transform.localPosition.y + panelPosY); /// 슬롯과 뷰포트의 Y 좌표 차이
			if (slotPosY <= ViewableHeight)
			{
				SpecificCharacterSlot.SetActive(true);			
			}
			else
			{
				SpecificCharacterSlot.SetActive(false);
			}
		}		
	}

	public void ResetPosition()
	{
		this.gameObject.GetComponent<UIGrid>().Reposition();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

}
