/*
 * Performs a contact hit: a null target or one on the trigger's own side is ignored, and any other
 * target gets Attack with the action's configured sounds.
 */
using UnityEngine;
using static GameDB;

public class CharacterActionCollisionAttack : CharacterActionBase
{
	public CharacterActionCollisionAttack(){}

	public override void DoAction(Character trigger, Actor target, Vector2 goDir)
	{
		if (null == target)
			return;
		
		if (trigger.side != target.side)
		{
			AttackInfo attackInfo = new AttackInfo();
			attackInfo.atkSound = atk_sound;
			attackInfo.dmgSound = dmg_sound;
			
			trigger.Attack(target, AttackType.AttackType_Melee, attackInfo, 1.0f);
		}
	}
}
