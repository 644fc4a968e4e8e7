/*
 * Shows the boss raid ranking as pages of ten rows, capped at ten pages. Initialize wires the
 * close, paging and my-rank buttons to OnClick and requests page 0. ChangePage clears the grid and
 * requests another page when the page number changes, and OnRankResult builds the rows from the
 * reply. The page field holds the page last requested, while totalCount comes from the last reply,
 * so the paging limits depend on that reply having arrived.
 */
using UnityEngine;
using System.Collections.Generic;

public class BossRaidRankListView : MonoBehaviour 
{
    private static BossRaidRankListView _instance;
    public static BossRaidRankListView instance
    {
        get
        {
            return _instance;
        }
        private set
        {
            _instance = value;
        }
    }

    public UIGrid gridObj;
    public UIDraggablePanel draggablePanel;
    public BossRaidRankItem rankItemTemplate;

    int page = 0;
    int totalCount = 0;

    private void Awake()
    {
        _instance = this;
    }

    public static void Show()
    {
        UIRoot uiRoot = UIRoot.list[0];
        Camera mainCamera = uiRoot.GetComponentInChildren<Camera>();
        
        GameObject pObj = CommonTools.AddChild(mainCamera.gameObject, (GameObject)Resources.Load("BossRaidRankListView"), true);
        BossRaidRankListView comp = pObj.GetComponent<BossRaidRankListView>();
        comp.Initialize();
    }
    private void Initialize()
    {
        UIEventListener.Get(transform.FindChild("Buttons/closeButton").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/nextButton").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/next2Button").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/preButton").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/pre2Button").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/myrankButton").gameObject).onClick += OnClick;

        StartCoroutine(NetworkManager.instance.RequestGetRaidBossRank(page, OnRankResult));
    }

    private void OnClick(GameObject sender)
    {
        if (sender.name == "closeButton")
        {
            GameObject.Destroy(this.gameObject);
        }

        if(sender.name == "nextButton")
        {
            // A page is reachable only if it is below 10 and some entry lies past its first index:
            // with totalCount 25, page 1 can move to 2 because 25 > 20, but page 2 cannot move to
            // 3 because 25 is not above 30.
            if(page+1 < 10 && totalCount > (page+1) * 10)
            {
                ChangePage(page+1);
            }
        }
        else if(sender.name == "next2Button")
        {
            // With totalCount 15 on page 0, page 2 is out of range, so the fallback gives
            // (15-1)/10 = 1.
            if(page+2 < 10 && totalCount > (page+2) * 10)
            {
                ChangePage(page+2);
            }
            else
            {
                // Falls back to the last page that holds entries, capped at ten pages.
                ChangePage(Mathf.Min((totalCount-1)/10, 9));
            }
        }
        else if(sender.name == "preButton")
        {
            if(page > 0)
            {
                ChangePage(page-1);
            }
        }
        else if(sender.name == "pre2Button")
        {
            // From page 1 or 2 this lands on page 0.
            if(page-2 > 0)
            {
                ChangePage(page-2);
            }
            else
            {
                ChangePage(0);
            }
        }
        else if(sender.name == "myrankButton")
        {
            // The player's own rank must be a real rank within the returned total and no higher
            // than 100, the last rank on page 9; otherwise a message says it is not in the list.
            if(UserDB.instance.bossRaidUserInfo.rank == -1 || UserDB.instance.bossRaidUserInfo.rank > totalCount
               || UserDB.instance.bossRaidUserInfo.rank > 100) // rank는 유효한 -1~100임
            {
                CommonTools.MessageBox(Localization.instance.Get("PVP_MYRANK_NOTINCLUDE_MSG"), UIPopupType.OK, null, null, null, false);
            }
            else
            {
                // Rank is 1-based, so rank 10 maps to page 0 and rank 100 to page 9, within the ten
                // page cap.
                ChangePage((UserDB.instance.bossRaidUserInfo.rank - 1) / 10);
            }
        }
    }

    private void ChangePage(int pageNum)
	{
		// A request for the page already shown is ignored, for example when next2Button's fallback
		// lands on the current page.
		if(page != pageNum)
        {
			page = pageNum;
			RemoveAllItem();
			StartCoroutine(NetworkManager.instance.RequestGetRaidBossRank(page, OnRankResult));
		}
	}

    private void RemoveAllItem()
    {
        BossRaidRankItem[] items = gridObj.GetComponentsInChildren<BossRaidRankItem>();
        foreach (BossRaidRankItem item in items)
        {
            // Destroy only takes effect at the end of the frame, so the rows are deactivated first
            // to leave the grid at once.
            item.gameObject.SetActive(false);
            Destroy(item.gameObject);
        }
    }

    private void OnHelpButtonClick()
    {
        CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_RANK_HELP_MSG_BESTDAMAGE"), UIPopupType.OK, null, null, null, false);
    }

    private void OnRankResult(Dictionary<string, object> result, string error)
    {
        // On an error or a total of zero the reply is dropped and the grid stays as it was, which
        // after ChangePage means empty.
        if (!string.IsNullOrEmpty(error))
        {
            return;
        }

		totalCount = System.Convert.ToInt32(result["TOTAL_COUNT"]);

		if(totalCount <= 0)
		{
			return;
		}
		
        int startRank = 0;
        if (result.ContainsKey("START_RANK"))
        {
			startRank = System.Convert.ToInt32(result["START_RANK"]);
        }
        // Rows are ranked from START_RANK + 1 and tied rows share a rank: the rank rises by one
        // only when a score falls below the previous one, so START_RANK 10 with scores 900, 900,
        // 800 gives 11, 11, 12.
        int rank = startRank+1;
		int bestscore = -1;
			
        List<object> rankList = result["RANK_LIST"] as List<object>;

        for (int i = 0; i < rankList.Count; i++)
        {
            BossRaidRankItem item = CommonTools.AddChild(gridObj.gameObject, rankItemTemplate.gameObject, false).GetComponent<BossRaidRankItem>();

            Dictionary<string, object> user = rankList[i] as Dictionary<string, object>;
            long gsn = System.Convert.ToInt64(user["GSN"]);
            int exp = System.Convert.ToInt32(user["EXP"]);
			int score = System.Convert.ToInt32(user["BEST_DAMAGE"]);
            string name = System.Convert.ToString(user["NAME"]);

			//동점자 처리
			if(i == 0)
			{
				bestscore = score;
			}
			else if(score < bestscore)
			{
				bestscore = score;
				rank++;
			}

            item.SetItem(gsn, name, GameDB.instance.GetUserLevelByExp(exp), rank, score);
        }

        draggablePanel.ResetPosition();
        gridObj.Reposition();
    }
}
