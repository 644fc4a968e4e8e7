/*
 * Holds the base behaviour of an actor's ultimate skill and the factory that builds one. Create
 * looks up the skill data in GameDB, picks a subclass by skill type and calls Init, which resets
 * state and builds the control guide. The skill must first be reserved during the owner's attack
 * turn and pass CanActivate. ActionStart then sets isUsing, and PreProcess plays the dramatic
 * sequence before DoSkill runs. ActionEnd either post-processes and resets the skill or counts its
 * cooldown down. While isUsing is set, the combat hooks let subclasses change power, range, damage
 * and criticals.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUltimateSkill
{
	protected Actor owner;
	protected GameDB.UltimateSkillInfo skillInfo;
    protected IControlGuide		controlGuide;

	protected bool isUsing;				// 사용중 확인 여부
	/// <summary>
	/// Counts down from skillInfo.cooldownMax; the skill can only be reserved once it reaches 0.
	/// </summary>
	private int cooldownCount;
	/// <summary>
	/// Raw player reservation flag; always read through IsReserved, which overrides it for the com
	/// team and for an AI-controlled user team.
	/// </summary>
	private bool reserved;

    /// <summary>
    /// Eight headings 45 degrees apart, measured against Forward. Count equals 8, the number of
    /// headings, and is not a heading itself.
    /// </summary>
    public enum Direction
    {
        ForwardLeft = 0,
        Left,
        BackwardLeft,
        Backward,
        BackwardRight,
        Right,
        ForwardRight,
        Forward,
        Count
    }

	public BattleUltimateSkill()
	{
	}

	/// <summary>
	/// Must run before any other call, since Reset and IsReserved read owner and skillInfo. Create
	/// calls it for every skill it builds.
	/// </summary>
	public void Init(Actor who, GameDB.UltimateSkillInfo uSkillInfo)
	{
		owner = who;
		skillInfo = uSkillInfo;
		Reset();

        CreateControlGuide();
	}

	/// <summary>
	/// Leaves all state untouched when skillInfo is null. Otherwise it restores the full cooldown,
	/// so a used skill waits the whole cooldownMax again.
	/// </summary>
	void Reset()
	{
        if (skillInfo == null)
            return;
		isUsing = false;
		reserved = false;
		cooldownCount = skillInfo.cooldownMax;

		ResetData();
	}

	/// <summary>
	/// Returns false and changes nothing when activation is not allowed.
	/// </summary>
	public bool ActionStart()
	{
		if ( CanActivate() == false )
			return false;

		isUsing = true;
		Debug.Log("---------- Start " + GetType());
		return true;
	}

	/// <summary>
	/// Clears the reservation in both branches. A used skill runs PostProcess before Reset, so
	/// subclasses still see their data before ResetData clears it.
	/// </summary>
	public void ActionEnd()
	{
        if (skillInfo == null)
            return;
		reserved = false;
		if ( isUsing )
		{
			PostProcess();
			Reset();
			Debug.Log("---------- End " + GetType());
		}
		else
		{
			// An unused skill ticks its cooldown only when the current attacking side is the
			// owner's, and stops at 0. Example: cooldownMax 3 needs three such calls before
			// CanReserve can pass.
			if ( BattleController.instance.curAttackSide == owner.side )
			{
                if( cooldownCount > 0 )
				    --cooldownCount;
			}
		}
	}

	public void TurnEnd()
    {
        if (skillInfo == null)
            return;
		// Goes through the setter, which ignores the write while the user team runs on AI.
		IsReserved = false;
    }

	/// <summary>
	/// Either an InActiveSkill or a Sturn buff blocks the skill regardless of cooldown.
	/// </summary>
	public bool CanReserve()
	{
		if ( owner.buffList.ContainsKey(BuffType.InActiveSkill) || owner.buffList.ContainsKey(BuffType.Sturn) )
			return false;

		return cooldownCount == 0;
	}

	/// <summary>
	/// Needs a reservation, which also means it is the owner's attack side, and the owner must be
	/// the team's selected or acting character. The cooldown and buff rules of CanReserve must also
	/// hold.
	/// </summary>
	public virtual bool CanActivate()
	{
		if ( IsReserved == false )
			return false;

		TeamController myTeamController = GetMyTeamController();
		if ( myTeamController == null )
			return false;

		if ( myTeamController.selectedCharacter != owner && myTeamController.actingCharacter != owner )
			return false;

		return CanReserve();
	}

    #region ActionRoutine

    /// <summary>
    /// Runs the dramatic intro, waits 1 s, then runs the subclass's DoSkill with the given
    /// direction and throw power, and finally ends the dramatic. With a character caster the intro
    /// waits 0.3 + 1.0 + 2.5 + 0.2 = 4.0 s in total.
    /// </summary>
    public IEnumerator PreProcess( Vector3 goDir, float throwPower )
    {
        yield return BattleController.instance.StartCoroutine(Dramatic());

        yield return new WaitForSeconds(1.0f);

        yield return BattleController.instance.StartCoroutine(DoSkill( goDir, throwPower));

        LeaderSkill.Dramatic.End(owner.AsCharacter);
    }

	IEnumerator								Dramatic()
    {
        Character caster = owner.AsCharacter;

		// A non-character owner or missing skill data skips the whole intro and only waits one
		// frame.
		if ( caster != null && skillInfo != null )
		{
            LeaderSkill.Dramatic.Step1(caster);

			yield return new WaitForSeconds(0.3f);

            LeaderSkill.Dramatic.Step2(caster);

            yield return new WaitForSeconds(1.0f);

            Step3(caster);

            yield return new WaitForSeconds(2.5f);

            LeaderSkill.Dramatic.Step4(caster);

            yield return new WaitForSeconds(0.2f);
		}
        yield return null;
    }

    /// <summary>
    /// Zooms the camera and spawns the side-specific ultimate effect under the play UI for 3
    /// seconds. The player prefab stays the default for any side other than ComTeam.
    /// </summary>
    protected virtual void                  Step3(Character caster)
    {
        BattleController.instance.battleCamera.PlayCameraZoom(0.6f, 0.3f);

        GameObject parent = BattleController.instance.battleUIManager.playUI;

        string prefabName = "Prefabs/Effects/HyperSkillEffect_Player";
        if (caster.teamController.GetTeam().side == TeamSide.UserTeam)
        {
            prefabName = "Prefabs/Effects/HyperSkillEffect_Player";
        }
        else if (caster.teamController.GetTeam().side == TeamSide.ComTeam)
        {
            prefabName = "Prefabs/Effects/HyperSkillEffect_Enemy";
        }

		GameObject effectObject = CommonTools.AddChild(parent, Resources.Load(prefabName, typeof(GameObject)) as GameObject, true);
        
        LeaderSkillEffect leaderEffect = effectObject.GetComponent<LeaderSkillEffect>();
        leaderEffect.PlayUltimateSkill(3.0f, caster, skillInfo);
    }

	/// <summary>
	/// Default does nothing for one frame. Subclasses put the actual skill action here.
	/// </summary>
	protected virtual IEnumerator				DoSkill( Vector3 goDir, float throwPower )
	{
		yield return null;
	}

    protected virtual void PostProcess()
    {
    }
	/// <summary>
	/// Called by every Reset, including the one inside Init.
	/// </summary>
	protected virtual void ResetData()
	{
	}
    #endregion


    /// <summary>
    /// Called once from Init. The base leaves controlGuide null, so UpdateControlGuide and
    /// HideControlGuide do nothing.
    /// </summary>
    protected virtual void CreateControlGuide()
    {
    }

	public bool IsUsing
	{
		get { return isUsing; }
	}

	public int CooldownCount
	{
		get { return cooldownCount; }
	}

	public bool IsReserved
	{
		get {
			// It is never reserved outside the owner's attack side. The com team and an AI-driven
			// user team count as always reserved, and only a manually controlled user team uses
			// the stored flag.
			if ( BattleController.instance.curAttackSide != owner.side )
				return false;
			if ( owner.side == TeamSide.ComTeam )
				return true;
			if ( owner.side == TeamSide.UserTeam && ((UserTeamController)GetMyTeamController()).isAiEnabled )
				return true;
			return reserved;
		}
		set {
			// Writes are dropped while the user team runs on AI, matching the getter, which
			// ignores the flag then.
			if ( owner.side == TeamSide.UserTeam && ((UserTeamController)GetMyTeamController()).isAiEnabled )
				return;
			reserved = value;
		}
	}

	/// <summary>
	/// While the skill is in use, swaps the owner's original power inside the passed total for a
	/// percent-scaled copy. Example: total 150, owner power 100, percent 130 gives 150 - 100 + 130
	/// = 180. A percent of 0 means no change, not zero power, and the division truncates.
	/// </summary>
	public int AdjustAttackerPower(int attackerPower, Actor target, AttackType attackType, AttackInfo attackInfo)
	{
		if ( isUsing == false )
			return attackerPower;

		int attackPowerPercent = GetAttackerPowerPercent(target, attackType, attackInfo);

		if ( attackPowerPercent == 0 )
			return attackerPower;

		int ownerPower = owner.GetOriginalStat(eStatType.Power);

		// 넘겨준 공격력에서 원영웅 공격력을 뺴고 다시 재계산한 영웅 공격력을 더해준다.
		attackerPower -= ownerPower;
		attackerPower += (ownerPower * attackPowerPercent) / 100;
	
		return attackerPower;
	}

	public int GetActionRange(Actor target, int originalRange)
	{
		if ( isUsing == false )
			return originalRange;

        // Archers in use reach at least the map diagonal; other classes go through
        // ChangeActionRange.
        if(OwnerCharacterClass == CharacterClass.Archer)
            return Mathf.Max(originalRange, GetMissileMaxRange());
		return ChangeActionRange(target, originalRange);
	}

    public void UpdateControlGuide(Vector3 dirVector)
    {
        if (controlGuide == null) return;
        // The guide is drawn from the owner's center only while the skill can be activated.
        if (!CanActivate()) return;
        
        controlGuide.UpdateControlGuide(owner.centerPos, dirVector);
    }

    public void HideControlGuide()
    {
        if (controlGuide == null) return;
        controlGuide.HideControlGuide();
    }
    #region Direction & Position

    /// <summary>
    /// Parses the string as base-2, so "101" gives 5. Null or empty gives 0, and characters other
    /// than 0 and 1 make Convert.ToInt32 throw a FormatException.
    /// </summary>
    public static int ConvertDirection(string directionString)
    {
        if (string.IsNullOrEmpty(directionString)) return 0;

        return System.Convert.ToInt32(directionString, 2);
    }

	public static Vector3 RotateDirection(Vector3 goDir, Direction direction)
	{
		// The angle is (direction - Forward) * 45 around Vector3.back, so Forward gives 0 degrees
		// and Backward gives (3 - 7) * 45 = -180. The input is normalized first, so a nonzero
		// goDir yields a unit vector.
		return Quaternion.AngleAxis(((int)direction - (int)Direction.Forward) * 45.0f, Vector3.back) * goDir.normalized;
	}

    #endregion

	/// <summary>
	/// Prefers the character's own team controller. Otherwise it picks by side, and any side other
	/// than user or com falls back to the neutral team.
	/// </summary>
	protected TeamController GetMyTeamController()
	{
		if ( owner.isCharacter && owner.AsCharacter.teamController != null )
			return owner.AsCharacter.teamController;

		if ( owner.side == TeamSide.UserTeam )
			return BattleController.instance.userTeam.teamController;
		if ( owner.side == TeamSide.ComTeam )
			return BattleController.instance.comTeam.teamController;

		return BattleController.instance.neutralTeam.teamController;
	}
	protected Team GetOppTeam()
	{
		TeamController myTeamController = GetMyTeamController();
		return myTeamController.GetOppTeam();
	}

	protected CharacterClass OwnerCharacterClass
	{
		// Non-characters report CharacterClass.Num, so the Archer check in GetActionRange never
		// matches them. OwnerCharacterId likewise reports 0.
		get { return owner.isCharacter == false ? CharacterClass.Num : owner.AsCharacter.classType; }
	}
	protected int OwnerCharacterId
	{
		get { return owner.isCharacter == false ? 0 : owner.AsCharacter.characterId; }
	}

    /// <summary>
    /// Returns the map's diagonal length, rounded. Example: 1280 x 720 gives sqrt(2156800), about
    /// 1468.6, which rounds to 1469.
    /// </summary>
    protected int GetMissileMaxRange()
    {
        float width, height;
        Rect rect = BattleController.instance.map.mapRect;
        width = rect.width;
        height = BattleController.instance.map.mapRect.height;
        return Mathf.RoundToInt(Mathf.Sqrt( width * width + height * height ));
    }

    protected int GetDamagePercent(int targetIndex, CharacterRace race, int raceIndex)
    {
        // When the skill's race matches the given race, raceParam[raceIndex] is used; otherwise
        // targetParam[targetIndex] is.
        return skillInfo.race == race ? skillInfo.raceParam[raceIndex] : skillInfo.targetParam[targetIndex];
    }

	/// <summary>
	/// This and the hooks below return neutral results: no stat bonus, unchanged damage, no
	/// critical, unchanged ratio, no action and no replacement. A skill type overrides only the
	/// ones it affects.
	/// </summary>
	public virtual int GetStatUpValue(eStatType eType)
	{
		return 0;
	}

	public virtual int ApplyAdditionalDamage(Actor target, int damage)
	{
		return damage;
	}

	public virtual bool IsCritical()
	{
		return false;
	}

	public virtual float GetCriticalDamageRatio(Actor target, float ratio)
	{
		return ratio;
	}

	public virtual void CollisionWithMyTeam(Actor target)
	{
	}

	public virtual void DoAfterAttack(Actor target, int damage, AttackType attackType, AttackInfo attackInfo)
	{
	}

	public virtual bool ReplaceAction(CharacterActionBase action, Vector2 goDir)
	{
		return false;
	}

	/// <summary>
	/// The default 0 makes AdjustAttackerPower return its input unchanged.
	/// </summary>
	protected virtual int GetAttackerPowerPercent(Actor target, AttackType attackType, AttackInfo attackInfo)
	{
		return 0;
	}

	protected virtual int ChangeActionRange(Actor target, int originalRange)
	{
		return originalRange;
	}

	/// <summary>
	/// Maps six classes to fixed skill ids at level 5. Any other class gets
	/// BattleUltimateSkillNone, which is never passed to Init.
	/// </summary>
	public static BattleUltimateSkill TestCreate(Character who)
	{
		if ( who.classType == CharacterClass.Heavyarmor )
			return Create(who, 5, 5);
		else if ( who.classType == CharacterClass.Knight )
			return Create(who, 3, 5);
		else if ( who.classType == CharacterClass.Archer )
			return Create(who, 18, 5);
		else if ( who.classType == CharacterClass.BlackWizard )
			return Create(who, 7, 5);
		else if ( who.classType == CharacterClass.Healer )
			return Create(who, 13, 5);
		else if ( who.classType == CharacterClass.Wizard )
			return Create(who, 2, 5);
		return new BattleUltimateSkillNone();
	}
	/// <summary>
	/// Returns null, after logging, when GameDB has no entry for the id and level. Unknown skill
	/// types fall back to the base class, whose hooks change nothing.
	/// </summary>
	public static BattleUltimateSkill Create(Actor who, int skillId, int skillLevel)
	{
		GameDB.UltimateSkillInfo skillInfo = GameDB.instance.GetUltimateSkillInfo(skillId, skillLevel);
		if ( skillInfo == null )
		{
			CommonTools.LogError(string.Format("Cannot get UltimateSkillInfo , id : {0}, level : {1}", skillId, skillLevel));
			return null;
		}

		BattleUltimateSkill skillEffect = null;

		switch ( skillInfo.skillType )
		{
		case GameDB.UltimateSkillInfo.SkillType.FixedDamageAttack:		skillEffect = new BattleUltimateSkillFixedDamage();			break;
		case GameDB.UltimateSkillInfo.SkillType.PercentDamageAttack:	skillEffect = new BattleUltimateSkillPercentDamage();		break;
		case GameDB.UltimateSkillInfo.SkillType.AttachMyTeamBuff:		skillEffect = new BattleUltimateSkillAttachMyTeamBuff();	break;
		case GameDB.UltimateSkillInfo.SkillType.DettachMyTeamDebuff:	skillEffect = new BattleUltimateSkillDettachMyTeamDebuff();	break;
		case GameDB.UltimateSkillInfo.SkillType.AttachOppTemDebuff:		skillEffect = new BattleUltimateSkillAttachOppTemDebuff();	break;
		case GameDB.UltimateSkillInfo.SkillType.ActivateMyTeam:			skillEffect = new BattleUltimateSkillActivateMyTeam();		break;
		case GameDB.UltimateSkillInfo.SkillType.Revival:				skillEffect = new BattleUltimateSkillRevival();				break;
		case GameDB.UltimateSkillInfo.SkillType.AttachSelfBuff:			skillEffect = new BattleUltimateSkillAttachSelfBuff();		break;
		case GameDB.UltimateSkillInfo.SkillType.Transformation:			skillEffect = new BattleUltimateSkillTransformation();		break;
		case GameDB.UltimateSkillInfo.SkillType.AddDamage:				skillEffect = new BattleUltimateSkillAddDamage();			break;
		case GameDB.UltimateSkillInfo.SkillType.MirrorImage:			skillEffect = new BattleUltimateSkillMirrorImage();			break;
		case GameDB.UltimateSkillInfo.SkillType.StatUp:					skillEffect = new BattleUltimateSkillStatUp();				break;
		case GameDB.UltimateSkillInfo.SkillType.CriticalAttack:			skillEffect = new BattleUltimateSkillCriticalAttack();		break;
		case GameDB.UltimateSkillInfo.SkillType.Elemental:				skillEffect = new BattleUltimateSkillElemental();			break;
		case GameDB.UltimateSkillInfo.SkillType.MultiMissile:			skillEffect = new BattleUltimateSkillMultiMissile();		break;
		case GameDB.UltimateSkillInfo.SkillType.AreaDamage:				skillEffect = new BattleUltimateSkillAreaDamage();			break;
		case GameDB.UltimateSkillInfo.SkillType.ResistDamage:			skillEffect = new BattleUltimateSkillResistDamage();		break;
		case GameDB.UltimateSkillInfo.SkillType.ShootTeam:				skillEffect = new BattleUltimateSkillShootTeam();			break;
		case GameDB.UltimateSkillInfo.SkillType.GroupHeal:				skillEffect = new BattleUltimateSkillGroupHeal();			break;
		case GameDB.UltimateSkillInfo.SkillType.ExpandArea:				skillEffect = new BattleUltimateSkillExpandArea();			break;
		case GameDB.UltimateSkillInfo.SkillType.BigShoot:				skillEffect = new BattleUltimateSkillBigShoot();			break;
		case GameDB.UltimateSkillInfo.SkillType.AbsorbDamage:			skillEffect = new BattleUltimateSkillAbsorbDamage();		break;

		default:	skillEffect = new BattleUltimateSkill();										break;
		}

		skillEffect.Init(who, skillInfo);
		return skillEffect;
	}
}

/// <summary>
/// A skill that can never activate, so ActionStart always returns false and isUsing stays false.
/// </summary>
public class BattleUltimateSkillNone : BattleUltimateSkill
{
	public BattleUltimateSkillNone() : base()
	{
	}

	public override bool CanActivate()
	{
		return false;
	}
}
