/*
 * Builds the screen for a custom ranking event. It loads the background and event banner images,
 * then gets the player's event data either from an object cached in MemPlayerPrefs or from a
 * network request. Both paths go through Init, which writes score, points and the list of received
 * rewards into UserDB before the Show methods read them back to fill the score, rank, top three
 * rows, score items and next-reward preview. The cached info key is deleted in OnDestroy. Button
 * handlers open popups under the first UI root's camera, and the reward-list popup calls back into
 * ShowCangetReward to refresh the reward panel.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CustomEventScene : MonoBehaviour
{
    public UITexture bg;
    public UITexture eventBG;

    public UILabel mainTitle;
    public UILabel Desc;
    public UILabel Score;
    public UILabel Rank;
    public UILabel ScoreReward;
    public UILabel ScoreRewardDesc;

    public GameObject PVEEndLock;
    public GameObject rewardNotify;

    /// <summary>
    /// Slots for the three score items; ShowScoreItem indexes entries 0 to 2 every time it runs.
    /// </summary>
    public GameObject[] reward = new GameObject[3];
    /// <summary>
    /// Ranking rows filled by position: row i receives the i-th entry of RANKLIST.
    /// </summary>
    public GameObject[] rankList = new GameObject[3];

    public UIGrid rewardgrid;
    public GameObject templatePrefab;

    public GameObject eventPointShop;
    public GameObject complete;
    public UILabel rewardMsg;

    /// <summary>
    /// GSN of each player shown in the top rows, written by ShowRanklist and read by GoHome1 to
    /// GoHome3; the default 0 makes those handlers do nothing.
    /// </summary>
    private long[] topranklist = new long[3];

    #region Local Method =============

    void Start()
    {
        {
            Texture tex = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
            bg.mainTexture = tex;
        }

        string type = MemPlayerPrefs.instance.GetString("CustomEvent");
        // The banner and title are only set when the stored event type is "customevent"; otherwise
        // eventBG keeps its scene state.
        if (type == "customevent")
        {
            // A downloaded banner is used only when a name is set and it is marked downloaded;
            // otherwise the bundled common banner is shown. The 440x210 size is only the initial
            // texture size, since Texture2D.LoadImage resizes to the decoded image.
            if (UserDB.instance.customevent.imageName.Length > 0 && UserDB.instance.customevent.downloaded)
            {
                AttachTexture(UserDB.instance.customevent.imageName, 440, 210, eventBG);
            }
            else
            {
                eventBG.gameObject.SetActive(true);
                eventBG.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("event_common_banner") as Texture;
            }
            mainTitle.text = UserDB.instance.customevent.eventname;
        }

        // A cached object skips the network round trip; on a miss, the request's callback
        // OnCustomEventInfoResult ends up in the same Init.
        object info = MemPlayerPrefs.instance.GetObject("CustomEventInfo");
        if (info == null)
            StartCoroutine(NetworkManager.instance.RequestGetCustomEventInfo(UserDB.instance.customevent.eventsrl, OnCustomEventInfoResult));
        else
            Init(info);

        // Runs after the banner is attached, and keeps only the file whose full path equals
        // customevent.imageName.
        ClearCustomeventImageCache();

        // A balance value of 1 shows the event point shop button in place of the reward grid; the
        // two are never active together.
        bool rankingeventShop = GameDB.instance.GetBalanceSettingValue("ranking_event_shop") == 1;

        rewardgrid.gameObject.SetActive(!rankingeventShop);
        eventPointShop.gameObject.SetActive(rankingeventShop);

        if (rankingeventShop)
        {
            var tempTexture = eventPointShop.transform.FindChild("EventPointShopBtn/Texture").GetComponent<UITexture>();

            string rankingeventimg = GameDB.instance.GetBalanceSettingStrValue("ranking_event_shop_banner");

            // Only the last path segment of the setting is used, e.g. "a/b/banner.png" gives
            // "banner.png", looked up under persistentDataPath; an empty setting is skipped by the
            // check below.
            string[] arrayOfString = rankingeventimg.Split('/');
            string filename = (arrayOfString.Length == 0) ? string.Empty : arrayOfString[arrayOfString.Length - 1];

            if (string.IsNullOrEmpty(rankingeventimg) == false && string.IsNullOrEmpty(filename) == false)
            {
                filename = Application.persistentDataPath + "/" + filename;

                AttachTexture(filename, 460, 92, tempTexture);
            }
        }

        // The lock overlay is shown exactly when PVE is disabled for the event.
        PVEEndLock.SetActive(!UserDB.instance.customevent.enablePVE);
    }

    void OnDestroy()
    {
        MemPlayerPrefs.instance.DeleteKey("CustomEventInfo");
    }

	/// <summary>
	/// Waits until Caching.ready, downloads the URL with WWW, and assigns the resulting texture to
	/// the given UITexture once the download is done.
	/// </summary>
	public IEnumerator LoadImage(string url, UITexture ui)
	{
		while (!Caching.ready)
		{
			yield return null;
		}

		WWW www = new WWW(url);
		while (!www.isDone)
		{
			yield return www;
		}

		ui.mainTexture = www.texture;

		yield return null;
	}

	/// <summary>
	/// Deletes top-level .png files in persistentDataPath whose names contain "customevent_",
	/// except the current banner. The kept file is matched by the same persistentDataPath + "/" +
	/// name form built below, so imageName must be stored in that form to survive.
	/// </summary>
	private void ClearCustomeventImageCache()
	{
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);

		FileInfo[] files = dir.GetFiles("*.png", System.IO.SearchOption.TopDirectoryOnly);
		foreach (FileInfo file in files)
		{
			if (file.Name.Contains("customevent_") == false)
				continue;

			var path = Application.persistentDataPath + "/" + file.Name;

			if (UserDB.instance.customevent.imageName != path)
			{
				try
				{
					// Attributes are reset to Normal so read-only files can be deleted; an
					// IOException is logged and the loop moves on to the next file.
					file.Attributes = FileAttributes.Normal;
					File.Delete(Application.persistentDataPath + "/" + file.Name);
				}
				catch (IOException)
				{
					CommonTools.Log("Delete file Failed : " + Application.persistentDataPath + "/" + file.Name);
				}
			}
		}
	}
    #endregion

    #region Render

    /// <summary>
    /// On error the message is only logged and Init is not called, so the labels keep their prefab
    /// values.
    /// </summary>
    private void OnCustomEventInfoResult(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
        {
            CommonTools.LogError("error : " + error);
            return;
        }

        Init(result);
    }

    /// <summary>
    /// Reads optional keys from the info dictionary. A missing SCORE shows "0" but leaves the score
    /// already in UserDB untouched, and a missing POINT leaves the stored points unchanged.
    /// </summary>
    private void Init(object info)
    {
        string type = MemPlayerPrefs.instance.GetString("CustomEvent");
        Dictionary<string, object> json = info as Dictionary<string, object>;

        if (json.ContainsKey("SCORE") == true)
        {
            UserDB.instance.userCustomEventScore = Convert.ToInt32(json["SCORE"]);
            Score.text = (UserDB.instance.userCustomEventScore).ToString();
        }
        else
        {
            Score.text = "0";
        }

        if (json.ContainsKey("POINT") == true)
        {
            UserDB.instance.userCustomEventPoint = Convert.ToInt32(json["POINT"]);
        }

        int totalCnt = 0;
        if (json.ContainsKey("TOTAL_COUNT") == true)
        {
            totalCnt = Convert.ToInt32(json["TOTAL_COUNT"]);
        }

        Rank.gameObject.SetActive(true);
        if (json.ContainsKey("RANK") == true)
        {
            // The server value is incremented before use, so a RANK of 0 is treated as rank 1.
            int rank = Convert.ToInt32(json["RANK"]) + 1;

            string rankTitle = GetRankTitle(totalCnt, rank);

            Rank.text = rankTitle;
        }
        else
        {
            Rank.text = "-";
        }

        List<object> ranklist = new List<object>();
        if (json.ContainsKey("RANKLIST") == true)
            ranklist = json["RANKLIST"] as List<object>;

        // Cleared first so rewards from an earlier Init call do not pile up; each reward row adds
        // its SCORE threshold.
        UserDB.instance.userCustomEventRewardReceived.Clear();
        if (json.ContainsKey("CUSTOM_EVENT_REWARD") == true)
        {
            List<object> data = new List<object>();
            data = json["CUSTOM_EVENT_REWARD"] as List<object>;

            for (int i = 0; i < data.Count; i++)
            {
                Dictionary<string, object> row = data[i] as Dictionary<string, object>;
                int score = Convert.ToInt32(row["SCORE"]);
                UserDB.instance.AddCustomEventRewardReceived(score);
            }
        }

        // ShowCangetReward depends on the score and received list written above, so these calls
        // must stay after them.
        ShowRanklist(ranklist);
        ShowScoreItem(type);
        ShowCangetReward();

    }

    /// <summary>
    /// Walks the rank reward table in order, and the first matching row sets the title.
    /// condition_type 1 compares the absolute rank; any other type compares a percentage. Example:
    /// rank 5 of 200 gives 2.5, which matches a 0 to 3 row and is shown as Mathf.RoundToInt(2.5) =
    /// 2. A total of 0 makes the percentage infinite, which fails finite ranges and leaves "-".
    /// </summary>
    private string GetRankTitle(int totalrankcount, int myrank)
    {
        string rankTitle = "-";

        List<GameDB.CustomEventRankReward> customeventrankReward = GameDB.instance.GetCustomEventRankReward();
        for (int i = 0; i < customeventrankReward.Count; i++)
        {
            //순위
            if (customeventrankReward[i].condition_type == 1)
            {
                if (customeventrankReward[i].condition_value_min <= myrank && customeventrankReward[i].condition_value_max >= myrank)
                {
                    rankTitle = string.Format(Localization.instance.Get("RANK"), myrank);
                    break;
                }
            }
            //퍼센트
            else
            {
                float per = (myrank / (float)totalrankcount) * 100f;
                if (customeventrankReward[i].condition_value_min <= per && customeventrankReward[i].condition_value_max >= per)
                {
                    rankTitle = string.Format(Localization.instance.Get("CUSTOMEVENT_RANK_PERCENT"), Mathf.RoundToInt(per));
                    break;
                }
            }
        }

        return rankTitle;
    }

    public delegate void delegateRefresh();
    private void ShowRanklist(List<object> ranklist)
    {
        for (int i = 0; i < ranklist.Count; ++i)
        {
            Dictionary<string, object> row = ranklist[i] as Dictionary<string, object>;

            UILabel levelLabel = rankList[i].transform.Find("LvLabel").GetComponent<UILabel>();
            UILabel nameLabel = rankList[i].transform.Find("NameLabel").GetComponent<UILabel>();
            UILabel scoreLabel = rankList[i].transform.Find("ScoreLabel").GetComponent<UILabel>();

            // The level shown is derived from the row's EXP through GameDB, not sent directly.
            int lv = GameDB.instance.GetUserLevelByExp(Convert.ToInt32(row["EXP"]));

            levelLabel.text = lv.ToString();
            nameLabel.text = Convert.ToString(row["NAME"]);
            scoreLabel.text = string.Format(Localization.Localize("N_SCORE"), (Convert.ToInt32(row["SCORE"])));

            topranklist[i] = Convert.ToInt64(row["GSN"]);
        }
    }

    /// <summary>
    /// For balance keys ranking_event_use_item_0 to _2, shows the configured item in a slot and
    /// uses the item's param1 as the score it is worth.
    /// </summary>
    private void ShowScoreItem(string eventtype)
    {
        if (eventtype == "customevent")
        {
            for (int i = 0; i < 3; i++)
            {
                string key = "ranking_event_use_item_" + i;
                int itemsrl = GameDB.instance.GetBalanceSettingValue(key);

                EnterRewardSlot rewardItem = reward[i].transform.Find("Reward/EnterRewardSlot").GetComponent<EnterRewardSlot>();
                GameDB.ItemInfo info = GameDB.instance.GetItemInfo(itemsrl);

                rewardItem.UpdateRewardSlot(GiftType.ITEM, itemsrl, 1, false, 0, false, false, false, 0);

                UILabel countlabel = reward[i].transform.Find("Label").GetComponent<UILabel>();
                countlabel.text = string.Format(Localization.Localize("N_SCORE"), info.param1);
            }
        }
    }


    /// <summary>
    /// Copies the reward dictionary's values into a list in enumeration order, and treats element 0
    /// as the first threshold. Three cases follow: every reward received; first threshold reached
    /// but not all received, which shows the first unreceived entry in list order; or score below
    /// the first threshold, which previews the next threshold.
    /// </summary>
    private void ShowCangetReward()
    {
        Dictionary<int, GameDB.CustomEventScoreReward> customeventscoreReward = GameDB.instance.GetCustomEventScoreReward();
        List<GameDB.CustomEventScoreReward> tempcustomeventscoreReward = new List<GameDB.CustomEventScoreReward>();
        foreach (KeyValuePair<int, GameDB.CustomEventScoreReward> kv in customeventscoreReward)
        {
            tempcustomeventscoreReward.Add(kv.Value);
        }

        bool possible = false;
        bool complete = false;

        // "possible" means the score has reached at least the first listed threshold.
        if (tempcustomeventscoreReward[0].score <= UserDB.instance.userCustomEventScore)
        {
            possible = true;
        }


        // Completion is decided by comparing counts only.
        if (UserDB.instance.userCustomEventRewardReceived.Count == tempcustomeventscoreReward.Count)
        {
            complete = true;
        }

        if (possible)
        {
            if (complete)
            {
                ScoreRewardDesc.gameObject.SetActive(false);
                ScoreReward.gameObject.SetActive(false);
                rewardMsg.gameObject.SetActive(true);
                rewardMsg.text = string.Format(Localization.instance.Get("EVENT_RECEIVED_ALLREWARD"));
                // With everything received, the first reward's icons are shown under the
                // all-received message and the notify mark is hidden.
                ShowRewardIcon(tempcustomeventscoreReward[0], true);

                rewardNotify.SetActive(false);
            }
            else
            {
                for (int i = 0; i < tempcustomeventscoreReward.Count; i++)
                {
                    bool check = false;

                    for (int j = 0; j < UserDB.instance.userCustomEventRewardReceived.Count; j++)
                    {
                        if (UserDB.instance.userCustomEventRewardReceived[j] == tempcustomeventscoreReward[i].score)
                        {
                            check = true;
                            break;
                        }
                    }

                    if (!check)
                    {
                        ScoreRewardDesc.gameObject.SetActive(false);
                        ScoreReward.gameObject.SetActive(false);
                        rewardMsg.gameObject.SetActive(true);
                        rewardMsg.text = string.Format(Localization.instance.Get("EVENT_GETREWARD"));
                        ShowRewardIcon(tempcustomeventscoreReward[i], false);
                        break;
                    }
                }

                //New마크
                rewardNotify.SetActive(true);
            }
        }
        else
        {
            // Scans from the start toward the end and stops at the first threshold above the
            // player's score. With the table in ascending order, that is the nearest unreached
            // reward.
            for (int i = 0; i < tempcustomeventscoreReward.Count; i++)
            {
                if (tempcustomeventscoreReward[i].score > UserDB.instance.userCustomEventScore)
                {
                    rewardMsg.gameObject.SetActive(false);
                    ScoreRewardDesc.gameObject.SetActive(true);
                    ScoreReward.gameObject.SetActive(true);
                    ScoreReward.text = string.Format(Localization.instance.Get("N_SCORE"), tempcustomeventscoreReward[i].score);
                    ShowRewardIcon(tempcustomeventscoreReward[i], false);
                    break;
                }
            }

            // Scans from the end and stops at the first threshold above the score. Example:
            // thresholds 100, 200, 300 with score 50 stops at 300 on the first step, so newtitle
            // stays false.
            bool newtitle = false;

            //New마크
            for (int i = tempcustomeventscoreReward.Count - 1; i >= 0; i--)
            {
                if (tempcustomeventscoreReward[i].score <= UserDB.instance.userCustomEventScore)
                {
                    bool isReward = UserDB.instance.isCustomEventRewardReceived(tempcustomeventscoreReward[i].score);
                    if (isReward == false)
                    {
                        newtitle = true;
                        break;
                    }
                }
                else
                {
                    break;
                }
            }

            rewardNotify.SetActive(newtitle);
        }
    }

    /// <summary>
    /// Object.Destroy takes effect at the end of the frame, so each slot is deactivated first to
    /// hide it at once.
    /// </summary>
    private void RemoveAllItem()
    {
        EnterRewardSlot[] items = rewardgrid.GetComponentsInChildren<EnterRewardSlot>();
        foreach (EnterRewardSlot slot in items)
        {
            slot.gameObject.SetActive(false);
            GameObject.Destroy(slot.gameObject);
        }
    }

    /// <summary>
    /// Rebuilds the grid with up to four reward slots, skipping entries whose reward_type is -1.
    /// Colliders are turned off so the preview icons take no input, and the grid is repositioned
    /// after all slots are added.
    /// </summary>
    private void ShowRewardIcon(GameDB.CustomEventScoreReward reward, bool complete)
    {
        RemoveAllItem();

        for (int i = 0; i < 4; i++)
        {
            if (reward.reward_type[i] != -1)
            {
                GameObject item = CommonTools.AddChild(rewardgrid.gameObject, templatePrefab, true);
                item.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)reward.reward_type[i], reward.reward_value[i], reward.reward_count[i], false, 0, false, false, false, 0);
                item.GetComponent<BoxCollider>().enabled = false;
            }
        }

        rewardgrid.Reposition();
    }
    
    /// <summary>
    /// Reads the whole file into memory and decodes it with Texture2D.LoadImage, then activates the
    /// target and assigns the texture. A missing file is only logged, and the target is left
    /// unchanged and not activated.
    /// </summary>
    private void AttachTexture(string imagepath, int w, int h, UITexture ui)
    {
        if (File.Exists(imagepath))
        {
            Texture2D Tex2D = new Texture2D(w, h, TextureFormat.ARGB32, false);

            using (BinaryReader Binary = new BinaryReader(File.Open(imagepath, FileMode.Open)))
            {
                int Length = (int)Binary.BaseStream.Length;
                byte[] Buffer = new byte[Length];

                Buffer = Binary.ReadBytes(Length);
                Tex2D.LoadImage(Buffer);
            }

            if (Tex2D)
            {
                ui.gameObject.SetActive(true);
                ui.mainTexture = Tex2D;
            }
        }
        else
        {
            CommonTools.Log("File not fount : " + imagepath);
        }
    }
    #endregion

    #region Button Event

    /// <summary>
    /// Loads the ranking reward table prefab under the camera of the first UIRoot and initializes
    /// it.
    /// </summary>
    void OnRanktable()
    {
        UIRoot uiRoot = UIRoot.list[0];
        Camera nguiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform parentTransform = nguiCamera.transform;

        GameObject styleselect = Resources.Load("Prefabs/Common/CustomEventRankingRewardList") as GameObject;
        GameObject rankPopup = CommonTools.AddChild(parentTransform.gameObject, styleselect, true);
        rankPopup.GetComponent<CustomEventRankingRewardList>().Initialize();
    }

    void OnTotalRank()
    {
        // The response goes to GetCustomEventTotalRank, which does nothing on error.
        StartCoroutine(NetworkManager.instance.RequestGetCustomEventTotalRank(UserDB.instance.customevent.eventsrl, 0, GetCustomEventTotalRank));
    }

    void GetCustomEventTotalRank(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
            return;

        // Stores the response under CustomEventRanking before the popup is created and
        // initialized.
        MemPlayerPrefs.instance.SetObject("CustomEventRanking", result);

        UIRoot uiRoot = UIRoot.list[0];
        Camera nguiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform parentTransform = nguiCamera.transform;

        GameObject prefab = Resources.Load("Prefabs/Common/CustomEventRankingList") as GameObject;
        GameObject inboxgui = CommonTools.AddChild(parentTransform.gameObject, prefab, true);
        inboxgui.GetComponent<CustomEventRankingList>().Initialize();
    }

    /// <summary>
    /// Passes onReturn to the popup so it can rerun ShowCangetReward and refresh the reward panel.
    /// </summary>
    void OnScoreRankTable()
    {
        UIRoot uiRoot = UIRoot.list[0];
        Camera nguiCamera = uiRoot.GetComponentInChildren<Camera>();
        Transform parentTransform = nguiCamera.transform;

        GameObject reward = Resources.Load("Prefabs/Common/CustomEventRewardList") as GameObject;
        GameObject inboxgui = CommonTools.AddChild(parentTransform.gameObject, reward, true);
        inboxgui.GetComponent<CustomEventRewardList>().Initialize(onReturn);
    }

    /// <summary>
    /// GoHome1 to GoHome3 request unit info for the matching top-ranked player, and do nothing
    /// while that slot's GSN is still 0.
    /// </summary>
    void GoHome1()
    {
        if (topranklist[0] > 0)
        {
            CommonTools.RequestFriendUnitInfo(topranklist[0]);
        }
    }

    void GoHome2()
    {
        if (topranklist[1] > 0)
        {
            CommonTools.RequestFriendUnitInfo(topranklist[1]);
        }
    }

    void GoHome3()
    {
        if (topranklist[2] > 0)
        {
            CommonTools.RequestFriendUnitInfo(topranklist[2]);
        }
    }

    private void onReturn()
    {
        ShowCangetReward();
    }

    void OnDesc()
    {
        // Opens the description popup using the title key and the key prefix for its entries.
        ArenaRolePopup.Show("CUSTOMEVENT_DESC_TITLE", "CUSTOMEVENT_DESC_", 7, false);
    }

    private void OnRankEventShopButtonClick()
    {
        // Opens the item shop on the event point category.
        ItemShopUI.Show(ITEMSHOPCATEGORY.EVENTPOINT_ITEM);
    }

    #endregion
}
