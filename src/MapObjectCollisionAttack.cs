using UnityEngine;

//팀 미따와 타워 등을 파괴하면서 적을 공격하는 오브젝트
public class MapObjectCollisionAttack : MapObject {
	/// <summary>
	/// Hits on the defending side use no attack or damage sound.
	/// </summary>
	protected override void OnCollisionDefenceSide (Actor target) {
		AttackInfo info = new AttackInfo();
		info.atkSound = string.Empty;
		info.dmgSound = string.Empty;

		Attack(target, AttackType.AttackType_MapObjectMelee, info, 1.0f);
	}
}
