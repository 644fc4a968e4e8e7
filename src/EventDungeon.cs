/*
 * Lists the current event dungeons from UserDB.instance.eventdungeonList in a scrollable grid,
 * keeps one item selected in selectedItem, and shows its boss stats, win or mission text, entry
 * requirements, AP cost and up to six rewards. Start builds the grid through Init and requests
 * fever events for the EventDungeon mode. Entry runs in three steps. OnStartBattle checks level,
 * VIP, once-only and AP limits and opens the rental character UI. The public BattleStart checks
 * again and sends the start request. OnStartEventDungeonResult copies the reply into UserDB and
 * loads the battle scene. Expiring grid items call RefreshList to rebuild the grid.
 */
using UnityEngine;
using System.Collections.Generic;

public class EventDungeon : MonoBehaviour
{
	public UITexture	bg;
	public UIGrid		dungeonGridView;

	public UILabel		stageTitle;
	public UILabel		bossLevel;

	//BossMonster Info
	public UILabel		bossHp;
	public UILabel		bossPower;
	public UILabel		bossDefence;
	public UILabel		bossSpeed;
	public UILabel		bossWeight;

	public UILabel		missionLabel;
	public UILabel		winCondition;
	public UILabel		enterCondition;
	public UILabel		needAp;

	public UILabel		bossName;
	public UISprite		bossClass;			//unit_classIcon
	public UISprite		bossGrade;			//unit_starIcon
	public UILabel		bossStrength;		//unit_StrengthValue
	public GameObject	stageReward;

	public UIAnimationCharacter	aniSprite;

	/// <summary>
	/// Grid items in the same order as UserDB.instance.eventdungeonList; Init picks the restored
	/// selection by its index here, and RefreshList clears and refills it.
	/// </summary>
	private List<EventDungeonGridItem>	itemList = new List<EventDungeonGridItem>();

	public GameObject winConditionObj;
	public GameObject missionObj;

	public UILabel userLevelCondition;
	public GameObject vipLevelCondition;

	/// <summary>
	/// GameObject of the chosen grid item, read by UpdateSelectedInfo, OnStartBattle and
	/// BattleStart; Init and RefreshList set it to null when no dungeon is listed.
	/// </summary>
	private GameObject	selectedItem;

	public FeverInfo feverInfo;

	/// <summary>
	/// Fever events from the last reply without error; UpdateFeverEventInfo hides feverInfo while
	/// this is empty.
	/// </summary>
	private List<FeverInfo.EventInfo> _feverEventInfoList = new List<FeverInfo.EventInfo>();

	private void Awake()
	{
	}

	void Start()
	{
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("BG_Dungeon") as Texture;

		Init();

		FETutorial.TutorialStart();
		
		// The reply arrives later in OnReceiveFeverEventInfo; until then feverInfo keeps its scene
		// state.
		StartCoroutine(
			NetworkManager.instance.RequestGetFeverEventInfo( UserDB.instance.gsn,(int)BattleSetupInfo.GameMode.EventDungeon, OnReceiveFeverEventInfo ) );
	}

