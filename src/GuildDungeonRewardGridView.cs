/*
 * Adds one reward row per call, copying the item prefab under this grid and filling it from a
 * hunting point reward record.
 */
using UnityEngine;

public class GuildDungeonRewardGridView : MonoBehaviour {

public GameObject gridItemPrefab;

    public GuildDungeonRewardItem addGridItem(GameDB.GuildHuntingPointReward reward) {
        var gridItemObject = CommonTools.AddChild(this.gameObject, gridItemPrefab).GetComponent<GuildDungeonRewardItem>();
        gridItemObject.SetInfo(reward);
        return gridItemObject;
    }
}
