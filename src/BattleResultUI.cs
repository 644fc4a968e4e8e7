/*
 * Shows the post-battle result screen and applies the server's battle result to the shared UserDB
 * and GameDB state. Play copies fields from the result dictionary into UserDB. When no error is
 * given, it then starts the Action coroutine. Action picks the victory or defeat visuals, animates
 * the account exp bar and opens the panel for the game mode. Further steps run through a chain of
 * handlers: OnCloseResult, judgmentDropBox, implOnCloseResult, SecondCloseResult, then the
 * level-up, character-exp or defeat-advice panels, and finally LeaveGame. The private fields carry
 * the parsed result from the coroutine to those later handlers. The skipdramatic flag, set by any
 * tap in Update, shortens every timed wait while it stays true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// Each public GameObject, label and component field is an inspector reference. The methods below
/// use them directly, so all of them must be assigned in the scene before Play is called.
/// </summary>
public class BattleResultUI : MonoBehaviour {
	public GameObject objResult;
	public UITexture bgResultUI;
	public GameObject objVictory;
	public GameObject objWinEffect;
	public GameObject objDefeat;
	
	public GameObject objDefeatAdvice;
	public GameObject openrecDefeatBtn;
	
	public GameObject objLevelUp;
	public UIStretch bgStretch;
	public GameObject objTitle;
	public GameObject objResultCommon;
	public UILabel moneyLabel;

	public UILabel expLabel;
	public UISliderAnimation expSliderAnimation;
	public GameObject objLevelupNotifySprite;
	
	public GameObject objExpFever;
	public GameObject objMoneyFever;
	public GameObject objHonorFeverPvP;
	/// <summary>
	/// Read by LeaveGame when the random-reward panel opens, to decide whether to show the money
	/// fever message with MoneyFeverPercent.
	/// </summary>
	private bool enableMoneyFever;
	private int	MoneyFeverPercent;
	private FeverInfo.EventInfo moneyFeverInfo;

	public UILabel feverExpLabel;
	public UILabel feverMoneyLabel;
	public UILabel feverHonorPvPLabel;
	
	public UILabel userName;
	public UILabel userLevel;

	public GameObject okbutton;
	public GameObject retrybutton;
	public GameObject retrycancelbutton;
	public GameObject openrecResultbutton;
	
	public GameObject objVictoryPvE;
	public GameObject newGradeRecord;
	public GameObject objGrade;
	public UISprite gradeUI;
	public UISprite gradeUI2;
	public GameObject objVictoryMaze;
	public UILabel mazeGetStoneLabel;
	public UILabelCount mazeCurrentStoneLabel;
	public GameObject objVictoryPvP;
	public GameObject objVictoryArena;
	public GameObject objVictoryFriend;
	public GameObject objVictoryDungeon;
	public GameObject objVictoryClearDungeon;
	public GameObject objGameResultTip;
	public GameObject objRaidBossResult;
	public GameObject objInfinityTowerResult;
	public GameObject objInfinityTowerPvpResult;
	
	public MultiplePlayRewardUi muliplePlayeRewardUi;
	public AutobattleTicketReward autobattleTicketReward;
	public GameObject customEventRewardItem;
	
	public AudioClip audioClipVictory;
	public AudioClip audioClipDefeat;
	
	public UILabel guildDungeonScoreLabel; 
	public UILabel guildPointLabel;
	public UILabel guildExpLabel;
	public GameObject objGuildDungeonInfo;

	/// <summary>
	/// Set in Start by finding the "CharacterExp" child. Action's fever branch and OpenCharacterEXP
	/// dereference it, so Start must run before either of them.
	/// </summary>
	private GameObject objcharacterExpUI;

	/// <summary>
	/// Fired when the result flow hands control back. This happens directly in LeaveGame and
	/// OnCloseAdventurerUi, or later through fireLeaveEvent as the random-reward panel's close
	/// callback.
	/// </summary>
	public CommonTools.InstantEvent leaveEvent = new CommonTools.InstantEvent();
	/// <summary>
	/// Maps a character serial to the exp the server reports after the battle. It is cleared and
	/// refilled only when EXP_RESULT is present. Characters missing from it keep their current exp
	/// in OpenCharacterEXP.
	/// </summary>
	private Dictionary<long, int> newexplist = new Dictionary<long, int>();
	/// <summary>
	/// Replaced only when a victory result carries RANDOM_REWARD. Its Count decides whether
	/// LeaveGame opens a reward panel or leaves right away.
	/// </summary>
	private List<RandomRewardMgr.RandomRewardBox> _rewardList = new List<RandomRewardMgr.RandomRewardBox>();
	
	
	public GameObject openrecExpBtn;
	
	

	private bool _victory;
	private bool _levelUp;
	/// <summary>
	/// Region reward id from REGION_REWARD. ShowPvEInfo copies it into the RegionReward pref only
	/// when it is positive.
	/// </summary>
	private int _regionreward;
	/// <summary>
	/// _oldLevel is the account level before the battle, computed by ResetExpBar. _newLevel is the
	/// level after it, computed by PlayLevelUpBar. The slider loop callback and PlayLevelUp both
	/// depend on this pair.
	/// </summary>
	private int _oldLevel;
	private int _newLevel;
	/// <summary>
	/// A value of 0 means no character was granted. RewardCharacterResult sets both this id and the
	/// serial, and when several characters are granted in one result the last one wins.
	/// </summary>
	private int _rewardCharacter;
	private long _rewardCharacterSerial;
	/// <summary>
	/// Filled in Action's victory switch for Maze mode only. PlayMazeInfo reads them later to
	/// update the maze id and the stone count.
	/// </summary>
	private int _mazeGetStone;
	private int _mazeNextId;

	/// <summary>
	/// Only the damage part of SetScore is kept. It is used as the PvE total score and as the guild
	/// dungeon score label, so SetScore must run before those panels are built.
	/// </summary>
	private int _damageScore = 0;
	private BattleSetupInfo.GameMode _gamemode;
	/// <summary>
	/// _dungeonClear and _tryClear come from ShowDungeonInfo. _dungeonReset comes from
	/// RESET_DUNGEON. Together they choose between the DungeonList and DungeonStage scenes after
	/// the result.
	/// </summary>
	private bool _dungeonClear;
	private bool _tryClear;
	private bool _dungeonReset;
	
	/// <summary>
	/// Non-null only for InfinityTower results that carry ADVENTURER. In that case LeaveGame shows
	/// the adventurer UI instead of its normal exits.
	/// </summary>
	private InfinityTowerAdventurerUi.AdventurerInfo _adventurerInfo;
	
	
	/// <summary>
	/// The value -1 means "no event reward". Both the type and the value must be other than -1
	/// before the matching popup is shown in OnCloseCharacterEXP or implOnCloseResult.
	/// </summary>
	private int characterLevelupEventReward_type = -1;
	private int characterLevelupEventReward_value = -1;
	private int battlecountEventReward_type = -1;
	private int battlecountEventReward_value = -1;
	/// <summary>
	/// Optional first parameter for the battle-count event message. It defaults to 1 in
	/// implOnCloseResult when it is still -1.
	/// </summary>
	private int battlecountEventActionParam1 = -1;
	
	/// <summary>
	/// Set by any mouse or tap press in Update. While it is true, customWaitSecond returns at once
	/// and the exp slider jumps to its end. Play, the end of Action and SecondCloseResult reset it
	/// so each stage can be skipped on its own.
	/// </summary>
	private bool skipdramatic = false;
	private bool needGoogleReview = false;

	private int regionId;
	private int baseId;
	
	/// <summary>
	/// When this is false, the leave paths that would call BackToLastLevel stay on the current
	/// scene. Scene loads named explicitly still happen.
	/// </summary>
	private bool doGoLastScene;
	private bool _isMultiplePlay;

	public GameObject _dropBoxOpenUIList;
	public GameObject _dropBoxUI;
	
	/// <summary>
	/// Each aligner is refreshed after its button set changes visibility, so the visible buttons
	/// are laid out again.
	/// </summary>
	public uialigner rewardResultButton;
	public uialigner expResultButton;
	public uialigner loseResultButton;
	
	#region MonoBehavior Methods.
	private void Start() {
		// The stretch background needs the UI camera to compute its size. The background texture
		// is loaded from an asset bundle by name.
		this.bgStretch.uiCamera = UICamera.mainCamera;
		objcharacterExpUI = gameObject.transform.Find("CharacterExp").gameObject;
		// BG Image.
		bgResultUI.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("result_bg") as Texture;
	}
	#endregion //MonoBehavior Methods.
	
	/// <summary>
	/// Applies the account-level fields of the result first: the gift flag, daily quest, weekly PvE
	/// count, autobattle tickets, adventurer info and new slot index. These updates happen even
	/// when error is set; only the animated Action coroutine is skipped on error. isMultiple marks
	/// a repeated-play result and later changes how rewards and leaving are handled.
	/// </summary>
	public void Play(BattleSetupInfo.GameMode gameMode, bool win, Dictionary<string, object> result, string error, int regionid, int baseid, bool doGoLastScene = true, bool isMultiple = false)
	{
		//애널리틱스 보내기.
		sendGameResultExternalSDK(gameMode,result,regionid,baseid,win);
		// Clears state left over from a previous result on this same component: the custom reward
		// panel is hidden and the skip flag is reset.
		customEventRewardItem.gameObject.SetActive(false);
		skipdramatic = false;
		BGMPlayer.StopMusic();
		regionId = regionid;
		this.baseId = baseid;
		this.doGoLastScene = doGoLastScene;
		
		_gamemode = gameMode;
		_isMultiplePlay = isMultiple;
		if (result.ContainsKey("NEW_GIFT_BOX")) {
			int newgift = System.Convert.ToInt32(result["NEW_GIFT_BOX"]);
			// Any nonzero server value marks a new gift. When the key is absent, the flag is
			// cleared rather than left as it was.
			UserDB.instance.newGift = newgift == 0 ? false : true;
		} else {
			UserDB.instance.newGift = false;
		}
		
		if (result.ContainsKey("DAILY_QUEST")) {
			Dictionary<string, object> dailyQuest = result["DAILY_QUEST"] as Dictionary<string, object>;
			NetworkCommonHandler.instance.OnDailyQuestComplete(dailyQuest);
		}
		
		if (result.ContainsKey("WEEK_PVE_COUNT")) {
			UserDB.instance.week_pve_count = System.Convert.ToInt32(result["WEEK_PVE_COUNT"]);
		}

		int autobattleTicketIncrement = 0;
		if (result.ContainsKey("AUTOBATTLE_TICKET_COUNT")) {
			int oldCount = UserDB.instance.autobattleTicketCount;
			UserDB.instance.autobattleTicketCount = Convert.ToInt32(result["AUTOBATTLE_TICKET_COUNT"]);
			// The increment is the new count minus the old one, for example 5 - 3 = 2. Action
			// shows the ticket reward only when this is greater than 0.
			autobattleTicketIncrement = (UserDB.instance.autobattleTicketCount) - oldCount;
		}

		List<object> customeventreward = new List<object>();
		if (result.ContainsKey("CUSTOM_EVENT_REWARD")) {
			customeventreward = result["CUSTOM_EVENT_REWARD"] as List<object>;
		}

		if (gameMode == BattleSetupInfo.GameMode.InfinityTower && result.ContainsKey("ADVENTURER")) {
			_adventurerInfo = new InfinityTowerAdventurerUi.AdventurerInfo();
			_adventurerInfo.SetInfo(result["ADVENTURER"]);
		} else {
			_adventurerInfo = null;
		}

		if (result.ContainsKey("OPEN_NEW_SLOT")) {
			int index = System.Convert.ToInt32(result["OPEN_NEW_SLOT"]);
			// An index of 0 means no new slot opened, so an earlier openNewSlotIndex is left in
			// place.
			if (index != 0) {
				UserDB.instance.openNewSlotIndex = index;
			}
		}


		// On a server error the result screen stays idle. Nothing animates and no buttons are
		// enabled by Action.
		if(!string.IsNullOrEmpty(error)){
			return;
		}
		StartCoroutine(Action(gameMode, isMultiple, win, result, regionid, baseid, autobattleTicketIncrement, customeventreward));
	}
	/// <summary>
	/// Same as Play with isMultiple forced true. That makes Action show the compact multi-reward
	/// row and makes LeaveGame skip the random-reward panel.
	/// </summary>
	public void PlayMultiple(BattleSetupInfo.GameMode gameMode, bool win, Dictionary<string, object> result, string error, int regionid, int baseid, bool doGoLastScene = true) {
		Play(gameMode, win, result, error, regionid, baseid, doGoLastScene, true);
	}
	
	/// <summary>
	/// Only the damage score is stored. The combo and turn scores are accepted and dropped.
	/// </summary>
	public void SetScore(int damagesc, int combosc, int turnsc) {
		_damageScore = damagesc;
	}
	public void Update()
	{
		// Any press during the result flow turns on skipping. It is not turned off here; the flow
		// resets it at the end of each stage.
		if(Input.GetMouseButtonDown(0) && !skipdramatic)
		{
		    skipdramatic = true;	
		}
	}
	
	/// <summary>
	/// Drives the whole first result page. It parses the rest of the result into UserDB and the
	/// fields, waits, animates the account exp bar, fills mode-specific panels, and finally enables
	/// the buttons that lead to OnCloseResult or the retry handlers. Most steps read optional keys
	/// guarded by ContainsKey. Some mode branches (MAZE, STONE, SCORE, CLEAR_DUNGEON) index keys
	/// directly and throw if the server omits them.
	/// </summary>
	public IEnumerator Action(BattleSetupInfo.GameMode gameMode, bool isMultiple, bool win, Dictionary<string, object> result, int regionid, int baseid, int autobattleTicketIncrement, List<object> customeventreward) {
		_victory = win;
		SoundManager.Inst.Play("SCORE_BACKBOARD");
		// The character info overlay is closed only for modes that have a visible battle
		// controller. Auto battles and Arena are excluded.
		if(gameMode != BattleSetupInfo.GameMode.AutoBattle &&
			gameMode != BattleSetupInfo.GameMode.DungeonAutoBattle &&
			gameMode != BattleSetupInfo.GameMode.Arena &&
			BattleController.instance != null &&
			BattleController.instance.isCharacterInfoShowMode) {
			BattleController.instance.ShowCharacterInfo();
		}

		// Both keys must be present, otherwise the fields are reset to -1. NEW_MAX_LEVEL further
		// down can overwrite these values with its own reward.
		if (result.ContainsKey("LEVELUP_EVENT_REWARD_TYPE") && result.ContainsKey("LEVELUP_EVENT_REWARD_VALUE")) {
			characterLevelupEventReward_type = System.Convert.ToInt32(result["LEVELUP_EVENT_REWARD_TYPE"]);
			characterLevelupEventReward_value = System.Convert.ToInt32(result["LEVELUP_EVENT_REWARD_VALUE"]);			
		} else {
			characterLevelupEventReward_type = -1;
			characterLevelupEventReward_value = -1;			
		}
		
		if (result.ContainsKey("BATTLECOUNT_EVENT_REWARD_TYPE") && result.ContainsKey("BATTLECOUNT_EVENT_REWARD_VALUE")) {
			battlecountEventReward_type = System.Convert.ToInt32(result["BATTLECOUNT_EVENT_REWARD_TYPE"]);
			battlecountEventReward_value = System.Convert.ToInt32(result["BATTLECOUNT_EVENT_REWARD_VALUE"]);
			// The action parameter is read only when present. Without it the field keeps the value
			// from the previous result rather than -1.
			if (result.ContainsKey("BATTLECOUNT_EVENT_ACTION_PARAM_1")) {
				battlecountEventActionParam1 = System.Convert.ToInt32(result["BATTLECOUNT_EVENT_ACTION_PARAM_1"]);
			}
		} else {
			battlecountEventReward_type = -1;
			battlecountEventReward_value = -1;
			battlecountEventActionParam1 = -1;
		}

	    userName.text = UserDB.instance.nick;
	    userLevel.text = UserDB.instance.level.ToString();
		
		int money = 0;
		if (result.ContainsKey("SILVER")) {
			int oldSilver = UserDB.instance.silver;
			UserDB.instance.silver = System.Convert.ToInt32(result["SILVER"]);
			money = UserDB.instance.silver - oldSilver;
			// The shown gain is the new silver minus the old silver, clamped at 0. For example
			// 1000 → 1500 shows 500, and 1500 → 1200 shows 0 instead of -300.
			if(money < 0) {
				money = 0;
			}
			moneyLabel.text = money.ToString();
		} else {
			moneyLabel.text = 0.ToString();
		}
		
		
		//드롭박스 오픈 Place
		resetDropBoxUI();
		UserDB.instance.resultDropBoxGold = 0;
		UserDB.instance.resultDropBoxSilver = 0;
		UserDB.instance.dropBoxInfo = new List<DropBoxItem.DropBoxInfo>();
		UserDB.instance.setCharacterDropBoxInfo = new List<DropBoxItem.DropBoxInfo>();
		// Each DROPBOX entry is first applied with ApplyPostAcquire. Then its INSTANT_REWARDS list
		// is flattened into UserDB.dropBoxInfo, one DropBoxInfo per box. That list decides later
		// whether the box-opening UI appears.
		if (result.ContainsKey("DROPBOX") && result["DROPBOX"] != null) {
			List<object> dropBoxList = result["DROPBOX"] as List<object>;
			if( dropBoxList != null ){
				foreach(object dropBoxInfoList in dropBoxList){
					var _dropBoxRewardInfo = dropBoxInfoList as Dictionary<string, object>;
					if( _dropBoxRewardInfo != null ){
						InstantRewardHelper.ApplyPostAcquire(_dropBoxRewardInfo, null);
					}
					if( _dropBoxRewardInfo.ContainsKey("INSTANT_REWARDS") ){
						List<object> _dropBoxInfo = _dropBoxRewardInfo["INSTANT_REWARDS"] as List<object>;
						foreach(object dropBox in _dropBoxInfo){
							Dictionary<string, object> dicDropBox =	dropBox as Dictionary<string, object>;
							DropBoxItem.DropBoxInfo info = new DropBoxItem.DropBoxInfo();
							info.characterId = Convert.ToInt32(dicDropBox["CHARACTER_ID"]);
							info.boxType = Convert.ToInt32(dicDropBox["BOX_TYPE"]);
							info.rewardType = Convert.ToInt32(dicDropBox["TYPE"]);
							info.rewardValue = Convert.ToInt32(dicDropBox["VALUE"]);
							info.rewardNum = Convert.ToInt32(dicDropBox["COUNT"]);
							// Character rewards carry the new character's serial only when both
							// NEWCHAR keys are present. Other reward types keep the default newGet
							// and CharSRL.
							if( info.rewardType == (int)GiftType.CHARACTER && dicDropBox.ContainsKey("NEWCHAR") && dicDropBox.ContainsKey("NEWCHAR_GET") ){
								info.newGet = Convert.ToBoolean(dicDropBox["NEWCHAR_GET"]);
								Dictionary<string, object> newChar = dicDropBox["NEWCHAR"] as Dictionary<string, object>;
								if(newChar != null) {
									info.CharSRL = Convert.ToInt64(newChar["CHARACTER_SRL"]);
								}
							}
							UserDB.instance.dropBoxInfo.Add(info);
						}
					}
				}
			}
		} else {
			if (UserDB.instance.dropBoxInfo != null) {
				UserDB.instance.dropBoxInfo.Clear();
			}
			if (UserDB.instance.setCharacterDropBoxInfo != null) {
				UserDB.instance.setCharacterDropBoxInfo.Clear();
			}
		}
		
		if (result.ContainsKey("DELTA_ARENA_POINT")) {
			// These are added as deltas to the stored totals, unlike SILVER and EXP, which replace
			// the stored value.
			UserDB.instance.arenaPoint += Convert.ToInt32(result["DELTA_ARENA_POINT"]);
		}
		
		if (result.ContainsKey("GUILD_POINT")) {
			UserDB.instance.guildPoint += Convert.ToInt32(result["GUILD_POINT"]);
		}
		
		// 레벨, 경험치.
		//Tip 을 사용하지 않기 위해서 default 로 세팅.
		objGameResultTip.SetActive(false);
		
		// The old exp is captured before EXP overwrites it, so ResetExpBar can place the bar at
		// the pre-battle position and PlayLevelUpBar can animate from there.
		int oldExp = UserDB.instance.exp;
		if (result.ContainsKey("EXP")) {
			UserDB.instance.exp = Convert.ToInt32(result["EXP"]);
		}
		NetworkCommonHandler.instance.OnAPInfoResult(result);
		if(result.ContainsKey("LEVELUP_REWARD_ITEM"))
		{
			int reward_item_id = Convert.ToInt32(result["LEVELUP_REWARD_ITEM"]);
			// A level-up reward item is added to the inventory once, with count 1.
			UserDB.instance.AddItemToInventory(reward_item_id,1);
		}

		
		if (result.ContainsKey("REVENGE")) {
			// REVENGE only signals that this was a revenge match. REVENGE_WIN and PVP_RECORD_ID
			// must then also be present, and the matching war record, if found, is marked as
			// revenged with its outcome.
			int revenge_win = Convert.ToInt32(result["REVENGE_WIN"]);
			int pvpRecordID = Convert.ToInt32(result["PVP_RECORD_ID"]);
			UserDB.PVPWarRecord record = UserDB.instance.pvpWarRecords.Find(rc => rc.id == pvpRecordID);
			if(record != null) {
				record.revenge = 1;
				record.revenge_win = revenge_win;
			}
		}
		
		
		int stealTax = 0;
		if (result.ContainsKey("ADD_TAX_SILVER")) {
			// Silver taken from the opponent in this match. ShowPvPInfo counts the silver label up
			// to this value.
			stealTax = Convert.ToInt32(result["ADD_TAX_SILVER"]);
		}
		
		int stealableTax = 0;
		if (result.ContainsKey("STEALABLE_TAX_SILVER")) {
			stealableTax = Convert.ToInt32(result["STEALABLE_TAX_SILVER"]);
		}
		
		if (result.ContainsKey("STREAK_COUNT")) {
			UserDB.instance.pvpWarUserInfo.streak_count = Convert.ToInt32(result["STREAK_COUNT"]);
		}
		
		// Shows the streak-win event reward in its own popup immediately, before the result
		// animation. The popup is moved 10 units toward the camera so it draws in front of the
		// result UI.
		if (result.ContainsKey("STREAKWIN_EVENT_REWARD_TYPE")) {
			int type = Convert.ToInt32(result["STREAKWIN_EVENT_REWARD_TYPE"]);
			int value = Convert.ToInt32(result["STREAKWIN_EVENT_REWARD_VALUE"]);
			
			GameObject inner = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
			inner.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)type,value,1, false, 0, false, false, false, 0);
			int streak_count = UserDB.instance.pvpWarUserInfo.streak_count;
			
			UIPopup popupUI = CommonTools.MessageBox(
				string.Format(Localization.instance.Get("PVPWAR_STREAK_WIN_EVENT_MESSAGE"), streak_count), 
				UIPopupType.OK, null, null, inner, false);
			popupUI.ChangeTitle(Localization.instance.Get("PVPWAR_STREAK_WIN_EVENT_TITLE"));
			popupUI.transform.localPosition -= new Vector3(0,0,10);			
		}
		
		if (result.ContainsKey("TAX_STORAGE_INFO")) {
			var tax_storage_info = result["TAX_STORAGE_INFO"] as Dictionary<string, object>;
			int updated_tax_silver = Convert.ToInt32(tax_storage_info["TAX_STORAGE_SILVER"]);
			UserDB.instance.pvpWarBuildingInfo.tax_storage_silver = updated_tax_silver;
			string timeString = Convert.ToString(tax_storage_info["TAX_STORAGE_UPDATED_TIME"]);
			// An empty update time is treated as "now".
			if(string.IsNullOrEmpty(timeString)) {
				UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time = DateTime.Now;
			} else {
				UserDB.instance.pvpWarBuildingInfo.tax_storage_updated_time = System.DateTime.Parse(timeString);
			}
			
			
			GameDB.PVPTaxStorageInfo info = GameDB.instance.GetPVPTaxStorageInfo(
				UserDB.instance.pvpWarBuildingInfo.tax_storage_level);
			// Minutes until the tax storage is full, computed as (capacity - stored) / recovery
			// per minute in integer math. For example (1000 - 400) / 20 = 30 gives a local push in
			// 1800 seconds. A full or nearly full storage gives 0, and no push is scheduled.
			int remainRecoveryValue = info.capacity - UserDB.instance.pvpWarBuildingInfo.tax_storage_silver;
			int remainMin = remainRecoveryValue/ info.tax_recovery;
			if(remainMin > 0) {
				if (UserDB.instance.pushOption.taxGold) {
					FFNotificationController.UniqueInstance.SetLocalPush(
						13, remainMin *60, Localization.instance.Get("PUSH_MSG_PVPWAR_TAX_FULL"));
				}
			}
	
		}
		
		int oldPvPPoint = 0;
		// The land update needs both keys. PRE_LAND becomes oldPvPPoint for ShowPvPInfo, and the
		// LEVELUP_PVPWAR_LAND pref is cleared.
		if (result.ContainsKey("LAND") && result.ContainsKey("PRE_LAND")) {
			oldPvPPoint = Convert.ToInt32(result["PRE_LAND"]);
			MemPlayerPrefs.instance.SetObject("LEVELUP_PVPWAR_LAND", null);
			UserDB.instance.pvpWarUserInfo.land = Convert.ToInt32(result["LAND"]);
		}
		
		
		PvpType pvpType = PvpType.NormalPvpWar;
		// pvpType starts as NormalPvpWar, becomes RankingEvent when rank data is present, and
		// SPECIAL_MATCH_POINT below overrides both with SpecialMatch.
		if (result.ContainsKey("RANK_SCORE") && result.ContainsKey("RANK")) {
			pvpType = PvpType.RankingEvent;
			UserDB.instance.pvpWarUserInfo.rank_point = Convert.ToInt32(result["RANK_SCORE"]);
			UserDB.instance.pvpWarUserInfo.rank = Convert.ToInt32(result["RANK"]);
		}
		
		int pvpRankingSpecialMatchPoint = 0;
		if (result.ContainsKey("SPECIAL_MATCH_POINT")) {
			pvpType = PvpType.SpecialMatch;
			pvpRankingSpecialMatchPoint = Convert.ToInt32(result["SPECIAL_MATCH_POINT"]);
		}
		
		int detalPvpRankPoint = 0; 
		if (result.ContainsKey("DELTA_RANK_POINT")) {
			detalPvpRankPoint = Convert.ToInt32(result["DELTA_RANK_POINT"]);
		}
		
		int oldGrade = 0;
		if (result.ContainsKey("GRADE") && result.ContainsKey("PRE_GRADE")) {
			oldGrade = Convert.ToInt32(result["PRE_GRADE"]);
			int grade = Convert.ToInt32(result["GRADE"]);
			// The stored grade is only ever raised. A result with a lower or equal grade leaves
			// UserDB untouched, but PRE_GRADE is still passed on as oldGrade.
			if(oldGrade < grade) {
				MemPlayerPrefs.instance.SetObject("LEVELUP_PVPWAR_GRADE", null);
				UserDB.instance.pvpWarUserInfo.grade = grade;	
			}
		}
		
		int deltaHonor = 0;
		if (result.ContainsKey("DELTA_HONOR")) {
			deltaHonor = Convert.ToInt32(result["DELTA_HONOR"]);
			UserDB.instance.honor += deltaHonor;
		}

		int pvpRankingSpecialMatchHonor = 0;
		if (result.ContainsKey("SPECIAL_MATCH_HONOR")) {
			pvpRankingSpecialMatchHonor = Convert.ToInt32(result["SPECIAL_MATCH_HONOR"]);
		}

		if (result.ContainsKey("REGION_REWARD")) {
			_regionreward = Convert.ToInt32(result["REGION_REWARD"]);
		}
		
		// Hidden here and shown again near the end of Action when tickets were gained, so the
		// ticket popup does not cover the title animation.
		autobattleTicketReward.Hide();

		objResult.SetActive(true);
		// The common result body stays hidden until after the first wait, then appears together
		// with the exp bar.
		objResultCommon.SetActive(false);
		
		GameObject winTitle = objTitle.transform.FindChild("Win").gameObject;
		GameObject loseTitle = objTitle.transform.FindChild("Lose").gameObject;
		
	    // 승패에 따른 보상
	    if (_victory) {
			objVictory.SetActive(true);
			objWinEffect.SetActive(true);
			objDefeat.SetActive(false);

			BGMPlayer.PlayOneShot(audioClipVictory);

			objTitle.SetActive(true);
            winTitle.SetActive(true);
            loseTitle.SetActive(false);
			winTitle.BroadcastMessage("Reset");
			winTitle.BroadcastMessage("Play", true);

			// Every mode panel is hidden first; the mode switch further down turns on only the one
			// that applies.
			objVictoryPvE.SetActive(false);
		
			objVictoryPvP.SetActive(false);
			objVictoryFriend.SetActive(false);
			objVictoryDungeon.SetActive(false);
			objVictoryClearDungeon.SetActive(false);
			objRaidBossResult.SetActive(false);
	    }
		else {
			objExpFever.SetActive(false);
			objMoneyFever.SetActive(false);
	        objVictory.SetActive(false);
			objVictoryDungeon.SetActive(false);
			objVictoryClearDungeon.SetActive(false);
			objRaidBossResult.SetActive(false);
			
			BGMPlayer.PlayOneShot(audioClipDefeat);

			objTitle.SetActive(true);
            winTitle.SetActive(false);
            loseTitle.SetActive(true);
			loseTitle.BroadcastMessage("Reset");
			loseTitle.BroadcastMessage("Play", true);

			// On defeat the common background texture is given the grayscale shader.
			objResultCommon.transform.FindChild("BG/BG").GetComponent<UITexture>().shader = Resources.Load("Shaders/Grayscale") as Shader;
		}
		
		// The list is cleared only when EXP_RESULT is present. Each entry needs CHARACTER_SRL and
		// EXP, and a serial listed twice makes Dictionary.Add throw.
		if (result.ContainsKey("EXP_RESULT")) {
			newexplist.Clear();
			List<object> expresult = result["EXP_RESULT"] as List<object>;
			foreach(object er in expresult){
				Dictionary<string, object> data = er as Dictionary<string, object>;
				long character_srl = Convert.ToInt64(data["CHARACTER_SRL"]);
				int newexp = Convert.ToInt32(data["EXP"]);

				newexplist.Add(character_srl, newexp);
			}
		}
		
		// Both outcomes wait 0.8 s, cut short by a tap.
		if(win) {
			yield return StartCoroutine(customWaitSecond(0.8f));
	
		} else {
			yield return StartCoroutine(customWaitSecond(0.8f));
		}

		_levelUp = false;
		objLevelupNotifySprite.SetActive(false);
		// The bar is placed at the old exp and the level-up state is cleared before the body
		// becomes visible, so the fill animation starts from the pre-battle value.
		ResetExpBar(oldExp);
		
		objResultCommon.SetActive(true);
		
		// Victories get an extra 0.7 s before the bar fills.
		if (win) {
			yield return StartCoroutine(customWaitSecond(0.7f));
		}
		PlayLevelUpBar(UserDB.instance.exp);
		yield return null;
		// Polls the slider every 0.1 s until it stops. After a tap, it forces the slider to its
		// end each pass and computes the new level directly from exp, because the per-loop
		// callbacks that normally update the label and the level-up flag are skipped.
		while(true){
			if(!expSliderAnimation.IsPlaying())
				break;
			
			if(!skipdramatic)
			{
				yield return new WaitForSeconds(0.1f);	
			}
			else
			{
				expSliderAnimation.SkipAnimation();
				int newlevel = GameDB.instance.GetUserLevelByExp(UserDB.instance.exp);
				userLevel.text = newlevel.ToString();
				if (_oldLevel < newlevel) {
					objLevelupNotifySprite.SetActive(true);
					_levelUp = true;
				}
			}
		}
		
		// Both analytics calls receive the level recomputed from the final exp.
		if (_levelUp) {
			GameApp.UniqueInstance.events.levelUp.Fire();
			int ulevel = GameDB.instance.GetUserLevelByExp(UserDB.instance.exp);
			
			ExternalSDKManager.UniqueInstance.sendTapjoyEvent("Player", "Level up", ulevel.ToString(), "Level up", 1);
			ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("af_level_achieved", "af_level", (long)ulevel);
		}
		
		// Marks every character that reached a new max level as new in the illustration book. The
		// event reward from this block replaces any LEVELUP_EVENT reward parsed earlier.
		if (result.ContainsKey("NEW_MAX_LEVEL")) {
			var max = result["NEW_MAX_LEVEL"] as Dictionary<string, object>;
			var newMaxLevelCharacter = max["LIST"] as List<object>;		
			foreach (var character in newMaxLevelCharacter) {
				int characterID = Convert.ToInt32(character);
				var book = UserDB.instance.GetUserCharacterIllustBook(characterID);
				if (book != null) {
					book.isNew = true;
					UserDB.instance.SetUserCharacterIllustBook(book);
				}
			}
			
			characterLevelupEventReward_type = Convert.ToInt32(max["REWARD_TYPE"]);
			characterLevelupEventReward_value = Convert.ToInt32(max["REWARD_VALUE"]);
		}
		
		// Fever indicators appear only on victory. Each bonus indicator is shown only for a
		// positive percentage, and the honor indicator exists only in PvP. The character-exp fever
		// label lives inside the character exp panel.
		if (_victory) {
			if (result.ContainsKey("FEVER_EVENT")) {
				Dictionary<string, object> feverEvent = result["FEVER_EVENT"] as Dictionary<string, object>;
				bool valid = Convert.ToBoolean(feverEvent["VALID"]);
				
				GameObject char_fever = objcharacterExpUI.transform.Find("Panel/Fever").gameObject;
				
				if (valid) {
					int bonusExp = Convert.ToInt32(feverEvent["BONUS_EXP"]);
					int bonusSilver = Convert.ToInt32(feverEvent["BONUS_SILVER"]);
					int bonusHonor = Convert.ToInt32(feverEvent["BONUS_HONOR"]);
					int bonusCharacterExp = Convert.ToInt32(feverEvent["BONUS_CHARACTER_EXP"]);
					// Labels read like "+20%" for a bonus of 20.
					feverExpLabel.text = "+" + bonusExp.ToString() + '%';
					feverMoneyLabel.text = "+" + bonusSilver.ToString() + '%';
					if(gameMode == BattleSetupInfo.GameMode.PvP) {
						feverHonorPvPLabel.text = "+" + bonusHonor.ToString();
					}
					
					if (bonusExp > 0) {
						objExpFever.SetActive(true);
					} else {
						objExpFever.SetActive(false);
					}
					
					if (bonusSilver > 0) {
						objMoneyFever.SetActive(true);
					} else {
						objMoneyFever.SetActive(false);
					}
					
					if(gameMode == BattleSetupInfo.GameMode.PvP) {
						if (bonusHonor > 0) {
							objHonorFeverPvP.SetActive(true);
						} else {
							objHonorFeverPvP.SetActive(false);
						}
					}
					
					if (bonusCharacterExp > 0) {
						char_fever.SetActive(true);
						char_fever.transform.Find("Label").GetComponent<UILabel>().text = "+" + bonusCharacterExp.ToString() + '%';
					} else {
						char_fever.SetActive(false);
					}
				} else {
					objExpFever.SetActive(false);
					objMoneyFever.SetActive(false);
					if(gameMode == BattleSetupInfo.GameMode.PvP) {
						objHonorFeverPvP.SetActive(false);
					}
					char_fever.SetActive(false);
				}
				
			} else {
				objExpFever.SetActive(false);
				objMoneyFever.SetActive(false);
				if(gameMode == BattleSetupInfo.GameMode.PvP) {
					objHonorFeverPvP.SetActive(false);
				}
			}
			
			// RANDOM_REWARD is applied to UserDB first and then turned into the box list that
			// LeaveGame and the multi-play row display.
			object randomReward;
			result.TryGetValue("RANDOM_REWARD", out randomReward);
			if(randomReward != null)
			{
				var randomRewardObj = randomReward as Dictionary<string, object>;
				InstantRewardHelper.ApplyPostAcquire(randomRewardObj, null);
				_rewardList = RandomRewardMgr.GetRandomRewardList(randomRewardObj);
			}
			
			if(_isMultiplePlay) {
				// Activate returns null when nothing should animate. Otherwise the returned
				// animation runs alongside this coroutine instead of blocking it.
				var task = muliplePlayeRewardUi.Activate(_rewardList);
				if(task != null) {
					StartCoroutine(task);
				}
			} else {
				muliplePlayeRewardUi.Deactivate();
			}

			object newChar;
			result.TryGetValue("NEWCHAR", out newChar);
			if (newChar != null) {
				// A single character reward at the top level is added to the owned characters and
				// remembered for the OpenCharacterResult scene in LeaveGame.
				RewardCharacterResult(newChar as Dictionary<string, object>);
			}
			
			// Only Maze stores anything here; its MAZE and STONE keys are required and are used
			// later by PlayMazeInfo. The other cases fall through with no effect.
			switch (gameMode) {
            case BattleSetupInfo.GameMode.PvE:
			case BattleSetupInfo.GameMode.EventDungeon:
			case BattleSetupInfo.GameMode.GuildDungeon:
                break;
			case BattleSetupInfo.GameMode.PvP:
				break;
			case BattleSetupInfo.GameMode.Arena:
				break;
		    case BattleSetupInfo.GameMode.Maze:
				_mazeNextId = Convert.ToInt32(result["MAZE"]);
				_mazeGetStone = Convert.ToInt32(result["STONE"]);
		        break;
		    case BattleSetupInfo.GameMode.FriendBattle:
		        break;
		    case BattleSetupInfo.GameMode.Dungeon:
		        break;
		    case BattleSetupInfo.GameMode.DungeonAutoBattle:
		        break;
		    }
		}
		
		// The whole once-per-event dungeon list is replaced by the server's list. Each entry is
		// reduced to its event serial and base id.
		if (result.ContainsKey("INSTANT_STAGE_ONCE") && result["INSTANT_STAGE_ONCE"] != null) {
			List<object> onceInfolist =  result["INSTANT_STAGE_ONCE"] as List<object>;
			UserDB.instance.eventdungeonOnceList.Clear();
			foreach(object onceInfo in onceInfolist){
				UserDB.EventDungeonOnceInfo once = new UserDB.EventDungeonOnceInfo(); 
				Dictionary<string, object> data = onceInfo as Dictionary<string, object>;
				once.event_srl = Convert.ToInt64(data["EVENT"]);
				once.base_id = Convert.ToInt32(data["PARAM1"]);
				UserDB.instance.eventdungeonOnceList.Add(once);
			}
		}
		
		// ClearRegion is cleared on every result. ShowPvEInfo sets it again only when a normal
		// region reaches 100% on a first clear.
		MemPlayerPrefs.instance.SetInt("ClearRegion", -1);
		if (result.ContainsKey("RESET_DUNGEON")) {
			_dungeonReset = Convert.ToBoolean(result["RESET_DUNGEON"]);
		}
		
		int arenaPoint = 0;
		// When the server omits the keys, the defaults make the rank change zero (1 → 1) and leave
		// maxRank at -1.
		int curRank = 1, preRank = 1, maxRank = -1;
		if(result.ContainsKey("DELTA_ARENA_POINT")) {
			arenaPoint = Convert.ToInt32(result["DELTA_ARENA_POINT"]);
		}
		
		if(result.ContainsKey("BEFORE_RANK")) {
			preRank = Convert.ToInt32(result["BEFORE_RANK"]);
		}
		
		if(result.ContainsKey("AFTER_RANK")) {
			curRank = Convert.ToInt32(result["AFTER_RANK"]);
		}
		
		if(result.ContainsKey("MAX_RANK")) {
			maxRank = Convert.ToInt32(result["MAX_RANK"]);
		}

		// Runs the mode panel for a victory. PvE-like modes, PvP, Arena and guild dungeon panels
		// are awaited. Dungeon, raid boss and infinity tower panels are filled in synchronously.
		if (win) {
			switch (gameMode) {
				case BattleSetupInfo.GameMode.PvE:
				case BattleSetupInfo.GameMode.AutoBattle:
				case BattleSetupInfo.GameMode.EventDungeon:
					yield return StartCoroutine(ShowPvEInfo(regionid, baseid));
					break;
				case BattleSetupInfo.GameMode.PvP:
					yield return StartCoroutine(ShowPvPInfo(oldGrade, oldPvPPoint, stealTax, stealableTax, deltaHonor, pvpType, pvpRankingSpecialMatchHonor, pvpRankingSpecialMatchPoint, detalPvpRankPoint));
					objVictoryPvP.SetActive(true);
					break;
				case BattleSetupInfo.GameMode.Arena:
					yield return StartCoroutine(ShowArenaInfo(arenaPoint, curRank, preRank, maxRank));
					break;
				case BattleSetupInfo.GameMode.FriendBattle:
					objVictoryFriend.SetActive(true);
					break;
				case BattleSetupInfo.GameMode.Dungeon:
				case BattleSetupInfo.GameMode.DungeonAutoBattle:
					ShowDungeonInfo(regionid, baseid, result);
					break;
				case BattleSetupInfo.GameMode.RaidBossBattle:
					ShowRaidBossInfo(result);
					break;
				case BattleSetupInfo.GameMode.GuildDungeon:
					yield return StartCoroutine(ShowGuildDungeonInfo(baseid));
					break;
				case BattleSetupInfo.GameMode.InfinityTower:
					ShowInfinityTowerInfo(baseid, result);
					break;
				case BattleSetupInfo.GameMode.InfinityTower_PvP:
					ShowInfinityTowerPvpInfo(baseid, result);
					break;
				
				}
			
		} else {
			// Defeat shows the generic defeat description, except for raid boss, which shows
			// damage and the retry count, and Arena, which shows the current rank.
			objDefeat.SetActive(true);
			if (gameMode == BattleSetupInfo.GameMode.RaidBossBattle) {
				ShowRaidBossInfo(result);
			} else if(gameMode == BattleSetupInfo.GameMode.Arena) {
				yield return StartCoroutine(ShowArenaInfo(arenaPoint, curRank, preRank, maxRank));
			}else {
				objResult.transform.Find("DefeatResultUI/Desc_Defeat").gameObject.SetActive(true);
			}
		}
		// Started without waiting, so the ticket popup plays while the buttons are already active.
		if (autobattleTicketIncrement > 0) {
			StartCoroutine(this.autobattleTicketReward.Show(autobattleTicketIncrement));
		}
		if (customeventreward.Count > 0) {
			// Earlier CustomEventItemList children are destroyed before a new one is added, so
			// only the current event rewards are listed.
			CustomEventItemList[] items = customEventRewardItem.GetComponentsInChildren<CustomEventItemList>(true);
			foreach (CustomEventItemList o in items) {
				Destroy(o.gameObject);				
			}					
			
			GameObject obj = CommonTools.AddChild(customEventRewardItem, Resources.Load("Prefabs/Common/CustomEventGetScore") as GameObject);
			CustomEventItemList item = obj.GetComponent<CustomEventItemList>();			
			item.Show(customeventreward);
			customEventRewardItem.gameObject.SetActive(true);
		} else {
			customEventRewardItem.SetActive(false);
		}

		// A raid boss defeat shows retry and cancel instead of OK, and shows the recording result
		// button only when a finished auto recording exists. Every other mode gets the OK button.
		if (gameMode == BattleSetupInfo.GameMode.RaidBossBattle) {
			if(win)
				okbutton.gameObject.SetActive(true);
			else
			{
				retrybutton.gameObject.SetActive(true);
				retrycancelbutton.gameObject.SetActive(true);
				
			}
			
				bool enablerec = OpenRecInstance.instance.hasfinshedvideo && OpenRecInstance.instance.recordstatus == OpenRecInstance.RecordStatus.RECORD_AUTO;//openrec 결과보여주는 버튼
				openrecResultbutton.SetActive(enablerec);
		}
		else
			okbutton.gameObject.SetActive(true);
		
		rewardResultButton.Refresh();
		
		// Cleared so that a tap made during this page does not also skip the next stage.
		skipdramatic = false;
		
		yield return null;
	}
	
	/// <summary>
	/// Builds the PvE or event-dungeon victory panel. The grade is the sum of score, turn and
	/// mission lamps, for example 3 + 2 + 1 = 6. First clears and better grades are saved to the
	/// completion info, the lamps and grade sprite are animated, and the drop boxes are shown last.
	/// </summary>
	private IEnumerator ShowPvEInfo(int regionid, int baseid)
	{
		int totalscore = _damageScore;
		
		int prevGrade = -1;
		int grade = 0;
		int scorelamp = 0;
		int missionlamp = 0;
		int turnlamp = 0;
		
		var baseInfo = GameDB.instance.GetPvEBaseInfo(baseid);
		var regionInfo = GameDB.instance.GetPvERegion(baseInfo.pveRegionID);
		
		// Without a battle controller, all lamps are 0, so the grade is 0 and the lamp panel is
		// skipped further down.
		if(BattleController.instance == null) {
			grade = scorelamp = missionlamp = turnlamp = 0;
		} else {
			scorelamp = BattleHelper.LampPointByScore(baseid, totalscore);
			turnlamp = BattleHelper.LampPointByTurn(baseid, BattleController.instance.curTurn, BattleController.instance.battleSetupInfo.winCondition.turnLimit);
			
			if (_gamemode == BattleSetupInfo.GameMode.EventDungeon) {
				// The event dungeon serial is used once for the mission lamp and then deleted from
				// the prefs.
				long eventsrl = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
				missionlamp = BattleHelper.LampPointByMissionEventDungeon(eventsrl, true);
				MemPlayerPrefs.instance.DeleteKey("eventDungeonSRL");
				
			} else { 
				missionlamp = BattleHelper.LampPointByMission(baseid, true);	
			}
		}
		grade = scorelamp + missionlamp + turnlamp;
		// Completion is recorded only for non-event regions outside event dungeons. The first
		// clear creates the record and may mark the region cleared. Later clears only raise the
		// stored grade.
		if (_gamemode != BattleSetupInfo.GameMode.EventDungeon) {
			if(regionInfo.regionType != PVERegionType.Event) {
				UserDB.UserPvECompletionInfo userPvECompletion = UserDB.instance.GetPvECompletionInfo(baseid);
				// FIRST TIME.
				if (userPvECompletion == null) {
					userPvECompletion = UserDB.instance.AddPvECompletionScore(regionid, baseid, totalscore, grade);
					int progress = UserDB.instance.GetPvERegionProgress(regionid);
					if (progress == 100 && regionInfo.regionType == PVERegionType.Normal) {
						MemPlayerPrefs.instance.SetInt("ClearRegion", regionid);
					}
				} else {
					prevGrade = userPvECompletion.grade;
					if (grade > prevGrade) {
						userPvECompletion.grade = grade;
					}
				}
			}
		}
		
		if (BattleController.instance != null) {
			objVictoryPvE.SetActive(true);
			
			// prevGrade stays -1 on a first clear, so any grade counts as a new record there.
			bool newRecord = grade > prevGrade;
	        float totalLampDelay = 0f;
			int activeLampCount = 0;
			
			Transform scoreLampPos = objResult.transform.Find("VictoryResultUI/ModeDefendentPvE/ScoreLampPos");
			Transform turnLampPos = objResult.transform.Find("VictoryResultUI/ModeDefendentPvE/TurnLampPos");
			Transform missionLampPos = objResult.transform.Find("VictoryResultUI/ModeDefendentPvE/MissionLampPos");
			CommonTools.Log("scorelamp : " + scorelamp);
			CommonTools.Log("turnlamp : " + turnlamp);
			CommonTools.Log("missionlamp : " + missionlamp);
			
			// activeLampCount is shared across the three rows, so lit lamps light one after
			// another across score, turn and mission. For example score 2, turn 1, mission 1 gives
			// delays 0, 0.3, 0.6 and 0.9, and a total delay of 1.2 s.
			AddLamp(scoreLampPos, scorelamp, 4, ref activeLampCount);
			AddLamp(turnLampPos, turnlamp, 2, ref activeLampCount);
			totalLampDelay = AddLamp(missionLampPos, missionlamp, 1, ref activeLampCount);
			
			gradeUI.spriteName = GetGradeSpriteName(grade);
			gradeUI2.spriteName = GetGradeSpriteName(grade);
			
			gradeUI.MakePixelPerfect();
			gradeUI2.MakePixelPerfect();

			// Both grade sprites wait for the last lamp before fading and scaling in.
			gradeUI.GetComponent<TweenAlpha>().delay += totalLampDelay;
			gradeUI2.GetComponent<TweenAlpha>().delay += totalLampDelay;
			
			// 아이콘 크기 정상 연출
			gradeUI.GetComponent<TweenScale>().delay += totalLampDelay;
			gradeUI2.GetComponent<TweenScale>().delay += totalLampDelay;
			// The scale tween end (or start) is set to the size MakePixelPerfect just gave the
			// sprite, so the tween settles at the correct pixel size.
			gradeUI.GetComponent<TweenScale>().to = gradeUI.transform.localScale;
			gradeUI2.GetComponent<TweenScale>().from = gradeUI2.transform.localScale;
			
	        // 시나리오 레이드 보스 이벤트 모드일때만
			if (_gamemode == BattleSetupInfo.GameMode.EventDungeon) {
				newRecord = false;
			}
			
	        yield return StartCoroutine(ScoreCalculateEffect(newRecord));
		}
		// The region reward pref is reset to 0 each time and set only for a positive reward. Event
		// dungeons leave it untouched.
		if (_gamemode != BattleSetupInfo.GameMode.EventDungeon) {
			MemPlayerPrefs.instance.SetInt("RegionReward", 0);
			if (_regionreward > 0) {
				MemPlayerPrefs.instance.SetInt("RegionReward", _regionreward);
			}
		}

		yield return StartCoroutine(SettingDropBoxUI());
	}
	
	/// <summary>
	/// Shows how many gold boxes (boxType 1) and silver boxes (all other types) dropped. Each row
	/// pops in after its own 0.3 s delay. When no boxes dropped, the widget is hidden and the
	/// UserDB drop box data is cleared as well.
	/// </summary>
	public IEnumerator SettingDropBoxUI(){
		if(BattleController.instance != null)
			yield return new WaitForSeconds(0.5f);
		else
			yield return new WaitForSeconds(0.05f);
		
		Transform label = _dropBoxUI.transform.FindChild("boxLabel");
		if( label != null ){
			// The label is enlarged to 27 and tweened down to 22 over 0.15 s for a bounce-in
			// effect.
			label.localScale = new Vector3(27f, 27f, 0f);
			label.gameObject.SetActive(true);
			TweenAlpha.Begin(label.gameObject, 0.15f, 0.8f, 1f).method = UITweener.Method.BounceIn;
			TweenScale.Begin(label.gameObject, 0.15f,new Vector3(22f,22f,0f)).method = UITweener.Method.BounceIn;
		}	
		
		if( _dropBoxUI != null && UserDB.instance.dropBoxInfo != null && UserDB.instance.dropBoxInfo.Count > 0){
			_dropBoxUI.gameObject.SetActive(true);
			Transform gold = _dropBoxUI.transform.FindChild("goldBox/label");
			Transform silver = _dropBoxUI.transform.FindChild("silberBox/label");
			if( gold != null && silver != null ){
				int goldCount = 0;
				int silverCount = 0;
				foreach(DropBoxItem.DropBoxInfo info in UserDB.instance.dropBoxInfo){
					if( info.boxType == 1 )goldCount += 1;
					else silverCount += 1;
				}
				if(goldCount>0)
				{
					gold.GetComponent<UILabel>().text = string.Format(Localization.Localize("CONFIG_LABEL_CRYSTAL_NUMBER"),goldCount);
					yield return StartCoroutine(actionDropBoxInfo(gold));
				}else				
					gold.parent.gameObject.SetActive(false);
					
				if(silverCount>0) {
					silver.GetComponent<UILabel>().text = string.Format(Localization.Localize("CONFIG_LABEL_CRYSTAL_NUMBER"),silverCount);
					// Without a gold row, the silver row is moved to x 70 to take the empty spot.
					// resetDropBoxUI puts it back at 235 next time.
					if(goldCount <= 0) {
						silver.parent.localPosition = new Vector3(70f,0f,0f);
					}
					yield return StartCoroutine(actionDropBoxInfo(silver));
				} else			
					silver.parent.gameObject.SetActive(false);
			}
		} else {
			if(_dropBoxUI.activeSelf) {
				_dropBoxUI.SetActive(false);
			}
			UserDB.instance.resultDropBoxGold = 0;
			UserDB.instance.resultDropBoxSilver = 0;
			if (UserDB.instance.dropBoxInfo != null) {
				UserDB.instance.dropBoxInfo.Clear();
			}
			if (UserDB.instance.setCharacterDropBoxInfo != null) {
				UserDB.instance.setCharacterDropBoxInfo.Clear();
			}
		}
	}
	
	/// <summary>
	/// Hides both box rows, the label and the root, and restores the silver row's default x
	/// position. It runs before parsing in Action and again in judgmentDropBox.
	/// </summary>
	private void resetDropBoxUI(){
		Transform goldBox = _dropBoxUI.transform.FindChild("goldBox"); 
		Transform silverBox = _dropBoxUI.transform.FindChild("silberBox");
		Transform label = _dropBoxUI.transform.FindChild("boxLabel");
		silverBox.localPosition = new Vector3(235f, 0f, 0f);
		goldBox.gameObject.SetActive(false);
		silverBox.gameObject.SetActive(false);
		label.gameObject.SetActive(false);
		_dropBoxUI.SetActive(false);
	}
	
	/// <summary>
	/// Waits 0.3 s, then pops the label's parent row in from 1.7× scale to 1× over 0.15 s.
	/// </summary>
	private IEnumerator actionDropBoxInfo(Transform transObj){
		yield return new WaitForSeconds(0.3f);
		Transform ParentTrans = transObj.parent;
		ParentTrans.localScale = new Vector3(1.7f,1.7f,0f);
		ParentTrans.gameObject.SetActive(true);
		TweenAlpha.Begin(ParentTrans.gameObject, 0.15f, 0.8f, 1f).method = UITweener.Method.BounceIn;
		TweenScale.Begin(ParentTrans.gameObject, 0.15f,new Vector3(1f,1f,0f)).method = UITweener.Method.BounceIn;
	}
	
	/// <summary>
	/// Creates maxLamp lamps spaced 60 units apart under lampPos. The first lampCount lamps are lit
	/// with a delay of 0.3 s times the running lit count. A lamp sound is scheduled for every lamp
	/// slot. The return value is the delay after the last lit lamp, which the caller uses to delay
	/// the grade sprite.
	/// </summary>
	private float AddLamp(Transform lampPos, int lampCount, int maxLamp, ref int activeLampCount) {
		for (int i = 0; i < maxLamp; i++) {
			GameObject lamp = CommonTools.AddChild(lampPos.gameObject, Resources.Load("Prefabs/Etc/GameResultLamp") as GameObject, false);
			lamp.transform.localPosition = new Vector3(lamp.transform.localPosition.x + (60 * i), lamp.transform.localPosition.y, lamp.transform.localPosition.z);
			if (i < lampCount) {
				lamp.GetComponent<GameResultLamp>().Init(true, 0.3f * activeLampCount, 0f);
				activeLampCount++;
			} else {
				lamp.GetComponent<GameResultLamp>().Init(false, 0f, 0f);
			}
			Invoke("PlayLampSound", 0.3f * activeLampCount);
		}
		return 0.3f * activeLampCount;
	}
	
	private void PlayLampSound() {
		SoundManager.Inst.Play("SCORE_STAR");
	}
	
	/// <summary>
	/// Two grade points per letter, with an odd value adding "_plus". For example 0 gives grade_c,
	/// 5 gives grade_a_plus and 7 gives grade_s_plus. A value of 8 or more only logs an error and
	/// returns an incomplete name.
	/// </summary>
	private string GetGradeSpriteName(int n) {
		string ret = "grade_";
		switch( n / 2 )
		{
		case 0: ret += "c"; break;
		case 1: ret += "b"; break;
		case 2: ret += "a"; break;
		case 3: ret += "s"; break;
		default: CommonTools.LogError("undefined grade. n : " + n); break;
		}
		
		if (n % 2 == 1) {
			ret += "_plus";		
		}
		return ret;
	}
	
	/// <summary>
	/// Fills the dungeon victory panel from DUNGEON_REWARD_RESULT and returns immediately without
	/// it. It saves the dungeon progress, the clear count and the cooldown data to UserDB.
	/// CLEAR_DUNGEON and TRYCLEAR are required keys. Rewards, weapons and new characters are
	/// granted either in the full-clear panel or in the normal panel.
	/// </summary>
	private void ShowDungeonInfo(int dungeonId, int dungeonStage, Dictionary<string, object> result) {
		if ( !result.ContainsKey("DUNGEON_REWARD_RESULT") ){
			return;
		}
		
		int beforeDungeonProgress = 0;	
		if (result.ContainsKey("DUNGEON_PROGRESS")) {
			beforeDungeonProgress = Convert.ToInt32(result["DUNGEON_PROGRESS"]);
			UserDB.instance.dungeonInfo.dungeon_progress = beforeDungeonProgress;
		}
		// When both progress keys are present, the clear progress overwrites
		// beforeDungeonProgress, and that value is later passed to SetDungeonProgress.
		if (result.ContainsKey("CLR_DUNGEON_PROGRESS")) {
			beforeDungeonProgress = Convert.ToInt32(result["CLR_DUNGEON_PROGRESS"]);
			UserDB.instance.dungeonInfo.clr_dungeon_progress = beforeDungeonProgress;
			
		}
		if (result.ContainsKey("TODAY_CLEAR_DUNGEON")) {
			int clearCount = Convert.ToInt32(result["TODAY_CLEAR_DUNGEON"]);
			UserDB.instance.dungeonInfo.today_clear_dungeon = (uint)clearCount;
		}
		if (result.ContainsKey("COOLTIME_COUNT")) {
			int cooltimeCount = Convert.ToInt32(result["COOLTIME_COUNT"]);		// 일일 소탕 횟수 저장
			UserDB.instance.dungeonInfo.cooltime_count = cooltimeCount;
		}
		if (result.ContainsKey("LAST_DATE")) {
			string cooltimeDate = Convert.ToString(result["LAST_DATE"]);		// 최종 소탕 날짜 저장
			UserDB.instance.dungeonInfo.lastTime = DateTime.Parse(cooltimeDate);
		}
		_dungeonClear = Convert.ToBoolean(result["CLEAR_DUNGEON"]);
		_tryClear = Convert.ToBoolean(result["TRYCLEAR"]);
		
		// The clear flags are also written to prefs as 1 or 0 for use after this screen.
		MemPlayerPrefs.instance.SetInt("cleardungeon", _dungeonClear ? 1 : 0);
		MemPlayerPrefs.instance.SetInt("tryclear", _tryClear ? 1 : 0);
		int slot_type = -1;
		int slot_value = -1;
		if (result.ContainsKey("CLEAR_DUNGEON_REWARD_TYPE") && result.ContainsKey("CLEAR_DUNGEON_REWARD_VALUE")) {
			slot_type = Convert.ToInt32(result["CLEAR_DUNGEON_REWARD_TYPE"]);
			slot_value = Convert.ToInt32(result["CLEAR_DUNGEON_REWARD_VALUE"]);
		}
		
		// The full-clear panel needs a clear plus both extra reward keys. Otherwise the normal
		// panel is shown even if the dungeon was cleared.
		if (_dungeonClear && slot_type != -1 && slot_value != -1) {
			objVictoryClearDungeon.SetActive(true);
			
			Dictionary<string, object> dungeonReward = result["DUNGEON_REWARD_RESULT"] as Dictionary<string, object>;
			
			List<object> rewards = dungeonReward["DUNGEON_REWARD"] as List<object>;
			// Only the first entry of DUNGEON_REWARD is shown; the list must contain at least one
			// item.
			for ( int i = 0 ; i < 1 ; ++i )
			{
				string enterRewardSlotPath = string.Format("EnterRewardSlot", (i+1).ToString());
				EnterRewardSlot enterRewardSlot = objVictoryClearDungeon.transform.Find(enterRewardSlotPath).GetComponent<EnterRewardSlot>();
				
				Dictionary<string, object> reward_data = rewards[i] as Dictionary<string, object>;
				int type = Convert.ToInt32(reward_data["TYPE"]);
				int value = Convert.ToInt32(reward_data["VALUE"]);
				
				enterRewardSlot.UpdateRewardSlot((GiftType)type, value, 1, false, 0, false, false, false, 0);
				
				UILabel dungeonName = objVictoryClearDungeon.transform.Find("RewardName").GetComponent<UILabel>();
				dungeonName.text = GameDB.instance.GetGiftName((GiftType)type, value);
				
				// When the user has skipped, each tween's start is set to its end state, so the
				// slot appears at full alpha and scale with no visible animation.
				if (skipdramatic) {
					TweenAlpha tween_alpha = objVictoryClearDungeon.transform.Find(enterRewardSlotPath).GetComponent<TweenAlpha>();
					tween_alpha.from = 1f;
					tween_alpha.alpha = 1f;
					TweenScale tween_scale = objVictoryClearDungeon.transform.Find(enterRewardSlotPath).GetComponent<TweenScale>();
					tween_scale.from = new Vector3(1f,1f,1f);
					tween_scale.scale = new Vector3(1f,1f,1f);
				}			
			}
			
			EnterRewardSlot enterRewardSlotClear = objVictoryClearDungeon.transform.Find("EnterRewardSlot_Clear").GetComponent<EnterRewardSlot>();
			enterRewardSlotClear.UpdateRewardSlot((GiftType)slot_type, slot_value, 1, false, 0, false, false, false, 0);
			UILabel name = objVictoryClearDungeon.transform.Find("ClearRewardName").GetComponent<UILabel>();
			name.text = GameDB.instance.GetGiftName((GiftType)slot_type, slot_value);
			
			if (skipdramatic) {
				TweenAlpha tween_alpha = objVictoryClearDungeon.transform.Find("EnterRewardSlot_Clear").GetComponent<TweenAlpha>();
				tween_alpha.from = 1f;
				tween_alpha.alpha = 1f;
				TweenScale tween_scale = objVictoryClearDungeon.transform.Find("EnterRewardSlot_Clear").GetComponent<TweenScale>();
				tween_scale.from = new Vector3(1f,1f,1f);
				tween_scale.scale = new Vector3(1f,1f,1f);
			}	
			
			// Weapon and new-character rewards are added to the inventory here, one of each per
			// entry.
			if (dungeonReward.ContainsKey("WEAPON")) {
				List<object> weaponRewards = dungeonReward["WEAPON"] as List<object>;
				for (int i = 0; i < weaponRewards.Count; ++i) {
					Dictionary<string, object> reward_data = weaponRewards[i] as Dictionary<string, object>;
					int weaponInfoId = Convert.ToInt32(reward_data["WEAPON_ID"]);
					UserDB.instance.AddWeaponToInventory(weaponInfoId, 1);
				}
			}
			if (dungeonReward.ContainsKey("NEWCHAR")) {
				List<object> newCharRewards = dungeonReward["NEWCHAR"] as List<object>;
				for ( int i = 0 ; i < newCharRewards.Count ; ++i ){
					RewardCharacterResult(newCharRewards[i] as Dictionary<string, object>);
				}				
			}
			
		} else {
			objVictoryDungeon.SetActive(true);
			Dictionary<string, object> dungeonReward = result["DUNGEON_REWARD_RESULT"] as Dictionary<string, object>;
			
			List<object> rewards = dungeonReward["DUNGEON_REWARD"] as List<object>;
			for ( int i = 0 ; i < 1 ; ++i )
			{
				string enterRewardSlotPath = string.Format("EnterRewardSlot", (i+1).ToString());
				EnterRewardSlot enterRewardSlot = objVictoryDungeon.transform.Find(enterRewardSlotPath).GetComponent<EnterRewardSlot>();
				
				Dictionary<string, object> reward_data = rewards[i] as Dictionary<string, object>;
				int type = Convert.ToInt32(reward_data["TYPE"]);
				int value = Convert.ToInt32(reward_data["VALUE"]);
				
				enterRewardSlot.UpdateRewardSlot((GiftType)type, value, 1, false, 0, false, false, false, 0);

				UILabel dungeonName = objVictoryDungeon.transform.Find("RewardName").GetComponent<UILabel>();
				dungeonName.text = GameDB.instance.GetGiftName((GiftType)type, value);
				
				UserDB.instance.SetDungeonProgress(beforeDungeonProgress);

				if (skipdramatic) {
					TweenAlpha tween_alpha = objVictoryDungeon.transform.Find(enterRewardSlotPath).GetComponent<TweenAlpha>();
					tween_alpha.from = 1f;
					tween_alpha.alpha = 1f;
					TweenScale tween_scale = objVictoryDungeon.transform.Find(enterRewardSlotPath).GetComponent<TweenScale>();
					tween_scale.from = new Vector3(1f,1f,1f);
					tween_scale.scale = new Vector3(1f,1f,1f);
				}
			}
			
			if (dungeonReward.ContainsKey("WEAPON")) {
				List<object> weaponRewards = dungeonReward["WEAPON"] as List<object>;
				for (int i = 0; i < weaponRewards.Count; ++i) {
					Dictionary<string, object> reward_data = weaponRewards[i] as Dictionary<string, object>;
					int weaponInfoId = Convert.ToInt32(reward_data["WEAPON_ID"]);
					UserDB.instance.AddWeaponToInventory(weaponInfoId, 1);
				}
			}
			
			if (dungeonReward.ContainsKey("NEWCHAR")) {
				List<object> newCharRewards = dungeonReward["NEWCHAR"] as List<object>;
				for ( int i = 0 ; i < newCharRewards.Count ; ++i ){
					RewardCharacterResult(newCharRewards[i] as Dictionary<string, object>);
				}
			}
		}
	}
	
	/// <summary>
	/// SCORE is required. The best damage comes from the result when present, and it is also saved;
	/// otherwise the cached best is shown. Victory fills objRaidBossResult, while defeat fills the
	/// RaidBoss_Defeat child of the common panel. Both show the remaining raid AP against the VIP
	/// battle count.
	/// </summary>
	private void ShowRaidBossInfo(Dictionary<string, object> result) {
		int damage = Convert.ToInt32(result["SCORE"]);
		
		int bestDamage = 0;
		if (result.ContainsKey("BEST_DAMAGE")) {
			bestDamage = Convert.ToInt32(result["BEST_DAMAGE"]);
			UserDB.instance.bossRaidUserInfo.best_damage = bestDamage;
		} else {
			bestDamage = UserDB.instance.bossRaidUserInfo.best_damage;
		}

		GameDB.VipLevelInfo vipLevelInfo = UserDB.instance.vipLevelInfo;
		
		if (_victory) {
			objRaidBossResult.SetActive(true);
			
			UILabel attackScoreLabel = objRaidBossResult.transform.Find("Value_Attack_score").GetComponent<UILabel>();
			UILabel totalScoreLabel = objRaidBossResult.transform.Find("Value_Total_score").GetComponent<UILabel>();
			UILabel remainTurnLabel = objRaidBossResult.transform.Find("Value_Turn_score").GetComponent<UILabel>();
			
			attackScoreLabel.text = string.Format("{0:n0}", damage);
			totalScoreLabel.text = string.Format("{0:n0}", bestDamage);
			UILabel bestDamageTextLable = objRaidBossResult.transform.Find("Desc_Total_score").GetComponent<UILabel>();
			bestDamageTextLable.text =      Localization.instance.Get("GAMERESULT_PANEL_RAIDBOSS_TOTAL_BESTDAMAGE");
			remainTurnLabel.text = string.Format("{0} / {1}", UserDB.instance.bossRaidUserInfo.raid_ap, vipLevelInfo.reward_bossbattle_count);
		} else {
			GameObject raidBossDefeat = objResultCommon.transform.Find("RaidBoss_Defeat").gameObject;
			raidBossDefeat.SetActive(true);
			
			UILabel attackScoreLabel = raidBossDefeat.transform.Find("Value_Attack_score").GetComponent<UILabel>();
			UILabel totalScoreLabel = raidBossDefeat.transform.Find("Value_Total_score").GetComponent<UILabel>();
			UILabel remainTurnLabel = raidBossDefeat.transform.Find("Value_Turn_score").GetComponent<UILabel>();
			attackScoreLabel.text = string.Format("{0:n0}", damage);
			totalScoreLabel.text = string.Format("{0:n0}", bestDamage);

			UILabel bestDamageTextLable = raidBossDefeat.transform.Find("Desc_Total_score").GetComponent<UILabel>();
			bestDamageTextLable.text =      Localization.instance.Get("GAMERESULT_PANEL_RAIDBOSS_TOTAL_BESTDAMAGE");
			remainTurnLabel.text = string.Format("{0} / {1}", UserDB.instance.bossRaidUserInfo.raid_ap, vipLevelInfo.reward_bossbattle_count);
		}
		
		// OTHER_KILL takes priority over END_BOSS. Both markers are looked up under
		// objRaidBossResult on either outcome.
		if (result.ContainsKey("OTHER_KILL")) {
			GameObject defeat = objRaidBossResult.transform.Find("OtherUserBossKill").gameObject;
			defeat.SetActive(true);
		} else if (result.ContainsKey("END_BOSS")) {
			GameObject defeat = objRaidBossResult.transform.Find("EndBoss").gameObject;
			defeat.SetActive(true);
		}
	}
	
	/// <summary>
	/// Shows the tower clear rewards as one slot per CLEAR_REWARDS entry and sets the gift flag
	/// when there is at least one. The values are unboxed as Int64, so any other numeric box type
	/// throws. That error is caught and logged, leaving any slots already added. An early return
	/// (missing key, null list or no RewardList child) skips the NewPreFab toggle.
	/// </summary>
	private void ShowInfinityTowerInfo(int level, Dictionary<string, object> result)
	{
		CommonTools.SafeSetActive(objInfinityTowerResult, true);
		bool isNewClear = false;
		if( result.ContainsKey("IS_NEW_CLEAR") ) {
			isNewClear = (long)result["IS_NEW_CLEAR"] != 0;
		}
		
		if( !result.ContainsKey("CLEAR_REWARDS") ) {
			return;
		}
		
		var rewards = result["CLEAR_REWARDS"] as List<object>;
		if( rewards == null ) {
			return;
		}
		
		if( rewards.Count > 0 ) {
			UserDB.instance.newGift = true;
		}
		
		var rewardList = objInfinityTowerResult.transform.FindChild("RewardList");
		if( rewardList == null ) {
			return;
		}
		
		var slotPrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject;
		
		try {
			for( int i = 0; i < rewards.Count; ++i ) {
				var reward = rewards[i] as Dictionary<string, object>;
				GiftType giftType = (GiftType)(Int32)(Int64)reward["TYPE"];							
				int giftValue = (Int32)(Int64)reward["VALUE"];
				int giftCount = (Int32)(Int64)reward["COUNT"];
				var slotGo = CommonTools.AddChild(rewardList.gameObject, slotPrefab, false);
				var slot = slotGo.GetComponent<EnterRewardSlot>();
				slot.UpdateRewardSlot(giftType, giftValue, giftCount, false, 0, false, false, false, 0);
			}
			
			rewardList.SendMessage("Reposition");
		} catch (System.Exception e) {
			CommonTools.LogError(e.Message);
		}
		
		objInfinityTowerResult.transform.Find("NewPreFab").gameObject.SetActive(isNewClear);
	}
	
	private void ShowInfinityTowerPvpInfo(int level, Dictionary<string, object> result) {
		CommonTools.SafeSetActive(objInfinityTowerPvpResult, true);
		
		if( !result.ContainsKey("DELTA_HONOR") ) {
			return;
		}

		// The honor delta must be boxed as Int64 for this unboxing cast to succeed.
		int honor = (int)(Int64)result["DELTA_HONOR"];
		
		var honorLabel = objInfinityTowerPvpResult.transform.FindChild("Reward/HonorLabel").GetComponent<UILabel>();
		honorLabel.text = honor.ToString();
	}
	
	/// <summary>
	/// Waits 0.5 s, reveals the grade with a sound, waits 0.5 s more and then shows the new-record
	/// badge if one applies. Both waits shorten when the user skips.
	/// </summary>
	private IEnumerator ScoreCalculateEffect(bool newRecord) {
		yield return StartCoroutine(customWaitSecond(0.5f));
		
		objGrade.gameObject.SetActive(true);
		BGMPlayer.PlayOneShot("DISSOLVE_EFFECT");
		
		yield return StartCoroutine(customWaitSecond(0.5f));
		
		if (newRecord) {
			newGradeRecord.SetActive(true);
		}
		
		yield return null;
	}

	/// <summary>
	/// Fills the PvP victory panel: the honor gained, the streak count, a silver count-up to the
	/// stolen tax, and a description that depends on whether less than the stealable amount was
	/// taken. Ranking and special-match results also show the rank score, the rank and the gains.
	/// Nothing is shown on defeat.
	/// </summary>
	private IEnumerator ShowPvPInfo(int oldGrade, int oldPvPPoint, int deltaSilver, int stealable_tax, int deltaHonor, PvpType pvpType, int specialHonor, int specialPoint, int deltaRankPoint) {
		if(_victory) {
			objVictoryPvP.SetActive(true);
			
			UILabel honorLabel = objVictoryPvP.transform.Find("Reward/HonorLabel").GetComponent<UILabel>();
			UILabel silverLabel = objResultCommon.transform.Find("GoldInfo/Money").GetComponent<UILabel>();
			UILabel descLabel = objVictoryPvP.transform.Find("DescLabel").GetComponent<UILabel>();
			
			UILabel streakWinCountLabel = objVictoryPvP.transform.Find("WinPanel/WinCountLabel").GetComponent<UILabel>();
			UILabel tipLabel = objVictoryPvP.transform.Find("WinPanel/Tip").GetComponent<UILabel>();
			
			honorLabel.text = deltaHonor.ToString();
			streakWinCountLabel.text = UserDB.instance.pvpWarUserInfo.streak_count.ToString();
			tipLabel.text = string.Format(
				Localization.instance.Get("GAMERESULT_PANEL_STREAK_TIP"),
				GameDB.instance.GetBalanceSettingValue("pvp_winning_streak_count"));
			
			UILabelCount labelCount = silverLabel.GetComponent<UILabelCount>();
			labelCount.TargetNum = deltaSilver;
			labelCount.Play();
			
			if(deltaSilver < stealable_tax) {
				descLabel.text = Localization.Localize("BATTLERESULT_PVP_REWARDESC2");
			} else {
				descLabel.text = Localization.Localize("BATTLERESULT_PVP_REWARDESC");	
			}
			
			if(pvpType != PvpType.NormalPvpWar) {
				objVictoryPvP.transform.Find("RankingEvent").gameObject.SetActive(true);
				UILabel scoreLabel = objVictoryPvP.transform.Find("RankingEvent/ScoreLabel").GetComponent<UILabel>();
				UILabel rankLabel = objVictoryPvP.transform.Find("RankingEvent/RankLabel").GetComponent<UILabel>();
				
				UILabel deltaScoreLabel = objVictoryPvP.transform.Find("RankingEvent/GetScoreLabel").GetComponent<UILabel>();
				scoreLabel.text = string.Format(Localization.instance.Get("PVP_RANK_SCORE"), UserDB.instance.pvpWarUserInfo.rank_point);
				rankLabel.text = string.Format(Localization.instance.Get("PVP_RANK_2"), UserDB.instance.pvpWarUserInfo.rank);
				deltaScoreLabel.text = string.Format(Localization.instance.Get("PVP_RANK_SCORE"), deltaRankPoint);
				
				UILabel specialAddHonorLabel = objVictoryPvP.transform.Find("Reward/SpecialAddHonorLabel").GetComponent<UILabel>();
				UILabel specialAddScoreLabel = objVictoryPvP.transform.Find("RankingEvent/SpecialAddScoreLabel").GetComponent<UILabel>();
				if(pvpType == PvpType.SpecialMatch) {
					specialAddScoreLabel.gameObject.SetActive(true);
					specialAddHonorLabel.gameObject.SetActive(true);
					objVictoryPvP.transform.Find("Reward/SpecialAddHonorLabel").gameObject.SetActive(true);
					objVictoryPvP.transform.Find("RankingEvent/Special").gameObject.SetActive(true);
					specialAddHonorLabel.text = string.Format("(+{0})", specialHonor);
					specialAddScoreLabel.text = string.Format("(+{0})", specialPoint);
				} else {
					specialAddScoreLabel.gameObject.SetActive(false);
					specialAddHonorLabel.gameObject.SetActive(false);
				}
			}
			
			
			yield return null;
		}
	}

	/// <summary>
	/// Adds the stone reward to the stored count and sets up the count label to go from the old
	/// total to the new one. The label starts counting only when PlayMazeCurrentSummonStone runs. A
	/// maze that unlocks a character stores that id in the MazeUnlockCharacter pref.
	/// </summary>
	public void PlayMazeInfo() {
		if (_victory) {
			objVictoryMaze.SetActive(true);
			
			UserDB.instance.maze = _mazeNextId;
			
			mazeGetStoneLabel.text = Localization.instance.Get("BATTLERESULT_STONE") + _mazeGetStone.ToString();
			mazeCurrentStoneLabel.CountReset(UserDB.instance.stone);
			UserDB.instance.stone += _mazeGetStone;
			mazeCurrentStoneLabel.TargetNum = UserDB.instance.stone;
			
			GameDB.GameMazeBase mazeBase = GameDB.instance.GetMazeBase(UserDB.instance.maze);
			if (mazeBase != null && mazeBase.unlockCharacterId > 0) {
				MemPlayerPrefs.instance.SetInt("MazeUnlockCharacter", mazeBase.unlockCharacterId);
			}
		}
	}
	
	public void PlayFriendInfo() {
		if (_victory) {
			objVictoryFriend.SetActive(true);
		}
	}
	
	/// <summary>
	/// Places the bar at the fraction of the old level already earned. For example, with level base
	/// exps of 1000 and 1500 and old exp 1200, the bar starts at 200 / 500 = 0.4.
	/// </summary>
	private void ResetExpBar(int oldExp) {
		_oldLevel = GameDB.instance.GetUserLevelByExp(oldExp);
		int exp2 = GameDB.instance.GetUserLevelTable(_oldLevel).baseExp;
		int exp3 = GameDB.instance.GetUserLevelTable(_oldLevel + 1).baseExp - exp2;
		expSliderAnimation.sliderValue = (oldExp - exp2) / (float)exp3;
	}
	
	/// <summary>
	/// The bar loops once per level gained and stops at the fraction of the new level reached. For
	/// example, going from level 5 to level 7 with bases 2000 and 3000 and exp 2500 gives 2 loops
	/// ending at 0.5. At max level the bar is simply set full.
	/// </summary>
	private void PlayLevelUpBar(int newExp) {
		_newLevel = GameDB.instance.GetUserLevelByExp(newExp);
		
		if (_oldLevel < GameDB.instance.MaxUserLevel) {
			int exp1 = GameDB.instance.GetUserLevelTable(_newLevel).baseExp;
			int exp2 = GameDB.instance.GetUserLevelTable(_newLevel + 1).baseExp - exp1;
			int numberOfLevelUp = _newLevel - _oldLevel;
			float expPercent = (newExp - exp1) / (float)exp2;
			
			expSliderAnimation.PlayFromCurrent(expPercent, numberOfLevelUp, true);
			expSliderAnimation.SetOverLoopDelegate(OnPlayeLevelUpBarLoopCounted);
		} else {
			expSliderAnimation.sliderValue = 1f;
		}
	}
	
	private void OnPlayeLevelUpBarLoopCounted(int loopCount) {
		// Called once per completed loop, so after the first loop the label shows the old level +
		// 1.
		userLevel.text = (_oldLevel + loopCount).ToString();
	}
	
	private void OnExpSliderChange() {
		// The percent label is truncated, so 0.999 shows as 99%.
		expLabel.text = ((int)(expSliderAnimation.sliderValue * 100.0f)) + "%";
		
		// The level-up notice appears only when the bar is exactly full, the level actually rose,
		// and the old level was below the maximum.
		if (expSliderAnimation.sliderValue == 1f) {
			int newLevel = GameDB.instance.GetUserLevelByExp(UserDB.instance.exp);
			if (_oldLevel < newLevel) {
				_levelUp = (_oldLevel < GameDB.instance.MaxUserLevel);
				objLevelupNotifySprite.SetActive(_levelUp);
			}
		}
	}
	
	/// <summary>
	/// Fills the level-up panel with the AP and team-size change and the current and next level
	/// rewards, then replaces the result page with it. A larger team size is stored in prefs for
	/// later screens.
	/// </summary>
	private IEnumerator PlayLevelUp() {
		GameDB.UserLevelTable prevUserLevelTable = GameDB.instance.GetUserLevelTable(_oldLevel);
		GameDB.UserLevelTable userLevelTable = GameDB.instance.GetUserLevelTable(_newLevel);
		GameDB.UserLevelTable nextLevelTable = GameDB.instance.GetUserLevelTable(_newLevel + 1);
		
		LevelUpUI levelUpUI = objLevelUp.GetComponent<LevelUpUI>();
		levelUpUI.SetLevel(_newLevel);
		levelUpUI.SetAP(prevUserLevelTable.maxAP, userLevelTable.maxAP);
		levelUpUI.SetMaxTeamChar(prevUserLevelTable.maxTeamCharacter, userLevelTable.maxTeamCharacter);
		levelUpUI.SetCurrentReward(userLevelTable);
		levelUpUI.SetNextReward(nextLevelTable);
		
		objLevelUp.SetActive(true);
		objResult.SetActive(false);
		
		BGMPlayer.PlayOneShot("CONGRATULATE_EFFECT");
		
		if (userLevelTable.maxTeamCharacter > prevUserLevelTable.maxTeamCharacter) {
			MemPlayerPrefs.instance.SetInt("LEVELUP_INCREASE_SLOT", userLevelTable.maxTeamCharacter);
		}
		
		yield return null;
	}
	
	private void PlayMazeCurrentSummonStone() {
		mazeCurrentStoneLabel.Play();
	}
	
	/// <summary>
	/// Builds the owned character from the required keys. Its skill ids are the character's two
	/// extra skills plus 0, and all skill levels are 0. It is added to UserDB and remembered as the
	/// reward character. An unknown character id only shows an error popup.
	/// </summary>
	private void RewardCharacterResult(Dictionary<string, object> data) {
		long srl = Convert.ToInt64(data["CHARACTER_SRL"]);
		int charId = Convert.ToInt32(data["CHARACTER_ID"]);
		int grade = Convert.ToInt32(data["STRENGTH_GRADE"]);
		int lvl = Convert.ToInt32(data["LEVEL"]);
		bool isUnlocked = Convert.ToBoolean(data["IS_UNLOCKED"]);
		
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(charId);
		if(characterInfo == null) {
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"), UIPopupType.OK, null, null, null);
			return;
		}
		
		int[] skills = new int[]{characterInfo.add_character_skill_id[0],	characterInfo.add_character_skill_id[1],	 0};
		int[] skillLevel = new int[3];
		UserDB.UserOwnedCharacter character = 
			new UserDB.UserOwnedCharacter(srl, charId, grade, lvl, skills, skillLevel, isUnlocked, 0);
		UserDB.instance.AddUserOwnedCharacter(character,true);
		_rewardCharacter = charId;
		_rewardCharacterSerial = srl;
	}
	
	private void fireLeaveEvent() {
		leaveEvent.Fire();
	}
	
	private void OnCloseAdvice() {
		StopOpenrec();
		LeaveGame();
	}
	
	/// <summary>
	/// goBattle true means the adventurer UI continues into a battle, so the scene is not changed
	/// here.
	/// </summary>
	private void OnCloseAdventurerUi(bool goBattle) {
		leaveEvent.Fire();
		if (!goBattle && doGoLastScene) {
			CommonTools.BackToLastLevel();
		}
	}
	
	/// <summary>
	/// Chooses where to go after the result. The adventurer UI comes first. Then, on victory,
	/// either the random-reward flow or the new character scene, the guild dungeon or the previous
	/// scene. On defeat, dungeon modes reload the dungeon list when the dungeon was reset and the
	/// stage otherwise.
	/// </summary>
	public void LeaveGame() {
		if(_adventurerInfo != null) {
			// Adventurer info is only valid for an InfinityTower victory. In any other case this
			// logs an error and returns without leaving the screen.
			if (!_victory || _gamemode != BattleSetupInfo.GameMode.InfinityTower) {
				CommonTools.LogError(
					"Adventeurer is only shown when victory in infinity tower.");
				return;
			}
			
			InfinityTowerAdventurerUi.Show(
				baseId, _adventurerInfo, OnCloseAdventurerUi);
			return;
		}
		
		if (_victory) {
			
			// With random rewards, this object is hidden. A multi-play result leaves at once
			// because its rewards were already shown in the row. Otherwise the reward panel takes
			// over and fires leaveEvent itself when closed.
			if (_rewardList.Count > 0) {
				gameObject.SetActive(false);
				if(_isMultiplePlay) {
					leaveEvent.Fire();
					if (doGoLastScene) {
						CommonTools.BackToLastLevel();
					}
				} else {
					GameObject randomRewardPanel = RandomRewardMgr.PopupRandomRewardPanel(_gamemode, _rewardList, regionId, baseId, doGoLastScene, null, fireLeaveEvent);
					if (_gamemode == BattleSetupInfo.GameMode.PvE || _gamemode == BattleSetupInfo.GameMode.AutoBattle ||_gamemode == BattleSetupInfo.GameMode.EventDungeon || _gamemode == BattleSetupInfo.GameMode.GuildDungeon || _gamemode == BattleSetupInfo.GameMode.Arena) {
						if(enableMoneyFever) {
							RandomRewardPanel panel = randomRewardPanel.GetComponent<RandomRewardPanel>();
							panel.UpdateMoneyFever(string.Format(Localization.Localize("MONEY_FEVER_MSG"), MoneyFeverPercent));
						}
					}
				}
			} else {
				leaveEvent.Fire();
				if (_rewardCharacter > 0) {
					if (MemPlayerPrefs.instance != null)
					{
						List<long> charList = new List<long>();
						charList.Add(_rewardCharacterSerial);
						OpenCharacterResultScene.SetResultInfo(charList, OpenCharacterResultScene.CharacterAcquireType.PvE);
					}
					
					CommonTools.LoadLevel("OpenCharacterResult");
				}
				else if (_gamemode == BattleSetupInfo.GameMode.GuildDungeon) {
					CommonTools.LoadLevel("GuildDungeon");
				}
				else {
					CommonTools.BackToLastLevel();
				}
			}
		} else {
			leaveEvent.Fire();
			if (_gamemode == BattleSetupInfo.GameMode.Dungeon || _gamemode == BattleSetupInfo.GameMode.DungeonAutoBattle) {
				if (_dungeonReset) {
					CommonTools.LoadLevel("DungeonList");
				} else {
					CommonTools.LoadLevel("DungeonStage");
				}
			} else {
				CommonTools.BackToLastLevel();
			}
		}
	}
	
	private void OnCloseLevelup() {
		// Input is locked while the level-up panel closes and unlocked again by OpenCharacterEXP.
		CommonTools.LockInputForNGUI();
		objLevelUp.SetActive(false);
		OpenCharacterEXP();
	}
	
	/// <summary>
	/// Fills one "Panel/Character{n}" child per team slot, in slot order. The slot list comes from
	/// the autobattle team, the guild dungeon team or the default team. Empty slots (-1) show a
	/// dimmed sprite without labels. Placed characters get their new exp applied and their before
	/// and after level and percent recorded, and the recorded values then drive
	/// StartDramaticDisplayEXP.
	/// </summary>
	private void OpenCharacterEXP() {
		CommonTools.UnlockInputForNGUI();
		objcharacterExpUI.SetActive(true);
		
		if (_victory) {
			objResult.SetActive(false);
		}
		
		List<long> slot;
		if(_gamemode == BattleSetupInfo.GameMode.AutoBattle) {
			slot = (List<long>)UserDB.instance.GetCharacterSlotInfo(0);
		} else if(_gamemode == BattleSetupInfo.GameMode.GuildDungeon) {
			slot = (List<long>)UserDB.instance.guildDungeonCharacterSlot;
		} else {
			slot = (List<long>)UserDB.instance.GetCharacterSlotInfo();
		}
		Dictionary<long, sINFO> cinfo = new Dictionary<long, sINFO>();
		int idx = 0;
		foreach(long entry in slot){
			string strCharacterIdx = string.Format("Panel/Character{0}", idx);
			GameObject charObj = objcharacterExpUI.transform.Find(strCharacterIdx).gameObject;
			// 배치되지 않은 슬롯
			if(entry == -1) {
				charObj.SetActive(true);
				charObj.transform.Find("Name").gameObject.SetActive(false);
				charObj.transform.Find("Level").gameObject.SetActive(false);
				charObj.transform.Find("ExpBar").gameObject.SetActive(false);	
				charObj.transform.Find("Name").gameObject.SetActive(false);
				charObj.transform.Find("MaxLevel").gameObject.SetActive(false);
				
				SetActiveLevelUpEffect(charObj.transform, false);
	            SetActiveResurrectionEffect(charObj.transform, false);
				
				// An empty slot borrows the sprite of the character in the first slot, drawn as a
				// translucent black silhouette.
				UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(slot[0]);								
				tk2dAnimatedSprite tk2dCharacter = charObj.transform.Find("CharSprite").GetComponent<tk2dAnimatedSprite>();
				GameObject tk2dObject = AssetBundleManager.instance.LoadCharacterAsset(character.characterInfo.GetCharacterPrefabName(character.strengthGrade));
				tk2dCharacter.anim = tk2dObject.GetComponent<tk2dAnimatedSprite>().anim;	
				tk2dCharacter.color = new Color(0, 0, 0, 0.5f);
				tk2dCharacter.animationCompleteDelegate = AnimationCompleteDelegate;
				tk2dCharacter.scale = tk2dObject.GetComponent<tk2dAnimatedSprite>().scale;
			}
			// 배치 되어 있을때
			else {
				charObj.SetActive(true);
				UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(entry);
				UILabel charName = charObj.transform.Find("Name").GetComponent<UILabel>();
				UILabel charLevel = charObj.transform.Find("Level").GetComponent<UILabel>();

				tk2dAnimatedSprite charSprite = charObj.transform.Find("CharSprite").GetComponent<tk2dAnimatedSprite>();
				GameObject tk2dObject = AssetBundleManager.instance.LoadCharacterAsset(character.characterInfo.GetCharacterPrefabName(character.strengthGrade));
				charSprite.anim = tk2dObject.GetComponent<tk2dAnimatedSprite>().anim;
				charSprite.color = tk2dObject.GetComponent<tk2dAnimatedSprite>().color;
				charSprite.animationCompleteDelegate = AnimationCompleteDelegate;
				charSprite.scale = tk2dObject.GetComponent<tk2dAnimatedSprite>().scale;
				
				sINFO info = new sINFO();
	            int newExp;
	            // Characters without an EXP_RESULT entry keep their current exp, so their before
	            // and after values match and their bar does not move.
	            if(!newexplist.TryGetValue(character.characterSerial, out newExp))
	            {
	            	newExp = character.exp;
	            }
	            int oldLevel = character.level;
				int oldExpPercent = CharacterHelper.GetExpPercent(character.grade, character.level, character.exp);
				// The exp is written back onto the owned character before the level is read a
				// second time, so the after-values reflect that assignment.
				character.exp = newExp;
	            int newLevel = character.level;
	            int newExpPercent = CharacterHelper.GetExpPercent(character.grade, character.level, character.exp);
	            info.beforelevel = oldLevel;
	            info.beforeexpPercent = oldExpPercent;
	            info.afterlevel = newLevel;
	            info.afterexpPercent = newExpPercent;
	            // A serial that appears twice in the slot list would make this Add throw.
	            cinfo.Add(entry, info);
	            
				charName.text = character.characterInfo.name;
				charLevel.text = oldLevel.ToString();
				
				SetActiveLevelUpEffect(charObj.transform, false);
	            SetActiveResurrectionEffect(charObj.transform, false);
	            
				charSprite.Play("idle");
				GameObject maxLevel = charObj.transform.Find("MaxLevel").gameObject;
				// The max-level badge shows if the character was or has become max level.
				if(oldLevel == character.characterInfo.max_level || newLevel == character.characterInfo.max_level) {
					maxLevel.SetActive(true);
				} else {
					maxLevel.SetActive(false);
				}
			}
			idx++;
		}
		StartCoroutine(StartDramaticDisplayEXP(cinfo, slot));
	}

	void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
	{
	    // Characters return to idle after the one-shot attack animation played on level-up.
	    if(clip.name == "attack"){
        	sprite.Play("idle");
        }        
	}
   
	/// <summary>
	/// Animates every character bar one percent per tick. A character's tick count is (level gain ×
	/// 100) + (after% - before%); for example level 10 at 80% to level 11 at 30% gives 100 - 50 =
	/// 50 ticks. The loop runs until the slowest character finishes, waiting 0.01 s per tick. Each
	/// time a bar wraps to 0% for a character that gained a level, the level-up effects play and
	/// the level label goes up by one.
	/// </summary>
	private IEnumerator StartDramaticDisplayEXP(Dictionary<long, sINFO> info, List<long> slots) {
		if (_gamemode == BattleSetupInfo.GameMode.Dungeon ||
			_gamemode == BattleSetupInfo.GameMode.PvP ||
			_gamemode == BattleSetupInfo.GameMode.FriendBattle ||
			_gamemode == BattleSetupInfo.GameMode.InfinityTower) {
			// The recording button appears only in Dungeon, PvP, FriendBattle and InfinityTower,
			// and only when an auto recording has finished.
			bool enablerec = OpenRecInstance.instance.hasfinshedvideo && OpenRecInstance.instance.recordstatus == OpenRecInstance.RecordStatus.RECORD_AUTO;
			openrecExpBtn.SetActive(enablerec);
		} else {
			openrecExpBtn.SetActive(false);
		}
		
		expResultButton.Refresh();

		int maxloopcount = 0;
		foreach (var entry in info) {
			sINFO entryinfo = entry.Value;
			int loopCount = (entryinfo.afterlevel - entry.Value.beforelevel) * 100 + (entry.Value.afterexpPercent - entry.Value.beforeexpPercent);
			maxloopcount = maxloopcount >= loopCount ? maxloopcount : loopCount;
		}
		
		for (int tick = 0; (tick < maxloopcount); ++tick) {
			
			int index = 0;
			// 퍼센트를 증가 시켜준다.
			foreach(long slot in slots) {
				// index counts every slot, including empty ones, so it always matches the
				// Character{n} child that OpenCharacterEXP filled for that slot.
				if(slot > 0) {
		        	string characterIdx = string.Format("Panel/Character{0}", index);
		        	GameObject charObj = objcharacterExpUI.transform.Find(characterIdx).gameObject;
					UISlider expBar = charObj.transform.Find("ExpBar").GetComponent<UISlider>();
		            sINFO entryinfo = info[slot];
		            int loopCount = (entryinfo.afterlevel - info[slot].beforelevel) * 100 + (info[slot].afterexpPercent - info[slot].beforeexpPercent);
		
		            if (loopCount > tick) {
						sINFO charinfo = info[slot];
						// The bar position wraps at 100. With a start of 80%, tick 20 gives (80 +
						// 20) % 100 = 0, which is the moment the level-up is shown.
						int curExpPercent = (charinfo.beforeexpPercent + tick) % 100;
		            	expBar.sliderValue = curExpPercent / 100f;
           				if(curExpPercent == 0) {
           					sINFO levelup = info[slot];
							if( levelup.afterlevel > info[slot].beforelevel ) {
								UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(slot);
								tk2dAnimatedSprite charSprite = charObj.transform.Find("CharSprite").GetComponent<tk2dAnimatedSprite>();
								GameObject tk2dObject = AssetBundleManager.instance.LoadCharacterAsset(character.characterInfo.GetCharacterPrefabName(character.strengthGrade));
								charSprite.anim = tk2dObject.GetComponent<tk2dAnimatedSprite>().anim;
								charSprite.color = tk2dObject.GetComponent<tk2dAnimatedSprite>().color;
								charSprite.animationCompleteDelegate = AnimationCompleteDelegate;
								charSprite.scale = tk2dObject.GetComponent<tk2dAnimatedSprite>().scale;
								
								charSprite.Play("attack");
								// 레벨업
								SetActiveLevelUpEffect(charObj.transform, true);
	                    		SetActiveResurrectionEffect(charObj.transform, true);
	                    		
								UILabel level = charObj.transform.Find("Level").GetComponent<UILabel>();
								level.text = (System.Convert.ToInt32(level.text) + 1).ToString();
							}
						}            			
		            } else {
		            	// Once its own ticks are used up, a bar holds its final value, or stays
		            	// full at max level.
		            	UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(slot);
		            	sINFO charinfo = info[slot];
		            	if(charinfo.afterlevel == character.characterInfo.max_level) {
		            		expBar.sliderValue = 1f;
		            	} else { 
		            		expBar.sliderValue = info[slot].afterexpPercent / 100f;
		            	}
		            }
				}
				index++;
			}

			CharacterHelper.PlayTeamPowerUpEffect(-60);
			
			yield return StartCoroutine(customWaitSecond(0.01f));
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Second step after the result page closes. It hides the result widgets and continues to the
	/// level-up panel, the character exp panel or the defeat advice. The popup state is ignored, so
	/// both the OK callback and direct calls behave the same.
	/// </summary>
	private void SecondCloseResult(UIPopupState state) {
		objDefeat.SetActive(false);
		objResultCommon.SetActive(false);
		objTitle.SetActive(false);
		
		if (_victory) {
			if (_levelUp) {
				StartCoroutine(PlayLevelUp());
			} else {
				OpenCharacterEXP();
			}
		} else {
			OpenDefeatAdvice();
		}
		skipdramatic = false;
	}

	private void OpenDefeatAdvice() {
		objDefeatAdvice.SetActive(true);
		bool enablerec = OpenRecInstance.instance.hasfinshedvideo && OpenRecInstance.instance.recordstatus == OpenRecInstance.RecordStatus.RECORD_AUTO;
		openrecDefeatBtn.SetActive(enablerec);
		loseResultButton.Refresh();
	}

	/// <summary>
	/// Close handler for the first page. Raid boss stops recording, and Arena asks the server for
	/// its last battle time without waiting for the reply. The drop box decision then chooses the
	/// next step.
	/// </summary>
	private void OnCloseResult() {
		if(_gamemode == BattleSetupInfo.GameMode.RaidBossBattle) {
			StopOpenrec();
		}
		if(_gamemode == BattleSetupInfo.GameMode.Arena) {
			StartCoroutine(NetworkManager.instance.RequestUpdateLastArenaBattleTime(OnUpdateLastArenaBattleTimeResult));
		}		
		
		transform.FindChild("BG").gameObject.SetActive(true);
		if(_isMultiplePlay) {
			muliplePlayeRewardUi.Deactivate();
		}
		judgmentDropBox();
	}
	
	/// <summary>
	/// Stores the server's last arena battle time and, when present, the time the max rank was
	/// reached. Both are parsed from their string form. On error it only logs.
	/// </summary>
	private void OnUpdateLastArenaBattleTimeResult(Dictionary<string, object> result, string error) {
		if(!string.IsNullOrEmpty(error)) {
			CommonTools.LogError("error : " + error);
			return;
		}
		
		object lastBattleTime = result["LAST_BATTLE_TIME"];
		UserDB.instance.arenaUserInfo.lastBattleTime = System.DateTime.Parse(lastBattleTime.ToString());
		
		if(result.ContainsKey("MAX_RANK_TIME")) {
			object maxRankTime  = result["MAX_RANK_TIME"];
			UserDB.instance.arenaUserInfo.maxRankTime = System.DateTime.Parse(maxRankTime.ToString());
		}
	}
	
	/// <summary>
	/// Only a victory with drop boxes opens the box-opening UI. Everything else continues straight
	/// to implOnCloseResult.
	/// </summary>
	private void judgmentDropBox(){
		resetDropBoxUI();
		if( _victory && UserDB.instance.dropBoxInfo != null && UserDB.instance.dropBoxInfo.Count > 0){
			objResult.SetActive(false);
			OnDropBoxOpenUI();
		}
		else{
			implOnCloseResult();
		}
	}
	
	void OnDropBoxOpenUI(){
		DropBoxOpenUIList dropBox = _dropBoxOpenUIList.GetComponent<DropBoxOpenUIList>();
		// Without the box list component, it falls back to the normal close path so the flow does
		// not stall.
		if( dropBox == null ){
			implOnCloseResult();
			return;
		}
		if(!_dropBoxOpenUIList.activeSelf)
			_dropBoxOpenUIList.SetActive(true);
		
		dropBox.makeDropBoxOpenUI(this.gameObject);
	}
	
	/// <summary>
	/// Retry checks run in order: the boss event must not have ended, raid AP must be above 0
	/// (otherwise it offers a crystal recovery), and the team must meet the map feature. Only then
	/// is a new raid started.
	/// </summary>
	private void OnRetry() {
		StopOpenrec();
		
		if (UserDB.instance.bossRaidInfo.end_date < System.DateTime.Now) {
			CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_ATTACK_FAIL_NOBOSS"),
				UIPopupType.OK, null, null, null);
			return;
		}
		
		int crystal = GameDB.instance.GetBalanceSettingValue("raidboss_count_crystal");
		
		if (UserDB.instance.bossRaidUserInfo.raid_ap <= 0) {
			CommonTools.CostMessageBox(Localization.instance.Get("RAID_BOSS_AP_RECOVERY"), ITEMSALETYPE.CRYSTAL, crystal, UIPopupType.YN, OnRecoveryAPMessageBoxResult, null);
			return;
		}
		
		if (!CheckRaidbossMapFeature()) {
			return;
		}
		RequestStartRaidBoss();
	}
	
	/// <summary>
	/// When the team fails the map feature check, a popup shows the feature text. Its SUBMIT button
	/// is relabeled Close and its CANCEL button is relabeled character slot, and OnOpenUnitMgr
	/// opens the unit manager only for CANCEL.
	/// </summary>
	private bool CheckRaidbossMapFeature() {
		GameDB.BigBossInfo baseInfo = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
		bool isChecked = UserDB.instance.CheckStartFeature(baseInfo.battle_id, 0, BattleSetupInfo.GameMode.RaidBossBattle);
		
		if (!isChecked) {
			GameDB.BattleSetupInfo setupInfo = GameDB.instance.GetBattleSetupInfo(baseInfo.battle_id);
			GameDB.MapFeatureInfo mapFeature = GameDB.instance.GetMapFeatureInfo(setupInfo.map_feature_id);
			string text = mapFeature.desc + "\n" + Localization.instance.Get("CHECK_TROOP_PARTY");
			UIPopup popUp = CommonTools.MessageBox(text, UIPopupType.YN, OnOpenUnitMgr, null);
			popUp.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("CLOSE"));
			popUp.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("CHARACTER_SLOT"));
			return false;
		}
		return true;
	}
	
	private void OnOpenUnitMgr(UIPopupState state) {
		if (state == UIPopupState.CANCEL) {
			CommonTools.LoadLevel("UnitMgrScene", true, false, false);
		}
	}
	
	public void RequestStartRaidBoss() {
		StartCoroutine(NetworkManager.instance.RequestStartRaidBoss(OnResultStartRaidBossInfo));
	}
	
	private void OnResultStartRaidBossInfo(Dictionary<string, object> result, string error){
		if (!string.IsNullOrEmpty(error)) {
			int errorNo = System.Convert.ToInt32(result["ERROR"]);
			// The error number is zero-padded to three digits, so 7 looks up GAMEERR_007.
			// Confirming the popup reloads the current level.
			string errMsg = Localization.instance.Get("GAMEERR_" + errorNo.ToString("D3"));
			CommonTools.MessageBox(errMsg, UIPopupType.OK, OnReLoadLevel, null, null);
			return;
		}
		
		if (result.ContainsKey("BOSS_RAID_INFO"))  {
			var bossRaidInfo = result["BOSS_RAID_INFO"] as Dictionary<string, object>;
			UserDB.instance.LoadBossRaidInfo(bossRaidInfo);
		}

		// Totals from the previous raid are cleared before the next battle starts.
		UserDB.instance.totalRaidDamage = 0;		// 이전 데미지 초기화
		UserDB.instance.totalRawRaidDamage = 0;
		
		// The battle starts only for a valid raid with a living boss. One raid AP is deducted
		// locally before the scene loads.
		if (UserDB.instance.bossRaidInfo.raid_srl != -1
		    && UserDB.instance.bossRaidInfo.boss_id != -1
		    && UserDB.instance.bossRaidInfo.boss_hp > 0) {
			UserDB.instance.bossRaidUserInfo.raid_ap--;
			CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.RaidBossBattle);
			
		} else {
			CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_ATTACK_FAIL_UNKNOWN"), UIPopupType.OK, null, null, null);
		}
	}
	
	private void OnReLoadLevel(UIPopupState state) {
		if (state == UIPopupState.SUBMIT) {
			CommonTools.LoadCurrentLevel();
		}
	}
	
	private void OnRecoveryAPMessageBoxResult(UIPopupState state) {
		if (state == UIPopupState.SUBMIT) {
			StartCoroutine(NetworkManager.instance.RequestRecoveryBossRaidAP(OnRecoveryAPNetworkResult));
		}
	}
	
	/// <summary>
	/// Applies the recovered AP and the crystal cost from the response and updates the defeat
	/// panel's remaining-turn label. Any error is ignored silently.
	/// </summary>
	private void OnRecoveryAPNetworkResult(Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
			return;
		}
		
		UserDB.instance.bossRaidUserInfo.raid_ap = System.Convert.ToInt32(result["RAID_AP"]);
		
		UserDB.instance.crystal -= System.Convert.ToInt32(result["COST_CRYSTAL"]);
		
		GameObject raidBossDefeat = objResultCommon.transform.Find("RaidBoss_Defeat").gameObject;
		UILabel remainTurnLabel = raidBossDefeat.transform.Find("Value_Turn_score").GetComponent<UILabel>();
		GameDB.VipLevelInfo vipLevelInfo = UserDB.instance.vipLevelInfo;
		remainTurnLabel.text = string.Format("{0} / {1}", UserDB.instance.bossRaidUserInfo.raid_ap, vipLevelInfo.reward_bossbattle_count);
		
		CommonTools.MessageBox(Localization.instance.Get("RAID_BOSS_AP_RECOVERY_COMPLETE"), UIPopupType.OK, null, null, null);
	}
	
	/// <summary>
	/// Third close step. A pending battle-count event reward is shown first, and its OK continues
	/// to SecondCloseResult. Without one, raid boss leaves directly and every other mode continues
	/// to SecondCloseResult right away.
	/// </summary>
	public void implOnCloseResult(){
		if (battlecountEventReward_type != -1 && battlecountEventReward_value != -1) {
			GameObject inner = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
			inner.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)battlecountEventReward_type, battlecountEventReward_value, 1, false, 0, false, false, false, 0);
			// The slot is placed at z -1 so it draws in front of the popup body.
			inner.transform.localPosition = new UnityEngine.Vector3(inner.transform.localPosition.x, inner.transform.localPosition.y, -1);
			string msg = string.Format(Localization.instance.Get("FIRST_10_LEVEL_EVENT"), battlecountEventActionParam1 != -1 ? battlecountEventActionParam1 : 1, RewardHelp.GetRewardText((GiftType)battlecountEventReward_type, battlecountEventReward_value));
			UIPopup popper = CommonTools.MessageBox(msg, UIPopupType.OK, SecondCloseResult, null, inner, false);
			popper.titleText = Localization.instance.Get("FIRST_10_LEVEL_EVENT_TITLE");
		} else if(_gamemode == BattleSetupInfo.GameMode.RaidBossBattle){
			LeaveGame();
		}else {
			SecondCloseResult(UIPopupState.SUBMIT);
		}
		
	}
	
	/// <summary>
	/// Both answers leave the game; SUBMIT first opens the store page.
	/// </summary>
	private void ShowGoogleReview(UIPopupState state) {
		if (state == UIPopupState.SUBMIT) {
			LaunchEnv.GoMarket();
			LeaveGame();
		} else {
			LeaveGame();
		}
	}

	private void CloseGoogleReview(UIPopupState state){
		LeaveGame();
	}
	
	/// <summary>
	/// Waits 1 s, then shows the review reward, read from balance settings, and leaves when the
	/// popup closes.
	/// </summary>
	private IEnumerator ShowGoogleReviewReward(int type, int value) {
		yield return new WaitForSeconds(1f);
		
		int googlereview_reward_type = GameDB.instance.GetBalanceSettingValue("write_review_reward_type");
		int googlereview_reward_value = GameDB.instance.GetBalanceSettingValue("write_review_reward_value");
		
		GameObject inner = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
		inner.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)googlereview_reward_type, googlereview_reward_value, 1, false, 0, false, false, false, 0);
		
		string msg = string.Format(Localization.instance.Get("GOOGLE_REVIEW_RESULT"), RewardHelp.GetRewardText((GiftType)googlereview_reward_type, googlereview_reward_value));
		
		CommonTools.MessageBox(msg, UIPopupType.OK, CloseGoogleReview, null, inner, false);
		
	}
	
	/// <summary>
	/// Sets the gift flag and shows the reward only when the response confirms it. Otherwise, or on
	/// no response body, it leaves; on error it does nothing.
	/// </summary>
	private void OnGoogleReviewRewardResult(Dictionary<string, object> result, string error) {
		if (!string.IsNullOrEmpty(error)) {
            return;
        }	
		
		if (result.ContainsKey("REWARD_OK")) {
			UserDB.instance.newGift = true;
			int reward_type = GameDB.instance.GetBalanceSettingValue("write_review_reward_type");
			int reward_value = GameDB.instance.GetBalanceSettingValue("write_review_reward_value");
							
			StartCoroutine(ShowGoogleReviewReward(reward_type, reward_value));
		} else {
			LeaveGame();
		}
	}
	
	/// <summary>
	/// Final step after the character exp panel. Dungeon modes show the add-friend popup and then
	/// load DungeonStage, or DungeonList if the dungeon was cleared or reset. A pending review
	/// prompt comes next. All other cases leave through LeaveGame.
	/// </summary>
	private void ShowSelectReward(UIPopupState state) {
		
		objcharacterExpUI.SetActive(false);

		if (_gamemode == BattleSetupInfo.GameMode.Dungeon || _gamemode == BattleSetupInfo.GameMode.DungeonAutoBattle) {
			string levelName = (!_dungeonClear && !_dungeonReset) ? "DungeonStage" : "DungeonList";
			AddFriendPopup.Show(() => {
				CommonTools.LoadLevel(levelName);
			}, null);
		} else if (needGoogleReview) {
			int reward_type = GameDB.instance.GetBalanceSettingValue("write_review_reward_type");
			int reward_value = GameDB.instance.GetBalanceSettingValue("write_review_reward_value");
			string msg = string.Format(Localization.instance.Get("GOOGLE_REVIEW_NOTICE"), RewardHelp.GetRewardText((GiftType)reward_type, reward_value));
			CommonTools.MessageBox(msg, UIPopupType.YN, ShowGoogleReview, null);
		} else {
			LeaveGame();
		}
	}

	/// <summary>
	/// Shows the character level-up event reward. Closing it continues to ShowSelectReward.
	/// </summary>
	private void ShowCharacterLevelupEvent() {
		
		GameObject inner = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
		inner.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)characterLevelupEventReward_type, characterLevelupEventReward_value, 1, false, 0, false, false, false, 0);
		string msg = string.Format(Localization.instance.Get("CHAR_LEVELUP_EVENT"), RewardHelp.GetRewardText((GiftType)characterLevelupEventReward_type, characterLevelupEventReward_value));
		UIPopup popper = CommonTools.MessageBox(msg, UIPopupType.OK, ShowSelectReward, null, inner, false);
		popper.titleText = Localization.instance.Get("CHAR_LEVELUP_EVENT_TITLE");
	}
	
	/// <summary>
	/// Recording stops for the modes that offered the recording button. The level-up event popup is
	/// shown only when both sentinels are above -1.
	/// </summary>
	private void OnCloseCharacterEXP() {
		if (_gamemode == BattleSetupInfo.GameMode.Dungeon || _gamemode == BattleSetupInfo.GameMode.InfinityTower || _gamemode == BattleSetupInfo.GameMode.PvP || _gamemode == BattleSetupInfo.GameMode.FriendBattle) {
			StopOpenrec();
		}

		if (characterLevelupEventReward_type > -1 && characterLevelupEventReward_value > -1) {
			ShowCharacterLevelupEvent();
		} else  {
			ShowSelectReward(UIPopupState.SUBMIT);
		}
	}

	private void OnDefeatAdviceRandomCharacter() {
		CommonTools.LoadLevel("RandomCharacter");
	}
	
	/// <summary>
	/// Waits in 0.01 s steps until sec has passed or the user skips. For example, 0.8 s is at most
	/// 80 steps. Each WaitForSeconds lasts at least one frame, so the real wait can be longer at
	/// low frame rates.
	/// </summary>
	private IEnumerator customWaitSecond(float sec){
		for( float updatetime = 0f; updatetime < sec && !skipdramatic; updatetime+= 0.01f ) { 
			
			yield return new WaitForSeconds(0.01f);
		}
	}

	#region LeaderSkillHelp.
	/// <summary>
	/// Opens the unit manager on the skill page of the first placed character. With no character
	/// placed, it only shows an error.
	/// </summary>
	private void GotoLeaderSkillManager() {
		UserDB.UserOwnedCharacter ownerchar = UserDB.instance.GetFirstCharacterInSlots(-1);
		if(ownerchar != null)
		{
			MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", ownerchar.characterSerial);
		    MemPlayerPrefs.instance.SetInt("CharacterInfoUI.SkillManager", 1);
		    CommonTools.LoadLevel("UnitMgrScene");			
		}
		else
		{
			CommonTools.MessageBox(Localization.Localize("ERROR_NOT_ARRANGED_LEADER"), UIPopupType.OK);			
		}
	}
	
	#endregion //LeaderSkillHelp.
	
	private void OnHelpHighScore() {
		// The help panel is pushed to z -60 so it draws above the result UI.
		GameObject inner = CommonTools.AddChild(gameObject, Resources.Load("Prefabs/UI/Battle/HelpHighScore") as GameObject);
		inner.transform.localPosition = new Vector3(inner.transform.localPosition.x, inner.transform.localPosition.y, -60.0f);
	}
	
	private void OnPVPStreakWinTip() {
		CommonTools.MessageBox(string.Format(
			Localization.instance.Get("BATTLERESULT_PVP_CHAINWIN"), 
			GameDB.instance.GetBalanceSettingValue("pvp_winning_streak_count")),
				UIPopupType.OK);
	}

	/// <summary>
	/// Creates the level-up effect under the slot the first time and names it so FindChild reuses
	/// it later; later calls only toggle it.
	/// </summary>
	private void SetActiveLevelUpEffect(Transform parent, bool bActive) {
		if (null == parent) return;
		
		Transform tr = parent.FindChild("LevelUP2nd_AddFX");	
		if(null == tr)
		{
			tr = CommonTools.AddChild(parent.gameObject, Resources.Load("Prefabs/EffectsFx/LevelUP2nd_AddFX") as GameObject, false).transform;
			tr.localPosition = new Vector3(0, -81, -3);
			tr.name = "LevelUP2nd_AddFX";
		}
		tr.gameObject.SetActive(bActive);
	}
	
	/// <summary>
	/// Same lazy creation as the level-up effect, at a slightly lower y.
	/// </summary>
	private void SetActiveResurrectionEffect(Transform parent, bool bActive) {
		if (null == parent) return;
		
		Transform tr = parent.FindChild("ResurrectionEffect_UI");	
		if(null == tr)
		{
			tr = CommonTools.AddChild(parent.gameObject, Resources.Load("Prefabs/EffectsFx/ResurrectionEffect_UI") as GameObject, false).transform;
			tr.localPosition = new Vector3(0, -90, -3);
			tr.name = "ResurrectionEffect_UI";
		}
		tr.gameObject.SetActive(bActive);
	}

	/// <summary>
	/// On victory it shows the arena points and the rank change. A lower rank number counts as an
	/// improvement: 50 → 42 shows 8 with the up icon in green. After 2 s the new-top badge appears
	/// when the current rank equals the best rank and that best was reached in this battle today.
	/// On defeat it shows the current rank in place of the generic text.
	/// </summary>
	private IEnumerator ShowArenaInfo(int arenaPoint, int curRank, int preRank, int maxRank) {
		if(_victory) {
			objVictoryArena.SetActive(true);
			UILabel aranaPointLabel = objVictoryArena.transform.Find("ArenaPoint/Label").GetComponent<UILabel>();
			aranaPointLabel.text = arenaPoint.ToString();
			int deltaRank = curRank - preRank;
			UILabel fluctuationLabel = objVictoryArena.transform.Find("Rank/Label").GetComponent<UILabel>();
			fluctuationLabel.text = Math.Abs(deltaRank).ToString();
			UISprite fluctuationIcon = objVictoryArena.transform.Find("Rank/Icon").GetComponent<UISprite>();
			Color rankUpColor = new Color32( 145, 230, 0 , 255 );
			Color rankDownColor = new Color32(210, 0, 0 , 255);
			Color bagicColor = new Color32( 70, 45, 35, 255);

			if(curRank < preRank) {
				fluctuationIcon.spriteName = "icon_guildrank_0";
				fluctuationLabel.color =  rankUpColor;
			} else if(curRank > preRank) {
				fluctuationIcon.spriteName = "icon_guildrank_1";
				fluctuationLabel.color =  rankDownColor;
			} else {
				fluctuationIcon.spriteName = "icon_guildrank_2";
				fluctuationLabel.color =  bagicColor;
			}
			
			MyRankEffect myRankEffect = objVictoryArena.transform.Find("Rank/MyRank").GetComponent<MyRankEffect>();
			myRankEffect.Init(preRank, curRank);
		
			yield return new WaitForSeconds(2f);
			
			bool isNewTopRank = UserDB.instance.arenaUserInfo.rank == UserDB.instance.arenaUserInfo.maxRank
      && UserDB.instance.arenaUserInfo.maxRankTime == UserDB.instance.arenaUserInfo.lastBattleTime
      && UserDB.instance.arenaUserInfo.maxRankTime.Date == DateTime.Today;
            objVictoryArena.transform.Find("NewPreFab").gameObject.SetActive(isNewTopRank);
		} else {
			objDefeat.transform.Find("Desc_Defeat").gameObject.SetActive(false);
			objDefeat.transform.Find("ModeDefendentArena").gameObject.SetActive(true);
			UILabel curRankLabel = objDefeat.transform.Find("ModeDefendentArena/Rank/RankLabel").GetComponent<UILabel>();
			curRankLabel.text = string.Format(Localization.instance.Get("RANK"),	curRank);
		}
		yield return null;
	}
	
	/// <summary>
	/// The guild point and guild exp come from the dungeon table rather than from the result, and
	/// the score is the damage set through SetScore.
	/// </summary>
	private IEnumerator ShowGuildDungeonInfo(int dungeonId) {
		if(_victory) {
			objGuildDungeonInfo.SetActive(true);
			GameDB.GuildDungeonInfo info = GameDB.instance.GetGuildDungeonInfo(dungeonId);
			
			guildPointLabel.text = info.guild_point.ToString();
			guildExpLabel.text = info.guild_exp.ToString();
			guildDungeonScoreLabel.text = string.Format("{0:n0}", _damageScore);
		}
		yield return null;
	}
	
	/// <summary>
	/// Stops a running recording and then opens the upload popup, but only when recording is
	/// enabled.
	/// </summary>
	public void OnOpenRec()
	{
		if(OpenRecInstance.instance.enableRecord && OpenRecInstance.instance.IsRecording() == true)
		{
			OpenRecInstance.instance.AutoStopRecording(()=>{
				OnStopedRecording();
			});
		}
	}
	
	private void OnStopedRecording(){
		OpenRecInstance.instance.ShowPopupUpload(null);
	}
	
	/// <summary>
	/// Stops any running recording without showing the upload popup.
	/// </summary>
	private void StopOpenrec()
	{
		if(OpenRecInstance.instance.IsRecording() == true)
		{
			OpenRecInstance.instance.AutoStopRecording(null);
		}
	}
	
	/// <summary>
	/// Sends the battle result to the analytics SDKs. Dungeon results that carry CLEAR_DUNGEON are
	/// reported only when cleared. Everything else is always reported, and event dungeons add their
	/// serial, which Play reads here before ShowPvEInfo deletes it.
	/// </summary>
	private void sendGameResultExternalSDK(BattleSetupInfo.GameMode gameMode, Dictionary<string, object> result,int regionid,
		int baseid,bool win){
		
		if(gameMode == BattleSetupInfo.GameMode.Dungeon && result.ContainsKey("CLEAR_DUNGEON") )
		{
			bool isClearDungeon = Convert.ToBoolean(result["CLEAR_DUNGEON"]);
			if(isClearDungeon) {
				ExternalSDKManager.UniqueInstance.sendTapjoyEventBattleResult(gameMode,regionid,baseid,0,win);
				ExternalSDKManager.UniqueInstance.sendAppsFlyerBattleResult(gameMode,result,regionid,baseid,0,win);	
			}
		}
		else
		{
			long eventsrl = 0;
			if (gameMode == BattleSetupInfo.GameMode.EventDungeon) {
				eventsrl = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
			}
			ExternalSDKManager.UniqueInstance.sendTapjoyEventBattleResult(gameMode,regionid,baseid,eventsrl,win);
			ExternalSDKManager.UniqueInstance.sendAppsFlyerBattleResult(gameMode,result,regionid,baseid,eventsrl,win);
		}
	}
	#region help sturct
	
	/// <summary>
	/// One character's exp display state, with the percent values on a 0–100 scale per level.
	/// StartDramaticDisplayEXP computes its tick counts from the difference between the before and
	/// after values.
	/// </summary>
	private struct sINFO {
		public int beforelevel;				// 서버에서 객체재 생성시 업데이트 시킨 캐릭터 레벨 
		public int beforeexpPercent;		// 서버에서 객체재 생성시 업데이트 시킨 캐릭터 경험치 퍼센테이지
		public int afterlevel;				// 캐릭터 레벨
		public int afterexpPercent; 		// 캐릭터 경험치 퍼센테이지
	}
	
	private enum Phase {
		Result,
		LevelUp
	}
	
	/// <summary>
	/// The compact reward row used for multi-play results. Random reward boxes are merged into one
	/// slot per reward kind and laid out left to right. The slots then pop in one by one. Slot
	/// widgets are pooled and reused between results.
	/// </summary>
	[System.Serializable]
	public class MultiplePlayRewardUi {
		public GameObject root;
		public GameObject rowRoot;
		public GameObject rewardExtraDescPrefab;
		
		private List<EnterRewardSlot> rewardSlotUiS;
		private List<UILabel> rewardExtraDescS;
		
		/// <summary>
		/// A null list hides the row and returns null, so the caller must check before starting the
		/// animation. Otherwise the slots are built and positioned immediately, and the returned
		/// enumerator only animates them.
		/// </summary>
		public IEnumerator Activate(List<RandomRewardMgr.RandomRewardBox> rewardList) {
			if (rewardList == null) {
				Deactivate();
				return null;
			}
			
			root.SetActive(true);
			
			var rewardSlotMap = _CreateRewardSlotMap(rewardList);
			_CreateRewardSlotUi(rewardSlotMap.Count);
			_PrepareRewardSlotUi(rewardSlotMap);
			
			return _AnimateRewardSlotUi(rewardSlotMap);
		}
		
		/// <summary>
		/// Each slot animates for 0.15 s and the next one starts 0.2 s later, in ascending hash
		/// order.
		/// </summary>
		private IEnumerator _AnimateRewardSlotUi(SortedDictionary<int, RewardSlotBase> rewardSlotMap) {
			const float animTime = 0.15f;
			const float delayTime = 0.05f;
			
			foreach (KeyValuePair<int, RewardSlotBase> rewardSlotPair in rewardSlotMap) {
				RewardSlotBase rewardSlot = rewardSlotPair.Value;
				rewardSlot.BeginAnimation(animTime);
				yield return new WaitForSeconds(animTime + delayTime);
			}
		}

		/// <summary>
		/// All pooled slots are hidden first, so slots left over from a larger previous result stay
		/// invisible. Active slots are then placed 90 units apart, at x 0, 90, 180 and so on.
		/// </summary>
		private void _PrepareRewardSlotUi(SortedDictionary<int, BattleResultUI.MultiplePlayRewardUi.RewardSlotBase> rewardSlotMap) {
			for (int i = 0; i < rewardSlotUiS.Count; i++) {
				rewardSlotUiS[i].gameObject.SetActive(false);
				rewardExtraDescS[i].gameObject.SetActive(false);
			}
			
			int soltNo = 0;
			float currentPositionX = 0f;
			const float deltaPositionX = 90;
			
			foreach (KeyValuePair<int, RewardSlotBase> rewardSlotPair in rewardSlotMap) {
				RewardSlotBase rewardSlot = rewardSlotPair.Value;
				rewardSlot.PrepareUi(rewardSlotUiS[soltNo], rewardExtraDescS[soltNo], new Vector3(currentPositionX, 0, 0));
				
				currentPositionX += deltaPositionX;
				soltNo++;
			}
		}
		
		/// <summary>
		/// The pool only grows. New slots get their own UIPanel and an extra description label 58
		/// units below them at scale 20. Both lists always grow together, so one index refers to a
		/// matching slot and label.
		/// </summary>
		private void _CreateRewardSlotUi(int slotCount) {
			if (rewardSlotUiS == null) {
				rewardSlotUiS = new List<EnterRewardSlot>();
				rewardExtraDescS = new List<UILabel>();
			}
			
			if (rewardSlotUiS.Count < slotCount) {
				int deltaCount = slotCount - rewardSlotUiS.Count;
				if (rewardSlotUiS.Capacity < slotCount) {
					rewardSlotUiS.Capacity = slotCount;
					rewardExtraDescS.Capacity = slotCount;
				}
				
				GameObject rewardSlotPrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject;
				for (int i = 0; i < deltaCount; i++) {
					GameObject rewardSlotGo = CommonTools.AddChild(rowRoot, rewardSlotPrefab, false);
					if (rewardSlotGo.GetComponent<UIPanel>() == null) {
						rewardSlotGo.AddComponent<UIPanel>();
					}
					rewardSlotUiS.Add(rewardSlotGo.GetComponent<EnterRewardSlot>());
					
					GameObject rewardExtraDescGo = CommonTools.AddChild(rewardSlotGo, rewardExtraDescPrefab, false);
					Transform rewardExtraDescTr = rewardExtraDescGo.transform;
					rewardExtraDescTr.localPosition = new Vector3(0, -58, -2);
					rewardExtraDescTr.localScale = new Vector3(20, 20, 1);
					rewardExtraDescS.Add(rewardExtraDescGo.GetComponent<UILabel>());
				}
			}
		}
		
		/// <summary>
		/// Boxes with the same hash are merged by adding their counts. Unsupported reward types are
		/// skipped. The sorted map fixes the display order by hash.
		/// </summary>
		private static SortedDictionary<int, RewardSlotBase> _CreateRewardSlotMap(List<RandomRewardMgr.RandomRewardBox> rewardList) {
			SortedDictionary<int, RewardSlotBase> rewardSlotMap = new SortedDictionary<int, RewardSlotBase>();
			
			for (int i = 0; i < rewardList.Count; ++i) {
				RewardSlotBase rewardSlot = RewardSlotBase.CreateInitialized(rewardList[i]);
				
				if (rewardSlot == null) {
					continue;
				}
				
				int hash = rewardSlot.hash;
				
				if (rewardSlotMap.ContainsKey(hash)) {
					rewardSlotMap[hash].Merge(rewardSlot);
				} else {
					rewardSlotMap.Add(hash, rewardSlot);
				}
			}
			return rewardSlotMap;
		}
		
		public void Deactivate() {
			root.SetActive(false);
		}
		
		/// <summary>
		/// One merged reward kind. The hash puts the gift type in the high byte and a subtype below
		/// it. A subclass decides whether the value is part of that identity and how count is
		/// shown.
		/// </summary>
		private abstract class RewardSlotBase {
			protected EnterRewardSlot implSlot;
			protected UILabel descLabel;
			
			protected RewardSlotBase(int aGiftType) {
				this.giftType = aGiftType;
			}
			
			public int giftType {
				get; protected set;
			}
			
			public int hash {
				get; protected set;
			}
			
			public int count {
				get; protected set;
			}
			
			public void Initialize() {
				// For example gift type 3 with subtype 1001 gives (3 << 24) | 1001. A subtype must
				// fit in the low 24 bits to keep kinds apart.
				hash = (giftType << 24) | _subHash();
			}
			
			public void Merge(RewardSlotBase another) {
				if (Debug.isDebugBuild) {
					// The hash check only runs in debug builds; release builds add the counts
					// without checking.
					if (another.hash != hash) {
						throw new System.InvalidOperationException();
					}
				}
				count += another.count;
			}
			
			/// <summary>
			/// Binds this reward to a pooled slot and label, resets the slot, places it, then lets
			/// the subclass fill it in.
			/// </summary>
			public void PrepareUi(EnterRewardSlot aSlot, UILabel aDescLabel, Vector3 position) {
				this.implSlot = aSlot;
				this.descLabel = aDescLabel;
				implSlot.Reset();
				implSlot.transform.localPosition = position;
				
				_implPrepareUi();
			}
			
			protected abstract int _subHash();
			protected abstract void _implPrepareUi();
			
			/// <summary>
			/// The slot pops from 1.7× to 1× with a fade. When the description label is visible, it
			/// scales from 40 down to 20 at the same time.
			/// </summary>
			public void BeginAnimation(float animTime) {
				const float moveDistance = 20.0f;
				
				UITweener.Method animMethod = UITweener.Method.BounceIn;
				
				GameObject rootGo = implSlot.gameObject;
				implSlot.gameObject.SetActive(true);
				TweenAlpha.Begin(rootGo, animTime, 0.8f, 1f).method = animMethod;
				rootGo.SetActive(true);
				rootGo.transform.localScale = new Vector3(1.7f, 1.7f, 1);
				TweenScale.Begin(rootGo, animTime, Vector3.one).method = animMethod;
				
				if (descLabel.gameObject.activeSelf) {
					float fullSize = moveDistance * 2;
					GameObject descLabelGo = descLabel.gameObject;
					descLabelGo.transform.localScale = new Vector3(fullSize, fullSize, 1f);
					TweenScale.Begin(descLabelGo, animTime, new Vector3(moveDistance, moveDistance, 1f)).method = animMethod;
					
					TweenAlpha.Begin(rootGo, animTime, 0.8f, 1f).method = animMethod;
				}
			}
			
			/// <summary>
			/// Characters, weapons and badges are counted per box, soul stones are kept per subtype
			/// with their count, and currency-like types are summed by value. Any other type
			/// returns null and is left out of the row.
			/// </summary>
			public static RewardSlotBase CreateInitialized(RandomRewardMgr.RandomRewardBox box) {
				int type = box.rewardType;
				int value = box.rewardValue;
				int count = box.rewardCount;
				
				RewardSlotBase rewardSlot = null;
				switch ((GiftType)type) {
				case GiftType.CHARACTER:
				case GiftType.WEAPON:
				case GiftType.BADGE:
					rewardSlot = new Reward_Type(type, value, count);
					break;
				case GiftType.SOULSTONE:
					rewardSlot = new Reward_TypeCount(type, value, count);
					break;
				case GiftType.SILVER:
				case GiftType.CRYSTAL:
				case GiftType.SUMMON_STONE:
				case GiftType.HONOR_POINT:
				case GiftType.STRENGTH_STONE:
				case GiftType.AP_RECOVERY:
				case GiftType.PVP_AP_RECOVERY:
				case GiftType.RESURRECTION_STONE:
				case GiftType.SOUL_DUNGEON_TICKET:
				case GiftType.GUILD_POINT:
				case GiftType.ARENA_POINT:
					rewardSlot = new Reward_Count(type, value, count);
					break;
				default:
					return null;
				}
				
				rewardSlot.Initialize();
				
				return rewardSlot;
			}
		}
		
		/// <summary>
		/// For currency-like rewards the value is the amount, so it is stored as count. Since the
		/// subtype hash is 0, all boxes of one type merge into one summed slot.
		/// </summary>
		private class Reward_Count : RewardSlotBase {
			
			public Reward_Count(int aGiftType, int aGiftValue, int aGiftCount)
			  : base(aGiftType) {
				
				// NOTE: merge value to count.
				this.count = aGiftValue;
			}
			
			protected override int _subHash() {
				return 0;
			}
			
			protected override void _implPrepareUi() {
				implSlot.UpdateRewardSlot((GiftType)giftType, count, 1, false, 0, false, false, false, 0);
				
				CommonTools.SafeSetActive(descLabel.gameObject, false);
			}
		}
		
		/// <summary>
		/// Each box counts as 1, so merging boxes with the same item id shows, for example, "x3"
		/// for three boxes.
		/// </summary>
		private class Reward_Type : RewardSlotBase {
			public int subType {
				get; private set;
			}
			
			public Reward_Type(int aGiftType, int aGfitValue, int aGiftCount)
				: base(aGiftType) {
				
				this.subType = aGfitValue;
				this.count = 1;
			}
			
			protected override int _subHash() {
				return subType;
			}
			
			protected override void _implPrepareUi() {
				implSlot.UpdateRewardSlot((GiftType)giftType, subType, 1, false, 0, false, false, false, 0);
				
				CommonTools.SafeSetActive(descLabel.gameObject, true);
				descLabel.text = "x" + count;
			}
		}
		
		/// <summary>
		/// Keeps the box's own count and merges by item id. The count goes into the slot itself, so
		/// the extra label is hidden.
		/// </summary>
		private class Reward_TypeCount : RewardSlotBase {
			public int subType {
				get; private set;
			}
			
			public Reward_TypeCount(int aGiftType, int aGfitValue, int aGiftCount)
				: base(aGiftType) {
				
				this.subType = aGfitValue;
				this.count = aGiftCount;
			}
			
			protected override int _subHash() {
				return subType;
			}
			
			protected override void _implPrepareUi() {
				implSlot.UpdateRewardSlot((GiftType)giftType, subType, count, false, 0, false, false, false, 0);
				
				CommonTools.SafeSetActive(descLabel.gameObject, false);
			}
		}
	}

	[System.Serializable]
	public class AutobattleTicketReward {
		public GameObject root;
		public UITweener anim;

		public UILabel countLabel;
		
		/// <summary>
		/// A count of 0 hides the panel. Otherwise it shows the count, restarts the tween and waits
		/// for one tween duration.
		/// </summary>
		public IEnumerator Show(int ticketCount) {
			if (ticketCount == 0) {
				Hide();
				yield break;
			}
			
			root.SetActive(true);
			countLabel.gameObject.SetActive(true);
			countLabel.text = ticketCount.ToString();

			anim.Reset();
			anim.Play(true);
			yield return new WaitForSeconds(anim.duration);
		}
		
		public void Hide() {
			root.SetActive(false);
		}
	}
	
	#endregion //help sturct
}
