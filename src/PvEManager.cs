using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The PvE world map: lists the regions of the chosen difficulty with the account's progress, opens a
/// region's base list, and starts a base: the helper picker (RentalFriendCharacterUI) sends BattleStart
/// back, which asks the server to start the stage and then loads the battle.
/// </summary>
public class PvEManager : MonoBehaviour
{
	public static PvEManager instance;

	public Transform regionRoot;
	public Transform baseListPanel;
	public UILabel regionNameLabel;
	public UIGrid baseGrid;
	public Difficultlist difficultlist;
	public AncientWarzoneButton ancientWarzoneButton;
	public EventRegionButton eventRegionButton;
	public Transform guideArrow;

	Difficultlist.GameDifficult difficult;

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Builds the map; coming back from a battle (or a shortcut) reopens its region, and a retry attacks
	/// the same base again.
	/// </summary>
	void Start()
	{
		difficult = (Difficultlist.GameDifficult)MemPlayerPrefs.instance.GetInt("world_difficult", 0);
		difficultlist.SetItemClickDelegate(OnDifficultSelected);
		difficultlist.SetDifficult(difficult);
		difficultlist.Reset();
		CommonTools.SafeSetActive(baseListPanel.gameObject, false);
		CommonTools.SafeSetActive(guideArrow.gameObject, false);
		BuildRegions();

		int lastRegion = MemPlayerPrefs.instance.GetInt("LastBattleRegion", 0);
		int openMap = MemPlayerPrefs.instance.GetInt("OpenMap", 0);
		bool retry = MemPlayerPrefs.instance.GetInt("ReTry", 0) == 1;
		MemPlayerPrefs.instance.DeleteKey("OpenMap");
		MemPlayerPrefs.instance.DeleteKey("ReTry");
		MemPlayerPrefs.instance.DeleteKey("DefeatRetry");
		MemPlayerPrefs.instance.DeleteKey("DiscoverShortcut");
		if (lastRegion > 0)
			ShowBaseList(lastRegion, true);
		GameDB.GamePvEBase retryBase = GameDB.instance.GetPvEBaseInfo(openMap);
		if (retry && retryBase != null)
			AttackStage(retryBase.pveRegionID, openMap, null);

		eventRegionButton.Init();
		CommonTools.SafeSetActive(eventRegionButton.gameObject, UserDB.instance.eventdungeonList.Count > 0);
		ancientWarzoneButton.Init();
		FETutorial.TutorialStart();
		StartCoroutine(NetworkManager.instance.RequestGetPvEEventInfo((int)BattleSetupInfo.GameMode.EventDungeon, OnPvEEventInfo));
	}

	/// <summary>
	/// EVENT_LIST: the event dungeons open now, one row each (the fields of UserDB.EventDungeonInfo in
	/// upper case, MAIN_REWARD / SUB_REWARD rows of TYPE, VALUE, COUNT); the event region button shows
	/// while there is one.
	/// </summary>
	void OnPvEEventInfo(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		UserDB.instance.eventdungeonList.Clear();
		foreach (object row in result["EVENT_LIST"] as List<object>)
		{
			Dictionary<string, object> data = row as Dictionary<string, object>;
			UserDB.EventDungeonInfo info = new UserDB.EventDungeonInfo();
			info.event_srl = System.Convert.ToInt64(data["EVENT_SRL"]);
			info.base_id = System.Convert.ToInt32(data["BASE_ID"]);
			info.enddate = System.DateTime.Parse(System.Convert.ToString(data["END_DATE"]));
			info.name = System.Convert.ToString(data["NAME"]);
			info.ap = System.Convert.ToInt32(data["AP"]);
			info.map_feature = System.Convert.ToInt32(data["MAP_FEATURE"]);
			info.mission_type = System.Convert.ToInt32(data["MISSION_TYPE"]);
			info.mission_param = System.Convert.ToInt32(data["MISSION_PARAM"]);
			info.mission_value = System.Convert.ToInt32(data["MISSION_VALUE"]);
			info.mission_desc = System.Convert.ToString(data["MISSION_DESC"]);
			info.user_win_kill_leader = System.Convert.ToBoolean(data["USER_WIN_KILL_LEADER"]);
			info.turn_limit = System.Convert.ToInt32(data["TURN_LIMIT"]);
			info.bossmonster_characterId = System.Convert.ToInt32(data["BOSSMONSTER_CHARACTER_ID"]);
			info.bossmonster_hp = System.Convert.ToInt32(data["BOSSMONSTER_HP"]);
			info.bossmonster_level = System.Convert.ToInt32(data["BOSSMONSTER_LEVEL"]);
			info.bossmonster_strength_grade = System.Convert.ToInt32(data["BOSSMONSTER_STRENGTH_GRADE"]);
			info.bossmonster_skill_level = System.Convert.ToInt32(data["BOSSMONSTER_SKILL_LEVEL"]);
			info.bossmonster_scale = System.Convert.ToSingle(data["BOSSMONSTER_SCALE"]);
			info.reward_style = System.Convert.ToInt32(data["REWARD_STYLE"]);
			info.user_level = System.Convert.ToInt32(data["USER_LEVEL"]);
			info.vip_level = System.Convert.ToInt32(data["VIP_LEVEL"]);
			info.once = System.Convert.ToInt32(data["ONCE"]);
			ReadRewards(data["MAIN_REWARD"] as List<object>, info.main_reward);
			ReadRewards(data["SUB_REWARD"] as List<object>, info.sub_reward);
			UserDB.instance.eventdungeonList.Add(info);
		}
		CommonTools.SafeSetActive(eventRegionButton.gameObject, UserDB.instance.eventdungeonList.Count > 0);
	}

