/*
 * Gives the caster's own team extra moves this turn. Characters that have already finished acting
 * and are not stunned each get a random chance to act again. At least one of them is always
 * reactivated if any qualify. Each reactivated character adds one turn point, up to the team
 * maximum.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillActivateMyTeam : BattleUltimateSkillLeaderSkill {
	protected override IEnumerator DoSkill( Vector3 goDir, float throwPower ) {

		int successCount = 0;
		Team myTeam = GetMyTeamController().GetTeam();

		// Only characters in End state without a Sturn buff qualify, so stunned characters and
		// characters still waiting to act are never touched.
		List<Character> unactivateCharacters = new List<Character>();
		foreach ( var pair in myTeam.characters ) {
			Character character = pair.Value;
			if ( character.controlState == Actor.ControlState.End && !character.buffList.ContainsKey( BuffType.Sturn ) ) {
				unactivateCharacters.Add( character );
			}
		}
		
		float probability = skillInfo.targetParam[1];
		
		foreach ( Character character in unactivateCharacters ) {
			// Random.Range with int bounds returns 0..99, so a probability of 30 passes on 31 of
			// the 100 values.
			if ( Random.Range( 0, 100) <= probability ) {
				character.controlState = Actor.ControlState.Wait;
				BattleController.instance.battleEffect.PlayEffectDoubleMove( character.transform.localPosition );
				++successCount;
			}
		}
		
		// This guarantees at least one reactivation. The character used is the first qualifying
		// one in dictionary enumeration order.
		if ( successCount == 0 && unactivateCharacters.Count > 0 ) {
			unactivateCharacters[0].controlState = Actor.ControlState.Wait;
			BattleController.instance.battleEffect.PlayEffectDoubleMove( unactivateCharacters[0].transform.localPosition );
			++successCount;
		}
		
		// Example: CurTurnPoint 2, MaxTurnPoint 3 and two successes gives 4, which is clamped to
		// 3.
		int curTurnPoint = myTeam.CurTurnPoint + successCount;
		curTurnPoint = System.Math.Min( myTeam.MaxTurnPoint, curTurnPoint );
		myTeam.CurTurnPoint = curTurnPoint;

		yield return new WaitForSeconds( 1.0f );

		// The cannot-move state is enabled unless the skill's owner is itself back in Wait.
		BattleController.instance.EnableCantMove( owner.controlState != Actor.ControlState.Wait );

	}
}
