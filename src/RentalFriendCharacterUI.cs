/*
 * Builds and drives the screen shown before a battle, where the player picks one helper leader
 * character from NPC friends, friends, a capped set of recommended "adventurers", or guild
 * mercenaries. Show first requests recommended friends, then instantiates the prefab and calls
 * Initialize. Initialize filters the UserDB lists into this class's dictionaries and hands off to
 * RentalUIActive, which spawns the grid items. The Start button stores the chosen helper under
 * MemPlayerPrefs keys and runs the map-feature and empty-party-slot checks, which may open popups
 * offering auto-arrange. The start path ends by sending "BattleStart" to the stored game mode
 * manager and destroying this object; selection state lives in the grid items themselves.
 */
using UnityEngine;
using System.Collections.Generic;

public class RentalFriendCharacterUI : MonoBehaviour
{
	/// <summary>
	/// Cap on recommended-friend entries, passed to RequestRecommendFriendList and also used to
	/// stop filling adventurerList.
	/// </summary>
	const int ADVENTURER_LIMIT = 5;
	public GameObject rentalUI;
	public UIGrid rentalGridView;
	public UIGrid rentalMercenaryGridView;
	public GameObject friendLeaderPanel;
	public GameObject guildMercenaryPanel;
	public GameObject Tab;
	public GameObject friendRentalMsg;
	
	public UIImageButton tab_0;
	public UIImageButton tab_1;
	public UILabel labelTab0;
	public UILabel labelTab1;
	
	public UILabel resurrectionValue;
	
	
	/// <summary>
	/// NPC friends and friends that have a leader character, keyed by gsn; OnStartClick looks up a
	/// selected gsn here first, so a gsn found here is treated as a friend rather than an
	/// adventurer.
	/// </summary>
	Dictionary<long, UserDB.UserFriendInfo> rentalableFriendList = new Dictionary<long, UserDB.UserFriendInfo>();
	/// <summary>
	/// Friend and adventurer grid items together, in creation order: rentable friends, adventurers,
	/// then disabled friends; GetArrangeableRentalFriend walks this order and returns the first
	/// usable entry.
	/// </summary>
	List<RentalFriendCharacterGridItem> rentalableFriendGridItemList = new List<RentalFriendCharacterGridItem>();

	/// <summary>
	/// Recommended friends that have a leader, excluding any gsn already in rentalableFriendList,
	/// capped at ADVENTURER_LIMIT.
	/// </summary>
	Dictionary<long, UserDB.RecommendFrindInfo> adventurerList = new Dictionary<long, UserDB.RecommendFrindInfo>();
	/// <summary>
	/// Guild mercenaries keyed by characterSrl rather than gsn; grid items are resolved back to
	/// their info through their characterSrl.
	/// </summary>
	Dictionary<long, Guild.MercenaryInfo> renatalableGuildMercenaryList = new Dictionary<long, Guild.MercenaryInfo>();
	List<GuildMercenaryCharacterItem> rentalableMercenaryGridItemList = new List<GuildMercenaryCharacterItem>();

	/// <summary>
	/// Receives the "BattleStart" message when a battle is launched; set in Initialize.
	/// </summary>
	GameObject gameModeManager = null;
	
	/// <summary>
	/// The UI is created only inside the completion callback of the recommended-friend request, so
	/// recommendFriendList is filled by the time Initialize reads it; the prefab is parented under
	/// the camera of the first UIRoot.
	/// </summary>
	public static void Show(GameObject gameModeManager, BattleSetupInfo.GameMode gameMode)
	{
		UserDB.instance.RequestRecommendFriendList(ADVENTURER_LIMIT, () => {
			UIRoot uiRoot = UIRoot.list[0];
			Camera cam = uiRoot.GetComponentInChildren<Camera>();
			GameObject go = CommonTools.AddChild(cam.gameObject, Resources.Load("Prefabs/UI/RentalFriendCharacterUI") as GameObject, true);
			go.GetComponent<RentalFriendCharacterUI>().Initialize(gameModeManager, gameMode);	
		});
	}
	