	static void ReadRewards(List<object> rows, UserDB.EventDungeonInfo.Reward[] rewards)
	{
		for (int i = 0; i < rows.Count && i < rewards.Length; i++)
		{
			Dictionary<string, object> reward = rows[i] as Dictionary<string, object>;
			rewards[i].reward_type = System.Convert.ToInt32(reward["TYPE"]);
			rewards[i].reward_value = System.Convert.ToInt32(reward["VALUE"]);
			rewards[i].reward_count = System.Convert.ToInt32(reward["COUNT"]);
		}
	}

	/// <summary>
	/// One button per region of the difficulty, at its map coordinate; the weekly region of today gets a
	/// weekly button.
	/// </summary>
	void BuildRegions()
	{
		foreach (Transform child in regionRoot)
			Destroy(child.gameObject);

		GameObject regionPrefab = Resources.Load("Prefabs/UI/PvE/RegionButton") as GameObject;
		GameObject weekPrefab = Resources.Load("Prefabs/UI/PvE/WeekRegionButton") as GameObject;
		foreach (GameDB.GamePvERegion region in GameDB.instance.GetPvERegionList())
		{
			GameObject go;
			if (region.regionType == PVERegionType.Normal && region.level_mode == (int)difficult + 1)
			{
				go = CommonTools.AddChild(regionRoot.gameObject, regionPrefab);
				go.name = "Region" + region.ui_region_id;
				go.GetComponent<RegionButton>().Init(region.ui_region_id, difficult);
			}
			else if (region.regionType == PVERegionType.Week && region.id == 10000 + (int)System.DateTime.Now.DayOfWeek)
			{
				go = CommonTools.AddChild(regionRoot.gameObject, weekPrefab);
				go.name = "WeekRegion" + region.id;
				go.GetComponent<WeekRegionButton>().Init(region.id);
			}
			else
			{
				continue;
			}
			go.transform.localPosition = new Vector3(region.region_coordinate_x, region.region_coordinate_y, 0f);
		}
	}

	void OnDifficultSelected(Difficultlist.GameDifficult selected)
	{
		difficult = selected;
		MemPlayerPrefs.instance.SetInt("world_difficult", (int)difficult);
		difficultlist.SetDifficult(difficult);
		CommonTools.SafeSetActive(baseListPanel.gameObject, false);
		CommonTools.SafeSetActive(guideArrow.gameObject, false);
		BuildRegions();
	}

	public void ShowShortWarning(Vector3 worldPos)
	{
		CommonTools.ShortWarningMsg(Localization.instance.Get("PVEMANAGER_LOCKED"), UICamera.mainCamera.WorldToScreenPoint(worldPos));
	}

	public void ShowShortWarningNotOpen(Vector3 worldPos)
	{
		CommonTools.ShortWarningMsg(Localization.instance.Get("PVEMANAGER_NOT_OPEN"), UICamera.mainCamera.WorldToScreenPoint(worldPos));
	}

	/// <summary>Points the tutorial guide arrow at a region button.</summary>
	public void InitRegionBtnGuideArrow(GameObject regionButton)
	{
		CommonTools.SafeSetActive(guideArrow.gameObject, true);
		guideArrow.position = regionButton.transform.position;
	}

	/// <summary>
	/// Lists the bases of a region (a UI region id of the current difficulty, or a weekly region id) with
	/// their clear grade; a base not yet reachable is locked. restore: reopened on coming back.
	/// </summary>
	public void ShowBaseList(int uiRegionID, bool restore)
	{
		if (!restore)
			FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.PvESelectRegion);

		int regionId = GameDB.instance.GetPvERegionByUIRegion(uiRegionID, difficult);
		if (regionId == 0)
			regionId = uiRegionID;
		GameDB.GamePvERegion region = GameDB.instance.GetPvERegion(regionId);
		if (region == null)
			return;

