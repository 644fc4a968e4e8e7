/*
 * Replays a precomputed automatic battle from a stored action log, then shows or requests its
 * result. Start reads the setup for both teams and the stored result dictionary. It places
 * characters, a mercenary and defense towers at slot transforms, sets their starting HP, and then
 * runs PlayGame. PlayGame walks the log entry by entry and drives actor animations, effects and
 * turn banners with timed waits. Actors sit in two dictionaries keyed by slot, and the sign of
 * each logged slot code picks the team. When the log ends, or OnSkip jumps to the final HP, the
 * arena path shows a stored reward and the other path sends the result over the network.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

public class AutoBattleScene : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; each new instance of the scene overwrites it.
    /// </summary>
    public static AutoBattleScene instance;

    /// <summary>
    /// Numeric codes that PlayGame reads from the first item of each log entry. The explicit values
    /// (1 to 6, 32, 100 to 103) must match the logged numbers. An unlisted code matches no case, so
    /// only the index advances.
    /// </summary>
    public enum ActionCode
    {
        BEGIN_ACTION = 1,
        ATTACK,
        HEAL,
        ACTIVATE_SKILL,
        BEGIN_HELP_ACTION,
        END_HELP_ACTION,

        END_ACTION = 32,

        BEGIN_GAME = 100,
        BEGIN_TURN,                 // turn begin
        ENFORCE_TEAM_POWER,
        END_TURN,
    }

    /// <summary>
    /// Filled by Initialize from the stored result dictionary, with the lists holding boxed values
    /// as they were read.
    /// </summary>
    public struct AutoBattleResultInfo
    {
        public bool win;
        public int finalTurn;
        /// <summary>
        /// beginHp and endHp run parallel to slotCodeTableForHpList: item i is the HP for the slot
        /// code at index i of that table.
        /// </summary>
        public List<object> beginHp;
        public List<object> endHp;
        /// <summary>
        /// Each entry is itself a List&lt;object&gt; whose first item is an ActionCode; the meaning
        /// of the remaining items depends on that code.
        /// </summary>
        public List<object> actionLog;
    }

    public GameObject stage;
    public GameObject ui;

    GameObject userTeamObject;
    GameObject comTeamObject;
    GameObject mapObject;

    [SerializeField]
    MeshRenderer bgRenderer;
    [SerializeField]
    BattleResultUI resultUi;
    [SerializeField]
    Transform castingEffect;
    [SerializeField]
    Transform helperCastingEffect;
    [SerializeField]
    GameObject skipUi;
    [SerializeField]
    UISprite spriteTurnStartUI;
    [SerializeField]
    Camera battleCamera;


    public AutoBattleSetupInfo battleSetupInfo;
    public AutoBattleResultInfo battleResultInfo;

    /// <summary>
    /// Keyed by the absolute value of a slot code; findActor picks this dictionary for negative
    /// codes and userTeamActors for zero and positive ones.
    /// </summary>
    public Dictionary<AutoBattleActor.Slot, AutoBattleActor> comTeamActors = new Dictionary<AutoBattleActor.Slot, AutoBattleActor>();
    public Dictionary<AutoBattleActor.Slot, AutoBattleActor> userTeamActors = new Dictionary<AutoBattleActor.Slot, AutoBattleActor>();

    int autoBattleType;
    /// <summary>
    /// Shown in turnLable; each BEGIN_TURN entry sets it to the logged number plus one.
    /// </summary>
    int turn = 1;
    /// <summary>
    /// Cursor into battleResultInfo.actionLog; Initialize resets it to 0 and PlayGame advances it
    /// by one after every entry.
    /// </summary>
    int actionIndex;
    /// <summary>
    /// Side whose turn banner was last shown. Because it starts as NeutralTeam, the first ShowTurn
    /// call for either side always shows the banner.
    /// </summary>
    TeamSide currentSide = TeamSide.NeutralTeam;

    /// <summary>
    /// Midpoints of each team's slots 3 and 4; PlayActionEffect plays effects aimed at a team here.
    /// </summary>
    Vector3 spotOfComTeam;
    Vector3 spotOfUserTeam;

    GameObject onGameMark;
    GameObject turnMarkRoot;

    [SerializeField]
    private AutoBattleTeamUi userTeamUi;
    [SerializeField]
    private AutoBattleTeamUi comTeamUi;
    [SerializeField]
    UILabel turnLable;
	// show versus ui only on devices of "720*1280" or higher.
    [SerializeField]
	GameObject vsUi;

	[SerializeField]
	GameObject screenOverwrapUi;

    /// <summary>
    /// Maps HP list positions to signed slot codes for findActor. Index 7 (-200) reads com team
    /// slot 200, and index 11 (1) reads user team slot 1. The table has 17 entries, so an HP list
    /// with more items would throw ArgumentOutOfRangeException.
    /// </summary>
    private List<int> slotCodeTableForHpList = new List<int>()
    {
          -1,  -2,  -3,  -4,  -5,  -6,
        -100,
        -200, -201, -202, -203,

          1,   2,   3,   4,   5,   6,
    };

    /// <summary>
    /// Copied in Awake from the BattleController prefab asset; the effect methods below read its
    /// effectDeathCharacter and effectDamage.
    /// </summary>
    public BattleEffect battleEffect { get; private set; }
    
    void Awake()
    {
        instance = this;
        skipUi.SetActive(false);
        // ShowTurnMark enables and tweens the parent of the banner sprite, not the sprite itself.
        turnMarkRoot = spriteTurnStartUI.transform.parent.gameObject;

        CommonTools.isBattleScene = true;
        // At this point autoBattleType is still 0, so this call always loads the non-arena
        // background; Start calls SetBG again once the type has been read.
        SetBG();

        // For considering overall battle setting, use battle controller's battle effect!
        GameObject go = Resources.Load("Prefabs/Common/BattleController") as GameObject;
        // The prefab is only loaded, not instantiated; only its battleEffect reference is kept.
        battleEffect = go.GetComponent<BattleController>().battleEffect;

        // Awake runs before Start, so these slot offsets are already in place when InitializeStage
        // copies slot positions onto actors.
        AdjustSlotToScreen();
    }

    // Use this for initialization
    void Start()
    {
        BGMPlayer.PlayBattle();
        // Order matters here. FillAutoBattleSetupInfo sets autoBattleType, which SetBG, Initialize
        // and PlayGame all branch on. Initialize must build the actors and read the log before
        // PlayGame replays it.
        FillAutoBattleSetupInfo();
        SetBG();
        Initialize();
        StartCoroutine(PlayGame());
    }

    void OnDestroy()
    {
        // Undoes the isBattleScene flag set in Awake and switches back to the common music.
        BGMPlayer.PlayCommon();
        CommonTools.isBattleScene = false;
    }

	/// <summary>
	/// Only entries that yield pause the replay. ATTACK, HEAL, ACTIVATE_SKILL and BEGIN_TURN do not
	/// yield, so a run of hits inside one action all fire in the same frame, before the next entry
	/// that waits.
	/// </summary>
	IEnumerator PlayGame() {
		// Holds the acting actor from BEGIN_ACTION to END_ACTION; ATTACK and HEAL read it for
		// skill visuals and side checks.
		AutoBattleActor currentActor = null;
		// Every ATTACK or HEAL target is collected here, so the next END_ACTION or END_HELP_ACTION
		// can switch their slot objects off again.
		List<AutoBattleActor> targetActorS = new List<AutoBattleActor>();
		// Kept apart from currentActor, so a help action can begin and end while currentActor is
		// still set.
		AutoBattleActor helper = null;

		// for saving starting turn's information.
		int actionIndex_beginTurn = 0;

		// The loop ends after the last entry; OnSkip ends it early with StopAllCoroutines.
		while(this.actionIndex < this.battleResultInfo.actionLog.Count) {

			List<object> actionLog = this.battleResultInfo.actionLog[this.actionIndex] as List<object>;
			// Logged numbers are boxed long values, and unboxing must name the exact boxed type.
			// Each is therefore unboxed as long and then narrowed to int; a direct (int) cast of
			// the object would throw InvalidCastException.
			AutoBattleScene.ActionCode actionCode = (AutoBattleScene.ActionCode)((int)(long)actionLog[0]);

			switch(actionCode) {
				case AutoBattleScene.ActionCode.ENFORCE_TEAM_POWER: {
					int sideAsInt = (int)(long)actionLog[1];
					// Any nonzero logged side means the user team; zero means the com team.
					TeamSide side = sideAsInt != 0 ? TeamSide.UserTeam : TeamSide.ComTeam;
					int teamPower = (int)(long)actionLog[2];

					// play effect
					StartCoroutine(this._EnforceTeamPower(side, teamPower));
					// Matches the 2.5 seconds that _EnforceTeamPower runs (0.2 before the effect
					// plus 2.3 after it), so the next entry starts as its effect is destroyed.
					yield return new WaitForSeconds(2.5f);
					break;
				}

				case AutoBattleScene.ActionCode.BEGIN_GAME:
					// Shows the ready mark first. After 2.2 seconds come the on-game mark and skip
					// button, which stay on until RequestReward, ShowArenaReward or OnSkip hides
					// them.
					this.ui.transform.FindChild("OpenningPanel").gameObject.SetActive(true);
					this.ui.transform.FindChild("OpenningPanel/1.Ready").gameObject.SetActive(true);
					SoundManager.Inst.Play("MYTURN");
					yield return new WaitForSeconds(2.2f);

					this.onGameMark = this.ui.transform.FindChild("OpenningPanel/2.OnGame").gameObject;
					this.onGameMark.SetActive(true);
					this.skipUi.SetActive(true);
					break;

				case AutoBattleScene.ActionCode.BEGIN_TURN:
					actionIndex_beginTurn = this.actionIndex;

					// A logged turn of 0 displays as turn 1.
					this.turn = (int)((long)actionLog[1]) + 1;
					this.turnLable.text = this.turn.ToString();
					break;

				case AutoBattleScene.ActionCode.BEGIN_ACTION: {
					currentActor = this.findActor(actionLog[1]);
					int actionCount = (int)(long)actionLog[2];

					// The 1.2 second pause happens only when ShowTurn reports a side change, so
					// consecutive actions by the same side show no new banner.
					if(currentActor != null && this.ShowTurn(currentActor.side)) {
						yield return new WaitForSeconds(1.2f);
					}
						
					// The casting marker moves onto the acting actor and stays on until
					// END_ACTION.
					this.castingEffect.position = currentActor.cachedXform.position;
					this.castingEffect.gameObject.SetActive(true);
					currentActor.EnableSlotObject(true);
					currentActor.FireBeginAction(actionCount);

					yield return new WaitForSeconds(0.25f);
					break;
				}

				case AutoBattleScene.ActionCode.BEGIN_HELP_ACTION: {
					helper = this.findActor(actionLog[1]);
					// Help actions use their own casting marker, so the main actor's marker stays
					// where it is.
					this.helperCastingEffect.position = helper.cachedXform.position;
					this.helperCastingEffect.gameObject.SetActive(true);
					helper.EnableSlotObject(true);
					helper.FireBeginAction(1);
					
					yield return new WaitForSeconds(0.25f);
					break;
				}

				case AutoBattleScene.ActionCode.ATTACK: {
					AutoBattleActor target = this.findActor(actionLog[1]);
					int damage = (int)(long)actionLog[2];
					int finalHp = (int)(long)actionLog[3];
					object skill = actionLog[4];
					// The animation is fired by the logged trigger actor, which can differ from
					// currentActor. ApplySkill instead plays skill visuals from currentActor
					// toward the target.
					AutoBattleActor trigger = this.findActor(actionLog[5]);

					this.ApplySkill(skill, currentActor, target);

					// A target on currentActor's own side is only logged; the attack is still
					// played.
					if(target.side == currentActor.side) {
						CommonTools.Log("Something is wrong");
					}

					target.EnableSlotObject(true);
					targetActorS.Add(target);
					trigger.FireAttack(target, damage, finalHp);
					break;
				}

				case AutoBattleScene.ActionCode.HEAL: {
					AutoBattleActor target = this.findActor(actionLog[1]);
					int heal = (int)(long)actionLog[2];
					int finalHp = (int)(long)actionLog[3];
					object skill = actionLog[4];
					AutoBattleActor trigger = this.findActor(actionLog[5]);

					this.ApplySkill(skill, currentActor, target);

					// The mirror of the ATTACK check: a heal is expected on currentActor's side,
					// and a mismatch is only logged.
					if(target.side != currentActor.side) {
						CommonTools.Log("Something is wrong");
					}

					target.EnableSlotObject(true);
					targetActorS.Add(target);
					trigger.FireHeal(target, heal, finalHp);
					break;
				}

				case AutoBattleScene.ActionCode.ACTIVATE_SKILL: {
					AutoBattleActor a = this.findActor(actionLog[1]);
					int skillId       = (int)(long)actionLog[2];
					int skillLv       = (int)(long)actionLog[3];

					// Skill effects play only for actors with an AutoBattleCharacter component;
					// for other actors the entry does nothing.
					AutoBattleCharacter autoChar = a.GetComponent<AutoBattleCharacter>();
					if (null != autoChar)
						PlaySkillEffect(autoChar, skillId, skillLv);

					break;
				}

				case AutoBattleScene.ActionCode.END_HELP_ACTION:
					// Closes only the help action. currentActor and its marker stay active, and
					// every target collected since the last clear is released.
					helper.FireEndAction();
					yield return new WaitForSeconds(0.5f);

					this.helperCastingEffect.gameObject.SetActive(false);
					helper.EnableSlotObject(false);
					for(int i = 0; i < targetActorS.Count; i++) {
						targetActorS[i].EnableSlotObject(false);
					}

					helper = null;
					targetActorS.Clear();
					break;

				case AutoBattleScene.ActionCode.END_ACTION:
					// Waits 0.5 seconds after FireEndAction, then removes the casting marker and
					// slot objects and resets state for the next BEGIN_ACTION.
					currentActor.FireEndAction();
					yield return new WaitForSeconds(0.5f);

					this.castingEffect.gameObject.SetActive(false);
					currentActor.EnableSlotObject(false);
					for(int i = 0; i < targetActorS.Count; i++) {
						targetActorS[i].EnableSlotObject(false);
					}

					currentActor = null;
					targetActorS.Clear();
					break;

				case AutoBattleScene.ActionCode.END_TURN: {
					TeamSide side = TeamSide.ComTeam;
					Dictionary<AutoBattleActor.Slot, AutoBattleActor> actors = this.comTeamActors;

					// Nonzero picks the user team and its actors; zero keeps the com team
					// defaults.
					if((long)actionLog[1] != 0) {
						side = TeamSide.UserTeam;
						actors = this.userTeamActors;
					}

					// An idle turn is one whose END_TURN directly follows its BEGIN_TURN, for
					// example BEGIN_TURN at index 10 and END_TURN at 11. No BEGIN_ACTION ran to
					// show that side's banner, so it is shown here.
					bool isIdleTurn = actionIndex_beginTurn + 1 == this.actionIndex;
					if(isIdleTurn && this.ShowTurn(side)) {
						yield return new WaitForSeconds(1.2f);
					}

					bool hasEndTurnAction = false;
					// OnTurnEnd is called on every AutoBattleCharacter of the side, even after one
					// has returned true; towers and other actor types are skipped. One 0.75 second
					// wait covers them all.
					foreach(KeyValuePair<AutoBattleActor.Slot, AutoBattleActor> pair in actors) {
						AutoBattleCharacter character = pair.Value as AutoBattleCharacter;

						if(character != null && character.OnTurnEnd()) {
							hasEndTurnAction = true;
						}
					}
					
					if(hasEndTurnAction) {
						yield return new WaitForSeconds(0.75f);
					}

					break;
				}
			}

			this.actionIndex++;
		}

		// Type 12 shows the reward stored locally; every other type asks the server for the PvP
		// result.
		if(this.autoBattleType == 12) {
			this.ShowArenaReward();
		}
		else {
			RequestReward();
		}
	}

    /// <summary>
    /// Returns false and changes nothing when side is already current. Otherwise it records the
    /// side, plays the banner and marks the matching team panel active. ShowTurnMark reads
    /// currentSide, so currentSide must be assigned first.
    /// </summary>
    bool ShowTurn(TeamSide side) {
        if(this.currentSide == side) return false;
        this.currentSide = side;
        this.ShowTurnMark();

        this.userTeamUi.SetTurnActive(this.currentSide == TeamSide.UserTeam);
        this.comTeamUi.SetTurnActive(this.currentSide == TeamSide.ComTeam); 

        return true;
    }

    /// <summary>
    /// Fits the background to the screen's aspect at a fixed height of 1600 and moves the slot
    /// groups apart symmetrically. At 1920x1080 the width is about 2844.4, so offsetX = (2844.4 -
    /// 2400) * 0.5 + 50 ≈ 272.2, putting com slots at x -272.2 and user slots at +272.2. A 4:3
    /// screen gives a width of about 2133.3, so only the base 50 applies.
    /// </summary>
    void AdjustSlotToScreen() {
        // set background
		const float BG_HEIGHT = 1600.0f;
		const float BG_WIDTH = 2400.0f;

        float width = BG_HEIGHT * Screen.width / Screen.height;
        Transform bg = stage.transform.FindChild("Map/Bg");
		bg.localScale = new Vector3(width, BG_HEIGHT, 1);

		// 맵 박스 오브젝트 중앙을 기준으로 대칭적으로 슬롯 떨어지는 정도 변경

		// 디바이스 가로 길이- 게임 가로길이의 절반이 슬롯 오프셋 (1/2 = 0.5, 1/3 = 0.666~, 2/3 = 0.333~ 의 상수를 곱해서 계산해도 됨)
		float offsetX = Mathf.Max(width - BG_WIDTH, 0.0f) * 0.5f + 50.0f; // + 50:  default숫자 . 원래 이거대로 화면 전부 꽉채워서 넣으면 너무 스크롤이 멀다.

		// 적군
		this._ApplySlotOffset(-offsetX, this.stage.transform.FindChild("Map/ComSlots"));

		// 우리군
		this._ApplySlotOffset(+offsetX, this.stage.transform.FindChild("Map/UserSlots"));
    }

    /// <summary>
    /// Builds a new material on every call with the background for the current type; the overlap UI
    /// is hidden only for type 12.
    /// </summary>
    void SetBG() {
        string bgName = (autoBattleType == 12) ? "bg_arena" : "bg";
        
        Material material       = new Material(Shader.Find("Unlit/Transparent Colored"));
        material.mainTexture    = AssetBundleManager.instance.LoadBackgroundImage(bgName) as Texture;
        bgRenderer.material     = material;

        screenOverwrapUi.SetActive(!(autoBattleType == 12));
    }

    /// <summary>
    /// Overwrites the local x instead of adding to it, so repeated calls do not accumulate; y and z
    /// keep their values.
    /// </summary>
    private void _ApplySlotOffset(float offset, Transform slotXform) {
        Vector3 slotLocalPosition = slotXform.localPosition;
        slotLocalPosition.x = offset;
        slotXform.localPosition = slotLocalPosition;
    }

    /// <summary>
    /// Sets each actor's starting HP. Slot codes with no actor, such as empty slots or unplaced
    /// towers, are skipped.
    /// </summary>
    void ResetHpList(List<object> hpList) {
        for (int i = 0; i < hpList.Count; ++i) {
            var slotCode = slotCodeTableForHpList[i];
            var actor = findActor((long)slotCode);
            if (actor != null) {
                actor.ResetHp((int)((long)hpList[i]));
            }
        }
    }

    /// <summary>
    /// Same walk as ResetHpList but calls ApplyHp; OnSkip passes endHp to jump straight to the
    /// final state.
    /// </summary>
    void ApplyHpList(List<object> hpList) {
        for (int i = 0; i < hpList.Count; ++i) {
            var slotCode = slotCodeTableForHpList[i];
            var actor = findActor((long)slotCode);
            if (actor != null) {
                actor.ApplyHp((int)((long)hpList[i]));
            }
        }
    }

    AutoBattleActor findActor(object slotCodeAsObj) {
        return this.findActor((int)((long)slotCodeAsObj));
    }

    /// <summary>
    /// The sign picks the team and the absolute value is the Slot key: -3 finds com team slot 3,
    /// while 3 and 0 find user team slots. An empty slot returns null. Math.Abs throws
    /// OverflowException for int.MinValue.
    /// </summary>
    AutoBattleActor findActor(int slotCode) {
        AutoBattleActor.Slot key = (AutoBattleActor.Slot)Math.Abs(slotCode);
        Dictionary<AutoBattleActor.Slot, AutoBattleActor> dic = slotCode >= 0 ? this.userTeamActors : this.comTeamActors;

        AutoBattleActor actor = null;
        if(dic.TryGetValue(key, out actor)) {
            return actor;
        }

        return null;
    }

    /// <summary>
    /// Reads the battle type once and deletes its key, so a later load without a freshly stored
    /// type falls back to 4. The type 12 branch leaves the tower lists empty and the mercenary
    /// null, so InitializeStage places only the opponent's characters.
    /// </summary>
    void FillAutoBattleSetupInfo() {
        // read info from user DB and MemPlayerPrefs
        this.autoBattleType = MemPlayerPrefs.instance.GetInt("autoBattleType", 4);
        MemPlayerPrefs.instance.DeleteKey("autoBattleType");

        if (this.autoBattleType == 12)  {
            this.battleSetupInfo.comTeam.characterSerials       = MemPlayerPrefs.instance.GetObject("ArenaOppUserSlotInfo") as List<long>;
            this.battleSetupInfo.comTeam_defensetower_level_list      = new List<int>();
            this.battleSetupInfo.comTeam_defensetower_durability_list = new List<int>();
            this.battleSetupInfo.mercenary                      = null;

            battleSetupInfo.comTeam.teamPower = MemPlayerPrefs.instance.GetInt("ArenaOppUserTeamPower");
            battleSetupInfo.comTeam.userName  = MemPlayerPrefs.instance.GetString("ArenaOppUserName");
            this.battleSetupInfo.comTeam.userLevel                                = MemPlayerPrefs.instance.GetInt("ArenaOppUserLevel");
            // The type 12 branch stores no grade and uses 1.
            this.battleSetupInfo.comTeam.pvpGrade                                 = 1;
        }
        else {
            int opUserExp = MemPlayerPrefs.instance.GetInt("PvPOppUserExp");
            this.battleSetupInfo.comTeam.characterSerials                               = MemPlayerPrefs.instance.GetObject("PvPOppUserSlotInfo")                 as List<long>;
            this.battleSetupInfo.comTeam_defensetower_level_list                        = MemPlayerPrefs.instance.GetObject("PvPOppUserDefenseTowerLevel")        as List<int>;
            this.battleSetupInfo.comTeam_defensetower_durability_list                   = MemPlayerPrefs.instance.GetObject("PvPOppUserDefenseTowerDurability")   as List<int>;
            int mercenaryId                                     = MemPlayerPrefs.instance.GetInt   ("PvPOppUserMercenary");
            this.battleSetupInfo.mercenary                      = GameDB.instance.GetPVPMercenaryInfo(mercenaryId);

            battleSetupInfo.comTeam.teamPower                   = MemPlayerPrefs.instance.GetInt("PvPOppUserTeamPower");
            battleSetupInfo.comTeam.userName                    = MemPlayerPrefs.instance.GetString("PvPOppUserName");
            // Here the level is derived from stored experience through GameDB; the type 12 branch
            // reads a stored level instead.
            this.battleSetupInfo.comTeam.userLevel                                = GameDB.instance.GetUserLevelByExp(opUserExp);
            this.battleSetupInfo.comTeam.pvpGrade                                 = MemPlayerPrefs.instance.GetInt("PvPOppUserGrade");
        }
        
        // In both branches the user's team comes from the local UserDB.
        this.battleSetupInfo.userTeam.characterSerials      = UserDB.instance.GetCharacterSlotInfo();

		this.battleSetupInfo.userTeam.teamPower             = CharacterHelper.MyTeamPower(-1);
        battleSetupInfo.userTeam.userName                   = UserDB.instance.nick;
        this.battleSetupInfo.userTeam.userLevel                               = UserDB.instance.level;
        this.battleSetupInfo.userTeam.pvpGrade                                = UserDB.instance.pvpWarUserInfo.grade;
    }

    /// <summary>
    /// Loads the stored result for the current type. Each of the WIN, TRUN, ACTION_LOG, BEGIN_HP
    /// and END_HP keys must be present, or the indexer throws KeyNotFoundException. Stage setup
    /// follows because it applies BEGIN_HP to actors, and UI setup comes last because it receives
    /// the filled actor dictionaries.
    /// </summary>
    void Initialize() {
        // 플레이 데이터를 받아온다
        Dictionary<string, object> result = 
            ((autoBattleType == 12) ?
            MemPlayerPrefs.instance.GetObject("ArenaAutoBattleResult") :
            MemPlayerPrefs.instance.GetObject("PvPAutoBattleResult")) as Dictionary<string, object>;

        this.actionIndex = 0;
        this.battleResultInfo.win = (long)result["WIN"] != 0;
        this.battleResultInfo.finalTurn = (int)((long)result["TRUN"]);
        this.battleResultInfo.actionLog = result["ACTION_LOG"] as List<object>;
        this.battleResultInfo.beginHp = result["BEGIN_HP"] as List<object>;
        this.battleResultInfo.endHp = result["END_HP"] as List<object>;

        this.InitializeStage();
        this.InitializeUI();
    }

    /// <summary>
    /// Sums the world positions of children 3 and 4, then halves the sum. For example, (100,0,0)
    /// and (300,40,0) give (200,20,0).
    /// </summary>
    static Vector3 _CalculateSlotSpot(Transform slotRoot) {
        Vector3 spot = Vector3.zero;
        var factor = new Vector3(0.5f, 0.5f, 0.5f);
        spot += slotRoot.FindChild(3.ToString()).position;
        spot += slotRoot.FindChild(4.ToString()).position;
        spot.Scale(factor);

        return spot;
    }


    /// <summary>
    /// Slot offsets must be final before any actor copies a slot position. Actors are children of
    /// the team objects, not of the slots, so moving a slot group later leaves actors behind.
    /// </summary>
    void InitializeStage() {
        this.userTeamObject = stage.transform.FindChild("Characters/UserTeam").gameObject;
        this.comTeamObject = stage.transform.FindChild("Characters/ComTeam").gameObject;
        this.mapObject = stage.transform.FindChild("Map").gameObject;
        Transform userSlots = mapObject.transform.FindChild("UserSlots");

        // 아레나 맵에서는 유저 슬롯이 더 왼쪽으로 떨어진 곳에 있도록 수정 - 180도로 회전된 텍스쳐와 보이지 않는 슬롯 위치 때문에 발생하는 버그.
        if(this.autoBattleType == 12) {
            // Adds to the x offset that AdjustSlotToScreen already set in Awake.
            userSlots.localPosition = userSlots.localPosition + new Vector3(-41.0f, -100, 0);
        }

        for(int i = 0; i < this.battleSetupInfo.userTeam.characterSerials.Count; i++) {
            long characterSerial = this.battleSetupInfo.userTeam.characterSerials[i];
            // Zero or negative serials mark empty slots and create no actor, so their slot codes
            // later resolve to null.
            if(characterSerial <= 0) continue;

            GameObject characterObject = CommonTools.AddChild(this.userTeamObject, Resources.Load("AutoBattleCharacterPrefab") as GameObject);
            UserDB.UserOwnedCharacter ownedInfo = UserDB.instance.GetUserOwnedCharacter(characterSerial);
            AutoBattleCharacter character = characterObject.GetComponent<AutoBattleCharacter>();
            character.side = TeamSide.UserTeam;
            // The loop index goes in, and the resulting character.slot is read back to pick the
            // slot transform by number and to key the dictionary. Two actors with the same slot
            // would make Dictionary.Add throw ArgumentException.
            character.SetCharacter(i, ownedInfo);

            Transform slotXform = userSlots.FindChild(((int)character.slot).ToString());
            character.transform.position = slotXform.position;
            character.transform.localScale = Vector3.one;
            character.slotObject = slotXform.GetChild(0).gameObject;
            this.userTeamActors.Add(character.slot, character);
        }
 
        // Computed after the type 12 shift, so the spot matches where the user characters stand.
        this.spotOfUserTeam = _CalculateSlotSpot(userSlots);
        Transform comSlots        = mapObject.transform.FindChild("ComSlots");
        // 아레나 맵에서는 적 슬롯이 더 왼쪽으로 떨어진 곳에 있도록 수정 - 180도로 회전된 텍스쳐와 보이지 않는 슬롯 위치 때문에 발생하는 버그.
        if (this.autoBattleType == 12)  {
            comSlots.localPosition += new Vector3(41.0f, -100, 0);
        }

        // A serial missing from this dictionary makes the indexer in the loop below throw
        // KeyNotFoundException.
        var opUserCharacterInfo = this.autoBattleType != 12 ? 
            MemPlayerPrefs.instance.GetObject("PvPOppUserCharacterInfo") as Dictionary<long, UserDB.UserOwnedCharacter> : 
            MemPlayerPrefs.instance.GetObject("ArenaOppUserCharacterInfo") as Dictionary<long, UserDB.UserOwnedCharacter>;

        for (int i = 0; i < this.battleSetupInfo.comTeam.characterSerials.Count; i++)
        {
            long characterSerial = this.battleSetupInfo.comTeam.characterSerials[i];
            if(characterSerial <= 0) continue;

            GameObject characterObject           = CommonTools.AddChild(this.comTeamObject, Resources.Load("AutoBattleCharacterPrefab") as GameObject);
            UserDB.UserOwnedCharacter ownedInfo  = opUserCharacterInfo[characterSerial];
            AutoBattleCharacter character        = characterObject.GetComponent<AutoBattleCharacter>();
            character.side                       = TeamSide.ComTeam;
            character.SetCharacter(i, ownedInfo);

            Transform slotXform                 = comSlots.FindChild(((int)character.slot).ToString());
            character.transform.position        = slotXform.position;
            character.transform.localScale      = Vector3.one;
            character.slotObject                = slotXform.GetChild(0).gameObject;
            this.comTeamActors.Add(character.slot, character);
        }
        
        // Only the non-arena branch can set a mercenary; its slot comes from SetMercenary, not
        // from a loop index.
        var mercenary = this.battleSetupInfo.mercenary;

        if (mercenary != null)
        {
            GameObject characterObject    = CommonTools.AddChild(this.comTeamObject, Resources.Load("AutoBattleCharacterPrefab") as GameObject);
            AutoBattleCharacter character = characterObject.GetComponent<AutoBattleCharacter>();
            character.side                = TeamSide.ComTeam;
            character.SetMercenary(mercenary);

            Transform slotXform            = comSlots.FindChild(((int)character.slot).ToString());
            character.transform.position   = slotXform.position;
            character.transform.localScale = Vector3.one;
            character.slotObject           = slotXform.GetChild(0).gameObject;
            this.comTeamActors.Add(character.slot, character);
        }

        GameObject defenseTowerPrefab       = (GameObject)Resources.Load("AutobattleDefeseTower");
        var defense_tower_level_list        = this.battleSetupInfo.comTeam_defensetower_level_list;
        var defense_tower_durability_list   = this.battleSetupInfo.comTeam_defensetower_durability_list;

        for (int towerIndex = 0; towerIndex < defense_tower_level_list.Count; ++towerIndex)
        {
            int level         = defense_tower_level_list[towerIndex];
            int durability    = defense_tower_durability_list[towerIndex];
            // A tower is placed only when its level is not -1 and its durability is above 30, so
            // durability 30 is skipped and 31 is placed. The durability list is read at the same
            // index, so it must be at least as long as the level list.
            bool isTowerAlive = (level != -1) && (durability > 30);

            if (!isTowerAlive)
                continue;

            // Towers with no GameDB entry for this index and level are skipped.
            var towerInfo = GameDB.instance.GetPVPDefenseTowerInfo(towerIndex, level);

            if (towerInfo == null)
                continue;

            GameObject towerObject            = CommonTools.AddChild(this.comTeamObject, defenseTowerPrefab, false);
            AutoBattleDefenseTower towerBattle    = towerObject.GetComponent<AutoBattleDefenseTower>();
            towerBattle.SetInfo(towerIndex, towerInfo);

            Transform slotXform               = comSlots.FindChild(((int)towerBattle.slot).ToString());
            towerBattle.transform.position    = slotXform.position;
            towerBattle.slotObject            = slotXform.GetChild(0).gameObject;
            // Towers join comTeamActors, so findActor and the HP lists reach them too; END_TURN
            // skips them because they are not characters.
            this.comTeamActors.Add(towerBattle.slot, towerBattle);
        }

        this.spotOfComTeam = _CalculateSlotSpot(comSlots);
        // Runs last, so every placed actor exists when the slot codes are resolved.
        this.ResetHpList(this.battleResultInfo.beginHp);
    }

    void InitializeUI() {
        // The stored integer type is cast directly to GameMode.
        comTeamUi.Setup(this.battleSetupInfo.comTeam, this.comTeamActors, (BattleSetupInfo.GameMode)autoBattleType);
        userTeamUi.Setup(this.battleSetupInfo.userTeam, this.userTeamActors, (BattleSetupInfo.GameMode)this.autoBattleType);
        // N0 gives group separators and no decimals.
        this.turnLable.text = this.turn.ToString("N0");

		// Show versus and all the latters only for 720*1280 and higher size of screen
		this.vsUi.SetActive(Screen.width > 1100); // spec is 720 * 1280 and test1 was 768* 1231, this is it.
	}

    public void OnCharacterDie(AutoBattleCharacter character) {
    }

    public GameObject PlayCharacterDeathEffect(Transform xform)
    {
        // Returns null without playing anything when the shared battle effect has no death effect.
        if (this.battleEffect.effectDeathCharacter == null)
            return null;

        return EffectManager.Inst.PlayFxEffect(this.battleEffect.effectDeathCharacter, xform);
    }

    /// <summary>
    /// The effect is placed 10 units lower on z than the target and then parented to it, so it
    /// moves with the target. Without a configured damage effect, the named fallback effect is
    /// used.
    /// </summary>
    public GameObject PlayEffectDamage(Transform xform)
    {
        Vector3 location = xform.position;
        location.z = location.z - 10.0f;
        GameObject effect = (this.battleEffect.effectDamage != null)
            ? EffectManager.Inst.PlayFxEffect(this.battleEffect.effectDamage, location, true, false, 5.0f)
            : EffectManager.Inst.PlayEffect("DamageEffectPrefab", location);
        effect.transform.parent = xform;

        return effect;
    }

    public GameObject PlayHealEffect(Transform xform) {
        GameObject effect = EffectManager.PlayFxEffect("HealBuffEffect", xform,
            new Vector3(0.0f, 0.0f, 0.0f), true, 5.0f, FxEffectPriority.Normal);
        // Destroyed after 0.5 seconds when EffectManager returned an effect.
        if (effect != null) GameObject.Destroy(effect, 0.5f);
        return effect;
    }    

    /// <summary>
    /// Effects land on the opposing team: a com actor's effect plays at spotOfUserTeam, and any
    /// other side's plays at spotOfComTeam. Strings starting with Prefabs/ are loaded from
    /// Resources, other strings go to EffectManager by name, and either result is destroyed after
    /// 0.75 seconds. The sound plays even when there is no effect.
    /// </summary>
    public GameObject PlayActionEffect(TeamSide side, string actionEffect, string actionSound) {
        GameObject effect = null;

        if(!string.IsNullOrEmpty(actionEffect)) {
            Vector3 spot = side == TeamSide.ComTeam ? this.spotOfUserTeam : this.spotOfComTeam;

            if(actionEffect.StartsWith("Prefabs/")) {
                GameObject effectPref = Resources.Load(actionEffect) as GameObject;
				effect = EffectManager.Inst.PlayFxEffect(effectPref, spot, true, false, 5);
                if(effect != null) GameObject.Destroy(effect, 0.75f);
            }
            else {
                effect = EffectManager.Inst.PlayEffect(actionEffect, spot);
                if(effect != null) GameObject.Destroy(effect, 0.75f);
            }
        }

        if(!string.IsNullOrEmpty(actionSound)) {
            SoundManager.Inst.Play(actionSound);
        }

        return effect;
    }

    /// <summary>
    /// A win reports None as the defeat reason and any loss reports TurnOver. The characterID of
    /// the first slotted character is what is passed as slotIndex.
    /// </summary>
    private void RequestReward()
    {
		this.skipUi.SetActive(false);
		this.onGameMark.SetActive(false);

		int teamPower = CharacterHelper.MyTeamPower(-1); // summarized value
        int slotIndex = UserDB.instance.GetFirstCharacterInSlots(-1).characterID;
        BattleController.BattleDefeatReason defeatReason = battleResultInfo.win ? BattleController.BattleDefeatReason.None : BattleController.BattleDefeatReason.TurnOver;
		// PVP AutoBattle
        long oppUserGsn = MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn");
        StartCoroutine(NetworkManager.instance.RequestPVPWarResult(
            oppUserGsn,
            this.battleResultInfo.win,
            slotIndex,
            this.battleResultInfo.finalTurn,
            teamPower,
            (int)defeatReason,
            true,
            OnUserPVPWarResult));
    }

    /// <summary>
    /// On error the skip button and on-game mark come back, so OnSkip can run and send the request
    /// again. On success the result UI plays with the server reply.
    /// </summary>
    private void OnUserPVPWarResult (Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            this.skipUi.SetActive(true);
            this.onGameMark.SetActive(true);
            return;
        }

        resultUi.gameObject.SetActive(true);
        resultUi.Play(BattleSetupInfo.GameMode.PvP, this.battleResultInfo.win, result, error, battleSetupInfo.regionId, battleSetupInfo.baseId, true);
    }

    /// <summary>
    /// Reads the reward from ArenaRewardResult in MemPlayerPrefs, with no network call.
    /// </summary>
    private void ShowArenaReward()
    {
        skipUi.SetActive(false);
        onGameMark.SetActive(false);
        var result = MemPlayerPrefs.instance.GetObject("ArenaRewardResult") as Dictionary<string, object>;

        resultUi.gameObject.SetActive(true);
        resultUi.Play(BattleSetupInfo.GameMode.Arena, battleResultInfo.win, result, string.Empty, battleSetupInfo.regionId, battleSetupInfo.baseId, true);
    }

    /// <summary>
    /// Stops PlayGame and every other coroutine on this component and sets all actors to their
    /// final HP. After one second it shows or requests the result the same way the end of PlayGame
    /// does.
    /// </summary>
    void OnSkip()
    {
        this.skipUi.SetActive(false);
        this.onGameMark.SetActive(false);
        StopAllCoroutines();
        this.ApplyHpList(this.battleResultInfo.endHp);
        StartCoroutine(AsyncSkip());
    }

    IEnumerator AsyncSkip()
    {
        yield return new WaitForSeconds(1.0f);

        if (autoBattleType == 12)
        {
            this.ShowArenaReward();
        }
        else
        {
            this.RequestReward();
        }
    }

    /// <summary>
    /// The user banner slides from x +700 to -700 and the enemy banner the opposite way, both at y
    /// 110. Each tween is reset before Play, so it restarts from its beginning even if a previous
    /// banner is still moving.
    /// </summary>
    public void ShowTurnMark()
    {
        turnMarkRoot.gameObject.SetActive(true);

        TweenAlpha turnMarkTA = turnMarkRoot.GetComponent<TweenAlpha>();
        TweenPosition turnMarkTP = turnMarkRoot.GetComponent<TweenPosition>();

        const float TURN_MARK_X = 700f;

        Vector3 RIGHT = new Vector3(+TURN_MARK_X, 110, 0);
        Vector3 LEFT = new Vector3(-TURN_MARK_X, 110, 0);
        string soundName = string.Empty;

        if (this.currentSide == TeamSide.UserTeam)
        {
            this.spriteTurnStartUI.spriteName = "InGame_Message_MyTurn";
            turnMarkTP.from = RIGHT;
            turnMarkTP.to = LEFT;
            soundName = "MYTURN";
        }
        else
        {
            this.spriteTurnStartUI.spriteName = "InGame_Message_EnemyTurn";
            turnMarkTP.from = LEFT;
            turnMarkTP.to = RIGHT;
            soundName = "ENEMYTURN";
        }

        this.spriteTurnStartUI.alpha = 1.0f;
        this.spriteTurnStartUI.MakePixelPerfect();

        turnMarkTA.Reset();
        turnMarkTA.Play(true);
        turnMarkTP.Reset();
        turnMarkTP.Play(true);

        SoundManager.Inst.Play(soundName);
    }

    /// <summary>
    /// skillObj is a list of [id, level] pairs, and Convert.ToInt32 reads them whether boxed as
    /// long or int. targetCharacter is null when the target is not a character and is passed on
    /// unchanged.
    /// </summary>
    void ApplySkill(object skillObj, AutoBattleActor currentActor, AutoBattleActor targetActor) {
        List<object> skillList = skillObj as List<object>;
        if(skillList == null || skillList.Count == 0) {
            return;
        }

        AutoBattleCharacter currentCharacter = currentActor as AutoBattleCharacter;
        AutoBattleCharacter targetCharacter = targetActor as AutoBattleCharacter;

        if(currentCharacter == null /* skip for defense towers */) {
            // 방어권탑의 경우, cast, back effect 도 없이 hit effect 만 사용하므로 여기를 지나치게 됨.
            return;
        }

        foreach(object skill in skillList) {
            List<object> pair = skill as List<object>;
            int skillId       = Convert.ToInt32(pair[0]);
            int skillLv = Convert.ToInt32(pair[1]);

            // play effect
            currentCharacter.PlaySkillEffect_(targetCharacter, skillId, skillLv);
        }

    }

    /// <summary>
    /// Builds a Skill from id and level through SkillHelper and gives it to the character to play.
    /// </summary>
    void PlaySkillEffect(AutoBattleCharacter autoChar, int skillId, int skillLv) {
        Skill skill = SkillHelper.CreateSkill(skillId, skillLv);
        autoChar.PlaySkillEffect(skill);
    }

    IEnumerator _EnforceTeamPower(TeamSide side, int teamPower) {
        // The total of 2.5 seconds must match PlayGame's wait. After 0.2 seconds the shield effect
        // and label appear for the remaining 2.3 seconds; the label's fade starts at 1.3 and lasts
        // 2.3 - 1.3 = 1.0 second.
        float remainTime = 2.5f;

        // to effect
        float current = 0.2f;
        yield return new WaitForSeconds(current);
        remainTime -= current;

        GameObject effect = null;
        effect = GameObject.Instantiate(Resources.Load("Prefabs/EffectsFx/FX_BaseShalterEffect") as GameObject) as GameObject;
        // x -640 for the com side and +640 for the user side, the same left and right split as the
        // slot groups.
        Vector3 location = (side == TeamSide.ComTeam) ? new Vector3(-640, 0, 0) : new Vector3(+640, 0, 0);
        effect.transform.localPosition = location;

        SoundManager.Inst.Play("SHIELD");

        GameObject desc = null;

        // place target transform of desc capsule
        Transform effectXform = effect.transform;
        // This empty child of the effect is the anchor that the label's UIFollowTarget tracks,
        // offset up and to the left of the effect.
        GameObject descTarget = new GameObject("descTarget");
        Transform descTargetXform = descTarget.transform;
        descTargetXform.parent = effectXform;
        descTargetXform.localPosition = new Vector3(-80, 110, -10);

        GameObject descPrefab = Resources.Load("Prefabs/UI/Battle/BattleSkillInfo") as GameObject;
        desc = CommonTools.AddChild(ui, descPrefab, false);
        // clear position
        Transform descXform = desc.transform;
        descXform.localPosition = Vector3.zero;
        descXform.localScale = Vector3.one;

        // tween
        float delay = 1.3f;
        TweenAlpha tween = TweenAlpha.Begin(desc, remainTime - delay, 0f);
        tween.delay = delay;
        tween.method = UITweener.Method.EaseOut;

        // set all components we need
        desc.name = "desc";
        UIFollowTarget follow = desc.AddComponent<UIFollowTarget>();

        follow.gameCamera = this.battleCamera;
        follow.uiCamera = UICamera.currentCamera;
        follow.target = descTargetXform;

        desc.SetActive(true);

        // set desc capsule
        Color32[,] skillColorS = new Color32[2, 2]{ { new Color32(255, 245, 215, 255), new Color32(215, 70, 50, 255) },
                                                    { new Color32(223, 255, 255, 255), new Color32(75, 140, 220, 255) } };
        // Row 0 colors the com side and row 1 the user side; column 0 tints the label and column 1
        // the icon background.
        int colorIndex = (side == TeamSide.ComTeam) ? 0 : 1;

        UISprite icon = descXform.FindChild("SkillIcon").GetComponent<UISprite>();
        icon.spriteName = "Icon_Skill_11";

        UILabel label = descXform.FindChild("SkillName").GetComponent<UILabel>();
        int buff = GameDB.instance.GetBalanceSettingValue("arena_defensive_power_buff");
        label.text = Localization.LocalizeFormat("ARENA_DEFENSIVE_POWER_BUFF_DESC", buff);
        label.color = skillColorS[colorIndex, 0];

        UISprite iconBG = descXform.FindChild("BG").GetComponent<UISprite>();
        iconBG.color = skillColorS[colorIndex, 1];    

        AutoBattleTeamUi teamUi = (side == TeamSide.ComTeam) ? comTeamUi : userTeamUi;
        // The team power display is given the same 2.3 seconds the effect remains.
        teamUi.UpdateTeamPower(teamPower, remainTime);

        yield return new WaitForSeconds(remainTime);

        // The anchor is a child of the effect and is destroyed with it, but the label lives under
        // ui and needs its own Destroy.
        GameObject.Destroy(effect);
        GameObject.Destroy(desc);
    }
}
