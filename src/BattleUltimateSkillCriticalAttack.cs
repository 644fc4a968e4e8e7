/*
 * While in use, forces critical hits and replaces the critical damage ratio with the race-based
 * percent, so 250 becomes a ratio of 2.5.
 */
using UnityEngine;

public class BattleUltimateSkillCriticalAttack : BattleUltimateSkill
{
	public override bool IsCritical()
	{
		return isUsing;
	}

	public override float GetCriticalDamageRatio(Actor target, float ratio)
	{
		if(!isUsing) return ratio;

		int			percent			= GetDamagePercent(0, target.race, 0);

		Debug.Log(string.Format("---------- {0}, GetCriticalDamageRatio, {1}", GetType(), percent));

		return percent / 100.0f;
	}
}
