/*
 * Narrows target recording so each GameObject counts at most once. An existing instance ID makes
 * both IsNewTarget and AddTarget reject the actor.
 */
using UnityEngine;

public class BattleUltimateSkillTargetNotDuplicated : BattleUltimateSkillSaveTarget {
	/// <summary>
	/// Returns the instance ID when the actor is not yet recorded. Otherwise it returns 0, which
	/// callers treat as meaning already recorded.
	/// </summary>
	private int GetTargetIdIfNew( Actor target ) {
		int targetInstanceId = target.gameObject.GetInstanceID();
		if ( targetList.FindIndex( delegate( int temp ) { 
			return ( temp == targetInstanceId );
		} ) == -1 ) {
			return targetInstanceId;
		} else {
			return 0;
		}
	}
	
	protected bool IsNewTarget( Actor target ) {
		return ( GetTargetIdIfNew( target ) != 0 );
	}

	/// <summary>
	/// Returns false for a duplicate and leaves targetList unchanged.
	/// </summary>
	protected override bool AddTarget( Actor target ) {
		int targetInstanceId = GetTargetIdIfNew( target );
		if ( targetInstanceId == 0 ) {
			return false;
		} else {
			targetList.Add( targetInstanceId );
			return true;
		}
	}
}
