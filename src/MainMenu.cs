/*
 * Runs the main menu scene. Start applies any saved background and effect, reopens the game mode
 * panel if flagged, and then calls MainMenuStart. MainMenuStart fills the top shortcut panel with
 * the first notice that applies, fills the player info panel, and chains event popups into the
 * tutorial start. MainMenuStart and OnCloseEvent share a popup counter that holds the tutorial
 * back until the popups close. Start also subscribes a VIP refresh to the popup tracker, which
 * OnDestroy removes. It sends a server request whose reply resets the fever, buff and monster
 * hunting event state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	public GameObject myCharacters;
	public UIPanel myInfoPanel;

	public GameObject topShortcutPanel;
	public GameObject gameModeSelectPanel;
	public GameObject characterOpenEventIcon;
	public GameObject eventGrid;

	public uialigner modeButtonLayout;
	public List<GamemodeButton> modeButtonS;

	public GameObject playboy;
	public GameObject playgirl;
	public GameObject guild;
	public GameObject guildLock;
	public GameObject vip;

	public Transform menuBar;
	public GameObject rankingBtn;
	public GameObject friendBtn;

	private UILabel teamGradeLabel;
	private UILabel teamPowerLabel;
	private UILabel vipLabel;
	private GameObject pveGuideArrow;

	public GameObject pvpbuffIcon;
	public GameObject pvpfeverIcon;
	public GameObject pvpBuffInfo;

	public GameObject originBG;
	public GameObject originBGSFX;
	public GameObject customBG;

	public GameObject effectCamera;

	/// <summary>
	/// Counts the event popups opened by MainMenuStart that call OnCloseEvent when they close;
	/// OnCloseEvent decrements it and starts the main tutorial once it reaches zero.
	/// </summary>
	private int popUpCountForTutorial = 0;

	// Use this for initialization
	public void Start()
	{
		BGMPlayer.PlayCommon();
		// A saved "mainbg" setup hides the default background and its effect object and shows a
		// texture loaded by the setup's value1 name; without that setup, only the custom
		// background is hidden.
		UserDB.GameSetupInfo bg = UserDB.instance.GetGameSetup("mainbg");
		if (bg != null)
		{
			originBG.SetActive(false);
			originBGSFX.SetActive(false);
			customBG.SetActive(true);
			customBG.GetComponent<UITexture>().mainTexture = AssetBundleManager.instance.LoadBackgroundImage(bg.value1) as Texture;
		}
		else
		{
			customBG.SetActive(false);
		}
		//메인 배경 이펙트 추가
		UserDB.GameSetupInfo fx = UserDB.instance.GetGameSetup("maineffect");
		if (fx != null)
		{
			// An empty effect name is logged and no effect is instantiated; the rest of Start
			// still runs.
			if (string.IsNullOrEmpty(fx.value1)) 
			{
				CommonTools.LogError("effect camera data is Null!");
			}

			// The effect prefab is loaded from Resources at "Prefabs/EffectsFx/" plus value1 and
			// parented under the object named "EffectCamera"; if that object is not found, nothing
			// is instantiated.
			GameObject obj = GameObject.Find("EffectCamera");
			if (obj != null && !string.IsNullOrEmpty(fx.value1))
			{
				string path = "Prefabs/EffectsFx/";
				path += fx.value1;
				CommonTools.SetParent(obj, Instantiate(Resources.Load(path)) as GameObject);
			}
		}
		// A positive "prevMainMode" reopens the game mode panel at once; it is reset to 0 first,
		// so the next visit to the menu does not reopen the panel again.
		int prevMainMode = MemPlayerPrefs.instance.GetInt("prevMainMode");
		if (prevMainMode > 0)
		{
			MemPlayerPrefs.instance.SetInt("prevMainMode", 0);
			OnGameModeButtonClick();
		}
		
		OpenRecInstance.instance.AutoStopRecording();
		
		CommonTools.SceneFadeIn();
		
		UserDB.instance.CheckCustomEvent();
		
		MainMenuStart();
		
		// 튜토리얼 관련하여 추가
		if (FETutorial.IsActive() == false)
		{
			// Outside an active tutorial, a positive stored serial opens that owned character's
			// info UI with its arrange and release buttons hidden.
			int openCharacterSrl = MemPlayerPrefs.instance.GetInt("UnitManager.OpenCharacterSrl");
			
			if (openCharacterSrl > 0)
			{
				CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(openCharacterSrl), true);
				CharacterInfoUI.ShowButton("arrange", false);
				CharacterInfoUI.ShowButton("release", false);
			}
		}

		// The play boy and girl sprites take the animation data of prefabs loaded from asset
		// bundles, so each loaded prefab must carry a tk2dAnimatedSprite with an "idle" clip.
		tk2dAnimatedSprite animatedboy = playboy.GetComponent<tk2dAnimatedSprite>();
		GameObject lodedboy = AssetBundleManager.instance.LoadCharacterAsset("prefab_play_boy") as GameObject;
		animatedboy.anim = lodedboy.GetComponent<tk2dAnimatedSprite>().anim;
		animatedboy.Play("idle");

		//playgirl
		tk2dAnimatedSprite animatedgirl = playgirl.GetComponent<tk2dAnimatedSprite>();
		GameObject lodedgirl = AssetBundleManager.instance.LoadCharacterAsset("prefab_play_girl") as GameObject;
		animatedgirl.anim = lodedgirl.GetComponent<tk2dAnimatedSprite>().anim;
		animatedgirl.Play("idle");

		// The handler only refreshes the VIP display when the tracked popup count changes;
		// OnDestroy removes it again.
		UIPopupTracker.instance.popupEvent.handler += OnTrackPopupCount;

		DisplayGuildMenu();
        DisplayBottomLeftMenuButton();

        //서버로 이벤트 정보를 준비하는 요청
        StartCoroutine(NetworkManager.instance.RequestResetMainMenuEvent(UserDB.instance.gsn, 1, OnReceiveMainMenuEventInfo));

		// 공지 팝업 체크
		MonoSingleton<MaintenanceNoticeManager>.UniqueInstance.Create();
    }

    /// <summary>
    /// Removes the handler added in Start, so the tracker stops calling into this menu after it is
    /// destroyed.
    /// </summary>
    public void OnDestroy()
	{
		UIPopupTracker.instance.popupEvent.handler -= OnTrackPopupCount;
	}

	public void MainMenuStart()
	{
		#region check unread records
		// Only PvP war records with an id above the stored one count as unread. The loop takes the
		// first such record in list order while PvP is unlocked, shows it, stores its id and
		// stops. For example, with 5 stored and records 3, 6, 8, record 6 is shown and stored, and
		// record 8 waits for the next visit.
		int srl = PlayerPrefsWrapper.GetInt("LastCheckedPVPRecordID_MainMenu", 0);

		foreach (UserDB.PVPWarRecord r in UserDB.instance.pvpWarRecords)
		{
			if (srl >= r.id)
				continue;
			
			if (IsLock("PvP"))
				continue;

			topShortcutPanel.SetActive(true);
			UIButtonMessage btn = topShortcutPanel.transform.GetComponentInChildren<UIButtonMessage>();
			btn.functionName = "PVPWar";           
			btn.target = topShortcutPanel;
			
			// opp_win of 1 means the opponent won against this player's defense, so the loss text
			// and the slots' death animation are used; any other value shows the win text and the
			// attack animation.
			if (r.opp_win == 1)
			{
				topShortcutPanel.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("MAINMENU_SHORTCUT_PVP_DEFENSE_LOSE"), r.opp_name);
				
				StartCoroutine(DelayDramaticInvade());
			}
			else
			{
				topShortcutPanel.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("MAINMENU_SHORTCUT_PVP_DEFENSE_WIN"), r.opp_name);
				
				StartCoroutine(DelayDramaticWin());
			}

			PlayerPrefsWrapper.SetInt("LastCheckedPVPRecordID_MainMenu", r.id);

			break;
		}
		#endregion

		#region check unread friend batte
		// The friend battle notice is considered only when no PvP notice took the panel.
		if (!topShortcutPanel.activeSelf)
		{
			if (UserDB.instance.lastInvaderFriendGsn > 0)
			{
				// 친구가 최근에 쳐들어왔고, 친구쳐들어오기 알림을 오늘 확인하지 않았고
				// 친구가 쳐들어왔을때 졌을 경우
				UserDB.UserFriendInfo u = UserDB.instance.friendList[UserDB.instance.lastInvaderFriendGsn];
				// The notice shows only when the friend's match date is later than the date stored
				// under "LastFriendPVPDate" (default 2000-01-01) and that match ended in "LOSE".
				DateTime todayChecked = DateTime.Parse(PlayerPrefsWrapper.GetString("LastFriendPVPDate", "2000-01-01"));
				DateTime lastMatchDate = DateTime.Parse(u.matchDate);
				if (todayChecked < lastMatchDate && u.matchResult == "LOSE")
				{
					topShortcutPanel.SetActive(true);
					topShortcutPanel.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("MAINMENU_SHORTCUT_FRIEND_BATTLE_LOSE"), u.name);

					UIButtonMessage btn = topShortcutPanel.transform.GetComponentInChildren<UIButtonMessage>();
					btn.functionName = "FriendPVP";
					btn.target = topShortcutPanel;
					
					StartCoroutine(DelayDramaticInvade());
				}
			}
		}
		#endregion

		#region check pvp tax

		// The tax storage counts as full once the stored silver reaches the capacity for its
		// level; with capacity 1000, exactly 1000 silver already triggers the notice.
		GameDB.PVPTaxStorageInfo taxInfo = GameDB.instance.GetPVPTaxStorageInfo(UserDB.instance.pvpWarBuildingInfo.tax_storage_level);

		if (UserDB.instance.pvpWarBuildingInfo.tax_storage_silver >= taxInfo.capacity && !IsLock("PvP") && !topShortcutPanel.activeSelf)
		{
			topShortcutPanel.SetActive(true);
			topShortcutPanel.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.instance.Get("MAINMENU_SHORTCUT_PVPTAXFULL");

			UIButtonMessage btn = topShortcutPanel.transform.GetComponentInChildren<UIButtonMessage>();
			btn.functionName = "PVPWar";
			btn.target = topShortcutPanel;
		}
		#endregion check pvp tax

		#region check pre season ranker

		// Peek leaves the ranker in the queue. OnPreSeasonRankerView dequeues it when the button
		// is pressed, so the same ranker is offered on each visit until viewed. Unlike the other
		// notices, this button targets the menu object.
		UserDB.PVPPreSeasonRanker preRanker = null;
		if (UserDB.instance.preSeasonRankers.Count > 0)
		{
			preRanker = UserDB.instance.preSeasonRankers.Peek();
		}

		if (preRanker != null && !topShortcutPanel.activeSelf)
		{
			topShortcutPanel.SetActive(true);
			topShortcutPanel.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("SHOW_INVASION_RANK_UNIT"), preRanker.name);
			
			UIButtonMessage btn = topShortcutPanel.transform.GetComponentInChildren<UIButtonMessage>();
			btn.functionName = "OnPreSeasonRankerView";
			btn.target = this.gameObject;
		}
		#endregion display preseason

		#region left info panel display  (Lv, Name, Exp)

		int userlv = UserDB.instance.level;

		// A player at max level gets a full bar; otherwise the percent becomes a slider value, for
		// example 45 gives 0.45.
		float exp = 1.0f;
		if (userlv < GameDB.instance.MaxUserLevel)
		{
			exp = GameDB.instance.GetExpPercent(UserDB.instance.exp) / 100.0f;
		}

		Transform trans = myInfoPanel.transform;
		trans.FindChild("InfoPanel/Lv/LabelLv").GetComponent<UILabel>().text = userlv.ToString();
		trans.FindChild("InfoPanel/Lv/ExpBar").GetComponent<UISlider>().sliderValue = exp;
		trans.FindChild("InfoPanel/UserNameLabel").GetComponent<UILabel>().text = UserDB.instance.nick;

		// These label references are cached here because UpdateTeamGrade writes to them, so it
		// must not run before this point.
		teamGradeLabel = trans.FindChild("InfoPanel/TeamGrade/TeamGradeLabel").GetComponent<UILabel>();
		teamPowerLabel = trans.FindChild("InfoPanel/TeamGrade/TeamPowerLabel").GetComponent<UILabel>();

		UpdateTeamGrade();

		#endregion

		#region left info panel display (VIP)

		UpdateVip();
		#endregion

		#region if BossRaid is open

		if (UserDB.instance.bossRaidIcon > 0) 
		{
			myInfoPanel.transform.FindChild("InfoPanel/BossRaidIcon").gameObject.SetActive(true);
		}

		#endregion if BossRaid is Open

		#region 패키지 이벤트 팝업 추가
		bool hasPackagePopup = false;

		// The session flag is set before the popup is tried, so the package popup is attempted at
		// most once per session whether or not it opens.
		if ( EventRewardMgr.packageItemEventInfo != null && UserDB.instance.onPopupPackageEvent == false )
		{
			UserDB.instance.onPopupPackageEvent = true;
			hasPackagePopup = OnPackageEventPopup();
			popUpCountForTutorial += (hasPackagePopup == true) ? 1 : 0;
		}
		#endregion 패키지 이벤트 팝업

		#region 출석 이벤트 (PC like)
		bool hasPopupEvent = false;
		bool hasStraightLoginEvent = false;
		// The login event panel is marked as shown as soon as it is attempted, and the counter
		// grows only when the panel actually opened.
		if ( UserDB.instance._straightLoginEvent.eventinfo != null && !UserDB.instance._straightLoginEvent.shown )
		{
			hasPopupEvent = EventRewardMgr.PopupStraightLoginEventPanel( UserDB.instance._straightLoginEvent.eventinfo, OnCloseEvent );
			UserDB.instance._straightLoginEvent.shown = true;
			popUpCountForTutorial += (hasPopupEvent == true) ? 1 : 0;
		}
		#endregion

		// The tutorial starts here only when neither popup opened; otherwise OnCloseEvent starts
		// it after the popups close. The flag is true only when a tutorial started, which
		// suppresses the random package shop and the PvE guide arrow; EventInitialize runs in
		// every case.
		if( hasPopupEvent == false && hasPackagePopup == false)
		{
			//튜토리얼 이벤트 체크
			hasStraightLoginEvent = StartTutorial();
		}

		if (hasStraightLoginEvent == false)
		{
			PackageItemShopUI.RandomOpen();
		}

		EventInitialize();

		if (hasStraightLoginEvent == false)
		{
			ShowPvEGuideArrow();
		}

	}

	void EventInitialize()
	{
		// The character open icon is visible exactly when the random character event list is not
		// empty; the shortcut grid is then initialized.
		if (EventRewardMgr.randomCharacterEventList.Count > 0)
		{
			characterOpenEventIcon.SetActive(true);
		}
		else
		{
			characterOpenEventIcon.SetActive(false);
		}
		eventGrid.GetComponent<MainMenuShortCutGridView>().Initialize();
	}

	/// <summary>
	/// Tries the main tutorial at the user's current id; an invalid id only advances to the next
	/// valid id. If nothing started, the main tutorial component is disabled and the conditional
	/// tutorial is tried, and three clear checks run. Returns whether any tutorial started.
	/// </summary>
	public bool StartTutorial()
	{
		bool hasStraightLoginEvent = false;

		if (FETutorial.IsActive())
		{
			int currentTutorial = UserDB.instance.GetCurrentTutorialID();
			
			if (FETutorial.inst.IsValidTutorialId(currentTutorial))
			{
				hasStraightLoginEvent = FETutorial.inst.StartTutorial(currentTutorial);	//메인 메뉴 팝업
			}
			else
			{
				FETutorial.inst.SetNextValidTutorialId(currentTutorial);
			}
		}

		if (hasStraightLoginEvent == false)
		{
			FETutorial.inst.enabled = false;

			if (ConditionalTutorialController.IsActive())
			{
				int tutorialID = ConditionalTutorialController.inst.GetEnableTutorialID();
				hasStraightLoginEvent = ConditionalTutorialController.inst.StartTutorial(tutorialID);	// false 면 PackageItemShopUI.RandomOpen();
				
				ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.StartEvolution);
				ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.StartWeaponStrength);
				ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.StartSummonSoulStone);
			}
		}

		return hasStraightLoginEvent;
	}

	public void ShowPvEGuideArrow()
	{
		int[] showIDList = new int[] { 21, 31 };
		
		// The arrow is set up only when the next normal-difficulty UI region after the last
		// completed one maps to a PvE region in showIDList.
		int lastUIRegion = UserDB.instance.GetLastCompletedUIRegionNormal(Difficultlist.GameDifficult.DIFFICULT_NORMAL);
		int pveRegion = GameDB.instance.GetPvERegionByUIRegion(lastUIRegion + 1, Difficultlist.GameDifficult.DIFFICULT_NORMAL);
		
		foreach (int showID in showIDList)
		{
			if (showID == pveRegion)
			{
				InitPvEGuideArrow();
				break;
			}
		}
	}

	public void UpdateTeamGrade()
	{
		// Power is computed once and feeds both the grade text and the power text.
		int power = CharacterHelper.GetMyTeamAndSkillPower();
		teamGradeLabel.text = CharacterHelper.GetTeamGrade(power);
		teamPowerLabel.text = CharacterHelper.GetTeamAndSkillPowerString(power);
	}


	/// <summary>
	/// When VIP is disabled, the whole VIP node is hidden; otherwise the level label shows the
	/// user's VIP level. MainMenuStart calls this, and so does the popup tracker through
	/// OnTrackPopupCount.
	/// </summary>
	public void UpdateVip()
	{
		Transform trans = myInfoPanel.transform;
		Transform vipTrans = trans.FindChild("InfoPanel/VIP");

		if (GameDB.instance.vipEnabled)
		{
			UILabel vipLabel = vipTrans.FindChild("VipLevelLabel").GetComponent<UILabel>();

			if (GameDB.instance.vipEnabled)
			{
				vipLabel.gameObject.SetActive(true);
				vipLabel.text = UserDB.instance.vipLevelInfo.vip_level.ToString();
			}
			else
			{
				vipLabel.gameObject.SetActive(false);
			}
		}
		else
		{
			vipTrans.gameObject.SetActive(false);
		}
	}

	public void OnCloseEvent()
	{
		// Each popup close lowers the count; at zero or below, it is clamped to 0 and the current
		// main tutorial is started, and the tutorial is disabled if it does not start. With the
		// package and login popups open, the count is 2; the first close leaves 1, and the second
		// starts the tutorial.
		popUpCountForTutorial--;

		if (popUpCountForTutorial <= 0)
		{
			popUpCountForTutorial = 0;

			if (FETutorial.IsActive())
			{
				int currentTutorial = UserDB.instance.GetCurrentTutorialID();

				if (!FETutorial.inst.StartTutorial(currentTutorial))
				{
					FETutorial.inst.enabled = false;
				}
			}
		}
	}


	/// <summary>
	/// Waits one second, then makes every character slot under myCharacters play its death
	/// animation and stay down; StartDramaticInvade runs the same coroutine from outside.
	/// </summary>
	IEnumerator DelayDramaticInvade()
	{
		yield return new WaitForSeconds(1.0f);

		MainMenuCharacterSlot[] slots = myCharacters.transform.GetComponentsInChildren<MainMenuCharacterSlot>();

		foreach (MainMenuCharacterSlot slot in slots)
		{
			slot.PlayDeadAnimationAndStay();
		}
	}
	
	IEnumerator DelayDramaticWin()
	{
		yield return new WaitForSeconds(1.0f);
		
		MainMenuCharacterSlot[] slots = myCharacters.transform.GetComponentsInChildren<MainMenuCharacterSlot>();
		
		foreach (MainMenuCharacterSlot slot in slots)
		{
			slot.PlayAttackAnimation();
		}
	}

	public void LoadCouponEvent()
	{
		CommonTools.LoadLevel("CouponeScene");
	}

    public void LoadWeaponScene()
    {
        // Resets the weapon equip option to 0 before the Weapon scene loads.
        MemPlayerPrefs.instance.SetInt("WeaponEquipOption", 0);
        CommonTools.LoadLevel("Weapon");
    }

	public void StartDramaticInvade() 
	{
		StartCoroutine(DelayDramaticInvade());
	}

	void OnOpenCafe()
	{
		Application.OpenURL("http://community.example/cafe");   // 실서버
	}

	void OnOpeningLotto()
	{
		OpenEventNotice.Show();
	}

	void OnOpenVIPPanel()
	{
		ItemShopUI.Show(ITEMSHOPCATEGORY.VIP_BENEFIT);
	}

	/// <summary>
	/// Hides the notice, takes the ranker that MainMenuStart only peeked at, and requests that
	/// player's unit info by gsn.
	/// </summary>
	private void OnPreSeasonRankerView()
	{
		topShortcutPanel.SetActive(false);
		
		UserDB.PVPPreSeasonRanker preSeasonRanker = UserDB.instance.preSeasonRankers.Dequeue();

		if (preSeasonRanker != null)
		{
			CommonTools.RequestFriendUnitInfo(preSeasonRanker.gsn);
		}
	}


	//game mode open and close
	#region  close contents panel

	private void OnGameModeButtonClick()
	{
		// The contents panel's scale tween is reset before it plays, so it grows again on every
		// open; each mode button refreshes its state, and then the layout is rebuilt.
		gameModeSelectPanel.SetActive(true);

		gameModeSelectPanel.transform.FindChild("ContentsPanel").GetComponent<TweenScale>().Reset();
		gameModeSelectPanel.transform.FindChild("ContentsPanel").GetComponent<TweenScale>().Play(true);

		for ( int i = 0; i < modeButtonS.Count; i++ ) 
		{
			modeButtonS[i].Check();
		}
		modeButtonLayout.Refresh();
	}
	
	private void OnGameModeCloseButtonClick()
	{
		// TweenScale location. Please view GameObject Inspector/BaseGamemodeButtonCotrol(Anchors)/OnFinished
		gameModeSelectPanel.SetActive(false);
	}

	private void OnFinishGameModePopupScale()
	{
		// Runs when the open tween finishes, so the tutorial step tied to opening the game mode
		// popup is checked only after the panel is fully shown.
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.OpenGamemodePopup);
	}

	#endregion

	bool IsLock(string contents_code)
	{
		// Content with no unlock info is never locked. Otherwise it stays locked while its
		// required tutorial id is above the user's current one, or while its base PvE stage has no
		// completion info.
		GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode(contents_code);
		if (info == null)
			return false;
		
		if (info.tutorial_id > UserDB.instance.current_tutorial)
			return true;
		
		if (UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
			return true;

		return false;
	}

	void OnTrackPopupCount(int count)
	{
		// Unity's overloaded equality makes a destroyed component compare equal to null, so a late
		// callback returns here instead of touching destroyed UI.
		if (this == null || this.gameObject == null)
		{
			return;
		}
		UpdateVip();
	}

	private void InitPvEGuideArrow()
	{
	}

	private void SetActivePvEGuideArrow(bool b)
	{
		if (null != pveGuideArrow)
		{
			// The arrow stays hidden while the main tutorial is active, even when b is true.
			pveGuideArrow.SetActive(b && !FETutorial.IsActive());
		}
	}

	#region 길드

	private void OnGuild()
	{
		// The result handler does nothing on error. Otherwise it loads the guild info and opens
		// GuildScene when the user has no guild, or GuildMain when they have one.
		StartCoroutine(NetworkManager.instance.RequestCheckJoinGuild(OnCheckJoinGuildResult));
	}

	private void OnCheckJoinGuildResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		UserDB.instance.LoadGuildInfo(result);

		if (UserDB.instance.IsJoinGuild() == false)
		{
			CommonTools.LoadLevel("GuildScene");
		}
		else
		{
			CommonTools.LoadLevel("GuildMain");
		}
	}

	private void DisplayGuildMenu()
	{
        // With guilds turned off, the guild button keeps its scene state; otherwise it is shown,
        // and the parent grid is told to reposition so the buttons close up.
        if (UserDB.instance.isGuildOff)
            return;

		guild.SetActive(true);

		UIGrid grid = guild.transform.GetComponentInParent<UIGrid>();
		
		if (grid != null)
		{
			grid.repositionNow  = true;
			grid.enabled        = true;
		}
	}

    private void DisplayBottomLeftMenuButton()
    {
        // Hides ranking and shows friend, then repositions the grid that holds the guild button,
        // since the hidden button changes the layout.
        if (rankingBtn != null)
            rankingBtn.SetActive(false);

        if (friendBtn != null)
            friendBtn.SetActive(true);

        UIGrid grid = guild.transform.GetComponentInParent<UIGrid>();
        if (grid != null)
        {
            grid.repositionNow = true;
            grid.enabled = true;
        }
    }

	#endregion

	/// <summary>
	/// 서버로 이벤트 정보를 준비하는 요청 응답 콜백
	/// </summary>
	private void OnReceiveMainMenuEventInfo(Dictionary<string, object> result, string error)
	{
		// On an error, all event state from earlier stays as it was.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		resetFeverBuff(result);
        resetMonsterHuntingEvent(result);

		EventRewardMgr.LoadLoginRewardEvent(result);
        EventRewardMgr.LoadPackageItemEvent(result);

	}

	/// <summary>
	/// 메인화면에 노출 되는 Fever, PvpBuff Type 의 이벤트를 리셋
	/// </summary>
	private void resetFeverBuff(Dictionary<string, object> result)
	{
		// 처음에 이벤트 정보를 초기화 한다. 
		UserDB.instance.pvpMapFeatureInfo = null;
		UserDB.instance.buffevent_map_feature_id = 0;

		// Each entry of "EVENT_LIST" becomes a FeverInfo.EventInfo; a value that is missing or not
		// a list gives an empty list, which hides the buff icon, the fever icon and the buff info.
		List<object> jsonData = result["EVENT_LIST"] as List<object>;
		List<FeverInfo.EventInfo> feverInfoList = new List<FeverInfo.EventInfo>();

		if (jsonData != null)
		{
			foreach (var useData in jsonData)
			{
				FeverInfo.EventInfo eventInfo = new FeverInfo.EventInfo(useData);
				feverInfoList.Add(eventInfo);
			}
		}
		if( feverInfoList.Count > 0 )
		{
			// The fever icon shows when at least one event is inside its valid period with
			// fever_type 0.
			bool isValid = false;
			foreach( var useData in feverInfoList )
			{
				if( useData.IsValidPeriod() && useData.fever_type == 0 )
				{
					isValid = true;
					break;
				}
			}

			// 아이콘 처리 
			if( pvpfeverIcon != null )
			{

				pvpfeverIcon.SetActive( isValid );	
			}
			// Buff Info 처리 
			BuffInfo buffInfo = pvpBuffInfo.GetComponent<BuffInfo>();
			if( buffInfo != null && pvpBuffInfo != null && pvpbuffIcon != null )
			{
				// The buff info and its icon are shown or hidden together, following whether
				// UpdateInfo accepted the list.
				if( buffInfo.UpdateInfo( feverInfoList, null ) == true )
				{
					pvpBuffInfo.gameObject.SetActive( true );
					pvpbuffIcon.SetActive( true );
				}
				else
				{
					pvpBuffInfo.gameObject.SetActive( false );
					pvpbuffIcon.SetActive( false );
				}
			}
		}
		else
		{
			if( pvpbuffIcon != null )
			{
				pvpbuffIcon.SetActive( false );	
			}
			
			if( pvpfeverIcon != null )
			{
				pvpfeverIcon.SetActive( false );	
			}

			if( pvpBuffInfo != null )
			{
				pvpBuffInfo.SetActive( false );	
			}
		}
	}

    /// <summary>
    /// 몬스터 헌팅 리셋
    /// </summary>
    private void resetMonsterHuntingEvent(Dictionary<string, object> result)
    {
        // The count starts at 0 and is replaced only when the reply holds "COMPLETE_COUNT";
        // without "MONSTER_HUNTING_EVENT", the event info is cleared so an earlier event does not
        // linger.
        UserDB.instance.monsterHuntingEventCompleteCount = 0;

        if (result.ContainsKey("COMPLETE_COUNT"))
        {
            UserDB.instance.monsterHuntingEventCompleteCount = Convert.ToInt32(result["COMPLETE_COUNT"]);
        }

        if (result.ContainsKey("MONSTER_HUNTING_EVENT"))
        {
            EventRewardMgr.LoadMonsterHuntingEvent(result);
        }
        else
        {
            EventRewardMgr.monsterHuntingEventInfo = null;
        }
    }

	#region 패키지 이벤트  지역 함수
	/// <summary>
	/// 패키지 이벤트가 있으면 보여준다.
	/// </summary>
	private bool OnPackageEventPopup()
	{
		// Returns whether the package panel opened; OnCloseEvent is passed so closing it lowers
		// the tutorial popup counter.
		return EventRewardMgr.PopupPackageItemEventPanel( true, false, OnCloseEvent );
	}
	#endregion	
}
