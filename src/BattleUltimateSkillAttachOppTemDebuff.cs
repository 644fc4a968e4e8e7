/*
 * Debuffs the opposing team after a casting sequence. The sequence can include a custom effect
 * from stringParam[0], a stun blizzard or a generic cast, plus an optional screen effect. It can
 * also buff the owner, using targetParam[5] as the type and [6] as the value. Opponents are
 * sampled with the probability in targetParam[1]. Each sampled opponent gets the buff type [2],
 * value [0] and duration [3], with the effect named in stringParam[1].
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillAttachOppTemDebuff : BattleUltimateSkillLeaderSkill 
{
	protected override IEnumerator DoSkill( Vector3 goDir, float throwPower )
	{
		BuffType buffType = (BuffType)skillInfo.targetParam[2];

        string myBuffEffectName = skillInfo.stringParam[0];

        // An empty name skips loading, so the choice falls through to the Sturn or generic
        // branches.
        var myEffect = !string.IsNullOrEmpty(myBuffEffectName) ? AssetBundleManager.instance.LoadEffectPrefabAsset(myBuffEffectName) as GameObject : null;

        if (myEffect != null)
        {
            EffectManager.PlayFxEffect(myEffect, owner.transform, new Vector3(0.0f, 0.0f, 0.0f), true, 5, FxEffectPriority.Normal );
        }

        else if ( buffType == BuffType.Sturn )
        {
            BattleController.instance.battleCamera.PlayCameraZoom(0.6f, 0.3f);
            string prefabstr = "Prefabs/EffectsFx/BlizzardEffect";
            GameObject prefab = (GameObject)Resources.Load(prefabstr, typeof(GameObject));
            // The effect is spawned on the owner and then unparented, so it stays in place in the
            // world. It is destroyed after 6 s, while the coroutine waits only 3 s.
            GameObject blizzardEffect = CommonTools.AddChild( owner.gameObject, prefab, true );
            blizzardEffect.transform.parent = null;
            SoundManager.Inst.Play("ATK_WIZARD_ICE_L");
            GameObject.Destroy( blizzardEffect, 6.0f );
            yield return new WaitForSeconds( 3.0f );
        }

		else
		{
			EffectManager.PlayFxEffect( "FX_LeaderSkillDeBuffCasting", owner.transform, new Vector3( 0.0f, 0.0f, -0.1f), true, 5, FxEffectPriority.Normal );
		}


		// The screenEffect field only decides whether the effect plays. The prefab loaded is
		// always FX_SpecialSpiderNet.
		if ( CommonTools.IsStringValue( skillInfo.screenEffect ) )
		{
            GameObject prefab = AssetBundleManager.instance.LoadEffectPrefabAsset("FX_SpecialSpiderNet") as GameObject;
            if( prefab != null)
            {
                GameObject FullEffect = CommonTools.AddChild( owner.gameObject, prefab, true );
                FullEffect.transform.parent=null;
                GameObject.Destroy( FullEffect, 3.0f );
            }
            else
            {
                Debug.LogError("NULLLLLLL");
            }
			yield return new WaitForSeconds( 1.0f );

		}
		
		BuffType myBuffType = (BuffType)skillInfo.targetParam[5];

		// BuffType.All means no self buff. Any other type is attached to the owner for 1 turn.
		if ( myBuffType != BuffType.All )
		{
			int myBuffValue = skillInfo.targetParam[6];

            Buff buff = new Buff(myBuffType, myBuffValue, 1, owner.side, null, myBuffEffectName);

			owner.AttachBuff( buff, true, false );

			yield return new WaitForSeconds( 1.5f );
		}

		yield return new WaitForSeconds( 0.5f );

		float probability = skillInfo.targetParam[1];
		int characterId = OwnerCharacterId;

		int buffValue = skillInfo.targetParam[0];
		int turn =  skillInfo.targetParam[3];
		List<Character> targetChracterS = LeaderSkill._SampleCharactersMoreThanZero (GetOppTeam().characters, probability );

		string targetBuffEffectName = skillInfo.stringParam[1];

		foreach ( Character c in targetChracterS ) {
			Debug.Log( string.Format( "AttachBuff : {0}, value : {1}, turn : {2}, who : {3}", buffType, buffValue, turn, c.characterId ) );
			c.AttachBuff( new Buff( buffType, buffValue, turn, characterId, owner.side, targetBuffEffectName) );
			
			// Yielding null spaces the debuffs one frame apart.
			yield return null;
		}

		targetChracterS.Clear();

		yield return new WaitForSeconds( 1.0f );
	}
}
