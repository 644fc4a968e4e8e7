/*
 * Calls HealMyself with targetParam[1] when the skill fires. When nonzero, targetParam[0] is a
 * percent of max HP restored to each other teammate, either at once for whole-team targeting or on
 * each first collision with a new teammate for collision targeting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUltimateSkillGroupHeal : BattleUltimateSkillHealer
{
	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		if(skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.MyTeamAll)
		{
			if(skillInfo.targetParam[0] != 0)
			{
				HealMyTeamAllExceptMe();
			}
		}

		HealMyself(skillInfo.targetParam[1]);

		yield return null;
	}

	void HealMyTeamAllExceptMe()
	{
		foreach(KeyValuePair<long, Character> temp in owner.teamChracters)
		{
			if(temp.Value == owner) continue;

			// Example: 20 percent of a 1500 max HP restores 300.
			int myhp = temp.Value.maxHp * skillInfo.targetParam[0] / 100;
			temp.Value.RecoveryHp(myhp);
		}
	}

	public override void CollisionWithMyTeam(Actor target)
	{
		if(!isUsing) return;

		if(skillInfo.targetType != GameDB.UltimateSkillInfo.TargetType.MyTeamCollision) return;

		if(AddTarget(target))
		{
			Debug.Log(string.Format("---------- {0}, team : {1}", GetType(), target.gameObject.GetInstanceID()));

			HealMyTeamAllExceptMe();
		}
		else
		{
			Debug.Log(string.Format("---------- {0}, Duplicated !!! team : {1}", GetType(), target.gameObject.GetInstanceID()));
		}
	}
}
