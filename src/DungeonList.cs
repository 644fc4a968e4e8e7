/*
 * Drives the dungeon world-map screen: on start it picks which map page to open from saved
 * one-shot preferences and the player's progress, then builds one button per dungeon on that page.
 * ChangeDungeonPage is the single place that rebuilds the buttons, background and page arrows, and
 * the before/next handlers only move the page within the range found in the dungeon table. A
 * crystal-paid daily reset runs through a cost check, a confirm popup, a server request and
 * OnResetResult, which updates the local user data and refreshes the existing buttons in place. A
 * separate server request fills the fever event list, which toggles and feeds the fever panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DungeonList : MonoBehaviour {
	public UITexture bg;
	public GameObject backButton;
	public GameObject beforeButton;
	public GameObject nextButton;
	public GameObject resetInfo;

    public FeverInfo feverInfo = null;
    /// <summary>
    /// Holds the last event list received from the server; it is cleared and refilled on each
    /// successful reply.
    /// </summary>
    private List<FeverInfo.EventInfo> _feverEventInfoList = new List<FeverInfo.EventInfo>();

	private GameObject dungeonList;

	/// <summary>
	/// Read once from MemPlayerPrefs in Init and stays -1 when the key is absent, which means no
	/// discovered dungeon to jump to or mark.
	/// </summary>
	private int discoverdungeonid = -1; // 개간지를 발견하면, 그 권역으로 바로 보여주기 위한 세팅 변수
	/// <summary>
	/// Number of dungeons per map page, used to turn a dungeon id into a page number and back.
	/// </summary>
	private int maxdungeon = 6;
	/// <summary>
	/// Starts at 0 so that the first ChangeDungeonPage call with a real page number (1 or more) is
	/// never skipped by its same-page check.
	/// </summary>
	private int currentpage = 0;
	
	/// <summary>
	/// Set only when the last run ended with cleardungeon 1 and tryclear 0, and passed to every
	/// button it creates or refreshes.
	/// </summary>
	private bool showopendungeon = false;

	void Start() {
		ContentsRollBook.Check("Dungeon");

        GameObject uiRoot = GameObject.Find("UI Root (2D)");
        dungeonList = uiRoot.transform.Find("Camera/Anchor/DungeonList").gameObject;

		Init();

		// NGUI 이벤트설정
		UIButtonMessage uiButtonMessage = backButton.GetComponent<UIButtonMessage>();
		uiButtonMessage.target = gameObject;
		uiButtonMessage.functionName = "Back";

        // The reply arrives later in OnReceiveFeverEventInfo, so the fever panel keeps its scene
        // state until then.
        StartCoroutine(NetworkManager.instance.RequestGetFeverEventInfo(UserDB.instance.gsn, 3, OnReceiveFeverEventInfo));
		
		FETutorial.TutorialStart();

		resetInfo.SetActive(true);
	}
	
	#region Init
	private void Init() {
		// The key is deleted right after reading, so a discovered dungeon is highlighted only on
		// the first visit after discovery.
		discoverdungeonid = MemPlayerPrefs.instance.GetInt("discoverdungeonid", -1);
		MemPlayerPrefs.instance.DeleteKey("discoverdungeonid");

		// Progress values pack the dungeon id in the hundreds, so 705 becomes dungeon 7.
		int cleardungeonid = UserDB.instance.dungeonInfo.clr_dungeon_progress / 100;	// 깃발을 쌓았다.
		int currentdungeonid = UserDB.instance.dungeonInfo.dungeon_progress / 100;		// unlock이 되었다.
		
		// Maps a 1-based dungeon id to a 1-based page: with 6 per page, dungeon 7 gives (6 / 6) +
		// 1 = 2 and dungeon 6 gives 1. This local, not the field, is what gets passed on.
		int currentpage = ((currentdungeonid - 1) / maxdungeon) + 1;
		
		
		int cleardungeon = MemPlayerPrefs.instance.GetInt("cleardungeon", -1);
		int tryclear = MemPlayerPrefs.instance.GetInt("tryclear", -1);
		// Both keys are read before being deleted below, so the open-dungeon state is used for
		// this visit only.
		if (cleardungeon == 1 && tryclear == 0) {
			showopendungeon = true;
		}

		MemPlayerPrefs.instance.DeleteKey("cleardungeon");
		MemPlayerPrefs.instance.DeleteKey("tryclear");
		// A discovered dungeon wins over cleared progress; if neither applies the page from unlock
		// progress is kept.
		if (discoverdungeonid > -1) {
			currentpage = ((discoverdungeonid - 1) / maxdungeon) + 1;
		} else if(cleardungeonid > 0) {
			currentpage = ((cleardungeonid - 1) / maxdungeon) + 1;
		}
		
		ChangeDungeonPage(currentpage);

		UpdateResetCount();
	}
	
	private void UpdateResetCount() {
		GameObject uiRoot = GameObject.Find("UI Root (2D)");
        UILabel resetcount = uiRoot.transform.Find("Camera/AnchorBottom/NavigationMenu/MenuPanel/AnchorBottomRight/ResetCount/Label").GetComponent<UILabel>();
		int left = UserDB.instance.vipLevelInfo.reward_dungeon_reset - UserDB.instance.resetDungeonCount;

		resetcount.text = String.Format(Localization.Localize("DUNGEON_RESET_COUNT"), left);
	}
	
	private void Back() {
		CommonTools.BackToLastLevel();
	}
	#endregion
	
	private void ChangeDungeonPage(int page) {
		// Guards against rebuilding the page that is already shown.
		if (currentpage == page) {
			return;
		}
		
		int childcount = dungeonList.transform.childCount;
		// Destroys from the last child down so the index stays valid while children are removed.
		for (int i = childcount - 1; i >= 0; i--) {
			GameObject child = dungeonList.transform.GetChild(i).gameObject;
			GameObject.Destroy(child);
		}
		
		currentpage = page;

		// Fallback background name, used only if no dungeon in the table belongs to this page;
		// otherwise the last matching dungeon's image wins.
		string backgroundname = "BG_Dungeon";
		List<GameDB.DungeonInfo> list = GameDB.instance.GetDungeonList();
		foreach (GameDB.DungeonInfo dungeoninfo in list) {
			if (dungeoninfo.page_id == page) {
				string spritename = string.Format("Region_{0}", dungeoninfo.id.ToString());
				DungeonButton dungeonButton = (GameObject.Instantiate(Resources.Load("Prefabs/Common/AncientZonePoint")) as GameObject).GetComponent<DungeonButton>();
				dungeonButton.transform.localScale = new Vector3(1f, 1f, 1f);
				// The table gives each button's position in the map's local space.
				dungeonButton.transform.localPosition = new Vector3(dungeoninfo.region_coordinate_x, dungeoninfo.region_coordinate_y, 0f);
				// The name Region_<id> is what UpdateRegion later looks up, so it must match that
				// format.
				dungeonButton.name = spritename;
				CommonTools.SetParent(this.dungeonList.gameObject, dungeonButton.gameObject);

				dungeonButton.Init(dungeoninfo.id, showopendungeon);
                if (discoverdungeonid > -1 && discoverdungeonid == dungeoninfo.id)
                {
                    dungeonButton.discoverArrow.SetActive(true);
                }

				backgroundname = dungeoninfo.worldmap_image;
			}
		}
		
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(backgroundname) as Texture;
		// 오른쪽필드는 포토샵으로 셋팅해둔 스케일을 이용합니다.
        bg.transform.localScale = new Vector3(Mathf.Abs(bg.transform.localScale.x) * (currentpage != 2 ? 1 : -1), bg.transform.localScale.y, 1f);

		// The last page is the largest page_id in the table, so the arrows follow the data rather
		// than a fixed count.
		int maxpage = 0;
		foreach (GameDB.DungeonInfo dungeoninfo in list) {
			if (dungeoninfo.page_id > maxpage) {
				maxpage = dungeoninfo.page_id;
			}
		}
		nextButton.SetActive(currentpage < maxpage ? true : false);
		beforeButton.SetActive(currentpage > 1 ? true : false);
		
	}
	
	private void OnBeforeBtn() {
		if (currentpage > 1) {
			ChangeDungeonPage(currentpage-1);
		}
	}
	
	private void OnNextBtn() {
		int maxpage = 0;
		List<GameDB.DungeonInfo> list = GameDB.instance.GetDungeonList();
		foreach (GameDB.DungeonInfo dungeoninfo in list) {
			if (dungeoninfo.page_id > maxpage) {
				maxpage = dungeoninfo.page_id;
			}
		}
		if (currentpage < maxpage) {
			ChangeDungeonPage(currentpage+1);
		}
	}
	
	#region Reset
	
	private void OnReset() {
		if (UserDB.instance.dungeonInfo.today_clear_dungeon == 0) {
			CommonTools.MessageBox(Localization.instance.Get("DUNGEON_DONTNEED_RESET"), UIPopupType.OK);
			return;
		}
		
		// Reset counts 0 to 4 use price tiers 1 to 5 and any later reset uses tier 10; for example
		// count 2 reads dungeon_count_reset_crystal_3 and count 5 reads
		// dungeon_count_reset_crystal_10.
		int nextResetCount = UserDB.instance.resetDungeonCount + 1 <= 5 ? UserDB.instance.resetDungeonCount + 1 : 10;
		int cost = GameDB.instance.GetBalanceSettingValue("dungeon_count_reset_crystal_" + nextResetCount.ToString());
		
        if(UserDB.instance.crystal < cost) {
            CommonTools.MessageBox(Localization.instance.Get("GAMEERR_007"), UIPopupType.OK);
			return;
		}
		
		CommonTools.CostMessageBox(Localization.Localize("DUNGEON_RESET_MGS"), ITEMSALETYPE.CRYSTAL, cost, UIPopupType.YN, OnDungeonResetConfirm);
	}

    private void OnDungeonResetConfirm(UIPopupState state)
    {
        if ((int)state == (int)UIPopupState.SUBMIT)
        {
            // The VIP limit is checked only after the player confirms; when it is reached, the
            // message depends on whether a higher VIP level exists.
            if (UserDB.instance.resetDungeonCount < UserDB.instance.vipLevelInfo.reward_dungeon_reset)
            {
                StartCoroutine(NetworkManager.instance.dungeonResetByCrystal(OnResetResult));
            }
            else
            {
                if (!UserDB.instance.isLastVipLevel())
                {
                    CommonTools.MessageBox(Localization.instance.Get("DUNGEON_RESET_LIMIT"), UIPopupType.OK);
                }
                else
                {
                    CommonTools.MessageBox(Localization.instance.Get("DUNGEON_RESET_LIMIT_IF_LAST_VIP_LEVEL"), UIPopupType.OK);
                }
                
            }
        }
    }
	
	public void OnResetResult(Dictionary<string, object> result, string error) {
		// On any error the local data and UI are left untouched.
		if (!String.IsNullOrEmpty(error)) {
			return;
		}

		UserDB.instance.resetDungeonCount = Convert.ToInt32(result["RESET_DUNGEON"]);
		int crystal = Convert.ToInt32(result["CRYSTAL"]);
		UserDB.instance.crystal = crystal;

        UserDB.UserDungeonInfo userDungeonInfo = UserDB.instance.dungeonInfo;
        // Today's clear flags are folded into the overall cleared flags with a bitwise OR before
        // being zeroed, so clearing history is kept while today's clears become playable again.
        userDungeonInfo.cleared_dungeon |= userDungeonInfo.today_clear_dungeon;
        userDungeonInfo.today_clear_dungeon = 0;
    
		UpdateResetCount();
		UpdateRegion();
		
		CommonTools.MessageBox(Localization.instance.Get("DUNGEON_RESET_RESULT"), UIPopupType.OK);

        List<KeyValuePair<string, string>> attributesCost = new List<KeyValuePair<string, string>>();
        attributesCost.Add(new KeyValuePair<string, string>("DETAIL_USAGE", "RESET_DUNGEON"));
        attributesCost.Add(new KeyValuePair<string, string>("COUNT", "1"));
        MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("USE_CRYSTAL", attributesCost);
	}
	
	private void UpdateRegion() {
		int childcount = dungeonList.transform.childCount;
		for (int i = 0; i < childcount; i++) {
			// Rebuilds each child's name from its index, so page 2 child 0 is Region_7; this
			// relies on the page's dungeon ids being consecutive from (page - 1) * 6 + 1.
			string tempstr = string.Format("Region_{0}", (i + 1 + (currentpage - 1) * maxdungeon).ToString());
			GameObject dungeonButtonTemp = dungeonList.transform.Find(tempstr).gameObject;
			DungeonButton dungeonButton = dungeonButtonTemp.GetComponent<DungeonButton>();
			dungeonButton.RefreshUI(showopendungeon);
		}
	}
	#endregion

	#region OnReceiveFeverEventInfo
	void OnReceiveFeverEventInfo(System.Collections.Generic.Dictionary<string, object> result, string error)
	{
		if (!System.String.IsNullOrEmpty(error))
			return;

        // A missing or non-list EVENT_LIST leaves the list empty, which hides the fever panel.
        List<object> eventList = result["EVENT_LIST"] as List<object>;
        _feverEventInfoList.Clear();
        if (eventList != null)
        {
            foreach (object info in eventList)
            {
                FeverInfo.EventInfo eventInfo = new FeverInfo.EventInfo(info);
                _feverEventInfoList.Add(eventInfo);
            }
        }

        UpdateFeverEventInfo();
    }
    #endregion

    #region UpdateFeverEventInfo
    void UpdateFeverEventInfo()
    {
        // The panel is optional; without one the received events are only stored.
        if (feverInfo == null)
            return;

        if(_feverEventInfoList.Count <= 0)
        {
            feverInfo.gameObject.SetActive(false);
            return;
        }
        else
        {
            feverInfo.gameObject.SetActive(true);
        }

        feverInfo.UpdateInfo(_feverEventInfoList);
    }
    #endregion
}
