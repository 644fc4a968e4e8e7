/*
 * Records the actors a skill has hit as GameObject instance IDs, and maps the order of a hit to a
 * targetParam index. ResetData empties the record between uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillSaveTarget : BattleUltimateSkill {
	protected List<int> targetList = new List<int>();

	protected override void ResetData() {
		targetList.Clear();
	}
	
	protected int GetTargetCount() {
		return targetList.Count;
	}

	protected int GetCollisionParam( int collisionOrder ) {
		return skillInfo.targetParam[GetCollisionParamIndex( collisionOrder )] ;
	}

	/// <summary>
	/// The default maps order n to targetParam[n]. Subclasses can shift this mapping.
	/// </summary>
	protected virtual int GetCollisionParamIndex( int collisionOrder ) {
		return collisionOrder;
	}

	/// <summary>
	/// The base version records every call, duplicates included, and always returns true.
	/// </summary>
	protected virtual bool AddTarget( Actor target ) {
		targetList.Add( target.gameObject.GetInstanceID() );
		return true;
	}
}
