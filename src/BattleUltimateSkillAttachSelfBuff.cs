/*
 * Buffs the skill's owner with the type in targetParam[2], the value in [0] and the duration in
 * [3]. For DefenceSpecificChar, one randomly chosen teammate whose characterId is in a fixed set
 * of four also gets the same buff.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillAttachSelfBuff : BattleUltimateSkillLeaderSkill {
	protected override IEnumerator DoSkill( Vector3 goDir, float throwPower ) {
		EffectManager.PlayFxEffect( "FX_LeaderSkillBuffCasting", owner.transform, new Vector3( 0.0f, 0.0f, -0.1f), true, 5, FxEffectPriority.Normal );

		// The buff lands 0.5 s after the casting effect starts.
		yield return new WaitForSeconds( 0.5f );
		
		BuffType buffType = (BuffType)skillInfo.targetParam[2];
		int skillValue = skillInfo.targetParam[0];
		int turn =  skillInfo.targetParam[3];
		int characterId = OwnerCharacterId;
		
		owner.AttachBuff( new Buff( buffType, skillValue, turn, characterId, owner.side ) );

		Team myTeam = GetMyTeamController().GetTeam();
		if ( buffType == BuffType.DefenceSpecificChar && ( myTeam.characters.Count > 0 ) )
		{
			List<Character> buffCharaceterslist = new List<Character>();
			List<Character> myCharacters = new List<Character>( myTeam.characters.Values );
			
			for ( int i = 0;i < myCharacters.Count;++i )
			{
				// The owner is not excluded here, so it can be picked and buffed a second time.
				if ( myCharacters[i].characterId == 1122 || myCharacters[i].characterId == 1123 || myCharacters[i].characterId == 1124 || myCharacters[i].characterId == 1125 )
				{
					buffCharaceterslist.Add( myCharacters[i] );
				}
			}

			if ( buffCharaceterslist.Count > 0 )
			{
				// The int overload of Random.Range excludes its upper bound, so choose is always a
				// valid index.
				int choose = Random.Range( 0, buffCharaceterslist.Count );
				buffCharaceterslist[choose].AttachBuff( new Buff( buffType, skillValue, turn, characterId, owner.side ) );
			}

		}

		yield return new WaitForSeconds( 1.0f );	

	}
}
