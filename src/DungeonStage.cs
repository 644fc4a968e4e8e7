/*
 * Drives the screen shown before entering one stage of a dungeon, for the dungeon and stage
 * selected in UserDB. Start loads the backgrounds and routes the back button, then Init fills the
 * labels, reward slots, enemy slots, stage markers and auto-battle button from UserDB and GameDB.
 * Starting a stage runs through a chain of callbacks: OnStartDungeon or OnStartAutoDungeon sets
 * isAutoBattle, _OnStartDungeon checks the start conditions and AP, and BattleStart sends the
 * request. OnStartUserDungeonResult then updates cached user state and either loads the battle
 * scene or requests an auto-battle result. Giving up the dungeon runs through its own cost popup,
 * crystal check and network request.
 */
using UnityEngine;
using System;


using System.Linq;
using System.Collections.Generic;
public class DungeonStage : MonoBehaviour {
	
	public UITexture bg;
	/// <summary>
	/// Set by Init from the UI root, and every Find path in Init and later is relative to it.
	/// </summary>
	private GameObject dungeonStage;
	public GameObject targetSprite;
	public GameObject backButton;
	/// <summary>
	/// Hidden by Init when the selected dungeon equals the dungeon part of dungeon_progress.
	/// </summary>
	public GameObject GiveupDungeon;
	public UITexture bg_01;
	/// <summary>
	/// Shows the crystal cost of giving up, read from the "dungeon_giveup_crystal" balance setting.
	/// </summary>
	public UILabel CrystalLabel;

	/// <summary>
	/// Marked Serializable so the serialized autoBattleUi field below exposes its widget references
	/// to Unity.
	/// </summary>
	[Serializable]
	public class AutoBattleUi
	{
		/// <summary>
		/// Init compares the ticket count with this: a count below 1 makes the run crystal-paid
		/// when VIP is enabled.
		/// </summary>
		public const int minTicket = 1;

		public bool byCrystal { get; set; }

		public UIImageButton button;
		public UIButtonScale buttonScale;
		public UISprite lockIcon;
		public UILabel countLabel;
		public HorizontalLayoutEx countLayout;

		/// <summary>
		/// Copied from param.enabled in Show. ShowErrorMessageIf reads it, so Show must run first;
		/// until then it stays false and the error is shown.
		/// </summary>
		private bool isOpenable = false;

		/// <summary>
		/// When the VIP reward_quickbattle_1 state is NotSupported, the whole button is hidden and
		/// the early return leaves the lock icon and count untouched.
		/// </summary>
		public void Show(AutoBattleParam param,int ticketUsableCount)
		{
			bool valid = UserDB.instance.vipLevelInfo.reward_quickbattle_1 != FeatureState.NotSupported;
			
			CommonTools.SafeSetActive(button.gameObject,valid);
			if(valid == false)
			{
				return;
			}
			
			isOpenable = param.enabled;
			lockIcon.gameObject.SetActive(!isOpenable);
			buttonScale.enabled = isOpenable;
			// The count is capped for display, so 1500 tickets show as "999".
			countLabel.text = Mathf.Min(ticketUsableCount,999).ToString();
			countLayout.repositionNow = true;
		}

		/// <summary>
		/// Returns true after showing a tooltip when auto battle is locked, which makes
		/// OnStartAutoDungeon stop. Returns false when there is nothing to report.
		/// </summary>
		public bool ShowErrorMessageIf()
		{			
			string message = string.Empty;
			// The message starts empty, so one failed check gives one line. Further checks would
			// be appended on new lines.
			_ComposeErrorMessage(isOpenable,"DUNGEON_AUTO_BATTLE_ERROR_CLEAR",ref message);
			
			if(string.IsNullOrEmpty(message))
			{
				return false;
			}
			
			Vector3 pos = button.transform.position;
			ToolTipMessage popup = ToolTipMessage.SetMessage(message,pos,UIWidget.Pivot.Center,270,true);
			
			Transform trans = popup.transform;
			Vector3 deltaPos = trans.localPosition;
			
			// Raises the tooltip by half its sprite height plus half the button height, plus 10,
			// so it sits above the button. A sprite scale of 60 and a button scale of 40 give 50 +
			// 10 = 60.
			float deltaHeight = (popup.sprite.transform.localScale.y + button.target.transform.localScale.y) * 0.5f;
			deltaHeight += 10;
			
			deltaPos.y += deltaHeight;
			trans.localPosition = deltaPos;
			
			return true;
		}
		
