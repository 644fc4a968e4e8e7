/*
 * After a main hit lands while in use, spawns extra missiles from the struck target in the
 * directions named by a string parameter. Their sub-attack tag is chosen by target type and hit
 * count. Tagged missiles never chain further. The power-percent override gives First and Second
 * tags their own parameter and race index, and untagged hits get 0. ResetData clears the hit
 * counter.
 */
using UnityEngine;

public class BattleUltimateSkillElemental : BattleUltimateSkill
{
	/// <summary>
	/// Counts hits that reached the spawn step; for collision targeting, hit 0 spawns First
	/// missiles, hit 1 Second, and later hits none.
	/// </summary>
	int		collisionCount	= 0;

	protected override void ResetData()
	{
		collisionCount = 0;
	}

	public override void DoAfterAttack(Actor target, int damage, AttackType attackType, AttackInfo attackInfo)
	{
		if(!isUsing) return;

		if(damage <= 0) return;

		if(attackInfo.subAttack != AttackInfo.SubAttackType.None) return;

		AttackInfo.SubAttackType subAttackType = GetSubAttackType(attackType, attackInfo);
		
		if(subAttackType == AttackInfo.SubAttackType.None) return;

		int indexForMissile = subAttackType == AttackInfo.SubAttackType.First ? 0 : 1;

		GameDB.ActionImplInfo actionInfo = GameDB.instance.GetActionImplInfo(3001, 105);
		CharacterActionRangeAttack rangeAction = new CharacterActionRangeAttack();
		rangeAction.SetActionInfo(actionInfo);
		rangeAction.SetAttackRange(GetMissileMaxRange());
		rangeAction.SetMaxEnemyPass(9999);

		// Archers fire outward along the owner-to-target line; other classes follow the owner's
		// current movement direction.
		Vector3 dirVector = (OwnerCharacterClass == CharacterClass.Archer) ? (target.centerPos - owner.centerPos).normalized : owner.cachedRigidBody.velocity.normalized;

		bool isPiercingArrow = BattleHelper.CanPiercingArrow(owner.AsCharacter);
		
		int direction = ConvertDirection(skillInfo.stringParam[indexForMissile]);

		for(int dir = 0; dir < (int)Direction.Count; ++dir)
		{
			// Each set bit of the mask is one Direction value, rotated from the base vector.
			if((direction & (1 << dir)) == 0) continue;

			Vector3 newDirVector = RotateDirection(dirVector, (Direction)dir);
			Missile missile = rangeAction.CreateMissile(owner, target.centerPos, newDirVector, GetMissileMaxRange(), isPiercingArrow, 0.0f, subAttackType);

			if(missile != null)
			{
				// Ignoring the struck target keeps the new missiles, which start at its centre,
				// from hitting it at once.
				missile.AddIgnorableActor(target);
				
				Debug.Log(string.Format(" Created Missile ------------- {0}, {1}, {2}", collisionCount, subAttackType, newDirVector));
			}
		}

		collisionCount++;
	}

	AttackInfo.SubAttackType GetSubAttackType(AttackType attackType, AttackInfo attackInfo)
	{
		AttackInfo.SubAttackType subAttackType = AttackInfo.SubAttackType.None;

		if(attackInfo.subAttack != AttackInfo.SubAttackType.None) return subAttackType;

		if(skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.OppTeamCollision)
		{
			if(attackType != AttackType.AttackType_Melee) return subAttackType;

			if(collisionCount == 0)
			{
				subAttackType = AttackInfo.SubAttackType.First;
			}
			else if(collisionCount == 1)
			{
				subAttackType = AttackInfo.SubAttackType.Second;
			}
			else
			{
				return subAttackType;
			}
		}
		else if(skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.OppTeamAll)
		{
			if(attackType != AttackType.AttackType_Melee) return subAttackType;

			subAttackType = AttackInfo.SubAttackType.First;
		}
		else if(skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.OppTarget)
		{
			if(attackType != AttackType.AttackType_Missile) return subAttackType;

			subAttackType = AttackInfo.SubAttackType.First;
		}
		else
		{
			subAttackType = AttackInfo.SubAttackType.First;
		}

		return subAttackType;
	}

	protected override int GetAttackerPowerPercent(Actor target, AttackType attackType, AttackInfo attackInfo)
	{
		if(attackInfo.subAttack == AttackInfo.SubAttackType.None)
		{
			return 0;
		}

		int index = (attackInfo.subAttack == AttackInfo.SubAttackType.First ? 0 : 1);
		// Example: Second reads damage index 2 and race index 1; First reads 0 and 0.
		int powerPercent = GetDamagePercent(index * 2, target.race, index);

		return powerPercent;
	}
}
