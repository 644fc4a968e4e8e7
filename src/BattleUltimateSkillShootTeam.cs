/*
 * Calls HealMyself with targetParam[2] when fired, and pushes each teammate handled by DoSomething
 * along its current heading.
 */
using UnityEngine;
using System.Collections;

public class BattleUltimateSkillShootTeam : BattleUltimateSkillHealer
{
	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		HealMyself(skillInfo.targetParam[2]);
		
		yield return null;
	}

	protected override void DoSomething(Actor target, int collisionOrder)
	{
		int			collisionArg	= GetCollisionParam(collisionOrder);
		// Extra speed is a percent of the teammate's speed.
		float		addSpeed		= target.speed * collisionArg / 100f;
		Vector3		originalVec		= target.cachedRigidBody.velocity.normalized;

		// Velocity is cleared first, so only the new push remains: heading times 320 times the
		// extra speed.
		target.cachedRigidBody.velocity = Vector3.zero;
		target.cachedRigidBody.AddForce(originalVec * 320.0f * addSpeed, ForceMode.Acceleration);
		
		Debug.Log(string.Format("---------- {0}, team : {1}, Speed : {2}", GetType(), target.gameObject.GetInstanceID(), addSpeed));
	}
}
