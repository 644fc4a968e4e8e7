/*
 * Turns a landed main missile hit into splash: after the hit, opposing boss parts, characters and
 * map objects within 400 of the struck target take an area attack from the owner. Splash attacks
 * carry the First sub-attack tag. That tag stops them from splashing again. It also lets the
 * power-percent override give them the race-based percent, while untagged or non-missile hits get
 * 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleUltimateSkillAreaDamage : BattleUltimateSkill
{
	public override void DoAfterAttack(Actor target, int damage, AttackType attackType, AttackInfo attackInfo)
	{
		if(!isUsing) return;

		if(damage <= 0) return;

		if(attackType != AttackType.AttackType_Missile) return;

		// Skipping tagged hits keeps splash attacks, which are also missiles, from setting off
		// more splash.
		if(attackInfo.subAttack != AttackInfo.SubAttackType.None) return;

		Team opponentTeam = GetOppTeam();
		if(opponentTeam == null) return;

		const int		totalRange		= 400;
		AttackInfo		newAttackInfo	= new AttackInfo();

		newAttackInfo.subAttack = AttackInfo.SubAttackType.First;

		foreach(KeyValuePair<int, BigBoss> boss in opponentTeam.bosses)
		{
			foreach(BossParts part in boss.Value.bosspartslist)
			{
				Vector3 diff = part.centerPos - target.centerPos;
				float boundary = part.GetComponent<SphereCollider>().radius;
				boundary *= part.transform.lossyScale.x;
				// Distance is measured to the part's scaled collider surface: a part 450 away with
				// world radius 60 counts as 390, inside 400.
				if(Mathf.Abs(diff.magnitude) - boundary < totalRange)
				{
					owner.AreaAttack(part, AttackType.AttackType_Missile, newAttackInfo);
				}
			}
		}

		foreach(KeyValuePair<long, Character> chara in opponentTeam.characters)
		{
			Vector3 diff = chara.Value.centerPos - target.centerPos;
			float boundary = chara.Value.GetComponent<SphereCollider>().radius;
			// Unlike boss parts, the character radius here is not multiplied by scale.
			if(Mathf.Abs(diff.magnitude) - boundary < totalRange)
			{
				owner.AreaAttack(chara.Value, AttackType.AttackType_Missile, newAttackInfo);
			}
		}
		
		foreach(KeyValuePair<int, MapObject> mapObject in opponentTeam.mapObjects)
		{
			Vector3 diff = mapObject.Value.centerPos - target.centerPos;
			Collider col = (mapObject.Value as MapObject).collider;
			if (col)
			{
				float distance = 0.0f;
				// Map objects are measured along a ray from the hit target; if
				// the ray misses, the object is not attacked.
				bool hit = col.bounds.IntersectRay(new Ray(target.centerPos, diff.normalized), out distance);
				if (hit && distance <= totalRange)
				{
					owner.AreaAttack(mapObject.Value, AttackType.AttackType_Missile, newAttackInfo);	
				}
			}
		}
	}

	protected override int GetAttackerPowerPercent(Actor target, AttackType attackType, AttackInfo attackInfo)
	{
		if(attackType != AttackType.AttackType_Missile)
		{
			return 0;
		}

		if(attackInfo.subAttack == AttackInfo.SubAttackType.None)
		{
			return 0;
		}

		int index = 0;
		int powerPercent = GetDamagePercent(index, target.race, index);

		return powerPercent;
	}
}
