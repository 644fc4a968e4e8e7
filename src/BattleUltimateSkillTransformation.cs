/*
 * Transforms the owning character. It plays an effect and a shake, waits, then asks the team to
 * replace the character using targetParam[0] as the value and [3] as the duration. The new
 * character is enlarged and handed either to AI control or to player selection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleUltimateSkillTransformation : BattleUltimateSkillLeaderSkill {
    protected override IEnumerator DoSkill(Vector3 goDir, float throwPower)
    {
        var originalCharacter = owner.AsCharacter;

        // Only characters can transform. For any other actor, the coroutine ends without any
        // effect.
        if (originalCharacter == null)
            yield break;

        BattleController.instance.battleEffect.PlayEffectLeaderTransformation(originalCharacter.transform.localPosition);
        BattleController.instance.battleCamera.PlayCriticalShake();

        yield return new WaitForSeconds(1.2f);

		int skillValue = skillInfo.targetParam[0];
		int turn =  skillInfo.targetParam[3];

		var newCharacter = GetMyTeamController().GetTeam().MakeOverCharacter( originalCharacter, skillValue, turn );
		// The replacement is shown 1.5 times larger than its prefab scale.
		newCharacter.transform.localScale = newCharacter.transform.localScale * 1.5f;
		BattleController.instance.battleCamera.PlayCriticalShake();

		TeamController teamController = GetMyTeamController();
		// && binds tighter than ||. The condition reads as (UserTeam and AI enabled) or ComTeam,
		// so the cast only runs for the user side.
		if ( owner.side == TeamSide.UserTeam && ( (UserTeamController)teamController ).isAiEnabled || owner.side == TeamSide.ComTeam )
		{
			teamController.SetActingCharacter( newCharacter );
		}
		else
		{
			// A human-controlled user team gets the new character selected so the player can act
			// with it.
			GetMyTeamController().SelectedCharacter( newCharacter );
		}
	}
}
