/*
 * Widens the owner's action range and adds damage per collision order, based on the stored target
 * count. For collision targeting, the range hook records each target, so the range order is the
 * count before adding. The damage lookup subtracts one to reach that same order.
 */
using UnityEngine;

public class BattleUltimateSkillExpandArea : BattleUltimateSkillSaveTarget
{
	protected override int ChangeActionRange(Actor target, int originalRange)
	{
		int collisionOrder = GetCollisionOrder(target, true);
		if(collisionOrder == -1)
			return originalRange;

		if(skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.OppTeamCollision)
		{
			AddTarget(target);
		}

		int collisionArg = GetCollisionParam(collisionOrder);
		// Example: a range of 300 with a parameter of 50 becomes 300 + 150 = 450.
		int newRange = originalRange + (originalRange * collisionArg / 100);
		Debug.Log(string.Format("{0}, ChangeActionRange : {1} -> {2}", GetType(), originalRange, newRange));

		return newRange;
	}

	int GetCollisionOrder(Actor target, bool forRange)
	{
		int collisionOrder = -1;
		if(skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.OppTeamCollision)
		{
			int targetCount = GetTargetCount();
			int minusOrder = forRange ? 0 : 1;
			int order = targetCount - minusOrder;
			// Only the first two collisions qualify, and a zero parameter disables an order.
			if(order >= 0 && order < 2 && GetCollisionParam(order) != 0)
			{
				collisionOrder = order;
			}
		}
		else if(skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.OppTeamAll)
		{
			if(GetCollisionParam(0) != 0)
			{
				collisionOrder = 0;
			}
		}

		return collisionOrder;
	}

	protected override int GetCollisionParamIndex(int collisionOrder)
	{
		return collisionOrder * 2;
	}

	public override int ApplyAdditionalDamage(Actor target, int damage)
	{
		if(!isUsing) return damage;

		int collisionOrder = GetCollisionOrder(target, false);
		if(collisionOrder == -1)
			return damage;

		int baseIndex = GetCollisionParamIndex(collisionOrder);
		
		// The damage percent sits right after the range percent in each pair.
		int percent = GetDamagePercent(baseIndex + 1, target.race, collisionOrder);
		int plusDamage = damage * percent / 100;

		Debug.Log(string.Format("--------- {0}, ApplyAdditionalDamage, percent : {1}, damage : {2}", GetType(), percent, damage));

		return damage + plusDamage;
	}
}
