/*
 * Builds and removes the character items of the guild dungeon arrange grid and each frame turns
 * off the children far from the view. addGridItem links each new item to the panel before giving
 * it its character data, and Clear and Destroy reset the parent draggable panel, which must have a
 * UIDraggablePanel.
 */
using UnityEngine;
using System;

public class GuildDungeonCharacterGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	public GuildDungeonArrangeUnitPanel panel;
	
	public GuildDungeonUnitInvenItem addGridItem(UserDB.UserOwnedCharacter info, Guild.GuildDungeonCharacterInfo dungeonCharacter = null)
	{
		// The panel is set before SetInfo, so the item already knows its panel when it receives
		// its data.
		GuildDungeonUnitInvenItem newItem = (CommonTools.AddChild(gameObject, gridItemPrefab) as GameObject).GetComponent<GuildDungeonUnitInvenItem>();

		newItem.SetPanel(panel);
		newItem.SetInfo(info, dungeonCharacter);

		return newItem;
	}

	public void Clear()
	{
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
		GuildDungeonUnitInvenItem[] items = gameObject.GetComponentsInChildren<GuildDungeonUnitInvenItem>(true);
		
		foreach (GuildDungeonUnitInvenItem item in items)
		{
			NGUITools.Destroy(item.gameObject);
		}
	}
	
	public void Destroy(GuildDungeonUnitInvenItem item)
	{
		NGUITools.Destroy(item.gameObject);
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}

	void Update()
	{
		float panelPosY = transform.parent.transform.localPosition.y;

		// The cast applies to clipRange.w alone and then doubles it; a clip height of 400 gives a
		// limit of 800.
		int centerOfClipRange = (int)transform.parent.GetComponent<UIPanel>().clipRange.w * 2;
		GameObject child = null;

		for (int i = 0; i < transform.childCount; i++) 
		{
			child = transform.GetChild(i).gameObject;

			// A child's y plus the panel's y is its offset from the panel's origin; children
			// beyond the limit are deactivated each frame and reactivated when they come back
			// within it.
			float temp = Math.Abs(child.transform.localPosition.y + panelPosY);

			if(temp <= centerOfClipRange)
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
