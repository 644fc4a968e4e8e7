/*
 * Builds and removes the member items of the guild dungeon clear list under a parent
 * UIDraggablePanel, whose position is reset on each clear or removal.
 */
using UnityEngine;

public class GuildDungeonClearGridView : MonoBehaviour
{
	public GameObject gridItemPrefab;

	public GuildDungeonClearUserItem addGridItem(Guild.DungeonMemberInfo info)
	{
		GuildDungeonClearUserItem newItem = (CommonTools.AddChild(gameObject, gridItemPrefab) as GameObject).GetComponent<GuildDungeonClearUserItem>();
		
		newItem.SetInfo(info);

		return newItem;
	}

	public void Clear()
	{
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
		
		// Inactive items are included, so Clear empties the whole list.
		GuildDungeonClearUserItem[] items = gameObject.GetComponentsInChildren<GuildDungeonClearUserItem>(true);
		
		foreach (GuildDungeonClearUserItem item in items)
		{
			NGUITools.Destroy(item.gameObject);
		}	
	}

	public void Destroy(GuildDungeonClearUserItem item)
	{
		NGUITools.Destroy(item.gameObject);
		transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
	}
}
