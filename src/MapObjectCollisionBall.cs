/*
 * Map object ball that attacks actors belonging to neither its own side nor the side whose turn it
 * is.
 */
using UnityEngine;
public class MapObjectCollisionBall : MapObject {

	protected override void OnCollisionDefenceSide (Actor target) {
		if(target.side != BattleController.instance.GetTurnTeam().side && target.side != side) {
			Attack(target, AttackType.AttackType_MapObjectMelee, default(AttackInfo), 1.0f);
		}
	}
}
