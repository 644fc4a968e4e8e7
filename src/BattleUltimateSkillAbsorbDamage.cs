/*
 * Attaches a status effect to the owner when the skill fires; its value comes from the parameter
 * pair starting at index 2, scaled by strength grade when the pair's second entry is the Undead
 * race value.
 */
using UnityEngine;
using System.Collections;

public class BattleUltimateSkillAbsorbDamage : BattleUltimateSkillHealer
{
	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		DoSomething(owner, 0);

		yield return null;
	}
	
	protected override void DoSomething(Actor target, int collisionOrder)
	{
		int			collisionArg	= GetCollisionParamIndex(collisionOrder);
		int			value			= skillInfo.targetParam[collisionArg];
		
		if(skillInfo.targetParam[collisionArg + 1] == (int)CharacterRace.Undead)
		{
			int grade = owner.isCharacter ? owner.AsCharacter.strengthGrade : 0;
			// Example: a value of 5 at grade 3 gives 15; grade 0 or a non-character owner keeps 5.
			if(grade != 0)
			{
				// 강함에 따른 밸런스 조정
				value *= grade;
			}
		}

		AttachStatueEffect(target, skillInfo.targetParam[0], skillInfo.targetParam[1], value);
	}

	protected override int GetCollisionParamIndex(int collisionOrder)
	{
		return 2 + collisionOrder * 2;
	}
}
