/*
 * Removes debuffs from the caster's own team. When targetParam[2] is BuffType.All, every
 * character's debuffs are cleared. Otherwise, each character independently rolls against
 * targetParam[1] to lose just that one debuff type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillDettachMyTeamDebuff : BattleUltimateSkillLeaderSkill {
	protected override IEnumerator DoSkill( Vector3 goDir, float throwPower ) {
		Team myTeam = GetMyTeamController().GetTeam();
		Dictionary<long, Character> characters = myTeam.characters;
		EffectManager.PlayFxEffect( "FX_LeaderSkillBuffCasting", owner.transform, new Vector3( 0.0f, 0.0f, -0.1f ), true, 5, FxEffectPriority.Normal );

		BuffType buffType = (BuffType)skillInfo.targetParam[2];
		
		// All clears every debuff from every character, with no roll.
		if ( buffType == BuffType.All ) {
			yield return new WaitForSeconds( 0.5f );
			
			foreach ( var pair in characters ) {
				Debug.Log( string.Format( "DettachBuff : {0}, who : {1}", buffType, pair.Value.characterId ) );
				
				pair.Value.ClearAllDebuff();
			}
		}
		else {
			yield return new WaitForSeconds( 0.5f );
			
			float probability = skillInfo.targetParam[1];
			
			foreach ( var pair in characters ) {
				// There is no guaranteed target here, so a low probability can clear nothing at
				// all.
				if ( Random.Range( 0, 100) <= probability ) {
					Debug.Log( string.Format( "DettachBuff : {0}, who : {1}", buffType, pair.Value.characterId ) );
					
					pair.Value.ClearDebuff( buffType );
				}
			}
		}
		
		yield return new WaitForSeconds( 1.0f );		
	}
}