	/// <summary>
	/// Fills the dictionaries from UserDB, builds both grids and marks the friend tab (index 0) as
	/// active. The "no friend" label depends only on rentalableFriendList, so adventurers and
	/// mercenaries do not count toward it.
	/// </summary>
	public void Initialize(GameObject gameModeManager, BattleSetupInfo.GameMode gameMode)
	{
		rentalableFriendList.Clear();
		rentalableFriendGridItemList.Clear();
		renatalableGuildMercenaryList.Clear();
		
		this.gameModeManager = gameModeManager;
		
		if(resurrectionValue != null)
		{			
			resurrectionValue.text = UserDB.instance.resurrection_stone.ToString();
		}
		
		// NPC friends are enumerated with int keys but stored by their gsn alongside regular
		// friends.
		foreach(KeyValuePair<int, UserDB.UserFriendInfo> pair in UserDB.instance.npcfriendList)
		{	
			if (pair.Value.leaderCharacter != null)
			{	
				rentalableFriendList.Add(pair.Value.gsn, pair.Value);
			}
		}
		
		foreach(KeyValuePair<long, UserDB.UserFriendInfo> pair in UserDB.instance.friendList)
		{	
			if (pair.Value.leaderCharacter != null)
			{	
				rentalableFriendList.Add(pair.Value.gsn, pair.Value);
			}
		}
		
		foreach(KeyValuePair<long, UserDB.RecommendFrindInfo> pair in UserDB.instance.recommendFriendList)
		{
			UserDB.RecommendFrindInfo rentalFriendInfo = pair.Value;
			// Example: with 8 recommendations that all have leaders and none already friends, the
			// loop adds 5 and breaks right after the fifth because Count reaches 5.
			if (rentalFriendInfo.leaderCharacter != null && !rentalableFriendList.ContainsKey(rentalFriendInfo.gsn))
			{
				adventurerList.Add(rentalFriendInfo.gsn, rentalFriendInfo);
				
				if(adventurerList.Count >= ADVENTURER_LIMIT)//Limit 5 friends' leader character
					break;
			}
		}
		
		foreach(KeyValuePair<long, Guild.MercenaryInfo> pair in UserDB.instance.GetGuildMercenaryList())
        {
            // Entries whose gsn equals the player's own are skipped, so the player's own
            // characters are not offered for rent.
            if (pair.Value.leaderCharacter != null && pair.Value.gsn != UserDB.instance.gsn)
            {
				renatalableGuildMercenaryList.Add(pair.Value.characterSrl, pair.Value);
            }
        }	
		
		bool existFriend = false;
		if(rentalableFriendList.Count > 0)
		{
			existFriend = true;
		}			
		RentalUIActive(existFriend);
		UpdateTabButton(0);
		
		//Unit Arrange
        transform.FindChild("UnitArrangeUI").GetComponent<UnitArrangeUI>().openCharacterInfoUIDelegate = OnClickUnitArrangeSlot;
	}
	
	/// <summary>
	/// Spawns grid items in a fixed order: rentable friends, adventurers, rentable mercenaries,
	/// then the non-rentable friends and mercenaries, which are appended last and shown disabled,
	/// so usable entries come first after Reposition. Button click handlers are added with += on
	/// each call.
	/// </summary>
	void RentalUIActive(bool existFriend)
	{
		rentalUI.SetActive(true);
		DisplayGuildInfo();

		GameObject startButton = rentalUI.transform.FindChild("MenuPanel/StartButton").gameObject;
		GameObject closeButton = rentalUI.transform.FindChild("CloseButton").gameObject;
		GameObject inviteButton = rentalUI.transform.FindChild("MenuPanel/InviteButton").gameObject;
		UIEventListener.Get(startButton).onClick += OnStartClick;
		UIEventListener.Get(closeButton).onClick += OnCloseClick;
		UIEventListener.Get(inviteButton).onClick += OnInviteClick;
		GameObject rentalFriendItemPrefab = Resources.Load("Prefabs/UI/RentalFriendCharacterGridItem") as GameObject;
		List<UserDB.UserFriendInfo> disableRentalableFriendList = new List<UserDB.UserFriendInfo>();
		
		int rentalCount = 0;
		foreach (KeyValuePair< long, UserDB.UserFriendInfo> pair in rentalableFriendList)
		{
			if (pair.Value.leaderCharacter != null)
			{	
				// IsRentalable decides between a clickable item now and a disabled item appended
				// after all rentable entries.
				if(pair.Value.IsRentalable())
				{
					RentalFriendCharacterGridItem rentalFriendItem = CommonTools.AddChild(rentalGridView.gameObject, rentalFriendItemPrefab).GetComponent<RentalFriendCharacterGridItem>();
					rentalFriendItem.UpdateGridItem(pair.Value);
					rentalableFriendGridItemList.Add(rentalFriendItem);

					UIEventListener.Get(rentalFriendItem.gameObject).onClick += OnRentalFriendUnitClick;			
					rentalCount++;
				}
				else
				{
					disableRentalableFriendList.Add(pair.Value);
				}
			}
		}

		// Adventurers get no rentable check; every one with a leader becomes an enabled item.
		foreach (KeyValuePair< long, UserDB.RecommendFrindInfo> pair in adventurerList)
		{
			if (pair.Value.leaderCharacter == null)
			{
				continue;
			}	
			
			RentalFriendCharacterGridItem rentalFriendItem = CommonTools.AddChild(rentalGridView.gameObject, rentalFriendItemPrefab).GetComponent<RentalFriendCharacterGridItem>();
			rentalFriendItem.UpdateGridItem(pair.Value);		
			rentalableFriendGridItemList.Add(rentalFriendItem);
			
			UIEventListener.Get(rentalFriendItem.gameObject).onClick += OnRentalFriendUnitClick;			
			rentalCount++;
		}

		GameObject rentalMercenaryItemPrefab = Resources.Load("GuildMercenaryCharacterItem") as GameObject;
		List<Guild.MercenaryInfo> disableRentalableMercenaryList = new List<Guild.MercenaryInfo>();
		
		int rentalMercenaryCount = 0;
		foreach (KeyValuePair< long, Guild.MercenaryInfo> pair in renatalableGuildMercenaryList)
		{
			if (pair.Value.leaderCharacter != null)
			{	
				if(pair.Value.IsRentalable())
				{
					GuildMercenaryCharacterItem rentalMercenaryItem = CommonTools.AddChild(rentalMercenaryGridView.gameObject, rentalMercenaryItemPrefab).GetComponent<GuildMercenaryCharacterItem>();
					// The second argument of SetInfo is true here for rentable mercenaries and
					// false in the disabled pass below.
					rentalMercenaryItem.SetInfo(pair.Value, true);
					rentalableMercenaryGridItemList.Add(rentalMercenaryItem);

					UIEventListener.Get(rentalMercenaryItem.gameObject).onClick += OnRentalMercenaryUnitClick;		
		
					rentalMercenaryCount++;
				}
				else
				{
					disableRentalableMercenaryList.Add(pair.Value);
				}
			}
		}

		foreach (UserDB.UserFriendInfo friend in disableRentalableFriendList)
		{
			if (friend.leaderCharacter == null)
			{
				continue;
			}			
			
			RentalFriendCharacterGridItem rentalFriendItem = CommonTools.AddChild(rentalGridView.gameObject, rentalFriendItemPrefab).GetComponent<RentalFriendCharacterGridItem>();
			rentalFriendItem.UpdateGridItem(friend);		
			rentalableFriendGridItemList.Add(rentalFriendItem);
			
			UIEventListener.Get(rentalFriendItem.gameObject).onClick += OnRentalFriendUnitClick;			
			
			// Disabled items still carry the click handler; OnRentalFriendUnitClick returns early
			// for senders named "disabled", and GetArrangeableRentalFriend skips items whose state
			// is Disabled.
			rentalFriendItem.OnDisabled();
		}

		foreach (Guild.MercenaryInfo friend in disableRentalableMercenaryList)
		{
			if (friend.leaderCharacter == null)
			{
				continue;
			}			
			
			GuildMercenaryCharacterItem rentalMercenaryItem = CommonTools.AddChild(rentalMercenaryGridView.gameObject, rentalMercenaryItemPrefab).GetComponent<GuildMercenaryCharacterItem>();
			rentalMercenaryItem.SetInfo(friend, false);
            rentalableMercenaryGridItemList.Add(rentalMercenaryItem);

            UIEventListener.Get(rentalMercenaryItem.gameObject).onClick += OnRentalMercenaryUnitClick;			
						
			rentalMercenaryItem.OnDisabled();
		}

		// Lays out each grid once all its children have been added.
		rentalGridView.Reposition();
		rentalMercenaryGridView.Reposition();

		// NofriendLabel appears only when there are no friends or NPC friends, even if adventurers
		// or mercenaries exist.
		if(!existFriend)
		{
			rentalUI.transform.FindChild("ContentsPanel/NofriendLabel").gameObject.SetActive(true);
		}
	}
	
