/*
 * Runs the boss raid lobby screen. On start it sets the raid game mode, loads a background chosen
 * from the boss's battle setup, and waits for the server's raid state, which
 * OnGetRaidBossInfoResult writes into UserDB. It then fills the boss panel, the personal score,
 * rank and reward area, and the raid AP label from that shared UserDB state. GetBossStatus derives
 * the boss phase from boss HP, the schedule type and the schedule windows checked against the
 * local clock. A one-second coroutine re-derives that phase to refresh countdowns and the map
 * feature warning. The start button runs a chain of checks before asking the server to start a
 * raid, and a successful reply loads the battle scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// MonoBehaviour for the raid lobby; its UI references are assigned in the inspector, and most
/// methods read and write UserDB.instance rather than fields of this class.
/// </summary>
public class BossRaidScene : MonoBehaviour {

	/// <summary>
	/// Set in Awake and never cleared here, so it points at the most recently awakened copy of this
	/// component.
	/// </summary>
	public static BossRaidScene instance = null;
	

	/// <summary>
	/// Inspector-serializable group for the personal results area. InitMyBossRaidInfoUI indexes
	/// slots 0 to 2 without a length check, so at least three slots must be assigned.
	/// </summary>
	[System.Serializable]
	public class MyBossRaidInfoUIObjects{
		public UILabel scoreLabel;
		public UILabel scoreLabelCaption;
		public UILabel accumScoreLabel;
		public UILabel accumScoreLabelCaption;
		public UILabel rankLabel;
		/// <summary>
		/// Filled only up to the smallest of three, the ranking list length and this array's
		/// length; rows past that keep whatever they showed before.
		/// </summary>
		public BossRaidRankItem[] rankItems;

		public EnterRewardSlot[] slots;

	}

	/// <summary>
	/// Inspector-serializable group for the boss panel; SetNoBoss hides most of it, and the status
	/// handlers switch parts back on.
	/// </summary>
	[System.Serializable]
	public class BossRaidInfoPanelObjects{
		public UILabel bossNameLabel;

		public UILabel remainTimeLabel;		
		public GameObject noBossMessage;

		public GameObject bossNameGameObject;
		public GameObject bossInfoButtonGameObject;
		public UIAnimationCharacter aniBossCharacter;
		public GameObject bossRaidMapAttr;
		public GameObject bossRaidMapAttrIcon;
	}

	/// <summary>
	/// Phase computed by GetBossStatus; BOSS_DEAD is tested first, so a boss with zero or negative
	/// HP counts as dead whatever the schedule says.
	/// </summary>
	enum BOSS_STATUS {
		BOSS_NOEXIST = 0,
		BOSS_EXIST = 1,
		NEXTBOSS_EXIST = 2,
		BOSS_DEAD = 3,
	}

	public UITexture bg;
	
	/// <summary>
	/// Shows current raid AP over the VIP level's reward_bossbattle_count; the [FFFF00]...[-]
	/// markup colours the second number yellow.
	/// </summary>
	public UILabel raidAPLabel;

	public MyBossRaidInfoUIObjects myBossRaidInfoUIObjects = new MyBossRaidInfoUIObjects();

	public BossRaidInfoPanelObjects bossRaidInfoPanelObjects = new BossRaidInfoPanelObjects();

	public GameObject bossRaidInfoPanel;
	/// <summary>
	/// Turned on only by UpdateMapFeature when the schedule type is not 0 and the boss phase is
	/// BOSS_EXIST.
	/// </summary>
	public GameObject mapFeatureWarnning;
	public GameObject menuBossButton;
	public GameObject vipMessage;
	public GameObject remainTimeObj;
	/// <summary>
	/// Shown only in the NEXTBOSS_EXIST phase, where it holds the countdown to the next window's
	/// start.
	/// </summary>
	public GameObject nextbossCommingObj;
	/// <summary>
	/// Active only while the next boss is pending; BOSS_EXIST and SetNoBoss turn it off.
	/// </summary>
	public GameObject shieldEffect;
	public GameObject raidBossHpBar;
	public GameObject infoBG;
	/// <summary>
	/// Turned on for BOSS_DEAD in UpdateMapFeature; no code in this class turns it off again.
	/// </summary>
	public GameObject ResetNoticePanel;
	
	/// <summary>
	/// Runs before Start, so instance and the VIP message visibility are set before any coroutine
	/// reads them.
	/// </summary>
	void Awake() {
		instance = this;
		vipMessage.SetActive(GameDB.instance.vipEnabled);
		ContentsRollBook.Check("BossRaid");
	}
		
	// Use this for initialization
	IEnumerator Start () {		
		yield return StartCoroutine(InitBossraidScheduleInfo());
	}
	
	/// <summary>
	/// Initialisation based on end date rather than schedule: same background and server fetch,
	/// then the HP-and-end_date panel instead of the schedule panel, and no HP bar.
	/// </summary>
	IEnumerator InitBossraidInfo()
	{
		UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.RaidBossBattle;
		GameDB.BigBossInfo bossinfo = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		GameDB.BattleSetupInfo info = GameDB.instance.GetBattleSetupInfo(bossinfo.battle_id);
		// Fallback background when no battle setup is found for the boss.
		string bgname = "boss_bg_1";
		
		if (info != null) {
			bgname = info.bg_image;
		}

		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(bgname) as Texture;
		
		// Yielding here makes the UI steps below run only after the reply handler has written the
		// fresh raid state into UserDB.
		yield return StartCoroutine(
			NetworkManager.instance.RequestGetRaidBossInfo( new NetworkManager.ResultHandler(OnGetRaidBossInfoResult) ));

		

		InitBossRaidInfoPanel();
		InitMyBossRaidInfoUI();		
		

		GameDB.VipLevelInfo vipinfo = UserDB.instance.vipLevelInfo;
		raidAPLabel.text = string.Format("{0}/[FFFF00]{1}[-]", UserDB.instance.bossRaidUserInfo.raid_ap, vipinfo.reward_bossbattle_count);

		ShowMapAttributeIcon(info.map_id);
		
		FETutorial.TutorialStart();
	}
	
	/// <summary>
	/// The path Start uses. The boss id used for the background is read before the server request,
	/// so the background comes from UserDB state cached before this screen loaded.
	/// </summary>
	IEnumerator InitBossraidScheduleInfo()
	{
		UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.RaidBossBattle;
		GameDB.BigBossInfo bossinfo = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		GameDB.BattleSetupInfo info = GameDB.instance.GetBattleSetupInfo(bossinfo.battle_id);
		string bgname = "boss_bg_1";
		
		if (info != null) {
			bgname = info.bg_image;
		}

		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(bgname) as Texture;
		
		// The panel and score UI below depend on this request having finished, because they read
		// the UserDB fields its handler fills.
		yield return StartCoroutine(
			NetworkManager.instance.RequestGetRaidBossInfo( new NetworkManager.ResultHandler(OnGetRaidBossInfoResult) ));

		ShowRaidbossHP();

		InitBossRaidInfoPanelSchedule();
		InitMyBossRaidInfoUI();		
		

		GameDB.VipLevelInfo vipinfo = UserDB.instance.vipLevelInfo;
		raidAPLabel.text = string.Format("{0}/[FFFF00]{1}[-]", UserDB.instance.bossRaidUserInfo.raid_ap, vipinfo.reward_bossbattle_count);
		
		FETutorial.TutorialStart();
	}

	/// <summary>
	/// Shows the HP bar only while the boss has HP left. Example: boss_hp 2500 and boss_max_hp
	/// 10000 give 0.25, passed as both of Play's first two arguments; the float cast keeps the
	/// division from being integer division, which would give 0.
	/// </summary>
	void ShowRaidbossHP()
	{
		if (UserDB.instance.bossRaidInfo.boss_hp > 0)
		{
			raidBossHpBar.SetActive(true);
			raidBossHpBar.transform.Find("BossHP").GetComponent<UILabel>().text = UserDB.instance.bossRaidInfo.boss_hp.ToString();
			raidBossHpBar.transform.Find("BossHPMax").GetComponent<UILabel>().text = UserDB.instance.bossRaidInfo.boss_max_hp.ToString();
			float hpPercent = (float)UserDB.instance.bossRaidInfo.boss_hp / UserDB.instance.bossRaidInfo.boss_max_hp;
			raidBossHpBar.transform.Find("Progress Bar").GetComponent<UISliderAnimation>().Play(hpPercent, hpPercent, 0, true);
		}
		else
			raidBossHpBar.SetActive(false);
	}
	
	/// <summary>
	/// Builds the personal area: damage labels, rank text, up to three ranking rows and the reward
	/// slots for the current rank, then refreshes the map feature warning. The caption keys are
	/// crossed against the field names: scoreLabel shows accum_damage under the ACCUM_SCORE
	/// caption, and accumScoreLabel shows best_damage under the SCORE caption.
	/// </summary>
	void InitMyBossRaidInfoUI() {
		myBossRaidInfoUIObjects.scoreLabelCaption.text = Localization.instance.Get("BOSSRAID_SCENE_ACCUM_SCORE");
		myBossRaidInfoUIObjects.accumScoreLabelCaption.text = Localization.instance.Get("BOSSRAID_SCENE_SCORE");

		// "0" or "-" 
		if (UserDB.instance.bossRaidUserInfo.best_damage > 0)
			myBossRaidInfoUIObjects.accumScoreLabel.text = string.Format(Localization.instance.Get("N_SCORE2"), UserDB.instance.bossRaidUserInfo.best_damage);
		else
			myBossRaidInfoUIObjects.accumScoreLabel.text = string.Format(Localization.instance.Get("N_SCORE2"), "-");

		// Zero or negative damage is shown as "-" through the same N_SCORE2 format, so the layout
		// stays the same.
		if (UserDB.instance.bossRaidUserInfo.accum_damage > 0)
			myBossRaidInfoUIObjects.scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE2"), UserDB.instance.bossRaidUserInfo.accum_damage);
		else
			myBossRaidInfoUIObjects.scoreLabel.text = string.Format(Localization.instance.Get("N_SCORE2"), "-");

		// MY RANK
		if (UserDB.instance.bossRaidUserInfo.rank <= 0)
		{
			// A rank of zero or below means no rank yet. Ranks 1 to 100 show as an absolute
			// number, and ranks above 100 also show a percentile.
			myBossRaidInfoUIObjects.rankLabel.text = string.Format(Localization.instance.Get("RANK"), "-");
		} else if (UserDB.instance.bossRaidUserInfo.rank > 100 ) {
			// Percentile of the player's rank among raid participants. Example: rank 333 of 1000
			// users gives 33.3, which RoundToInt turns into 33.
			float percent = (float)UserDB.instance.bossRaidUserInfo.rank / (float)UserDB.instance.bossRaidInfo.raid_user_count * 100.0f;
			myBossRaidInfoUIObjects.rankLabel.text = string.Format(Localization.instance.Get("N_RANK"), UserDB.instance.bossRaidUserInfo.rank, Mathf.RoundToInt(percent));
		} else {
			myBossRaidInfoUIObjects.rankLabel.text = string.Format(Localization.instance.Get("RANK"), UserDB.instance.bossRaidUserInfo.rank);
		}

		// RANKING LIST 3
		for(int i =0;i<3;++i) {
			// Stops at the shorter of the ranking list and the rankItems array, so neither index
			// runs past its end.
			if (i >= UserDB.instance.raidBossRankinglist.Count
				|| i >= myBossRaidInfoUIObjects.rankItems.Length)
				break;

			UserDB.RAIDRANK rank = UserDB.instance.raidBossRankinglist[i];
			// The displayed position is i + 1, so the first list entry shows as rank 1; the level
			// is derived from the entry's experience through GameDB.
			myBossRaidInfoUIObjects.rankItems[i].SetItem(rank.gsn, rank.name, GameDB.instance.GetUserLevelByExp(rank.exp), i +1, rank.score);
		}

		//RANKING RESULT REWARD UI
		for (int i = 0; i < 3; i++)
			myBossRaidInfoUIObjects.slots[i].gameObject.SetActive(false);

		// The three slots are hidden just above on every call, so only slots for the current rank
		// are shown again, and an unranked player sees none.
		if (UserDB.instance.bossRaidUserInfo.rank > 0)
		{
			// The reward lookup uses the boss, the player's rank and the participant count, from
			// data loaded from CURRENT_REWARDLIST.
			UserDB.RaidBossReward reward = UserDB.instance.GetRaidBossReward(UserDB.instance.bossRaidInfo.boss_id, UserDB.instance.bossRaidUserInfo.rank, UserDB.instance.bossRaidInfo.raid_user_count);
			if (reward != null)
			{
				for (int i = 0; i < 3; i++)
				{
					// A reward_type of -1 marks an empty reward position, and its slot stays
					// hidden.
					if (reward.reward_type[i] == -1)
						continue;

					myBossRaidInfoUIObjects.slots[i].gameObject.SetActive(true);
					myBossRaidInfoUIObjects.slots[i].UpdateRewardSlot((GiftType)reward.reward_type[i], reward.reward_value[i], reward.reward_count[i], false, 0);
				}
			}
		}

		// Refreshes the map feature warning with the same status that the coroutine would compute.
		UpdateMapFeature(GetBossStatus());
	}

	/// <summary>
	/// Sets the map feature warning and the info background from the schedule type and the boss
	/// phase, and moves the VIP message to fit them. It is called once per second by
	/// BossScheduleEndTimeCoroutine and again after the unit arrange window closes.
	/// </summary>
	void UpdateMapFeature(BOSS_STATUS bosstatus)
	{		
		GameDB.BigBossInfo boss = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		bool ret = UserDB.instance.CheckStartFeature(boss.battle_id, 0, BattleSetupInfo.GameMode.RaidBossBattle);	
		// Moves the VIP message to its lower position whenever it is visible; the schedule-type-0
		// branch below may move it 10 units up.
		if (vipMessage.activeSelf ) {
			vipMessage.transform.localPosition = new Vector3(23.0f, -183.0f, -1.0f);
		}
		
		// Schedule type 0 hides the warning completely; any other value goes through the per-phase
		// handling below.
		ret = UserDB.instance.bossRaidScheduleType == 0 ? true : false;
		if (ret)
		{
			mapFeatureWarnning.SetActive(false);
			if (GameDB.instance.vipEnabled) {				
				vipMessage.transform.localPosition = new Vector3(23.0f, -173.0f, -1.0f);
			}	
		}
		else
		{
			// The background and warning are switched on first, and then the switch turns them off
			// again for every phase except BOSS_EXIST.
			infoBG.SetActive(true);
			mapFeatureWarnning.SetActive(true);
			GameDB.BattleSetupInfo setupinfo = GameDB.instance.GetBattleSetupInfo(boss.battle_id);
			GameDB.MapFeatureInfo featureInfo = GameDB.instance.GetMapFeatureInfo(setupinfo.map_feature_id);
			// The label goes back to the origin on each call, so the -15 offset applied for
			// non-VIP users in BOSS_EXIST does not carry over to other phases.
			UILabel label = mapFeatureWarnning.transform.FindChild("Label").GetComponent<UILabel>();
			label.transform.localPosition = new Vector3(0, 0, 0);

			switch(bosstatus)
			{
				case BOSS_STATUS.BOSS_NOEXIST:
					mapFeatureWarnning.SetActive(false);
					infoBG.SetActive(false);
				break;
				case BOSS_STATUS.BOSS_EXIST:
					label.text = featureInfo.name;					
					label.gameObject.SetActive(true);
					if (!GameDB.instance.vipEnabled) {
						label.transform.localPosition = new Vector3(0f, -15f, 0f);
					}
				break;
				case BOSS_STATUS.NEXTBOSS_EXIST:
					mapFeatureWarnning.SetActive(false);
				break;
				case BOSS_STATUS.BOSS_DEAD:
					mapFeatureWarnning.SetActive(false);
					// The dead phase shows the reset notice instead of the feature warning.
					ResetNoticePanel.SetActive(true);
				break;
			}
		}
	}

	/// <summary>
	/// Public entry that re-runs the whole personal area build, including the map feature refresh
	/// at its end.
	/// </summary>
	public void RefreshMyBossRaidInfoUI() {
		InitMyBossRaidInfoUI();
	}
	

	/// <summary>
	/// Fills the boss panel from raid_srl and boss_hp. A negative serial means no raid and hides
	/// the panel. Positive HP starts the end-date countdown, and otherwise the panel shows the dead
	/// pose with a zeroed timer.
	/// </summary>
	void InitBossRaidInfoPanel() {
		if (UserDB.instance.bossRaidInfo.raid_srl < 0)
		{
			SetNoBoss();
			return;
		}

		GameDB.BigBossInfo boss = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive(true);
		bossRaidInfoPanelObjects.aniBossCharacter.SetCharacter(boss.sprite_name);
		bossRaidInfoPanelObjects.bossNameLabel.text = boss.name;

		Debug.Log (UserDB.instance.bossRaidInfo.raid_user_count);
		if (UserDB.instance.bossRaidInfo.boss_hp > 0) {
			ShowBossSprite();
			// Started by its method name, so it can also be stopped by name with StopCoroutine.
			StartCoroutine("BossEndTimeCoroutine");
		} else {
			remainTimeObj.SetActive(true);
			bossRaidInfoPanelObjects.bossNameGameObject.SetActive (true);
			bossRaidInfoPanelObjects.bossInfoButtonGameObject.SetActive (true);
			bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive (true);
			bossRaidInfoPanelObjects.aniBossCharacter.PlayDeadAnimationAndStay();
			// Turns off the tk2dTweenScale component on the boss character after the dead
			// animation is set to stay.
			bossRaidInfoPanelObjects.aniBossCharacter.GetComponent<tk2dTweenScale>().enabled = false;
			bossRaidInfoPanelObjects.remainTimeLabel.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);
		}
	}

	/// <summary>
	/// Takes one status snapshot to set up the panel. BOSS_EXIST and NEXTBOSS_EXIST do the same
	/// setup, and the coroutine then tells them apart each second. BOSS_DEAD starts no coroutine,
	/// so that panel is not refreshed again by timer.
	/// </summary>
	void InitBossRaidInfoPanelSchedule() {
		
		BOSS_STATUS status = GetBossStatus();
		
		GameDB.BigBossInfo boss = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		GameDB.BattleSetupInfo info = GameDB.instance.GetBattleSetupInfo(boss.battle_id);

		switch(status){
			case BOSS_STATUS.BOSS_NOEXIST:
				SetNoBoss();
				break;
			case BOSS_STATUS.BOSS_EXIST:
				ShowBossSprite();
				ShowMapAttributeIcon(info.map_id);
				StartCoroutine("BossScheduleEndTimeCoroutine");
				break;
			case BOSS_STATUS.NEXTBOSS_EXIST:
				ShowBossSprite();
				ShowMapAttributeIcon(info.map_id);
				StartCoroutine("BossScheduleEndTimeCoroutine");
				break;
		case BOSS_STATUS.BOSS_DEAD:			
			ShowBossSprite();		
			bossRaidInfoPanelObjects.bossNameGameObject.SetActive (true);
			bossRaidInfoPanelObjects.bossInfoButtonGameObject.SetActive (true);
			bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive (true);
			bossRaidInfoPanelObjects.aniBossCharacter.PlayDeadAnimationAndStay();
			bossRaidInfoPanelObjects.aniBossCharacter.GetComponent<tk2dTweenScale>().enabled = false;
			bossRaidInfoPanelObjects.remainTimeLabel.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", 0, 0, 0);	
			ShowMapAttributeIcon(info.map_id);
			break;
		}
	}

	/// <summary>
	/// Each second, works out the time left until end_date by the local clock: while it is positive
	/// the panel shows hh:mm:ss, and once it reaches zero SetNoBoss hides the panel. TimeSpan.Hours
	/// leaves out whole days, so 26h 5m 3s is shown as 02:05:03.
	/// </summary>
	IEnumerator BossEndTimeCoroutine() {
		while (true) {
			TimeSpan ts = UserDB.instance.bossRaidInfo.end_date - System.DateTime.Now;
			if (ts.Ticks > 0) {
				bossRaidInfoPanelObjects.bossNameGameObject.SetActive (true);
				bossRaidInfoPanelObjects.bossInfoButtonGameObject.SetActive (true);
				bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive (true);
				bossRaidInfoPanelObjects.remainTimeLabel.text = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
			}
			else 
				SetNoBoss();
			
			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Each second, recomputes the phase, refreshes the map feature warning, then updates the
	/// countdown for that phase. ts starts at zero, so if no matching schedule window is found the
	/// timer shows 00:00:00.
	/// </summary>
	IEnumerator BossScheduleEndTimeCoroutine() {
		while (true) {
			BOSS_STATUS bosstatus = GetBossStatus();
			TimeSpan ts = new TimeSpan(); 
			UpdateMapFeature(bosstatus);
			switch(bosstatus){
			case BOSS_STATUS.BOSS_NOEXIST:
				SetNoBoss();
				break;
			case BOSS_STATUS.BOSS_EXIST:
				shieldEffect.SetActive(false);
				nextbossCommingObj.SetActive(false);

				// The first window in list order that contains the current time gives the time
				// left until its end.
				for (int i = 0 ; i <UserDB.instance.bossRaidSchedule.Count ; i++)
				{
					if (UserDB.instance.bossRaidSchedule[i].starttime <= System.DateTime.Now &&
					    UserDB.instance.bossRaidSchedule[i].endtime >= System.DateTime.Now)
					{
						ts = UserDB.instance.bossRaidSchedule[i].endtime - System.DateTime.Now;
						break;
					}
				}
				remainTimeObj.SetActive(true);
				bossRaidInfoPanelObjects.bossNameGameObject.SetActive (true);
				bossRaidInfoPanelObjects.bossInfoButtonGameObject.SetActive (true);
				bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive (true);
				String timestr = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
				if ( ts.Hours == 0 && ts.Minutes == 0  ) {
					timestr = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
				}
				bossRaidInfoPanelObjects.remainTimeLabel.text  = timestr;
				break;
			// The first window in list order that starts in the future gives the time until its
			// start; this is not necessarily the earliest such window.
			case BOSS_STATUS.NEXTBOSS_EXIST:
				shieldEffect.SetActive(true);
				for (int i = 0 ; i <UserDB.instance.bossRaidSchedule.Count ; i++)
				{
					if( UserDB.instance.bossRaidSchedule[i].starttime > System.DateTime.Now &&
					    UserDB.instance.bossRaidSchedule[i].endtime > System.DateTime.Now)
					{
						ts = UserDB.instance.bossRaidSchedule[i].starttime - System.DateTime.Now;
						break;
					}
				}

				remainTimeObj.SetActive(false);
				nextbossCommingObj.SetActive(true);
				bossRaidInfoPanelObjects.bossNameGameObject.SetActive (true);
				bossRaidInfoPanelObjects.bossInfoButtonGameObject.SetActive (true);
				bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive (true);

				string time = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
				if ( ts.Hours == 0 && ts.Minutes == 0  ) {
					time = string.Format ("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
				}
				// The next-boss countdown label is found by its child path under
				// nextbossCommingObj on every tick.
				nextbossCommingObj.transform.Find("remaintime/RemainTimeLabel").GetComponent<UILabel>().text = time;
				break;

			// Nothing beyond the UpdateMapFeature call above happens here, so the panel keeps what
			// InitBossRaidInfoPanelSchedule set.
			case BOSS_STATUS.BOSS_DEAD:
				break;
			
			}


			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Hides everything that belongs to a boss and shows the no-boss message. This class never
	/// hides noBossMessage or shows menuBossButton again afterwards.
	/// </summary>
	void SetNoBoss()
	{
		shieldEffect.SetActive(false);
		bossRaidInfoPanelObjects.remainTimeLabel.text = "00:00";
		bossRaidInfoPanelObjects.noBossMessage.SetActive(true);
		bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive(false);
		bossRaidInfoPanelObjects.bossInfoButtonGameObject.SetActive(false);
		bossRaidInfoPanelObjects.bossNameGameObject.SetActive(false);
		bossRaidInfoPanelObjects.bossRaidMapAttr.SetActive(false);
		remainTimeObj.SetActive (false);
		nextbossCommingObj.SetActive (false);
		mapFeatureWarnning.SetActive(false);
		raidBossHpBar.SetActive(false);
		menuBossButton.SetActive(false);
		infoBG.SetActive(false);
	}


	#region Button Callback
	
	void OnRankButtonClick() {
		BossRaidRankListView.Show();
	}

	void OnRewardButtonClick() {
		BossRaidRewardNoticeUI.Show();
	}

	/// <summary>
	/// Opens boss details only for a positive boss id.
	/// </summary>
	void OnBossInfoButtonClick() {
		if (UserDB.instance.bossRaidInfo.boss_id > 0)
			BossInfoUI.Show(UserDB.instance.bossRaidInfo.boss_id);
	}

	/// <summary>
	/// Record history opens only when raid_srl is above 1; a serial of 1 or below shows the
	/// no-record popup instead.
	/// </summary>
	void OnRecordButtonClick() {
		if (UserDB.instance.bossRaidInfo.raid_srl > 1)
			BossRaidRecordUI.Show();
		else
		{
			CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_NORECORD"), UIPopupType.OK);
		}
	}

	/// <summary>
	/// Checks run in this order: boss phase, map feature, boss HP, raid AP, then the daily troop
	/// confirmation. A dead boss passes the phase check but stops at the HP check with the dead
	/// message.
	/// </summary>
	void OnBossRaidStartButtonClick() {
		BOSS_STATUS status = GetBossStatus();
		if (status == BOSS_STATUS.BOSS_NOEXIST ||
			status == BOSS_STATUS.NEXTBOSS_EXIST)
		{
			CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_ATTACK_FAIL_NOBOSS"), UIPopupType.OK);
			return;
		}

		if (CheckRaidbossMapFeature() == false)
		{
			return;
		}

		if (UserDB.instance.bossRaidInfo.boss_hp <= 0)
		{
			CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_ATTACK_FAIL_DEAD"), UIPopupType.OK);
			return;
		}

		// The crystal price is read from balance settings; it is used only by the AP recovery
		// popup below.
		int cost = GameDB.instance.GetBalanceSettingValue("raidboss_count_crystal");
		if (UserDB.instance.bossRaidUserInfo.raid_ap <= 0) {
			UIPopup u = CommonTools.CostMessageBox(Localization.instance.Get("RAID_BOSS_AP_RECOVERY"), ITEMSALETYPE.CRYSTAL, cost, UIPopupType.YN, OnRecoveryAPMessageBoxResult, null);
		} else {
			// A stored value equal to today's yyyy-MM-dd string means the troop was already
			// confirmed today, so the request goes straight out; otherwise the unit arrange window
			// opens, and closing it only refreshes the warning.
			string selectedtroop = PlayerPrefsWrapper.GetString("UseSelectedUnitToday", string.Empty); // yyyy-MM-dd
			string todaystring = DateTime.Now.ToString("yyyy-MM-dd");
			if (todaystring == selectedtroop ) {
				RequestStartRaidBoss();
			}else {
				UnitArrangeSmallUI.Show(gameObject, OnCloseCallback);
			}
		}
		
		
	}

	/// <summary>
	/// CheckRaidbossMapFeature relabels CANCEL as the character slot button, so that choice leads
	/// to the unit management scene, while SUBMIT, labelled close, does nothing.
	/// </summary>
	public void OnOpenUnitMgr(UIPopupState state) {
		if (state == UIPopupState.CANCEL) {
			CommonTools.LoadLevel("UnitMgrScene");
		}
	}
	
	#endregion


	/// <summary>
	/// Checks the map feature again before sending the request, so callers that skip the button
	/// handler meet the same check; on failure the popup is shown and no request is sent.
	/// </summary>
	public void RequestStartRaidBoss()
	{
		if (CheckRaidbossMapFeature() == false)
		{
			return;
		}
		StartCoroutine(NetworkManager.instance.RequestStartRaidBoss(new NetworkManager.ResultHandler(OnResultStartRaidBossInfo)));
	}

	/// <summary>
	/// Only the confirm answer on the cost popup starts the AP purchase request.
	/// </summary>
	void OnRecoveryAPMessageBoxResult( UIPopupState state )
	{
		if ( state == UIPopupState.SUBMIT )
		{
			StartCoroutine(NetworkManager.instance.RequestRecoveryBossRaidAP(new NetworkManager.ResultHandler(OnRecoveryAPNetworkResult)));
		}
	}

	/// <summary>
	/// On error it returns with AP and crystals unchanged. Otherwise the server's RAID_AP replaces
	/// the local AP, and COST_CRYSTAL is subtracted locally; for example 500 crystals and a cost of
	/// 50 leave 450. An AppsFlyer event with a count of 1 is then sent.
	/// </summary>
	void OnRecoveryAPNetworkResult(Dictionary<string, object> result, string error)
	{
		if ( string.IsNullOrEmpty( error ) == false )
			return;

		UserDB.instance.bossRaidUserInfo.raid_ap = Convert.ToInt32(result[ "RAID_AP" ]);
		UserDB.instance.crystal -= Convert.ToInt32(result[ "COST_CRYSTAL" ]);
		GameDB.VipLevelInfo vipinfo = UserDB.instance.vipLevelInfo;
		raidAPLabel.text = string.Format("{0}/[FFFF00]{1}[-]", UserDB.instance.bossRaidUserInfo.raid_ap, vipinfo.reward_bossbattle_count);
		
		CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_AP_RECOVERY_COMPLETE"), UIPopupType.OK);
		
		List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
		parameters.Add(new KeyValuePair<string, string>("DETAIL_USAGE", "RECHARGE_RAIDBOSS_TICKET"));
		parameters.Add(new KeyValuePair<string, string>("COUNT", "1"));
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("USE_CRYSTAL", parameters);		
	}

	/// <summary>
	/// Applies each optional section of the raid info reply to UserDB; a missing key leaves that
	/// part as it was. On error nothing changes, and the UI built afterwards uses the previously
	/// cached values.
	/// </summary>
	void OnGetRaidBossInfoResult(Dictionary<string, object> result, string error) {

		if (string.IsNullOrEmpty(error) == false) {
			return;
		}

		if (result.ContainsKey("BOSS_RAID_INFO")){
			Dictionary<string, object> row = result["BOSS_RAID_INFO"] as Dictionary<string, object>;
			UserDB.instance.LoadBossRaidInfo(row);
		}

		if (result.ContainsKey("BOSS_RAID_SCHEDULE")){
			Dictionary<string, object> row = result["BOSS_RAID_SCHEDULE"] as Dictionary<string, object>;
			UserDB.instance.LoadBossRaidSchedule(row);
		}

		if (result.ContainsKey("BOSS_RAID_USER_INFO")){
			Dictionary<string, object> row = result["BOSS_RAID_USER_INFO"] as Dictionary<string, object>;
			UserDB.instance.LoadBossRaidUserInfo(row);
		}

		// A previous raid's result shows the end-of-raid popup, and the rank is then set to -1, so
		// the personal area shows "-" and no reward slots.
		if (result.ContainsKey("PRE_BOSS_RAID_INFO")){
			Dictionary<string, object> row = result["PRE_BOSS_RAID_INFO"] as Dictionary<string, object>;

			UserDB.BossRaidInfo preinfo = new UserDB.BossRaidInfo();
			preinfo.boss_id = System.Convert.ToInt32(row["BOSS_ID"]);
			
			preinfo.boss_hp = System.Convert.ToInt64(row["BOSS_HP"]);
			preinfo.raid_srl = System.Convert.ToInt64(row["RAID_SRL"]);
			preinfo.raid_user_count = System.Convert.ToInt32(row["RAID_USER_COUNT"]);
			preinfo.boss_slayer = System.Convert.ToInt64(row["BOSS_SLAYER"]);
			preinfo.accum_dmg_dealer = System.Convert.ToInt64(row["ACCUM_DMG_DEALER"]);
			preinfo.best_dmg_dealer = System.Convert.ToInt64(row["BEST_DAMAGE_DEALER"]);

			List<object> rewardlist = null;
			if (row.ContainsKey("REWARDLIST"))
			{
				rewardlist = row["REWARDLIST"] as List<object>;
			}

			BossRaidEndResultUI.Show(preinfo, UserDB.instance.bossRaidUserInfo, rewardlist);
			UserDB.instance.bossRaidUserInfo.rank = -1;
		}

			// Cleared even when RANK_LIST is absent, so the ranking rows get no new entries from
			// an earlier reply.
			UserDB.instance.raidBossRankinglist.Clear();
		if (result.ContainsKey("RANK_LIST")){
			List<object> list = result["RANK_LIST"] as List<object>;
			
			foreach(object obj in list) {
				Dictionary<string, object> item = obj as Dictionary<string, object>;
				long gsn = System.Convert.ToInt64(item["GSN"]);
				string name = System.Convert.ToString(item["NAME"]);
				int score = System.Convert.ToInt32(item["BEST_DAMAGE"]);
				int exp = System.Convert.ToInt32(item["EXP"]);
				
				// Declared without new, so every field has to be assigned before the value is
				// added to the list.
				UserDB.RAIDRANK raid;
				
				raid.gsn = gsn;
				raid.name = name;
				raid.score = score;
				raid.exp = exp;
				
				UserDB.instance.raidBossRankinglist.Add(raid);
			}
		}

		// These rewards feed the GetRaidBossReward lookup used by InitMyBossRaidInfoUI.
		if (result.ContainsKey("CURRENT_REWARDLIST")) {
			List<object> rewardlist = null;
			rewardlist = result[ "CURRENT_REWARDLIST" ] as List<object>;
			UserDB.instance.LoadRaidBossReward(rewardlist);
		}

	}


	/// <summary>
	/// An error shows a localized message keyed by a three-digit code, for example code 7 gives
	/// GAMEERR_007, and OK reloads the scene. On success the raid state is reloaded and the damage
	/// totals reset. The battle starts only with a valid serial, a valid boss id and positive HP,
	/// and one AP is taken off locally.
	/// </summary>
	void OnResultStartRaidBossInfo(Dictionary<string, object> result, string error) {
		if (string.IsNullOrEmpty(error) == false) {
			string errorString = Localization.instance.Get( string.Format( "GAMEERR_{0:D3}", Convert.ToInt32( result[ "ERROR" ] ) ) );
			CommonTools.MessageBox(errorString, UIPopupType.OK, OnReLoadLevel);
			return;
		}


		if (result.ContainsKey("BOSS_RAID_INFO")){
			Dictionary<string, object> row = result["BOSS_RAID_INFO"] as Dictionary<string, object>;
			UserDB.instance.LoadBossRaidInfo(row);
		}

		UserDB.instance.totalRaidDamage = 0;
		UserDB.instance.totalRawRaidDamage = 0;

		if (UserDB.instance.bossRaidInfo.raid_srl != -1 &&
		    UserDB.instance.bossRaidInfo.boss_id != -1 &&
		    UserDB.instance.bossRaidInfo.boss_hp >0){
			UserDB.instance.bossRaidUserInfo.raid_ap --;
			CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.RaidBossBattle);
		}else {
			CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_ATTACK_FAIL_UNKNOWN"), UIPopupType.OK);
		}
	}

	/// <summary>
	/// Only the confirm answer reloads the current scene.
	/// </summary>
	void OnReLoadLevel(UIPopupState state) {
		if (state == UIPopupState.SUBMIT) {
			CommonTools.LoadCurrentLevel();
		}
	}
	
	/// <summary>
	/// Runs after the unit arrange window closes; it refreshes the warning but does not start the
	/// raid.
	/// </summary>
	public void OnCloseCallback() {
		UpdateMapFeature(GetBossStatus());
	}
	
	void ShowBossSprite() {
		GameDB.BigBossInfo boss = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		bossRaidInfoPanelObjects.aniBossCharacter.gameObject.SetActive(true);
		bossRaidInfoPanelObjects.aniBossCharacter.SetCharacter(boss.sprite_name);
		bossRaidInfoPanelObjects.bossNameLabel.text = boss.name; 
	}

	/// <summary>
	/// maptype indexes the five icon names; for example 2 selects icon_map_desert. A value of -1 or
	/// below hides the map attribute.
	/// </summary>
	void ShowMapAttributeIcon(int mapid)
	{
		string[] spritename = {"icon_map_lake", "icon_map_forest", "icon_map_desert", "icon_map_snow", "icon_map_mountain"};
		GameDB.MapInfo mapinfo = GameDB.instance.GetMapInfo(mapid);
		UISprite sprite = bossRaidInfoPanelObjects.bossRaidMapAttrIcon.GetComponent<UISprite>();
		if (mapinfo.maptype >-1) 
		{
			bossRaidInfoPanelObjects.bossRaidMapAttr.SetActive(true);
			sprite.enabled =  true;
			sprite.spriteName = spritename[mapinfo.maptype];
		}else
		{
			bossRaidInfoPanelObjects.bossRaidMapAttr.SetActive(false);
		}
	}

	/// <summary>
	/// Phase rules, checked in order: no HP means dead; schedule type 0 means no boss; a window
	/// holding the current time, both ends included, means a boss is present; a window starting
	/// later means the next boss is pending; otherwise no boss. Example: with a window from 10:00
	/// to 12:00, exactly 12:00 still counts as present.
	/// </summary>
	BOSS_STATUS GetBossStatus()
	{
		if (UserDB.instance.bossRaidInfo.boss_hp <= 0)
		{
			return BOSS_STATUS.BOSS_DEAD;
		}
		else
		{
			if (UserDB.instance.bossRaidScheduleType == 0)
			{
				return BOSS_STATUS.BOSS_NOEXIST;
			}

			for (int i = 0 ; i <UserDB.instance.bossRaidSchedule.Count ; i++)
			{
				if (UserDB.instance.bossRaidSchedule[i].starttime <= System.DateTime.Now &&
				    UserDB.instance.bossRaidSchedule[i].endtime >= System.DateTime.Now)
				{
					return BOSS_STATUS.BOSS_EXIST;
				}
			}

			for (int i = 0 ; i <UserDB.instance.bossRaidSchedule.Count ; i++)
			{
				if (UserDB.instance.bossRaidSchedule[i].starttime > System.DateTime.Now &&
				    UserDB.instance.bossRaidSchedule[i].endtime > System.DateTime.Now)
				{
					return BOSS_STATUS.NEXTBOSS_EXIST;
				}
			}

			return BOSS_STATUS.BOSS_NOEXIST;
		}
	}


	/// <summary>
	/// Uses UserDB.CheckStartFeature to test the current troop against the boss's battle. On
	/// failure it opens a yes/no popup with the feature description and relabelled buttons, then
	/// returns false at once, without waiting for the popup's answer.
	/// </summary>
	bool CheckRaidbossMapFeature()
	{
		GameDB.BigBossInfo boss = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		bool ret = UserDB.instance.CheckStartFeature(boss.battle_id, 0, BattleSetupInfo.GameMode.RaidBossBattle);
		if(ret == false)
		{
			GameDB.BattleSetupInfo setupinfo = GameDB.instance.GetBattleSetupInfo(boss.battle_id);
			GameDB.MapFeatureInfo featureInfo = GameDB.instance.GetMapFeatureInfo(setupinfo.map_feature_id);
			string str = featureInfo.desc + "\n" + Localization.instance.Get("CHECK_TROOP_PARTY");
			UIPopup u = CommonTools.MessageBox(str, UIPopupType.YN, OnOpenUnitMgr);
			u.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("CLOSE"));
			u.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("CHARACTER_SLOT"));
			return false;
		}

		return true;
	}
}
