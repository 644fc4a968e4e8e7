/*
 * While in use, replaces a range attack with a spread of missiles spawned across frames by a
 * coroutine. For each direction set in the string parameter, side missiles tagged First come from
 * an action looked up by the owner's class and grade. One untagged main missile then flies along
 * the original drag direction, tracked by the camera. Missile hits get power index 0 when untagged
 * and 1 when tagged, and other hits get 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUltimateSkillMultiMissile : BattleUltimateSkill
{
	protected override void CreateControlGuide()
	{
		ControlGuideDirection guide = new ControlGuideDirection();
		controlGuide = guide;
		guide.Init("Prefabs/Etc/GuideArrow2", skillInfo.stringParam[0], owner.GetComponent<SphereCollider>().radius);
	}

	public override bool ReplaceAction(CharacterActionBase action, Vector2 goDir)
	{
		if(!isUsing) return false;

		CharacterActionRangeAttack rangeAction = action as CharacterActionRangeAttack;

		if(rangeAction == null) return false;

		// The coroutine runs on the battle controller, so side missiles keep spawning one per
		// frame after this returns true.
		BattleController.instance.StartCoroutine(LazyCreateMissile(rangeAction, owner.centerPos, goDir));

		return true;
	}

	IEnumerator LazyCreateMissile(CharacterActionRangeAttack rangeAction, Vector3 centerPos, Vector3 goDir)
	{
		float		mainPosOffset = 0.0f;
		int			missileRange = GetMissileMaxRange();

		CharacterActionRangeAttack subAction = rangeAction;

		if(owner.isCharacter)
		{
			GameDB.CharacterInfo	charInfo = GameDB.instance.GetCharacterInfo(owner.AsCharacter.characterId);
			GameDB.CharacterClassInfo	classInfo = GameDB.instance.GetCharacterClassInfo(charInfo.class_key_prefix, owner.AsCharacter.strengthGrade);
			GameDB.ActionImplInfo newActionImplInfo = GameDB.instance.GetActionImplInfo(classInfo.go_action_id, 200);

			subAction = new CharacterActionRangeAttack();
			subAction.SetActionInfo(newActionImplInfo);
		}

		bool isPiercingArrow = BattleHelper.CanPiercingArrow(owner.AsCharacter);
		
		int direction = ConvertDirection(skillInfo.stringParam[0]);
		
		for(int dir = 0; dir < (int)Direction.Count; ++dir)
		{
			if((direction & (1 << dir)) == 0) continue;

			int		fire_count = skillInfo.targetParam[2];

			if(dir == (int)Direction.Left)
			{
				// The Left direction gets one extra slot, kept for the main missile at index
				// middle - 1; without Left the main offset stays 0.
				fire_count++;
			}

			bool	isEven	= fire_count % 2 == 0;
			int		middle	= fire_count / 2;
			// Example: 3 missiles on Left become 4 with middle 2, so slot 1 at offset -0.5 is kept
			// for the main missile and three side missiles fill the rest.
			int		mainIndex = dir == (int)Direction.Left ? middle - 1 : -1;
			Vector3 newDirVector = RotateDirection(goDir, (Direction)dir);

			for(int i = 0; i < fire_count; ++i)
			{				
				float	posOffset	= i - middle + (isEven ? 0.5f : 0.0f);

				if(i == mainIndex)
				{
					mainPosOffset = posOffset;
				}
				else
				{
					subAction.CreateMissile(owner, centerPos, newDirVector, missileRange, isPiercingArrow, posOffset, AttackInfo.SubAttackType.First);
					yield return null;
				}
			}
		}

		Missile mainMissile = rangeAction.CreateMissile(owner, centerPos, goDir, missileRange, isPiercingArrow, mainPosOffset, AttackInfo.SubAttackType.None);

		mainMissile.gameObject.name = "Missile_Main";

		owner.AsCharacter.CameraChase(mainMissile.transform, true);
		
		yield return null;
	}

	protected override int GetAttackerPowerPercent(Actor target, AttackType attackType, AttackInfo attackInfo)
	{
		if(attackType != AttackType.AttackType_Missile)
		{
			return 0;
		}

		int index = attackInfo.subAttack == AttackInfo.SubAttackType.None ? 0 : 1;
		int powerPercent = GetDamagePercent(index, target.race, index);

		return powerPercent;
	}
}
