/*
 * Lists every hunting point reward from game data in a popup. Show replaces any open panel and
 * places a copy of the prefab at z -40 under the given parent, or under the camera of the first UI
 * root. It then fills the grid once from the local table, with no server call.
 */
using UnityEngine;

public class GuildDungeonRewardPanel : MonoBehaviour {
    private static GuildDungeonRewardPanel _instance;
    public static GuildDungeonRewardPanel instance {
        get { return _instance; }
        set { _instance = value; }
    }

    public GuildDungeonRewardGridView gridView;

    public static void Close() {
        if(instance) instance.OnClose();
        instance = null;
    }

    private void OnClose() {
        NGUITools.Destroy (this.gameObject);
    }

    public static GuildDungeonRewardPanel Show(Transform parentUI = null) {
        if(instance != null) Close();

        if (parentUI == null) {
            var root = UIRoot.list[0];
            var cam = root.GetComponentInChildren<Camera>();
            parentUI = cam.transform;
        }

        var prefab = Resources.Load("GuildDungeonRewardPanel") as GameObject;
        prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, -40f);
        var type = CommonTools.AddChild(parentUI.gameObject, prefab).GetComponent<GuildDungeonRewardPanel>();
        instance = type;
        type.UpdateReward();
        return type;
    }

    // 그리드뷰에 넣습니다.
    void UpdateReward() {
        var list = GameDB.instance.GetGuildHuntingPointRewardList();
        foreach(var info in list) {
            gridView.addGridItem(info);
        }
        // Repositioning once, after all rows are added, lays out the whole list in one pass.
        this.gridView.transform.GetComponent<UIGrid>().Reposition();
    }
}
