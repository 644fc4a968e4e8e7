/*
 * Shows two guild dungeon rankings, one of users and one of guilds, on two tabs. Show replaces any
 * open panel and starts two chained server requests: the user reply is stored, then the guild list
 * is requested, and only the guild reply displays the user tab. Each tab's grid is built once, on
 * first display. Entries are numbered from 1 in server order, and the player's own entry, or a
 * rank-0 record built from the player's data, fills the pinned row. The tab buttons disable the
 * button of the tab shown.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GuildDungeonRankPanel : MonoBehaviour {
    private static GuildDungeonRankPanel _instance;
    public static GuildDungeonRankPanel instance {
        get { return _instance; }
        set { _instance = value; }
    }

    public GameObject userRankPanel;
    public GameObject guildRankPanel;
    public GuildDungeonUserRankGridView gridView;
    public GuildDungeonUserRankItem myRank;

    public GuildDungeonGuildRankGridView guildGridView;
    public GuildDungeonGuildRankItem myGuildRank;



    
    public UIImageButton tab_0;
    public UIImageButton tab_1;

    private List<Guild.GuildDungeonProgressUserInfo> userList = new List<Guild.GuildDungeonProgressUserInfo>();
    /// <summary>
    /// Once a tab's grid is filled, its Update method returns at once, so later tab switches reuse
    /// the built rows.
    /// </summary>
    private bool loadGuildRank = false;
    private bool loadUserRank = false;



    private List<Guild.GuildDungeonGuildRankInfo> guildList = new List<Guild.GuildDungeonGuildRankInfo>();




    public static void Close() {
        if(instance) instance.OnClose();
        instance = null;
    }

    private void OnClose() {
        NGUITools.Destroy (this.gameObject);
    }

    public static GuildDungeonRankPanel Show(Transform parentUI = null) {
        if(instance != null) Close();

        if (parentUI == null) {
            var root = UIRoot.list[0];
            var cam = root.GetComponentInChildren<Camera>();
            parentUI = cam.transform;
        }

        var prefab = Resources.Load("GuildDungeonRankPanel") as GameObject;
        prefab.transform.localPosition = new Vector3(prefab.transform.localPosition.x, prefab.transform.localPosition.y, -35f);
        var type = CommonTools.AddChild(parentUI.gameObject, prefab).GetComponent<GuildDungeonRankPanel>();
        instance = type;

        type.GetGuildDungeonUserRankToServer();
        return type;
    }

    public void GetGuildDungeonUserRankToServer () {
        StartCoroutine (NetworkManager.instance.RequestGetGuildDungeonUserList (OnGetGuildDungeonUserRankResult));
    }

    void OnGetGuildDungeonUserRankResult (Dictionary<string, object> result, string error) {
        if (!string.IsNullOrEmpty (error) ) {
            return;
        } 

        // USER_LIST replaces the stored users; without it the previous list is kept. An error
        // reply returns before the guild request, so no tab is displayed at all.
        if(result.ContainsKey("USER_LIST")) {
            this.userList.Clear();
            var userList = result["USER_LIST"] as List<object>;
            foreach(var info in userList) {
                var userInfo = info as Dictionary<string, object>;
                var userRankInfo = new Guild.GuildDungeonProgressUserInfo(userInfo);
                this.userList.Add(userRankInfo);
            }
        }

        StartCoroutine (NetworkManager.instance.RequestGetGuildDungeonGuildList (OnGetGuildDungeonGuildRankResult));
    }

    void OnGetGuildDungeonGuildRankResult (Dictionary<string, object> result, string error) {
        if (!string.IsNullOrEmpty (error) ) {
            return;
        } 

        // The guild list is cleared before the key check, so a reply without GUILD_LIST leaves it
        // empty. Entries that are not dictionaries are skipped.
        this.guildList.Clear();
        if(result.ContainsKey("GUILD_LIST")) {
            var userList = result["GUILD_LIST"] as List<object>;
            foreach(var info in userList) {
                var guildInfo = info as Dictionary<string, object>;
                if(guildInfo != null) {
                    var userRankInfo = new Guild.GuildDungeonGuildRankInfo(guildInfo);
                    this.guildList.Add(userRankInfo);
                }
            }
        }

        DisplayUserRank();
    }


    /// <summary>
    /// Orders higher scores first: with a at 800 and b at 500 it returns a negative value, so a
    /// sorts before b.
    /// </summary>
    int CompareScore(Guild.GuildDungeonProgressUserInfo a, Guild.GuildDungeonProgressUserInfo b) {
        return b.score.CompareTo(a.score);
    }

    private void UpdateUserRank() {
        
        if(loadUserRank) {
            return;
        }

        this.gridView.Clear();

        // Ranks follow list position, not score: the third entry is rank 3 whatever its score, so
        // the ranking depends on server order.
        var curRank = 1;
        Guild.GuildDungeonProgressUserInfo myInfo = null;

        foreach(var user in this.userList) {
            user.rank = curRank;
            if(user.gsn == UserDB.instance.gsn) { // 내자신
                myInfo = user;
            }
            this.gridView.addGridItem(user);
            curRank++;
        }
        
        this.gridView.gameObject.GetComponent<UIGrid>().Reposition();

        // When the player is not in the list, the pinned row gets rank 0 and score 0, with the
        // player's own gsn and nick.
        if(myInfo == null) {
            myInfo = new Guild.GuildDungeonProgressUserInfo();
            myInfo.rank = 0;
            myInfo.score = 0;
            myInfo.gsn = UserDB.instance.gsn;
            myInfo.name = UserDB.instance.nick;
        }

        this.myRank.SetInfo(myInfo);

        loadUserRank = true;

    }

     private void UpdateGuildRank() {
        
        if(loadGuildRank) {
            return;
        }

        this.guildGridView.Clear();

        var curRank = 1;
        Guild.GuildDungeonGuildRankInfo myInfo = null;
        foreach(var guild in this.guildList) {
            guild.rank = curRank;
            // The player's guild is matched by serial against userGuildInfo, while the fallback
            // row takes its name from guildInfo.
            if(guild.srl == UserDB.instance.userGuildInfo.guildSrl) { // 내자신
                myInfo = guild;
            }
            this.guildGridView.addGridItem(guild);
            curRank++;
        }
        
        this.guildGridView.gameObject.GetComponent<UIGrid>().Reposition();

        // Rank 0 makes the guild item show "--" instead of a number.
        if(myInfo == null) {
            myInfo = new Guild.GuildDungeonGuildRankInfo();
            myInfo.rank = 0;
            myInfo.score = 0;
            myInfo.name = UserDB.instance.guildInfo.name;
        }

        this.myGuildRank.SetInfo(myInfo);

        loadGuildRank = true;

    }

    void DisplayUserRank() {
        userRankPanel.SetActive(true);
        guildRankPanel.SetActive(false);
        UpdateTabButton(0);
        UpdateUserRank();
    }

    void DisplayGuildRank() {
        userRankPanel.SetActive(false);
        guildRankPanel.SetActive(true);
        UpdateTabButton(1);
        UpdateGuildRank();
    }

    

    /// <summary>
    /// Disabling the button of the shown tab leaves only the other one clickable. An index other
    /// than 0 or 1 changes nothing.
    /// </summary>
    void UpdateTabButton (int index) {
        switch(index) {
        case 0:
            tab_0.isEnabled = false;
            tab_1.isEnabled = true;
            break;
        case 1:
            tab_0.isEnabled = true;
            tab_1.isEnabled = false;
            break;
        }
    }



}
