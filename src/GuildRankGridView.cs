/*
 * Holds the rank list rows: addGridItem clones gridItemPrefab as a child and fills it, and Clear
 * destroys every GuildRankListItem below, inactive ones included.
 */
using UnityEngine;

public class GuildRankGridView : MonoBehaviour {
	public GameObject gridItemPrefab;
	
	public GuildRankListItem addGridItem(Guild.GuildRankInfo guildItem) {
		GameObject go = CommonTools.AddChild(this.gameObject, gridItemPrefab);
		GuildRankListItem rankItem = go.GetComponent<GuildRankListItem>();
		rankItem.SetInfo(guildItem);
		return rankItem;
	}
	
	public void Clear() {
		GuildRankListItem[] itemArray = gameObject.GetComponentsInChildren<GuildRankListItem>(true);
		foreach(GuildRankListItem item in itemArray) {
			NGUITools.Destroy(item.gameObject);
		}
	}
}
