/*
 * While in use, raises stats by percents from up to three type-and-percent pairs in targetParam.
 * When the skill fires it applies any mass increase to the rigid body, and PostProcess restores
 * the original mass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleUltimateSkillStatUp : BattleUltimateSkill
{
	int			originalMass	= -1;
	
	protected override void ResetData()
	{
		originalMass = -1;
	}
	
	float GetMass(int massValue)
	{
		// Mass is the stat divided by ten and never below 10: 250 gives 25, 50 gives 10.
		return Mathf.Max((float)massValue / 10.0f, 10.0f);
	}

	public override int GetStatUpValue(eStatType eType)
	{
		if(!isUsing) return 0;
		
		int increasePercent = 0;
		
		for(int i = 0; i < 6; i+=2)
		{
			if(skillInfo.targetParam[i] == (int)eType)
			{
				// Matching pairs add up.
				increasePercent += skillInfo.targetParam[i + 1];
			}
		}

		int statValue = owner.GetOriginalStat(eType);
		int ret = statValue * increasePercent / 100;

		return ret;
	}

	protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
	{
		int		massUp			= GetStatUpValue(eStatType.Mass);
		
		if(massUp != 0)
		{
			originalMass = owner.GetOriginalStat(eStatType.Mass);
			owner.cachedRigidBody.mass = GetMass(originalMass + massUp);
		}
		
		yield return null;
	}
	
	protected override void PostProcess()
	{
		if(originalMass != -1)
		{
			owner.cachedRigidBody.mass = GetMass(originalMass);
			originalMass = -1;
		}
	}
}