	void BGUIActive(bool active)
	{
		transform.FindChild("BG").gameObject.SetActive(active);
	}
	
	/// <summary>
	/// Toggles single selection in the friend grid: clicking the selected item deselects it, and
	/// clicking another item deselects the current one and selects the sender, so at most one item
	/// is left Selected.
	/// </summary>
	void OnRentalFriendUnitClick(GameObject sender)
	{
		if (sender.name == "disabled")
			return;

		RentalFriendCharacterGridItem selectedItem = null;
		foreach (RentalFriendCharacterGridItem item in rentalableFriendGridItemList)
		{
			if (item.state == RentalFriendCharacterGridItem.GridITemState.Selected)
			{
				selectedItem = item;
				break;
			}
		}

		if (sender.GetComponent<RentalFriendCharacterGridItem>() == selectedItem)
		{
			selectedItem.OnNormaled();
		}
		else
		{
			if (selectedItem)
				selectedItem.OnNormaled();
			sender.GetComponent<RentalFriendCharacterGridItem>().OnSelected();
		}
	}
	
	/// <summary>
	/// Locked slots and slots already holding a character (characterSrl &gt;= 0) are ignored; only
	/// an empty unlocked slot opens the auto-arrange popup, with no cancel action.
	/// </summary>
	void OnClickUnitArrangeSlot(int slotIdx)
	{
		UnitArrangeUI rua = transform.FindChild("UnitArrangeUI").GetComponent<UnitArrangeUI>();
		UnitArrangeSlotItem usi = rua.GetArrangeSlotItem(slotIdx);
		if (usi.IsLock == true)
		{
			return;
		}
		else
		{
			if (usi.characterSrl >= 0)
				return;	
			else
			{
				MessageBoxForEmptySlot(Localization.instance.Get("ARRANGE_UNIT_EMPTY_SLOT"));
			}
		}		
	}
	
	/// <summary>
	/// With showEffect set, only the start button's Effect object is turned on and this method does
	/// not start the battle; otherwise the start path runs at once.
	/// </summary>
	void OnStartGame(bool showEffect)
	{
		if(showEffect)
		{
			rentalUI.transform.FindChild("MenuPanel/StartButton").transform.FindChild("Effect").gameObject.SetActive(true);;
		}
		else
		{
			StartWithFriendEffectFinish();
		}
	}
	

