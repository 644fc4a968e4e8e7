/*
 * Tracks per-actor combo bonuses and damage protections. ComboBonusEffect turns combo data into
 * flat stat bonuses or a skill-level rebuild. ProtectionEffect keeps at most one protection of
 * each type and passes incoming damage through them in list order. Each protection removes itself
 * once its value drops to 0. A ProtectionBase subclass decides how its value is spent: Resist
 * counts blocked hits and Absorb is a damage pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboBonusEffect
{
	Actor						owner;
	/// <summary>
	/// Indexed by the bonus type cast to int, so the five entries match the "&lt; 5" check in
	/// Attach.
	/// </summary>
	EncodedInt[]				stats = new EncodedInt[5];

	public ComboBonusEffect(Actor who)
	{
		owner	= who;
	}

	public int					PowerUp
	{
		get { return (int)stats[(int)eStatType.Power];	}
	}

	public int					DefenceUp
	{
		get { return (int)stats[(int)eStatType.Defence];	}
	}

	public int					SpeedUp
	{
		get { return (int)stats[(int)eStatType.Speed];	}
	}

	public int					CriticalUp
	{
		get { return (int)stats[(int)GameDB.ComboBonusInfo.BonusType.Critical];	}
	}

	/// <summary>
	/// Does nothing for an actor without a comboBonusEffect. Types below 5 become stat bonuses,
	/// PassiveSkillLv rebuilds skills, and any other type is ignored.
	/// </summary>
	public static void Attach(Actor who, GameDB.ComboBonusInfo info)
	{
		if ( who.comboBonusEffect == null )
			return;

		if ( (int)info.bonusType < 5 )
		{
			who.comboBonusEffect.StatUp(info.bonusType, info.value);
		}
		else if ( info.bonusType == GameDB.ComboBonusInfo.BonusType.PassiveSkillLv )
		{
			who.comboBonusEffect.SkillLevelUp(info.value);
		}
	}

	/// <summary>
	/// Critical stores the percent itself. Other stats store a flat bonus from the original stat,
	/// which replaces any earlier one. Example: stat 80 at 15 percent gives 80 * 15 / 100 = 12.
	/// </summary>
	void StatUp(GameDB.ComboBonusInfo.BonusType type, int percent)
	{
		if ( type == GameDB.ComboBonusInfo.BonusType.Critical )
		{
			stats[(int)type] = percent;
			Debug.Log(string.Format("ComboBonus - {0} : Critical : +{1}", owner.AsCharacter.characterSrl, percent));
		}
		else
		{
			eStatType eType = (eStatType)type;
			int statValue = owner.GetOriginalStat(eType);
			int plusValue = (statValue * percent) / 100;

			Debug.Log(string.Format("ComboBonus - {0} : {1} : +{2}", owner.AsCharacter.characterSrl, eType, plusValue));

			if ( type == GameDB.ComboBonusInfo.BonusType.Speed && owner.cachedRigidBody != null )
			{
				// A moving body is rescaled right away, e.g. (80 + 12) / 80 = 1.15. A stat of 0
				// keeps the ratio at 1.
				if ( owner.cachedRigidBody.velocity.sqrMagnitude > float.Epsilon )
				{
					float speedRatio = 1.0f;
					if ( statValue > 0 )
						speedRatio = (float)(statValue + plusValue) / (float)statValue;
					owner.cachedRigidBody.velocity *= speedRatio;
				}
			}

			stats[(int)type] = plusValue;
		}
	}

	/// <summary>
	/// Only a character with a user-owned record gets its skill list rebuilt with the extra levels.
	/// </summary>
	void SkillLevelUp(int plusLevel)
	{
		if ( owner.isCharacter == false )
			return;

		Character ch = owner.AsCharacter;

		UserDB.UserOwnedCharacter user = UserDB.instance.GetUserCharacter(ch.characterSrl);
		if ( user == null )
			return;

		ch.CreateSkillList(user, plusLevel);

		Debug.Log(string.Format("ComboBonus - {0}: SkillLevelUp : +{1}", owner.AsCharacter.characterSrl, plusLevel));
	}
}

public class ProtectionEffect
{
	List<ProtectionBase>				protectionList = new List<ProtectionBase>();

	public ProtectionEffect()
	{
	}

	int GetProtectionIndex(ProtectionType type)
	{
		return protectionList.FindIndex(temp => temp.PType == type);
	}

	/// <summary>
	/// An existing protection of the same type is replaced only when the new value is at least as
	/// large; ties replace. Returns false when Create knows no class for the type.
	/// </summary>
	public bool AttachProtection(ProtectionType type, int value)
	{
		int index = GetProtectionIndex(type);
		if ( index != -1 )
		{
			ProtectionBase prevEffect = protectionList[index];
			if ( prevEffect.Value > value )
			{
				Debug.Log(string.Format("Not Attached ---- {0}, {1}, PrevEffect is better", type, value));
				return false;
			}

			protectionList.RemoveAt(index);
		}

		ProtectionBase newEffect = ProtectionBase.Create(type, value);
		if ( newEffect == null )
			return false;

		protectionList.Add(newEffect);
		Debug.Log(string.Format("Attached ---- {0}, {1}", type, value));
		return true;
	}

	/// <summary>
	/// Each protection sees the damage left by the one before it. Ended ones are removed, and --i
	/// keeps the next entry from being skipped.
	/// </summary>
	public int					ExcuteProtect(int damage)
	{
		for ( int i = 0; i < protectionList.Count; ++i )
		{
			ProtectionBase protectEffect = protectionList[i];
			int diff = damage;

			damage = protectEffect.Execute(damage);

			diff -= damage;

			Debug.Log(string.Format(" {0}, damage diff = {1}", protectEffect.Value, diff));

			if ( protectEffect.IsEnd )
			{
				protectionList.RemoveAt(i);
				--i;
				Debug.Log(string.Format("Removed {0}", protectEffect.PType));
			}
		}

		return damage;
	}
}

public abstract class ProtectionBase
{
	ProtectionType			pType;
	protected int			value;	// 소지량 또는 보호 강도

	public ProtectionType		PType		{	get { return pType; }	}
	public int					Value		{	get { return value; }	}
	public bool					IsEnd		{	get { return value == 0; }	}

	/// <summary>
	/// Clamps at 0, so IsEnd becomes true instead of the value going negative.
	/// </summary>
	protected void Update(int delta)
	{
		value = Mathf.Max(0, value + delta);
	}

	public void Init(int initValue)
	{
		this.value = initValue;
	}

	public abstract int Execute(int damage);

	/// <summary>
	/// Only Resist and Absorb have classes; other types return null.
	/// </summary>
	public static ProtectionBase Create(ProtectionType type, int initValue)
	{
		ProtectionBase		p = null;
		switch ( type )
		{
		case ProtectionType.Resist:		p = new ProtectionResist();		break;
		case ProtectionType.Absorb:		p = new ProtectionAbsorb();		break;
		default:
			return p;
		}

		p.pType = type;
		p.value = initValue;
		return p;
	}
}

public class ProtectionResist : ProtectionBase
{
	/// <summary>
	/// Each positive hit is fully blocked and costs one charge; e.g. value 2 blocks the next two
	/// hits.
	/// </summary>
	public override int Execute(int damage)
	{
		if ( value == 0 || damage <= 0 )
			return damage;

		Update(-1);
		return 0;
	}
}

public class ProtectionAbsorb : ProtectionBase
{
	/// <summary>
	/// Works as a damage pool. Example: pool 30 against 50 damage ends at 0 and lets 20 through;
	/// pool 30 against 20 damage leaves 10 and lets 0 through.
	/// </summary>
	public override int Execute(int damage)
	{
		if ( value == 0 || damage <= 0 )
			return damage;

		int prevValue = value;
		Update(-damage);
		return Mathf.Max(0, damage - prevValue);
	}
}
