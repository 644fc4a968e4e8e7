/*
 * Drives the battle scene's NGUI screens from the panels found under the object tagged RootUI.
 * InitUI wires the preview, ready, play, defeat, menu and dock buttons to one name-based OnClick
 * dispatcher and creates the result screen from a prefab. SetUIState shows the panel that matches
 * a BattleUIState and hides the rest. VictoryGame, DefeatRetreat and DefeatRetry read battle
 * figures from BattleController and UserDB and start a mode-specific NetworkManager coroutine. The
 * reply callbacks then show the result screen, reload the level or go back to the previous level.
 * InitUI must run before any other public method, because every panel field is filled there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class BattleUIManager : MonoBehaviour
{
	/// <summary>
	/// Screen states that SetUIState chooses between; each maps to one panel that is made active
	/// while the others are hidden.
	/// </summary>
	enum BattleUIState
	{
		Preview,
		Ready,
		Play,
		Defeat,
		Result,
		Menu,
	}

	/// <summary>
	/// Shared overlay holding the popup backdrop and the two letterbox bars; looked up in
	/// InitCommonUI.
	/// </summary>
	GameObject _commonUI;
	GameObject _letterBoxTop;
	GameObject _letterBoxBottom;
	GameObject _readyUI;
	GameObject _previewUI;
	/// <summary>
	/// Public, but InitPlayUI overwrites it with the PlayUI child of RootUI, so any Inspector value
	/// is replaced.
	/// </summary>
	public GameObject playUI;
	/// <summary>
	/// Also overwritten in InitPlayUI; SetActivePlayUI hides it when the BATTLE_MINIMAP preference
	/// is 0.
	/// </summary>
	public GameObject miniMap;
	/// <summary>
	/// Shown only when the stored GAME_MODE is PvE or EventDungeon; dropboxCountEffect finishes its
	/// counters on victory.
	/// </summary>
	GameObject dropBoxUI;
	/// <summary>
	/// Found in InitPlayUI, where its onValueChange is replaced by OnMapSliderBarChange.
	/// </summary>
	public UISlider mapZoomSlider;
	GameObject _rootUI;
	/// <summary>
	/// Dimming backdrop. SetUIState always hides it first, and only SetActiveDefeatUI and
	/// SetActiveMenuUI turn it back on.
	/// </summary>
	GameObject _blackBackground;

	/// <summary>
	/// Copied from the user team's score when the battle ends, then sent with result requests and
	/// shown by the result screen.
	/// </summary>
	int _score = 0;
	int _grade = 0;
	int _money = 0;

	GameObject _defeatUI;
	/// <summary>
	/// The auxiliary-troops block inside DefeatUI; it is hidden for friend battles and for defeats
	/// caused by a destroyed main map object.
	/// </summary>
	GameObject _revival;
	/// <summary>
	/// A separate defeat panel used instead of DefeatUI when the defeat reason is
	/// DestroyMainMapObject; its buttons message the BattleController object.
	/// </summary>
	GameObject _defeatDestroyBuilding;

	/// <summary>
	/// Must be set in the Inspector; without it InitUI only logs an error and _objGameResult stays
	/// null.
	/// </summary>
	public GameObject objGameResultPrefab;
	GameObject _objGameResult;
	BattleResultUI _resultUI;

	/// <summary>
	/// Set true by VictoryGame and false by DefeatRetreat and DefeatRetry; sent to the server and
	/// handed to the result screen.
	/// </summary>
	bool _victory = false;

	/// <summary>
	/// Menu panel, assigned only in InitMenuUI; the local of the same name in InitPlayUI is the
	/// menu button, not this field.
	/// </summary>
	GameObject objMenu = null;
	/// <summary>
	/// Optional tutorial panel; it stays null when RootUI has no TutorialUI child, so each use
	/// checks for null first.
	/// </summary>
	GameObject objTutorial = null;
	
	/// <summary>
	/// Nothing in this class sets these two flags; Update reads them every frame to zoom the battle
	/// camera continuously.
	/// </summary>
	public bool pressedZoomIn = false;
	public bool pressedZoomOut = false;

	/// <summary>
	/// Starts at Preview, but no panel is toggled until SetUIState is called for the first time.
	/// </summary>
	BattleUIState _uiState = BattleUIState.Preview;

	BattleController _battleController = null;
	UserDB.UserPvECompletionInfo _userPvECompletion = null;	
	
	void Awake()
	{
	}
	
	/// <summary>
	/// Resolves all panels and wires their buttons. The order matters: _battleController and
	/// _rootUI are needed by the Init calls, InitDefeatUI targets the controller's GameObject, and
	/// InitCharacterSelectUI reads playUI, which InitPlayUI sets.
	/// </summary>
	public void InitUI()
	{
		_battleController = GetComponent<BattleController>();
		_rootUI = GameObject.FindWithTag("RootUI");

		InitPreviewUI();
		InitCommonUI();
		InitReadyUI();
		InitPlayUI();
		InitDefeatUI();
		InitMenuUI();
		InitCharacterSelectUI();

		// The result screen is parented to the NGUI main camera and kept hidden until a result
		// callback switches to the Result state.
		if( objGameResultPrefab ) {
			_objGameResult = NGUITools.AddChild( UICamera.mainCamera.gameObject, objGameResultPrefab) as GameObject;
			_resultUI = _objGameResult.GetComponent<BattleResultUI>();
			_objGameResult.SetActive( false );		
		}
		else {
			CommonTools.LogError("전투결과UI 프리팹 설정안됨");
		}
	}
	
	void SetUIState( BattleUIState state )
	{
		// The backdrop is cleared before the panels are toggled, so it stays visible only if the
		// defeat or menu setter turns it back on. Every setter runs on each change, so
		// SetActiveMenuUI(false) also clears BattleController.isOpenBattleMenu whenever the state
		// is not Menu.
		_uiState = state;
		_blackBackground.SetActive( false );
		SetActivePreviewUI( _uiState == BattleUIState.Preview );
		SetActiveReadyUI( _uiState == BattleUIState.Ready );			
		SetActivePlayUI( _uiState == BattleUIState.Play );
		SetActiveDefeatUI( _uiState == BattleUIState.Defeat );
		SetActiveResultUI( _uiState == BattleUIState.Result );
		SetActiveMenuUI( _uiState == BattleUIState.Menu );
	}

	void InitCommonUI()
	{
		// Each path is resolved relative to RootUI; a missing child leaves Find returning null,
		// and the following .gameObject throws.
		_commonUI = _rootUI.transform.Find("UI Camera/CommonUI").gameObject;
		_blackBackground = _commonUI.transform.Find("AnchorCenter/PopupBackground" ).gameObject;
		_letterBoxTop = _commonUI.transform.FindChild( "AnchorTop/LetterBoxPanel" ).gameObject;
		_letterBoxBottom = _commonUI.transform.FindChild( "AnchorBottom/LetterBoxPanel" ).gameObject;

		//BattleUI에서 사용하는 배경은 위치를 조정할 수 없어서 "Background"를 기준으로 crossbox를 설정한다.
		Transform backGround = _blackBackground.transform.Find("Background");
		BoxCollider cb = backGround.GetComponent<BoxCollider>();
		// The size is copied once at init, so later changes to the Background scale are not
		// carried over to the collider.
		cb.size = backGround.localScale;
	}
	
	void InitReadyUI()
	{
		_readyUI = _rootUI.transform.Find("UI Camera/ReadyUI").gameObject; 
		GameObject objStart = _readyUI.transform.FindChild("AnchorBottomCenter/Panel/ReadyComplete").gameObject;
		// OnClick picks its branch by the clicked GameObject's name, so the scene object must stay
		// named ReadyComplete.
		UIEventListener.Get(objStart).onClick += OnClick;
	}

	void InitPreviewUI()
	{
		_previewUI = _rootUI.transform.Find("UI Camera/PreviewUI").gameObject;
		GameObject obj = _previewUI.transform.FindChild("AnchorBottomCenter/Panel/PreviewEndbutton").gameObject;
		UIEventListener.Get(obj).onClick += OnClick;
	}

	void InitPlayUI()
	{
		// Overwrites the public field; InitCharacterSelectUI and the dock helpers depend on this
		// assignment.
		playUI = _rootUI.transform.Find("UI Camera/PlayUI").gameObject;
		
		GameObject objEnd = playUI.transform.FindChild("AnchorTopRight/Panel/TurnEnd").gameObject;
		UIEventListener.Get(objEnd).onClick += OnClick;

		// A local that shadows the objMenu field; it is only used to hook the menu button to
		// OnClick.
		GameObject objMenu = playUI.transform.FindChild("AnchorBottomLeft/Panel/MenuButton").gameObject;
		UIEventListener.Get(objMenu).onClick += OnClick;

		GameObject findNext = playUI.transform.FindChild("AnchorTopRight/Panel/FindNextCharacter").gameObject;
		UIEventListener.Get(findNext).onClick += OnClick;

		miniMap = playUI.transform.FindChild("AnchorBottomLeft/Panel/MinimapPanel").gameObject;

		mapZoomSlider = playUI.transform.FindChild("AnchorTopRight/Panel/MapZoom/MapZoomSlider").GetComponent<UISlider>();
		// Assignment rather than +=, so any listener set on the slider in the scene is replaced.
		mapZoomSlider.onValueChange = OnMapSliderBarChange;

		dropBoxUI = playUI.transform.FindChild("AnchorTopRight/Panel/DropBoxUI").gameObject;

		// The mode is stored as the enum's name string; the default empty string matches no mode
		// and hides the drop box panel.
		string mode = MemPlayerPrefs.instance.GetString( "GAME_MODE", "" );

		if( mode == BattleSetupInfo.GameMode.PvE.ToString() || mode == BattleSetupInfo.GameMode.EventDungeon.ToString() ) {
			dropBoxUI.SetActive( true );
		}
		else {
			dropBoxUI.SetActive( false );	
		}
	}

	/// <summary>
	/// Turns a slider value into a zoom step. The camera's place between the zoom limits is taken
	/// as a fraction, the slider value is subtracted, and the gap is scaled back to orthographic
	/// units. Example: maxZoomIn 5, maxZoomOut 15, current size 10 gives 0.5; slider 0.2 gives 0.3,
	/// so ZoomInOut receives 0.3 × 10 = 3. Equal limits make the divisor zero, which in float
	/// arithmetic gives NaN or infinity rather than an exception.
	/// </summary>
	public void OnMapSliderBarChange(float value)
	{
		float orthoSize = _battleController.battleCamera.camera.orthographicSize;
		float maxZoomOut = _battleController.battleCamera.maxZoomOut;
		float maxZoomIn = _battleController.battleCamera.maxZoomIn;

		float currentPercent = (orthoSize - maxZoomIn) / (maxZoomOut - maxZoomIn);
		float percent = currentPercent - value;
		_battleController.battleCamera.ZoomInOut(percent * (maxZoomOut - maxZoomIn));
		// Records the camera size reached after the zoom through SetSavedCameraSize.
		_battleController.battleCamera.SetSavedCameraSize(_battleController.battleCamera.camera.orthographicSize);

	}

	void InitDefeatUI()
	{
		// DefeatUI and its AuxiliaryTroops child are looked up separately so SetActiveDefeatUI can
		// hide the revival block while the panel stays visible.
		_defeatUI = _rootUI.transform.Find("UI Camera/DefeatUI").gameObject;
		_revival = _rootUI.transform.Find("UI Camera/DefeatUI/AnchorCenter/Panel/AuxiliaryTroops").gameObject;

		_defeatDestroyBuilding = _rootUI.transform.Find("UI Camera/DestroyDefeat").gameObject;
		// Hidden at once; SetActiveDefeatUI decides later whether this panel or DefeatUI is shown.
		_defeatDestroyBuilding.SetActive(false);
		// Retreat and Retry on this panel send their UIButtonMessage to the BattleController
		// GameObject, so the methods they call must exist on components there.
		_defeatDestroyBuilding.transform.FindChild("AnchorCenter/Panel/Retreat").GetComponent<UIButtonMessage>().target	 = _battleController.gameObject;
		_defeatDestroyBuilding.transform.FindChild("AnchorCenter/Panel/RetryButton").GetComponent<UIButtonMessage>().target	 = _battleController.gameObject;
	}

	void InitMenuUI()
	{
		objMenu = _rootUI.transform.Find("UI Camera/MenuUI").gameObject;

		// Find returns null when there is no tutorial panel, leaving objTutorial null.
		Transform tutorial = _rootUI.transform.Find("UI Camera/TutorialUI");
		if( tutorial != null ) {
			objTutorial = tutorial.gameObject as GameObject;
		}
	}

	void InitCharacterSelectUI()
	{
		// Only children that carry a DockIcon component get a click listener, and only once at
		// init; icons added to the dock later are not wired here.
		Transform dock = playUI.transform.FindChild("AnchorBottomCenter/BottomCenterPanel/Dock");
		foreach( Transform t in dock ) {
			if( t.GetComponent<DockIcon>() ) {
				UIEventListener.Get( t.gameObject ).onClick += OnClick;
			}
		}
	}

	/// <summary>
	/// The class tutorial is shown only when classes are pending, the mode is PvE, no tutorial
	/// controller is playing, the game is in GamePlay and it is the user team's turn. If the
	/// control tutorial is still incomplete, ShowControlTypeBTutorial is passed as the follow-up;
	/// otherwise no follow-up is passed.
	/// </summary>
	void ShowClassTutorial()
	{
		List<CharacterClass> charClass = TutorialClassHelp.GetClassTutorialIndices();
		if( charClass.Count > 0 && BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE ) {

			if( BattleController.instance.tutorialController == null ||
				( BattleController.instance.tutorialController != null && !BattleController.instance.tutorialController.IsPlaying() ) ) {
				
				if( BattleController.instance.gameState == BattleController.BattleSceneState.GamePlay &&
					BattleController.instance.GetTurnTeam().side == TeamSide.UserTeam ) {
						
					if( TutorialTypeBControlHelp.IsControlTutorialComplete() ) {
						BattleController.instance.ShowClassTutorial( charClass, null );		
					}
					else {
						BattleController.instance.ShowClassTutorial( charClass, ShowControlTypeBTutorial );
					}
					// Returning here keeps the control tutorial from also being opened directly
					// below.
					return;
				}
			}
		}

		// Reached when any class-tutorial condition fails; the control tutorial is still shown if
		// it has not been completed.
		if( !TutorialTypeBControlHelp.IsControlTutorialComplete() ) {
			ShowControlTypeBTutorial(true);
		}
	}


	/// <summary>
	/// Loads the prefab from Resources on every call and adds a new instance under the UI camera;
	/// if the prefab is missing nothing happens. playUpScale decides whether its TweenScale is
	/// enabled, so false skips the scale-up tween.
	/// </summary>
	public void ShowControlTypeBTutorial(bool playScaleUp)
	{
		GameObject newObj = Resources.Load( "Prefabs/UI/Tutorial/TutorialTypeBControlHelp" ) as GameObject;
		if( newObj != null ) {
			GameObject child = CommonTools.AddChild( UICamera.mainCamera.gameObject, newObj, true );			
			TweenScale ts = child.GetComponent<TweenScale>();
			if( ts ) {
				ts.enabled = playScaleUp;
			}
		}
	}

	/// <summary>
	/// Single click handler for the ready, preview, play and dock buttons; it chooses the action by
	/// comparing the sender's name.
	/// </summary>
	private void OnClick(GameObject sender)
	{
		if( sender != null ) {
			CommonTools.Log( sender.name );
		}

		if( sender.name == "ReadyComplete" ) {
			// Starts play, then may show the one-time auto-battle notice; the class tutorial is
			// checked only when a previous level name has been recorded.
			_battleController.PlayGame();
			ShowAutoBattleActivationPopup();

			if( !string.IsNullOrEmpty(CommonTools.LastLevelName) ) {
				ShowClassTutorial();
			}
		}
		else if( sender.name == "TurnEnd" ) {
			// Ends the current turn through BattleController.ChagneTurnButton.
			_battleController.ChagneTurnButton();
		}
		else if( sender.name == "MenuButton" )
		{
			SetActiveMenuUI( true );
		}
		else if( sender.name == "PreviewEndbutton" )
		{
			// Leaving preview mode returns to the scene recorded as the last level.
			CommonTools.BackToLastLevel();
		}
		else if( sender.name == "FindNextCharacter" )
		{
			// Auto-selection runs only on the user's attack turn, while the team waits for a
			// character choice and user control is not locked.
			if( BattleController.instance.curAttackSide == TeamSide.UserTeam &&
				_battleController.userTeam.teamController.controlState == TeamController.ControlState.CharacterControlWait &&
				!BattleController.instance.userControllLock ) {
				
				// The cast assumes the user team's controller is a UserTeamController; any other
				// type throws InvalidCastException.
				UserTeamController utc = (UserTeamController)_battleController.userTeam.teamController;
				utc.AutoSelectingState();
			}
		}
		else if( sender.name.Contains("DockIcon") &&
			     BattleController.instance.curAttackSide == TeamSide.UserTeam &&
		         _battleController.userTeam.teamController.controlState == TeamController.ControlState.CharacterControlWait &&
		         !BattleController.instance.userControllLock &&
		         sender.GetComponent<DockIcon>() != null) {
			// Dock clicks need the same three conditions plus a DockIcon component; the name test
			// is a substring match, so any name containing DockIcon passes it.
			UserTeamController utc = (UserTeamController)_battleController.userTeam.teamController;	
			utc.SelectingState( sender.GetComponent<DockIcon>().characterSrl, true );
		}
	}

	private void Update()
	{
		// Zooms at 800 units per second scaled by frame time; at 60 fps that is about 13.3 per
		// frame. Zoom-in wins when both flags are set.
		if(	pressedZoomIn )
			BattleController.instance.battleCamera.ZoomInOut(Time.deltaTime * 800f);
		else if( pressedZoomOut )
			BattleController.instance.battleCamera.ZoomInOut(-Time.deltaTime * 800f);
	}

	void SetActiveReadyUI( bool active )
	{
		_readyUI.SetActive( active );
	}

	void SetActivePreviewUI( bool active )
	{
		_previewUI.SetActive( active );
	}

	void SetActivePlayUI( bool active )
	{
		// The play panel is switched first, and the minimap and menu-button adjustments are made
		// only when it is being shown.
		playUI.SetActive( active );
		if( active ) {
			// The preference defaults to 0, so the minimap is hidden unless it was turned on; this
			// method never shows it again.
			if( PlayerPrefsWrapper.GetInt( "BATTLE_MINIMAP", 0 ) == 0 ) {
				miniMap.gameObject.SetActive( false );
			}

			// Dramatic mode hides the menu button each time the play panel is shown.
			if( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dramatic ) {
				var objMenu = playUI.transform.FindChild("AnchorBottomLeft/Panel/MenuButton").gameObject;
				objMenu.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Both defeat panels follow the flag, then on activation one of them is chosen by defeat
	/// reason and filled with the retry cost, stone count, message and title.
	/// </summary>
	void SetActiveDefeatUI( bool active )
	{
		_defeatUI.SetActive( active );
		_defeatDestroyBuilding.SetActive( active );

		if( active ) {

			_blackBackground.SetActive( true );

			// Friend battles hide every defeat panel but keep the backdrop; DefeatGame calls
			// DefeatRetreat right after this state change for that mode.
			if( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle ) {
				_revival.SetActive( false );
				_defeatDestroyBuilding.SetActive( false );
				_defeatUI.SetActive(false);
			}
			else
			{
				// Retry AP cost by mode: Dungeon stage info, the stored event dungeon, Maze base,
				// or PvE base info for any other mode; GuildDungeon and InfinityTower cost 0.
				int ap = 0;
				if( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon )
				{
					ap = GameDB.instance.GetDungeonStageInfo( BattleController.instance.regionID, BattleController.instance.baseID ).ap;
				}
				else if( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon )
				{
					long dungeonSrl = MemPlayerPrefs.instance.GetInt64( "eventDungeonSRL" );
					UserDB.EventDungeonInfo ed_info = UserDB.instance.GetEventDungeon( dungeonSrl );
					ap = ed_info.ap;
				}
				else if( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon )
				{
					ap = 0;
				}
				else if ( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower )
				{
					ap = 0;
				}
				else if( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Maze )
				{
					ap = GameDB.instance.GetMazeBase( BattleController.instance.baseID ).ap;
				}
				else
				{
					ap = GameDB.instance.GetPvEBaseInfo( BattleController.instance.baseID ).ap;
				}

				// A destroyed main map object shows only the DestroyDefeat panel, whose retry
				// button label shows the AP cost.
				if( BattleController.instance.defeatReason == BattleController.BattleDefeatReason.DestroyMainMapObject ) {
					_defeatUI.SetActive( false );
					_revival.SetActive( false );

					_defeatDestroyBuilding.SetActive( true );

					UILabel l = _defeatDestroyBuilding.transform.FindChild("AnchorCenter/Panel/RetryButton/ApLabel").GetComponent<UILabel>();
					l.text = ap.ToString();
				}
				else {
					_defeatDestroyBuilding.SetActive( false );
					_revival.SetActive( true );

					UILabel l = _defeatUI.transform.FindChild("AnchorCenter/Panel/RetryButton/ApLabel").GetComponent<UILabel>();
					GameObject apIcon = _defeatUI.transform.FindChild("AnchorCenter/Panel/RetryButton/ApIcon").gameObject;
					// Infinity Tower shows remaining tickets over the daily allowance, for example
					// "2/5", and hides the AP icon.
					if( BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower )
					{
						var remained = MemPlayerPrefs.instance.GetInt( "infinityTower_remainedTicket", 0 );
						var ticketCount = GameDB.instance.infinityTowerInfo.ticketCountPerDay;
						l.text = string.Format("{0}/{1}", remained, ticketCount);
						CommonTools.SafeSetActive( apIcon, false );
					}
					else
					{
						l.text = ap.ToString();
						CommonTools.SafeSetActive( apIcon, true );
					}

					UILabel l2 = _defeatUI.transform.FindChild("AnchorCenter/Panel/Resurrection/ResurrectionStoneNum").GetComponent<UILabel>();
					l2.text = UserDB.instance.resurrection_stone.ToString();
				}

				// 메시지 갱신
				string resurrectionMsg = ((UserDB.instance.resurrection_stone <= 0) ?
					Localization.instance.Get("RESURRECTION_MSG_1")
						: Localization.instance.Get("RESURRECTION_MSG_2"));

				// Message key depends on whether the user has any resurrection stones; it is
				// written to DefeatUI even in the branch where that panel is hidden.
				UILabel msgLabel = _defeatUI.transform.FindChild("AnchorCenter/Panel/Desc_01").GetComponent<UILabel>();
				msgLabel.text = resurrectionMsg;

				UILabel resurrectionStone = _defeatUI.transform.FindChild("AnchorCenter/Panel/Resurrection/ResurrectionStoneNum").GetComponent<UILabel>();
				resurrectionStone.text = UserDB.instance.resurrection_stone.ToString();

				// 제목 갱신
				UILabel labelTitle = _defeatUI.transform.Find("AnchorCenter/Panel/Title").GetComponent<UILabel>();

				// The title follows the defeat reason; any reason not listed falls back to
				// DEFEATUI_TITLE.
				switch(BattleController.instance.defeatReason)
				{
				case BattleController.BattleDefeatReason.AllKill:
					labelTitle.text = Localization.instance.Get("BATTLEUIMANAGER_ALLKILL");
					break;
				case BattleController.BattleDefeatReason.TurnOver:
					labelTitle.text = Localization.instance.Get("BATTLEUIMANAGER_OVERTURN");
					break;
				case BattleController.BattleDefeatReason.DestroyMainMapObject:
					labelTitle.text = Localization.instance.Get("BATTLEUIMANAGER_DESTROY");
					break;
				default:
					labelTitle.text = Localization.instance.Get("DEFEATUI_TITLE");
					break;
				}
			}
		}
	}

	void SetActiveResultUI( bool active )
	{
		// SetUIState calls this on every state change, so a missing result prefab makes every
		// state change throw a NullReferenceException.
		_objGameResult.SetActive( active );
	}

	/// <summary>
	/// Opening locks user control, shows the backdrop and hides the play and tutorial panels.
	/// Closing through SetUIState only hides the menu and clears the open flag; OnCloseMenuUI
	/// restores the rest.
	/// </summary>
	void SetActiveMenuUI( bool active )
	{
		objMenu.SetActive( active );
		if( active ) {
			BattleController.instance.UserControllLockWithoutNGUI( active );
			_blackBackground.SetActive( active );
			playUI.SetActive( false );
			if( objTutorial != null ) {
				objTutorial.SetActive( false );
			}
		}
		// Runs for both true and false, so every SetUIState call updates this flag.
		BattleController.instance.isOpenBattleMenu = active;
	}

	/// <summary>
	/// Reverses the menu opening: shows the play and tutorial panels again, releases the control
	/// lock and refreshes the battle UI. It does not hide objMenu itself.
	/// </summary>
	public void OnCloseMenuUI()
	{
		playUI.SetActive( true );
		if( objTutorial != null ) {
			objTutorial.SetActive( true );
		}
		BattleController.instance.UserControllLockWithoutNGUI( false );
		BattleController.instance.isOpenBattleMenu = false;
		BattleController.instance.UIRefresh();
	}

	public void ReadyGame()
	{
		SetUIState( BattleUIState.Ready );
	}

	/// <summary>
	/// Round 0 waits for the player to press ready; any other round shows the ready state and then
	/// presses ready automatically.
	/// </summary>
	public void ReadyRound( int round )
	{
		SetUIState( BattleUIState.Ready );

		if( round != 0 ) {
			StartCoroutine( _LazyReadyButtonPass() );	
		}
	}

	/// <summary>
	/// Hides the ready panel, waits one frame, then sends a synthetic ReadyComplete click through
	/// OnClick, which starts play exactly as a real press would.
	/// </summary>
	IEnumerator _LazyReadyButtonPass()
	{
		SetActiveReadyUI( false );
		yield return null;

		GameObject objStart = _readyUI.transform.FindChild("AnchorBottomCenter/Panel/ReadyComplete").gameObject;
		OnClick(objStart);
	}

	public void PlayGame()
	{
		SetUIState( BattleUIState.Play );
	}

	public void PreviewMode()
	{
		SetUIState( BattleUIState.Preview );
	}

	/// <summary>
	/// Modes with a defeat screen switch to Defeat. FriendBattle switches (hiding the panels) and
	/// then retreats, PvP, RaidBossBattle and InfinityTower_PvP retreat at once, and any mode not
	/// listed does nothing.
	/// </summary>
	public void DefeatGame()
	{
		if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE ) {
			SetUIState( BattleUIState.Defeat );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Maze ) {
			SetUIState( BattleUIState.Defeat );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle ) {
			SetUIState( BattleUIState.Defeat );
			DefeatRetreat();
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP ) {
			DefeatRetreat();
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon ) {
			SetUIState( BattleUIState.Defeat );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.RaidBossBattle ) {
			DefeatRetreat();
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon ) {
			SetUIState( BattleUIState.Defeat );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon ) {
			SetUIState( BattleUIState.Defeat );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower ) {
			SetUIState( BattleUIState.Defeat );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP ) {
			DefeatRetreat();
		}
		
	}

	/// <summary>
	/// When the server recorded any gold or silver drop boxes, both counters are jumped to their
	/// end values; each lookup is null-checked, so a missing part is skipped.
	/// </summary>
	public void dropboxCountEffect()
	{
		if( UserDB.instance.resultDropBoxGold != 0 || UserDB.instance.resultDropBoxSilver != 0 )
		{
			if( dropBoxUI != null)
			{
				Transform goldBoxTrans = dropBoxUI.transform.FindChild("GoldBox");
				Transform silverBoxTrans = dropBoxUI.transform.FindChild("SilverBox");
				if( goldBoxTrans != null && silverBoxTrans != null )
				{
					DropBoxCount goldCount = goldBoxTrans.GetComponentInChildren<DropBoxCount>();
					DropBoxCount silverCount = silverBoxTrans.GetComponentInChildren<DropBoxCount>();
					if( goldCount != null )
					{
						goldCount.FinishCount();
					}
					if( silverCount != null )
					{
						silverCount.FinishCount();
					}
				}
			}
		}
	}

	/// <summary>
	/// Records the win and score, locks NGUI input, serializes the drop boxes and sends the mode's
	/// result request; the matching callback then shows the result screen.
	/// </summary>
	public void VictoryGame()
	{
		_victory = true;
		_score = BattleController.instance.userTeam.score;

		CommonTools.LockInputForNGUI();

		// Each drop box becomes a five-field dictionary, and the list is wrapped as
		// {"dropBoxInfoList":[…]} by MiniJSON. Only the PvE and EventDungeon requests carry this
		// string.
		List<Dictionary<string, int>> dropBoxList = new List<Dictionary<string, int>>();
		foreach( DropBoxItem.DropBoxInfo info in UserDB.instance.dropBoxInfo ) {
			Dictionary<string, int> dropBox = new Dictionary<string, int>();
			dropBox.Add( "characterId", info.characterId );
			dropBox.Add( "boxType", info.boxType );
			dropBox.Add( "rewardType", info.rewardType );
			dropBox.Add( "rewardValue", info.rewardValue );
			dropBox.Add( "rewardNum", info.rewardNum );
			dropBoxList.Add( dropBox );
		}

		Dictionary<string, object> json = new Dictionary<string, object>();
		json[ "dropBoxInfoList" ] = dropBoxList;
		string dropBoxInfoListJson = MiniJSON.Json.Serialize( json );

		dropboxCountEffect();
		
		if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE ) {
			// The lamp point is the sum of the score, mission and turn parts computed by
			// BattleHelper for this base; missions are counted as cleared on victory.
			int scorePoint = BattleHelper.LampPointByScore(BattleController.instance.baseID, BattleController.instance.userTeam.score);
			int missionPoint = BattleHelper.LampPointByMission(BattleController.instance.baseID, true );
			int turnPoint = BattleHelper.LampPointByTurn(BattleController.instance.baseID, BattleController.instance.curTurn, BattleController.instance.battleSetupInfo.winCondition.turnLimit);
			int lampPoint = scorePoint + missionPoint + turnPoint;

			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, _battleController.battleSetupInfo.giantBossId); 

			StartCoroutine(NetworkManager.instance.RequestUserPvEResult( _victory, _battleController.regionID, _battleController.baseID, _score, lampPoint, myTeamPower, comTeamPower,
			                                                            _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, dropBoxInfoListJson, OnUserPvEResult) );

			// The event is sent only when UserDB has no completion record for base
			// FIRST_BATTLE_BASE_SRL and this battle is on that base.
			int FIRST_BATTLE_BASE_SRL = 1101;

			UserDB.UserPvECompletionInfo info = UserDB.instance.GetPvECompletionInfo(FIRST_BATTLE_BASE_SRL);
			if( info == null && _battleController.baseID == FIRST_BATTLE_BASE_SRL	) {
				int firstBattleFinish = 5571;		// 튜토리얼형 전투 클리어에 대한 고유 번호
				firstBattleFinish = 5571;
				FoxPlugin.sendLtv(firstBattleFinish );
			}
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP ) {
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			// The attack leader is the first character in the slots returned for argument -1.
			int attackLeaderId = UserDB.instance.GetFirstCharacterInSlots(-1).characterID;
			long opponentUserId = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");

			StartCoroutine(NetworkManager.instance.RequestPVPWarResult(opponentUserId, _victory, attackLeaderId, _battleController.curTurn,
			                                                          myTeamPower, (int)_battleController.defeatReason, false, OnUserPVPWarResult));
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Maze ) {
			StartCoroutine(NetworkManager.instance.RequestUserMazeResult( _victory, _battleController.baseID, _score, OnUserMazeResult) );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle ) {
			long opponentUserId = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			StartCoroutine( NetworkManager.instance.RequestFriendBattleResult( opponentUserId, _victory, _battleController.curTurn, myTeamPower, (int)_battleController.defeatReason, OnUserFriendBattleResult ) );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon ) {

			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, -1);

			StartCoroutine(NetworkManager.instance.RequestUserDungeonResult( _battleController.regionID, _battleController.baseID, _victory, _score, myTeamPower, comTeamPower
				, _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason , OnUserDungeonResult));
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.RaidBossBattle ) {
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			StartCoroutine(NetworkManager.instance.RequestRaidBossResult( _victory, UserDB.instance.totalRaidDamage, myTeamPower, _battleController.curTurn, (int)_battleController.defeatReason, OnResultRaidBossResult));
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon ) {
			int scorePoint = BattleHelper.LampPointByScore(BattleController.instance.baseID, BattleController.instance.userTeam.score);
			long eventDungeonSRL = MemPlayerPrefs.instance.GetInt64( "eventDungeonSRL" );
			int missionPoint = BattleHelper.LampPointByMissionEventDungeon(eventDungeonSRL, true );
			int turnPoint = BattleHelper.LampPointByTurn(BattleController.instance.baseID, BattleController.instance.curTurn, BattleController.instance.battleSetupInfo.winCondition.turnLimit);
			int lampPoint = scorePoint + missionPoint + turnPoint;

			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, _battleController.battleSetupInfo.giantBossId); 

			// Starts at 1; when the dungeon's reward_style is 1 the mission point is sent in its
			// place, so a mission point of 2 sends 2.
			int eventDungeonRewardStyle = 1; //block reward & win reward
			UserDB.EventDungeonInfo dungeonUserInfo = UserDB.instance.GetEventDungeon( eventDungeonSRL );
			if( dungeonUserInfo.reward_style == 1 ) { //block reward
				eventDungeonRewardStyle = missionPoint;
			}
			StartCoroutine(NetworkManager.instance.RequestEventDungeonResult( _victory, eventDungeonSRL, _battleController.baseID, _score, lampPoint, myTeamPower, comTeamPower,
			                                                                  _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, eventDungeonRewardStyle, dropBoxInfoListJson, OnUserEventDungeonResult) );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon ) {
			int myTeamPower = CharacterHelper.MyGuildDungeonTeamPower();
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, -1); 

			// Three parallel lists where index i describes one character: living members first
			// with their hp and flag 0, then dead ones with hp 0 and flag 1. Example: two alive at
			// 30 and 12 plus one dead gives hps [30,12,0] and flags [0,0,1]. On victory the enemy
			// lists are sent as null.
			List<long> charSrls = new List<long>();
			List<int> remainedHps = new List<int>();
			List<int> dieFlags = new List<int>();

			foreach( KeyValuePair<long, Character> kv in _battleController.userTeam.characters ) {
				charSrls.Add( kv.Value.characterSrl );
				remainedHps.Add( kv.Value.hp );
				dieFlags.Add( 0 );
			}

			foreach( KeyValuePair<long, Team.DeadCharacterInfo> kv in _battleController.userTeam.deadCharacters ) {
				charSrls.Add( kv.Value.characterSrl );
				remainedHps.Add( 0 );
				dieFlags.Add( 1 );
			}

			StartCoroutine(NetworkManager.instance.RequestUserGuildDungeonResult( _victory, _score, _battleController.baseID, myTeamPower, comTeamPower
				, _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason
					, charSrls, remainedHps, dieFlags, null, null, null, OnUserGuildDungeonResult));
		}
		else if ( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower )
		{
			// Named arguments: the win flag is true and the default callback OnInfinityTowerResult
			// is chosen.
			RequestInfinityTowerResult( win:true, retry:false );
		}
		else if ( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP )
		{
			RequestInfinityTowerPvpResult( win:true );
		}

	}

	/// <summary>
	/// An explicit onResult wins. Otherwise retry picks OnInfinityTowerResultAndRetry and false
	/// picks OnInfinityTowerResult. The cast gives both sides of the conditional one delegate type,
	/// which the ?: operator needs to compile.
	/// </summary>
	void RequestInfinityTowerResult( bool win, bool retry=false, NetworkManager.ResultHandler onResult = null )
	{
		var myTeamPower = CharacterHelper.MyTeamPower(-1);

		onResult = onResult ?? ( retry ? OnInfinityTowerResultAndRetry : (NetworkManager.ResultHandler)OnInfinityTowerResult );

		StartCoroutine(NetworkManager.instance.RequestInfinityTowerResult(
			win: win, 
			baseId: _battleController.baseID, 
			myteampower: myTeamPower,
			turn: _battleController.curTurn,
			nResurrection: _battleController.resurrectionNum, 
			resultreason: (int)_battleController.defeatReason, 
			OnResult: onResult));
	}

	/// <summary>
	/// On error it returns at once, leaving input locked and the current panel on screen.
	/// </summary>
	void OnInfinityTowerResult(Dictionary<string, object> result, string error) 
	{
		if( !string.IsNullOrEmpty(error) )
		{
			return;
		}

		SetUIState( BattleUIState.Result );
		_resultUI.SetScore(_score, 0, 0);
		_resultUI.Play( BattleSetupInfo.GameMode.InfinityTower, _victory, result, error, _battleController.regionID, _battleController.baseID, true );
	}

	/// <summary>
	/// Spends one ticket locally, floored at 0 (1 becomes 0, 0 stays 0), then asks the server to
	/// enter the same base again.
	/// </summary>
	void OnInfinityTowerResultAndRetry(Dictionary<string, object> result, string error) 
	{
		if( !string.IsNullOrEmpty(error) )
		{
			return;
		}

		var remained = MemPlayerPrefs.instance.GetInt( "infinityTower_remainedTicket", 0 );
		remained = Mathf.Max(0, remained - 1);
		MemPlayerPrefs.instance.SetInt("infinityTower_remainedTicket", remained);

		StartCoroutine(NetworkManager.instance.RequestInfinityTowerEnter( _battleController.baseID, OnInfinityTowerRetry ));
	}

	/// <summary>
	/// Reloads the current battle scene and then unlocks NGUI input.
	/// </summary>
	void OnInfinityTowerRetry(Dictionary<string, object> result, string error)
	{
		if( !string.IsNullOrEmpty(error) )
		{
			return;
		}

		CommonTools.LoadCurrentLevel();
		CommonTools.UnlockInputForNGUI();
	}

	/// <summary>
	/// Sends the stored _victory flag, team power, turn, resurrection count and defeat reason as an
	/// int; the reply is handled by OnInfinityTowerPvpResult.
	/// </summary>
	void RequestInfinityTowerPvpResult( bool win, NetworkManager.ResultHandler onResult = null )
	{
		onResult = onResult ?? OnInfinityTowerPvpResult;

		var myTeamPower = CharacterHelper.MyTeamPower(-1);
		StartCoroutine(NetworkManager.instance.RequestInfinityTowerResultAdventurer(
			win: _victory, 
			baseId: _battleController.baseID, 
			myteampower: myTeamPower,
			turn: _battleController.curTurn,
			nResurrection: _battleController.resurrectionNum, 
			resultreason: (int)_battleController.defeatReason, 
			OnResult: OnInfinityTowerPvpResult));
	}

	/// <summary>
	/// Same flow as OnInfinityTowerResult but labelled InfinityTower_PvP; errors return without any
	/// UI change.
	/// </summary>
	void OnInfinityTowerPvpResult( Dictionary<string, object> result, string error  ) 
	{
		if( !string.IsNullOrEmpty(error) )
		{
			return;
		}

		SetUIState( BattleUIState.Result );
		_resultUI.SetScore(_score, 0, 0);
		_resultUI.Play( BattleSetupInfo.GameMode.InfinityTower_PvP, _victory, result, error, _battleController.regionID, _battleController.baseID, true );
	}

	/// <summary>
	/// On success, checks whether base 1101 has no completion record in UserDB yet and sends the
	/// first-battle analytics events, then shows the PvE result with the live team score.
	/// </summary>
	void OnUserPvEResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {

			// tapjoy
			if( _battleController.baseID == 1101 && UserDB.instance.GetPvECompletionInfo(1101) == null ) {
				ExternalSDKManager.UniqueInstance.sendTapjoyEvent("Player", "Tutorial Finish firstbattle", 1);
				ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("af_tutorial_completion", "Tutorial Finish firstbattle", 1);					
			}

			SetUIState( BattleUIState.Result );
			_resultUI.SetScore(BattleController.instance.userTeam.score, 0, 0);
			_resultUI.Play( BattleSetupInfo.GameMode.PvE, _victory, result, error, _battleController.regionID, _battleController.baseID, true );
		}
	}

	/// <summary>
	/// PvP results show with score 0 and region and base passed as 0.
	/// </summary>
	void OnUserPVPWarResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {
			
			SetUIState( BattleUIState.Result );

			_resultUI.SetScore( 0, 0, 0 );
			_resultUI.Play( BattleSetupInfo.GameMode.PvP, _victory, result, error, 0, 0, true );
		}
	}
	
	/// <summary>
	/// Maze results also get PlayMazeInfo after Play so the maze section is shown.
	/// </summary>
	void OnUserMazeResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {
			
			SetUIState( BattleUIState.Result );

			
			_resultUI.SetScore( 0, 0, 0 );
			_resultUI.Play( BattleSetupInfo.GameMode.Maze, _victory, result, error, 0, 0, true );
			_resultUI.PlayMazeInfo();
		}
	}

	void OnUserFriendBattleResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {
			SetUIState( BattleUIState.Result );
			_resultUI.SetScore( 0, 0, 0 );
			_resultUI.Play( BattleSetupInfo.GameMode.FriendBattle, _victory, result, error, 0, 0, true );
		}
	}

	void OnUserDungeonResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {
			SetUIState( BattleUIState.Result );
			_resultUI.SetScore( _score, 0, 0 );
			_resultUI.Play( BattleSetupInfo.GameMode.Dungeon, _victory, result, error, _battleController.regionID, _battleController.baseID, true );
		}
	}

	/// <summary>
	/// No SetScore call here, so the result screen keeps whatever score it held before.
	/// </summary>
	void OnResultRaidBossResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {
			
			SetUIState( BattleUIState.Result );
			_resultUI.Play( BattleSetupInfo.GameMode.RaidBossBattle, _victory, result, error, _battleController.regionID, _battleController.baseID, true );
		}
	}

	void OnUserEventDungeonResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {
		
			SetUIState( BattleUIState.Result );
			_resultUI.SetScore( BattleController.instance.userTeam.score, 0, 0 );
			_resultUI.Play( BattleSetupInfo.GameMode.EventDungeon, _victory, result, error, _battleController.regionID, _battleController.baseID, true );
		}
	}

	void OnUserGuildDungeonResult( Dictionary<string,object> result, string error )
	{
		if( string.IsNullOrEmpty(error) ) {
			SetUIState( BattleUIState.Result );
			_resultUI.SetScore( _score, 0, 0 );
			_resultUI.Play( BattleSetupInfo.GameMode.GuildDungeon, _victory, result, error, _battleController.regionID, _battleController.baseID, true );
		}
	}

	public void Menu()
	{
		SetUIState( BattleUIState.Menu );
	}

	/// <summary>
	/// Hides the building-destruction panel before reporting the defeat.
	/// </summary>
	public void DestroyBuildingDefeat()
	{
		_defeatDestroyBuilding.SetActive(false);
		DefeatRetreat();
	}

	/// <summary>
	/// Reports a loss for the current mode without a retry. PvE sends lamp point 0 and an empty
	/// drop-box string, Maze score 0, and EventDungeon zeroed score, lamp and reward style.
	/// GuildDungeon also sends the enemy team's index, hp and death lists.
	/// </summary>
	public void DefeatRetreat()
	{
		_victory = false;
		_score = BattleController.instance.userTeam.score;
		
		CommonTools.LockInputForNGUI();
		
		if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE ) {
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, _battleController.battleSetupInfo.giantBossId); 
			StartCoroutine(NetworkManager.instance.RequestUserPvEResult( _victory, _battleController.regionID, _battleController.baseID, _score, 0, myTeamPower, comTeamPower,
			                                                            _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, string.Empty, OnUserPvEResult) );

		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Maze ) {
			StartCoroutine(NetworkManager.instance.RequestUserMazeResult( false, _battleController.baseID, 0, OnUserMazeResult) );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP ) {

			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			int attackLeaderId = UserDB.instance.GetFirstCharacterInSlots(-1).characterID;
			long opponentUserId = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");
			
			StartCoroutine(NetworkManager.instance.RequestPVPWarResult(opponentUserId, _victory, attackLeaderId, _battleController.curTurn,
			                                                          myTeamPower, (int)_battleController.defeatReason, false, OnUserPVPWarResult));
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.FriendBattle ) {
			long opponentUserId = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			StartCoroutine( NetworkManager.instance.RequestFriendBattleResult( opponentUserId, _victory, _battleController.curTurn, myTeamPower, (int)_battleController.defeatReason, OnUserFriendBattleResult ) );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon ) {
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, -1); 
			StartCoroutine(NetworkManager.instance.RequestUserDungeonResult( _battleController.regionID, _battleController.baseID, _victory, _score, myTeamPower, comTeamPower
			    , _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, OnUserDungeonResult));
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.RaidBossBattle ) {
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			StartCoroutine(NetworkManager.instance.RequestRaidBossResult( _victory, UserDB.instance.totalRaidDamage, myTeamPower, _battleController.curTurn ,(int)_battleController.defeatReason, OnResultRaidBossResult));
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon ) {
			int myTeamPower = CharacterHelper.MyTeamPower(-1);
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, _battleController.battleSetupInfo.giantBossId); 
			// The event dungeon key is read and then deleted in this path only; DefeatRetry keeps
			// it because DefeatRetryResult reads it to price the retry.
			long eventDungeonSRL = MemPlayerPrefs.instance.GetInt64( "eventDungeonSRL", 0 );
			MemPlayerPrefs.instance.DeleteKey( "eventDungeonSRL" );
			StartCoroutine(NetworkManager.instance.RequestEventDungeonResult( false, eventDungeonSRL, _battleController.baseID, 0, 0, myTeamPower, comTeamPower,
			                                                                  _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, 0, string.Empty, OnUserEventDungeonResult) );
		}
		else if( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon ) {
			int myTeamPower = CharacterHelper.MyGuildDungeonTeamPower();
			int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, -1);

			List<long> charSrls = new List<long>();
			List<int> remainedHps = new List<int>();
			List<int> dieFlags = new List<int>();

			foreach( KeyValuePair<long, Character> kv in _battleController.userTeam.characters ) {
				charSrls.Add( kv.Value.characterSrl );
				remainedHps.Add( kv.Value.hp );
				dieFlags.Add( 0 );
			}
			
			foreach( KeyValuePair<long, Team.DeadCharacterInfo> kv in _battleController.userTeam.deadCharacters ) {
				charSrls.Add( kv.Value.characterSrl );
				remainedHps.Add( 0 );
				dieFlags.Add( 1 );
			}

			// Enemy lists use teamIndex rather than a serial, with the same living-then-dead order
			// as the user lists.
			List<int> charGuideIdxs = new List<int>();
			List<int> charGuideHps = new List<int>();
			List<int> charGuideDeadFlags = new List<int>();
			foreach( KeyValuePair<long, Character> kv in _battleController.comTeam.characters ) {
				charGuideIdxs.Add( kv.Value.teamIndex );
				charGuideHps.Add( kv.Value.hp );
				charGuideDeadFlags.Add( 0 );
			}
			foreach( KeyValuePair<long, Team.DeadCharacterInfo> kv in _battleController.comTeam.deadCharacters ) {
				charGuideIdxs.Add( kv.Value.teamIndex );
				charGuideHps.Add( 0 );
				charGuideDeadFlags.Add( 1 );
			}

			StartCoroutine(NetworkManager.instance.RequestUserGuildDungeonResult( _victory, _score, _battleController.baseID, myTeamPower, comTeamPower
				, _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason,
					charSrls, remainedHps, dieFlags, charGuideIdxs, charGuideHps, charGuideDeadFlags, OnUserGuildDungeonResult));
		}
		else if ( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower )
		{
			// Passes the stored _victory, which is false here, and keeps the default result
			// callback.
			RequestInfinityTowerResult( _victory, retry:false );
		}
		else if ( _battleController.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP )
		{
			RequestInfinityTowerPvpResult( _victory );
		}
	}

	/// <summary>
	/// Stops any screen recording and reports a loss as DefeatRetreat does, but every request
	/// answers to DefeatRetryResult, which decides whether the retry can go ahead.
	/// </summary>
	public void DefeatRetry() 
	{ 
		StopOpenrec();

		_victory = false;
		_score = BattleController.instance.userTeam.score;
		
		CommonTools.LockInputForNGUI();
		
		switch( _battleController.battleSetupInfo.gameMode ) {
		case BattleSetupInfo.GameMode.PvE:
			{
				int myTeamPower = CharacterHelper.MyTeamPower(-1);
				int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, _battleController.battleSetupInfo.giantBossId);
				StartCoroutine(NetworkManager.instance.RequestUserPvEResult( _victory, _battleController.regionID, _battleController.baseID, _score, 0, myTeamPower, comTeamPower,
				                                                            _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, string.Empty, DefeatRetryResult) );

			}
			break;
			
		case BattleSetupInfo.GameMode.Maze:
			StartCoroutine(NetworkManager.instance.RequestUserMazeResult( false, _battleController.baseID, 0, DefeatRetryResult) );
			break;
			
		case BattleSetupInfo.GameMode.PvP:
			{
				int myTeamPower = CharacterHelper.MyTeamPower(-1);
				int attackLeaderId = UserDB.instance.GetFirstCharacterInSlots(-1).characterID;
				long opponentUserId = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");
				
				StartCoroutine(NetworkManager.instance.RequestPVPWarResult(opponentUserId, _victory, attackLeaderId, _battleController.curTurn,
				                                                          myTeamPower, (int)_battleController.defeatReason, false, DefeatRetryResult));
			}
			break;
		case BattleSetupInfo.GameMode.FriendBattle:
			{
				long opponentUserId = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");
				int myTeamPower = CharacterHelper.MyTeamPower(-1);
				StartCoroutine( NetworkManager.instance.RequestFriendBattleResult( opponentUserId, _victory, _battleController.curTurn, myTeamPower, (int)_battleController.defeatReason, DefeatRetryResult ) );
				break;
			}
		case BattleSetupInfo.GameMode.Dungeon:
			{
				int myTeamPower = CharacterHelper.MyTeamPower(-1);
				int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, -1); 
				StartCoroutine(NetworkManager.instance.RequestUserDungeonResult( _battleController.regionID, _battleController.baseID, _victory, _score, myTeamPower, comTeamPower
				    , _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, DefeatRetryResult));
				break;
			}
		case BattleSetupInfo.GameMode.RaidBossBattle:
			{
				int myTeamPower = CharacterHelper.MyTeamPower(-1);
				StartCoroutine(NetworkManager.instance.RequestRaidBossResult( _victory, UserDB.instance.totalRaidDamage, myTeamPower, _battleController.curTurn, (int)_battleController.defeatReason, DefeatRetryResult));
				break;
			}
		case BattleSetupInfo.GameMode.EventDungeon:
			{
				int myTeamPower = CharacterHelper.MyTeamPower(-1);
				int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, _battleController.battleSetupInfo.giantBossId); 
				long eventDungeonSRL = MemPlayerPrefs.instance.GetInt64( "eventDungeonSRL", 0 );
				StartCoroutine(NetworkManager.instance.RequestEventDungeonResult( false, eventDungeonSRL, _battleController.baseID, 0, 0, myTeamPower, comTeamPower,
				                                                                  _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason, 0, string.Empty, DefeatRetryResult) );
				break;
			}
		case BattleSetupInfo.GameMode.GuildDungeon:
			{
				int myTeamPower = CharacterHelper.MyGuildDungeonTeamPower();
				int comTeamPower = CharacterHelper.AITeamPower(_battleController.battleSetupInfo.comTeamCharacterSerials, -1);

				List<long> charSrls = new List<long>();
				List<int> remainedHps = new List<int>();
				List<int> dieFlags = new List<int>();
				
				foreach( KeyValuePair<long, Character> kv in _battleController.userTeam.characters ) {
					charSrls.Add( kv.Value.characterSrl );
					remainedHps.Add( kv.Value.hp );
					dieFlags.Add( 0 );
				}
				
				foreach( KeyValuePair<long, Team.DeadCharacterInfo> kv in _battleController.userTeam.deadCharacters ) {
					charSrls.Add( kv.Value.characterSrl );
					remainedHps.Add( 0 );
					dieFlags.Add( 1 );
				}
				
				List<int> charGuideIdxs = new List<int>();
				List<int> charGuideHps = new List<int>();
				List<int> charGuideDeadFlags = new List<int>();
				foreach( KeyValuePair<long, Character> kv in _battleController.comTeam.characters ) {
					charGuideIdxs.Add( kv.Value.teamIndex );
					charGuideHps.Add( kv.Value.hp );
					charGuideDeadFlags.Add( 0 );
				}
				foreach( KeyValuePair<long, Team.DeadCharacterInfo> kv in _battleController.comTeam.deadCharacters ) {
					charGuideIdxs.Add( kv.Value.teamIndex );
					charGuideHps.Add( 0 );
					charGuideDeadFlags.Add( 1 );
				}
				
				StartCoroutine(NetworkManager.instance.RequestUserGuildDungeonResult( _victory, _score, _battleController.baseID, myTeamPower, comTeamPower
				    , _battleController.curTurn, _battleController.resurrectionNum, (int)_battleController.defeatReason,
	                     charSrls, remainedHps, dieFlags, charGuideIdxs, charGuideHps, charGuideDeadFlags, DefeatRetryResult));
				break;
			}
		case BattleSetupInfo.GameMode.InfinityTower:
			{
				// Because onResult is given, it takes priority over retry:true, so
				// DefeatRetryResult handles the reply.
				RequestInfinityTowerResult( _victory, retry:true, onResult:DefeatRetryResult );
				break;
			}
		case BattleSetupInfo.GameMode.InfinityTower_PvP:
			{
				RequestInfinityTowerPvpResult( _victory, onResult:DefeatRetryResult );
				break;
			}
		default:
			{
				// Modes with no result request skip the network and pass the current AP in the
				// same AP key the server reply may use.
				Dictionary<string, object> dict = new Dictionary<string, object>();
				dict.Add("AP", UserDB.instance.ap);
				DefeatRetryResult(dict, null);
				break;
			}
		}
	}
	
	/// <summary>
	/// Returns on error. Otherwise it prices the retry by mode, updates AP from the reply, and
	/// either reports lack of AP or stores the retry flags and leaves the scene after the friend
	/// popup.
	/// </summary>
	void DefeatRetryResult( Dictionary<string, object> result, string error ) 
	{
		if( !string.IsNullOrEmpty(error) ) {
			return;	
		}

		// ap 
		int apCost = 0;
		switch( BattleController.instance.battleSetupInfo.gameMode ) {
		case BattleSetupInfo.GameMode.Maze:
			apCost = GameDB.instance.GetMazeBase(BattleController.instance.baseID).ap;
			break;
		case BattleSetupInfo.GameMode.PvE:
			apCost = GameDB.instance.GetPvEBaseInfo( BattleController.instance.baseID ).ap;
			break;
		case BattleSetupInfo.GameMode.EventDungeon:
			{
				long dungeonSrl = MemPlayerPrefs.instance.GetInt64( "eventDungeonSRL" );
				UserDB.EventDungeonInfo ed_info = UserDB.instance.GetEventDungeon( dungeonSrl );
				apCost = ed_info.ap;
			}
			break;
		// FriendBattle reads its cost and returns, so the rest of the retry flow does not run for
		// it.
		case BattleSetupInfo.GameMode.FriendBattle:
			apCost = GameDB.instance.GetBalanceSettingValue( "friend_attack_ap" );
			return;
		case BattleSetupInfo.GameMode.Dungeon:
			apCost = GameDB.instance.GetDungeonStageInfo( _battleController.regionID, _battleController.baseID ).ap;
			break;
		case BattleSetupInfo.GameMode.GuildDungeon:
			// GuildDungeon has no retry path here: it unlocks input and goes back to the previous
			// level.
			CommonTools.UnlockInputForNGUI();
			CommonTools.BackToLastLevel();
			return;
		case BattleSetupInfo.GameMode.InfinityTower:
			apCost = 0;
			var remainTicket = MemPlayerPrefs.instance.GetInt( "infinityTower_remainedTicket", 0 );
			// Infinity Tower costs no AP but needs at least one ticket; with none it shows a
			// notice and stops.
			if( remainTicket <= 0 ) {
				string message = Localization.Localize("INFINITY_TOWER_NO_TICKET_MSG");
				CommonTools.MessageBox( message, UIPopupType.OK, null );
				return; 
			}
			break;
		// Reaching here for InfinityTower_PvP only logs an error and stops.
		case BattleSetupInfo.GameMode.InfinityTower_PvP:
			CommonTools.LogError( "InfinityTower_PvP can not be retry" );
			return;
		}

		// AP comes from USER_AP_INFO when present, then from AP, and otherwise the cost is taken
		// off the local value. Example: cost 6 and no AP keys with local AP 10 gives 4, which is
		// below 6, so the lack-of-AP box appears; a reply with AP 10 passes.
		int nowAP = UserDB.instance.ap;

		if( result.ContainsKey("USER_AP_INFO") ) {
			Dictionary<string, object> apInfo = result["USER_AP_INFO"] as Dictionary<string, object>;
			NetworkCommonHandler.instance.OnAPInfoResult(apInfo);
			CommonTools.UnlockInputForNGUI();
			nowAP = UserDB.instance.ap;
		}
		else if( result.ContainsKey("AP") ) {
			UserDB.instance.ap = System.Convert.ToInt32(result["AP"]);
			nowAP = UserDB.instance.ap;
		}
		else {
			nowAP -= apCost;
		}
		
		if( nowAP < apCost ) {
			CommonTools.MessageBoxLackAP();
		}
		else {
			// Stores DefeatRetry = 1 in MemPlayerPrefs before the scene changes.
			MemPlayerPrefs.instance.SetInt( "DefeatRetry", 1 );

			BattleSetupInfo.GameMode mode = BattleController.instance.battleSetupInfo.gameMode;

			if( mode == BattleSetupInfo.GameMode.Dungeon ) {
				// Dungeon retries load the DungeonStage scene once the friend popup finishes;
				// other modes go back to the last level.
				AddFriendPopup.Show( delegate()
				                    {
					CommonTools.LoadLevel( "DungeonStage" );
					return;
				} );
			}
			else {
				if( mode == BattleSetupInfo.GameMode.PvE ) {
					// PvE also stores the base to open and a ReTry flag before going back.
					MemPlayerPrefs.instance.SetInt( "OpenMap", BattleController.instance.baseID );
					MemPlayerPrefs.instance.SetInt( "ReTry", 1 );
				}

				AddFriendPopup.Show( CommonTools.BackToLastLevel );
			}
		}
	}

	/// <summary>
	/// Chains a new PvE start for the same base, passing zeros for the other arguments, and reloads
	/// through OnRetryUserPvEResult.
	/// </summary>
	void OnUserRetryPvEResult( Dictionary<string, object> result, string error )
	{
		if( !string.IsNullOrEmpty(error) ) {
			return;	
		}
		
		StartCoroutine( NetworkManager.instance.RequestStartUserPvE( 0, 0, _battleController.baseID, 0, OnRetryUserPvEResult ) );
	}

	void OnUserRetryEventDungeonResult( Dictionary<string, object> result, string error )
	{
		if( !string.IsNullOrEmpty(error) ) {
			return;	
		}

		// Restarts the stored event dungeon at its base; GetEventDungeon's result is used without
		// a null check.
		long dungeonSrl = MemPlayerPrefs.instance.GetInt64( "eventDungeonSRL" );
		UserDB.EventDungeonInfo ed_info = UserDB.instance.GetEventDungeon( dungeonSrl );
		
		StartCoroutine( NetworkManager.instance.RequestStartEventDungeon( 0, 0,
		                                         dungeonSrl, ed_info.base_id, 0, OnStartEventDungeonResult ) );
	}
	
	void CloseCharacterEXP()
	{
	}
	
	/// <summary>
	/// Uses the indexer, so a reply without USER_AP_INFO throws KeyNotFoundException before the
	/// level reloads.
	/// </summary>
	void OnRetryUserPvEResult( Dictionary<string, object> result, string error ) 
	{
		if( !string.IsNullOrEmpty(error) )
			return;
	
		Dictionary<string, object> apInfo = result[ "USER_AP_INFO" ] as Dictionary<string, object>;
		NetworkCommonHandler.instance.OnAPInfoResult(apInfo);
		
		CommonTools.LoadCurrentLevel();
		CommonTools.UnlockInputForNGUI();
	}

	void OnStartEventDungeonResult( Dictionary<string, object> result, string error ) 
	{
		if( !string.IsNullOrEmpty(error) )
			return;
		
		Dictionary<string, object> apInfo = result[ "USER_AP_INFO" ] as Dictionary<string, object>;
		NetworkCommonHandler.instance.OnAPInfoResult(apInfo);
		
		CommonTools.LoadCurrentLevel();
		CommonTools.UnlockInputForNGUI();
	}

	/// <summary>
	/// Reloads without touching AP, unlike the other start handlers.
	/// </summary>
	void OnStartUserGuildDungeonResult( Dictionary<string, object> result, string error ) 
	{
		if( !string.IsNullOrEmpty(error) )
			return;

		CommonTools.LoadCurrentLevel();
		CommonTools.UnlockInputForNGUI();
	}

	void OnStartUserDungeonResult( Dictionary<string, object> result, string error )
	{
		if( !string.IsNullOrEmpty(error) )
			return;
		
		Dictionary<string, object> apInfo = result[ "USER_AP_INFO" ] as Dictionary<string, object>;
		NetworkCommonHandler.instance.OnAPInfoResult(apInfo);
		
		CommonTools.LoadCurrentLevel();
		CommonTools.UnlockInputForNGUI();
	}

	/// <summary>
	/// Maze retries reuse the PvE handler: AP update from USER_AP_INFO, reload and unlock.
	/// </summary>
	void OnRetryUserMazeResult( Dictionary<string, object> result, string error )
	{
		OnRetryUserPvEResult(result, error);
	}

	void OnRetryFriendBattleStart( Dictionary<string,object> result, string error )
	{
		if( !string.IsNullOrEmpty(error) ) {
			return;
		}
		
		// The whole reply is handed over as AP info, then the BattleTestScene scene is loaded.
		NetworkCommonHandler.instance.OnAPInfoResult( result );
		CommonTools.LoadLevel( "BattleTestScene" );
	}

	// 보조 병력 추가 
	public void DefeatAskAuxiliaryTroops()
	{
		// Only one revival is allowed per battle. Stones are offered first; without stones, a
		// crystal-priced popup is shown. passedTurn is the current turn minus the revival turn, so
		// turn 12 with revival turn 9 puts 3 in the message.
		int resurrectionValue = GameDB.instance.GetBalanceSettingValue("resurrection_crystal");

		int revivalTurn = BattleController.instance.GetRevivalTurn();
		int passedTurn = BattleController.instance.curTurn - revivalTurn;

		if(BattleController.instance.resurrectionNum > 0)
		{
			CommonTools.MessageBox(Localization.instance.Get("BATTLEUI_RESURRECTION_LIMIT"), UIPopupType.OK, null, null, null);
			return;
		}

		if( UserDB.instance.resurrection_stone > 0 ) {
			string str = string.Format(Localization.instance.Get("BATTLEUIMANAGER_MSG04"), passedTurn);
			CommonTools.MessageBox( str, UIPopupType.YN, DefeatAuxiliaryTroopsYes, null, null ); 
		}
		else {
			string str = string.Format(Localization.instance.Get("BATTLEUIMANAGER_MSG02"), resurrectionValue, passedTurn);
			CommonTools.CostMessageBox(str, ITEMSALETYPE.CRYSTAL, resurrectionValue, UIPopupType.YN, DefeatAuxiliaryTroopsYes, null);
		}
	}

	// 보조 병력 추가
	public void DefeatAuxiliaryTroopsYes( UIPopupState state )
	{
		// The payment type is checked again on confirm. With no stones and too few crystals,
		// CheckMoney is called and no request is sent.
		if (state == UIPopupState.SUBMIT) 
		{
			#region 자동 부활(부활석 이용)
			int resurrectionType = 0;
			if(UserDB.instance.resurrection_stone > 0)
			{
				resurrectionType = (int)CommonDB.Revival_Type.ResurrectionStone;
			}
			else
			{
				resurrectionType = (int)CommonDB.Revival_Type.Crystal;
				int resurrectionReqValue = GameDB.instance.GetBalanceSettingValue("resurrection_crystal");

				if(UserDB.instance.crystal < resurrectionReqValue)
					{
					CommonTools.CheckMoney( MoneyType.Crystal, resurrectionReqValue );
					return; // 액션 종료
				}
			}

			StartCoroutine(NetworkManager.instance.RequestRevivalByCrystal(resurrectionType, OnRevivalResult));
			#endregion
		}
	}

	// 부활 결과에 대한 처리
	void OnRevivalResult( Dictionary<string, object> result, string error ) 
	{
		// On success, the stone or crystal count from the reply is stored and an analytics event
		// records what was spent. Play is then restored before the battle revives and the dock
		// refreshes.
		if( !string.IsNullOrEmpty(error) )
		{
			return;
		}

		if (result.ContainsKey("RESURRECTION_STONE"))
		{
			int resurrectioﾐStone = System.Convert.ToInt32(result["RESURRECTION_STONE"]);
			UserDB.instance.resurrection_stone = resurrectioﾐStone;

			// AppsFlyer 분석을 위한 코드
			List<KeyValuePair<string, string>> events = new List<KeyValuePair<string, string>>();
			events.Add(new KeyValuePair<string, string>("USE_BY", "RESURECTION_STONE"));
			events.Add(new KeyValuePair<string, string>("COUNT", "1"));

			ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("BATTLE_REVIVAL", events);
		}
		else if (result.ContainsKey("CRYSTAL"))
		{
			int crystal = System.Convert.ToInt32(result["CRYSTAL"]);
			UserDB.instance.crystal = crystal;

			// AppsFlyer 분석을 위한 코드
			List<KeyValuePair<string, string>> events = new List<KeyValuePair<string, string>>();
			events.Add(new KeyValuePair<string, string>("USE_BY", "CRYSTAL"));
			events.Add(new KeyValuePair<string, string>("COUNT", "1"));

			ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("BATTLE_REVIVAL", events);
		}
	
		SetUIState( BattleUIState.Play );
		_battleController.RevivalGame(); 

		RefreshCharacterSelectUI();

	}

	// 위치, 크기 조정은 editor에서 직접.
	public void ShowLetterBox( bool forward )
	{
		// Both bars are activated before tweening so the fade is visible. On reverse, only the
		// bottom tween calls DisalbleLetterBox by name when it finishes. Forward clears that
		// callback so a finished fade-in does not hide the bars.
		_letterBoxTop.SetActive( true );
		_letterBoxBottom.SetActive( true );
		TweenAlpha ta_bottom = _letterBoxBottom.GetComponent<TweenAlpha>();
		TweenAlpha ta_top = _letterBoxTop.GetComponent<TweenAlpha>();
		
		ta_bottom.Play( forward );
		ta_top.Play( forward );

		if( forward ) {
			ta_bottom.eventReceiver = null;
			ta_bottom.callWhenFinished = string.Empty;
		}
		else {
			ta_bottom.eventReceiver = gameObject;
			ta_bottom.callWhenFinished = "DisalbleLetterBox";
		}

	}

	/// <summary>
	/// Invoked by name string from the tween's callWhenFinished, so renaming it breaks the
	/// letterbox hide.
	/// </summary>
	void DisalbleLetterBox()
	{
		_letterBoxTop.SetActive( false );
		_letterBoxBottom.SetActive( false );
	}
	
	public void LeaveGame()
	{
		CommonTools.BackToLastLevel();
	}

	/// <summary>
	/// Guarded against a null playUI, but the dock path must match the one wired in
	/// InitCharacterSelectUI and must carry a Dock component.
	/// </summary>
	public void InitCharacterSelectUIInfo()
	{
		if( null == playUI ) {
			CommonTools.Log( "playUI is null." );
			return;
		}
		Transform dock = playUI.transform.FindChild("AnchorBottomCenter/BottomCenterPanel/Dock");
		dock.GetComponent<Dock>().InitCharacterInfo();
	}

	public void RefreshCharacterSelectUI()
	{
		if( null == playUI ) {
			CommonTools.Log( "playUI is null." );
			return;
		}
		Transform dock = playUI.transform.FindChild("AnchorBottomCenter/BottomCenterPanel/Dock");
		dock.GetComponent<Dock>().Refresh();
	}

	void ShowAutoBattleActivationPopup()
	{
		// The notice appears once per nickname, only when the user's level equals the unlock level
		// exactly, the mode is PvE and the base ID is below 100000.
		var unlockInfo = GameDB.instance.GetUnlockInfoByContentsCode("Battle_Auto");

		if( unlockInfo.user_level != UserDB.instance.level ) {
			return;
		}
		if( _battleController.battleSetupInfo.gameMode != BattleSetupInfo.GameMode.PvE ) {
			return;	
		}
		if( _battleController.baseID >= 100000 ) {
			return;
		}

		var TXT_KEY = "ShowAutoBattleActivationPopup_" + UserDB.instance.nick;
		int keyValue = PlayerPrefsWrapper.GetInt( TXT_KEY, 0 );

		if( keyValue == 0 ) {
			// The seen flag is saved before the popup opens, so it will not show again even if the
			// popup is dismissed at once.
			PlayerPrefsWrapper.SetInt( TXT_KEY, 1 );
			PlayerPrefsWrapper.Save();
			var str = string.Format( Localization.instance.Get("AUTOBATTLE_ACTIVATION"), unlockInfo.user_level ); 
			CommonTools.MessageBox( 
				str, 
				UIPopupType.OK, null );
		}
	}
	
	void StopOpenrec()
	{
		// Recording is stopped only when it is in progress, so the call is harmless when nothing
		// is recording.
		if( OpenRecInstance.instance.IsRecording() ) {
			OpenRecInstance.instance.AutoStopRecording();
		}
	}
}
