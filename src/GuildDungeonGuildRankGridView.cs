/*
 * Builds the guild rank list: each added record becomes a child copy of the item prefab, filled
 * through SetInfo. Clear and Destroy also reset the scroll position of the parent's
 * UIDraggablePanel, so the parent must carry one.
 */
using UnityEngine;

public class GuildDungeonGuildRankGridView : MonoBehaviour {

public GameObject gridItemPrefab;

    public GuildDungeonGuildRankItem addGridItem(Guild.GuildDungeonGuildRankInfo info) {
        var gridItemObject = CommonTools.AddChild(this.gameObject, gridItemPrefab).GetComponent<GuildDungeonGuildRankItem>();
        gridItemObject.SetInfo(info);
        return gridItemObject;
    }

    public void Clear() {
        // 스크롤 바를 위로 올려줌.
        this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();

        // 전부 삭제
        GuildDungeonGuildRankItem[] itemList = this.gameObject.GetComponentsInChildren<GuildDungeonGuildRankItem>(true);
        foreach(var item in itemList) {
            NGUITools.Destroy(item.gameObject);
        }
    }

    public void Destroy(GuildDungeonGuildRankItem item) {
        NGUITools.Destroy(item.gameObject);
        this.transform.parent.GetComponent<UIDraggablePanel>().ResetPosition();
    }
}