	/// <summary>
	/// Tests one map entry condition against a character: grade, strengthGrade and race must fall
	/// within [valuemin, valuemax] inclusive, class must equal valuemin exactly, and gender or
	/// unknown types pass. Example: CONDITION_GRADE with min 3 and max 5 accepts a grade-4
	/// character and rejects grade 6.
	/// </summary>
	bool CheckEnterLimit(UserDB.UserOwnedCharacter character, int condition, int valuemin, int valuemax)
    {
        switch ((MapFeatureCondition)condition)
        {
            case MapFeatureCondition.CONDITION_GRADE:
				return character.grade >= valuemin && character.grade <= valuemax;
            case MapFeatureCondition.CONDITION_STRENTH:
				return character.strengthGrade >= valuemin && character.strengthGrade <= valuemax;
            case MapFeatureCondition.CONDITION_CLASS:
                return (int)character.characterInfo.classType == valuemin;
            case MapFeatureCondition.CONDITION_RACE:
                return (int)character.characterInfo.race >= valuemin && (int)character.characterInfo.race <= valuemax;
            case MapFeatureCondition.CONDITION_GENDER:
                break;
        }

        return true;
    }
	
	/// <summary>
	/// Returns owned characters that are not already in a party slot and, when the map feature type
	/// is 1, pass every condition whose type is above -1. Because &amp;&amp; binds tighter than ||,
	/// each condition line forms its own removal reason. The index advances only when nothing is
	/// removed, so removing in place skips no entry.
	/// </summary>
	List<UserDB.UserOwnedCharacter> GetArrangeableCharacters()
	{
		GameDB.MapFeatureInfo mapFeatureInfo = GetMapFeatureInfo();
		bool checkEnterLimit = mapFeatureInfo != null && mapFeatureInfo.mapfeature_type == 1;
		List<long> characterSlotInfo = UserDB.instance.GetCharacterSlotInfo();
		List<UserDB.UserOwnedCharacter> list = UserDB.instance.GetAllUserOwnedCharacters();
		for (int i = 0; i < list.Count; )
		{
			UserDB.UserOwnedCharacter character = list[i];
			if (-1 != characterSlotInfo.IndexOf(character.characterSerial) ||
				(checkEnterLimit && mapFeatureInfo.condition_type1 > -1) && false == CheckEnterLimit(character, mapFeatureInfo.condition_type1, mapFeatureInfo.condition_value_min1, mapFeatureInfo.condition_value_max1) ||
				(checkEnterLimit && mapFeatureInfo.condition_type2 > -1) && false == CheckEnterLimit(character, mapFeatureInfo.condition_type2, mapFeatureInfo.condition_value_min2, mapFeatureInfo.condition_value_max2))
			{
				list.RemoveAt(i);
			}
			else
			{
				++i;
			}
		}
		return list;
	}
	
	void AutoUnitArrange()
	{
		List<UserDB.UserOwnedCharacter> list = GetArrangeableCharacters();
        // Sorts by GetPowerStat in descending order, so the strongest free characters fill empty
        // slots first.
        list.Sort((UserDB.UserOwnedCharacter l, UserDB.UserOwnedCharacter r) => { return r.GetPowerStat(-1) - l.GetPowerStat(-1); });
		// Only the first maxTeamCharacter slots for the player's level are considered.
		int maxUnitCount = GameDB.instance.GetUserLevelTable(UserDB.instance.level).maxTeamCharacter;
		List<long> slotInfo = UserDB.instance.GetCharacterSlotInfo();
		int lackCount = 0;
		// lackCount starts as the number of empty slots (negative serial) and drops with each
		// confirmed fill. Example: 5 slots with 2 empty and one arrangeable character leave
		// lackCount at 1, which shows LACK_UNIT_AUTO_ARRANGE.
		for(int slot = 0; slot < maxUnitCount; ++slot)
		{
			if(slotInfo[slot] < 0)
			{
				++lackCount;
			}
		}
		bool bModified = false;
		// slot advances on every iteration but i only when a slot was empty, so the i-th strongest
		// character goes into the i-th empty slot.
		for(int slot = 0, i = 0; slot < maxUnitCount && i < list.Count; ++slot)
		{
			if(slotInfo[slot] < 0)
			{
				UserDB.instance.SetCharacterSerialInParty(slot, list[i++].characterSerial);
				// The slot is read back to confirm the assignment; -1 means it did not take, so it
				// is logged and neither lackCount nor bModified changes.
				long srl = UserDB.instance.GetCharacterSrlBySlotID(slot);
				if( srl == -1)
				{
					CommonTools.LogError("RentalFriendCharacterUI, AutoUnitArrange, Failed");
				}
				else
				{
					--lackCount;
					bModified = true;
				}
			}
		}
		// The arrange UI is rebuilt and the new slot layout is sent to the server only when at
		// least one slot changed.
		if(bModified)
		{
			transform.FindChild("UnitArrangeUI").GetComponent<UnitArrangeUI>().Initialize();
			StartCoroutine(NetworkManager.instance.RequestSetUserCharacterSlotInfo(UserDB.instance.activeUnit, UserDB.instance.GetCharacterSlotInfo(), UserDB.instance.OnSetUserCharacterSlotInfoResult));
		}
		
		if(lackCount > 0)
		{
			string str = Localization.instance.Get("LACK_UNIT_AUTO_ARRANGE");
			CommonTools.MessageBox(str);
		}
	}

