/*
 * Runs the arena lobby screen. Start sets arena mode, draws the background and the
 * remaining-challenge label, then asks the server to create the player's arena record (rank -1) or
 * to enter the arena scene; creation chains into the same enter request.
 * OnEnterArenaSceneInfoResult loads arena data into UserDB. It shows a reward popup or starts the
 * tutorial, refreshes shop state, and asks for opponents unless the player is rank 1. Opponents
 * are parsed into oppUserList, sorted by rank, and the first three are shown as ArenaOppUserItem
 * children of the grid. An item's challenge button sends OpenArenaReadyPopup back here.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ArenaMainScene : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other code can reach the scene; the latest Awake wins.
	/// </summary>
	public static ArenaMainScene instance;
	/// <summary>
	/// Gsn of the opponent picked for battle; the oppUserinfo property looks it up in oppUserList.
	/// </summary>
	public long oppUserGsn;

	public UITexture bg;

	public ArenaMainSceneInfoView arenaMainSceneInfoView;

	public GameObject oppUserPanel;
	public UILabel remainChallengeCountLabel;
	
	public GameObject oppUserPrefab;
	public UIGrid oppUserListGrid;

	public GameObject arenaShop;

	public GameObject panelTitle;
	public GameObject panel_1stUser;

	/// <summary>
	/// Filled only by OnArenaExploreResult, which clears it first, so it holds the latest explore
	/// reply.
	/// </summary>
	List<UserDB.ArenaOppUserInfo> oppUserList = new List<UserDB.ArenaOppUserInfo>();

	/// <summary>
	/// Linear search of oppUserList for oppUserGsn; gives null when no entry matches, for instance
	/// before any explore reply arrives.
	/// </summary>
	private UserDB.ArenaOppUserInfo oppUserinfo
	{
		get
		{
			foreach(var a in oppUserList)
			{
				if(a.gsn == oppUserGsn)
				{
					return a;
				}
			}
			
			return null;
		}
	}

	void Awake()
	{
		instance = this;
		ContentsRollBook.Check("Arena");
		// The shop object shows only when the balance setting equals 1; any other value hides it.
		arenaShop.SetActive(GameDB.instance.GetBalanceSettingValue("arena_shop_enabled") == 1);
	}

	// Use this for initialization
	IEnumerator Start () 
	{
		UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.Arena;
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("bg_arena") as Texture;

		ResetRemainChallengeCountLabel();

		// A rank of -1 marks a player with no arena record yet, so one is created before entering.
		if(UserDB.instance.arenaUserInfo.rank == -1)
		{
			yield return StartCoroutine(NetworkManager.instance.RequestCreateArenaUserInfo(OnCreateArenaUserInfoResult));
		}
		else
		{
			yield return StartCoroutine(NetworkManager.instance.RequestEnterArenaSceneInfo(OnEnterArenaSceneInfoResult));
		}
	}

	void ResetRemainChallengeCountLabel()
	{
		int constantValue = GameDB.instance.GetBalanceSettingValue("arena_enter_count_default");
		int remainCount = constantValue - UserDB.instance.arenaUserInfo.todayBattleCount;
		remainChallengeCountLabel.text = string.Format(Localization.instance.Get("ARENA_REMAIN_CHALLENGE_COUNT"),  remainCount, constantValue);
	}

	/// <summary>
	/// The result and error are not read; entering the scene is requested whatever the creation
	/// reply was.
	/// </summary>
	void OnCreateArenaUserInfoResult(Dictionary<string, object> result, string error)
	{
		StartCoroutine(NetworkManager.instance.RequestEnterArenaSceneInfo(OnEnterArenaSceneInfoResult));
	}

	void OnEnterArenaSceneInfoResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}

		// A missing ARENA_INFO is only logged, and the rest of the handler still runs on the old
		// UserDB data.
		if(result.ContainsKey("ARENA_INFO") == false)
		{
			CommonTools.LogError("result is invalid.");
		}

		if(result.ContainsKey("ARENA_INFO"))
		{
			UserDB.instance.LoadArenaInfo(result["ARENA_INFO"] as Dictionary<string, object>);
		}

		// When REWARD_RCV is true, the reward popup is shown and the tutorial is not started in
		// this pass.
		if(result.ContainsKey("REWARD_RCV") && Convert.ToBoolean(result["REWARD_RCV"]))
		{
			int newRank = Convert.ToInt32(result["REWARD_RANK"]);
			int preRank = Convert.ToInt32(result["PRE_REWARD_RANK"]);
			// The popup is parented to the camera under the first registered UIRoot.
			UIRoot root = UIRoot.list [0];
			Camera cam = root.GetComponentInChildren<Camera>();
			GameObject goPopup = CommonTools.AddChild(cam.gameObject, Resources.Load("Prefabs/ArenaRewardReceivePopup") as GameObject);

			ArenaRewardReceivePopup arenarweardReceivePopup = goPopup.GetComponent<ArenaRewardReceivePopup>();
			arenarweardReceivePopup.Init(newRank, preRank);

			UserDB.instance.newGift = true;
		}
		else
		{
			FETutorial.TutorialStart();
		}

		if(result.ContainsKey("PURCHASE_LIST"))
		{
			// Cleared first so the server list replaces earlier entries instead of adding to them,
			// each keyed by productID.
			UserDB.instance.arenaShopPurchaseInfoList.Clear();
			var purchaseList = result["PURCHASE_LIST"] as List<object>;
			
			foreach(var info in purchaseList)
			{
				Dictionary<string, object> dicPInfo = info as Dictionary<string, object>;

				UserDB.ShopPurchaseInfo sInfo = new UserDB.ShopPurchaseInfo(dicPInfo);
				UserDB.instance.arenaShopPurchaseInfoList.Add(sInfo.productID, sInfo);
			}
		}

		if(result.ContainsKey("RESET_INFO"))
		{
			UserDB.instance.arenaShopResetInfo = new UserDB.ShopResetInfo(result["RESET_INFO"] as Dictionary<string, object>);
		}

		// Rank 1 has nobody above to challenge, so no opponents are requested.
		if(UserDB.instance.arenaUserInfo.rank != 1)
		{
			RequestOppUserList();
		}

		arenaMainSceneInfoView.Reset();
		
		ResetRemainChallengeCountLabel();

		// First place hides the title and shows a panel that puts the player's nick into the
		// localized text.
		if(UserDB.instance.arenaUserInfo.rank == 1)
		{
			panelTitle.SetActive(false);
			panel_1stUser.SetActive(true);

			var label = panel_1stUser.GetComponentInChildren<UILabel>();
			label.text = string.Format(Localization.instance.Get("ARENA_1ST_USER_DESC"), UserDB.instance.nick);
		}

		// The shop info reply writes the same purchase and reset data again, so its values are the
		// ones that remain.
		ReqGetArenaShopInfo();
	}

	void ReqGetArenaShopInfo()
	{
		StartCoroutine(NetworkManager.instance.RequestGetArenaShopInfo(OnGetArenaShopInfoResult));
	}

	/// <summary>
	/// Shares the PURCHASE_LIST and RESET_INFO parsing with the enter handler; neither key is
	/// required.
	/// </summary>
	public void OnGetArenaShopInfoResult(Dictionary<string, object> result , string error)
	{
		if(result.ContainsKey("PURCHASE_LIST"))
		{
			UserDB.instance.arenaShopPurchaseInfoList.Clear();
			var purchaseList = result["PURCHASE_LIST"] as List<object>;
			
			foreach(var info in purchaseList)
			{
				Dictionary<string, object> dicPInfo = info as Dictionary<string, object>;
				
				UserDB.ShopPurchaseInfo sInfo = new UserDB.ShopPurchaseInfo(dicPInfo);
				UserDB.instance.arenaShopPurchaseInfoList.Add(sInfo.productID, sInfo);
			}
		}
		
		if(result.ContainsKey("RESET_INFO"))
		{
			UserDB.instance.arenaShopResetInfo = new UserDB.ShopResetInfo(result["RESET_INFO"] as Dictionary<string, object>);
		}
	}


	void RequestOppUserList()
	{
		if(UserDB.instance.arenaUserInfo.rank == 1)
		{
			CommonTools.MessageBox(Localization.instance.Get("ARENA_MAIN_1ST_USER_DESC"), UIPopupType.OK, null, null, null, false);
		}
		else
		{
			StartCoroutine(NetworkManager.instance.RequestArenaExplore(OnArenaExploreResult));
		}
	}

	void OnBattleStartClick()
	{
		ArenaReadyPopup.Show(oppUserinfo);
	}

	void OnArenaDefenseUnitBtnClick()
	{
		ArenaUnitArrangeSmallUI.Show();
	}

	void OnArenaShopButtonClick()
	{
		ItemShopUI.Show(ITEMSHOPCATEGORY.ARENA);
	}

	/// <summary>
	/// Each user entry must hold every key read below, including a LEADER_CHARACTER dictionary.
	/// Level values are worked out from EXP through the game tables.
	/// </summary>
	void OnArenaExploreResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		if(result == null || !result.ContainsKey("USER_LIST"))
		{
			CommonTools.LogError("Invalid Result.");
			return;
		}

		var userlist = result["USER_LIST"] as List<object>;
		if(userlist == null)
		{
			CommonTools.LogError("user_list is null.");
			return;
		}

		oppUserList.Clear();

		foreach(var info in userlist)
		{
			var dicUser = info as Dictionary<string, object>;

			UserDB.ArenaOppUserInfo userInfo = new UserDB.ArenaOppUserInfo();
			userInfo.gsn = Convert.ToInt64(dicUser["GSN"]);
			userInfo.rank = Convert.ToInt32(dicUser["RANK"]);
			userInfo.lastBattleTime = Convert.ToDateTime(dicUser["LAST_BATTLE_TIME"]);
			userInfo.todayBattleCount = Convert.ToInt32(dicUser["TODAY_BATTLE_COUNT"]);
			userInfo.prevRank = Convert.ToInt32(dicUser["PREV_RANK"]);
			userInfo.maxRank = Convert.ToInt32(dicUser["MAX_RANK"]);
			userInfo.defenseUnit = Convert.ToInt32(dicUser["DEFENSE_UNIT"]);
			userInfo.leaderCharacterID = Convert.ToInt32(dicUser["LEADER_CID"]);
			userInfo.teamPower = Convert.ToInt32(dicUser["POWER"]);
			userInfo.name = Convert.ToString(dicUser["NAME"]);
			userInfo.level = GameDB.instance.GetUserLevelByExp(Convert.ToInt32(dicUser["EXP"]));

			var dicLC = dicUser["LEADER_CHARACTER"] as Dictionary<string, object>;
			GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(Convert.ToInt32(dicLC["CHARACTER_ID"]));
			// The leader's level comes from its EXP, capped by the grade and max_level of the
			// character table row.
			int leaderCharacterLevel = CharacterHelper.CharacterLevelByExp(charInfo.grade, Convert.ToInt32(dicLC["EXP"]), charInfo.max_level);
			userInfo.leaderCharacterLevel = leaderCharacterLevel;
			userInfo.leaderCharacterStrength = Convert.ToInt32(dicLC["STRENGTH_GRADE"]);

			oppUserList.Add(userInfo);
		}

		// Items are rebuilt only after the whole reply has parsed into oppUserList.
		RefreshOppUserList(oppUserList);
	}

	void RefreshOppUserList(List<UserDB.ArenaOppUserInfo> list)
	{
		ClearOppUserList();

		if(list == null || list.Count == 0)
		{
			return;
		}

		// Sorts in place in ascending rank order, so the best-ranked opponents come first; for
		// ranks 40, 12 and 25 the order becomes 12, 25, 40.
		list.Sort(CompareRank);
		
		for(int i = 0; i < list.Count; i++)
		{
			// At most three opponents are shown even if the server sends more.
			if(i >= 3)
			{
				break;
			}
			
			GameObject go = CommonTools.AddChild(oppUserListGrid.gameObject, oppUserPrefab);
			ArenaOppUserItem itemView = go.GetComponent<ArenaOppUserItem>();
			itemView.Init(list[i]);
		}

		oppUserListGrid.Reposition();
	}

	public void ClearOppUserList()
	{
		// Passing true also finds inactive items, so hidden ones are removed too.
		ArenaOppUserItem[] items = oppUserListGrid.transform.GetComponentsInChildren<ArenaOppUserItem>(true);
		foreach(var item in items)
		{
			NGUITools.Destroy(item.gameObject);
		}
	}

	/// <summary>
	/// Plain ascending comparison: rank 5 against rank 9 returns -1, so 5 sorts first; equal ranks
	/// return 0.
	/// </summary>
	int CompareRank(UserDB.ArenaOppUserInfo a, UserDB.ArenaOppUserInfo b)
	{
		if(a.rank > b.rank)
			return 1;
		else if(a.rank < b.rank)
			return -1;
		
		return 0;
	}

	// called at ArenaOppUserItem.
	void OpenArenaReadyPopup(long gsn)
	{
		// The gsn must be stored before reading oppUserinfo, which searches by it.
		oppUserGsn = gsn;
		ArenaReadyPopup.Show(oppUserinfo);
		
		// The info view and opponent panel stay hidden until CloseArenaReadyPopup turns them back
		// on.
		arenaMainSceneInfoView.gameObject.SetActive(false);
		oppUserPanel.SetActive(false);
	}

	void CloseArenaReadyPopup()
	{
		ArenaReadyPopup.Close();
		
		arenaMainSceneInfoView.gameObject.SetActive(true);
		oppUserPanel.SetActive(true);
	}

	/// <summary>
	/// Redraws the info view so the defense team power reflects the new arrangement.
	/// </summary>
	void OnCloseArenaDefenseUnitArrangeUI()
	{
		arenaMainSceneInfoView.Reset();
	}
}
