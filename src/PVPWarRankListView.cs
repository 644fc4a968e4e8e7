/*
 * Pops up the PVP war ranking and pages through it ten rows at a time, up to page 99. Show loads
 * the prefab under the first UI root's camera and calls Initialize, which wires the buttons to
 * OnClick and requests page 0. Each page change clears the grid and requests that page.
 * OnRankResult keeps the total row count, builds one PVPWarRankItem per entry and lays the grid
 * out again. The paging buttons decide from totalCount of the last answer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PVPWarRankListView : MonoBehaviour
{
    public UIGrid gridObj;
    public UIDraggablePanel draggablePanel;

	/// <summary>
	/// Set in Awake, so it points at the most recently created view.
	/// </summary>
	private static PVPWarRankListView _instance;
	public static PVPWarRankListView instance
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

    /// <summary>
    /// Zero-based page; page n holds ranks n*10+1 to n*10+10.
    /// </summary>
    private int page = 0;
    private int totalCount;

	void Awake() {
		_instance = this;
	}

    public static void Show()
    {
        UIRoot uiRoot = UIRoot.list[0];
        Camera uiCamera = uiRoot.GetComponentInChildren<Camera>();
        GameObject prefab = (GameObject)Resources.Load("Prefabs/PVPWarRankListView");
        GameObject popup = CommonTools.AddChild(uiCamera.gameObject, prefab, true);
        popup.GetComponent<PVPWarRankListView>().Initialize();
    }

    private void Initialize()
    {
        UIEventListener.Get(transform.FindChild("Buttons/closeButton").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/nextButton").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/next2Button").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/preButton").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/pre2Button").gameObject).onClick += OnClick;
        UIEventListener.Get(transform.FindChild("Buttons/myrankButton").gameObject).onClick += OnClick;
        StartCoroutine(NetworkManager.instance.RequestPvPWarRank(page, new NetworkManager.ResultHandler(this.OnRankResult)));
    }

    void OnClick(GameObject sender)
    {
        if (sender.name == "closeButton")
        {
			Destroy(gameObject) ;
        }
        
        if (sender.name == "nextButton")
        {
            // Moves on only if the next page starts within totalCount; with 25 rows, page 1 goes
            // to page 2 (ranks 21 to 25), but page 2 stays because 25 is not above 30.
            if (page + 1 < 100 && totalCount > (page + 1) * 10)
            {
                ChangePage(page + 1);
            }
        }
        else if (sender.name == "next2Button")
        {
            // Jumps ten pages while the page after that still has rows; otherwise goes to the
            // last page with rows, capped at page 99, which is page 3 for 35 rows.
            if (page + 10 < 100 && totalCount > (page + 11) * 10)
                ChangePage(page + 10);
            else
                ChangePage(Math.Min((totalCount - 1) / 10, 99));
            
        }
        else if (sender.name == "preButton")
        {
            if (page > 0)
            {
                ChangePage(page - 1);
            }
        }
        else if (sender.name == "pre2Button")
        {
            // Goes back ten pages while that stays above page 0, otherwise to page 0; page 12 goes
            // to 2, and page 10 goes to 0.
            if (page - 10 > 0)
                ChangePage(page - 10);
            else
                ChangePage(0);
        }
        else if (sender.name == "myrankButton")
        {
            // A rank of -1 or one past totalCount is not in the list; otherwise the page is (rank
            // - 1) / 10, so rank 35 is on page 3.
            if (UserDB.instance.pvpWarUserInfo.rank == -1 || UserDB.instance.pvpWarUserInfo.rank > totalCount)
            {
                CommonTools.MessageBox(Localization.instance.Get("PVP_MYRANK_NOTINCLUDE_MSG"));
            }
            else
            {
                ChangePage((UserDB.instance.pvpWarUserInfo.rank - 1) / 10);
            }
        }
    }

    void ChangePage(int pageNum)
    {
        // Choosing the current page does nothing, so that page is not requested again.
        if (page != pageNum)
        {
            page = pageNum;
            RemoveAllItem();
            StartCoroutine(NetworkManager.instance.RequestPvPWarRank(page, new NetworkManager.ResultHandler(this.OnRankResult)));
        }
    }

    private void RemoveAllItem()
    {
        PVPWarRankItem[] items = gridObj.GetComponentsInChildren<PVPWarRankItem>();
        foreach(PVPWarRankItem item in items)
        {
            // Destroy only takes effect at the end of the frame, so the rows are hidden at once.
            item.gameObject.SetActive(false);
            GameObject.Destroy(item.gameObject);
        }
    }

    private void OnRankResult(Dictionary<string, System.Object> result, string error)
    {
        // View
        Transform noRankMessage = transform.FindChild("NoRankMessage");
        Transform listFrame = transform.FindChild("ListFrame");

        if (!string.IsNullOrEmpty(error))
        {
            noRankMessage.gameObject.SetActive(true);
            listFrame.gameObject.SetActive(false);
            return;
        }

        // Without COUNT, the previous total is kept.
        if (result.ContainsKey("COUNT"))
        {
            totalCount = Convert.ToInt32(result["COUNT"]);
        }

        if (totalCount == 0)
        {
            noRankMessage.gameObject.SetActive(true);
            listFrame.gameObject.SetActive(false);
        }
        else
        {
            noRankMessage.gameObject.SetActive(false);
            listFrame.gameObject.SetActive(true);
        }

        List<System.Object> rankList = new List<System.Object>();
        if ( result.ContainsKey("RANK_LIST") )
        {
            rankList = result["RANK_LIST"] as List<System.Object>;
        }

        GameObject itemPrefab = Resources.Load("Prefabs/PVPWarRankItem") as GameObject;

        // Set Data
        if (rankList != null)
        {
            for (int i = 0; i < rankList.Count; i++)
            {
                PVPWarRankItem item = CommonTools.AddChild(gridObj.gameObject, itemPrefab, false).GetComponent<PVPWarRankItem>();

                // Each RANK_LIST entry is a JSON string, parsed with MiniJSON into the dictionary
                // that SetItem reads.
                String jsonStr = rankList[i] as String;
                Dictionary<string, object> jsonDic = MiniJSON.Json.Deserialize(jsonStr) as Dictionary<string, object>;

                item.SetItem(jsonDic);

                int rank = -1;
                if (jsonDic.ContainsKey("RANK"))
                {
                    rank = Convert.ToInt32(jsonDic["RANK"]);
                }
                // Rows are named by their rank padded to two digits, so 7 becomes 07; a row
                // without RANK is named -01.
                item.name = string.Format("{0:D2}", rank);
            }
        }

        // View
        draggablePanel.ResetPosition();
        // After all rows are added, the scroll position is reset and the grid is laid out again.
        gridObj.Reposition();
    }
}