	/// <summary>
	/// Returns true to let the start go ahead during an active tutorial, when every slot up to
	/// maxTeamCharacter is filled, or when slots are empty but no character can fill them.
	/// Otherwise it shows the popup and returns false; choosing cancel there calls OnStartGame with
	/// the same showEffect, which starts with the gaps left in place.
	/// </summary>
	bool CheckUnitEmptySlot(bool showEffect)
	{
		if (FETutorial.IsActiveAndPlaying(UserDB.instance.GetCurrentTutorialID()))
		{
			return true;
		}

		int maxUnitCount = GameDB.instance.GetUserLevelTable(UserDB.instance.level).maxTeamCharacter;
		List<long> slotInfo = UserDB.instance.GetCharacterSlotInfo();
		int lackCount = 0;
		for (int slot = 0; slot < maxUnitCount; ++slot)
		{
			if (slotInfo[slot] < 0)
			{
				++lackCount;
			}
		}
		if (lackCount == 0)
		{
			return true;
		}
		List<UserDB.UserOwnedCharacter> list = GetArrangeableCharacters();
		if (list.Count == 0)
		{
			return true;
		}
		MessageBoxForEmptySlot(Localization.instance.Get("NOTICE_UNIT_EMPTY_SLOT"), delegate() {
			OnStartGame(showEffect);
		});
		return false;
	}

