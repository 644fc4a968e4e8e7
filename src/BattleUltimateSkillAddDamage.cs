/*
 * While in use, raises outgoing damage by a race-based percent using integer math, so 200 damage
 * at 15 percent returns 230.
 */
using UnityEngine;

public class BattleUltimateSkillAddDamage : BattleUltimateSkill
{
	public override int ApplyAdditionalDamage(Actor target, int damage)
	{
		if(!isUsing) return damage;
		
		int			percent			= GetDamagePercent(0, target.race, 0);
		int			plusDamage		= damage * percent / 100;

		Debug.Log(string.Format("--------- {0}, ApplyAdditionalDamage, percent : {1}, damage : {2}", GetType(), percent, damage));

		return damage + plusDamage;
	}
}
