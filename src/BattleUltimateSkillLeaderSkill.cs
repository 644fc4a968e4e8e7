/*
 * Shared base for leader skills. Its Step3 zooms the camera and spawns a 3-second leader-skill
 * banner under the play UI, using the player or enemy variant depending on the caster's team side.
 */
using UnityEngine;

public class BattleUltimateSkillLeaderSkill : BattleUltimateSkill {
	protected override void Step3( Character caster ) {
		BattleController.instance.battleCamera.PlayCameraZoom( 0.6f, 0.3f );
		
		GameObject parent = BattleController.instance.battleUIManager.playUI;
		
		// The player variant is the default for any side other than UserTeam or ComTeam.
		string prefabstr = "Prefabs/Effects/LeaderSkillEffect_Player";
		if ( caster.teamController.GetTeam().side == TeamSide.UserTeam ) {
			prefabstr = "Prefabs/Effects/LeaderSkillEffect_Player";
		} else if ( caster.teamController.GetTeam().side == TeamSide.ComTeam ) {
			prefabstr = "Prefabs/Effects/LeaderSkillEffect_Enemy";
		}
		
		GameObject effect = CommonTools.AddChild( parent, (GameObject)Resources.Load( prefabstr, typeof(GameObject) ), true );
		LeaderSkillEffect lsEffect = effect.GetComponent<LeaderSkillEffect>();
		lsEffect.PlayUltimateSkill( 3.0f, caster, skillInfo );

	}
}
