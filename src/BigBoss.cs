/*
 * Provides the shared base for giant bosses, whose turns, patterns and attacks come from
 * subclasses. Start binds the model's Animation and an AniEventListener that sends animation event
 * strings back to the boss, and creates a BossFSM for it. Initialize loads the boss data, sets the
 * starting HP and detaches up to four damageable parts and a dummy character from the model. Parts
 * report hits through SetDamage, and the protected helpers play animations, spawn effects at
 * bones, run the skill-name sequence and place area-attack markers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sits under the boss model and receives animation events by method name; events that arrive
/// before Init are dropped because bigboss is still null.
/// </summary>
public class AniEventListener : MonoBehaviour
{
    private BigBoss bigboss;

    public void Init(BigBoss _boss)
    {
        bigboss = _boss;
    }

    private void DoAnimationEvent(string param)
    {
        if (bigboss != null)
            bigboss.DoAnimationEvent(param);
    }

    private void DoAnimationSound(string param)
    {
        if (bigboss != null)
            bigboss.DoAnimationSound(param);
    }
}

public abstract class BigBoss : MonoBehaviour
{
    public GameDB.BigBossInfo Bossinfo { get; private set; }

    public int bossId = 1;
    protected Animation modelAnimation;
    public bool action_finish { get; protected set; }
    protected float updatetime;

    private long encodevalue = 0;
    private long _currentHp = 0;
    /// <summary>
    /// HP is stored XORed with a random key that is drawn again on every set, and the getter XORs
    /// it back; for example, 1000 with key 5 is stored as 1005 and read as 1005 ^ 5 = 1000.
    /// </summary>
    public long currentHp { 
        get {
            return _currentHp ^ encodevalue;
        }
        protected set {
            encodevalue = Random.Range(0, 6000000);
            _currentHp = encodevalue ^ value;
        }
    }

    public enum AiPattern
    {
        AI_Pattern_None = 0,
        AI_Pattern_1 = 1,
        AI_Pattern_2 = 2,
        AI_Pattern_3 = 3,
    }
    protected BigBoss.AiPattern currentAI = BigBoss.AiPattern.AI_Pattern_1;
    protected BigBoss.AiPattern nextAI;

    private List<BossParts> _bosspartslist = new List<BossParts>();
    public List<BossParts> bosspartslist { get { return _bosspartslist; } }
    protected List<Damagefx> _damagefxlist = new List<Damagefx>();
    protected List<Material> _materiallist = new List<Material>();
    protected List<GameObject> _areaAttackPoint = new List<GameObject>();

    protected Vector2 attackDir = new Vector2(1f, 0f);
    protected string currentAnimation = string.Empty;
	protected string lastmotion = string.Empty;
	protected int bossTurn;
    protected DummyCharacter dummyCharacter;
    protected AniEventListener anievent;
    protected BossFSM fsm;
    protected bool bossdramatic;
    protected BossSpawnSlot bossSpawnSlot;

    protected void Awake()
    {

    }

	protected void Start()
    {
        base.tag = "BigBoss";
        action_finish = true;
        // Start expects a child named boss_model with an Animation and an AniEventListener below
        // it; if either is missing, a NullReferenceException is thrown here.
        modelAnimation = this.transform.Find("boss_model").GetComponentInChildren<Animation>();
        anievent = this.transform.Find("boss_model").GetComponentInChildren<AniEventListener>();
        anievent.Init(this);

        fsm = new BossFSM(this);
    }

    public void Initialize(int id, Team team, BossSpawnSlot slot)
    {
        this.bossSpawnSlot = slot;
        this.bossId = id;
        this.Bossinfo = new GameDB.BigBossInfo();
        this.Bossinfo = GameDB.instance.GetGiantBossInfo(id);
        // Raid bosses (boss_type 1) start from the HP kept in UserDB's raid info; other bosses
        // start from the table's hp.
        if (IsRaidBoss())
            this.currentHp = UserDB.instance.bossRaidInfo.boss_hp;
        else
        	this.currentHp = Bossinfo.hp;

        GameObject model = null;
        // Without a spawn slot no model is looked up, so the parts and the dummy character below
        // are never set up.
        if( slot != null)
        {
            model = this.gameObject.transform.Find("boss_model").gameObject;
            model.transform.rotation = Quaternion.Euler( slot.rotation );
        }

        if (model != null)
        {
            // Looks for boss_parts_1 to boss_parts_4; part n takes parts_dmg_ratio[n - 1], so a
            // missing part leaves its ratio unused instead of shifting later ratios.
            for (int i = 0; i < 4; i++ )
            {
                string partName = "boss_parts_" + (i + 1).ToString();
                Transform t = model.transform.Find(partName);
                if(t != null)
                {
                    GameObject go = t.gameObject;
                    BossParts part = go.GetComponent<BossParts>() as BossParts;
                    part.bossObject = this;
                    // 팀 정보를 입력해준다.
                    part.SetTeamSide(team);
                    part.Init(Bossinfo.defense, Bossinfo.parts_dmg_ratio[i], Bossinfo.race);
                    // Reparenting makes the part a sibling of the model, and its z is flattened to
                    // 0 after the move.
                    go.transform.parent = model.transform.parent;
                    go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 0.0f);
                    this._bosspartslist.Add(part);
                }
            }

            // The dummy character is detached the same way; it becomes the camera target in
            // ChaseCamera, the origin of area-attack markers and the subject of the skill-name
            // steps.
            Transform dummyTrans = model.transform.Find("boss_dummycharacter");
            if(dummyTrans != null)
            {
                GameObject go = dummyTrans.gameObject;
                this.dummyCharacter = go.GetComponent<DummyCharacter>() as DummyCharacter;
                this.dummyCharacter.transform.position = new Vector3(this.dummyCharacter.transform.position.x, this.dummyCharacter.transform.position.y, 0);
                this.dummyCharacter.SetTeamSide(team);
                go.transform.parent = model.transform.parent;
            }
        }
    }

	public abstract void OnTurnStart();
	
    public abstract void OnTurnEnd();

    public abstract void OnChangePattern();

    public abstract void Action();

    public  abstract void SetDamage(int damage, string partsname);

    public abstract void DoAnimationEvent(string param);

    public abstract void DoAnimationSound(string param);

    public abstract void OnActionState(string func, string funcparam);

    public abstract IEnumerator DramaticIntroAction();

    // Common Method
    protected void ChangeAnimation(string motion, float blendtime = 0.0f)
    {
        // 모션 강제 변경.
        SetAnimation( motion );
        lastmotion = motion;
    }

	protected void SetAnimation(string motion)
	{
		modelAnimation.Play(motion);
		lastmotion = motion;
	}

    public bool isDead()
    {
        // Reads the decoded HP, so HP that dropped below zero also counts as dead.
        return (currentHp <= 0 ? true : false);
    }

    public void ChaseCamera()
    {
        if (dummyCharacter != null)
        {
            BattleController.instance.battleCamera.ChaseTransform(dummyCharacter.transform, true);
        }
    }

    public bool IsRaidBoss()
    {
        return (this.Bossinfo.boss_type == 1);
    }

    protected void PlaySkillNameEffect(string name, string desc)
    {  
       StartCoroutine(PlaySkillEffect(name, desc));
    }

    /// <summary>
    /// Waits of 0.3, 1.0, 2.5, 0.2 and 1.0 seconds separate the steps, so End runs 5.0 seconds
    /// after Step1; Step3 shows the boss illustration with the skill name and description.
    /// </summary>
    IEnumerator PlaySkillEffect(string skillname, string skillndesc)
    {
         // 명칭 연출
        {
            LeaderSkill.Dramatic.Step1(dummyCharacter);
                
            // 대기
            yield return new WaitForSeconds(0.3f);
                
            LeaderSkill.Dramatic.Step2(dummyCharacter);
                
            // 스킬 연출
            yield return new WaitForSeconds(1.0f);

    		LeaderSkill.Dramatic.Step3_RaidBoss(this.Bossinfo.fullsize_illust_name, skillname, skillndesc);

            // 대기
            yield return new WaitForSeconds(2.5f);

            LeaderSkill.Dramatic.Step4(dummyCharacter);

            yield return new WaitForSeconds(0.2f);
            //보스랑 시간 싱크.
            yield return new WaitForSeconds(1.0f);
                
            // 일시 정지 관련 OFF
            LeaderSkill.Dramatic.End(null);

            yield return null;
        }

    }

    public virtual void OnPlayGame()
    {

    }

    protected CharacterActionBase GetAction(int actionparam)
    {
        GameDB.ActionImplInfo info = _GetBossActionImplInfo(actionparam);
        
        // Maps the action_type text to one of three action classes, so the table entry must hold
        // one of those names; the id is looked up with -1 as the second argument.
        string classtype = info.@base.action_type;
        
        CharacterActionBase action = null;
        if (classtype == "CharacterActionMeleeAttack")
        {
            action = new CharacterActionMeleeAttack();
        }
        else if (classtype == "CharacterActionRangeAttack")
        {
            action = new CharacterActionRangeAttack();
        }
        else if (classtype == "CharacterActionAreaAttack")
        {
            action = new CharacterActionAreaAttack();
        }

        action.SetActionInfo(info);

        return action;
    }

    protected Vector3 GetBonePosition(string bonename)
    {
        Transform parentObject = base.gameObject.transform.Find("boss_model");
        Transform boneObject = parentObject.Find(bonename);
        return boneObject.transform.position;
    }
    
    /// <summary>
    /// Spawns the effect on the boss, moves it to the 3DObject layer and places it at the named
    /// bone under boss_model; returns null when no effect was created.
    /// </summary>
    protected GameObject PlayEffectAtBone(string effectname, string bonename, bool fixz = true, bool autodestroy = true, float delaytime = 2.0f)
    {
        GameObject eff = EffectManager.PlayFxEffect(effectname, base.transform, new Vector3(0.0f, 0.0f, 0.0f), autodestroy, delaytime, FxEffectPriority.Normal);
       
        if (eff)
        {
            CommonTools.ChangeLayersRecursively(eff.transform, "3DObject");    
            eff.transform.position = GetBonePosition(bonename);   

            float zOffset;
            zOffset = BattleController.instance.battleCamera3D.transform.position.z;
            // With fixz, depth is set relative to the 3D camera: a camera z of -500 and a boss z
            // of 0 give -500 + 100 - 0 = -400; without it, z is 0.
            if (fixz)
                eff.transform.position = new Vector3(eff.transform.position.x, eff.transform.position.y, zOffset + 100f - base.transform.position.z);
            else
                eff.transform.position = new Vector3(eff.transform.position.x, eff.transform.position.y, 0.0f);  
        }   
        
        return eff;
    }

    protected  void ResetShader()
    {
        foreach (Material material in _materiallist)
        {
            material.SetFloat("colorWeight", 0.0f);
        }
    }

    protected void ClearAllAttackPoint()
    {
        foreach (GameObject prefab in _areaAttackPoint)
        {
            Destroy(prefab);
        }
        _areaAttackPoint.Clear();
    }

    protected void SelectAreaAttackPoint(float angle, float shoot_range, float shortrange, int num, float range)
    {
        // Only the list is emptied here; markers already placed stay in the scene unless
        // ClearAllAttackPoint runs first.
        _areaAttackPoint.Clear();

        // Each of num markers gets a random distance between shortrange and shoot_range and a
        // random angle within ±half degrees of attackDir about the z axis, measured from the dummy
        // character; an angle of 60 spreads them from -30 to 30 degrees around (1, 0).
        float half = angle / 2.0f;
        for (var i = 0; i < num; i++)
        {
            float target_range = UnityEngine.Random.Range(shortrange, shoot_range);
            float target_angle = UnityEngine.Random.Range(-half, half);
            Vector2 movedir = (Quaternion.AngleAxis(target_angle, Vector3.forward) * attackDir) * target_range;

            movedir.x += this.dummyCharacter.gameObject.transform.position.x;
            movedir.y += this.dummyCharacter.gameObject.transform.position.y;

            GameObject prefab = CommonTools.AddChild(base.gameObject, Resources.Load("Prefabs/EffectsFx/FX_Raidboss_Target") as GameObject, false);
            prefab.transform.position = new Vector3(movedir.x, movedir.y, 1.0f);
            // Marker size follows range: a range of 200 gives a scale of (2.2, 2, 1), slightly
            // wider than tall.
            prefab.transform.localScale = new Vector3(range / 100.0f * 1.1f, range / 100.0f , 1.0f);
            _areaAttackPoint.Add(prefab);

        }
    }

    public void OnRevivalUser()
    {
        // Removes every placed area-attack marker from the scene and from the list.
        ClearAllAttackPoint();       
    }

    protected static GameDB.ActionImplInfo _GetBossActionImplInfo(int actionId)
    {
        return GameDB.instance.GetActionImplInfo(actionId, -1);
    }
}
