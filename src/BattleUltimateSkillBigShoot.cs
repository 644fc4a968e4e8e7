/*
 * While in use, replaces a range attack with one main missile, tracked by the camera and aimed at
 * an arrow angle derived from the drag length. Without checking attack type, it reports the
 * race-based damage percent as attacker power.
 */
using UnityEngine;

public class BattleUltimateSkillBigShoot : BattleUltimateSkill
{
	public override bool ReplaceAction(CharacterActionBase action, Vector2 goDir)
	{
		if(!isUsing) return false;

		CharacterActionRangeAttack rangeAction = action as CharacterActionRangeAttack;

		if(rangeAction == null) return false;

		// The angle is cast to int, dropping its fraction, before it rotates the drag direction.
		float angle = (int)BattleHelper.GetArrowAngle(goDir.magnitude);
		Vector3 newDir = BattleHelper.GetRangeAttackAngle(0, 1, angle) * (Vector3)goDir;

		Missile mainMissile = rangeAction.CreateMissile(owner, owner.centerPos, newDir, GetMissileMaxRange(), BattleHelper.CanPiercingArrow(owner.AsCharacter), 0.0f, AttackInfo.SubAttackType.None);
		
		owner.AsCharacter.CameraChase(mainMissile.transform, true);

		return true;
	}

	protected override int GetAttackerPowerPercent(Actor target, AttackType attackType, AttackInfo attackInfo)
	{
		int powerPercent = GetDamagePercent(0, target.race, 0);

		return powerPercent;
	}
}
