/*
 * Plays a casting effect, then attaches one buff to members of the caster's own team. targetParam
 * holds the buff value at [0], the roll probability at [1], the buff type at [2] and the duration
 * in turns at [3]. The casting effect and its wait depend on the buff type and the owner's
 * original id. Targets come from GetBuffCharacterList, which returns at least one character
 * whenever the team is not empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillAttachMyTeamBuff : BattleUltimateSkillLeaderSkill {
	protected override IEnumerator DoSkill( Vector3 goDir, float throwPower ) {
		// The owner's character id is recorded as the source of every buff attached below.
		int characterId = OwnerCharacterId;
		GameDB.CharacterInfo cInfo = GameDB.instance.GetCharacterInfo( characterId );
			
		BuffType buffType = (BuffType)skillInfo.targetParam[2];
		
		if ( buffType == BuffType.TornadoImmune &&  owner )
		{
			EffectManager.PlayFxEffect( "FX_ShildCast", owner.transform, Vector3.zero, false, 5, FxEffectPriority.Normal );
			yield return new WaitForSeconds( 1.0f );
		}

		else if( owner && cInfo != null && cInfo.character_original_id == 405 )
		{
			EffectManager.PlayFxEffect( "FX_Casting_Angel", owner.transform, Vector3.zero, false, 5, FxEffectPriority.Normal );
			yield return new WaitForSeconds( 1.2f );
		}

		else
		{
			// This fallback plays without an extra wait, so only the 0.5 s delay below passes
			// before the buffs land.
			EffectManager.PlayFxEffect( "FX_LeaderSkillBuffCasting", owner.transform, new Vector3( 0.0f, 0.0f, -0.1f), true, 5, FxEffectPriority.Normal );
		}

		List<Character> buffCharaceters = GetBuffCharacterList();

		yield return new WaitForSeconds( 0.5f );
		
		int buffValue = skillInfo.targetParam[0];
		int turn =  skillInfo.targetParam[3];

		for ( int i = 0; i < buffCharaceters.Count; i++ ) {
			Debug.Log( string.Format( "AttachBuff : {0}, value : {1}, turn : {2}, who : {3}", buffType, buffValue, turn, buffCharaceters[i].characterId ) );
			buffCharaceters[i].AttachBuff( new Buff( buffType, buffValue, turn, characterId, owner.side ) );
		}
		
		buffCharaceters.Clear();
		
		yield return new WaitForSeconds( 1.0f );		
	}

	/// <summary>
	/// Chooses the buff targets. For HpRecovery, the lowest-HP characters are chosen. For any other
	/// type, each character is rolled independently.
	/// </summary>
	private List<Character> GetBuffCharacterList()
	{
		BuffType buffType = (BuffType)skillInfo.targetParam[2];
		Team team = GetMyTeamController().GetTeam();
		List<Character> buffCharaceters = new List<Character>();
		float probability = skillInfo.targetParam[1];

		if ( buffType == BuffType.HpRecovery && team.characters.Count > 0 )
		{
			List<Character> characters = new List<Character>( team.characters.Values );

			// The comparison sorts ascending by hp, so index 0 is the most injured character.
			characters.Sort(delegate(Character l, Character r) 
			{
				return l.hp - r.hp;
			}); 

			int count = 0;
			// Each roll that succeeds adds one to the count of healed characters. The rolls decide
			// how many are healed, not which ones.
			for ( int i = 0;i < characters.Count;++i )
			{
				if ( Random.Range( 0, 100 ) <= probability)
					++count;
			}

			// Example: with 4 characters and 2 successful rolls, the two lowest-HP characters are
			// buffed. With no successes, the lowest one still is.
			count = Mathf.Max( 1, count );

			for ( int i = 0;i < count;++i )
				buffCharaceters.Add( characters[i] );
		}

		else
		{
			Character firstChar = null;
			foreach ( KeyValuePair<long, Character> pair in team.characters )
			{
				Character chItem = pair.Value;
				// The first character in enumeration order is kept as a fallback, so a non-empty
				// team never yields an empty list.
				firstChar = firstChar ?? pair.Value;

				if ( Random.Range( 0, 100 ) <= probability)
					buffCharaceters.Add( chItem );
			}

			if ( buffCharaceters.Count == 0 && firstChar != null)
				buffCharaceters.Add( firstChar );			
		}
		


		return buffCharaceters;
	}
}
