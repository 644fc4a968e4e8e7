/*
 * Lists rule texts as grid items and lays them out with a vertical layout. Each frame, it
 * deactivates items far from the scroll position, in the same way as the reward grid.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ArenaRuleGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	public void Init(List<string> list)
	{
		Clear();

		// Reverses the caller's list in place, so the caller sees the changed order too, and the
		// items are added last key first.
		list.Reverse();
		foreach(string s in list)
		{
			GameObject gridItemObj = CommonTools.AddChild(gameObject, gridItemPrefab, true);
			ArenaRuleItem item = gridItemObj.GetComponent<ArenaRuleItem>();
			item.Init(Localization.instance.Get(s));
            // Each item is named after its localization key.
            gridItemObj.name = s;
		}
	}

	private void Start()
	{
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        GetComponent<VerticalLayout>().Reposition();
		// Lays out once now, and a second layout pass runs 0.1 seconds later through the coroutine
		// below.
		StartCoroutine(Reposition());
	}

    private System.Collections.IEnumerator Reposition()
    {
        yield return new WaitForSeconds(0.1f);
        
        GetComponent<VerticalLayout>().Reposition();
    }

	public void Clear()
	{
		ArenaRuleItem[] slots = gameObject.GetComponentsInChildren<ArenaRuleItem>(true);
		foreach(ArenaRuleItem s in slots) NGUITools.Destroy(s.gameObject);
	}

	public void DeleteGridItem(GameObject go)
	{
		NGUITools.Destroy(go);
		gameObject.GetComponent<UIGrid>().Reposition();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        GetComponent<VerticalLayout>().Reposition();
	}

	void Update()
	{
		Vector3 panelLocalPos = transform.parent.transform.localPosition;
		float oriy = panelLocalPos.y;
		
		// Uses the same cutoff as the reward grid: three times the clip height, measured from the
		// scroll offset.
		int panelYMax = (int)transform.parent.GetComponent<UIPanel>().clipRange.w * 3;
		
		GameObject child = null;
		
		for (int i = 0;i < transform.childCount;i++)
		{
			child = transform.GetChild(i).gameObject;
			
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
    
    /// <summary>
    /// Repositions the grid, resets the scroll, then reapplies the vertical layout, in that order.
    /// </summary>
    public void ResetPosition()
    {
        gameObject.GetComponent<UIGrid>().Reposition();
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
        GetComponent<VerticalLayout>().Reposition();
    }
    
    /// <summary>
    /// Opens the rule popup with eight entries under the ranking popup title.
    /// </summary>
    private void OnHelpButtonClick()
    {
        ArenaRolePopup.Show("ARENA_RANKING_POPUP_TITLE", "ARENA_RULE_DESC_", 8);
    }
}
