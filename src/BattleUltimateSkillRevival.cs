/*
 * Revives dead members of the caster's team. Each entry in deadCharacters is rolled against
 * targetParam[1], and every winner is revived with targetParam[0] as the value. There is no
 * guaranteed revival, so a failed roll for everyone revives no one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillRevival : BattleUltimateSkillLeaderSkill {
	protected override IEnumerator DoSkill( Vector3 goDir, float throwPower ) {

		Team myTeam = GetMyTeamController().GetTeam();
		Dictionary<long, Team.DeadCharacterInfo> deadCharacterDict = myTeam.deadCharacters;
		
		// Keys are gathered into a separate list before any revival, so deadCharacters is not
		// changed while it is being enumerated.
		List<long> revivCharacterSerialS = new List<long>();
		
		float probability = skillInfo.targetParam[1];

		foreach ( var pair in deadCharacterDict ) {
			if ( Random.Range( 0, 100) <= probability ) {
				revivCharacterSerialS.Add( pair.Key );
				
			}
		}
		
		int skillValue = skillInfo.targetParam[0];

		for ( int i = 0; i < revivCharacterSerialS.Count; ++i ) {
			myTeam.RevivalCharacter( revivCharacterSerialS[i], skillValue );
		}

		yield return null;
	}
}