		/// <summary>
		/// Adds nothing when pass is true. Otherwise it localizes the key, and it either starts the
		/// message or appends the text after a newline.
		/// </summary>
		private static void _ComposeErrorMessage(bool pass,string error,ref string message)
		{			
			if(pass)
			{
				return;
			}
			
			string addition = Localization.Localize(error);
			if(string.IsNullOrEmpty(message))
			{
				message = addition;
			}
			else
			{
				message += "\n" + addition;
			}
		}
	}

	/// <summary>
	/// enabled means this dungeon has been cleared before or today. byCrystal means the run is paid
	/// with crystal instead of a ticket.
	/// </summary>
	public struct AutoBattleParam
	{
		public const int playCount = 1;
		public bool enabled;
		public bool byCrystal;
	}

	/// <summary>
	/// Chooses between the manual and auto paths in _OnStartDungeon, BattleStart and both result
	/// handlers. It is set before each start and reset by Init.
	/// </summary>
	private bool isAutoBattle = false;
	private AutoBattleParam autoBattleParam;
	[SerializeField]
	private AutoBattleUi autoBattleUi;
	[SerializeField]
	private AutoBattleResultUi autoBattleResultUi = null;

	// Use this for initialization
	void Start ()
	{
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("BG_Dungeon") as Texture;
		bg_01.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("Dungeon_BG") as Texture;

		UIButtonMessage button = backButton.GetComponent<UIButtonMessage>();
		button.target = gameObject;
		button.functionName = "Back";
		
		Init();
		FETutorial.TutorialStart();
	}
	