		// Destroy waits for the frame's end: the old buttons are hidden first, so Reposition skips them.
		foreach (Transform child in baseGrid.transform)
		{
			child.gameObject.SetActive(false);
			Destroy(child.gameObject);
		}

		GameObject basePrefab = Resources.Load("Prefabs/UI/PvE/BaseButton") as GameObject;
		foreach (int baseId in region.GetBaseIds())
		{
			GameObject go = CommonTools.AddChild(baseGrid.gameObject, basePrefab);
			go.name = "Base" + baseId;
			go.GetComponent<BaseButton>().Init(baseId, UserDB.instance.GetPvECompletionGrade(regionId, baseId), !UserDB.instance.CanEnterPvE(baseId));
		}
		baseGrid.Reposition();
		regionNameLabel.text = region.name;
		CommonTools.SafeSetActive(baseListPanel.gameObject, true);
	}

	void OnCloseBaseList()
	{
		CommonTools.SafeSetActive(baseListPanel.gameObject, false);
		MemPlayerPrefs.instance.DeleteKey("LastBattleRegion");
	}

	/// <summary>
	/// Chooses a base: keeps it for the battle setup, checks AP and inventories, then opens the helper
	/// picker (a base with a daily entry limit asks the server for the count first).
	/// </summary>
	public void AttackStage(int regionId, int baseId, GameObject button)
	{
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.PvESelectBase);
		if (!UserDB.instance.CanEnterPvE(baseId))
		{
			ShowShortWarning(button != null ? button.transform.position : transform.position);
			return;
		}

		UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.PvE;
		MemPlayerPrefs.instance.SetInt("selectedRegionID", regionId);
		MemPlayerPrefs.instance.SetInt("selectedBaseID", baseId);
		MemPlayerPrefs.instance.SetInt("selectedDifficult", (int)difficult);
		MemPlayerPrefs.instance.SetInt("LastBattleRegion", GameDB.instance.GetPvERegion(regionId).ui_region_id);

		if (!InvadeHelper.IsInvadableState(GameDB.instance.GetPvEBaseInfo(baseId).ap, 2, 2, BattleSetupInfo.GameMode.PvE))
			return;

		if (CommonHelper.IsEnterLimitBaseId(baseId))
			StartCoroutine(NetworkManager.instance.RequestGetPveEnterLimitInfo(OnEnterLimitInfo));
		else
			ChooseHelper();
	}

	void ChooseHelper()
	{
		RentalFriendCharacterUI.Show(gameObject, BattleSetupInfo.GameMode.PvE);
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.PvEAttack);
	}

	/// <summary>REMAIN_COUNT entries left today; none left offers a charge with crystals.</summary>
	void OnEnterLimitInfo(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		if (System.Convert.ToInt32(result["REMAIN_COUNT"]) > 0)
		{
			ChooseHelper();
			return;
		}
		int cost = GameDB.instance.GetBalanceSettingValue("pve_enter_limit_charge_crystal");
		CommonTools.CostMessageBox(Localization.instance.Get("PVEMANAGER_ENTER_LIMIT"), ITEMSALETYPE.CRYSTAL, cost, UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT && CommonTools.CheckMoney(MoneyType.Crystal, cost))
				StartCoroutine(NetworkManager.instance.RequestChargePveEnterLimitCount(OnChargeEnterLimit));
		});
	}

	void OnChargeEnterLimit(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		UserDB.instance.crystal = System.Convert.ToInt32(result["CRYSTAL"]);
		ChooseHelper();
	}

	/// <summary>
	/// Sent by the helper picker: starts the chosen base with the helper it stored (friend, adventurer or
	/// guild mercenary).
	/// </summary>
	public void BattleStart()
	{
		long friendGsn = 0;
		long adventurerGsn = 0;
		long mercenarySrl = 0;
		if (MemPlayerPrefs.instance.HasKey("RentalFriendInfo"))
			friendGsn = (MemPlayerPrefs.instance.GetObject("RentalFriendInfo") as UserDB.UserFriendInfo).gsn;
		else if (MemPlayerPrefs.instance.HasKey("AdventurerInfo"))
			adventurerGsn = (MemPlayerPrefs.instance.GetObject("AdventurerInfo") as UserDB.RecommendFrindInfo).gsn;
		else if (MemPlayerPrefs.instance.HasKey("RentalMercenaryInfo"))
			mercenarySrl = (MemPlayerPrefs.instance.GetObject("RentalMercenaryInfo") as Guild.MercenaryInfo).characterSrl;

		StartCoroutine(NetworkManager.instance.RequestStartUserPvE(friendGsn, adventurerGsn,
			MemPlayerPrefs.instance.GetInt("selectedBaseID"), mercenarySrl, OnStartUserPvEResult));
	}

	void OnStartUserPvEResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;

		NetworkCommonHandler.instance.OnAPInfoResult(result["USER_AP_INFO"] as Dictionary<string, object>);

		if (System.Convert.ToBoolean(result["RENTAL_SUCCESS"]))
		{
			long gsn = System.Convert.ToInt64(result["RENTAL_FRIEND_GSN"]);
			string rentalDate = System.Convert.ToString(result["RENTAL_TIME"]);
			UserDB.instance.stone += GameDB.instance.GetBalanceSettingValue("friend_lend_summonstone");
			if (gsn > 0)
				UserDB.instance.friendList[gsn].unitRentalDate = rentalDate;
			else
				UserDB.instance.npcfriendList[(int)gsn].unitRentalDate = rentalDate;
		}
		else
		{
			MemPlayerPrefs.instance.DeleteKey("RentalFriendInfo");
		}

		if (result.ContainsKey("RENTAL_MERCENARY_SUCCESS"))
		{
			if (System.Convert.ToBoolean(result["RENTAL_MERCENARY_SUCCESS"]))
			{
				Guild.MercenaryInfo info = UserDB.instance.GetGuildMercenaryInfo(System.Convert.ToInt64(result["RENTAL_MERCENARY_SRL"]));
				if (info != null)
				{
					info.rentalDate = System.Convert.ToString(result["RENTAL_MERCENARY_TIME"]);
					UserDB.instance.SetGuildMercenaryInfo(info);
				}
				UserDB.instance.silver -= System.Convert.ToInt32(result["RENTAL_MERCENARY_COST"]);
			}
			else
			{
				MemPlayerPrefs.instance.DeleteKey("RentalMercenaryInfo");
			}
		}

		if (result.ContainsKey("WEEK_PVE_COUNT"))
			UserDB.instance.week_pve_count = System.Convert.ToInt32(result["WEEK_PVE_COUNT"]);

		// The drop boxes of this battle replace the last one's.
		UserDB.instance.resultDropBoxGold = 0;
		UserDB.instance.resultDropBoxSilver = 0;
		UserDB.instance.dropBoxInfo = new List<DropBoxItem.DropBoxInfo>();
		UserDB.instance.setCharacterDropBoxInfo = new List<DropBoxItem.DropBoxInfo>();
		List<object> boxes = result.ContainsKey("DROPBOX") ? result["DROPBOX"] as List<object> : null;
		if (boxes != null)
		{
			foreach (object slot in boxes)
			{
				foreach (object item in slot as List<object>)
				{
					Dictionary<string, object> box = item as Dictionary<string, object>;
					DropBoxItem.DropBoxInfo info = new DropBoxItem.DropBoxInfo();
					info.characterId = System.Convert.ToInt32(box["CHARACTER_ID"]);
					info.boxType = System.Convert.ToInt32(box["BOX_TYPE"]);
					info.rewardType = System.Convert.ToInt32(box["TYPE"]);
					info.rewardValue = System.Convert.ToInt32(box["VALUE"]);
					info.rewardNum = System.Convert.ToInt32(box["COUNT"]);
					UserDB.instance.dropBoxInfo.Add(info);
					UserDB.instance.setCharacterDropBoxInfo.Add(info);
				}
			}
		}

		CommonTools.UnlockInputForNGUI();
		CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.PvE);
	}

	/// <summary>
	/// Back in a dungeon screen after a lost battle's retry: runs onRetry once (the flag is cleared).
	/// </summary>
	public static void CheckDefeatRetry(System.Action onRetry)
	{
		if (MemPlayerPrefs.instance.GetInt("DefeatRetry", 0) != 1)
			return;
		MemPlayerPrefs.instance.DeleteKey("DefeatRetry");
		onRetry();
	}

	/// <summary>
	/// Sent when the server refuses a weekly base for lack of weekly count (error 421): offers to reset
	/// the count with crystals.
	/// </summary>
	void OnClickRewardPveWeeklyReset()
	{
		int cost = UserDB.instance.rewardPveWeeklyReset;
		CommonTools.CostMessageBox(Localization.instance.Get("PVEMANAGER_WEEKLY_RESET"), ITEMSALETYPE.CRYSTAL, cost, UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT && CommonTools.CheckMoney(MoneyType.Crystal, cost))
				StartCoroutine(NetworkManager.instance.RequestRewardPveWeeklyResetByCrystal(OnWeeklyResetResult));
		});
	}

	void OnWeeklyResetResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		UserDB.instance.crystal = System.Convert.ToInt32(result["CRYSTAL"]);
		UserDB.instance.week_pve_count = System.Convert.ToInt32(result["WEEK_PVE_COUNT"]);
	}
}
