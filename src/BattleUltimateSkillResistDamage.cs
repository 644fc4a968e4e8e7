/*
 * Calls HealMyself with targetParam[4] when fired, and for each collision order attaches a status
 * effect whose value is read at index 2 plus that order.
 */
using UnityEngine;
using System.Collections;

public class BattleUltimateSkillResistDamage : BattleUltimateSkillHealer
{
	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		HealMyself(skillInfo.targetParam[4]);

		yield return null;
	}

	protected override void DoSomething(Actor target, int collisionOrder)
	{
		AttachStatueEffect(target, skillInfo.targetParam[0], skillInfo.targetParam[1], GetCollisionParam(collisionOrder));
	}

	protected override int GetCollisionParamIndex(int collisionOrder)
	{
		return 2 + collisionOrder;
	}	
}
