/*
 * Shows a popup listing the users who have cleared one guild dungeon. Show destroys any panel
 * already open and parents a new copy of the prefab under the given transform, or under the camera
 * of the first UI root. It stores that copy in the static instance and at once asks the server for
 * the clear list. The network callback turns each reply entry into a member record, adds one grid
 * item per record and then repositions the grid. Close destroys the panel and clears the static
 * reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuildDungeonClearPanel : MonoBehaviour {
    private static GuildDungeonClearPanel _instance;
    public static GuildDungeonClearPanel instance {
        get { return _instance; }
        set { _instance = value; }
    }

    public int dungeonId;
    public GuildDungeonClearGridView gridView;

    public static void Close() {
        if(instance) instance.OnClose();
        instance = null;
    }

    private void OnClose() {
        NGUITools.Destroy (this.gameObject);
    }

    public static GuildDungeonClearPanel Show(int dungeonId, Transform parentUI = null) {
        if(instance != null) Close();

        if (parentUI == null) {
            var root = UIRoot.list[0];
            var cam = root.GetComponentInChildren<Camera>();
            parentUI = cam.transform;
        }

        var prefab = Resources.Load("GuildDungeonClearPanel") as GameObject;
        // Sets the loaded prefab's z to -35, keeping its x and y, before the copy is made.
        prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, -35f);
        var type = CommonTools.AddChild(parentUI.gameObject, prefab).GetComponent<GuildDungeonClearPanel>();
        instance = type;
        type.dungeonId = dungeonId;
        type.GetGuildDungeonClearUserToServer();
        return type;
    }

    public void GetGuildDungeonClearUserToServer () {
        StartCoroutine (NetworkManager.instance.RequestGetGuildDungeonClearUserList (this.dungeonId, OnGetGuildDungeonClearUserListResult));
    }

    void OnGetGuildDungeonClearUserListResult (Dictionary<string, object> result, string error) {
        // An error reply leaves the grid empty and shows nothing to the user.
        if (!string.IsNullOrEmpty (error) ) {
            return;
        } 

        // A reply without CLEAR_LIST adds no rows and skips the reposition.
        if(result.ContainsKey("CLEAR_LIST")) {
            var clearList = result["CLEAR_LIST"] as List<object>;
            foreach(var info in clearList) {
                var clearUserInfo = info as Dictionary<string, object>;
                var userInfo = new Guild.DungeonMemberInfo(clearUserInfo);
                this.gridView.addGridItem(userInfo);
            }
            this.gridView.transform.GetComponent<UIGrid>().Reposition();
        }
    }



}