	/// <summary>
	/// The popup has three outcomes: SUBMIT runs AutoUnitArrange without starting the game, CANCEL
	/// runs onCancel if one was given, and THIRD loads UnitMgrScene. The submit and third buttons
	/// are relabelled after the popup is created.
	/// </summary>
	void MessageBoxForEmptySlot(string msg, System.Action onCancel = null)
	{
		UIPopup popup = CommonTools.MessageBoxWithXBtn(msg,
			delegate(UIPopupState state) {
				if (state == UIPopupState.CANCEL)
				{
					if (onCancel != null)
						onCancel();
				}
				else if (state == UIPopupState.SUBMIT)
				{
					AutoUnitArrange();
				}
				else if(state == UIPopupState.THIRD)
				{
					CommonTools.LoadLevel("UnitMgrScene");
				}
			}
		);
		popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("UNIT_AUTO_ARRANGE"));
		popup.ChangeButton(UIPopupState.THIRD, string.Empty, "Icon_Menu_UnitMgr", Localization.instance.Get("CHARACTER_SLOT"), false);
	}

	/// <summary>
	/// Clears all three helper keys first, so only the current choice is stored. A selected
	/// friend-grid item takes priority over mercenaries, and its gsn chooses RentalFriendInfo (with
	/// effect) or AdventurerInfo (no effect; every listed adventurer is also removed from the
	/// recommended list). With no friend selected, a selected mercenary is stored under
	/// RentalMercenaryInfo; with nothing selected at all, the checks run and the start proceeds
	/// through StartWithFriendEffectFinish.
	/// </summary>
	void OnStartClick(GameObject sender)
	{
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.PvERentalFriendStart);
		MemPlayerPrefs.instance.DeleteKey("RentalFriendInfo");
		MemPlayerPrefs.instance.DeleteKey("AdventurerInfo");
		MemPlayerPrefs.instance.DeleteKey("RentalMercenaryInfo");

		RentalFriendCharacterGridItem selectedItem = null;
		foreach (RentalFriendCharacterGridItem item in rentalableFriendGridItemList)
		{
			if (item.state == RentalFriendCharacterGridItem.GridITemState.Selected)
			{
				selectedItem = item;
				break;
			}
		}	 
		
		if(selectedItem != null)
		{
			long gsn = selectedItem.gsn;
			bool showEffect = true;

			if	(rentalableFriendList.ContainsKey(gsn))
			{
				showEffect = true;
				MemPlayerPrefs.instance.SetObject("RentalFriendInfo", rentalableFriendList[gsn]);
			}
			else if (adventurerList.ContainsKey(gsn))
			{
				showEffect = false;
				MemPlayerPrefs.instance.SetObject("AdventurerInfo", adventurerList[gsn]);
				
				foreach (KeyValuePair<long, UserDB.RecommendFrindInfo> pair in adventurerList)
				{
					UserDB.instance.RemoveRecommendFriend(pair.Key);
				}
			}
			
			// CheckStartFeature runs first and short-circuits, so the empty-slot popup appears
			// only once the map conditions are met.
			if (CheckStartFeature() && CheckUnitEmptySlot(showEffect))
			{
				// For a friend the effect is turned on and the battle is not started here; for an
				// adventurer the start path runs immediately.
				sender.transform.FindChild("Effect").gameObject.SetActive(true);
				if(!showEffect)
				{
					StartWithFriendEffectFinish();
				}
			}		
		}
		else
		{
			MemPlayerPrefs.instance.DeleteKey("RentalMercenaryInfo");

			GuildMercenaryCharacterItem selectedMercenaryItem = null;
			foreach (GuildMercenaryCharacterItem item in rentalableMercenaryGridItemList)
			{
				if (item.state == GuildMercenaryCharacterItem.GridITemState.Selected)
				{
					selectedMercenaryItem = item;
					break;
				}
			}	 
			
			if(selectedMercenaryItem != null)
			{
				Guild.MercenaryInfo info = renatalableGuildMercenaryList[selectedMercenaryItem.characterSrl];

				MemPlayerPrefs.instance.SetObject("RentalMercenaryInfo", info);

                // A failed check returns here, so the start path below is not reached; when both
                // checks pass, the effect is shown and control continues into the checks below.
                if (CheckStartFeature() && CheckUnitEmptySlot(true))
                {
                    sender.transform.FindChild("Effect").gameObject.SetActive(true);
                }
                else
                {
                    return;
                }
            }

			if (CheckStartFeature() && CheckUnitEmptySlot(false))
			{
				StartWithFriendEffectFinish();
			}


		}
	}
	
	/// <summary>
	/// Wraps GetStageMapInfo and discards the baseId and stage it outputs.
	/// </summary>
	GameDB.MapFeatureInfo GetMapFeatureInfo()
	{
		int baseId, stage;
		return GetStageMapInfo(out baseId, out stage);
	}
	
	/// <summary>
	/// Resolves the map feature for the current mode: PvE reads the base id from MemPlayerPrefs,
	/// Dungeon uses the selected dungeon and its current stage, and EventDungeon looks the event up
	/// by serial. Any other mode returns null with both outputs at 0, which callers treat as having
	/// no entry restriction.
	/// </summary>
	GameDB.MapFeatureInfo GetStageMapInfo(out int baseId, out int stage)
	{
		baseId= 0;
		stage = 0;
		GameDB.MapFeatureInfo info = null;
		//Select stage data
		if (UserDB.instance.selectGameMode == BattleSetupInfo.GameMode.PvE)
		{			
			baseId = MemPlayerPrefs.instance.GetInt("selectedBaseID");
			GameDB.GamePvEBase baseData = GameDB.instance.GetPvEBaseInfo(baseId);
			info = GameDB.instance.GetMapFeatureInfo(baseData.map_feature_id);
		}
		else if (UserDB.instance.selectGameMode == BattleSetupInfo.GameMode.Dungeon)
		{			
			baseId = UserDB.instance.selectedDungeonId;
			stage = UserDB.instance.currentDungeonStage;
			GameDB.DungeonStageInfo dungeonStageInfo = GameDB.instance.GetDungeonStageInfo(baseId, stage);
			info =  GameDB.instance.GetMapFeatureInfo(dungeonStageInfo.map_feature_id);
		}
		else if (UserDB.instance.selectGameMode == BattleSetupInfo.GameMode.EventDungeon)
		{
			long baseSRL = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
			UserDB.EventDungeonInfo dungeonStageInfo = UserDB.instance.GetEventDungeon(baseSRL);
			info = GameDB.instance.GetMapFeatureInfo(dungeonStageInfo.map_feature);

		}

		return info;
	}
	
	/// <summary>
	/// A null feature passes. Otherwise UserDB decides, and on failure a popup shows the feature
	/// description plus a party-check line, with SUBMIT labelled as close and CANCEL as character
	/// slots; CANCEL then opens UnitMgrScene through OnOpenUnitMgrScene.
	/// </summary>
	bool CheckStartFeature()
	{	
		int baseId, stage;
		GameDB.MapFeatureInfo info = GetStageMapInfo(out baseId, out stage);
		
		bool checkResult = true;
		string msgStr = string.Empty;

		if ( info != null)
		{	
			checkResult = UserDB.instance.CheckStartFeature(baseId, stage, UserDB.instance.selectGameMode);
			msgStr = info.desc + "\n" + Localization.instance.Get("CHECK_TROOP_PARTY") ;
		}


		if (checkResult == false)
		{			
			UIPopup popup = CommonTools.MessageBox(msgStr, UIPopupType.YN, OnOpenUnitMgrScene);
			popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("CLOSE"));
			popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("CHARACTER_SLOT"));
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Only CANCEL, the button relabelled as character slots, changes the scene, and the NGUI
	/// camera is kept on.
	/// </summary>
	public void OnOpenUnitMgrScene(UIPopupState state)
	{
		if(state == UIPopupState.CANCEL)		
			CommonTools.LoadLevel("UnitMgrScene", turnOffNguiCam:false);	
	}
	
	/// <summary>
	/// When no tutorial is running and no helper key is stored, it looks for a usable friend first
	/// and then a mercenary, and if one exists it asks the player to confirm starting without a
	/// helper. Yes starts the battle; No switches to that tab and passes the suggested item to the
	/// click handler. With a helper stored, or nothing usable found, it sends BattleStart and
	/// destroys this UI.
	/// </summary>
	void StartWithFriendEffectFinish()
	{
		if(!FETutorial.IsActiveAndPlaying(UserDB.instance.GetCurrentTutorialID()) && MemPlayerPrefs.instance.GetObject("RentalFriendInfo") == null
			&& MemPlayerPrefs.instance.GetObject("AdventurerInfo") == null && MemPlayerPrefs.instance.GetObject("RentalMercenaryInfo") == null)
        {
			//Friend
			RentalFriendCharacterGridItem friendItem = GetArrangeableRentalFriend();

			//Mercenary
			GuildMercenaryCharacterItem mercenaryItem = null;
			if (friendItem == null)
			{
				mercenaryItem = GetArrangeableMercenary();
			}

			if (friendItem != null || mercenaryItem != null)
			{
				CommonTools.MessageBoxBig(Localization.instance.Get("START_WITHOUT_FRIEND"), UIPopupType.YN, UIWidget.Pivot.Center,
				delegate(UIPopupState state) {
					if (state == UIPopupState.SUBMIT)
					{
						gameModeManager.SendMessage("BattleStart");
						Destroy(this.gameObject);
					}
					else if (state == UIPopupState.CANCEL)
					{
						if (friendItem != null)
						{
							DisplayFriendLeaderPanel();
                            OnRentalFriendUnitClick(friendItem.gameObject);
						}
						else if (mercenaryItem != null)
						{
							DisplayGuildMercenaryPanel();
							OnRentalMercenaryUnitClick(mercenaryItem.gameObject);
						}
					}
				});

				// Returning here leaves this UI open while the popup waits for an answer.
				return;
			}			
		}

		gameModeManager.SendMessage("BattleStart");
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Returns the first friend-grid item that is not Disabled, has an entry in
	/// rentalableFriendList (adventurer items have none and are skipped), and whose leader passes
	/// the map's entry conditions when the feature type is 1; returns null if none qualifies.
	/// </summary>
	RentalFriendCharacterGridItem GetArrangeableRentalFriend()
	{
		if (this.rentalableFriendGridItemList.Count == 0)
			return null;

		GameDB.MapFeatureInfo mapFeatureInfo = GetMapFeatureInfo();
		bool checkEnterLimit = mapFeatureInfo != null && mapFeatureInfo.mapfeature_type == 1;

		for (int i = 0; i < this.rentalableFriendGridItemList.Count; ++i)
		{
			if (this.rentalableFriendGridItemList[i].state == RentalFriendCharacterGridItem.GridITemState.Disabled)
				continue;

			UserDB.UserFriendInfo friendInfo = null;
			if (!rentalableFriendList.TryGetValue(this.rentalableFriendGridItemList[i].gsn, out friendInfo))
				continue;

			if (checkEnterLimit && mapFeatureInfo.condition_type1 > -1 && false == CheckEnterLimit(friendInfo.leaderCharacter, mapFeatureInfo.condition_type1, mapFeatureInfo.condition_value_min1, mapFeatureInfo.condition_value_max1))
			{
				continue;
			}

			if (checkEnterLimit && mapFeatureInfo.condition_type2 > -1 && false == CheckEnterLimit(friendInfo.leaderCharacter, mapFeatureInfo.condition_type2, mapFeatureInfo.condition_value_min2, mapFeatureInfo.condition_value_max2))
			{
				continue;
			}

			return this.rentalableFriendGridItemList[i];
		}
		return null;
	}

	/// <summary>
	/// Runs the same search over mercenary items, resolving each through its characterSrl.
	/// </summary>
	GuildMercenaryCharacterItem GetArrangeableMercenary()
	{
		if (this.rentalableMercenaryGridItemList.Count == 0)
			return null;

		GameDB.MapFeatureInfo mapFeatureInfo = GetMapFeatureInfo();
		bool checkEnterLimit = mapFeatureInfo != null && mapFeatureInfo.mapfeature_type == 1;

		for (int i = 0; i < this.rentalableMercenaryGridItemList.Count; ++i)
		{
			if (this.rentalableMercenaryGridItemList[i].state == GuildMercenaryCharacterItem.GridITemState.Disabled)
				continue;
		
			Guild.MercenaryInfo info = renatalableGuildMercenaryList[this.rentalableMercenaryGridItemList[i].characterSrl];
			if (info == null)
				continue;

			if (checkEnterLimit && mapFeatureInfo.condition_type1 > -1 && false == CheckEnterLimit(info.leaderCharacter, mapFeatureInfo.condition_type1, mapFeatureInfo.condition_value_min1, mapFeatureInfo.condition_value_max1))
			{
				continue;
			}

			if (checkEnterLimit && mapFeatureInfo.condition_type2 > -1 && false == CheckEnterLimit(info.leaderCharacter, mapFeatureInfo.condition_type2, mapFeatureInfo.condition_value_min2, mapFeatureInfo.condition_value_max2))
			{
				continue;
			}

			return this.rentalableMercenaryGridItemList[i];
		}
		return null;
	}
	
	void OnStartWithFriendClick(GameObject sender)
	{
	}
	
	/// <summary>
	/// Starts the battle and removes this UI, the same ending as StartWithFriendEffectFinish but
	/// without its prompts.
	/// </summary>
	void StartWithFriendEffectEnd()
	{
		gameModeManager.SendMessage("BattleStart");
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Removes this UI without starting a battle, clearing the friend and mercenary keys first.
	/// </summary>
	void OnCloseClick(GameObject sender)
	{
		MemPlayerPrefs.instance.DeleteKey("RentalFriendInfo");
		MemPlayerPrefs.instance.DeleteKey("RentalMercenaryInfo");
        Destroy(this.gameObject);
	}
	
	void OnInviteClick(GameObject sender)
	{	
		AddFriendUI.Show(OnAddFriendUIResult);
	}
	
	/// <summary>
	/// A friend request is sent from the player's nick only when the popup was submitted with a
	/// non-empty name.
	/// </summary>
	void OnAddFriendUIResult(UIPopupState state, string friendName)
	{
		
		if (state == UIPopupState.SUBMIT && string.IsNullOrEmpty(friendName) == false)
		{
			StartCoroutine(NetworkManager.instance.RequestFriendRequest(UserDB.instance.nick, friendName, OnAddFriendResult));
		}
	}
	
	/// <summary>
	/// Errors end the handler with no message; on success the FRIEND text is shown with an NGUI
	/// color tag before the localized message, and an empty value shows nothing.
	/// </summary>
	void OnAddFriendResult(Dictionary<string, object> result, string error)
	{
		if(string.IsNullOrEmpty(error) == false)
		{
            return;
		}

		string text = result["FRIEND"].ToString();
				
		if(text != string.Empty)
		{
			CommonTools.MessageBox("[FFAA00]" + text +  Localization.instance.Get("RENTALFRIEND_MSG01") , UIPopupType.OK);
		}
	}

	/// <summary>
	/// Showing the friend panel clears any mercenary selection, so the hidden grid keeps no
	/// selected item.
	/// </summary>
	void DisplayFriendLeaderPanel()
	{
		friendLeaderPanel.SetActive(true);
		guildMercenaryPanel.SetActive(false);

		GuildMercenaryCharacterItem selectedItem = null;
		foreach (GuildMercenaryCharacterItem item in rentalableMercenaryGridItemList)
		{
			if (item.state == GuildMercenaryCharacterItem.GridITemState.Selected)
			{
				selectedItem = item;
				break;
			}
		}

		if (selectedItem)
			selectedItem.OnNormaled();
		
		UpdateTabButton(0);
	}

	/// <summary>
	/// Mirror of DisplayFriendLeaderPanel: it clears any friend selection before showing
	/// mercenaries.
	/// </summary>
	void DisplayGuildMercenaryPanel()
	{
		friendLeaderPanel.SetActive(false);
		guildMercenaryPanel.SetActive(true);

		RentalFriendCharacterGridItem selectedItem = null;
		foreach (RentalFriendCharacterGridItem item in rentalableFriendGridItemList)
		{
			if (item.state == RentalFriendCharacterGridItem.GridITemState.Selected)
			{
				selectedItem = item;
				break;
			}
		}

		if (selectedItem)
			selectedItem.OnNormaled();
		
		UpdateTabButton(1);
	}

	/// <summary>
	/// Applies the same selection toggle as OnRentalFriendUnitClick to the mercenary grid.
	/// </summary>
	void OnRentalMercenaryUnitClick(GameObject sender)
	{
		if (sender.name == "disabled")
			return;

		GuildMercenaryCharacterItem selectedItem = null;
		foreach (GuildMercenaryCharacterItem item in rentalableMercenaryGridItemList)
		{
			if (item.state == GuildMercenaryCharacterItem.GridITemState.Selected)
			{
				selectedItem = item;
				break;
			}
		}

		if (sender.GetComponent<GuildMercenaryCharacterItem>() == selectedItem)
		{
			selectedItem.OnNormaled();
		}
		else
		{
			if (selectedItem)
				selectedItem.OnNormaled();
			
			sender.GetComponent<GuildMercenaryCharacterItem>().OnSelected();
		}
	}
	
	
	/// <summary>
	/// With guilds turned off, the tab bar is hidden and a friend-rental message is shown in its
	/// place.
	/// </summary>
	void DisplayGuildInfo()
	{
		//Display Tab & Guild Button
		if(UserDB.instance.isGuildOff == true)
		{
			Tab.SetActive(false);
			friendRentalMsg.SetActive(true);
		}
		else
		{
			Tab.SetActive(true);
			friendRentalMsg.SetActive(false);
		}	
	}
	
	/// <summary>
	/// Index 0 is the friend tab and 1 the mercenary tab; the active tab's button is disabled and
	/// its label turns white, while the other label gets the muted color. Any other index changes
	/// nothing.
	/// </summary>
	void UpdateTabButton(int index)
	{
		switch(index){
			case 0:
				tab_0.isEnabled = false;
				tab_1.isEnabled = true;
				labelTab0.color = Color.white;
				labelTab1.color = new Color32(195, 150, 125, 255);
				break;
			case 1:
				tab_0.isEnabled = true;
				tab_1.isEnabled = false;
				labelTab0.color = new Color32(195, 150, 125, 255);
				labelTab1.color = Color.white;
				break;
		}
	}
}
