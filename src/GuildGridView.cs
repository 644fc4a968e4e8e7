/*
 * Holds the guild list. addGridItem clones the prefab and fills it, and Clear destroys every
 * GuildListItem beneath, including inactive ones. RefreshAll re-runs SetInfo on each item, so the
 * join buttons follow the latest request state.
 */
using UnityEngine;

public class GuildGridView : MonoBehaviour {
	// Grid item Prefab
	public GameObject gridItemPrefab;
	
	public GuildListItem addGridItem(Guild.GuildInfo guildItem) {
		GameObject child = CommonTools.AddChild(gameObject, gridItemPrefab);
		GuildListItem item = child.GetComponent<GuildListItem>();
		item.SetInfo(guildItem);
		
		return item;
	}

	public void Clear() {
		GuildListItem[] items = gameObject.GetComponentsInChildren<GuildListItem>(true);
		foreach (GuildListItem item in items) {
			NGUITools.Destroy(item.gameObject);
		}
	}

	public void RefreshAll()
	{
		GuildListItem[] items = gameObject.GetComponentsInChildren<GuildListItem>(true);
		foreach (GuildListItem item in items) {
			item.Refresh();
		}
	}
}
