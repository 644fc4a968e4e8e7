/*
 * Holds reward slots as children of a UIGrid inside a clipped, draggable panel. addGridItem
 * instantiates the prefab and initializes the slot with a type; Clear destroys every slot;
 * DeleteGridItem removes one, re-lays out the grid and resets the scroll. Each frame Update turns
 * off children far from the visible area.
 */
using UnityEngine;

public class MainmenuRewardGridView : MonoBehaviour
{	
	public GameObject gridItemPrefab;

	
	public MainmenuRewardGridView()
	{
	}
	
	public MainmenuRewardSlot addGridItem( MainmenuRewardSlot.MainmenuRewardType rewardType )
	{
		MainmenuRewardSlot mainmenuRewardSlot = CommonTools.AddChild(gameObject , gridItemPrefab  , false).GetComponent<MainmenuRewardSlot>();

		mainmenuRewardSlot.Initialize(rewardType);
		
		return mainmenuRewardSlot;
	}

	public void Clear()
	{
		// Passing true includes inactive slots, so rows hidden by Update are cleared too.
		MainmenuRewardSlot[] slots = gameObject.GetComponentsInChildren<MainmenuRewardSlot>( true );
		
		foreach( MainmenuRewardSlot slot in slots )
		{
			NGUITools.Destroy( slot.gameObject );
		}
	}
	
	public void DeleteGridItem(  GameObject go )
	{
		NGUITools.Destroy( go );
		gameObject.GetComponent<UIGrid>().Reposition();

		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	void Update () {
		float panelPos = transform.parent.transform.localPosition.y;

		// The range is three times the clip height, e.g. a clip height of 400
		// keeps rows within 1200 units active.
		int activeRange = (int)transform.parent.GetComponent<UIPanel>().clipRange.w *3;
		GameObject childGo = null;

		for( int i = 0 ; i < transform.childCount; i++ )
		{
			childGo = transform.GetChild(i).gameObject;
			// The child's y plus the panel's y is its distance from view, e.g. a child at -500 in
			// a panel at 200 is 300 away.
			float height_gap = System.Math.Abs(childGo.transform.localPosition.y + panelPos);
			if(height_gap <= activeRange)
			{
				childGo.SetActive(true);
			}
			else
			{
				childGo.SetActive(false);
			}
		}
	}
}