	private void Init()
	{
		// Serial of the dungeon that BattleStart stored before the last battle, or 0 when nothing
		// was stored.
		long ESRL = MemPlayerPrefs.instance.GetInt64("LastEventDungeonSrl", 0);
		GameObject prefGridItem = Resources.Load("Prefabs/UI/EventDungeonGridItem") as GameObject;

		itemList.Clear();

		// Expired dungeons are removed from UserDB first, so they get no grid item.
		CheckTimeOut();

		int i = 0;
		int index = 0;
		foreach (UserDB.EventDungeonInfo info in UserDB.instance.eventdungeonList)
		{
			EventDungeonGridItem gridItem = CommonTools.AddChild(dungeonGridView.gameObject, prefGridItem, false).GetComponent<EventDungeonGridItem>();
			gridItem.name = "EventDungeonGridItem" + info.event_srl;
			gridItem.UpdateGridItem(info,RefreshList);
			itemList.Add(gridItem);
			UIEventListener.Get(gridItem.gameObject).onClick += OnItemClick;
			
			// If several items share the serial, the last one wins; if none match, i stays 0 and
			// the first item is chosen.
			if (gridItem.info.event_srl == ESRL)
			{
				i = index;
			}

			index++;
		}

		dungeonGridView.Reposition();

		// Scrolls the panel so the restored item is visible when it is fourth or later. For
		// example, i = 4 with a cellHeight of 100 moves the content up by 400, and
		// RestrictWithinBounds pulls it back if that passes the end of the list.
		if (i >= 3)
		{
			UIDraggablePanel panel = dungeonGridView.transform.parent.GetComponent<UIDraggablePanel>();
			float totalHeight = i * dungeonGridView.cellHeight;
			panel.MoveRelative(new Vector3(0, totalHeight, 0));
			panel.RestrictWithinBounds(true);
		}

		// The saved serial is used only once; a later visit without a battle starts on the first
		// item.
		MemPlayerPrefs.instance.DeleteKey("LastEventDungeonSrl");

		// With no dungeon left after CheckTimeOut, nothing is selected.
		selectedItem = itemList.Count > 0 ? itemList[i].gameObject : null;
		UpdateSelectedInfo();

		// OnStartBattle is handed to PvEManager.CheckDefeatRetry as its callback.
		PvEManager.CheckDefeatRetry(OnStartBattle);
	}

	private void OnReceiveFeverEventInfo(Dictionary<string, object> result, string error)
	{
		// On an error the previous fever list and panel state stay as they are.
		if(string.IsNullOrEmpty(error) == false)
			return;

		List<object> eventInfoList = result["EVENT_LIST"] as List<object>;

		_feverEventInfoList.Clear();

		// A null or non-list EVENT_LIST leaves the list empty, so UpdateFeverEventInfo hides the
		// panel.
		if(eventInfoList != null)
		{
			foreach(var eventInfo in eventInfoList)
			{
				FeverInfo.EventInfo feverEventInfo = new FeverInfo.EventInfo(eventInfo);

				_feverEventInfoList.Add(feverEventInfo);
			}
		}

		UpdateFeverEventInfo();
	}

	private void UpdateFeverEventInfo()
	{
		// Nothing to do when the scene has no fever panel assigned.
		if(feverInfo == null)
			return;

		if(_feverEventInfoList.Count <= 0)
		{
			feverInfo.gameObject.SetActive(false);
		}
		else
		{
			feverInfo.gameObject.SetActive(true);

			// Each time events are shown, the panel is shrunk to three quarters and moved to a
			// fixed spot.
			feverInfo.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
			feverInfo.transform.localPosition = new Vector3(-51f, -142f, -10f);

			feverInfo.UpdateInfo(_feverEventInfoList);
		}
	}

	private void OnItemClick(GameObject sender)
	{
		// EventDungeonGridItem gives this name to once-only dungeons that are already cleared;
		// they cannot be selected, and the message is shown instead.
		if(sender.name == "EventDungeonGridItemDisable")
		{
		   CommonTools.MessageBox( Localization.instance.Get("ONCE_CONDITION_DESC"), UIPopupType.OK);
			return;
		}

		// Clicking the current item does nothing. Otherwise every frame is cleared, and
		// UpdateSelectedInfo turns on the frame of the new item.
		if (selectedItem != sender)
		{
			foreach (EventDungeonGridItem gridItem in itemList)
			{
				gridItem.SetSelect(false);
			}

			selectedItem = sender;
			UpdateSelectedInfo();
		}
	}

