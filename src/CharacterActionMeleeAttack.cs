/*
 * A melee hit like the collision attack, except that the sounds come from the trigger: a
 * collisionAttackSoundName of "Slash" gives "ATK_Slash" and "DMG_Slash".
 */
using UnityEngine;
using static GameDB;

public class CharacterActionMeleeAttack : CharacterActionBase
{
	public CharacterActionMeleeAttack(){}

	public override void DoAction(Character trigger, Actor target, Vector2 goDir)
	{
		if (null == target)
			return;

		if (trigger.side != target.side)
		{
			AttackInfo attackInfo = new AttackInfo();
			attackInfo.atkSound = "ATK_" + trigger.collisionAttackSoundName;
			attackInfo.dmgSound = "DMG_" + trigger.collisionAttackSoundName;
			trigger.Attack(target, AttackType.AttackType_Melee, attackInfo, 1.0f);
		}
	}
}
