/*
 * Runs one battle participant, either a character or a map object: it keeps hit points and stats,
 * builds its HUD and damage UI, counts collisions, resolves attacks and damage, and handles death.
 * An attack starts in Attack on the acting side, which picks a critical, applies debuff skills,
 * computes damage through BattleHelper and calls the target's Damage. Damage runs OnDefence, feeds
 * combo and leader gauge to the turn team's controller, lowers hp, tries revival skills and defers
 * Die. Hit points and each stat are stored XORed with a random key that is redrawn on every write.
 * Awake must run before SetTeamSide, and SetTeamSide must run before any damage reaches the team
 * bookkeeping at the end of Damage.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base behaviour for battle actors; subclasses hook in through the virtual members
/// SetControlState, OnSetTeamSide, the OnCollision handlers, OnDefence, OnDie and the buff methods,
/// whose base bodies here are empty or minimal.
/// </summary>
public class Actor : MonoBehaviour 
{
	#region Definition
	/// <summary>
	/// Within this class only Wait is ever assigned: in Awake, ReAwake, OnTurnStart and OnTurnEnd.
	/// </summary>
	public enum ControlState
	{
		Wait,
		Move,
		Act,
		End,
	}

    /// <summary>
    /// Five stat slots, indexed by casting eStatType to int; an index outside 0 to 4 throws
    /// IndexOutOfRangeException. Each slot stores the value XORed with its own key, and the indexer
    /// XORs it back: setting 120 with key 5 stores 125, and reading gives 125 ^ 5 = 120.
    /// </summary>
    public class _stats
    {
        public int[] statsvalue = new int[5];
        public int[] statsencode = new int[5];

        public int this[int index]
        {
            get { return statsvalue[index] ^ statsencode[index]; }
            // A new key is drawn on every write, so the stored array changes even when the same
            // value is written again; the integer Random.Range excludes its upper bound, giving
            // keys from 0 to 5999999.
            set { statsencode[index] = UnityEngine.Random.Range(0, 6000000); statsvalue[index] = value ^ statsencode[index]; }
        }

        private int _magic_defence_ratio = 0;
        private int _magic_defence_ratio_decoded = 0;
        /// <summary>
        /// Uses the same XOR scheme. Both fields start at 0, so this reads 0 until Awake writes
        /// 100. It is a percentage applied to defence in magic_defence.
        /// </summary>
        public int magicDefenceRatio
        {
            get { return _magic_defence_ratio ^ _magic_defence_ratio_decoded; }
            set { _magic_defence_ratio_decoded = UnityEngine.Random.Range(0, 6000000); _magic_defence_ratio = value ^ _magic_defence_ratio_decoded; }
        }
    }
	#endregion

	/// <summary>
	/// Backing field. The public setter goes through the virtual SetControlState, so a subclass can
	/// react to every change, including the one made during Awake.
	/// </summary>
	protected Actor.ControlState _controlState;
	public Actor.ControlState controlState
	{
		get { return _controlState; }
		set 
		{ 
			SetControlState(value);
		}
	}
	
	public string collisionAttackSoundName = string.Empty;

	/// <summary>
	/// Hp 값 암호화 처리
	/// </summary>
	private int m_hp;
	/// <summary>
	/// Key for m_hp; m_hp alone is not the hit point value. Both start at 0, so hp reads 0 before
	/// its first write.
	/// </summary>
	private int encodevalue;

    /// <summary>
    /// statsBuffed is what power, defence and speed report; statsOriginal is only read by
    /// GetOriginalStat and GetAddBuffedStat, whose difference is the net buff.
    /// </summary>
    protected _stats statsOriginal = new _stats();
    protected _stats statsBuffed = new _stats();
	/// <summary>
	/// Maximum Hp 값 암호화 처리
	/// </summary>
	private int m_maxHp;

	/// <summary>
	/// Hp Bar
	/// </summary>
	protected tk2dSprite hpBar;

	/// <summary>
	/// Hp Bar Background Image
	/// </summary>
	protected tk2dSprite hpBarBg;

	//HUD의 기본 대상이 되는 액터의 StatusText
	protected GameObject targetForHudText;
	/// <summary>
	/// Instantiated under HUDRoot rather than under this actor, so OnDestroy must destroy it
	/// explicitly or it would outlive the actor.
	/// </summary>
	protected DamageUIController damageUI;
	/// <summary>
	/// 클래스 아이콘
	/// </summary>
	protected tk2dSprite classIcon;
	protected tk2dSprite leaderIcon;
	protected UISprite selectCursor;

	// Exclusive with each other
	private Dictionary<BuffType, Buff> _buffList = new Dictionary<BuffType, Buff>();
	/// <summary>
	/// Returns the live dictionary, so callers can add or remove entries directly. Because it is
	/// keyed by BuffType, an actor holds at most one buff of each type.
	/// </summary>
	public Dictionary<BuffType, Buff> buffList { get { return _buffList; } }

	private ProtectionEffect _protectionEffect = new ProtectionEffect();
	public ProtectionEffect protectionEffect { get { return _protectionEffect; } }

	
	/// <summary>
	/// Starts as a BattleUltimateSkillNone instance, so it is non-null until something assigns null
	/// through the setter.
	/// </summary>
	private BattleUltimateSkill _ultimateSkill = new BattleUltimateSkillNone();
	public BattleUltimateSkill ultimateSkill { get { return _ultimateSkill; } set { _ultimateSkill = value; } }

	//운영툴에서 지정한 스킬
	[SerializeField]
	private List<Skill> _skillList = new List<Skill>();
	/// <summary>
	/// The only list GetSkillsByType filters; the class-skill and added-skill lists below are
	/// returned as they are and are not searched by it.
	/// </summary>
	public List<Skill> skillList { get { return _skillList; } }

	//캐릭터 클래스에 의해 추가된 스킬
	protected List<Skill> _characterClassSkillList = new List<Skill>();
	public List<Skill> GetCharacterSkillList() { return _characterClassSkillList; }
	
	//장비에 의해 추가된 스킬
	protected List<Skill> _characterSkillList = new List<Skill>();

	//보조스킬에 의해 추가된 스킬
	protected List<Skill> _addedSkillList = new List<Skill>();
	public List<Skill> GetAddedCharacterSkillList() { return _addedSkillList; }

	private ComboBonusEffect _comboBonusEffect;
	public ComboBonusEffect comboBonusEffect
	{
		get { return _comboBonusEffect; }
		set { _comboBonusEffect = value; }
	}

	GameObject skillEffect;

    /// <summary>
    /// Number of position samples CheckDeltaMove keeps before it judges whether the body has
    /// stalled.
    /// </summary>
    static readonly int samplecount = 15;
    protected float timeSinceCollision = 0;
    /// <summary>
    /// Sliding window of sampled local x,y positions. collectcount counts FixedUpdate calls between
    /// samples.
    /// </summary>
    protected Queue<Vector2> collectVec = new Queue<Vector2>(samplecount);
    int collectcount = 0;

	#region Define
    Actor killer;
    Character originalKiller;
	#endregion

    /// <summary>
    /// The order matters: hp copies whatever maxHp already holds, and hpBar has not been looked up
    /// yet, so this write does not rescale any bar.
    /// </summary>
    protected void Awake()
    {
        hp = maxHp;

        // 마법 방어의 기본 값은 일반 방어와 같다.
        statsOriginal.magicDefenceRatio = 100;
        statsBuffed.magicDefenceRatio = 100;

        // 캐릭터가 초반에 NeutralObject로 되어 있는 건 뭘까...
        //  캐릭터 생성하자마자 아래 Set함수로 간단하게 처리하는게 좋겠네.
        this.side = TeamSide.NeutralTeam;
        this.controlState = ControlState.Wait;
        this.collisionCount = 0;
        this.oppCollisionCount = 0;
        this.myCollisionCharacterCount = 0;
        missileCount = 0;

        // Cached for FixedUpdate, which does nothing while this is null.
        cachedRigidBody = rigidbody;

        if (collider != null)
        {
            // Records the collider's bounds centre relative to the transform at Awake time;
            // centerPos subtracts this offset from the current position.
            boundCenterOffset = transform.position - collider.bounds.center;
        }
        else
        {
            boundCenterOffset = transform.position - Vector3.zero;
        }

        #region Find Actor Hud
        // Stays 0 when there is no ActorHud child; it later sets the height of TargetForHudText.
        float hud_y = 0f;
        Transform ActorHud = transform.FindChild("ActorHud");
        if(ActorHud)
        {
            Transform hp_transform = ActorHud.FindChild("HpBar");
            if (hp_transform)
            {
                // FindChild returns null when a child is missing, and GetComponent would then
                // throw, so HpBar must contain both hpbar_foreground and hpbar_background.
                hpBar = hp_transform.FindChild("hpbar_foreground").GetComponent<tk2dSprite>();
                hpBarBg = hp_transform.FindChild("hpbar_background").GetComponent<tk2dSprite>();
            }
            hud_y = ActorHud.transform.localPosition.y;

            actorHUD = ActorHud.gameObject.GetComponent<ActorHud>();
            if (actorHUD == null)
                actorHUD = ActorHud.gameObject.AddComponent<ActorHud>();

            // Links the HUD back to this actor, whether the component was found or added.
            actorHUD.SetActor(this);
        }
        #endregion

        // Only actors tagged Character get this object, and its presence later decides whether the
        // skill HUD and select cursor are created.
        if (isCharacter)
        {
            targetForHudText = new GameObject("TargetForHudText");
            targetForHudText.transform.parent = transform;
            targetForHudText.transform.localPosition = new Vector3(0, hud_y, this.centerPos.z);
        }
        aniSprite = GetComponent<tk2dAnimatedSprite>();
        if (aniSprite)
		{
			// Routes clip completion to the virtual AnimationCompleteDelegate so subclasses can
			// chain animations.
			aniSprite.animationCompleteDelegate = AnimationCompleteDelegate;
		}

        if (gameObject.GetComponent<BattleObjectZSorter>() == null)
            gameObject.AddComponent<BattleObjectZSorter>();

        die_deathzone = false;
        // The damage UI is built only for actors with an ActorHud child. It needs a scene object
        // named UI Camera and a live BattleController with a battle camera, or a null reference is
        // thrown.
        if (gameObject.transform.FindChild("ActorHud") != null)
        {
            GameObject UICamera = GameObject.Find("UI Camera");
            Camera ui_camera = UICamera.GetComponent<Camera>();
            GameObject Prefab_DamageUI = Resources.Load("Prefabs/UI/DamageUI") as GameObject;
            // Parented to the HUD root instead of the actor, so the numbers are drawn in UI space
            // and follow the actor through the two cameras given to Init.
            GameObject damageUI_temp = CommonTools.AddChild(HUDRoot.go, Prefab_DamageUI);

            damageUI = damageUI_temp.GetComponent<DamageUIController>();
            damageUI.Init(ui_camera, BattleController.instance.battleCamera.camera, this.transform);

            // Character 만이 HUD Text를 갖도록 한다.
            if (targetForHudText != null)
            {
                // The skill HUD is a child of the damage UI, raised 120 units, so it moves with
                // the damage UI and is destroyed with it.
                var skillHudObj = CommonTools.AddChild(damageUI_temp, Resources.Load("Prefabs/UI/Battle/BattleSkillHud") as GameObject);
                skillHudObj.transform.localPosition += new Vector3(0, 120, 0);
                skillHud = skillHudObj.GetComponent<BattleSkillUI>();

                {
                    var tmp = Resources.Load("Prefabs/Common/SelectCursorPrefab") as GameObject;
                    // damageUI_temp is reused here and now refers to the cursor object, placed 80
                    // units above the damage UI.
                    damageUI_temp = CommonTools.AddChild(damageUI_temp, tmp);
                    damageUI_temp.transform.localPosition += new Vector3(0, 80, 0);
                    selectCursor = damageUI_temp.gameObject.transform.Find("Sprite").GetComponent<UISprite>();
                    // The cursor starts hidden; other code enables it for selection.
                    selectCursor.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Repeats Awake's setup. It does not call actorHUD.SetActor, every run creates another
    /// TargetForHudText object, and the damage UI objects are replaced by a new set.
    /// </summary>
    protected void ReAwake()
    {
        hp = maxHp;

        // 마법 방어의 기본 값은 일반 방어와 같다.
        statsOriginal.magicDefenceRatio = 100;
        statsBuffed.magicDefenceRatio = 100;

        // 캐릭터가 초반에 NeutralObject로 되어 있는 건 뭘까...
        //  캐릭터 생성하자마자 아래 Set함수로 간단하게 처리하는게 좋겠네.
        this.side = TeamSide.NeutralTeam;
        this.controlState = ControlState.Wait;
        this.collisionCount = 0;
        this.oppCollisionCount = 0;
        this.myCollisionCharacterCount = 0;
        missileCount = 0;

        cachedRigidBody = rigidbody;

        if (collider != null)
        {
            boundCenterOffset = transform.position - collider.bounds.center;
        }
        else
        {
            boundCenterOffset = transform.position - Vector3.zero;
        }

        #region Find Actor Hud
        float hud_y = 0f;
        Transform ActorHud = transform.FindChild("ActorHud");
        if (ActorHud)
        {
            Transform hp_transform = ActorHud.FindChild("HpBar");
            if (hp_transform)
            {
                hpBar = hp_transform.FindChild("hpbar_foreground").GetComponent<tk2dSprite>();
                hpBarBg = hp_transform.FindChild("hpbar_background").GetComponent<tk2dSprite>();
            }
            hud_y = ActorHud.transform.localPosition.y;

            // actorHUD is assigned only when the component has to be added; if ActorHud already
            // has one, the reference from the earlier run is kept.
            if (ActorHud.gameObject.GetComponent<ActorHud>() == null)
                actorHUD = ActorHud.gameObject.AddComponent<ActorHud>();
        }
        #endregion

        if (isCharacter)
        {
            targetForHudText = new GameObject("TargetForHudText");
            targetForHudText.transform.parent = transform;
            targetForHudText.transform.localPosition = new Vector3(0, hud_y, this.centerPos.z);
        }
        aniSprite = GetComponent<tk2dAnimatedSprite>();
        if (aniSprite)
        {
            aniSprite.animationCompleteDelegate = AnimationCompleteDelegate;
        }

        if (gameObject.GetComponent<BattleObjectZSorter>() == null)
            gameObject.AddComponent<BattleObjectZSorter>();

        die_deathzone = false;
        if (gameObject.transform.FindChild("ActorHud") != null)
        {
            GameObject UICamera = GameObject.Find("UI Camera");
            Camera ui_camera = UICamera.GetComponent<Camera>();
            GameObject Prefab_DamageUI = Resources.Load("Prefabs/UI/DamageUI") as GameObject;
            // The previous damage UI, with the skill HUD and cursor under it, lives under HUDRoot
            // rather than this actor, so it is destroyed before the new set replaces it.
            if (damageUI != null)
                Destroy(damageUI.gameObject);
            GameObject damageUI_temp = CommonTools.AddChild(HUDRoot.go, Prefab_DamageUI);

            damageUI = damageUI_temp.GetComponent<DamageUIController>();
            damageUI.Init(ui_camera, BattleController.instance.battleCamera.camera, this.transform);

            // Character 만이 HUD Text를 갖도록 한다.
            if (targetForHudText != null)
            {
                var skillHudObj = CommonTools.AddChild(damageUI_temp, Resources.Load("Prefabs/UI/Battle/BattleSkillHud") as GameObject);
                skillHudObj.transform.localPosition += new Vector3(0, 120, 0);
                skillHud = skillHudObj.GetComponent<BattleSkillUI>();

                {
                    var tmp = Resources.Load("Prefabs/Common/SelectCursorPrefab") as GameObject;
                    damageUI_temp = CommonTools.AddChild(damageUI_temp, tmp);
                    damageUI_temp.transform.localPosition += new Vector3(0, 80, 0);
                    selectCursor = damageUI_temp.gameObject.transform.Find("Sprite").GetComponent<UISprite>();
                    selectCursor.enabled = false;
                }
            }
        }
    }
	
	/// <summary>
	/// Idle starts after Awake has hooked the animated sprite; the spring counter is reset at the
	/// same point.
	/// </summary>
	protected void Start () 
	{
		PlayAnimation("idle");
        spingCollisionCount = 0;
	}

	protected virtual void SetControlState(Actor.ControlState cs)
	{
		_controlState = cs;
	}
	
	/// <summary>
	/// Grows every frame and is reset to 0 by the collision handlers, so it measures the time since
	/// the last collision.
	/// </summary>
	protected void Update()
	{
        timeSinceCollision += Time.deltaTime;
	}

    /// <summary>
    /// When the body is moving, its position is sampled; when it stands still, old samples are
    /// dropped so the next movement is judged on fresh data. collectcount is not reset here.
    /// </summary>
    protected void FixedUpdate()
    {
        if (cachedRigidBody == null)
            return;

        if(cachedRigidBody.velocity.sqrMagnitude > 0)
            CheckDeltaMove();
        else if(collectVec.Count > 0)
            collectVec.Clear();

        lastVelocity = cachedRigidBody.velocity;
    }

    /// <summary>
    /// A sample is taken when collectcount is 0, and the counter wraps once it exceeds 15, so the
    /// calls with values 0 through 16 make a sample every 16 physics steps. With 15 samples the
    /// loop adds consecutive differences, which sum to newest minus oldest. For example, oldest
    /// (100,50) and newest (103,54) give (3,4), with a magnitude of 5. Below 7 local units the body
    /// is stopped and put to sleep. Otherwise the oldest sample is dropped and the new one is
    /// added, so the window slides. The result is ignored by FixedUpdate.
    /// </summary>
    bool CheckDeltaMove()
    {
        collectcount = collectcount > samplecount ? 0 : collectcount;
        if (collectcount == 0)
        {
            if (collectVec.Count >= samplecount)
            {
                Vector2 result = new Vector2();
                Vector2 before = collectVec.ElementAt(0);
                foreach (var after in collectVec)
                {
                    result += after - before;
                    before = after;
                }

                if (result.magnitude < 7)
                {
                    cachedRigidBody.velocity = Vector3.zero;
                    cachedRigidBody.angularVelocity = Vector3.zero;
                    cachedRigidBody.Sleep();

                    collectVec.Clear();
                    collectcount = 0;

                    return true;
                }
                collectVec.Dequeue();
            }

            collectVec.Enqueue(new Vector2(transform.localPosition.x, transform.localPosition.y));
        }

        collectcount++;
        return false;
    }

	/// <summary>
	/// The skill HUD and damage UI live under HUDRoot, so they are destroyed here; the null
	/// assignments make a second pass harmless.
	/// </summary>
	private void OnDestroy()
	{
		if( skillHud != null )
		{
			Destroy(skillHud.gameObject);
			skillHud = null;
		}

		if( damageUI != null )
		{
			Destroy(damageUI.gameObject);
			damageUI = null;
		}
	}

	#region TeamSide
	/// <summary>
	/// Set only through SetTeamSide; null until then.
	/// </summary>
	protected Team team { get; private set; }
	public TeamSide side { get; private set; }	
	/// <summary>
	/// Null when no team is assigned yet, so callers must check.
	/// </summary>
	public Dictionary<long, Character> teamChracters { get { return team == null ? null : team.characters; } }

	/// <summary>
	/// team must be non-null because its side is read at once. Side is set before the damage colour
	/// and bar sprites, which depend on it. The virtual OnSetTeamSide runs last, so overrides see
	/// both team and side already set. hpBarBg is assumed present whenever hpBar is, since Awake
	/// finds them together.
	/// </summary>
	public void SetTeamSide(Team team)
	{
		this.team = team;
		this.side = team.side;

		if( damageUI != null )
		{
			damageUI.SetDamageColor(side);
		}

		// VCS Battle
        if ((BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP_Preview || BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.PvP_Rank_Event_Preview) && hpBar)
        {
            // In the preview modes every bar uses the my-team sprite.
            hpBar.spriteId = hpBar.GetSpriteIdByName("InGame_HP_Bar_MyTeam");
            hpBarBg.spriteId = hpBarBg.GetSpriteIdByName("InGame_HP_BG");

            hpBar.color = new Color(1f, 1f, 1f);
        }
		else if(hpBar)
		{
			if(side == TeamSide.UserTeam)
			{
				hpBar.spriteId = hpBar.GetSpriteIdByName("InGame_HP_Bar_MyTeam");
				hpBarBg.spriteId = hpBar.GetSpriteIdByName("InGame_HP_BG");
			}
			else
			{
				hpBar.spriteId = hpBar.GetSpriteIdByName("InGame_HP_Bar_Enemy");	
				hpBarBg.spriteId = hpBar.GetSpriteIdByName("InGame_HP_BG");
			}
			
			hpBar.transform.localPosition = new Vector3(4.0f, 0, -1);	//hpbar 는 가끔씩 -1.0001 이 되는경우가 있어 보정값을 준다..
			
			if(hpBar.transform.parent != null && hpBar.transform.parent.name == "HpBar")
			{
				hpBar.transform.parent.localPosition = new Vector3(hpBar.transform.parent.localPosition.x, hpBar.transform.parent.localPosition.y, -1);	//Leader Sprite 가 튀기때문
			}
		}

		OnSetTeamSide(team);
	}
	
	/// <summary>
	/// In the boss branch, hpBar is tinted red before the leaderIcon check, so the bar changes even
	/// without an icon, and hpBar must be non-null for a boss. Each branch picks a fixed sprite id
	/// and offsets. The boss branch keeps the icon's x and raises y to 60, while the other branch
	/// resets x to 0 and sets y to -6. The icon's Sprite child gets its own y, and the icon is
	/// activated.
	/// </summary>
	public virtual void ChangeEnemyLeaderHPBar(bool isBoss)
	{
		int spriteID = 0;
		float iconY = 0f;

		if( isBoss == true )
		{
			hpBar.color = new Color(1.0f, 0.0f, 0.0f);
			spriteID = 32;
			iconY = -55f;
		}
		else
		{
			spriteID = 21;
			iconY = -3;
		}

		if( leaderIcon == null )
			return;

		leaderIcon.spriteId = spriteID;
		Vector3 leaderPos = leaderIcon.transform.localPosition;
		{
			if( isBoss == true )
			{
				leaderPos.y = 60f;
			}
			else
			{
				leaderPos.x = 0f;
				leaderPos.y = -6f;
			}
		}
		leaderIcon.transform.localPosition = leaderPos;

		var spriteFx = leaderIcon.transform.FindChild("Sprite");
		if (spriteFx != null)
		{
			var pos = spriteFx.localPosition;
			pos.y = iconY;
			spriteFx.localPosition = pos;
		}
		
		leaderIcon.gameObject.SetActive(true);
	}
	
	protected virtual void OnSetTeamSide(Team team)
	{}
	#endregion TeamSide

	#region Animation
	/// <summary>
	/// Once the dead clip is playing, nothing replaces it, so the death pose sticks. A damage clip
	/// cannot cut off an attack clip. Without an animated sprite this does nothing.
	/// </summary>
	public void PlayAnimation(string clipName)
	{
		if (aniSprite)
		{
			if (aniSprite.IsPlaying("dead"))
				return;

			if (aniSprite.IsPlaying("attack") && clipName == "damage")
				return;

			aniSprite.Play(clipName);
		}
	}

	public virtual void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
	{}
	#endregion Animation

	#region Actor Status

    #region moveCount
    public int moveCount { get; set; }
    #endregion moveCount

    #region collisionCount
    /// <summary>
    /// Incremented on every physics collision during GamePlay, including ones with objects that
    /// have no Actor.
    /// </summary>
    public int collisionCount { get; protected set; }
	#endregion collisionCount

	#region oppCollisionCount
	/// <summary>
	/// Incremented only while this actor's side is attacking and the other actor is on a different
	/// side.
	/// </summary>
	public int oppCollisionCount { get; protected set; }
	#endregion oppCollisionCount

    #region oppCollisionCount
    public int myCollisionCharacterCount { get; protected set; }
	#endregion oppCollisionCount

    #region NonCollisionAttackCharacterCount
    /// <summary>
    /// Incremented in Attack for Missile and Area hits on character targets.
    /// </summary>
    public int nonCollisionAttackCharacterCount { get; protected set; }
    #endregion NonCollisionAttackCharacterCount

	#region IsUnbeatable
	/// <summary>
	/// Check Unbeatable actor. (Actor's do not have hp bar are unbeatable.)
	/// </summary>
	/// <returns>True if unbeatable</returns>
	public bool IsUnbeatable()
    {
        // Actors without an hp bar cannot be hurt: Damage returns 0 at once and Attack skips them.
        if (hpBar == null)
            return true;
        else
            return false;
    }
    #endregion IsUnbeatable

    #region CollisionSpring
    public int spingCollisionCount { get; private set; }

    public void ResetCollisionSpring()
    {
        spingCollisionCount = 0;
    }
    public void CollisionSpring()
    {
        spingCollisionCount++;
    }
    #endregion CollisionSpring

    /// <summary>
    /// Both this setter and hp rescale the bar, so the final width is right whichever is set last.
    /// For hp 30 and maxHp 120, the x scale is 0.25. A maxHp of 0 or less skips the rescale and
    /// avoids dividing by zero.
    /// </summary>
    public int maxHp
	{
		get { return m_maxHp; }
		set 
		{ 
			m_maxHp = value;
			if (hpBar && maxHp > 0)
			{
				hpBar.scale = new Vector3(1.0f * (float)hp / (float)maxHp, 1.0f, 1.0f);
			}
		}
	}

	public int hp
	{
		// Each write draws a new key and stores value ^ key; the getter XORs them again to recover
		// the value.
		get { return m_hp ^ encodevalue; }
		set 
		{
			encodevalue = UnityEngine.Random.Range(0, 6000000);
			m_hp = value ^ encodevalue;
			
			if (hpBar && maxHp > 0)
			{
				hpBar.scale = new Vector3(1.0f * (float)hp / (float)maxHp, 1.0f, 1.0f);
			}
		}
	}

    public int power
    {
        get { return statsBuffed[(int)eStatType.Power]; }
    }

	public int defence
	{
        get { return statsBuffed[(int)eStatType.Defence]; }
	}

	public int speed
	{
        get { return statsBuffed[(int)eStatType.Speed]; }
	}

    public int magic_defence_ratio
    {
        get { return statsBuffed.magicDefenceRatio; }
    }
    /// <summary>
    /// Integer arithmetic: defence 250 at ratio 80 gives 200, and defence 33 at ratio 50 gives 16
    /// because the division truncates.
    /// </summary>
    public int magic_defence
    {
        get { return defence * magic_defence_ratio / 100; }
    }

    public CharacterRace race
    {
        get;
        protected set;
    }
	#endregion Actor Status
	
	#region Actor Type
    /// <summary>
    /// Actor type comes from the GameObject tag, not the component class.
    /// </summary>
    public bool isCharacter
    {
        get { return CompareTag("Character") ? true : false; }
    }

    public bool isMapObject
    {
        get { return CompareTag("MapObject") ? true : false; }
    }
	#endregion Actor Type
	
	#region Body Position
	public Vector3 bottomPos
	{
		get 
		{ 
			return transform.position;
		}
	}

	/// <summary>
	/// Both branches compute the same thing: the current position minus the offset recorded in
	/// Awake.
	/// </summary>
	public Vector3 centerPos
	{
		get
		{
			if (collider == null)
			{
                return transform.position - boundCenterOffset;
			}
			else
			{
                return transform.position - boundCenterOffset;
			}
		}
	}

    public Vector3 boundCenterOffset
	{
		get;
		protected set;
	}
	#endregion Body Position
	
	public tk2dAnimatedSprite aniSprite
	{
		get;
		set;
	}
	
	public Vector2 lastVelocity
	{
		get;
		protected set;
	}

    public ActorHud actorHUD
    {
        get;
        protected set;
    }

    public BattleSkillUI skillHud
    {
        get;
        protected set;
    }

    public CharacterDialogueBox dialogueBox
    {
        get;
        set;
    }

    public DamageUIController getDamageUI
    {
        get { return damageUI; }
    }

    

    /// <summary>
    /// Collisions outside the GamePlay state change nothing, so counters and timers move only
    /// during play.
    /// </summary>
    protected virtual void OnCollisionEnter(Collision collision)
    {
        if (BattleController.instance.gameState != BattleController.BattleSceneState.GamePlay)
            return;

        Actor target = collision.gameObject.GetComponent<Actor>();

		// Only the user team's acting character goes through the reflect logic, and team must be
		// set. When a reflect is armed and the collided transform has the same name as the reflect
		// object, the actor is moved to the reflect centre plus its bound offset, and its velocity
		// is turned to reflectDir at its current speed. InitReflect runs whether or not the names
		// match, so an armed reflect is used up by the next collision.
		if( side == TeamSide.UserTeam 
			&& this.team.teamController.actingCharacter == this )
		{
			//충돌을 강제로 제어한다.
			UserTeamController userController = this.team.teamController as UserTeamController;
			lock (this)
			{
				if (userController.isRefelct)
				{
					if (userController.reflectObject.name.Equals(collision.transform.name))
					{
						transform.position = userController.reflectCenterPos + boundCenterOffset;
						cachedRigidBody.velocity = userController.reflectDir.normalized * cachedRigidBody.velocity.magnitude;
					}
					userController.InitReflect();
				}
			}
		}

        // OnCollisionCommon always runs first; then exactly one side handler runs, chosen by
        // comparing this actor's side with the current attack side.
        if (target != null)
        {
            OnCollisionCommon(target);

            if (BattleController.instance.curAttackSide == side)
                OnCollisionAttackSide(target);
            else if (BattleController.instance.curAttackSide != side)
                OnCollisionDefenceSide(target);
        }

        collisionCount++;

        /// !!!!!!!!!  SFX 중복 음원 재생을 막기위한 코드 강제 초기화
        timeSinceCollision = 0;
    }

	/// <summary>
	/// Counts only targets on the other side, so bumping allies does not raise the opposing count.
	/// </summary>
	protected virtual void OnCollisionAttackSide(Actor target)
	{
		if (target.side != this.side)
			oppCollisionCount++;

        /// !!!!!!!!!  SFX 중복 음원 재생을 막기위한 코드 강제 초기화
        timeSinceCollision = 0;
	}

	protected virtual void OnCollisionDefenceSide(Actor target)
	{}

    protected virtual void OnCollisionCommon(Actor target)
    {}

    /// <summary>
    /// Requires the damage UI; actors without an ActorHud child have none.
    /// </summary>
    public void DisplayMiss()
    {
        damageUI.PlayMissEffect();
    }

	/// <summary>
	/// Damage the specified target, damage(target offense and actor buff defence, effect).
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	/// <param name='attackType'>
	/// Attack type.
	/// </param>
	/// <param name='damage'>
	/// Damage.
	/// </param> 
	public virtual int Damage(Actor attacker, AttackType attackType, int damage, AttackInfo attackInfo, bool critical = false)
    {
        using (BattleLogger.Scope(this, "Damage", attackType))
        {
            // Rewritten on every call, so it reflects only the most recent hit.
            die_deathzone = (attackType == AttackType.AttackType_Death) ? true : false;
            ComboType comboType = ComboType.All;
            //
            // 한번에 두개 이상 스킬이 발동되지는 않을 거라고 가정한다.
            // 미리 옵션을 파악해서 크게 처리해준다.
            //

            if (IsUnbeatable() )
            {
                // An actor without an hp bar returns 0 with no sound, combo, effect or damage
                // record.
                return 0;
            }

            // When hp is already 0 or lower, defence and the hp reduction are skipped, but sound,
            // combo, effects and records still run.
            bool checkHpZero = true;
            if (hp <= 0)
            {
                checkHpZero = false;
            }

            if (checkHpZero && attackType != AttackType.AttackType_Death)
            {
                // Death-type damage skips every defensive reduction.
                OnDefence(attacker, attackType, ref damage);
            }

            #region Damage EX
            // Applies only to map-object missile hits from no source or from a map object on a
            // character holding TowerDefence. The damage drops by the buff's percent: 200 at value
            // 30 loses 60 and becomes 140. Values above 100 would go negative, which is why the
            // result is clamped to 0. The shield effect is removed after one second.
            if (attacker == null || (attacker != null && attacker.tag == "MapObject"))
            {
                if (attackType == AttackType.AttackType_MapObjectMissile && AsCharacter != null)
                {
                    if (AsCharacter.buffList.ContainsKey(BuffType.TowerDefence))
                    {
                        var buffTowerDefence = AsCharacter.buffList[BuffType.TowerDefence];

                        if (buffTowerDefence != null)
                        {
                            damage -= Mathf.FloorToInt(damage * buffTowerDefence.value / 100);

                            if (damage < 0)
                            {
                                damage = 0;
                            }

                            var guardEffect = EffectManager.PlayFxEffect("FX_Shild02", transform, Vector3.zero + new Vector3(0f, 50f, 0f), true, 1f);
                            GameObject.Destroy(guardEffect, 1f);
                        }
                    }
                }
            }
            #endregion

            //데미지 사운드 출력
            //voice_dmg 사운드가 이미 재생중인 지와 상관없이 재생
            SoundManager.Inst.Play(attackInfo.dmgSound);

            // The checks run in order and a later match overwrites an earlier one. Assist: a
            // non-melee hit from a turn-team character that is not the acting one. CrashEnemies: a
            // source from the same side as this actor, outside the turn side; the flag becomes 2
            // when this actor's power is 0 or less. Blow: the acting character itself. Only attack
            // types whose enum value is below 14 are classified. For example, the acting character
            // hitting an enemy matches only Blow, giving flag 1.
            int isComboActive = 0;	//0: 당하는 데미지, 1: 아군, 2: 적군
            if (attacker != null && (int)attackType < 14)
            {
                if (attacker.tag == "Character" && attacker.side == BattleController.instance.GetTurnTeam().side && attacker != BattleController.instance.GetTurnTeam().teamController.actingCharacter && attackType != AttackType.AttackType_Melee)
                {
                    isComboActive = 1;
                    comboType = ComboType.Assist;
                }
                if (attacker.side != BattleController.instance.GetTurnTeam().side && attacker.side == this.side)
                {
                    if (power > 0)
                        isComboActive = 1;
                    else
                        isComboActive = 2;
                    comboType = ComboType.CrashEnemies;
                }
                if (attacker == BattleController.instance.GetTurnTeam().teamController.actingCharacter)
                {
                    isComboActive = 1;
                    comboType = ComboType.Blow;
                }
            }
            // Trap overrides the earlier result: special zone fire from no source, or map-object
            // melee, against an actor off the turn side.
            if (this.side != BattleController.instance.GetTurnTeam().side)
            {
                if ((attacker == null && attackType == AttackType.AttackType_SpecialZoneFire) || (attacker && attacker.isMapObject && attackType == AttackType.AttackType_MapObjectMelee))
                {
                    isComboActive = 1;
                    comboType = ComboType.Trap;
                }
            }

            // The base gauge is 3, and each LeaderSkillGauge skill of the source whose condition
            // passes adds its rounded value. Nothing is added while comboType is still All.
            int leaderSkillGaugeVal       = 3;//기본 공격 게이지.
            List<Skill> skillList;
            int index;
            Skill skill;
            float skill_value;

            if ( comboType != ComboType.All && attacker != null)
            {
                skillList = attacker.GetSkillsByType(SkillType.LeaderSkillGauge);
                for (index = 0; index < skillList.Count; ++index)
                {
                    skill = skillList[index];
                    skill_value = 0;
                    if (SkillHelper.CheckSkillResultIf_V1(out skill_value, skill, attacker, attacker, this, attackType, comboType))
                    {
                        leaderSkillGaugeVal += Mathf.RoundToInt(skill_value);
                    }
                }
            }

            var tmpController = BattleController.instance.GetTurnTeam().teamController;
            // Combo and gauge count only while the turn controller is in CharacterAction or
            // CharacterActionEnd. A death-type hit feeds 1000 to the combo instead of its damage.
            if (tmpController.controlState == TeamController.ControlState.CharacterAction || tmpController.controlState == TeamController.ControlState.CharacterActionEnd)
            {
                BattleController.instance.GetTurnTeam().teamController.AddComboAndLeaderSkill(comboType, isComboActive, leaderSkillGaugeVal, attacker, this);

                if (attackType == AttackType.AttackType_Death)
                    // 데스존을 완료한 이후에는 무조건 하는 것으로
                    BattleController.instance.UpdateCombo(1000);
                else
                    BattleController.instance.UpdateCombo(damage);
            }
	
			//Actor의 Idle을 멈추고 피격 동작을 수행한 뒤 다시 Idle로 돌아감 (얘네의 애니메이션은 팀 단위로 동작하는게 아니라 통짜로 붙어버림...)
            if (damage > 0)
            {
                PlayAnimation("damage");

                if(critical)
                    BattleController.instance.battleEffect.PlayEffectCriDamage(this);
                else
                    BattleController.instance.battleEffect.PlayEffectDamage(this);
                
                damageUI.AddDamage(damage, attackInfo.plusDamageRatio);
            }

            if( checkHpZero == true )
            {
                // hp is clamped at 0. Revival skills are tried in GetSkillsByType order, largest
                // absolute value first, and the first one that passes restores hp to that percent
                // of maxHp: 30 at maxHp 1000 gives 300. The break allows one revival per hit. A
                // value that floors to 0 leaves hp at 0, and death proceeds.
                hp = Mathf.Max(hp - damage, 0);

                // 부활 스킬
				if (hp <= 0)
				{
					var skillList2 = GetSkillsByType(SkillType.Revival);
					for (int index2 = 0; index2 < skillList2.Count; ++index2)
					{
						var skill2 = skillList2[index2];
						float value2 = 0;
						if (SkillHelper.CheckSkillResultIf_V1(out value2, skill2, this, attacker, this, attackType, ComboType.All, BuffType.All))
						{
                            BattleController.instance.battleEffect.PlayEffectRevival(transform);
							this.hp = Mathf.FloorToInt(value2 * maxHp / 100f);
							break;
						}
					}
				}

				// In Dramatic mode, user-team actors can reach 0 hp here without dying.
				if ((BattleController.instance.battleSetupInfo.gameMode == BattleSetupInfo.GameMode.Dramatic) && (side == TeamSide.UserTeam))
				{

				}
				else if (hp <= 0)
                {
					// originalKiller is taken from the opposing team's selected character: the
					// user team's selection for a ComTeam source, the com team's for a UserTeam
					// source.
					if (attacker != null && attacker.team != null && attacker.team.side == TeamSide.ComTeam)
					{
						originalKiller = BattleController.instance.userTeam.teamController.selectedUserteamCharacter;
					}
					if (attacker != null && attacker.team != null && attacker.team.side == TeamSide.UserTeam)
					{
						originalKiller = BattleController.instance.comTeam.teamController.selectedComteamCharacter;
					}

					this.killer = attacker;
                    // Die is scheduled through Invoke instead of being called directly, so the
                    // message, team bookkeeping and damage record below finish before death
                    // handling runs.
                    Invoke("Die", 0.0f);
                }
            }
            // Sent even for 0 damage, so listeners see every resolved hit.
            BattleController.instance.SendMessage("OnActorDamaged", this);

            // team must be set by this point. The returned value is the damage after all
            // reductions, which Attack uses to decide whether to show a miss.
            team.teamController.AccDamageByAttackType(attackType, damage);
            BattleController.instance.AddCharacterDamageRecord(attacker, damage);
            return damage;
        }
    }

    /// <summary>
    /// Only sound and visuals; hp is not changed, and no combo or record is made.
    /// </summary>
    public void DramaticDamage(int damage, string dmgSound = null)
    {
        if(string.IsNullOrEmpty(dmgSound) == false)
           SoundManager.Inst.Play(dmgSound);

		if (damage > 0)
		{
			PlayAnimation("damage");
			BattleController.instance.battleEffect.PlayEffectDamage(this);
			damageUI.AddDamage(damage);
		}
    }

	/// <summary>
	/// The reductions run in a fixed order. Each passing DefenceUp skill cuts the running damage by
	/// its percent, so 1000 with skills of 20 and 10 becomes 800, then 720. Team defence comes
	/// next. Any passing ChangeDamageToBuff skill sets damage to 0 and attaches a buff with the
	/// floored value. DefencebyBuff follows, and DamageIgnorableSkill runs last and only on damage
	/// still above 0.
	/// </summary>
	protected virtual void OnDefence(Actor attacker, AttackType attackType, ref int damage)
	{
		//방어력 강화 스킬 (버프 말고 스킬로 방어력을 일시적으로 증가)
		var skillList = GetSkillsByType(SkillType.DefenceUp);
		for( int ii = 0; ii < skillList.Count; ++ii )
		{
			var skill = skillList[ii];
			float value2 = 0;
			if( SkillHelper.CheckSkillResultIf_V1(out value2, skill, this, attacker, this, attackType, ComboType.All, BuffType.All) )
			{
				damage = damage - Mathf.FloorToInt(damage * value2 / 100f);
			}
		}

        // 이 코드는 여기 있으면 안되는 것 같다...
        damage = TeamDefenseBase.Run(attacker, this, attackType, damage);
		
        var skillList2 = GetSkillsByType(SkillType.ChangeDamageToBuff);
        for (int jj = 0; jj < skillList2.Count; ++jj)
        {
            var skill = skillList2[jj];
            float buff_value = 0;
            if (SkillHelper.CheckSkillResultIf_V1(out buff_value, skill, this, attacker, this, attackType, ComboType.All, BuffType.All))
            {
                damage = 0;
                AttachBuff(new Buff(skill.buff_type, Mathf.FloorToInt(buff_value), skill.buff_turn, side), true);
            }
        }
		
		DefencebyBuff(attackType, ref damage);

		//배수 혹은 절대치 등의 데미지

		if (damage > 0)
			damage = DamageIgnorableSkill.Run(attacker, this, attackType, damage);
	}

	/// <summary>
	/// Only characters holding DefenceSpecificChar, hit by Melee or Bomb, are affected. The cut is
	/// the rounded percent of the damage: 80 at value 25 removes 20, leaving 60. The result is
	/// clamped at 0.
	/// </summary>
	private void DefencebyBuff(AttackType attackType, ref int damage)
	{
        if (AsCharacter != null)
        {
            // 돌진이나 버프 스킬의 경우 공격자의 방어력을 깍는게 아니라 목표의 방어력을 깍는다.
            if (AsCharacter.buffList.ContainsKey(BuffType.DefenceSpecificChar))
            {
                if (attackType != AttackType.AttackType_Tornado && (attackType == AttackType.AttackType_Melee || attackType == AttackType.AttackType_Bomb))
                {
                    var buffDefence = AsCharacter.buffList[BuffType.DefenceSpecificChar];
                    int damageOther = Mathf.RoundToInt(damage * buffDefence.value / 100f);
                    damage = (damage - damageOther) <= 0 ? 0 : (damage - damageOther);
                }
            }
        }
	}

    /// <summary>
    /// Attack the specified target, attackType.
    /// </summary>
    /// <param name='target'>
    /// Target.
    /// </param>
    /// <param name='attackType'>
    /// Attack type.
    /// </param>
    public virtual void Attack(Actor target, AttackType attackType, AttackInfo attackInfo, float param = 1.0f)
    {
        Actor attacker = this;
        int damage = 0;
        // The early exits are an unbeatable target, a map object whose goalDestroyCount is above
        // 0, and an actor with 0 hp. Collision, Bomb and TimeBomb still go through from an actor
        // with 0 hp.
        if (target.IsUnbeatable())
        {
            return;
        }

		if (target.isMapObject)
		{
			
			MapObject mapObject = target.GetComponent<MapObject>();
			if (mapObject && mapObject.goalDestroyCount > 0)
			{
				return;
			}
		}

        switch (attackType)
        {
            case AttackType.AttackType_Collision:
            case AttackType.AttackType_Bomb:
            case AttackType.AttackType_TimeBomb:
                break;
            default:
                if (hp <= 0)
                {
                    return;
                }
                break;
        }

		bool bCritical = false;

        using (BattleLogger.Scope(this, "Attack", attackType))
        {
            // C# matches case labels regardless of their order, so default catches only types not
            // listed. Special zone fire and map-object melee neither animate nor roll a critical.
            switch (attackType)
            {
                case AttackType.AttackType_SpecialZoneFire:
                case AttackType.AttackType_MapObjectMelee:
                    break;

                default:
                    {
                        if (target.side != side)
                        {
                            PlayAnimation("attack");
                        }
                        break;
                    }

                case AttackType.AttackType_MapObjectMissile:
                case AttackType.AttackType_Bomb:
                case AttackType.AttackType_TimeBomb:
                    {
                        // Map-object missiles and both bomb types roll a critical without an
                        // attack animation.
                        bCritical = IsCritical(target, attackType);
                        break;
                    }

                case AttackType.AttackType_Collision:		//몸통박치기
                    {
                        if (BattleController.instance.curAttackSide == side)    // 운영툴 정책으로 단순히 공격턴에만 실행되게 변경함.
                        {
                            PlayAnimation("attack");
                        }
                        break;
                    }

                // These two types log an error but still proceed to the damage calculation;
                // FixedDamage also rolls a critical.
                case AttackType.AttackType_FixedDamage:
                    {
                        bCritical = IsCritical(target, attackType);
                        CommonTools.LogError(attackType.ToString() + " can not be used in Actor's attack");
                        break;
                    }

                case AttackType.AttackType_PercentDamage:
                    {
                        CommonTools.LogError(attackType.ToString() + " can not be used in Actor's attack");
                        break;
                    }

                case AttackType.AttackType_Missile:
                    {
                        // Only characters roll for missiles; a missile from any other actor is
                        // never critical. An Archer with param at 2000 or more is always critical.
                        if (isCharacter)
                        {
                            if (target.isCharacter)
                            {
                                nonCollisionAttackCharacterCount++;
                            }

                            // Assumes an actor tagged Character is a Character component;
                            // otherwise the cast throws InvalidCastException.
                            Character ch = (Character)attacker;

                            if (ch.classType == CharacterClass.Archer && param >= 2000f)
                            {
                                bCritical = true;
                            }
                            else
                            {
                                bCritical = IsCritical(target, attackType);
                                if (bCritical && ch.classType == CharacterClass.Archer && param >= 2000f)
                                    Debug.LogError("잘못된 확률이 재앙을 불렀다.");
                            }
                        }
                        break;
                    }

                case AttackType.AttackType_Area:
                    {
                        bCritical = IsCritical(target, attackType);
                        if (target.isCharacter)
                        {
                            nonCollisionAttackCharacterCount++;
                        }
                        break;
                    }

                case AttackType.AttackType_Melee:
                case AttackType.AttackType_Assist:
                    {
                        bCritical = IsCritical(target, attackType);
                        if (target.side != side)
                        {
                            PlayAnimation("attack");
                        }
                        break;
                    }
            }
			
			// 데미지 방향으로 캐릭터의 방향 바꾸기
			if (isCharacter)
			{
				// With as, a tagged actor that is not a Character gives null and fails on the next
				// line.
				Character ch = attacker as Character;
				ch.SetCharacterHDirection(target.transform.position.x - this.transform.position.x);
			}

			// 디버프 공격인 경우 일단 버프를 걸기만 하자. 공격로직을 변경하기엔.. 그게... ㅠㅠ
			{
				// Debuff skills are attached to the target before the damage calculation and
				// before the target's Damage runs.
				var skillList = GetSkillsByType(SkillType.DebuffAttack);
				for (int index = 0; index < skillList.Count; ++index)
				{
					var skill = skillList[index];
					float value = 0;
					if( SkillHelper.CheckSkillResultIf_V1(out value, skill, this, this, target, attackType, ComboType.All, BuffType.All) )
					{
						target.AttachBuff(new Buff(skill.buff_type, Mathf.FloorToInt(value), skill.buff_turn, side, skill.target_effect_name), true);
					}
				}
			}
			
            // attackInfo is passed by ref, so the calculation can replace what the later sound and
            // Damage calls read.
            damage = BattleHelper.CalculateDamage(this, target, attackType, ref attackInfo, param);

			if (bCritical)
			{
				// A critical multiplies by 1.5 and floors, so 135 becomes 202. Only non-critical
				// hits shake the camera here.
				damage = Mathf.FloorToInt((float)damage*1.5f);
			}
			else
			{
				BattleController.instance.battleCamera.PlayNormalShake();
			}

            SoundManager.Inst.Play(attackInfo.atkSound);

			// The final value comes back from the target after its defences, and the flag tells
			// the target which hit effect to play.
			damage = target.Damage(this, attackType, damage, attackInfo, bCritical);

            if (damage == 0)
            {
                // A miss is shown only for missile attacks that end at 0.
                if (attackType == AttackType.AttackType_Missile)
                {
                    target.DisplayMiss();
                }
            }
            else
            {
                if (bCritical)
                {
                    // Spawned under the target's damage UI, 50 units up; the target must have a
                    // damage UI.
                    var critical_blood = CommonTools.AddChild(target.damageUI.gameObject, Resources.Load("Prefabs/UI/Battle/CriticalBlood") as GameObject, true);
                    critical_blood.transform.localPosition += new Vector3(0, 50);

                    BattleController.instance.Critical();
					BGMPlayer.PlayOneShot("CRITICAL");
                }
            }

            // 생명력 흡수 스킬 (공격할 때 받은 데미지에 비례해서 회복하다니... -_-;;)
            var skillList2 = GetSkillsByType(SkillType.StealHp);
            // The amount is floor(damage × value / 100 × infection). Infection is 1 unless the
            // target has an Infection buff: damage 200 at value 10 gives 20. The amount is passed
            // to the effect script with both transforms.
            for (int index2 = 0; index2 < skillList2.Count; ++index2)
            {
                var skill2 = skillList2[index2];
                float value2 = 0;
                if (SkillHelper.CheckSkillResultIf_V1(out value2, skill2, this, this, target, attackType, ComboType.All, BuffType.All))
                {
					float infection = 1f;
					if (target._buffList.ContainsKey(BuffType.Infection))
					{
						infection = target.buffList[BuffType.Infection].value;
					}
					EffectManager.Inst.SetEffectScript(skill2.target_effect_name, transform, target.transform, this, Mathf.FloorToInt(damage * value2 / 100f * infection));
                }
            }
        }
    }

    public bool IsCritical(Actor target, AttackType attackType)
	{
        // The base rate is 5, plus any bonus from critical skills, and the total goes to
        // CommonTools.ProbabilityTrueFalse.
        float criticalRate = 5f;
        criticalRate += CriticalHittableSkill.Run(this, target, attackType);
		return CommonTools.ProbabilityTrueFalse(criticalRate);
	}

    public System.Collections.IEnumerator AttackWithDelay(float delay, Actor target, AttackType attackType, AttackInfo attackInfo, float param = 0.01f)
    {
        // The attack runs in the coroutine's first step, which executes inside StartCoroutine,
        // before the yield.
        Attack(target, attackType, attackInfo, param);
        yield return null;
    }

    public void AreaAttack(Actor target, AttackType attackType, AttackInfo attackInfo, float param = 0.01f)
    {
        StartCoroutine(AttackWithDelay(BattleController.instance.battleEffect.areaAttackDamageDelay, target, attackType, attackInfo, param));
    }

    /// <summary>
    /// OnDie runs first, then the controller is notified. The actor leaves its zone, and the totem
    /// rule is checked: a com-team map object of tower type OnLeaderSkill whose name contains Totem
    /// sets destroyTotem on both teams. Team removal comes before hiding the HUD or destroying the
    /// tower. The dead clip then locks out other animations, and CheckGameEnd runs last so it sees
    /// the actor already removed.
    /// </summary>
    public void Die()
    {
		OnDie();

        BattleController.instance.SendMessage("NotifyActorDie", this);

		if (enteredZone)
		{
			enteredZone.exitActor(GetInstanceID());
			enteredZone = null;
		}
        
		MapObjectSwitchType mapObjectSwitch = null;
		MapObject mapObject = null;
		if( actorHUD != null )
		{
			// Switch and map object components are found through the HUD's parents, so actors
			// without a HUD take neither path.
			mapObjectSwitch = actorHUD.transform.GetComponentInParent<MapObjectSwitchType>();
			mapObject = actorHUD.transform.GetComponentInParent<MapObject>();
		}

		// 토템...
		if (mapObject != null && mapObject.towerType == TowerType.OnLeaderSkill &&
			gameObject.name.Contains("Totem") && side == TeamSide.ComTeam )
		{
			if( BattleController.instance.comTeam )
				BattleController.instance.comTeam.teamController.destroyTotem = true;
			
			if( BattleController.instance.userTeam )
				BattleController.instance.userTeam.teamController.destroyTotem = true;

            mapObject.showDestroyMsg(this.killer, this.originalKiller);
		}

		if (team != null)
		{
			team.RemoveActor(this);
		}

		if (actorHUD != null)
		{
			if( mapObjectSwitch == null )
				actorHUD.gameObject.SetActive(false);
			else
				mapObjectSwitch.DestroyTower(this.gameObject, this.killer, this.originalKiller);
        }

		if (aniSprite)
		{
			PlayAnimation("dead");
		}
		
		BattleController.instance.CheckGameEnd();
    }

	protected virtual void OnDie()
	{
		if (damageUI != null)
			damageUI.SetCountUnit(49);
	}

    #region BUFF

	public virtual void AttachBuff(Buff buff, bool playEffect = true, bool isLeaderSkill = false)
	{}
	public virtual void DetachBuff(BuffType type)
	{}

	/// <summary>
	/// True when any held buff reports itself as a debuff through IsDebuff.
	/// </summary>
	public virtual bool HasDebuff()
	{
		foreach (var item in buffList)
		{
			if (item.Value.IsDebuff())
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// The per-type check instead treats a negative buff value as a debuff.
    /// </summary>
    public bool HasDebuff(BuffType buffType)
    {
        if (_buffList.ContainsKey(buffType) && _buffList[buffType].value < 0)
            return true;
        return false;
    }

	public virtual void ClearAllDebuff()
	{}
    #endregion BUFF

    //HP회복
    public virtual void RecoveryHp(int deltaHp, bool isPoison = false, bool isEffect = true)
    {
        if (isPoison)
        {
            BattleController.instance.SendMessage("OnActorDamaged", this);

            if (isEffect)
            {
                BattleController.instance.battleEffect.PlayEffectBuff("HpRecovery-", this);
            }
        }
        else
        {
            BattleController.instance.SendMessage("OnActorRecovery", this);

            if (isEffect)
            {
                BattleController.instance.battleEffect.PlayEffectBuff("HpRecovery+", this);
            }
        }
    }
    
    /// <summary>
    /// moveCount is reset only at turn start, so it counts moves within one turn.
    /// </summary>
    public virtual void OnTurnStart()
    {
        controlState = Actor.ControlState.Wait;
		moveCount = 0;
    }

    public virtual void OnTurnEnd()
    {
        controlState = Actor.ControlState.Wait;
    }

    #region Zone
    protected Zone enteredZone;
    void OnTriggerEnter(Collider other)
    {
        // Keeps only the most recent trigger's Zone, which is null when that collider has none.
        enteredZone = other.GetComponent<Zone>();
    }

    void OnTriggerExit(Collider other)
	{
        if (enteredZone != null)
        {
            // Passes the component's instance ID, the key the zone keeps its actors under.
            enteredZone.exitActor(GetInstanceID());
        }
        enteredZone = null;
	}
	#endregion

	// skillId Desc order
    #region GetSkillList
    public List<Skill> GetSkillsByType(SkillType type)
    {
        // Keeps skills of the requested type with a nonzero id that are available in the current
        // game mode. They are sorted by the absolute value of the first branch condition's
        // skill_value, largest first: values -40, 10 and 25 come out as -40, 25, 10. List.Sort is
        // unstable, so equal values have no fixed order, and every compared skill needs at least
        // one branch condition.
        var result = new List<Skill>(this._skillList.Count);

        Skill skill = null;
        for (int ii = 0; ii < _skillList.Count; ++ii)
        {
            skill = _skillList[ii];
            if(skill.skill_type != type || skill.skill_id == 0)
                continue;
			if( skill.isGameModeAvailable(BattleController.instance.battleSetupInfo.gameMode) == false )
				continue;
            result.Add(skill);
        }

        // 절대값을 우선순위로 한다. 이렇게 정렬을 하는 것은 바람직하지 않다. 정렬이 필요없도록 해야 함.
        result.Sort((Skill a, Skill b) =>
        {
            return Mathf.Abs(b.branchCondition[0].skill_value).CompareTo(Mathf.Abs(a.branchCondition[0].skill_value));
        });

        return result;
    }
    #endregion GetSkillList

    /// <summary>
    /// A new self effect replaces the previous one and is parented at the centre offset, so it
    /// follows the actor. The skill HUD shows only ids of 100 or more and ids 4 and 1.
    /// </summary>
    public void PlaySkillEffect(Skill skill)
    {
        GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(skill.skill_id);
        if (CommonTools.IsStringValue(skillInfo.my_effect))
        {
            if (skillEffect != null)
            {
                GameObject.Destroy(skillEffect);
            }
            var centerOffset = centerPos - transform.position;
            skillEffect = EffectManager.PlayFxEffect(skillInfo.my_effect, centerPos, true, false);
            if (null != skillEffect)
            {
                skillEffect.transform.parent = transform;
                skillEffect.transform.localPosition = centerOffset;
            }
        }

        if ( skillHud != null )
        {
            if( skill.skill_id >= 100 || skill.skill_id == 4
                || skill.skill_id == 1 )
				skillHud.Add(skill.skill_id, side, 3.0f);
        }
    }

    public void ShowControlWaitSkillEffect(bool showSkill)
    {
        SkillOperation.ShowControlWaitSkill(this, showSkill);
    }

    public int GetOriginalStat(eStatType type)
    {
        return statsOriginal[(int)type];
    }

    public int GetAddBuffedStat(eStatType type)
    {
        // Positive when buffed and negative when debuffed: buffed 150 against an original 120
        // gives 30.
        return statsBuffed[(int)type] - statsOriginal[(int)type];
    }

    #region Missile Count
    /// <summary>
    /// Missile 공격 합계.
    /// </summary>
    public int missileCount
    {
        get;
        protected set;
    }

    /// <summary>
    /// Accumulates across calls and is reset to 0 only in Awake and ReAwake.
    /// </summary>
    public void AddMissileCount(int count)
    {
        missileCount = missileCount + count;
    }
    #endregion Missile Count

    public void EnableCollisionMark(bool enabled, ActorHud.CollisionMarkType type = ActorHud.CollisionMarkType.Normal)
    {
        if (actorHUD)
        {
            actorHUD.EnableCollisionMark(enabled, type);
        }
    }

    #region Get AsCharacter
    /// <summary>
    /// Null for any actor not tagged Character, so callers check it before reading character buffs.
    /// </summary>
    public Character AsCharacter { get { return isCharacter ? (this as Character) : null; } }
    #endregion Get AsCharacter

    public Rigidbody cachedRigidBody { get; protected set; }

    #region DeathZone
    /// <summary>
    /// Written by every Damage call and true only when the last hit was death-type; Awake and
    /// ReAwake clear it.
    /// </summary>
    public bool die_deathzone { get; set; }
    #endregion DeathZone
}