	private void OnStartBattle()
	{
		EventDungeonGridItem item = selectedItem != null ? selectedItem.GetComponent<EventDungeonGridItem>() : null;
		if (item != null)
		{
			// Mode, region, base, difficulty and event serial are written to MemPlayerPrefs before
			// any check, so they stay set even when a check below stops the entry.
			UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.EventDungeon;

			int baseId = item.info.base_id;
			GameDB.GamePvEBase info = GameDB.instance.GetPvEBaseInfo(baseId);
			MemPlayerPrefs.instance.SetInt("selectedRegionID", info.pveRegionID);
			MemPlayerPrefs.instance.SetInt("selectedBaseID", baseId);

			// The difficulty chosen on the world map is reused, defaulting to normal.
			Difficultlist.GameDifficult diff = (Difficultlist.GameDifficult)MemPlayerPrefs.instance.GetInt("world_difficult", (int)Difficultlist.GameDifficult.DIFFICULT_NORMAL);
			MemPlayerPrefs.instance.SetInt("selectedDifficult", (int)diff);

			int ap = item.info.ap;

			MemPlayerPrefs.instance.SetInt64("eventDungeonSRL", item.info.event_srl);

			// Same level and VIP checks as in BattleStart; the VIP level counts only when
			// GameDB.instance.vipEnabled is set.
			if (UserDB.instance.level < item.info.user_level)
			{
				CommonTools.MessageBox(Localization.instance.Get("LEVEL_CONDITION_USER_DESC"), UIPopupType.OK);
				return;
			}
			if (GameDB.instance.vipEnabled && UserDB.instance.vipLevel < item.info.vip_level)
			{
				CommonTools.MessageBox(Localization.instance.Get("LEVEL_CONDITION_VIP_DESC"), UIPopupType.OK);
				return;
			}

			// A once-only dungeon is refused when eventdungeonOnceList holds an entry with both
			// the same event serial and the same base id.
			if (item.info.once == 1)
			{
				List<UserDB.EventDungeonOnceInfo> doneList = UserDB.instance.eventdungeonOnceList;

				for (int i = 0; i < doneList.Count; i++)
				{
					if (doneList[i].event_srl == item.info.event_srl && doneList[i].base_id == item.info.base_id)
					{
						CommonTools.MessageBox( Localization.instance.Get("ONCE_CONDITION_DESC"), UIPopupType.OK);
						return;
					}
				}
			}

			// InvadeHelper.IsInvadableState decides from the AP cost whether entry may go on; when
			// it returns false, this method stops without showing a message of its own.
			if(!InvadeHelper.IsInvadableState(ap, 2, 2, BattleSetupInfo.GameMode.EventDungeon))
				return;

			// The rental character UI is opened with GameMode.PvE, not EventDungeon.
			RentalFriendCharacterUI.Show(gameObject, BattleSetupInfo.GameMode.PvE);

			if (FETutorial.IsActive())
			{
				FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.PvEAttack);
			}
		}
	}

	public void BattleStart()
	{
		// OnStartEventDungeonResult unlocks input once a reply arrives without error.
		CommonTools.LockInputForNGUI();

		// selectedItem must be set here; the checks below repeat those of OnStartBattle right
		// before the request.
		EventDungeonGridItem item = selectedItem.GetComponent<EventDungeonGridItem>();
		if (UserDB.instance.level < item.info.user_level)
		{
			CommonTools.MessageBox(Localization.instance.Get("LEVEL_CONDITION_USER_DESC"), UIPopupType.OK);
			return;
		}
		if (GameDB.instance.vipEnabled && UserDB.instance.vipLevel < item.info.vip_level)
		{
			CommonTools.MessageBox(Localization.instance.Get("LEVEL_CONDITION_VIP_DESC"), UIPopupType.OK);
			return;
		}
		// Remembered so Init reselects this dungeon when the scene loads again.
		MemPlayerPrefs.instance.SetInt64("LastEventDungeonSrl", item.info.event_srl);
		// For a once-only dungeon, the remembered serial is replaced by the first repeatable
		// dungeon in the list, so Init does not come back to an entry that may then be cleared; if
		// every dungeon is once-only, the serial stays.
		if (item.info.once == 1)
		{
			for (int i = 0; i < UserDB.instance.eventdungeonList.Count; i++)
			{
				if (UserDB.instance.eventdungeonList[i].once == 0)
				{
					MemPlayerPrefs.instance.SetInt64("LastEventDungeonSrl", UserDB.instance.eventdungeonList[i].event_srl);
					break;
				}
			}
			List<UserDB.EventDungeonOnceInfo> doneList = UserDB.instance.eventdungeonOnceList;

			for (int i = 0; i < doneList.Count; i++)
			{
				if (doneList[i].event_srl == item.info.event_srl && doneList[i].base_id == item.info.base_id)
				{
					CommonTools.MessageBox(Localization.instance.Get("ONCE_CONDITION_DESC"), UIPopupType.OK);
					return;
				}
			}
		}

		// At most one rental source is sent: a friend first, then an adventurer, then a guild
		// mercenary, judged by which MemPlayerPrefs key exists. The other two stay 0.
		long rentalUnitGSN = 0;
		long advtRentalUnitGSN = 0;
		long rentalMercenaryCharacterSrl = 0;

		if (MemPlayerPrefs.instance.HasKey("RentalFriendInfo"))
		{
			UserDB.UserFriendInfo info = MemPlayerPrefs.instance.GetObject("RentalFriendInfo") as UserDB.UserFriendInfo;
			rentalUnitGSN = info.gsn;
		}
		else if (MemPlayerPrefs.instance.HasKey("AdventurerInfo"))
		{
			UserDB.RecommendFrindInfo info = MemPlayerPrefs.instance.GetObject("AdventurerInfo") as UserDB.RecommendFrindInfo;
			advtRentalUnitGSN = info.gsn;
		}
		else if (MemPlayerPrefs.instance.HasKey("RentalMercenaryInfo"))
		{
			Guild.MercenaryInfo info = MemPlayerPrefs.instance.GetObject("RentalMercenaryInfo") as Guild.MercenaryInfo;
			rentalMercenaryCharacterSrl = info.characterSrl;
		}

		StartCoroutine(
				NetworkManager.instance.RequestStartEventDungeon(rentalUnitGSN,
													   advtRentalUnitGSN,
													   item.info.event_srl,
													   item.info.base_id,
													   rentalMercenaryCharacterSrl,
													   OnStartEventDungeonResult)
			);
	}

	private void OnStartEventDungeonResult(Dictionary<string, object> result, string error)
	{
		if (string.IsNullOrEmpty(error) == false)
			return;

		CommonTools.UnlockInputForNGUI();

		Dictionary<string, object> apInfo = result["USER_AP_INFO"] as Dictionary<string, object>;
		// The AP state after entry comes from the reply's USER_AP_INFO and is handed to
		// NetworkCommonHandler.
		NetworkCommonHandler.instance.OnAPInfoResult(apInfo);

		// When the friend rental worked, the player gains the friend_lend_summonstone balance
		// value in stone, and the lender's rental time is stored. A positive serial is looked up
		// in friendList; zero or below is looked up in npcfriendList by the same value cast to
		// int.
		bool rentalSuccess = System.Convert.ToBoolean(result["RENTAL_SUCCESS"]);
		if (rentalSuccess == true)
		{
			long rentalFriendGsn = System.Convert.ToInt64(result["RENTAL_FRIEND_GSN"]);
			string rentalDate = System.Convert.ToString(result["RENTAL_TIME"]);

			UserDB.instance.stone += GameDB.instance.GetBalanceSettingValue("friend_lend_summonstone");
			if (rentalFriendGsn > 0)
				UserDB.instance.friendList[rentalFriendGsn].unitRentalDate = rentalDate;
			else
				UserDB.instance.npcfriendList[(int)rentalFriendGsn].unitRentalDate = rentalDate;
		}
		else
		{
			// Only the friend rental key is removed on failure; AdventurerInfo is left in place.
			MemPlayerPrefs.instance.DeleteKey("RentalFriendInfo");
		}

		// Mercenary fields are read only when the reply has them. On success the stored mercenary
		// gets its new rental time if it is known, and the rental cost is taken from silver even
		// when the serial is 0 or unknown.
		if (result.ContainsKey("RENTAL_MERCENARY_SUCCESS"))
		{
			bool mercenaryRentalSuccess = System.Convert.ToBoolean(result["RENTAL_MERCENARY_SUCCESS"]);
			if (mercenaryRentalSuccess == true)
			{
				long mercenaryCharSrl = System.Convert.ToInt64(result["RENTAL_MERCENARY_SRL"]);
				string mercenaryRentalDate = System.Convert.ToString(result["RENTAL_MERCENARY_TIME"]);

				if (mercenaryCharSrl > 0)
				{
					Guild.MercenaryInfo info = UserDB.instance.GetGuildMercenaryInfo(mercenaryCharSrl);
					if (info != null)
					{
						info.rentalDate = mercenaryRentalDate;
						UserDB.instance.SetGuildMercenaryInfo(info);
					}
				}

				int mercenaryRentalCost = System.Convert.ToInt32(result["RENTAL_MERCENARY_COST"]);
				UserDB.instance.silver -= mercenaryRentalCost;
			}
			else
			{
				MemPlayerPrefs.instance.DeleteKey("RentalMercenaryInfo");
			}
		}

		if (result.ContainsKey("WEEK_PVE_COUNT"))
		{
			UserDB.instance.week_pve_count = System.Convert.ToInt32(result["WEEK_PVE_COUNT"]);
		}

		// Drop box results from an earlier battle are reset before the new ones are read.
		UserDB.instance.resultDropBoxGold = 0;
		UserDB.instance.resultDropBoxSilver = 0;
		UserDB.instance.dropBoxInfo = new List<DropBoxItem.DropBoxInfo>();
		UserDB.instance.setCharacterDropBoxInfo = new List<DropBoxItem.DropBoxInfo>();

		// DROPBOX is a list of slots, each a list of reward dictionaries; every reward is added,
		// in order, to both dropBoxInfo and setCharacterDropBoxInfo.
		if (true == result.ContainsKey("DROPBOX") && result["DROPBOX"] != null)
		{
			List<object> boxRewardList = result["DROPBOX"] as List<object>;

			foreach( object slot in boxRewardList )
			{
				List<object> slotRewards = slot as List<object>;

				foreach( object item in slotRewards)
				{
					Dictionary<string, object> dropBoxInfo = item as Dictionary<string, object>;
					DropBoxItem.DropBoxInfo info = new DropBoxItem.DropBoxInfo();

					info.characterId = System.Convert.ToInt32(dropBoxInfo["CHARACTER_ID"]);
					info.boxType = System.Convert.ToInt32(dropBoxInfo["BOX_TYPE"]);
					info.rewardType = System.Convert.ToInt32(dropBoxInfo["TYPE"]);
					info.rewardValue = System.Convert.ToInt32(dropBoxInfo["VALUE"]);
					info.rewardNum = System.Convert.ToInt32(dropBoxInfo["COUNT"]);

					UserDB.instance.dropBoxInfo.Add(info);
					UserDB.instance.setCharacterDropBoxInfo.Add(info);
				}
			}
		}
		else
		{
			if (null != UserDB.instance.dropBoxInfo)
				UserDB.instance.dropBoxInfo.Clear();

			if( null != UserDB.instance.setCharacterDropBoxInfo)
				UserDB.instance.setCharacterDropBoxInfo.Clear();
		}

		// The battle scene loads only after UserDB holds the AP, rental and drop box data above.
		CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.EventDungeon);
	}

	public void RefreshList()
	{
		// Expired dungeons are removed first, including the one whose timer called this method.
		CheckTimeOut();

		GameObject prefGridItem = Resources.Load("Prefabs/UI/EventDungeonGridItem") as GameObject;
		itemList.Clear();
		// The includeInactive argument is true so hidden items are destroyed too. itemList is
		// rebuilt, and selectedItem is moved to the rebuilt item of the same dungeon.
		EventDungeonGridItem[] dungeonItem = dungeonGridView.GetComponentsInChildren<EventDungeonGridItem>(true);
		// The selection is kept by event serial because its GameObject is destroyed below; the
		// serial is 0 when nothing is selected.
		long selectedSrl = selectedItem ? selectedItem.GetComponent<EventDungeonGridItem>().info.event_srl : 0;
		selectedItem = null;

		foreach( EventDungeonGridItem item in dungeonItem )
		{
			// Destroying an item also ends its countdown coroutine, so old timers do not call
			// RefreshList again.
			NGUITools.Destroy(item.gameObject);
		}
		foreach (UserDB.EventDungeonInfo info in UserDB.instance.eventdungeonList)
		{
			EventDungeonGridItem gridItem = CommonTools.AddChild(dungeonGridView.gameObject, prefGridItem, false).GetComponent<EventDungeonGridItem>();
			// Each new item gets RefreshList again as its expiry callback.
			gridItem.UpdateGridItem(info,RefreshList);
			itemList.Add(gridItem);
			UIEventListener.Get(gridItem.gameObject).onClick += OnItemClick;
			if (info.event_srl == selectedSrl)
				selectedItem = gridItem.gameObject;
		}
		dungeonGridView.Reposition();
		// When the selected dungeon expired or nothing was selected, the first item becomes the
		// selection.
		if (selectedItem == null && itemList.Count > 0)
			selectedItem = itemList[0].gameObject;
		UpdateSelectedInfo();
	}

	private void UpdateSelectedInfo()
	{
		// With no selection, the panel keeps whatever it last showed.
		if (selectedItem)
		{
			selectedItem.GetComponent<EventDungeonGridItem>().SetSelect(true);

			//Update UI Info

			EventDungeonGridItem item = selectedItem.GetComponent<EventDungeonGridItem>();
			GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(item.info.bossmonster_characterId);

			aniSprite.isAlwaysIdle = true;
			aniSprite.SetCharacter(charInfo.characterID, charInfo.grade, 0.55f);
			stageTitle.text = item.info.name;

			int level = item.info.bossmonster_level;
			int strengthGrade = item.info.bossmonster_strength_grade;

			bossLevel.text = "Lv" + level.ToString();
			bossName.text = charInfo.name;
			bossClass.spriteName = "Unit_CharacInfo_ClassIcon_" + ((int)charInfo.classType).ToString();
			bossClass.MakePixelPerfect();
			bossGrade.spriteName = "Icon_Star_s_" + charInfo.grade;
			bossGrade.MakePixelPerfect();
			bossStrength.text = "+" + strengthGrade.ToString();

			//BossMonster Info
			bossHp.text = item.info.bossmonster_hp.ToString();
			// Indexes 1 to 4 of the base stats fill power, defence, speed and weight; HP comes
			// from the dungeon's own bossmonster_hp.
			bossPower.text = charInfo.stats[1].ToString();
			bossDefence.text = charInfo.stats[2].ToString();
			bossSpeed.text = charInfo.stats[3].ToString();
			bossWeight.text = charInfo.stats[4].ToString();

			// With a level or strength grade above 0, CharacterHelper.GetStat recomputes the four
			// values for that level and grade.
			if (strengthGrade > 0 || level > 0)
			{
				bossPower.text = CharacterHelper.GetStat(eStatType.Power, charInfo.characterID, strengthGrade, level).ToString();
				bossDefence.text = CharacterHelper.GetStat(eStatType.Defence, charInfo.characterID, strengthGrade, level).ToString();
				bossSpeed.text = CharacterHelper.GetStat(eStatType.Speed, charInfo.characterID, strengthGrade, level).ToString();
				bossWeight.text = CharacterHelper.GetStat(eStatType.Mass, charInfo.characterID, strengthGrade, level).ToString();
			}

			GameDB.GamePvEBase pveBase = GameDB.instance.GetPvEBaseInfo(item.info.base_id);
			GameDB.MapFeatureInfo mapFeature = GameDB.instance.GetMapFeatureInfo(item.info.map_feature);

			// A reward_style of 1 shows the mission text and hides the win condition; any other
			// value shows the win condition.
			if(item.info.reward_style == 1)
			{
				missionObj.SetActive(true);
				winConditionObj.SetActive(false);
				missionLabel.text = item.info.mission_desc;
			}
			else
			{
				missionObj.SetActive(false);
				winConditionObj.SetActive(true);
				if (item.info.user_win_kill_leader)
				{
					winCondition.text = string.Format(Localization.instance.Get("WIN_CONDITION2"), item.info.turn_limit);
				}
				else
				{
					// The base's text holds a [turn] placeholder; with a turn_limit of 20, it
					// becomes 20.
					winCondition.text = pveBase.winConditionText.Replace("[turn]", item.info.turn_limit.ToString());
				}
			}

			// A user_level below 1 means there is no level requirement.
			if(item.info.user_level < 1)
			{
				userLevelCondition.text = Localization.instance.Get("NO_CONDITION_USER");
			}
			else
			{
				userLevelCondition.text = string.Format(Localization.instance.Get("LEVEL_CONDITION_USER"), item.info.user_level);
			}

			// With VIP off, the whole condition object is hidden. With VIP on, the label text is
			// set only when a child label exists, and the object's active state is not changed
			// here.
			if(GameDB.instance.vipEnabled)
			{
				UILabel vipLevelConditionLabel = vipLevelCondition.GetComponentInChildren<UILabel>();
				if (vipLevelConditionLabel != null)
				{
					if(item.info.vip_level < 1)
					{
						vipLevelConditionLabel.text = Localization.instance.Get("NO_CONDITION_VIP");
					}
					else
					{
						vipLevelConditionLabel.text = string.Format(Localization.instance.Get("LEVEL_CONDITION_VIP"), item.info.vip_level);
					}
				}
			}
			else
			{
				vipLevelCondition.SetActive(false);
			}

			enterCondition.text = mapFeature.desc;
			needAp.text = item.info.ap.ToString();

			// All six DisplayReward slots are hidden first, so slots not refilled below stay
			// hidden.
			for (int i = 0; i < 6; i++)
			{
				string objName = "DisplayReward_" + (i + 1).ToString();
				DisplayRewardSlot rewardSlot = stageReward.transform.Find(objName).GetComponent<DisplayRewardSlot>();
				rewardSlot.gameObject.SetActive(false);
			}

			// Main rewards, then sub rewards, fill slots in order, skipping entries whose
			// reward_type is 0 or below. For example, main types 5, 0, 3 and sub types 2, 0, 0 put
			// main rewards in slots 1 and 2, the sub reward in slot 3, and leave slots 4 to 6
			// hidden. Both arrays need at least three entries.
			int index = 1;
			for (int i = 0; i < 3; i++)
			{
				if (item.info.main_reward[i].reward_type > 0)
				{
					string objName = "DisplayReward_" + index.ToString();
					DisplayRewardSlot rewardSlot = stageReward.transform.Find(objName).GetComponent<DisplayRewardSlot>();
					rewardSlot.gameObject.SetActive(true);
					rewardSlot.Reset();
					rewardSlot.UpdateRewardSlot(item.info.main_reward[i].reward_type, item.info.main_reward[i].reward_value, item.info.main_reward[i].reward_count);
					if (item.info.main_reward[i].reward_type == 7)
					{
						rewardSlot.ResizeEventDungeonReward();
					}
					++index;
				}
			}

			for (int i = 0; i < 3; i++)
			{
				if (item.info.sub_reward[i].reward_type > 0)
				{
					string objName = "DisplayReward_" + index.ToString();
					DisplayRewardSlot rewardSlot = stageReward.transform.Find(objName).GetComponent<DisplayRewardSlot>();
					rewardSlot.gameObject.SetActive(true);
					rewardSlot.Reset();
					rewardSlot.UpdateRewardSlot(item.info.sub_reward[i].reward_type, item.info.sub_reward[i].reward_value, item.info.sub_reward[i].reward_count);
					if (item.info.sub_reward[i].reward_type == 7)
					{
						rewardSlot.ResizeEventDungeonReward();
					}
					++index;
				}
			}
		}
	}

	private void CheckTimeOut()
	{
		// Walks backwards so RemoveAt does not skip the entry after a removed one. Any dungeon
		// whose enddate is now or earlier in local time is dropped from the shared UserDB list.
		for (int i = UserDB.instance.eventdungeonList.Count - 1; i >= 0; i--)
		{
			if (UserDB.instance.eventdungeonList[i].enddate <= System.DateTime.Now)
				UserDB.instance.eventdungeonList.RemoveAt(i);
		}
	}
}
