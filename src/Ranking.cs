/*
 * A ranking scene that lists team power ranks, ten entries per page. Start reads the response
 * cached under "RankingInfo" by the ranking button and passes it to Init. Init stores the total
 * count, rebuilds the list and fills the player's own row. Before and Next request a neighbouring
 * page; when the reply holds MYINFO, they run Init again and move currentpage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Ranking : MonoBehaviour {
    public UITexture bg;
    public UILabel myrankLabel;
    public UILabel mynameLabel;
    public UILabel mylevelLabel;
    public UILabel myguildLabel;
    public UILabel myteampowerLabel;
    public UITexture mycharacterIcon;

    public GameObject gridPanel;

    /// <summary>
    /// currentpage starts at 0, matching the first page the ranking button requests.
    /// </summary>
    private int totalcount;
    private int currentpage;

	void Awake () {
	    
	}
	
	// Use this for initialization
	void Start () {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("BG_Dungeon") as Texture;

        Dictionary<string, object> result = MemPlayerPrefs.instance.GetObject("RankingInfo") as Dictionary<string, object>;
        Init(result);
	}

    private void Init(Dictionary<string, object> result)
    {
        if (result.ContainsKey("TOTAL_COUNT"))
        {
            totalcount = Convert.ToInt32(result["TOTAL_COUNT"]);
        }

        if (result.ContainsKey("RANKLIST"))
        {
            ShowRanking(result["RANKLIST"]);
        }

        if (result.ContainsKey("MYINFO"))
        {
            Dictionary<string, object> infoDic = result["MYINFO"] as Dictionary<string, object>;
            mynameLabel.text = Convert.ToString(infoDic["NAME"]);
            // RANK is shown plus one, so a value of 0 is displayed as rank 1.
            int rank = Convert.ToInt32(infoDic["RANK"]) + 1;
            myrankLabel.text = string.Format(Localization.instance.Get("RANK"), rank);
            int exp = Convert.ToInt32(infoDic["EXP"]);
            mylevelLabel.text = GameDB.instance.GetUserLevelByExp(exp).ToString();
            myguildLabel.text = Convert.ToString(infoDic["GUILDNAME"]);
            myteampowerLabel.text = Convert.ToString(infoDic["TEAMPOWER"]);

            int characterID = Convert.ToInt32(infoDic["CHARACTER_ID"]);
            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterID);
            mycharacterIcon.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(characterInfo.illust) as Texture;

            // The own character icon is tinted gray through its color.
            mycharacterIcon.color = new Color32(128, 128, 128, 255);
        }
    }

    private void ShowRanking(object result)
    {
        // Existing rows are destroyed first, including inactive ones, so each page replaces the
        // previous list.
        DeleteListAll();
        GameObject prefab = Resources.Load("Prefabs/UI/RankingGridItem") as GameObject;
        UIGrid grid = gridPanel.transform.Find("Grid").GetComponent<UIGrid>();

        List<object> ranklist =result as List<object>;
        foreach(object item in ranklist)
   		{
            Dictionary<string, object> itemDic = item as Dictionary<string, object>;
                            
           	long GSN =  Convert.ToInt64(itemDic["GSN"]);
           	// Entries with a negative GSN get no row.
           	if (GSN<0)
   			{
   				continue;
   			}

            RankingGridItem component = CommonTools.AddChild(grid.gameObject, prefab, false).GetComponent<RankingGridItem>();
            component.Init(item);
   		}

        grid.Reposition();

        // After the rows are added, the scroll position is reset to the start and the panel is
        // refreshed so the new rows are drawn.
        UIDraggablePanel panel = gridPanel.GetComponent<UIDraggablePanel>();
        if (panel)
            panel.ResetPosition();

        UIPanel uipanel = gridPanel.GetComponent<UIPanel>();
        if (uipanel)
            uipanel.Refresh();
    }

    private void DeleteListAll()
    {
        RankingGridItem[] items = gridPanel.GetComponentsInChildren<RankingGridItem>(true);
        foreach (RankingGridItem item in items)
        {
            NGUITools.Destroy(item.gameObject);
        }
    }

    void OnClose()
    {
        CommonTools.LoadLevel("MainMenu", false, true, false);
    }

    private void Before()
    {
        if (currentpage > 0)
            StartCoroutine(NetworkManager.instance.RequestGetTeampowerRank(currentpage - 1, OnTeampowerBeforeRankResult));
    }

    private void Next()
    {
        // The page count is totalcount / 10 rounded up. For example, 25 entries give 2 full pages
        // plus 1 partial, so Next works while currentpage is below 2. Page indices also stop at 9,
        // whatever the total.
        int page = totalcount / 10;
        int lastpage = totalcount - page * 10 > 0 ? 1 : 0;
        if (currentpage < page + lastpage - 1 && currentpage + 1 < 10)
            StartCoroutine(NetworkManager.instance.RequestGetTeampowerRank(currentpage + 1, OnTeampowerNextRankResult));
    }

    public void OnTeampowerBeforeRankResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;

        if (result.ContainsKey("MYINFO"))
        {
            // The page counter changes only after a reply with MYINFO, so a failed or empty reply
            // leaves both the list and the page unchanged.
            Init(result);
            currentpage--;
        }
    }

    public void OnTeampowerNextRankResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;

        if (result.ContainsKey("MYINFO"))
        {
            Init(result);
            currentpage++;
        }
    }

    void OnVisit()
    {
        CommonTools.RequestFriendUnitInfo(UserDB.instance.gsn);
    }
}