	/// <summary>
	/// Public and re-run after an auto-battle result is closed, so it must rebuild every widget
	/// from current data.
	/// </summary>
	public void Init()
	{
		// This local shadows the field. It finds the root, and the field is then taken from a
		// child path below.
		GameObject dungeonStage = GameObject.Find("UI Root (2D)");
		
		int dungeonID = UserDB.instance.selectedDungeonId;
		int stageID = UserDB.instance.currentDungeonStage;

		// The hundreds part of the progress value is a dungeon ID. For example, progress 305 gives
		// 3, so the give-up button is hidden when dungeon 3 is selected.
		int dungeon_progress = UserDB.instance.dungeonInfo.dungeon_progress / 100;
		if(dungeonID == dungeon_progress)
		{
			GiveupDungeon.SetActive(false);
		}

		this.dungeonStage = dungeonStage.transform.Find("Camera/Anchor/DungeonStage").gameObject;
		GameDB.DungeonInfo dungeonInfo = GameDB.instance.GetDungeonInfo(dungeonID);
		GameDB.DungeonStageInfo stageInfo = GameDB.instance.GetDungeonStageInfo(dungeonID, stageID);
		GameDB.DungeonFirstReward firstInfo = GameDB.instance.GetDungeonFirstReward(dungeonID);
		GameDB.MapFeatureInfo mapFeature = GameDB.instance.GetMapFeatureInfo(stageInfo.map_feature_id);
		
		UILabel mapFeatureDescLabel = this.dungeonStage.transform.Find("MapFeature/MapFeatureDesc").GetComponent<UILabel>() as UILabel;
		mapFeatureDescLabel.text = mapFeature.desc;
		
		UILabel stageTitleLabel = this.dungeonStage.transform.Find("StageTitle").GetComponent<UILabel>() as UILabel;
		stageTitleLabel.text = dungeonInfo.name;
		
		UILabel stageNumberLabel = this.dungeonStage.transform.Find("StageNumber").GetComponent<UILabel>() as UILabel;
		stageNumberLabel.text = Localization.Localize("DUNGEONSTAGE_TEXT") + " " + stageID.ToString();
		
		// mapInfo.maptype indexes this array, so it must be 0 to 4. A negative value hides the
		// icon and its background.
		string[] spriteName = {"icon_map_lake","icon_map_forest","icon_map_desert","icon_map_snow","icon_map_mountain"};
		GameDB.MapInfo mapInfo = GameDB.instance.GetMapInfo(stageInfo.map_id);
		
		UISprite mapIcon = this.dungeonStage.transform.Find("StageIcon").GetComponent<UISprite>() as UISprite;
		if(mapInfo.maptype > -1)
		{
			this.dungeonStage.transform.Find("StageIconBG").gameObject.SetActive(true);
			mapIcon.enabled = true;
			mapIcon.spriteName = spriteName[mapInfo.maptype];
		}
		else
		{
			this.dungeonStage.transform.Find("StageIconBG").gameObject.SetActive(false);
			mapIcon.enabled = false;
		}
		
		UILabel winConditionLabel = this.dungeonStage.transform.Find("WinCondition").GetComponent<UILabel>() as UILabel;
		winConditionLabel.text = stageInfo.GetWinCoditionText();
		
		// Non-zero reward types are packed into slots from 1 in order. Types [2,0,5,0] fill slots
		// 1 and 2, and the next loop hides slots 3 and 4.
		int j = 0;
		for(int i=0; i<4; i++)
		{
			if(stageInfo.reward_type[i] > 0)
			{
				EnterRewardSlot rewardSlot = this.dungeonStage.transform.Find("DungeonReward/Reward/DungeonReward_" + (j+1)).GetComponent<EnterRewardSlot>() as EnterRewardSlot;
				rewardSlot.UpdateRewardSlot((GiftType)stageInfo.reward_type[i], stageInfo.reward_value[i], 1, false);
				rewardSlot.gameObject.SetActive(true);
				j++;
			}
		}
		
		for(; j<4; j++)
		{
			EnterRewardSlot rewardSlot = this.dungeonStage.transform.Find("DungeonReward/Reward/DungeonReward_" + (j+1)).GetComponent<EnterRewardSlot>() as EnterRewardSlot;
			rewardSlot.gameObject.SetActive(false);
		}
		
		int k=0;
		List<int> enemyList = GameDB.instance.GetDungeonEmenylist(dungeonID, stageID);
		// All five enemy slots are turned on first. Slots past the placed enemies stay active
		// without a SetCharacter call.
		for(int i = 0; i < 5; i++)
		{
			GameObject slot = this.dungeonStage.transform.Find("EnemyList/UnitArrangeSlotItem_" + (i+1)).gameObject;
			slot.SetActive(true);
		}
		// k counts the placed enemies. Non-positive IDs are skipped, and the loop stops once five
		// are placed.
		foreach(int uniqueID in enemyList)
		{
			if(k > 4) break;
			
			if(uniqueID > 0)
			{
				GameObject slot = this.dungeonStage.transform.Find("EnemyList/UnitArrangeSlotItem_" + (k+1)).gameObject;
				
				
				GameDB.GameAICharacter game_gameAICharacter = GameDB.instance.GetAICharacter(uniqueID);
				UnitArrangeSlotItem gameSlot = slot.GetComponent<UnitArrangeSlotItem>();
				gameSlot.SetCharacter(game_gameAICharacter);
				UIEventListener.Get(gameSlot.gameObject).onClick += this.OnSlotClick;
				k++;
			}
		}
		
		// stageID is a 1-based index into these three markers, so only values 1 to 3 are in range.
		GameObject[] stageList = new GameObject[3];
		stageList[0] = this.dungeonStage.transform.Find("StageList/Stage_first").gameObject as GameObject;
		stageList[1] = this.dungeonStage.transform.Find("StageList/Stage_middle").gameObject as GameObject;
		stageList[2] = this.dungeonStage.transform.Find("StageList/Stage_last").gameObject as GameObject;
		
		UISprite sprite = stageList[stageID-1].transform.Find("Sprite").GetComponent<UISprite>() as UISprite;
		sprite.spriteName = "Unit_Platform_2";
		
		// Marks the earlier stages as cleared: stage 2 marks the first marker, and stage 3 marks
		// the first and middle ones.
		if(stageID == 2)
		{
			this.dungeonStage.transform.Find("StageList/Stage_first/ClearSprite").gameObject.SetActive(true);
		}
		else if(stageID == 3)
		{
			this.dungeonStage.transform.Find("StageList/Stage_first/ClearSprite").gameObject.SetActive(true);
			this.dungeonStage.transform.Find("StageList/Stage_middle/ClearSprite").gameObject.SetActive(true);
		}
		
		tk2dAnimatedSprite animatedSprite = targetSprite.GetComponent<tk2dAnimatedSprite>() as tk2dAnimatedSprite;
		GameObject character = AssetBundleManager.instance.LoadCharacterAsset("prefab_play_boy") as GameObject;
		animatedSprite.anim = character.GetComponent<tk2dAnimatedSprite>().anim;
		animatedSprite.color = character.GetComponent<tk2dAnimatedSprite>().color;
		animatedSprite.Play("go");
		// Places the animated character above the current stage's marker at a fixed height and
		// depth.
		targetSprite.transform.localPosition = new Vector3(stageList[stageID-1].transform.localPosition.x, 125, -10);
		
		UILabel ApLabel = this.dungeonStage.transform.Find("StartDungeon/Ap").GetComponent<UILabel>() as UILabel;
		ApLabel.text = stageInfo.ap.ToString();

		// Dungeon n uses bit n-1. For dungeon 3 with cleared_dungeon 0b0100, (4 & 4) >> 2 gives 1.
		uint cleared = (UserDB.instance.dungeonInfo.cleared_dungeon & (uint)(1 << (dungeonID - 1))) >> (dungeonID - 1);
		uint clearToday = (UserDB.instance.dungeonInfo.today_clear_dungeon & (uint)(1 << (dungeonID - 1))) >> (dungeonID - 1);

		// An uncleared dungeon gets a first-reward slot over the last stage marker. A cleared one
		// shows AP 0, which matches the zero cost in _OnStartDungeon.
		if(cleared == 0 && clearToday == 0)
		{
			GameObject parent = this.dungeonStage.transform.Find("StageList").gameObject;
			GameObject gameObj = CommonTools.AddChild(parent, (GameObject)Resources.Load("Prefabs/UI/Events/EnterRewardSlot"));
			if(firstInfo != null)
			{
				gameObj.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)firstInfo.first_reward_type, firstInfo.first_reward_value, 1, false);
			}
			gameObj.transform.localPosition = new Vector3(stageList[2].transform.localPosition.x, 150, -5);
			gameObj.transform.localScale = new Vector3(0.7f, 0.7f, 1);
		}
		else if(cleared == 1 || clearToday == 1)
		{
			ApLabel.text = "0";
		}
		CrystalLabel.text = GameDB.instance.GetBalanceSettingValue("dungeon_giveup_crystal").ToString();
		
		isAutoBattle = false;
		
		// Auto battle is only enabled for a dungeon cleared before or today.
		autoBattleParam.enabled =
			cleared == 1 || clearToday == 1;
		autoBattleParam.byCrystal =
			UserDB.instance.autobattleTicketCount < AutoBattleUi.minTicket && GameDB.instance.vipEnabled;
		
		autoBattleUi.Show(autoBattleParam, UserDB.instance.autobattleTicketCount);

		PvEManager.CheckDefeatRetry(OnStartDungeon);
	}

	/// <summary>
	/// Opens a yes/no cost box, and confirming goes to OnGiveupDungeonConfirm. The cost is read
	/// from the balance settings again at each step.
	/// </summary>
	void OnGiveupDungeon()
	{
		int cost = GameDB.instance.GetBalanceSettingValue("dungeon_giveup_crystal");
		string msg = string.Format(Localization.Localize("DUNGEON_GIVEUP_CONFIRM"), cost );
		CommonTools.CostMessageBox( msg, ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("dungeon_giveup_crystal"), UIPopupType.YN, OnGiveupDungeonConfirm );
	}

	void OnGiveupDungeonConfirm( UIPopupState state )
	{
		if( state == UIPopupState.SUBMIT )
		{
			// The give-up request is only sent when CheckMoney passes for the crystal cost.
			if( CommonTools.CheckMoney(MoneyType.Crystal, GameDB.instance.GetBalanceSettingValue("dungeon_giveup_crystal")))
			{
				StartCoroutine(NetworkManager.instance.RequestGiveupDungeon(UserDB.instance.selectedDungeonId, OnGiveupDungeonResult));
			}
		}
	}

	/// <summary>
	/// On error it returns without changes. On success it stores the server's crystal count, resets
	/// clr_dungeon_progress and loads the DungeonList scene.
	/// </summary>
	void OnGiveupDungeonResult( Dictionary<string, object> result, string error )
	{
		if( string.IsNullOrEmpty( error ) == false )
		{
			return;
		}

		int crystal = System.Convert.ToInt32( result["CRYSTAL_COUNT"] );
		UserDB.instance.crystal = crystal;
		UserDB.instance.dungeonInfo.clr_dungeon_progress = 0;
		CommonTools.LoadLevel( "DungeonList", false, false, false );
	}

	void OnStartDungeon() 
	{
		isAutoBattle = false;
		_OnStartDungeon();
	}
	
	/// <summary>
	/// A locked auto battle shows its tooltip and goes no further.
	/// </summary>
	void OnStartAutoDungeon() 
	{	
		if(autoBattleUi.ShowErrorMessageIf())
		{
			return;
		}

		isAutoBattle = true;
		_OnStartDungeon();
	}

	void _OnStartDungeon()
	{
		// Repeats the enabled check as a guard for any caller that sets isAutoBattle.
		if(isAutoBattle && autoBattleParam.enabled == false)
		{
			CommonTools.LogError("Can not start autobattle");
			return;
		}
		
		int dungeonID = UserDB.instance.selectedDungeonId;
		int stageID = UserDB.instance.currentDungeonStage;
		
		UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.Dungeon;
		
		GameDB.DungeonStageInfo stageInfo = GameDB.instance.GetDungeonStageInfo(dungeonID, stageID);
		
		// When the start check fails, a popup shows the map feature text. Its cancel button,
		// relabelled for character slots, opens UnitMgrScene through OnOpenUnitMgr, while the
		// close button only dismisses.
		bool isStartFeature = UserDB.instance.CheckStartFeature(dungeonID, stageID, BattleSetupInfo.GameMode.Dungeon);

		if(isStartFeature == false)
		{
			GameDB.MapFeatureInfo mapFeature = GameDB.instance.GetMapFeatureInfo(stageInfo.map_feature_id);
			string message = mapFeature.desc + "\n" + Localization.instance.Get("CHECK_TROOP_PARTY");
			UIPopup popup = CommonTools.MessageBox( message, UIPopupType.YN, OnOpenUnitMgr );
			popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("CLOSE"));
			popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("CHARACTER_SLOT"));
			return;
		}

		uint cleared = (UserDB.instance.dungeonInfo.cleared_dungeon & (uint)(1 << (dungeonID - 1))) >> (dungeonID - 1);
		uint clearToday = (UserDB.instance.dungeonInfo.today_clear_dungeon & (uint)(1 << (dungeonID - 1))) >> (dungeonID - 1);
		// A cleared dungeon costs 0 AP, which matches the label set in Init.
		int cost = (cleared == 1 || clearToday == 1) ? 0 : stageInfo.ap;

		// Only a passing check stores the region and base IDs. It then opens the auto-battle popup
		// for one play with BattleStart as callback, or the rental friend UI for a manual run.
		if(InvadeHelper.IsInvadableState(cost, 2, 2, BattleSetupInfo.GameMode.Init))
		{
			MemPlayerPrefs.instance.SetInt("selectedRegionID", dungeonID);
			MemPlayerPrefs.instance.SetInt("selectedBaseID", stageID);
			
			if(isAutoBattle)
			{
				InvadeHelper.ShowAutoBattlePopup(1, autoBattleParam.byCrystal, BattleStart);
			}
			else
			{
				RentalFriendCharacterUI.Show(gameObject, BattleSetupInfo.GameMode.PvE);
			}
		}
		
		// Runs after the AP branch whether or not that check passed, but not after the early
		// returns above.
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickStartDungeon);
	}

	void OnOpenUnitMgr( UIPopupState state )
	{
		if( state == UIPopupState.CANCEL )
		{
			CommonTools.LoadLevel( "UnitMgrScene", false, false, false );
		}
	}

	/// <summary>
	/// Locks NGUI input here, and OnStartUserDungeonResult unlocks it at its end.
	/// </summary>
	public
	void BattleStart()
	{
		CommonTools.LockInputForNGUI();
		int dungeonId = UserDB.instance.selectedDungeonId;
		int stageId = UserDB.instance.currentDungeonStage;
		
		long rentalMercenarySrl = 0;
		long rentalAdventureOwnerGsn = 0;
		long rentalFriendGsn = 0;
		// At most one rental ID is sent, in priority order: rental friend (manual runs only), then
		// adventurer, then mercenary. The other IDs stay 0.
		if( isAutoBattle == false
		    && MemPlayerPrefs.instance.HasKey( "RentalFriendInfo" ) == true )
		{
			UserDB.UserFriendInfo rentalInfo = MemPlayerPrefs.instance.GetObject( "RentalFriendInfo" ) as UserDB.UserFriendInfo;
			rentalFriendGsn = rentalInfo.gsn;
		}
		else if(MemPlayerPrefs.instance.HasKey( "AdventurerInfo" ) == true)
		{
			UserDB.RecommendFrindInfo AdventurerInfo = MemPlayerPrefs.instance.GetObject("AdventurerInfo") as UserDB.RecommendFrindInfo;
			rentalAdventureOwnerGsn = AdventurerInfo.gsn;
		}
		else if( MemPlayerPrefs.instance.HasKey( "RentalMercenaryInfo" ) == true )
		{
			Guild.MercenaryInfo rentalInfo = MemPlayerPrefs.instance.GetObject( "RentalMercenaryInfo" ) as Guild.MercenaryInfo;
			rentalMercenarySrl = rentalInfo.characterSrl;
		}
		
		StartCoroutine( NetworkManager.instance.RequestStartUserDungeon(
			isAutoBattle,
			autoBattleParam.byCrystal,
			rentalFriendGsn,
			rentalAdventureOwnerGsn,
			rentalMercenarySrl,
			dungeonId,
			stageId,
			OnStartUserDungeonResult) );
	}
	
	void OnStartUserDungeonResult( Dictionary<string,object> result, string error )
	{		
		if(string.IsNullOrEmpty( error ) == false)
		{
			return;
		}
		
		// Applies the AP info only when the result holds it as a dictionary.
		Dictionary<string,object> apListDic = result["USER_AP_INFO"] as Dictionary<string,object>;
		if( apListDic != null )
			NetworkCommonHandler.instance.OnAPInfoResult(apListDic);
		
		// A successful rental adds the friend-lend summon stones and records the recall time. A
		// positive gsn looks up friendList, and otherwise npcfriendList is used with gsn cast to
		// int. A failed rental deletes the stored friend choice.
		bool isSuccess = System.Convert.ToBoolean( result["RENTAL_SUCCESS"] );
		if( isSuccess == true )
		{
			long gsn = System.Convert.ToInt64( result["RENTAL_FRIEND_GSN"] );
			string recallTime = System.Convert.ToString( result["RENTAL_TIME"] );
			UserDB.instance.stone += GameDB.instance.GetBalanceSettingValue( "friend_lend_summonstone" ) ;
			if( gsn > 0 )
				UserDB.instance.friendList[gsn].unitRentalDate = recallTime;
			else
				UserDB.instance.npcfriendList[(int)gsn].unitRentalDate = recallTime;
		}
		else
		{
			MemPlayerPrefs.instance.DeleteKey( "RentalFriendInfo" );
		}
		
		// The mercenary keys are optional. On success, the recall time is stored if the mercenary
		// is cached and the cost is taken from silver. On failure the stored mercenary choice is
		// deleted.
		if( result.ContainsKey( "RENTAL_MERCENARY_SUCCESS" ) == true )
		{
			bool isMercenarySuccess = System.Convert.ToBoolean( result["RENTAL_MERCENARY_SUCCESS"] );
			if( isMercenarySuccess == true )
			{
				long srl = System.Convert.ToInt64( result["RENTAL_MERCENARY_SRL"] );
				string recallTime = System.Convert.ToString( result["RENTAL_MERCENARY_TIME"] );
				Guild.MercenaryInfo mercenaryInfo;
				if( srl > 0 )
				{
					mercenaryInfo = UserDB.instance.GetGuildMercenaryInfo( srl );
					if( mercenaryInfo != null )
					{
						mercenaryInfo.rentalDate = recallTime;
						UserDB.instance.SetGuildMercenaryInfo( mercenaryInfo );
					}
				}
				int cost = System.Convert.ToInt32( result["RENTAL_MERCENARY_COST"] );
				UserDB.instance.silver -= cost;
			}
			else
			{
				MemPlayerPrefs.instance.DeleteKey( "RentalMercenaryInfo" );
			}
		}

		// The ticket count and crystals are overwritten with the server values only when present.
		if(result.ContainsKey("AUTOBATTLE_TICKET_COUNT"))
		{
			UserDB.instance.autobattleTicketCount = System.Convert.ToInt32(result["AUTOBATTLE_TICKET_COUNT"]);
		}

		if(result.ContainsKey("CRYSTAL"))
		{
			UserDB.instance.crystal = System.Convert.ToInt32(result["CRYSTAL"]);
		}
		
		// An auto run asks the server for the result. A manual run loads the battle scene.
		if(isAutoBattle)
		{
			int dungeonID = UserDB.instance.selectedDungeonId;
			int stageID = UserDB.instance.currentDungeonStage;
			
			StartCoroutine( NetworkManager.instance.RequestUserAutoDungeonResult(dungeonID, stageID, OnAutoDungeonResult));
		}
		else
		{		
			CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.Dungeon,false);
		}
		CommonTools.UnlockInputForNGUI();
	}
	
	/// <summary>
	/// Shows the result UI and adds Init to its leave event, so the screen refreshes after the
	/// result is closed. The non-auto branch removes that handler again and logs an error.
	/// </summary>
	void OnAutoDungeonResult(Dictionary<string, object> result, string error)
	{
		if(string.IsNullOrEmpty(error) == false)
		{
			return;
		}
		
		int dungeonID = UserDB.instance.selectedDungeonId;
		int stageID = UserDB.instance.currentDungeonStage;
		
		BattleResultUI ui = autoBattleResultUi.instance;
		ui.gameObject.SetActive(true);
		ui.leaveEvent.handler += Init;
		
		if(isAutoBattle)
		{
			ui.Play(BattleSetupInfo.GameMode.DungeonAutoBattle,
				true, result, error, dungeonID, stageID, false, false);
		}
		else
		{
			ui.leaveEvent.handler -= Init;
			CommonTools.LogError("OnUserAutoPvEResult error");
		}
	}

	void Back()
	{
		// Returns to the previously loaded level.
		CommonTools.BackToLastLevel();
	}

	/// <summary>
	/// Shows the AI character's info for a filled slot, and otherwise shows a short warning at the
	/// mouse position.
	/// </summary>
	public void OnSlotClick(GameObject sender)
	{
		UnitArrangeSlotItem slot = sender.GetComponent<UnitArrangeSlotItem>();
		if(slot.aicharacter != null)
		{
			CharacterInfoUI.Show(slot.aicharacter);
		}
		else
		{
			CommonTools.ShortWarningMsg(Localization.instance.Get("UNITMANAGERSCENE_MSG02"), Input.mousePosition);
		}
	}
}
