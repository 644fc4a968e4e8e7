/*
 * Runs one battle scene from setup to result screen. Awake caches the HUD objects and fills
 * battleSetupInfo (map, win conditions, team rosters) from the game mode saved under "GAME_MODE".
 * Start loads the map and builds the user, com and neutral teams, then either shows the PvP
 * opponent panel first or goes straight to _LazyStart. From there gameState advances through an
 * optional boss intro, a first dramatic phase with camera moves and tutorial, a ready phase, and
 * GamePlay, where ChangeTurn alternates the attacking side, counts turns and calls CheckGameEnd.
 * EndGame records the winner once and starts GameEndWaitState, which either loads the next
 * Infinity Tower round or leads through the second dramatic phase to GameEnd. The static instance,
 * curAttackSide, curTurn and Time.timeScale are shared by all these steps, and most methods assume
 * Awake and Start have already assigned the cached UI objects, map and teams.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Battle Controller
/// 배틀의 UI화면의 제어 및 게임의 진행을 이 클래스가 관장합니다.
/// </summary>
public class BattleController : MonoBehaviour
{
    /// <summary>
    /// Holds the versus banner found under the top-left panel's "Vs" child: its root, the "Info"
    /// group and the two name labels. Init must run before Show, because Show writes to the labels
    /// and moves the info group.
    /// </summary>
    internal struct BattleUser
    {
        internal GameObject root;
        internal Transform info;
        internal UILabel myName;
        internal UILabel oppName;
        /// <summary>
        /// Looks up the children by fixed paths. If "Vs" or any of the named children is missing,
        /// Find returns null and the next member access throws, so the prefab hierarchy must keep
        /// these names.
        /// </summary>
        internal void Init(Transform objPanelTopLeftXform)
        {
            var vs = objPanelTopLeftXform.Find("Vs");
            root = vs.gameObject;
            info = vs.FindChild("Info");
            myName = vs.FindChild("Info/MyName").GetComponent<UILabel>();
            oppName = vs.FindChild("Info/OppName").GetComponent<UILabel>();
        }
        internal void Hide()
        {
            CommonTools.SafeSetActive(root, false);
        }
        /// <summary>
        /// Activates the banner and fills both names. It then shifts the info group horizontally by
        /// the opponent label's width, so the layout follows the length of that name.
        /// </summary>
        internal void Show(string myNameTxt, string oppNameTxt)
        {
            CommonTools.SafeSetActive(root, true);
            myName.text = myNameTxt;
            oppName.text = oppNameTxt;

            // The offset is written for a 640-pixel-high reference screen and scaled by the real
            // height. On a 1280-pixel screen hScale is 2, so a label with relative width 3 and
            // font size 40 gives (-120 + 120) * 2 = 0.
            float hScale = Screen.height / 640f;
            info.localPosition = new Vector3((-120 + oppName.relativeSize.x * oppName.font.size) * hScale, 0, 0);
        }
    }
    /// <summary>
    /// The instance. (Singleton Pattern)
    /// </summary>
    public static BattleController instance;

    /// <summary>
    /// Time.timeScale values for each side and speed setting. userTimeScale applies during the
    /// user's turn and enemyTimeScale during the com turn; the fast pair replaces them when the
    /// "toggleSpeed" preference is 1. ChangeTurn, ResetSpeedUp and ToggleSpeedUp each pick among
    /// these four, so a new speed level must be handled in all three.
    /// </summary>
    public const float enemyTimeScale = 1.6f;
    public const float userTimeScale = 1.4f;
    public const float fastTimeScale = 2.0f;
    public const float fastEnemyTimeScale = 2.4f;


    /// <summary>
    /// The battle setup info used to setting the battle.
    /// </summary>
    public BattleSetupInfo battleSetupInfo;

    /// <summary>
    /// The spawn slot manager.
    /// </summary>
    SpawnSlotManager _spawnSlotManager;
    /// <summary>
    /// Read-only view of the SpawnSlotManager taken in Awake from this same GameObject.
    /// InitFromBattleSetupInfo adds com-side slots to it, and StartGame (preview modes) or PlayGame
    /// clears them with RemoveSlots.
    /// </summary>
    public SpawnSlotManager spawnSlotManager { get { return _spawnSlotManager; } }

    /// <summary>
    /// Why EndGame was called. CheckGameEnd passes TurnOver or AllKill, and
    /// OnBattleGiveUpNetworkResult passes Giveup. The value is kept in defeatReason. None is the
    /// value set in Awake and the default parameter of EndGame.
    /// </summary>
    public enum BattleDefeatReason
    {
        None = 0,
        TurnOver,
        AllKill,
        DestroyMainMapObject,
        KillLeaderCharacter,
        Giveup,
    }
    public BattleDefeatReason defeatReason { get; set; }

    /// <summary>
    /// has the battle setup info.
    /// </summary>
    bool _useBattleSetupInfo = false;
    /// <summary>
    /// Becomes true once one of the Fill*BattleSetupInfo methods has run. When it stays false
    /// (empty or unknown saved mode), Start builds the battle from objects already placed in the
    /// scene with InitFromSceneHierarchy instead of loading a map by mapID.
    /// </summary>
    public bool useBattleSetupInfo { get { return _useBattleSetupInfo; } set { _useBattleSetupInfo = value; } }

    /// <summary>
    /// THe game state value.
    /// </summary>
    public enum BattleSceneState
    {
        /// <summary>
        /// StartGame enters GameFirstDramatic for every mode except the two preview modes. Those go
        /// to GamePVPPreview and stay there.
        /// </summary>
        GameFirstDramatic,
        GamePVPPreview,
        GameReady,          //전투 준비 및 대사
        GamePlay,           //게임 시작후 캐릭터 선택 대기화면(이 상태에서 유저는 캐릭터를 선택하고 움직이고 자폭합니다.)
        GameEndWait,		//게임의 종료조건이 되면 이 상태로 이동합니다.
        /// <summary>
        /// Set by GameEndWaitState after a won Infinity Tower round, once curRound has been
        /// increased and before GameNextRoundState rebuilds the com team.
        /// </summary>
        GameNextRound,
        GameSecondDramatic, //승리했을때 대사
        GameEnd,            //상점,승리,패배 등의 특별한 동작이 일어나는 상태에서 정지된 화면 혹은 게임오버 나 상점으로 이동하는 코루틴을 기다리는 상태입니다. 게임의 진행은 정지됩니다.
    }
    /// <summary>
    /// Only this class writes the state. ChangeTurn and CheckGameEnd return early unless it is
    /// GamePlay, so turn changes and end checks cannot run during dramatic, preview or end phases.
    /// </summary>
    public BattleSceneState gameState { get; private set; }

    // 턴 카운트
    int _curTurn;
    /// <summary>
    /// The backing field holds the turn XORed with encodekey. The setter draws a new random key on
    /// each write, and the getter XORs it back out. For example, value 3 with key 5 is stored as 6
    /// and read as 6 ^ 5 = 3. Because ++curTurn reads and then writes through the property, every
    /// increment also changes the key. Awake sets it to 1.
    /// </summary>
    public int curTurn { get {return _curTurn ^ encodekey;} 
    private set {
        encodekey = Random.Range(0, 6000000);
        _curTurn = value ^ encodekey;
        }
    }

    /// <summary>
    /// Zero-based Infinity Tower round index, stored as an EncodedInt and cast to int on each use.
    /// It indexes round_list in LoadInfinityRoundInfo and is shown as curRound + 1 in the round
    /// sprites.
    /// </summary>
    public EncodedInt curRound = (EncodedInt)0;
    /// <summary>
    /// Must change only inside the curTurn setter together with _curTurn; otherwise the getter
    /// returns a wrong turn number.
    /// </summary>
    int encodekey;
    UILabel labelTurn;
    /// <summary>
    /// Number of revivals in this battle. RevivalGame increases it, and it is sent with every
    /// give-up request.
    /// </summary>
    public int resurrectionNum { get; private set; }
    /// <summary>
    /// Starts as All. LoadMapScene sets it from the map row, and Start sets it again, falling back
    /// to (MapType)(-1) when no map info is found.
    /// </summary>
    public MapType mapType = MapType.All;

    /// <summary>
    /// Tweens on labelTurn. UIRefresh fetches them the first time it runs and reuses them
    /// afterwards to blink and pulse the remaining-turn number near the limit.
    /// </summary>
    TweenAlpha remainTurnTweenAlpha = null;
    TweenScale remainTurnTweenScale = null;


    /// <summary>
    /// PvE base row loaded by FillPvEBattleSetupInfo or FillEventDungeonBattleSetupInfo; other
    /// modes leave it unset. The tutorial check in Awake and the tutorial start calls read its id
    /// only when gameMode is PvE.
    /// </summary>
    GameDB.GamePvEBase pveBaseInfo;
    /// <summary>
    /// Maze row loaded by FillMazeBattleSetupInfo. Awake shows its name in labelCommonInfo for the
    /// Maze mode only.
    /// </summary>
    GameDB.GameMazeBase _gameMazeBase;

    /// <summary>
    /// Replaces the goal text shown on the user's turn banner. GetWinConditionText substitutes a
    /// "[turn]" token with the remaining turns, and ShowTurnStartSprite hides the banner background
    /// when the text is empty.
    /// </summary>
    public void SetWinConditionText(string text)
    {
        winConditionText = text;
    }
    string winConditionText = string.Empty;

    #region public variable.
    /// <summary>
    /// 유저 컨트롤 영역에 있는 팀 오브젝트
    /// </summary>
    public Team userTeam { get; private set; }
    /// <summary>
    /// 적 컨트롤 영역에 있는 팀 오브젝트
    /// </summary>    
    public Team comTeam { get; private set; }
    /// <summary>
    /// 중립 컨트롤 영역에 있는 팀 오브젝트
    /// </summary>   
    public Team neutralTeam { get; private set; }
    /// <summary>
    /// 선택된 맵
    /// </summary>
    public Map map { get; private set; }
    /// <summary>
    /// Read from "selectedRegionID" and "selectedBaseID" by the Fill methods of the modes that use
    /// them. They go to the score panels and give-up requests, and stay 0 in modes that do not set
    /// them.
    /// </summary>
    public int regionID { get; private set; }
    public int baseID { get; private set; }
    /// <summary>
    /// 현재 공격측을 나타냅니다.
    /// </summary>
    public TeamSide curAttackSide { get; private set; }

    /// <summary>
    /// Map zoom control. It is hidden for Type1_Control and shown otherwise; GamePlayState and
    /// UIRefresh both reapply this, so a change of control type shows up on the next refresh.
    /// </summary>
    GameObject mapZoomUI;
    #endregion

    #region cached gameobject variable.
    public GameObject objPanelBottomRight { get; private set; }
    public GameObject objPanelBottomLeft { get; private set; }
    GameObject objPanelBottomCenter;
    public GameObject objPanelTopLeft { get; private set; }
    GameObject objPanelTopRight;
    GameObject objPanelTopCenter;
    GameObject objPanelMinimap;
    GameObject shotEffectPosition;
    GameObject spriteTurnStartUI;
    GameObject turnStartBgSprite;
    GameObject roundRoot;
    UISprite roundNumSprite;
    BattlePvEScore battlePvEScore;
    BattleRaidScore battleRaidScore;
    BattleGuildDungeonScore battleGuildDungeonScore;

    GameObject battleRoundRoot;
    UISprite battleRoundNumSprite;

    /// <summary>
    /// Full-screen overlay. Start tints it with the map's camera_mood_color and gives it the map's
    /// screen_overwrap_shader.
    /// </summary>
    UITexture topTexture;
    /// <summary>
    /// Endpoints of the turn banner's TweenPosition as authored in the prefab. Awake saves them
    /// because ShowGameStateSprite overwrites tp.from and tp.to on every call and swaps them for
    /// the user's turn.
    /// </summary>
    Vector3 turnFromPos;
    Vector3 turnToPos;
    #endregion

    #region references for ui elements.
    public ComboIconManager comboIconMgr { get; private set; }
    #endregion

    #region information panel
    /// <summary>
    /// Determines whether this instance is character info show mode.
    /// </summary>
    public bool isCharacterInfoShowMode { get; private set; }

    /// <summary>
    /// Struct stored in a field, so Init, Hide and Show called on battleUserUi change this stored
    /// value in place. Awake initialises and hides it before the mode dispatch; the
    /// InfinityTower_PvP filler and OnCloseAdventurerUi show it.
    /// </summary>
    BattleUser battleUserUi;

    /// <summary>
    /// The label common info.
    /// </summary>
    UILabel labelCommonInfo;

    /// <summary>
    /// The button character info.
    /// </summary>
    GameObject buttonCharacterInfo;

    /// <summary>
    /// The button chrarcter control.
    /// </summary>
    GameObject buttonSpeedUp;
    GameObject buttonUserAi;

    /// <summary>
    /// Two boss gauges in the top-center panel. PreStartGame activates at most one of them, based
    /// on mode and win condition, and OnActorDamaged updates a gauge only while it is active.
    /// </summary>
    BossHpBar bossHp;
    RaidBossHpBar raidBossHp;

    #endregion

    #region battle menu
    /// <summary>
    /// Determines whether this instance is open battle menu.
    /// </summary>
    public bool isOpenBattleMenu { get; set; }
    /// <summary>
    /// Buttons on the defeat screen. Awake points their UIButtonMessage at this object; in
    /// GuildDungeon it hides Retry and moves the other two 100 units left.
    /// </summary>
    GameObject buttonAuxiliaryTroops;
    GameObject buttonRetreat;
    GameObject buttonRetry;
    #endregion

    #region mini time
    GameObject buttonMinimap;
    #endregion

    /// <summary>
    /// Mission-complete banner. Awake hides it, and MissionComplete shows it for about 4.5 seconds.
    /// </summary>
    GameObject missionComplete;
    GameObject cantMove;
    
    #region public componennt.
    /// <summary>
    /// Use to control camera of battle.
    /// </summary>
    public BattleCamera battleCamera { get; private set; }
    public BattleCamera3D battleCamera3D;

    /// <summary>
    /// When true, Awake instantiates the HUD prefab itself. When false, the scene must already
    /// contain "HUD/UI Camera", because every cached lookup in Awake starts from it.
    /// </summary>
    public bool makeHud = false;
    public BattleUIManager battleUIManager;
    

    public BattleEffect battleEffect;

    public BattleTutorialController tutorialController
    {
        get;
        private set;
    }
    /// <summary>
    /// Set together with the camera's userControlLock by UserControllLock and
    /// UserControllLockWithoutNGUI. MagicAttackCoroutine sets only this flag for its own duration.
    /// </summary>
    public bool userControllLock
    {
        get;
        private set;
    }

    public LeaderSkillUI leaderSkillUI
    {
        get;
        set;
    }

    public GameObject SAMenu
    {
        get;
        set;
    }

    public GameObject SAMenu_CharActivation
    {
        get;
        set;
    }

    public GameObject SAMenu_MagicAttack
    {
        get;
        set;
    }
    #endregion

    public SoundClips soundClips = null;

    /// <summary>
    /// Triggers registered through AddTrigger. ExecuteTriggerAction matches them on turn start and
    /// on actor death. Entries are only added here, so a trigger can fire again whenever its type,
    /// value and object match.
    /// </summary>
    List<BattleTrigger> triggerList = new List<BattleTrigger>();

    bool _isEndGame = false;
    /// <summary>
    /// Latch that lets EndGame start the end sequence only once. PlayGame clears it when a battle
    /// resumes, for example after a revival.
    /// </summary>
    public bool isEndGame 
    { 
        get { return _isEndGame; }
        private set { _isEndGame = value; } 
    }
	
	/////////////////////////////////////////////////////////////////////////////////////////////////
	// 제스처 관련
	public float FingerMaxDist = 800f;
	/// <summary>
	/// Real-time length and starting Time.timeScale of the finishing-blow slow motion run by
	/// SlowMotion.
	/// </summary>
	public float slowMotionSecond = 0.5f;
	public float slowMotionTimeScale = 0.1f;
	

	GameObject bossComming;
	/// <summary>
	/// Character info panel. ChangeTurn and EndGame both close it.
	/// </summary>
	CharacterInfoUIPanel _characterinfoUIPanel;
	public CharacterInfoUIPanel characterinfoUIPanel { get { return _characterinfoUIPanel; } }

	/// <summary>
	/// Winner recorded by EndGame and read later by GameEndWaitState and EndSecondDramatic. Until
	/// EndGame runs it holds ComTeam, which leads to the defeat path.
	/// </summary>
	private TeamSide gameResultWinTeam = TeamSide.ComTeam;

	#region init
	/// <summary>
	/// Prepares everything that does not need the map: the preference wrapper, the singleton, turn
	/// counters, HUD lookups, and battleSetupInfo from the saved game mode. The order matters. The
	/// HUD must exist before the UI Camera lookups. battleUserUi.Init and Hide must come before the
	/// Fill methods, because the InfinityTower_PvP filler calls Show. The Fill methods must run
	/// before the tutorial check, which reads gameMode and pveBaseInfo.
	/// </summary>
	void Awake()
	{
        if (PlayerPrefsWrapper.IsReady() == false)
        {
            PlayerPrefsWrapper.Create();
        }

		instance = this;
        isEndGame = false;

        CommonTools.isBattleScene = true;
        _spawnSlotManager = GetComponent<SpawnSlotManager>();
        battleUIManager = GetComponent<BattleUIManager>();

        // Assigning through the property also draws the first XOR key.
        curTurn = 1;
        curRound = (EncodedInt)0;
		resurrectionNum = 0;

		defeatReason = BattleDefeatReason.None;

        EffectManager.Inst.Init(); //FX이펙트매니저초기화

        //hud 생성
        if (makeHud)
        {
            GameObject objHUD = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/HUD"));
            objHUD.name = "HUD";
        }

        battleUIManager.InitUI();

        //cached gameobject init
        Transform cameraTransform = GameObject.Find("HUD/UI Camera").transform;
        // Every cached UI object below is found by a fixed hierarchy path under "HUD/UI Camera". A
        // renamed child makes Find return null, and the chained .gameObject or GetComponent call
        // then throws during Awake.
        Transform playUI = cameraTransform.FindChild("PlayUI");

        objPanelBottomCenter = playUI.Find("AnchorBottomCenter/BottomCenterPanel").gameObject;
        objPanelBottomRight = playUI.Find("AnchorBottomRight/Panel").gameObject;
        objPanelBottomLeft = playUI.Find("AnchorBottomLeft/Panel").gameObject;
        objPanelMinimap = playUI.Find("AnchorBottomLeft/Panel/MinimapPanel").gameObject;
        objPanelTopLeft = playUI.Find("AnchorTopLeft/Panel").gameObject;
        objPanelTopRight = playUI.Find("AnchorTopRight/Panel").gameObject;
        objPanelTopCenter = playUI.Find("AnchorTopCenter/Panel").gameObject;

        shotEffectPosition = playUI.Find("AnchorCenter/ShotEffectPosition").gameObject;

        spriteTurnStartUI = cameraTransform.Find("CommonUI/AnchorCenter/TurnStart").gameObject;
        turnStartBgSprite = spriteTurnStartUI.transform.Find("SpriteGoalBG").gameObject;
        roundRoot = cameraTransform.Find("CommonUI/AnchorCenter/Round").gameObject;
        roundNumSprite = roundRoot.transform.Find("Num").GetComponent<UISprite>();
        // The large round banner stays hidden until ShowRoundStartSprite turns it on for its
        // 1.3-second display.
        CommonTools.SafeSetActive(roundRoot, false);

        _characterinfoUIPanel = playUI.Find("AnchorBottomLeft/Panel/CharacterInfoUIPanel").GetComponent<CharacterInfoUIPanel>();

        comboIconMgr = playUI.Find("AnchorBottomLeft/Panel/ComboPanel").GetComponent<ComboIconManager>();
        buttonCharacterInfo = playUI.Find("AnchorTopLeft/Panel/CharacterInfoButton").gameObject;
        // Routes this button's NGUI message to this object, so the handler named in the button's
        // setup must exist on this GameObject.
        buttonCharacterInfo.GetComponent<UIButtonMessage>().target = gameObject;

        bossHp = objPanelTopCenter.transform.Find("BossHp").GetComponent<BossHpBar>();
        raidBossHp = objPanelTopCenter.transform.Find("RaidBossHp").GetComponent<RaidBossHpBar>();
        labelTurn = objPanelTopRight.transform.Find("LabelTurn").GetComponent<UILabel>();
        mapZoomUI = objPanelTopRight.transform.Find("MapZoom").gameObject;

        battleRaidScore = objPanelTopLeft.transform.Find("RaidScorePanel").GetComponent<BattleRaidScore>();
        labelCommonInfo = objPanelTopLeft.transform.Find("LabelCommonInfo").GetComponent<UILabel>();
        battlePvEScore = objPanelTopLeft.transform.Find("PvEScorePanel").GetComponent<BattlePvEScore>();

        battleRoundRoot = objPanelTopLeft.transform.Find("Round").gameObject;
        battleRoundNumSprite = battleRoundRoot.transform.Find("SpriteRound").GetComponent<UISprite>();

        battleGuildDungeonScore = objPanelTopLeft.transform.Find("GuildDungeonScorePanel").GetComponent<BattleGuildDungeonScore>();

        battleUserUi.Init(objPanelTopLeft.transform);

        leaderSkillUI = objPanelBottomCenter.transform.Find("LeaderSkillUI").GetComponent<LeaderSkillUI>();

        buttonSpeedUp = objPanelBottomRight.transform.Find("SpeedUpButton").gameObject;
        buttonSpeedUp.GetComponent<UIButtonMessage>().target = gameObject;

        buttonUserAi = objPanelBottomRight.transform.Find("UserAiButton").gameObject;
        buttonUserAi.GetComponent<UICheckbox>().eventReceiver = gameObject;

        topTexture = cameraTransform.Find("ScreenOverwrap/AnchorTopCenter/Panel/Texture").GetComponent<UITexture>();

        battleCamera = Camera.main.GetComponent<BattleCamera>();

        GameObject objBattleCamera3D = GameObject.Find("BattleCamera3D");
        if (objBattleCamera3D != null)
        {
            battleCamera3D = objBattleCamera3D.GetComponent<BattleCamera3D>();
            battleCamera.Set3dCamera(battleCamera3D);
        }
        gameObject.GetComponent<SpawnSlotManager>().spawnSlotImagePrefab = Resources.Load("Prefabs/UI/SpawnSlot") as GameObject;
        
        // default
        battleSetupInfo.lastRound = 0;
        // Defaults that the Fill methods may overwrite: no extra rounds, no minimum of remaining
        // turns after revival, a revival bonus from the "resurrection_turn" balance value, and no
        // boss warning. The Infinity Tower fillers replace several of them.
        battleSetupInfo.revival_remained_turn_min = 0;
        battleSetupInfo.revival_turn_bonus = GameDB.instance.GetBalanceSettingValue("resurrection_turn");
        battleSetupInfo.display_boss = false;

        // Hidden before the mode dispatch, so the Show call inside the InfinityTower_PvP filler
        // decides the final state for that mode.
        battleUserUi.Hide();

        CommonTools.SafeSetActive(battleRoundRoot, false);

        // The saved mode string is compared with enum names, so the branch taken depends on the
        // exact text GameMode.ToString() produces. Each branch fills battleSetupInfo and hides the
        // score or info widgets that mode does not use.
        string gameModeSaved = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty);
        if (gameModeSaved == BattleSetupInfo.GameMode.PvE.ToString())
        {
            FillPvEBattleSetupInfo();
            labelCommonInfo.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.PvP.ToString())
        {
            FillPvPBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.PvP_Preview.ToString())
        {
            FillPvPPreviewBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.Maze.ToString())
        {
            FillMazeBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
            labelCommonInfo.text = _gameMazeBase.name;
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.FriendBattle.ToString())
        {
            FillFriendBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.Dungeon.ToString())
        {
            FillDungeonBattleSetupInfo();
            labelCommonInfo.gameObject.SetActive(false);
            battlePvEScore.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.RaidBossBattle.ToString())
        {
            FillRaidBossBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
            battleRaidScore.gameObject.SetActive(true);
            battleGuildDungeonScore.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.EventDungeon.ToString())
        {
            FillEventDungeonBattleSetupInfo();
            labelCommonInfo.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.GuildDungeon.ToString())
        {
            FillGuildDungeonBattleSetupInfo();
            labelCommonInfo.gameObject.SetActive(false);
            battlePvEScore.gameObject.SetActive(false);
            battleRaidScore.gameObject.SetActive(false);
            battleGuildDungeonScore.gameObject.SetActive(true);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.InfinityTower.ToString())
        {
            FillInfinityTowerBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.InfinityTower_PvP.ToString())
        {
            FillInfinityTowerPvpBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
        }
        else if (gameModeSaved == BattleSetupInfo.GameMode.PvP_Rank_Event_Preview.ToString())
        {
            FillPvPRankEventPreviewBattleSetupInfo();
            battlePvEScore.gameObject.SetActive(false);
        }
        else
        {
            // Empty or unknown mode: there is no setup info, so Start reads the map and teams from
            // the scene, and both the info label and the PvE score panel are hidden.
            _useBattleSetupInfo = false;
            labelCommonInfo.gameObject.SetActive(false);
            battlePvEScore.gameObject.SetActive(false);
        }

        // && binds tighter than ||, so the test is: PvE with setup info and a tutorial for the PvE
        // base id, or no setup info and a tutorial for the inspector mapID. Other modes with setup
        // info never create a tutorial controller.
        if (useBattleSetupInfo && battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE && GameDB.instance.HasTutorialSet(Application.loadedLevelName, pveBaseInfo.id) ||
            !useBattleSetupInfo && GameDB.instance.HasTutorialSet(Application.loadedLevelName, battleSetupInfo.mapID))
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/Common/BattleTutorialController") as GameObject);
            tutorialController = go.GetComponent<BattleTutorialController>();
        }

        battleEffect.Init();

        // menu
	    isCharacterInfoShowMode = false;
		isOpenBattleMenu = false;

		buttonAuxiliaryTroops = cameraTransform.transform.Find("DefeatUI/AnchorCenter/Panel/AuxiliaryTroops").gameObject;
		if(buttonAuxiliaryTroops)
		{
			buttonAuxiliaryTroops.GetComponent<UIButtonMessage>().target = gameObject;
		}

		buttonRetreat = cameraTransform.transform.Find("DefeatUI/AnchorCenter/Panel/Retreat").gameObject;
		if(buttonRetreat)
		{
            buttonRetreat.GetComponent<UIButtonMessage>().target = gameObject;
		}

		buttonRetry = cameraTransform.transform.Find("DefeatUI/AnchorCenter/Panel/RetryButton").gameObject;
        if (buttonRetry)
		{
			buttonRetry.GetComponent<UIButtonMessage>().target = gameObject;
		}

        // Guild dungeon defeats offer no retry. The remaining two defeat buttons move 100 units
        // left to close the gap.
        if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            buttonRetry.SetActive(false);

            buttonAuxiliaryTroops.transform.localPosition = new Vector3(buttonAuxiliaryTroops.transform.localPosition.x - 100, buttonAuxiliaryTroops.transform.localPosition.y, buttonAuxiliaryTroops.transform.localPosition.z);
            buttonRetreat.transform.localPosition = new Vector3(buttonRetreat.transform.localPosition.x - 100, buttonRetreat.transform.localPosition.y, buttonRetreat.transform.localPosition.z);
        }

        //MINIMAP
        buttonMinimap = playUI.Find("AnchorBottomLeft/Panel/MinimapButton").gameObject;
        if(buttonMinimap)
        {
            buttonMinimap.GetComponent<UIButtonMessage>().target = gameObject;
        }
        missionComplete = playUI.Find("AnchorBottomCenter/MissionComplete").gameObject;
        missionComplete.SetActive(false);

		cantMove = playUI.Find("AnchorBottomCenter/CantMove").gameObject;
		cantMove.SetActive(false);

        // Saves the banner tween endpoints before any ShowGameStateSprite call changes them, and
        // registers OnMoveEndTurnSprite by name as the tween's finish callback.
        TweenPosition tp = spriteTurnStartUI.GetComponent<TweenPosition>();
        turnFromPos = tp.from;
        turnToPos = tp.to;
        tp.eventReceiver = gameObject;
        tp.callWhenFinished = "OnMoveEndTurnSprite";
	}

    /// <summary>
    /// Undoes the scene-wide effects of the battle. It restores Time.timeScale to 1, picks the
    /// music for the next scene, clears the battle-scene flag and deletes three temporary
    /// MemPlayerPrefs entries. If the setup mode is InfinityTower and the saved mode string is
    /// InfinityTower_PvP, no music call is made.
    /// </summary>
    void OnDestroy()
    {
        Time.timeScale = 1.0f;

        string gameModeSaved = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty);
        
        // 타이틀에서 실행할떈 배틀 소리 끈다. 
        if (Application.loadedLevelName == "IntroMap01")
        {
            BGMPlayer.StopMusic();
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower && gameModeSaved == BattleSetupInfo.GameMode.InfinityTower_PvP.ToString())
        {
            // 기사단 대전(무한의 탑의 pvp)는 다른 배틀 사운드. 
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon && gameModeSaved == BattleSetupInfo.GameMode.GuildDungeon.ToString())
        {
            BGMPlayer.PlayAssetBundleMusic("BGM_GUILD_LOBBY");
        }
        else
        {
            BGMPlayer.PlayCommon();
        }

        CommonTools.isBattleScene = false;

        MemPlayerPrefs.instance.DeleteKey("RentalFriendInfo");
        MemPlayerPrefs.instance.DeleteKey("AdventurerInfo");
        MemPlayerPrefs.instance.DeleteKey("RentalMercenaryInfo");
    }
	
	// Use this for initialization
	void Start()
	{
        // Runs after Awake. It loads the map synchronously and builds the teams, applies the map
        // colors, then either shows the PvP opponent panel (whose close callback continues with
        // _LazyStart) or calls _LazyStart directly. Recording starts automatically for every mode
        // except the two preview modes.
        if (battleSetupInfo.gameMode != BattleSetupInfo.GameMode.PvP_Preview
            && battleSetupInfo.gameMode != BattleSetupInfo.GameMode.PvP_Rank_Event_Preview)
        {
            OpenRecInstance.instance.AutoStartRecording();
        }

        // When CommonTools.LastLevelName is empty, GameDB is loaded synchronously here, before the
        // map lookups below.
        if (CommonTools.LastLevelName == string.Empty)
        {           // 일반적인 진행에서는 레벨을 기반으로 진행합니다. 
            GameDB.instance.SyncLoadGameDB();
        }

        // MAP 을 먼저 붙인다. 다른 것들이 맵의 object 를 참조하는게 있기때문에 비동기 로딩하면 참(조실패)
        if (useBattleSetupInfo)
        {
            // Stores the map ID under "SaveMapIDforMapTiling" before loading.
            // InitFromBattleSetupInfo reads map.comTeamSpawnSlotCount, so LoadMapScene must finish
            // first. The letterbox gets bounds centred on the origin and sized by the scale of the
            // map's "CameraBound" child, which every map prefab must contain.
            MemPlayerPrefs.instance.SetInt("SaveMapIDforMapTiling", battleSetupInfo.mapID);
            LoadMapScene(battleSetupInfo.mapID);
            Transform cameraBound = map.transform.FindChild("CameraBound");
            Bounds cameraBounds = new Bounds(Vector3.zero, cameraBound.localScale);
            MapLetterbox.instance.Init(cameraBounds);
        }
		if(useBattleSetupInfo)			// 씬을 생성할때 설정해주기 때문에 문제가 되지 않지만 여러개의 씬을 사용하다보면 위치 이동이 있을 수 있기 때문에 체크합니다. 
		{
			InitFromBattleSetupInfo(battleSetupInfo);
		}
		else
		{
			InitFromSceneHierarchy();
		}

        if (useBattleSetupInfo)
        {
            // A missing map row yields (MapType)(-1), a value outside the named types, instead of
            // throwing.
            GameDB.MapInfo map_info = GameDB.instance.GetMapInfo(battleSetupInfo.mapID);
            mapType = map_info != null ? (MapType)map_info.maptype : (MapType)(-1);
        }

        battleUIManager.InitCharacterSelectUIInfo();

        if (useBattleSetupInfo)
        {
            // Colors and shader both come from the map row, and HexToColor parses its stored hex
            // strings. Only a UserTeamController receives the guide colors; for any other
            // controller type the cast gives null and the call is skipped.
            GameDB.MapInfo info = GameDB.instance.GetMapInfo(battleSetupInfo.mapID);
            Color mood_color = CommonHelper.HexToColor(info.camera_mood_color);
            topTexture.color = mood_color;

            topTexture.shader = Resources.Load("Shaders/" + info.screen_overwrap_shader) as Shader;

            var userTc = userTeam.teamController as UserTeamController;
            if (userTc != null)
            {
                userTc.SetGuideColor(CommonHelper.HexToColor(info.guidelineColor), CommonHelper.HexToColor(info.guidearrowColor));
            }

        }

        // Builds the opponent card for the intro panel from values saved under the PvPOppUser
        // keys, deriving the level from the stored experience. Battle start then waits until the
        // panel closes and OnCloseAdventurerUi runs.
        if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP)
        {
            InfinityTowerAdventurerUi.AdventurerInfo _defOpp = new InfinityTowerAdventurerUi.AdventurerInfo();
            _defOpp.gsn = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");
            _defOpp.leaderCharacter = UserDB.instance.GetUserCharacter(battleSetupInfo.comTeamLeaderCharacterSrl);

            int opponent_exp = MemPlayerPrefs.instance.GetInt("PvPOppUserExp");
            _defOpp.level = GameDB.instance.GetUserLevelByExp(opponent_exp);
            _defOpp.name = MemPlayerPrefs.instance.GetString("PvPOppUserName", string.Empty);
            _defOpp.teamPower = MemPlayerPrefs.instance.GetInt("PvPOppUserTeamPower");
            InfinityTowerAdventurerUi.Show(0, _defOpp, OnCloseAdventurerUi);
        }
        else
        {
            _LazyStart();
        }
	}

    /// <summary>
    /// Second half of startup, shared by both Start paths. It runs PreStartGame, starts a
    /// one-second System.Timers.Timer that watches how long the battle has been open, and collects
    /// the UI colliders used by UIExceptRectContains. lastpicktime is set only here, so elapsed
    /// time counts from this call.
    /// </summary>
    void _LazyStart()
    {
        PreStartGame();

        lastpicktime = System.DateTime.Now;
        // Elapsed fires on a thread-pool thread, where Unity objects must not be touched.
        // timer_Elapsed therefore only sets expiredTime, and Update on the main thread acts on it.
        timer = new System.Timers.Timer();
        timer.Interval = 1000;//ms
        timer.Elapsed += new System.Timers.ElapsedEventHandler(timer_Elapsed);
        timer.Start();

        CollectUIExceptRect();
    }

    /// <summary>
    /// Decides which HP gauge is shown and whether the boss intro plays. In PvE-like modes the
    /// gauge follows the win condition: the com leader when a leader kill wins, otherwise the first
    /// boss, otherwise the main map object of whichever side can lose its base. RaidBossBattle
    /// always shows the raid gauge and starts the intro. On the intro path this method does not
    /// call StartGame; the other path calls it at once. GameNextRoundState runs it again for each
    /// new round.
    /// </summary>
    void PreStartGame()
    {
        UIRefresh();
        bool use_boss = false;
        //@@@ 설정에 따라서 준비 단계에서 보스 보여주기(연출) 하는 부분.
        if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE ||
            battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Maze ||
            battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon ||
            battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon ||
            battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon ||
            battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower
            )
        {
            raidBossHp.gameObject.SetActive(false);

            if (battleSetupInfo.winCondition.userWinLeaderkill == true)
            {
                if (comTeam.leaderCharacter != null)
                {
                    bossHp.gameObject.SetActive(true);
                    bossHp.Init(comTeam.leaderCharacter);
                }
                else
                {
                    CommonTools.LogError("Invalid battle seup info : There is no lader character.");
                }
            }
            else
            {
                if (comTeam.bosses.Count > 0)
                {
                    // foreach with break takes only the first entry of the bosses dictionary. With
                    // several bosses, only that one gets the gauge and, when use_boss is set, the
                    // intro.
                    foreach (var item in comTeam.bosses)
                    {
                        bossHp.gameObject.SetActive(true);
                        bossHp.Init(item.Value);
                        use_boss = true;
                        break;
                    }
                }
                else
                {
                    if (battleSetupInfo.winCondition.userWinDestoryBase && comTeam.mainMapObject != null)
                    {
                        bossHp.gameObject.SetActive(true);
                        bossHp.Init(comTeam.mainMapObject, true);
                    }
                    else if (battleSetupInfo.winCondition.comWinDestoryBase && userTeam.mainMapObject != null)
                    {
                        bossHp.gameObject.SetActive(true);
                        bossHp.Init(userTeam.mainMapObject, false);
                    }
                    else
                    {
                        raidBossHp.gameObject.SetActive(false);
                        bossHp.gameObject.SetActive(false);
                    }
                }
            }
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.RaidBossBattle)
        {
            foreach (var item in comTeam.bosses)
            {
                bossHp.gameObject.SetActive(false);
                raidBossHp.gameObject.SetActive(true);
                // The raid gauge starts from the raid info's maximum and current HP held in
                // UserDB, not from the boss object itself.
                raidBossHp.Init(item.Value.Bossinfo.name, UserDB.instance.bossRaidInfo.boss_max_hp, UserDB.instance.bossRaidInfo.boss_hp);
                break;
            }

            use_boss = true;
        }
        else
        {
            raidBossHp.gameObject.SetActive(false);
            bossHp.gameObject.SetActive(false);
        }

        if (use_boss)
        {
            StartCoroutine(BossDramaticComming());
        }
        else
        {
            StartGame();
        }
    }

    /// <summary>
    /// Locks camera input, waits for the first boss's DramaticIntroAction coroutine to finish, then
    /// unlocks. If comTeam.bosses is empty, the lock is set and released without waiting.
    /// </summary>
    public IEnumerator BossDramaticComming()
    {
        battleCamera.userControlLock = true;
        foreach (var item in comTeam.bosses)
        {
            yield return StartCoroutine(item.Value.DramaticIntroAction());
            break;
        }
        battleCamera.userControlLock = false;
        yield return null;
    }

    /// <summary>
    /// Creates the boss announcement effect under CommonUI/AnchorCenter and keeps it in
    /// bossComming, so StartGame can destroy it later.
    /// </summary>
    public void ShowBossComming(GameDB.BigBossInfo bossinfo)
    {
        bossComming = GameObject.Instantiate(Resources.Load("Prefabs/Effects/LeaderSkillEffect_Boss") as GameObject) as GameObject;
        var uiComming = bossComming.GetComponent<BigBossComming>();
        uiComming.Init(bossinfo);
        Transform cameraTransform = GameObject.Find("HUD/UI Camera").transform;
        Transform commonUI = cameraTransform.transform.Find("CommonUI/AnchorCenter");
        CommonTools.SetParent(commonUI.gameObject, bossComming);
    }

    // gameanimation start here.
    public void StartGame()
    {
        // Entry into the game flow after any boss intro. It first removes the announcement.
        // Preview modes then show the defence layout without a battle and clear spawn slots; all
        // other modes begin the first dramatic phase.
        if (bossComming != null)
        {
            Destroy(bossComming);
            bossComming = null;
        }
        if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP_Preview 
            || battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP_Rank_Event_Preview)
        {
            gameState = BattleSceneState.GamePVPPreview;
            battleUIManager.PreviewMode();
            _spawnSlotManager.RemoveSlots();
        }
        else
        {
            gameState = BattleSceneState.GameFirstDramatic;
            StartCoroutine(StartFirstDramatic());
        }
    }
    #endregion
    
    #region 배틀 초기 진입 화면에 대한 부분
    /// <summary>
    /// Picks the battle music, then goes straight to EndFirstDramatic if the turn limit is already
    /// exceeded. Otherwise it may show the boss warning and then tries the entry tutorial. When
    /// StartTutorial returns true, this coroutine does not call EndFirstDramatic itself. A giant
    /// boss id outside RaidBossBattle leaves the music unchanged.
    /// </summary>
    private IEnumerator StartFirstDramatic()
    {
        if (Application.loadedLevelName == "IntroMap01")
        {
            BGMPlayer.PlayBGM("bgm_raidboss");
        }
        else if (battleSetupInfo.giantBossId > 0)
        {
            if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.RaidBossBattle)
            {
                BGMPlayer.PlayBGM("bgm_raidboss");
            }
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower || battleSetupInfo.gameMode == BattleSetupInfo.GameMode.InfinityTower_PvP)
        {
            // Music starts only on round 0. Later rounds re-enter this coroutine through
            // PreStartGame and StartGame and keep the track that is already playing.
            if ((int)curRound == 0)
            {
                BGMPlayer.PlayInfinityTowerBattle();
            }
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            BGMPlayer.PlayGuildDungeonBattle();
        }
        else
        {
            BGMPlayer.PlayBattle();
        }

        // Since curTurn starts at 1, a turnLimit of 0 skips straight to the ready phase. PlayGame
        // then ends the battle by turnover.
        if (curTurn > battleSetupInfo.winCondition.turnLimit)
        {
            EndFirstDramatic();
            yield break;
        }

        if (battleSetupInfo.display_boss && comTeam.leaderCharacter != null)
        {
            int emyLeaderCharacterId = comTeam.leaderCharacter.originalCharacterId;

            GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(emyLeaderCharacterId);

            string bossText = GameDB.instance.GetBossText(characterInfo.character_original_id);

            yield return StartCoroutine(PlayBossWarning(bossText));

        }

        if (tutorialController != null)
        {
            bool canTutorial = false;

            if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE)
            {
                canTutorial = tutorialController.StartTutorial(pveBaseInfo.id);
            }
            else
            {
                canTutorial = tutorialController.StartTutorial(battleSetupInfo.mapID);
            }

            if(!canTutorial)
            {
                // 튜토리얼 매니져가 메세지를 받아서 NONE 으로 바꿔줍니다.
                EndFirstDramatic();
            }
        }
        else
        {
            EndFirstDramatic();
        }
    }

    /// <summary>
    /// Zooms out while saving the user's camera size, moves to the com leader at zoom rate 0.1, and
    /// shows the warning effect for 1.5 s plus the duration PlayBack returns. It then chases this
    /// controller's transform, restores the saved size and waits until that zoom ends. Callers must
    /// make sure comTeam.leaderCharacter exists.
    /// </summary>
    private IEnumerator PlayBossWarning(string desc)
    {
        yield return StartCoroutine(CameraZoomOut(true));

        yield return StartCoroutine(CameraZoomInCharacter(comTeam.leaderCharacter, 0.1f));

        GameObject uiCameraGameObject = GameObject.Find("HUD/UI Camera");
        GameObject effect = CommonTools.AddChild(uiCameraGameObject, Resources.Load("Prefabs/Effects/BossWarningEffect", typeof(GameObject)) as GameObject, true);
        BossWarningEffect warningEffect = effect.GetComponent<BossWarningEffect>();
        warningEffect.SetBoss(comTeam.leaderCharacter, desc);

        yield return new WaitForSeconds(1.5f);
        float duration = warningEffect.PlayBack();

        yield return new WaitForSeconds(duration);

        Destroy(effect);
        
        battleCamera.ChaseTransform(this.transform, true);
        battleCamera.PlaySavedCameraSizeZoom(0.3f);
        
        while (battleCamera.IsZoomPlaying == true)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Computes duration = (maxZoomOut / defaultZoom - 1) / 1.5, with 0 as the floor. With
    /// maxZoomOut 12 and defaultZoom 8 this is 0.5 / 1.5 ≈ 0.33 s. That is above the 0.2 s
    /// threshold, so the zoom plays, and an extra wait of min(0.33, 1) s follows. At 0.2 s or less
    /// no zoom plays, but the short wait still happens.
    /// </summary>
    private IEnumerator CameraZoomOut(bool saveCamera)
    {
        float duration = (battleCamera.maxZoomOut / battleCamera.defaultZoom) - 1;
        duration = Mathf.Max((duration / 1.5f), 0.0f);

        if (duration > 0.2f)
        {
            float userCameraSize = battleCamera.PlayCameraZoom(1, duration);
            
            if (saveCamera == true)
            {
                battleCamera.SetSavedCameraSize(userCameraSize);
            }

            while (battleCamera.IsZoomPlaying == true)
            {
                yield return 0;
            }
        }

        yield return new WaitForSeconds(Mathf.Min(duration, 1.0f));
    }

    /// <summary>
    /// A zoomRate of 0 returns to the saved camera size instead of zooming to a fixed rate. A null
    /// character only waits the one second.
    /// </summary>
    private IEnumerator CameraZoomInCharacter(Character who, float zoomRate)
    {
        if (who != null)
        {
            battleCamera.ChaseTransform(who.transform, true);

            if (zoomRate == 0)
            {
                battleCamera.PlaySavedCameraSizeZoom(0.3f);
            }
            else
            {
                battleCamera.PlayCameraZoom(zoomRate, 0.3f);
            }
        }

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Starts the game action.
    /// </summary>
    public void EndFirstDramatic() // "Shend An Action"
    {
        // Public so that code outside this class, such as the tutorial flow, can end the first
        // phase. It moves to GameReady and starts ReadyState.
        gameState = BattleSceneState.GameReady;
		ReadyGame();
    }

	void ReadyGame()
	{
		StartCoroutine(ReadyState());
	}
	
	/// <summary>
	/// Zooms out, returns to the first user character at the saved size, and shows "Ready" only on
	/// round 0. It then lets the UI manager open either the full ready screen (no extra rounds) or
	/// the round screen for curRound. It does not enter GamePlay; PlayGame does that.
	/// </summary>
	IEnumerator ReadyState()
	{
		yield return StartCoroutine(CameraZoomOut(false));
		
		yield return StartCoroutine(CameraZoomInCharacter(userTeam.GetFirstCharacter(), 0));
		
        if ((int)curRound == 0)
        {
            ShowReadySprite();
        }
        
        if (battleSetupInfo.lastRound == 0)
        {
            battleUIManager.ReadyGame();
        }
        else
        {
            battleUIManager.ReadyRound((int)curRound);
        }

        if (tutorialController != null)
		{
            tutorialController.ClearCheck(TutorialData.ClearCheckTiming.BattleReadyGame);
		}
	}

    /// <summary>
    /// Starts the first turn of a round. It shows the round indicator, applies map features,
    /// refreshes the UI, starts the user side and sends the map its start and turn events. The
    /// endless loop only keeps the coroutine alive; turns change through ChangeTurn, not here.
    /// </summary>
    IEnumerator GamePlayState()
    {
        // 라운드 표시
        CommonTools.SafeSetActive(battleRoundRoot, false);
        if (UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
        {
            mapZoomUI.SetActive(false);
        }
        else
        {
            mapZoomUI.SetActive(true);
        }
        
        // The round display appears only in multi-round battles. Round 0 plays the full animation;
        // later rounds show just the small indicator, because GameEndWaitState already played the
        // animation before loading them.
        if (battleSetupInfo.lastRound != 0)
        {
            if ((int)curRound == 0)
            {
                yield return StartCoroutine(ShowRoundStartSprite());
            }
            else
            {
                CommonTools.SafeSetActive(battleRoundRoot, true);
            }
        }

        userTeam.applyMapfeature();
        UIRefresh();
        UpdateUIAfterAttack();

        
        curAttackSide = TeamSide.UserTeam;
        userTeam.TurnStart();

        map.OnStartGame();
        map.TurnStart(curAttackSide);

        while (true)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Lets the battle finish playing out before showing the result. It waits for a tornado object,
    /// if any, to report finish, updates the PvE score on a user win, and waits until the acting
    /// team's controller leaves its character-action states before ending its control. After a 1.5
    /// s pause it branches. EndGame starts this coroutine by its name as a string, so renaming the
    /// method breaks that call.
    /// </summary>
    IEnumerator GameEndWaitState(TeamSide winTeam) // when game was over.
    {
		TornadoObj tornadoObj = GameObject.FindObjectOfType<TornadoObj>();
		// The loop ends when the tornado object is destroyed, which Unity's null comparison
		// reports as null, or when it reports finish; in the second case the camera also zooms out
		// first.
		while (tornadoObj)
		{
			if(tornadoObj != null && tornadoObj.finish)
			{
				instance.battleCamera.PlayCameraZoom(1, 0.3f);
				yield return new WaitForSeconds(1.0f);
				break;
			}
			yield return null;
		}
		if(TeamSide.UserTeam == winTeam && battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE)
		{
			battlePvEScore.PlayScoreCount(regionID, baseID, userTeam.score);
		}
		// moving object complete.
		TeamController tc = GetTurnTeam().teamController;
		if(GetTurnTeam().GetCharacterCount() > 0)
		{
			while(true)
			{
				if(tc.controlState != TeamController.ControlState.CharacterActionEnd && tc.controlState != TeamController.ControlState.CharacterAction)
				{
					GetTurnTeam().teamController.EndControl();
					break;
				}
				yield return null;
			}
		}
		
		yield return new WaitForSeconds(1.5f);

		// 라운드를 카운팅해야하는 경우 일단 잠깐 연출을 끝내지 않고 다음 라운드를 실행하기 전 까지 기다립니다.
		if ((int)curRound < battleSetupInfo.lastRound && gameResultWinTeam == TeamSide.UserTeam)
		{
			// Rounds continue only after a user win while curRound < lastRound. With three rounds
			// (lastRound 2), wins at rounds 0 and 1 advance to rounds 1 and 2, and a win at round
			// 2 goes on to the second dramatic phase.
			gameState = BattleSceneState.GameNextRound;
			curRound = (EncodedInt)((int)curRound + 1);
			yield return StartCoroutine(ShowRoundStartSprite());

			GameNextRoundState();
			yield break;
		}

		if(gameResultWinTeam == TeamSide.UserTeam)
        {
			gameState = BattleSceneState.GameSecondDramatic;
			StartSecondDramatic();
		}
        else
        {
			EndSecondDramatic();
		}
	}

	/// <summary>
	/// Only the Infinity Tower case exists, so other modes do nothing here. It ends the user's turn
	/// without starting the com turn, loads the next round's win flags and roster, rebuilds the com
	/// team with the new serials and aggression, shows its entrance, and restarts the flow with
	/// PreStartGame.
	/// </summary>
	void GameNextRoundState()
	{
        battleCamera.cantchangeChase = false;
		switch (battleSetupInfo.gameMode)
		{
			case BattleSetupInfo.GameMode.InfinityTower:				// 무한의탑, PVP에선 턴을 지킨다. 
				// If the round ended during the user's turn with CurTurnPoint below MaxTurnPoint,
				// curTurn advances by one, which lowers the remaining turns that UIRefresh shows.
				if (curAttackSide == TeamSide.UserTeam && userTeam.CurTurnPoint < userTeam.MaxTurnPoint)
					++curTurn;   // 이전 판이 고수라면 턴을 증가 시켜준다. 

				userTeam.TurnEndOnly();
				curAttackSide = TeamSide.ComTeam;
				LoadInfinityRoundInfo();

				comTeam.InitFromBattleSetupInfo(map, battleSetupInfo);
				comTeam.MaxTurnPoint = battleSetupInfo.comTeamTurnPoint;
				comTeam.aiAggression = battleSetupInfo.comTeamAiAggression;

				// 적팀 캐릭터를 연출하면서 등장시킨다. 
				ShowUpComTeamActors();
				PreStartGame();
				break;
		}
	}

	/// <summary>
	/// Each com character runs _ShowUpActor as its own coroutine, so all of them appear together,
	/// and a character destroyed mid-animation stops only its own animation.
	/// </summary>
	void ShowUpComTeamActors()
	{
		foreach (KeyValuePair<long, Character> item in comTeam.characters)
		{
			Character character = item.Value;
			character.StartCoroutine(_ShowUpActor(item.Value));
		}
	}

	/// <summary>
	/// Disables the Z sorter and plays the revival effect. Local Z then moves from -200 toward 0
	/// over five frames in steps of 40 (-200, -160, -120, -80, -40) and is finally set to exactly
	/// 0. ZOrder_Unsafe sorts once, and the sorter's earlier enabled state is restored.
	/// </summary>
	IEnumerator _ShowUpActor(Actor actor)
	{
		Transform xform = actor.transform;
		BattleObjectZSorter zsorter = actor.GetComponent<BattleObjectZSorter>();
		bool zsorterEnabled = zsorter.enabled;
		if (zsorterEnabled)
			zsorter.enabled = false;

		battleEffect.PlayEffectRevival(xform);

		float z_base = 0.0f;
		float z = z_base - 200.0f;

		int iteration = 5;
		float incrmentZ = -z / iteration;
		for (int i = 0; i < iteration; ++i)
		{
			CommonTools.SetLocalPosZ(xform, z);
			z += incrmentZ;
			yield return null;
		}
		CommonTools.SetLocalPosZ(xform, z_base);
		zsorter.ZOrder_Unsafe();

		if (zsorterEnabled)
			zsorter.enabled = true;
	}

    /// <summary>
    /// Shends the bye action.
    /// </summary>
    public void StartSecondDramatic() // "Shend Bye Action"
    {
        // Offers the victory tutorial, keyed by the negated PvE base id or map id, so it is
        // distinct from the entry tutorial keyed by the positive id. In PvE it runs only when the
        // base has no completion record yet. If no tutorial starts, the phase ends at once through
        // EndSecondDramatic.
        bool tutoStarted = false;

        if (tutorialController != null)
        {
            if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE)
            {
                if (UserDB.instance.GetPvECompletionInfo(baseID) == null)
                {
                    tutoStarted = tutorialController.StartTutorial(-pveBaseInfo.id);
                }
            }
            else
            {
                tutoStarted = tutorialController.StartTutorial(-battleSetupInfo.mapID);
            }
        }

        // 튜토리얼 매니져가 메세지를 받아서 NONE 으로 바꿔줍니다.
        if (!tutoStarted)
        {
            EndSecondDramatic();
        }
    }

    /// <summary>
    /// End the Shend Bye action.
    /// </summary>
    public void EndSecondDramatic()
    {
        // Dramatic mode loads levelAfterGameEnd when a previous level name is recorded, and
        // otherwise stays on the current screen. Every other mode enters GameEnd and starts
        // GameEndState by name with the stored winner.
        if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dramatic)
        {
            // 임시로 다른 화면으로 날려버림.
            if (!string.IsNullOrEmpty(CommonTools.LastLoadedLevelName))
            {
                CommonTools.LoadLevel(battleSetupInfo.levelAfterGameEnd);
            }
        }
        else
        {
            gameState = BattleSceneState.GameEnd;
            StartCoroutine("GameEndState", gameResultWinTeam);
        }
    }

    /// <summary>
    /// Restores normal time, leaves character-info mode if it is on, and opens the victory or
    /// defeat UI. The endless loop keeps the coroutine running while that UI is shown.
    /// </summary>
    IEnumerator GameEndState(TeamSide winTeam)
    {
        Time.timeScale = 1;
        if (isCharacterInfoShowMode)
        {
            ShowCharacterInfo();
        }

        if (winTeam == TeamSide.UserTeam)
        {
            battleUIManager.VictoryGame();
        }
        else
        {
            battleUIManager.DefeatGame();
        }

        yield return null;
        
        while (true)
        {
            yield return 0;
        }
    }
    #endregion

    #region data init
    /// <summary>
    /// Fills the battle setup info.
    /// </summary>
    void FillPvEBattleSetupInfo()
    {
        // Builds a PvE battle from the base chosen before the scene. Map, goal text, win
        // condition, leader index, enemy roster, turn points and AI aggression all come from the
        // PvE base row; the user roster comes from the current character slots, and the tower
        // lists stay empty.
        _useBattleSetupInfo = true;

        regionID = MemPlayerPrefs.instance.GetInt("selectedRegionID");
        baseID = MemPlayerPrefs.instance.GetInt("selectedBaseID");

        pveBaseInfo = GameDB.instance.GetPvEBaseInfo(baseID);

        battleSetupInfo.mapID = pveBaseInfo.mapID;
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.PvE;
        winConditionText = pveBaseInfo.winConditionText;
        WinCondition wc = new WinCondition();
        wc.userWinLeaderkill = pveBaseInfo.userWinLeaderkill;
        wc.userWinAllkill = pveBaseInfo.userWinAllkill;
        wc.userWinDestoryBase = pveBaseInfo.userWinDestoryBase;
        wc.comWinAllkill = pveBaseInfo.comWinAllkill;
        wc.comWinKillLeader = pveBaseInfo.comWinKillLeader;
        wc.comWinDestoryBase = pveBaseInfo.comWinDestoryBase;
        wc.turnLimit = pveBaseInfo.turnLimit;
        wc.turnoverWinTeam = (TeamSide)pveBaseInfo.turnoverWinTeam;
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.comTeamLeaderCharacterSrl = pveBaseInfo.leaderCharacterSpawnIndex;
        // new List copies the slot serials, so later edits to battleSetupInfo do not change the
        // list the slot info came from.
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());
        battleSetupInfo.comTeamCharacterSerials = ListHelper.ToLongList(pveBaseInfo.GetAllSpawnObjects());
        battleSetupInfo.comTeamTurnPoint = pveBaseInfo.enemyTurnPoint;
        battleSetupInfo.comTeamAiAggression = pveBaseInfo.aiAggression;
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();

        battleSetupInfo.display_boss = (pveBaseInfo.boss_display != 0);
    }

    /// <summary>
    /// Fixed PvP rules: either side wins by killing all enemies or destroying the base, leader
    /// kills do not count, the limit is 10 turns, and the com team wins on turnover. The map comes
    /// from the active ranking event when it is valid, otherwise from the opponent's base id. The
    /// opponent roster, towers and mercenary come from values saved before the scene.
    /// </summary>
    void FillPvPBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        int baseId = MemPlayerPrefs.instance.GetInt("PVPOppUserBaseID");

        if (UserDB.instance.IsValidPvpRankingEvent())
        {
            battleSetupInfo.mapID = UserDB.instance.pvpRankingEvent.mapId;
        }
        else
        {
            battleSetupInfo.mapID = PVPWarMainScene.GetMapID(baseId);
        }
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.PvP;
        WinCondition wc = new WinCondition();
        wc.userWinAllkill = true;
        wc.userWinLeaderkill = false;
        wc.userWinDestoryBase = true;
        wc.comWinAllkill = true;
        wc.comWinKillLeader = false;
        wc.comWinDestoryBase = true;
        wc.turnLimit = 10;
        wc.turnoverWinTeam = TeamSide.ComTeam;
        winConditionText = Localization.Localize("BATTLE_WINCONDITION_DEFAULT");
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());
        // Read with as, so a stored value of another type becomes null. The list needs at least
        // one serial: the first one becomes the leader and the count becomes the com turn points.
        battleSetupInfo.comTeamCharacterSerials = MemPlayerPrefs.instance.GetObject("PvPOppUserSlotInfo") as List<long>;
        battleSetupInfo.comTeamLeaderCharacterSrl = battleSetupInfo.comTeamCharacterSerials[0];
        battleSetupInfo.comTeamTurnPoint = battleSetupInfo.comTeamCharacterSerials.Count;
        battleSetupInfo.comTeamAiAggression = AIAggression.Offensive;      // 고수 
        battleSetupInfo.comTeam_defensetower_level_list = MemPlayerPrefs.instance.GetObject("PvPOppUserDefenseTowerLevel") as List<int>;
        battleSetupInfo.comTeam_defensetower_durability_list = MemPlayerPrefs.instance.GetObject("PvPOppUserDefenseTowerDurability") as List<int>;

        int mpvp = MemPlayerPrefs.instance.GetInt("PvPOppUserMercenary");
        battleSetupInfo.mercenary = GameDB.instance.GetPVPMercenaryInfo(mpvp);
    }

    /// <summary>
    /// Close callback of the PvP opponent panel. It shows the versus banner when an opponent name
    /// was saved, then continues startup with _LazyStart. The bool argument is not read.
    /// </summary>
    public void OnCloseAdventurerUi(bool obj)
    {
        string name = MemPlayerPrefs.instance.GetString("PvPOppUserName", string.Empty);
        if (string.IsNullOrEmpty(name) == false)
        {
            battleUserUi.Show(UserDB.instance.nick, name);
        }

        _LazyStart();
    }

    /// <summary>
    /// Preview of the user's own defence: the user side holds the defence unit, the com side is
    /// empty, and towers and mercenary come from the user's PvP building info. The WinCondition
    /// keeps its defaults; StartGame keeps preview modes in GamePVPPreview.
    /// </summary>
    void FillPvPPreviewBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        battleSetupInfo.mapID = PVPWarMainScene.GetMapID(UserDB.instance.pvpWarBuildingInfo.myBaseID);
        CommonTools.Log(battleSetupInfo.mapID);
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.PvP_Preview;
        WinCondition wc = new WinCondition();
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo(UserDB.instance.defenseUnit));
        battleSetupInfo.comTeamCharacterSerials = new List<long>();     // 데이타 없음.
        battleSetupInfo.comTeamLeaderCharacterSrl = 0; // 데이타 없음.
        battleSetupInfo.comTeamTurnPoint = 0; // 데이타 없음.
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>(UserDB.instance.pvpWarBuildingInfo.defense_tower_level);
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>(UserDB.instance.pvpWarBuildingInfo.defense_tower_durability);

        battleSetupInfo.mercenary = GameDB.instance.GetPVPMercenaryInfo(UserDB.instance.pvpWarBuildingInfo.mercenary);
    }

    /// <summary>
    /// Same shape as the PvE filler but reads the maze base row, using only selectedBaseID, so
    /// regionID is not set.
    /// </summary>
    void FillMazeBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        baseID = MemPlayerPrefs.instance.GetInt("selectedBaseID");

        _gameMazeBase = GameDB.instance.GetMazeBase(baseID);

        battleSetupInfo.mapID = _gameMazeBase.mapID;
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.Maze;
        winConditionText = _gameMazeBase.winConditionText;
        WinCondition wc = new WinCondition();
        wc.userWinAllkill = _gameMazeBase.userWinAllkill;
        wc.userWinLeaderkill = _gameMazeBase.userWinLeaderkill;
        wc.userWinDestoryBase = _gameMazeBase.userWinDestoryBase;
        wc.comWinAllkill = _gameMazeBase.comWinAllkill;
        wc.comWinKillLeader = _gameMazeBase.comWinKillLeader;
        wc.comWinDestoryBase = _gameMazeBase.comWinDestoryBase;
        wc.turnLimit = _gameMazeBase.turnLimit;
        wc.turnoverWinTeam = (TeamSide)_gameMazeBase.turnoverWinTeam;
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.comTeamLeaderCharacterSrl = _gameMazeBase.leaderCharacterSpawnIndex;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());
        battleSetupInfo.comTeamCharacterSerials = new List<long>(_gameMazeBase.GetAllSpawnObjects());
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();
        battleSetupInfo.comTeamTurnPoint = _gameMazeBase.enemyTurnPoint;
        battleSetupInfo.comTeamAiAggression = _gameMazeBase.aiAggression;
    }

    /// <summary>
    /// Like PvP, but killing the user's leader also wins for the com side, and there are no towers
    /// or mercenary. A negative saved base id makes the battle use the map of the user's own base.
    /// </summary>
    void FillFriendBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        int baseId = MemPlayerPrefs.instance.GetInt("PVPOppUserBaseID");
        
        if (baseId < 0)
        {
            battleSetupInfo.mapID = PVPWarMainScene.GetMapID(UserDB.instance.pvpWarBuildingInfo.myBaseID);
        }
        else
        {
            battleSetupInfo.mapID = PVPWarMainScene.GetMapID(baseId);
        }
        
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.FriendBattle;
        WinCondition wc = new WinCondition();
        wc.userWinAllkill = true;
        wc.userWinLeaderkill = false;
        wc.userWinDestoryBase = true;
        wc.comWinAllkill = true;
        wc.comWinKillLeader = true;
        wc.comWinDestoryBase = true;
        wc.turnLimit = 10;
        wc.turnoverWinTeam = TeamSide.ComTeam;
        winConditionText = Localization.Localize("BATTLE_WINCONDITION_DEFAULT");
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());
        battleSetupInfo.comTeamCharacterSerials = MemPlayerPrefs.instance.GetObject("PvPOppUserSlotInfo") as List<long>;
        battleSetupInfo.comTeamLeaderCharacterSrl = battleSetupInfo.comTeamCharacterSerials[0];
        battleSetupInfo.comTeamTurnPoint = battleSetupInfo.comTeamCharacterSerials.Count;
        battleSetupInfo.comTeamAiAggression = AIAggression.Offensive;

        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();
    }

    /// <summary>
    /// Dungeon battle built from the stage row keyed by region and base id. The boss warning
    /// follows the row's boss_display flag.
    /// </summary>
    void FillDungeonBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        regionID = MemPlayerPrefs.instance.GetInt("selectedRegionID");
        baseID = MemPlayerPrefs.instance.GetInt("selectedBaseID");

        GameDB.DungeonStageInfo info = GameDB.instance.GetDungeonStageInfo(regionID, baseID);

        battleSetupInfo.mapID = info.map_id;
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.Dungeon;
        winConditionText = info.win_condition_text;
        WinCondition wc = new WinCondition();
        wc.userWinAllkill = info.user_win_allkill;
        wc.userWinLeaderkill = info.user_win_kill_leader;
        wc.userWinDestoryBase = info.user_win_destroy_base;
        wc.comWinAllkill = info.com_win_allkill;
        wc.comWinKillLeader = info.com_win_kill_leader;
        wc.comWinDestoryBase = info.com_win_destroy_base;
        wc.turnLimit = info.turn_limit;
        wc.turnoverWinTeam = (TeamSide)info.turnover_win_team;
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.comTeamLeaderCharacterSrl = info.leader_index;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());
        battleSetupInfo.comTeamCharacterSerials = ListHelper.ToLongList(info.spawn_object_srl);
        battleSetupInfo.comTeamTurnPoint = info.enemy_turn_point;
        battleSetupInfo.comTeamAiAggression = info.ai_aggression;
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();

        battleSetupInfo.display_boss = (info.boss_display != 0);
    }

    /// <summary>
    /// The boss id in the raid info selects a giant boss row, whose battle_id selects the battle
    /// setup row. Leader kill is forced off, and giantBossId is set; StartFirstDramatic uses it to
    /// choose the raid music and BattleGiveUp uses it for the com power.
    /// </summary>
    void FillRaidBossBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        GameDB.BigBossInfo bossInfo = GameDB.instance.GetGiantBossInfo(UserDB.instance.bossRaidInfo.boss_id);
        GameDB.BattleSetupInfo info = GameDB.instance.GetBattleSetupInfo(bossInfo.battle_id);

        battleSetupInfo.mapID = info.map_id;
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.RaidBossBattle;
        winConditionText = info.win_condition_text;
        WinCondition wc = new WinCondition();
        wc.userWinAllkill = info.user_win_allkill;
        wc.userWinDestoryBase = info.user_win_destroy_base;
        wc.comWinAllkill = info.com_win_allkill;
        wc.comWinKillLeader = info.com_win_kill_leader;
        wc.comWinDestoryBase = info.com_win_destroy_base;
        wc.turnLimit = info.turn_limit;
        wc.turnoverWinTeam = (TeamSide)info.turnover_win_team;
        wc.userWinLeaderkill = false;
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.comTeamLeaderCharacterSrl = info.leader_index;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());
        battleSetupInfo.comTeamCharacterSerials = ListHelper.ToLongList(info.spawn_object_srl);
        battleSetupInfo.giantBossId = UserDB.instance.bossRaidInfo.boss_id;
        battleSetupInfo.comTeamTurnPoint = info.enemy_turn_point;
        battleSetupInfo.comTeamAiAggression = info.ai_aggression;
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();
    }

    /// <summary>
    /// Combines the PvE base row (map, goal text, turnover side, roster, turn points) with the
    /// event dungeon entry saved under "eventDungeonSRL" (leader-kill flag, turn limit and boss).
    /// The boss warning is shown only when a leader kill wins.
    /// </summary>
    void FillEventDungeonBattleSetupInfo()
    {
        _useBattleSetupInfo = true;
        regionID = MemPlayerPrefs.instance.GetInt("selectedRegionID");
        baseID = MemPlayerPrefs.instance.GetInt("selectedBaseID");

        long eventDungeonSRL = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
        UserDB.EventDungeonInfo dungeonInfo = UserDB.instance.GetEventDungeon(eventDungeonSRL);

        // 보스 등장.
        pveBaseInfo = GameDB.instance.GetPvEBaseInfo(baseID);
        battleSetupInfo.mapID = pveBaseInfo.mapID;
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.EventDungeon;
        winConditionText = pveBaseInfo.winConditionText;

        // 승리 조건.
        WinCondition wc = new WinCondition();
        wc.userWinLeaderkill = dungeonInfo.user_win_kill_leader;
        wc.userWinAllkill = true;
        wc.userWinDestoryBase = false;
        wc.comWinAllkill = true;
        wc.comWinKillLeader = false;
        wc.comWinDestoryBase = false;
        wc.turnLimit = dungeonInfo.turn_limit;
        wc.turnoverWinTeam = (TeamSide)pveBaseInfo.turnoverWinTeam;
        battleSetupInfo.winCondition = wc;

        // 유저.
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());

        // 적군.
        battleSetupInfo.comTeamLeaderCharacterSrl = 0;
        battleSetupInfo.comTeamCharacterSerials = ListHelper.ToLongList(pveBaseInfo.GetAllSpawnObjects());
        // The first spawn serial is replaced by the event boss's character id, so the PvE base
        // must list at least one spawn object.
        battleSetupInfo.comTeamCharacterSerials[0] = dungeonInfo.bossmonster_characterId;
        battleSetupInfo.comTeamTurnPoint = pveBaseInfo.enemyTurnPoint;
        battleSetupInfo.comTeamAiAggression = pveBaseInfo.aiAggression;
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();

        battleSetupInfo.display_boss = battleSetupInfo.winCondition.userWinLeaderkill;
    }

    /// <summary>
    /// Guild dungeon battle built from the guild dungeon row for the selected base id. baseID is
    /// also copied into battleSetupInfo for later use.
    /// </summary>
    void FillGuildDungeonBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        baseID = MemPlayerPrefs.instance.GetInt("selectedBaseID");

        GameDB.GuildDungeonInfo info = GameDB.instance.GetGuildDungeonInfo(baseID);

        battleSetupInfo.mapID = info.map_id;
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.GuildDungeon;
        battleSetupInfo.baseID = baseID;
        winConditionText = info.win_condition_text;

        // 승리 조건.
        WinCondition wc = new WinCondition();
        wc.userWinAllkill = info.user_win_all_kill;
        wc.userWinLeaderkill = info.user_win_leader_kill;
        wc.userWinDestoryBase = info.user_win_destory_base;
        wc.comWinAllkill = info.com_win_all_kill;
        wc.comWinKillLeader = info.com_win_kill_leader;
        wc.comWinDestoryBase = info.com_win_destory_base;
        wc.turnLimit = info.turn_limit;
        wc.turnoverWinTeam = (TeamSide)info.turnover_win_team;
        battleSetupInfo.winCondition = wc;

        battleSetupInfo.comTeamLeaderCharacterSrl = info.leader_index;
        // The user roster comes from the guild dungeon slot list instead of the normal character
        // slots.
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.guildDungeonCharacterSlot);
        battleSetupInfo.comTeamCharacterSerials = ListHelper.ToLongList(info._spawn_object_Id_List);
        battleSetupInfo.comTeamTurnPoint = info.enemy_turn_point;
        battleSetupInfo.comTeamAiAggression = info.ai_aggression;
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();

        battleSetupInfo.display_boss = battleSetupInfo.winCondition.userWinLeaderkill;
    }

    /// <summary>
    /// The saved base id indexes infinityTowerInfo directly. lastRound is the number of rounds
    /// minus one, so three entries give lastRound 2 and rounds 0, 1 and 2. The turn limit and enemy
    /// turn points are set once per floor, while LoadInfinityRoundInfo fills the per-round parts
    /// for curRound, which Awake has just reset to 0.
    /// </summary>
    void FillInfinityTowerBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        int baseId = MemPlayerPrefs.instance.GetInt("selectedBaseID");
        baseID = baseId;

        int levelIndex = baseId;
        battleSetupInfo.winCondition = new WinCondition();

        var levelInfo = GameDB.instance.infinityTowerInfo[levelIndex];

        battleSetupInfo.baseID = baseId;
        battleSetupInfo.mapID = levelInfo.map_id;
        battleSetupInfo.winCondition.turnLimit = levelInfo.turn_limit;
        battleSetupInfo.comTeamTurnPoint = levelInfo.enemy_turn_point;
        // 현재 round 는 배틀 status 에서 넘어온다. 
        battleSetupInfo.lastRound = levelInfo.round_list.Length - 1;

        battleSetupInfo.revival_remained_turn_min = levelInfo.revival_turn_limit;

        LoadInfinityRoundInfo();

        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.InfinityTower;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());

        battleSetupInfo.winCondition.turnoverWinTeam = TeamSide.ComTeam;

        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();
    }

    /// <summary>
    /// Overwrites the round-specific parts of battleSetupInfo for the current curRound: the six win
    /// flags (turn limit and turnover side stay as they are), the com roster, leader and AI
    /// aggression, plus the default goal text and the boss-warning flag. It is called by the floor
    /// filler and again by GameNextRoundState after curRound has been increased.
    /// </summary>
    void LoadInfinityRoundInfo()
    {
        var stageInfo = GameDB.instance.infinityTowerInfo[battleSetupInfo.baseID];

        int index = (int)curRound;
        GameDB.GameInfinityTowerRoundInfo info = stageInfo.round_list[index];
        // 턴 갯수는 전투에 들어오는 기본 정보로 이미 처리가 되서 넘어온 상태입니다. 
        // win condition 에 들어가는 부분을 재정의 해줍니다. 각 라운드마다 설정된 값으로 설정합니다. 
        WinCondition wc = battleSetupInfo.winCondition;
        wc.userWinAllkill = info.userWinAllkill;
        wc.userWinLeaderkill = info.userWinLeaderkill;
        wc.userWinDestoryBase = info.userWinDestoryBase;
        wc.comWinAllkill = info.comWinAllkill;
        wc.comWinKillLeader = info.comWinKillLeader;
        wc.comWinDestoryBase = info.comWinDestroyBase;

        battleSetupInfo.comTeamCharacterSerials = info.CloneSpawnObjectSerials();
        battleSetupInfo.comTeamLeaderCharacterSrl = info.leader_index;
        battleSetupInfo.comTeamAiAggression = info.aiAggression;

        // 무한의 탑 경우 MEMO, INFOTXT 값을 넣어주는 곳이 없어서 기본 승리조건을 UI 에 설정해 줍니다. 
        winConditionText = Localization.Localize("BATTLE_WINCONDITION_DEFAULT");
        battleSetupInfo.display_boss = battleSetupInfo.winCondition.userWinLeaderkill;
    }

    /// <summary>
    /// Uses the floor's map and turn limit, but takes the com roster from the adventurer saved
    /// under "INFINITY_TOWER_ADVENTURE_BATTLE", with its first slot as leader. The battle has a
    /// single round, no revival turn bonus or minimum, and PvP-style win rules. The versus banner
    /// is shown here, after Awake's Hide.
    /// </summary>
    void FillInfinityTowerPvpBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        int baseId = MemPlayerPrefs.instance.GetInt("selectedBaseID");
        baseID = baseId;

        int levelIndex = baseId;
        var levelInfo = GameDB.instance.infinityTowerInfo[levelIndex];

        InfinityTowerAdventurerUi.AdventurerBattleInfo adventurer = MemPlayerPrefs.instance.GetObject<InfinityTowerAdventurerUi.AdventurerBattleInfo>("INFINITY_TOWER_ADVENTURE_BATTLE");

        battleSetupInfo.winCondition = new WinCondition();

        battleSetupInfo.baseID = baseId;
        battleSetupInfo.mapID = levelInfo.map_id;
        battleSetupInfo.winCondition.turnLimit = levelInfo.turn_limit;
        battleSetupInfo.comTeamTurnPoint = levelInfo.enemy_turn_point;
        battleSetupInfo.lastRound = 0;
        battleSetupInfo.revival_remained_turn_min = 0;
            // 기사단 대전은 PVP 라서 부활속도까기 계산이 없어야함 
        battleSetupInfo.revival_turn_bonus = 0;

        battleSetupInfo.comTeamCharacterSerials = adventurer.slots;
        battleSetupInfo.comTeamLeaderCharacterSrl = adventurer.slots[0]; // base 에서 따온다.
        {
            WinCondition wc = battleSetupInfo.winCondition;
            wc.userWinAllkill = true;
            wc.userWinLeaderkill = false;
            wc.userWinDestoryBase = true;
            wc.comWinAllkill = true;
            wc.comWinKillLeader = false;
            wc.comWinDestoryBase = true;
            wc.turnoverWinTeam = TeamSide.ComTeam;
        }

        battleSetupInfo.comTeamAiAggression = AIAggression.Offensive;

        // 무한의 탑 경우 MEMO, INFOTXT 값을 넣어주는 곳이 없어서 기본 승리조건을 UI 에 설정해 줍니다. 
        winConditionText = Localization.Localize("BATTLE_WINCONDITION_DEFAULT");

        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.InfinityTower_PvP;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo());

        battleSetupInfo.winCondition.turnoverWinTeam = TeamSide.ComTeam;

        battleSetupInfo.comTeam_defensetower_level_list = new List<int>();
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();

        battleUserUi.Show(UserDB.instance.nick, adventurer.name);
    }

    /// <summary>
    /// Picks the map from the running ranking event, else from the next announced event when its
    /// serial is positive, else from the user's own base. The rest matches the plain defence
    /// preview.
    /// </summary>
    void FillPvPRankEventPreviewBattleSetupInfo()
    {
        _useBattleSetupInfo = true;

        if (UserDB.instance.IsValidPvpRankingEvent())
        {
            battleSetupInfo.mapID = UserDB.instance.pvpRankingEvent.mapId;
        }
        else if (UserDB.instance.pvpNextRankingEvent.eventSrl > 0)
        {
            battleSetupInfo.mapID = UserDB.instance.pvpNextRankingEvent.mapId;
        }
        else
        {
            battleSetupInfo.mapID = PVPWarMainScene.GetMapID(UserDB.instance.pvpWarBuildingInfo.myBaseID);
        }
        CommonTools.Log(battleSetupInfo.mapID);
        battleSetupInfo.gameMode = BattleSetupInfo.GameMode.PvP_Rank_Event_Preview;
        WinCondition wc = new WinCondition();
        battleSetupInfo.winCondition = wc;
        battleSetupInfo.userTeamCharacterSerials = new List<long>(UserDB.instance.GetCharacterSlotInfo(UserDB.instance.defenseUnit));
        battleSetupInfo.comTeamCharacterSerials = new List<long>();     // 데이타 없음.
        battleSetupInfo.comTeamLeaderCharacterSrl = 0; // 데이타 없음.
        battleSetupInfo.comTeamTurnPoint = 0; // 데이타 없음.
        battleSetupInfo.comTeam_defensetower_level_list = new List<int>(UserDB.instance.pvpWarBuildingInfo.defense_tower_level);
        battleSetupInfo.comTeam_defensetower_durability_list = new List<int>(UserDB.instance.pvpWarBuildingInfo.defense_tower_durability);

        battleSetupInfo.mercenary = GameDB.instance.GetPVPMercenaryInfo(UserDB.instance.pvpWarBuildingInfo.mercenary);
    }

    #endregion

    #region init helper
    /// <summary>
    /// Set whether this instanced use physics system by ignoring physics collision between defalut layers.
    /// </summary>
    /// <param name="active">active</param>
    public void SetActivePhysics(bool active)
    {
        // With active false, objects on the Default layer ignore collisions with each other; true
        // restores those collisions. InitFromBattleSetupInfo turns them off while the teams are
        // placed, and PlayGame turns them back on.
        int collisionLayer = LayerMask.NameToLayer("Default");
        Physics.IgnoreLayerCollision(collisionLayer, collisionLayer, active == false);
    }

    /// <summary>
    /// Loads the map scene.
    /// </summary>
    /// <param name="mapId">Map identifier.</param>
    public void LoadMapScene(int mapId)
    {
        // Builds the asset name from the map row: "Level01" becomes "Map1" and "LevelSP1" becomes
        // "MapSP1". It loads that asset through the asset bundle manager, instantiates it as map
        // and sets mapType. A non-empty camera_effect is played on the battle camera.
        GameDB.MapInfo info = GameDB.instance.GetMapInfo(mapId);
        string prefabName = info.prefab;

        prefabName = prefabName.Replace("Level0", "Map");
        prefabName = prefabName.Replace("LevelSP", "MapSP");

        GameObject objMapPrefab = AssetBundleManager.instance.LoadMapAsset(prefabName) as GameObject;
        map = (GameObject.Instantiate(objMapPrefab) as GameObject).GetComponent<Map>();
        objMapPrefab.name = prefabName;
        mapType = (MapType)info.maptype;

        if (info.camera_effect != string.Empty)
        {
            EffectManager.PlayFxEffect(info.camera_effect, battleCamera.transform, new Vector3(0, 0, 0), false, 5.0f, FxEffectPriority.Normal);
        }
    }

    /// <summary>
    /// Inits from battle setup info.
    /// </summary>
    /// <param name="bsi">Bsi.</param>
    public void InitFromBattleSetupInfo(BattleSetupInfo bsi)
    {
        // add slot
        int comTeamSpawnSlotCount = map.comTeamSpawnSlotCount;
        // Registers every com spawn slot the map defines, with no image attached yet. PlayGame
        // removes them all when play begins.
        for (int i = 0; i < comTeamSpawnSlotCount; ++i)
        {
            BattleController.instance.spawnSlotManager.AddComTeamSpawnSlot(map.GetComTeamSpawnSlot(i), null);
        }
        SetActivePhysics(false);

        // Teams are found by tag, so the scene needs objects tagged UserTeam, ComTeam and
        // NeutralTeam. The user's turn points equal its character count; the com side's come from
        // the setup info.
        userTeam = GameObject.FindGameObjectWithTag("UserTeam").GetComponent<Team>();
        userTeam.SetSide(TeamSide.UserTeam);
        userTeam.InitFromBattleSetupInfo(map, bsi);
        userTeam.MaxTurnPoint = userTeam.characters.Count;

        comTeam = GameObject.FindGameObjectWithTag("ComTeam").GetComponent<Team>();
        comTeam.SetSide(TeamSide.ComTeam);
        comTeam.InitFromBattleSetupInfo(map, bsi);
        comTeam.MaxTurnPoint = bsi.comTeamTurnPoint;
        comTeam.aiAggression = bsi.comTeamAiAggression;

		neutralTeam = GameObject.FindGameObjectWithTag("NeutralTeam").GetComponent<Team>();
		neutralTeam.SetSide(TeamSide.NeutralTeam);
		neutralTeam.InitFromBattleSetupInfo(map, bsi);
        
        // Each character's facing is set from the horizontal distance to the first character of
        // the other team. If that team has no first character, the characters keep their current
        // facing.
        foreach (Character eachCharacter in userTeam.characters.Values)		// 유저 캐릭터들 Direction 지정해줌
        {
			if (comTeam.GetFirstCharacter())
			{
				float deltaPosition = comTeam.GetFirstCharacter().centerPos.x - eachCharacter.centerPos.x;
				eachCharacter.SetCharacterHDirection(deltaPosition);
			}
		}
		
		foreach (Character eachCharacter in comTeam.characters.Values)		// 컴 캐릭터들 Direction 지정해줌
		{
			if (userTeam.GetFirstCharacter())
			{
				float deltaPosition = userTeam.GetFirstCharacter().centerPos.x - eachCharacter.centerPos.x;
				eachCharacter.SetCharacterHDirection(deltaPosition);
			}
		}
    }

    /// <summary>
    /// Inits from scene hierarchy.
    /// </summary>
    public void InitFromSceneHierarchy()
    {
        // Fallback when no setup info was filled. The map and teams already exist in the scene,
        // are found by tag, and are initialised with the inspector values of battleSetupInfo.
        map = GameObject.FindGameObjectWithTag("Map").GetComponent<Map>();

        userTeam = GameObject.FindGameObjectWithTag("UserTeam").GetComponent<Team>();
        userTeam.SetSide(TeamSide.UserTeam);
        userTeam.InitFromSceneHierarchyWithBsi(map, battleSetupInfo);
        userTeam.MaxTurnPoint = userTeam.characters.Count;

        comTeam = GameObject.FindGameObjectWithTag("ComTeam").GetComponent<Team>();
        comTeam.SetSide(TeamSide.ComTeam);
        comTeam.InitFromSceneHierarchyWithBsi(map, battleSetupInfo);
        comTeam.MaxTurnPoint = battleSetupInfo.comTeamTurnPoint;
        comTeam.aiAggression = battleSetupInfo.comTeamAiAggression;

		neutralTeam = GameObject.FindGameObjectWithTag("NeutralTeam").GetComponent<Team>();
		neutralTeam.SetSide(TeamSide.NeutralTeam);
		neutralTeam.InitFromSceneHierarchyWithBsi(map, battleSetupInfo);
    }
    #endregion

	#region battle controll
	/// <summary>
	/// Tells the tutorial, if one exists, that the user started moving a unit.
	/// </summary>
	public void OnUnitMoveStart()
	{
		if (tutorialController != null)
		{
            tutorialController.ClearCheck(TutorialData.ClearCheckTiming.BattleUserCharacterMoveStart);
		}
	}

	public void OnUserTurnStartControll()
	{
		// TurnStart triggers are matched on the turn number, so a trigger with triggerValue 3
		// fires when the user's third turn starts. Passing null as the object lets triggers bound
		// to any object match.
		ExecuteTriggerAction(BattleTrigger.TriggerType.TurnStart, null, curTurn);
	}
    
    /// <summary>
    /// Continue the game.
    /// </summary>
    public void PlayGame()
    {
        // Leaves the ready or revival screen and starts play. If the turn limit is already passed,
        // it enters GamePlay only so that CheckGameEnd, which ignores other states, ends the
        // battle by turnover. Otherwise it reapplies the speed setting, clears the spawn slots,
        // notifies the tutorial, UI and com team, restores Default-layer collisions and starts
        // GamePlayState.
        if (curTurn > battleSetupInfo.winCondition.turnLimit)
        {
            isEndGame = false;
            gameState = BattleSceneState.GamePlay;
            CheckGameEnd();
            return;
        }

        ResetSpeedUp();

        isEndGame = false;

        _spawnSlotManager.RemoveSlots();

        if(tutorialController != null)
        {
            tutorialController.ClearCheck(TutorialData.ClearCheckTiming.BattlePlayGame);
        }
        battleUIManager.PlayGame();
        comTeam.OnPlayGame();
        leaderSkillUI.ShowLeaderSkillButton(true);

        // off collision map objects.
        SetActivePhysics(true);

        gameState = BattleSceneState.GamePlay;
        StartCoroutine(GamePlayState());
    }

    private void ResetSpeedUp()
    {
        // Reapplies the saved speed toggle when play starts. If the balance value
        // "battle_speed_up_menu_lock_until_clear" is non-zero, the fast speed is kept only when
        // _CheckClearLevel finds the current stage cleared; otherwise TurnSpeedUp(false) writes
        // the preference back to 0.
        bool speedUp = PlayerPrefsWrapper.GetInt("toggleSpeed", 0) == 1;
        if(speedUp && GameDB.instance.GetBalanceSettingValue("battle_speed_up_menu_lock_until_clear") != 0)
        {
            speedUp = _CheckClearLevel();
        }

        if(speedUp)
        {
            Time.timeScale = fastTimeScale;
            TurnSpeedUp(true);
        }
        else
        {
            Time.timeScale = userTimeScale;
            TurnSpeedUp(false);
        }
    }

    /// <summary>
    /// Returns true only for PvE, Dungeon and InfinityTower stages that have already been cleared.
    /// Any other mode, or a missing saved id, returns false.
    /// </summary>
    private bool _CheckClearLevel()
    {
        switch(battleSetupInfo.gameMode)
        {
            case BattleSetupInfo.GameMode.PvE:
                {
                    int base_id = MemPlayerPrefs.instance.GetInt("selectedBaseID", -1);
                    if(base_id == -1)
                    {
                        return false;
                    }

                    UserDB.UserPvECompletionInfo clearInfo = UserDB.instance.GetPvECompletionInfo(base_id);
                    if(clearInfo == null)
                    { 
                        return false; 
                    }
                }
                break;

            case BattleSetupInfo.GameMode.Dungeon:
                {
                    int region_id = MemPlayerPrefs.instance.GetInt("selectedRegionID", int.MinValue);
                    if(region_id == int.MinValue)
                    {
                        return false;
                    }

                    // Region N maps to bit N - 1 of the cleared masks. For region 3 the mask is 1u
                    // << 2 = 4, and shifting back leaves 1 when that bit is set. Either the
                    // all-time mask or today's mask counts.
                    uint check = (UserDB.instance.dungeonInfo.cleared_dungeon & (1u << (region_id - 1))) >> (region_id - 1);
                    uint check_today = (UserDB.instance.dungeonInfo.today_clear_dungeon & (1u << (region_id - 1))) >> (region_id - 1);

                    if(check == 1 || check_today == 1)
                    {
                        // continue
                    }
                    else
                    {
                        return false;
                    }
                }
                break;

            case BattleSetupInfo.GameMode.InfinityTower:
                {
                    int base_id = MemPlayerPrefs.instance.GetInt("selectedBaseID", -1);
                    int clearLv = MemPlayerPrefs.instance.GetInt("infinityTower_clearLevel", -1);

                    if(base_id == -1 || clearLv == -1)
                    {
                        return false;
                    }

                    // Floors up to the saved clear level count as cleared: base 5 with clear level
                    // 5 passes, base 6 does not.
                    if(base_id > clearLv)
                    {
                        return false;
                    }
                }
                break;

            default:
                return false;       // 여기 들어오면 안됨.
        }

        return true;
    }

	/// <summary>
	/// Revives both teams, counts the revival, rewinds the turn counter with GetRevivalTurn, and
	/// restarts play from the user's side through PlayGame.
	/// </summary>
	public void RevivalGame()
    {
        userTeam.RevivalAllCharacter();
        comTeam.RevivalAllCharacter();

        // 코인을 소비하고 부활하면 +1
        resurrectionNum++;

        curTurn = GetRevivalTurn();

        UIRefresh();

        curAttackSide = TeamSide.UserTeam;
        PlayGame();
    }

	/// <summary>
	/// Turn at which play resumes after a revival: curTurn minus revival_turn_bonus, clamped to [1,
	/// turnLimit - revival_remained_turn_min]. With turn 11, bonus 3, limit 10 and minimum 2, the
	/// result is 8 within [1, 8], so UIRefresh shows 3 turns left. With bonus 0 it would be 11,
	/// clamped to 8.
	/// </summary>
	public int GetRevivalTurn()
    {
        int value = curTurn;
        value -= battleSetupInfo.revival_turn_bonus;
        value = Mathf.Clamp(value, 1, battleSetupInfo.winCondition.turnLimit - battleSetupInfo.revival_remained_turn_min);
        return value;
    }
	#endregion

	#region combo check
	/// <summary>
	/// Adds the damage to the acting team's counter and plays a banner exactly when the combo
	/// reaches 5 or 10; other counts show nothing. A previous banner under shotEffectPosition is
	/// destroyed after 0.01 s, so only the new one stays.
	/// </summary>
	public void UpdateCombo(int damage)
	{
		GetTurnTeam().teamController.AddCountDamage(damage);
		int countCombo = GetTurnTeam().teamController.GetCountCombo();
		
		if (countCombo <= 0) 
		{
			return;
		}
		if (10 == countCombo)
		{
			if (shotEffectPosition.transform.childCount > 0)
			{
				Destroy (shotEffectPosition.transform.GetChild (0).gameObject, 0.01f);
			}
			EffectManager.PlayFxEffect ("ExcellentShot", shotEffectPosition.transform, Vector3.zero, true, 5.0f, FxEffectPriority.Normal);
		}
		else if (5 == countCombo) 
		{
			if (shotEffectPosition.transform.childCount > 0)
			{
				Destroy (shotEffectPosition.transform.GetChild (0).gameObject, 0.01f);
			}
			EffectManager.PlayFxEffect ("PerfectShot", shotEffectPosition.transform, Vector3.zero, true, 5.0f, FxEffectPriority.Normal);
		}
	}
	#endregion

	#region game state sprite
	/// <summary>
	/// Uses the banner with the default slide direction and hides the goal label and its
	/// background.
	/// </summary>
	public void ShowReadySprite()
	{
        ShowGameStateSprite("InGame_Message_Ready", false);
        UILabel label = spriteTurnStartUI.GetComponentInChildren<UILabel>();
        label.enabled = false;
        turnStartBgSprite.SetActive(false);
	}

	/// <summary>
	/// On user turns the banner slides the opposite way and shows the goal text, with a background
	/// sized to the label plus 80 by 20 units; an empty winConditionText hides the background. On
	/// com turns the goal is hidden.
	/// </summary>
	public void ShowTurnStartSprite(TeamSide side)
	{
		switch(side)
		{
			case TeamSide.UserTeam:
                SoundManager.Inst.Play(soundClips.myTurn);
                ShowGameStateSprite("InGame_Message_MyTurn", true);
                UILabel goalUIlane = spriteTurnStartUI.GetComponentInChildren<UILabel>();
                goalUIlane.enabled = true;
                goalUIlane.text = GetWinConditionText();
                if (string.IsNullOrEmpty(winConditionText))
                {
                    turnStartBgSprite.SetActive(false);
                }
                else
                {
                    turnStartBgSprite.SetActive(true);
                    Vector3 v = CommonTools.GetLabelTextPixelScale(goalUIlane);
                    v.x += 80;
                    v.y += 20;
                    turnStartBgSprite.transform.localScale = v;
                }
                break;
			case TeamSide.ComTeam:
                SoundManager.Inst.Play(soundClips.enemyTurn);
				ShowGameStateSprite("InGame_Message_EnemyTurn");
                UILabel goalUIlane2 = spriteTurnStartUI.GetComponentInChildren<UILabel>();
                goalUIlane2.enabled = false;
                turnStartBgSprite.SetActive(false);
                break;
		}
	}

    /// <summary>
    /// Plays the large round banner for 1.3 s, then leaves the small indicator visible. The sprite
    /// name uses curRound + 1, so round 0 shows "InGame_Message_Round_1".
    /// </summary>
    private IEnumerator ShowRoundStartSprite()
    {
        SoundManager.Inst.Play("TOWER_ROUND");
        CommonTools.SafeSetActive(roundRoot, true);

        roundNumSprite.spriteName = "InGame_Message_Round_" + ((int)curRound + 1).ToString();
        roundNumSprite.MakePixelPerfect();
        
        foreach (UITweener tw in roundRoot.GetComponents<UITweener>())
        {
            tw.Reset();
            tw.Play(true);
        }
            
        yield return new WaitForSeconds(1.3f);
        CommonTools.SafeSetActive(roundRoot, false);
        CommonTools.SafeSetActive(battleRoundRoot, true);
        battleRoundNumSprite.spriteName = "InGame_Message_Round_" + ((int)curRound + 1).ToString();
        battleRoundNumSprite.MakePixelPerfect();
    }
    
    /// <summary>
    /// Restarts the banner's alpha and position tweens from their beginning. opposite swaps the
    /// endpoints; because tp.from and tp.to are overwritten on every call, repeated calls stay
    /// consistent only thanks to the originals saved in Awake.
    /// </summary>
    public void ShowGameStateSprite(string spriteName, bool opposite = false)
    {
        SoundManager.Inst.Play(soundClips.myTurn);
        spriteTurnStartUI.SetActive(true);

        TweenAlpha ta = spriteTurnStartUI.GetComponent<TweenAlpha>();
        TweenPosition tp = spriteTurnStartUI.GetComponent<TweenPosition>();

        UISprite sprite = spriteTurnStartUI.transform.Find("SpriteTurnStart").GetComponent<UISprite>();
        sprite.transform.localPosition = Vector3.zero;
        sprite.spriteName = spriteName;
        sprite.alpha = 1.0f;
        sprite.MakePixelPerfect();

        ta.Reset();
        ta.Play(true);

        tp.Reset();
        if (opposite)
        {
            tp.from = turnToPos;
            tp.to = turnFromPos;
        }
        else
        {
            tp.from = turnFromPos;
            tp.to = turnToPos;
        }
        tp.Play(true);
	}
	#endregion

	#region turn move
	/// <summary>
	/// The end-turn button only moves the user controller into MapObjectControlWait; the turn
	/// itself changes later through ChangeTurn. It does nothing during the com turn.
	/// </summary>
	public void ChagneTurnButton()
	{
		if (curAttackSide == TeamSide.UserTeam)
		{
            TeamController tc = GetTurnTeam().teamController;
			tc.ChangeState(TeamController.ControlState.MapObjectControlWait);
		}
	}
	
	/// <summary>
	/// Flips curAttackSide, ends one team's turn, starts the other's and sets the time scale for
	/// the new side. curTurn increases only when control returns to the user, so one turn is a user
	/// half plus a com half. CheckGameEnd runs after the increment: going from turn 10 to 11 with a
	/// limit of 10 ends the battle by turnover at once.
	/// </summary>
	public void ChangeTurn()
	{
        if (gameState != BattleSceneState.GamePlay)
        {
            return;
        }

        if (curAttackSide == TeamSide.UserTeam)
		{
			curAttackSide = TeamSide.ComTeam;
			userTeam.TurnEnd();
			comTeam.TurnStart();

            if(PlayerPrefsWrapper.GetInt("toggleSpeed", 0) == 1)
            {
                Time.timeScale = fastEnemyTimeScale;
            }
            else
            {
                Time.timeScale = enemyTimeScale;                
            }

			leaderSkillUI.ShowLeaderSkillButton(false);
        }
        else if (curAttackSide == TeamSide.ComTeam)
        {
			curAttackSide = TeamSide.UserTeam;
			comTeam.TurnEnd();
			++curTurn;
			userTeam.TurnStart();

            if(PlayerPrefsWrapper.GetInt("toggleSpeed", 0) == 1)
            {
                Time.timeScale = fastTimeScale;
            }
            else
            {
                Time.timeScale = userTimeScale;
			}

            leaderSkillUI.ShowLeaderSkillButton(true);
        }

        map.TurnStart(curAttackSide);
        UIRefresh();

        CheckGameEnd();

        if (isCharacterInfoShowMode)
        {
            ShowCharacterInfo();
        }

        _characterinfoUIPanel.Close();
	}

	/// <summary>
	/// Maps curAttackSide to a team; any side other than ComTeam gives userTeam.
	/// </summary>
	public Team GetTurnTeam()
	{
		if(curAttackSide == TeamSide.ComTeam)
		{
			return comTeam;
		}
		return userTeam;
	}
	#endregion

	#region character direction
	/// <summary>
	/// Horizontal direction of the character the acting team is handling: the selected character
	/// first, otherwise the acting one, otherwise 0. It is also 0 while the team or its controller
	/// is missing.
	/// </summary>
	public float GetCurrentCharactorDirection
	{
		get
		{
			Team turnTeam = GetTurnTeam();
			if(null == turnTeam || null == turnTeam.teamController)
			{
				return 0;
			}
			
			if(null != turnTeam.teamController.selectedCharacter)			// 캐릭터 이동중
			{
				return turnTeam.teamController.selectedCharacter.GetHDirection();
			}
			else if(null != turnTeam.teamController.actingCharacter)		// firingState
			{
				return turnTeam.teamController.actingCharacter.GetHDirection();
			}
			return 0.0f;
		}
	}
	#endregion

    #region battle control apply UI
    /// <summary>
    /// Rewrites the remaining-turn label, refreshes the character UI and reapplies map zoom
    /// visibility. Remaining turns are turnLimit - curTurn + 1. With limit 10, turn 8 shows 3 and
    /// starts the alpha tween; turn 10 shows 1 and also starts the scale tween. Above those
    /// thresholds each tween is sampled back to its start and disabled, and the label's alpha and
    /// scale are reset.
    /// </summary>
    public void UIRefresh()
    {
        int leftTurn = battleSetupInfo.winCondition.turnLimit - curTurn + 1;
        labelTurn.text = string.Format("{0}", leftTurn);

        battleUIManager.RefreshCharacterSelectUI();

        if (UserDB.instance.characterControlType == CharacterContolType.Type1_Control)
        {
            mapZoomUI.SetActive(false);
        }
        else
        {
            mapZoomUI.SetActive(true);
        }

        if (remainTurnTweenAlpha == null)
        {
            remainTurnTweenAlpha = labelTurn.GetComponent<TweenAlpha>();
        }

        if (remainTurnTweenScale == null)
        {
            remainTurnTweenScale = labelTurn.GetComponent<TweenScale>();
        }

        if (remainTurnTweenScale != null && remainTurnTweenAlpha != null)
        {
            if (leftTurn <= 3)
            {
                remainTurnTweenAlpha.Play(true);
            }
            else
            {
                remainTurnTweenAlpha.Sample(0.0f, false);
                remainTurnTweenAlpha.Reset();
                remainTurnTweenAlpha.enabled = false;
                labelTurn.alpha = 1.0f;
            }

            if (leftTurn <= 1)
            {
                remainTurnTweenScale.Play(true);
            }
            else
            {
                remainTurnTweenScale.Sample(0.0f, false);
                remainTurnTweenScale.Reset();
                remainTurnTweenScale.enabled = false;
                labelTurn.transform.localScale = remainTurnTweenScale.from;
            }
        }
    }

	/// <summary>
	/// Refreshes the character selection UI for both sides. It updates the score panel only during
	/// the user's turn, picking the PvE, raid or guild panel by mode.
	/// </summary>
	public void UpdateUIAfterAttack()
	{
        battleUIManager.RefreshCharacterSelectUI();

		if (curAttackSide != TeamSide.UserTeam)
		{
			return;
		}

        if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE ||
            battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon ||
            battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon)
        {
            battlePvEScore.PlayScoreCount(regionID, baseID, userTeam.score);
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.RaidBossBattle)
        {
            battleRaidScore.PlayScoreCount(UserDB.instance.totalRawRaidDamage);
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.GuildDungeon)
        {
            battleGuildDungeonScore.PlayScoreCount(userTeam.score);
        }
	}
    #endregion

	#region battle end
	// 전투에서 포기 
	public void BattleGiveUp()
	{
		// Sends a give-up request shaped for each mode. Region and base ids are sent where they
		// apply, and the com team's power where there is an AI roster. Modes not listed send
		// nothing. The reply arrives in OnBattleGiveUpNetworkResult.
		switch(battleSetupInfo.gameMode)
		{
            case BattleSetupInfo.GameMode.PvE:
            case BattleSetupInfo.GameMode.RaidBossBattle:
            case BattleSetupInfo.GameMode.EventDungeon:
                {
                    int userTotalPower = CharacterHelper.MyTeamPower();
                    // Only this case passes giantBossId to AITeamPower.
                    int comTotalPower = CharacterHelper.AITeamPower(instance.battleSetupInfo.comTeamCharacterSerials, instance.battleSetupInfo.giantBossId);
                    StartCoroutine(NetworkManager.instance.RequestBattleGiveup((int)battleSetupInfo.gameMode, regionID, baseID, userTeam.score, userTotalPower, comTotalPower, instance.curTurn, instance.resurrectionNum, 0, OnBattleGiveUpNetworkResult));
                }
                break;
            case BattleSetupInfo.GameMode.PvP:
                {
                    int userTotalPower = CharacterHelper.MyTeamPower();
                    StartCoroutine(NetworkManager.instance.RequestBattleGiveup((int)battleSetupInfo.gameMode, 0, 0, userTeam.score, userTotalPower, 0, instance.curTurn, instance.resurrectionNum, 0, OnBattleGiveUpNetworkResult));
                }
                break;
            case BattleSetupInfo.GameMode.Dungeon:
                {
                    int userTotalPower = CharacterHelper.MyTeamPower();
                    int comTotalPower = CharacterHelper.AITeamPower(instance.battleSetupInfo.comTeamCharacterSerials);
                    StartCoroutine(NetworkManager.instance.RequestBattleGiveup((int)battleSetupInfo.gameMode, regionID, baseID, userTeam.score, userTotalPower, comTotalPower, instance.curTurn, instance.resurrectionNum, 0, OnBattleGiveUpNetworkResult));
                }
                break;
            case BattleSetupInfo.GameMode.FriendBattle:
                {
                    int userTotalPower = CharacterHelper.MyTeamPower();
                    StartCoroutine(NetworkManager.instance.RequestBattleGiveup((int)battleSetupInfo.gameMode, regionID, baseID, userTeam.score, userTotalPower, 0, instance.curTurn, instance.resurrectionNum, 0, OnBattleGiveUpNetworkResult));
                }
                break;
            case BattleSetupInfo.GameMode.GuildDungeon:
                {
                    int userTotalPower = CharacterHelper.MyTeamPower();
                    int comTotalPower = CharacterHelper.AITeamPower(instance.battleSetupInfo.comTeamCharacterSerials);
                    StartCoroutine(NetworkManager.instance.RequestBattleGiveup((int)battleSetupInfo.gameMode, 0, baseID, userTeam.score, userTotalPower, comTotalPower, instance.curTurn, instance.resurrectionNum, 0, OnBattleGiveUpNetworkResult));
                }
                break;
            case BattleSetupInfo.GameMode.InfinityTower:
                {
                    int userTotalPower = CharacterHelper.MyTeamPower();
                    int comTotalPower = CharacterHelper.AITeamPower(instance.battleSetupInfo.comTeamCharacterSerials);
                    // The round is folded into the turn value: round 2, turn 4 is sent as 204.
                    int currentTurn = instance.curTurn + (int)instance.curRound * 100;
                    StartCoroutine(NetworkManager.instance.RequestBattleGiveup((int)battleSetupInfo.gameMode, 0, baseID, userTeam.score, userTotalPower, comTotalPower, currentTurn, instance.resurrectionNum, 0, OnBattleGiveUpNetworkResult));
                }
                break;
            case BattleSetupInfo.GameMode.InfinityTower_PvP:
                {
                    int userTotalPower = CharacterHelper.MyTeamPower();
                    int currentTurn = instance.curTurn;             // 기사단끼리의 대전은 턴 연장이 없이 시작부터 정지 턴. 
                    StartCoroutine(NetworkManager.instance.RequestBattleGiveup((int)battleSetupInfo.gameMode, 0, baseID, userTeam.score, userTotalPower, 0, currentTurn, instance.resurrectionNum, 0, OnBattleGiveUpNetworkResult));
                }
                break;
		}
	}
		
    /// <summary>
    /// A non-empty error leaves the battle running. On success, PvP ends as a defeat by give-up
    /// through the normal end flow, Dungeon loads the DungeonStage scene, and every other mode
    /// returns to the previous level.
    /// </summary>
    private void OnBattleGiveUpNetworkResult(Dictionary<string, object> result, string error)
    {
        if(!string.IsNullOrEmpty(error))
        {
            return;
        }
        
        if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP)
        {
            EndGame(TeamSide.ComTeam, BattleDefeatReason.Giveup);
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dungeon)
        {
            CommonTools.LoadLevel("DungeonStage");
        }
        else
        {
            CommonTools.BackToLastLevel();
        }
    }

    /// <summary>
    /// Checks the end conditions in a fixed order and stops at the first match: turn limit first,
    /// then the com all-kill, then the user all-kill or all bosses dead. If both teams are empty
    /// and com all-kill is on, the com side wins. Leader and base conditions are not checked here.
    /// </summary>
    public void CheckGameEnd()
    {
        WinCondition wc = battleSetupInfo.winCondition;

        if (gameState != BattleSceneState.GamePlay)
		{
			return;
		}

		int limit = wc.turnLimit;
		if (curTurn > limit)
		{
			if (wc.turnoverWinTeam == TeamSide.ComTeam)
			{
				EndGame(TeamSide.ComTeam, BattleDefeatReason.TurnOver);
			}
			else
			{
				EndGame(TeamSide.UserTeam, BattleDefeatReason.TurnOver);
			}
			return;
		}

		if (wc.comWinAllkill == true && userTeam.GetCharacterCount() <= 0)
		{
			EndGame(TeamSide.ComTeam, BattleDefeatReason.AllKill);
			return;
		}
		else if ((wc.userWinAllkill == true && comTeam.GetCharacterCount() <= 0) || comTeam.CheckAllBossDead())
		{
			EndGame(TeamSide.UserTeam, BattleDefeatReason.AllKill);
			return;
		}
    }

    /// <summary>
    /// Records the winner only once; later calls skip this block. It closes the info panel, ends
    /// the tutorial on a user win, stores the defeat reason and starts GameEndWaitState by name. On
    /// a com win, every user character runs Die after 0.5 s.
    /// </summary>
    public void EndGame(TeamSide winTeam, BattleDefeatReason battleDefeatReason = BattleDefeatReason.None)
    {
        CommonTools.Log("EndGame");
        if (isEndGame == false)
        {
            _characterinfoUIPanel.Close();

            isEndGame = true;
            gameResultWinTeam = winTeam;

            if (tutorialController != null)
            {
                if (winTeam == TeamSide.UserTeam)
                {
                    tutorialController.EndTutorial(true);
                }
            }

            defeatReason = battleDefeatReason;
            StartCoroutine("GameEndWaitState", winTeam);

            if(winTeam == TeamSide.ComTeam)
            {
                foreach(Character character in userTeam.characters.Values)
                {
                    character.Invoke("Die", 0.5f);
                }
            }
        }

        WriteCharacterDamageRecord();
	}
	#endregion

	#region set onfaulreceiver
	/// <summary>
	/// In PvE and event dungeons, the mission lamp point decides whether the mission banner
	/// appears. Slow motion runs in every mode.
	/// </summary>
	public void StartSlowMotion()
	{
        int lamppoint = 0;
        if (instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvE)
        {
            lamppoint = BattleHelper.LampPointByMission(instance.baseID);
        }
        else if (battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon)
        {
            long eventDungeonSRL = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
            lamppoint = BattleHelper.LampPointByMissionEventDungeon(eventDungeonSRL);
        }

        if (lamppoint > 0)
        {
            ShowMissionComplete();
        }

        StartCoroutine(SlowMotion());
	}

	/// <summary>
	/// Runs only when the current scale is at least 1, which holds for all four battle speeds, so a
	/// slow motion already in progress is not restarted. Time is measured in real seconds because
	/// scaled time slows down. With the default 0.5 s, less than 1 s remains from the first frame,
	/// so easing starts at once: with 0.25 s left the scale is Lerp(0.1, 1, 0.75) = 0.775. It
	/// finishes at exactly 1.0.
	/// </summary>
	IEnumerator SlowMotion()
    {
        if (Time.timeScale >= 1)
        {
            Time.timeScale = slowMotionTimeScale;

            float goalTime = Time.realtimeSinceStartup + slowMotionSecond;
            float remainTime = 0.0f;
            while (Time.realtimeSinceStartup < goalTime)
            {
                remainTime = goalTime - Time.realtimeSinceStartup;
                if (remainTime < 1.0f)
                {
                    Time.timeScale = Mathf.Lerp(slowMotionTimeScale, 1.0f, 1.0f - remainTime);
                }

                yield return 0;
            }

            Time.timeScale = 1.0f;
        }
	}

	/// <summary>
	/// Plays the finishing-blow sequence (sounds, camera locked on the actor, slow motion and
	/// zoom-in) for three kinds of death: the com leader under leader-kill rules, the com main map
	/// object, or, under all-kill rules, a com character while the com team counts exactly one
	/// character. Every death then fires the ActorDie triggers bound to that object.
	/// </summary>
	void NotifyActorDie(Actor actor)
	{
		if ((comTeam.leaderCharacter != null && 
			actor.GetInstanceID() == comTeam.leaderCharacter.GetInstanceID() &&
			battleSetupInfo.winCondition.userWinLeaderkill) ||
			actor == comTeam.mainMapObject ||
			(
			 	battleSetupInfo.winCondition.userWinAllkill &&
				actor.isCharacter && 
			 	actor.side == TeamSide.ComTeam && 
				comTeam.GetCharacterCount() == 1
			))
		{
			BGMPlayer.PlayOneShot("CHARACTER_OPEN_EFFECT_END_1");
			BGMPlayer.PlayOneShot("SLOWMOTION_SOUND");
			battleCamera.ChaseTransform(actor.transform, true);
			battleCamera.cantchangeChase = true;
			// 슬로우 모션 적용.
			StartSlowMotion();
			battleCamera.PlayLastAttackZoomIn();
		}

		ExecuteTriggerAction(BattleTrigger.TriggerType.ActorDie, actor.gameObject);
	}

    /// <summary>
    /// Boss deaths always get the sequence, with a zoom-out instead of a zoom-in.
    /// </summary>
    void NotifyActorDie(BigBoss boss)
    {
        BGMPlayer.PlayOneShot("CHARACTER_OPEN_EFFECT_END_1");
        BGMPlayer.PlayOneShot("SLOWMOTION_SOUND");
        battleCamera.ChaseTransform(boss.transform, true);
        battleCamera.cantchangeChase = true;
        // 슬로우 모션 적용.
        StartSlowMotion();
        battleCamera.PlayLastAttackZoomOut();

        ExecuteTriggerAction(BattleTrigger.TriggerType.ActorDie, boss.gameObject);
    }

	/// <summary>
	/// Reports the start of the user's turn to the tutorial only while the turn team still holds
	/// all its turn points, that is, before its first action.
	/// </summary>
	void NotifyUserControlWait()
	{
		if (tutorialController != null && GetTurnTeam().CurTurnPoint == GetTurnTeam().MaxTurnPoint)
		{
            tutorialController.ClearCheck(TutorialData.ClearCheckTiming.BattleUserTurnStart);
		}
	}

	/// <summary>
	/// Updates the boss gauge only while it is shown. The com base is used under user destroy-base
	/// rules, otherwise the user base under com destroy-base rules, otherwise the com leader.
	/// </summary>
	void OnActorDamaged(Actor actor)
	{
        if (bossHp.gameObject.activeSelf == false)
        {
            return;
        }

        if (battleSetupInfo.winCondition.userWinDestoryBase)
        {
            if (actor.isMapObject && comTeam.mainMapObject && (actor.GetInstanceID() == comTeam.mainMapObject.GetInstanceID()))
            {
                bossHp.SetHp(actor.hp);
            }
        }
        else if (battleSetupInfo.winCondition.comWinDestoryBase)
        {
            if (actor.isMapObject && userTeam.mainMapObject && (actor.GetInstanceID() == userTeam.mainMapObject.GetInstanceID()))
            {
                bossHp.SetHp(actor.hp);
            }
        }
        else
        {
            if (actor.isCharacter && comTeam.leaderCharacter &&	actor.GetInstanceID() == comTeam.leaderCharacter.GetInstanceID())
            {
                bossHp.SetHp(actor.hp);
            }
        }
	}

	/// <summary>
	/// Bosses of boss_type 1 feed the raid gauge and other types the normal gauge, each only while
	/// that gauge is active.
	/// </summary>
	void OnActorDamaged(BigBoss boss)
	{
        if (boss.Bossinfo.boss_type == 1)
        {
            if (raidBossHp.gameObject.activeSelf == true)
            {
                raidBossHp.SetHp(boss.currentHp);
            }
        }
        else
        {
            if (bossHp.gameObject.activeSelf == true)
            {
                bossHp.SetHp(boss.currentHp);
            }
        }
	}

    /// <summary>
    /// Healing of the com leader updates the gauge under leader-kill rules.
    /// </summary>
    void OnActorRecovery(Actor actor)
    {
        if (actor.isCharacter && comTeam.leaderCharacter &&
            actor.GetInstanceID() == comTeam.leaderCharacter.GetInstanceID() &&
            bossHp &&
            battleSetupInfo.winCondition.userWinLeaderkill)
        {
            bossHp.SetHp(actor.hp);
        }
    }

	/// <summary>
	/// Forwards the end of a character's action to the map.
	/// </summary>
	void OnCharacterActionEnd(TeamSide side)
	{
		map.OnCharacterActionEnd(side);
	}

    private void OnMoveEndTurnSprite()
    {
    }
	#endregion

    /// <summary>
    /// Locks or unlocks camera control, the public flag and NGUI input together. The WithoutNGUI
    /// variant below leaves NGUI input as it is.
    /// </summary>
    public void UserControllLock(bool isLock)
    {
        battleCamera.userControlLock = isLock;
        userControllLock = isLock;

        if (isLock)
        {
            CommonTools.LockInputForNGUI();
        }
        else
        {
            CommonTools.UnlockInputForNGUI();
        }
    }

    public void UserControllLockWithoutNGUI(bool isLock)
    {
        battleCamera.userControlLock = isLock;
        userControllLock = isLock;
    }

    /// <summary>
    /// Acts only during the user's turn while the controller waits for a character choice, and
    /// hides the menu first. Buttons are told apart by GameObject name. "CharacterActivation" puts
    /// all user characters back into Wait and refills turn points to the maximum; "MagicAttack"
    /// starts the three-wave attack.
    /// </summary>
    void OnSAMenuClick(GameObject sender)
    {
        if (curAttackSide != TeamSide.UserTeam)
        {
            return;
        }

        if (userTeam.teamController.controlState != TeamController.ControlState.CharacterControlWait)
        {
            return;
        }

        SAMenu.SetActive(false);

        if (sender.name == "CharacterActivation")
        {
            // 모든 유저 캐릭터 wait 상태로 돌림.
            foreach (var item in userTeam.characters)
            {
                item.Value.controlState = Actor.ControlState.Wait;
            }

            userTeam.CurTurnPoint = userTeam.MaxTurnPoint;
        }
        else if (sender.name == "MagicAttack")
        {
            MagicAttack();
        }
    }

    void MagicAttack()
    {
        StartCoroutine(MagicAttackCoroutine());
    }

    /// <summary>
    /// Locks user control, zooms out while saving the camera size, then runs three one-second
    /// waves, each with a red fade, a camera shake and damage to every com character. Finally it
    /// restores the saved zoom and unlocks after one more second.
    /// </summary>
    IEnumerator MagicAttackCoroutine()
    {
        userControllLock = true;
        float savedUserCameraSize = battleCamera.PlayCameraOnlyZoomOut(0.8f, 0.3f);
        battleCamera.SetSavedCameraSize(savedUserCameraSize);

        yield return new WaitForSeconds(1.0f);
        for (int i = 0; i < 3; ++i)
        {
            CameraFade.StartAlphaFade(Color.red, true, 1.0f, false);

            battleCamera.PlayNormalShake();
            foreach (KeyValuePair<long, Character> character in comTeam.characters)
            {
                // Each wave deals 2% of max HP, truncated to an integer: 1000 HP takes 20 per wave
                // and 60 over three waves, while under 50 HP the cast gives 0.
                int damage = (int)(character.Value.maxHp * 0.02f);
                AttackInfo attackInfo = new AttackInfo();
                character.Value.Damage(null, AttackType.AttackType_MapObjectMissile, damage, attackInfo);
            }

            yield return new WaitForSeconds(1.0f);
        }

        battleCamera.PlaySavedCameraSizeZoom(0.3f);

        yield return new WaitForSeconds(1.0f);

        userControllLock = false;
    }

    /// <summary>
    /// Toggles the minimap and stores its new visibility under "BATTLE_MINIMAP": 1 for shown, 0 for
    /// hidden.
    /// </summary>
    void ShowMinimap()
    {
        bool prevShow = battleUIManager.miniMap.gameObject.activeSelf;
        battleUIManager.miniMap.gameObject.SetActive(!prevShow);
        if (prevShow)
        {
            PlayerPrefsWrapper.SetInt("BATTLE_MINIMAP", 0);
        }   
        else
        {
            PlayerPrefsWrapper.SetInt("BATTLE_MINIMAP", 1);
        }
    }

	#region Menu's action
	/// <summary>
	/// Shows the character info.
	/// </summary>
	public void ShowCharacterInfo()
	{
        // Toggles the mode. The play panels tween out when it turns on and back in when it turns
        // off, and the selection cursors follow the new mode, so two calls restore the previous
        // state.
        isCharacterInfoShowMode = !isCharacterInfoShowMode;

        if (isCharacterInfoShowMode)
        {
            ShowPlayUI(false);
        }
        else
        {
            ShowPlayUI(true);
        }

        ShowCharacterSelectCursor(isCharacterInfoShowMode);
	}

    /// <summary>
    /// Show or hide the character select cursors
    /// </summary>
    /// <param name="show">show when true</param>
    void ShowCharacterSelectCursor(bool show)
    {
        foreach (Character eachCharacter in userTeam.characters.Values)
        {
            eachCharacter.ShowCharacterSelectCursor(show);
        }
        
        foreach (Character eachCharacter in comTeam.characters.Values)
        {
            eachCharacter.ShowCharacterSelectCursor(show);
        }
    }

	/// <summary>
	/// Hiding plays each panel's TweenPosition forward and showing plays it in reverse, so all
	/// seven panels must carry that component.
	/// </summary>
	public void ShowPlayUI(bool isShow)
	{
		objPanelTopLeft.GetComponent<TweenPosition> ().Play (!isShow);
		objPanelTopRight.GetComponent<TweenPosition> ().Play (!isShow);
		objPanelTopCenter.GetComponent<TweenPosition> ().Play (!isShow);
		objPanelBottomCenter.GetComponent<TweenPosition> ().Play (!isShow);
		objPanelMinimap.GetComponent<TweenPosition> ().Play (!isShow);
		objPanelBottomRight.GetComponent<TweenPosition> ().Play (!isShow);
		objPanelBottomLeft.GetComponent<TweenPosition> ().Play (!isShow);
	}

	public void ShowLetterBox(bool isShow)
	{
        battleUIManager.ShowLetterBox(isShow);
	}

	/// <summary>
	/// Reads the saved flag and applies the opposite speed for the current side, then TurnSpeedUp
	/// stores the new flag and updates the button.
	/// </summary>
	private void ToggleSpeedUp()
    {
        int speed = PlayerPrefsWrapper.GetInt("toggleSpeed", 0);
        if(speed == 0)
        {
            if (curAttackSide == TeamSide.UserTeam)
            {
                Time.timeScale = fastTimeScale;
            }
            else if(curAttackSide == TeamSide.ComTeam)
            {
                Time.timeScale = fastEnemyTimeScale;
            }
            TurnSpeedUp(true);
		}
		else
        {
            if (curAttackSide == TeamSide.UserTeam)
            {
                Time.timeScale = userTimeScale;
            }
            else if (curAttackSide == TeamSide.ComTeam)
            {
                Time.timeScale = enemyTimeScale;
            }
            TurnSpeedUp(false);
        }
	}

    /// <summary>
    /// Saves 1 for fast or 0 for normal under "toggleSpeed", which ChangeTurn and ResetSpeedUp
    /// read. It swaps the Pushed and Normal children, restarts the fade of the visible one and
    /// switches the button's normal sprite. UpdateImage is sent so the button redraws with that
    /// sprite.
    /// </summary>
    private void TurnSpeedUp(bool check)
    {
        PlayerPrefsWrapper.SetInt("toggleSpeed", (check == false) ? 0 : 1);
        buttonSpeedUp.transform.Find("Pushed").gameObject.SetActive(check);
        buttonSpeedUp.transform.Find("Normal").gameObject.SetActive(!check);

        if (check)
        {
            buttonSpeedUp.transform.Find("Pushed").gameObject.GetComponent<TweenAlpha>().Reset();
            buttonSpeedUp.transform.Find("Pushed").gameObject.GetComponent<TweenAlpha>().Play(true);
        }
        else
        {
            buttonSpeedUp.transform.Find("Normal").gameObject.GetComponent<TweenAlpha>().Reset();
            buttonSpeedUp.transform.Find("Normal").gameObject.GetComponent<TweenAlpha>().Play(true);
        }

        buttonSpeedUp.transform.Find("Roll").gameObject.SetActive(check);

        buttonSpeedUp.GetComponent<UIImageButton>().normalSprite = (check == false) ? "InGame_MenuBtn_Normal" : "InGame_MenuBtn_Use";
        buttonSpeedUp.SendMessage("UpdateImage", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Checkbox handler. The work runs in a coroutine started by name, so it can wait until the
    /// teams exist.
    /// </summary>
    private void ToggleUserAi(bool isChecked)
    {
        StartCoroutine("ToggleUserAiCoroutine", isChecked);
    }

    private IEnumerator ToggleUserAiCoroutine(bool isChecked)
    {
        // userTeam is assigned only in Start, while the checkbox receiver is set in Awake. The
        // loop polls every 0.2 s until the team exists.
        while (null == userTeam)
        {
            yield return new WaitForSeconds(0.2f);
        }
        // The controller is cast to UserTeamController. Turning AI on also saves the maximum zoom
        // as the camera size and zooms fully out.
        UserTeamController userTeamController = userTeam.teamController as UserTeamController;
        userTeamController.isAiEnabled = isChecked;

        buttonUserAi.transform.Find("Roll").gameObject.SetActive(isChecked);

        battleUIManager.RefreshCharacterSelectUI();

        if (isChecked)
        {
            battleCamera.SetSavedCameraSize(battleCamera.maxZoomOut);
            battleCamera.PlayCameraOnlyZoomOut(1.0f, 0.3f);
        }

        buttonUserAi.GetComponent<UIImageButton>().normalSprite = (isChecked == false) ? "InGame_MenuBtn_Normal" : "InGame_MenuBtn_Use";
        buttonUserAi.SendMessage("UpdateImage", SendMessageOptions.DontRequireReceiver);
    }
    #endregion

    /// <summary>
    /// Critical this instance.
    /// </summary>
    public void Critical()
    {
        // Shakes the camera and plays the critical-hit sound from soundClips.
        battleCamera.PlayCriticalShake();
        SoundManager.Inst.Play(soundClips.critical);
    }

    #region trigger
    /// <summary>
    /// Adds the trigger.
    /// </summary>
    /// <param name="trigger">Trigger.</param>
    public void AddTrigger(BattleTrigger trigger)
    {
        triggerList.Add(trigger);
    }

    /// <summary>
    /// Executes the trigger action.
    /// </summary>
    void ExecuteTriggerAction(BattleTrigger.TriggerType triggerType, GameObject triggerObj, float triggerValue = 0.0f)
    {
        // A null triggerObj matches triggers bound to any object; otherwise only triggers for that
        // exact object match. Type and value must both match, and the value is compared as a
        // float, so TurnStart triggers must store whole turn numbers exactly.
        foreach (var item in triggerList)
        {
            if (triggerObj == null || triggerObj == item.triggerObj)
            {
                if (item.triggerType == triggerType && item.triggerValue == triggerValue)
                {
                    item.StartAction();
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Resets the collision spring to virtual collision object.
    /// </summary>
    public void ResetCollisionSpring()
    {
        // Resets the collision spring state of all three teams.
        userTeam.ResetCollisionSpring();
        comTeam.ResetCollisionSpring();
		neutralTeam.ResetCollisionSpring();
    }

    #region camera motion
    /// <summary>
    /// Cameras the chase first character.
    /// </summary>
    public void CameraChaseFirstCharacter()
    {
        // Points the camera at the first user character, if there is one.
        if(userTeam.GetFirstCharacter())
        {
            battleCamera.ChaseTransform(userTeam.GetFirstCharacter().transform, true);
        }
    }

    /// <summary>
    /// Debug camera zoom on leader character.
    /// </summary>
    public IEnumerator CameraChaseLeaderEnemy()
    {
        // Chases the com leader, if any, then waits one second either way.
        if (comTeam.leaderCharacter)
        {
            battleCamera.ChaseTransform(comTeam.leaderCharacter.transform, true);
        }

        yield return new WaitForSeconds(1.0f);
    }

    /// <summary>
    /// Debug camera zoom on enemy building.
    /// </summary>
    public IEnumerator CameraChaseEnemyBuilding()
    {
        if (comTeam.mainMapObject)
        {
            battleCamera.ChaseTransform(comTeam.mainMapObject.transform, true);
        }

        yield return new WaitForSeconds(1.0f);
    }
    #endregion

    #region contect or overlap
    /// <summary>
    /// Determines whether this instance is contect objects the specified id v radius.
    /// </summary>
    /// <returns><c>true</c> if this instance is contect objects the specified id v radius; otherwise, <c>false</c>.</returns>
    /// <param name="id">Identifier.</param>
    /// <param name="v">V.</param>
    /// <param name="radius">Radius.</param>
    public bool IsContectObjects(int id, Vector3 v, float radius)
    {
        // Checks the user team, then the com team, then the map objects, returning true at the
        // first contact within radius. id is passed through unchanged to each check.
        if (userTeam.IsContectObjects(id, v, radius))
        {
            return true;
        }

        if (comTeam.IsContectObjects(id, v, radius))
        {
            return true;
        }

        if(map.IsContectObjects(id, v, radius))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Determines whether the specified position overlaps a map object.
    /// </summary>
    /// <param name="id">Identifier.</param>
    /// <param name="v">V.</param>
    /// <param name="radius">Radius.</param>
    public bool IsOverlapMapObjects(int id, Vector3 v, float radius, out GameObject actor)
    {
        // Only map objects are tested; actor receives whatever object the map reports.
        if (map.IsOverlapObjects(id, v, radius, out actor))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only the user team is checked for overlapping actors.
    /// </summary>
    public void CheckOverlapActor()
    {
        userTeam.CheckOverlapActor();
    }

    public string GetWinConditionText()
	{
		// Fills the "[turn]" token with the remaining turns, turnLimit - curTurn + 1: limit 10 on
		// turn 4 gives "7".
		return winConditionText.Replace ("[turn]", (battleSetupInfo.winCondition.turnLimit - curTurn + 1).ToString ());
    }
    #endregion

    #region Debug
    [ContextMenu("CheckOverlap")]
    void _TestCheckOverlap()
    {
        // Editor context-menu action that replays the com team's entrance animation.
        ShowUpComTeamActors();
    }

    [ContextMenu("DeadLock")]
    void _TestDeadLock()
    {
        // Editor context-menu action that puts the first user character on the first com
        // character's position, or at the origin when the com team is empty.
        Vector3 pos = Vector3.zero;
        foreach (KeyValuePair<long, Character> item in comTeam.characters)
        {
            pos = item.Value.transform.position;
            break;
        }

        foreach (KeyValuePair<long, Character> item in userTeam.characters)
        {
            item.Value.transform.position = pos;
            break;
        }
    }

    void EableAiControlUserTeam(bool enableUserAi)
    {
    }
    #endregion

    public void ShowMissionComplete()
    {
        // Runs the banner as a coroutine so the caller is not blocked for its 4.5 seconds.
        StartCoroutine(MissionComplete());
    }

    /// <summary>
    /// In event dungeons the mission text comes from the event dungeon entry; otherwise it comes
    /// from the mission of the current PvE base. The background is sized to the label plus 40 by
    /// 10. The banner holds for 4 s, plays its scale tween for 0.5 s and is then hidden.
    /// </summary>
    IEnumerator MissionComplete()
    {
        string missiondesc;
        if (instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.EventDungeon)
        {
            long eventsrl = MemPlayerPrefs.instance.GetInt64("eventDungeonSRL");
            UserDB.EventDungeonInfo info = UserDB.instance.GetEventDungeon(eventsrl);
            missiondesc = info.mission_desc;
        }
        else
        {
            GameDB.GamePvEBase info = GameDB.instance.GetPvEBaseInfo(instance.baseID);

            GameDB.MissionInfo missioninfo = GameDB.instance.GetMissionInfo(info.mission_id);
            missiondesc = missioninfo.desc;
        }

        missionComplete.SetActive(true);
        UILabel label = missionComplete.transform.Find("Desc/Label").GetComponent<UILabel>();
        label.text = missiondesc;

        Vector3 v = CommonTools.GetLabelTextPixelScale(label);
        missionComplete.transform.Find("Desc/bg").GetComponent<UISprite>().transform.localScale = new Vector3(v.x + 40, v.y + 10, 1);

        yield return new WaitForSeconds(4.0f);
        missionComplete.GetComponent<TweenScale>().Play(true);
        yield return new WaitForSeconds(0.5f);

        missionComplete.SetActive(false);
    }

    /// <summary>
    /// Shows the character selecter.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    public void ShowCharacterSelecter(bool enable)
    {
        // Turning the character selector on hides the play UI, and turning it off shows it again.
        ShowPlayUI(!enable);
    }

    /// <summary>
    /// Enables the cant move.
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    public void EnableCantMove(bool enable)
    {
	    // Shows or hides the "cannot move" notice when it was found in Awake.
	    if(cantMove)
	    {
	        cantMove.SetActive(enable);
	    }
        
    }

    #region EXPIRE
    /// <summary>
    /// CHECK while the timer runs, EXPIRE once the timer thread has seen a full day pass, CLOSE
    /// after Update has shown the message, so the message appears only once.
    /// </summary>
    enum EXPIRETIME
    {
        EXPIRETIME_CHECK,
        EXPIRETIME_EXPIRE,
        EXPIRETIME_CLOSE,
    }

    System.Timers.Timer timer;
    System.DateTime lastpicktime;
    EXPIRETIME expiredTime = EXPIRETIME.EXPIRETIME_CHECK;

    // Update is called once per frame
    void Update()
    {
        // Turns the timer's expiry flag into a single message box on the main thread; the OK
        // button goes through UIPopup.OnOkReLogin.
        if (expiredTime == EXPIRETIME.EXPIRETIME_EXPIRE)
        {
            expiredTime = EXPIRETIME.EXPIRETIME_CLOSE;
            string message = Localization.Localize("GAMEERR_009");
            CommonTools.MessageBox(message, UIPopupType.OK, UIPopup.OnOkReLogin);
        }
    }

    /// <summary>
    /// Stops the timer once a full day, 24 * 60 * 60 = 86400 seconds, has passed since _LazyStart.
    /// The positive-ticks check ignores a clock set back before the start time.
    /// </summary>
    private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
    {
        System.TimeSpan gap = System.DateTime.Now - lastpicktime;
        if (gap.Ticks > 0 && gap.TotalSeconds >= 24 * 60 * 60)
        {
            timer.Stop();
            expiredTime = EXPIRETIME.EXPIRETIME_EXPIRE;
        }
    }

	/// <summary>
	/// Relaunches the game only when the popup was submitted; any other state leaves the scene as
	/// it is.
	/// </summary>
	public static void OnOkReLogin(UIPopupState state)
    {
		if (state == UIPopupState.SUBMIT)
        {
			RelaunchScene.Go();
		}
	}

    List<BoxCollider> exceptUiRectList = new List<BoxCollider>();

    /// <summary>
    /// Collects the BoxColliders of seven play-UI controls from fixed paths. Every path must exist
    /// in the HUD, or the Find chain throws.
    /// </summary>
    void CollectUIExceptRect()
    {
        Transform cameraTransform = GameObject.Find("HUD/UI Camera").transform;
        Transform playUI = cameraTransform.FindChild("PlayUI");

        string[] names = new string[]
        {
            "AnchorTopLeft/Panel/CharacterInfoButton",
            "AnchorBottomLeft/Panel/MenuButton",
            "AnchorTopRight/Panel/TurnEnd",
            "AnchorBottomRight/Panel/UserAiButton",
            "AnchorBottomRight/Panel/SpeedUpButton",
            "AnchorBottomCenter/BottomCenterPanel/LeaderSkillUI/LeaderSkillGauge/FullBtn",
            "AnchorTopRight/Panel/MapZoom/MapZoomSlider",
        };

        for(int i = 0; i < names.Length; ++i)
        {
            BoxCollider ui = playUI.transform.Find(names[i]).gameObject.GetComponent<BoxCollider>();
            exceptUiRectList.Add(ui);
        }
    }

    /// <summary>
    /// Casts a ray from the current mouse position through the camera under the first UIRoot, and
    /// returns true when it hits any collected control within 9000 units.
    /// </summary>
    public bool UIExceptRectContains(Vector2 position)
    {
        UIRoot ui_root = UIRoot.list[0];
        Camera ngui_camera = ui_root.GetComponentInChildren<Camera>();

        RaycastHit hit = new RaycastHit();
        Ray mouseRay = ngui_camera.ScreenPointToRay(Input.mousePosition);

        foreach (BoxCollider ui in exceptUiRectList)
        {
            if (ui.Raycast(mouseRay, out hit, 9000f))
            {
                return true;
            }
        }

        return false;
    }
    #endregion

    #region character damage record
    Dictionary<string, int> dicCharacterDamageRecord = new Dictionary<string, int>();

    public void AddCharacterDamageRecord(Actor actor, int damage)
    {

    }

    public void WriteCharacterDamageRecord()
    {

    }
    #endregion

    public void ShowClassTutorial(List<CharacterClass> list_class, TutorialClassHelp.CloseDelegate del)
    {
        // Loads the class help prefab and attaches it under the main UI camera. If the prefab or
        // its TutorialClassHelp component is missing, nothing is shown and del is not passed on.
        GameObject go = Resources.Load("Prefabs/UI/Tutorial/TutorialClassHelp") as GameObject;

        if (go != null)
        {
            GameObject help = CommonTools.AddChild(UICamera.mainCamera.gameObject, go);
            TutorialClassHelp classHelp = help.GetComponent<TutorialClassHelp>();

            if (classHelp != null)
            {
                classHelp.Play(list_class, del);
            }
        }
    }

    public List<int> killerNoticeList = new List<int>();
}
