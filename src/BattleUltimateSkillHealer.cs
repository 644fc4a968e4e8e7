/*
 * Handles collisions with allied actors for healing-style skills. New targets are counted and
 * mapped to a collision order, which selects a targetParam entry. Subclasses act on a target
 * through DoSomething.
 */
using UnityEngine;

public class BattleUltimateSkillHealer : BattleUltimateSkillTargetNotDuplicated {
	protected void HealMyself( int percent ) {
		if ( percent != 0 ) {
			// Integer math truncates the heal. Example: maxHp 1234 at 10% gives 12340 / 100 = 123.
			int healValue = owner.maxHp * percent / 100;
			owner.RecoveryHp( healValue, false );
		}
	}
	
	public override void CollisionWithMyTeam( Actor target ) {
		// Collisions count only while the skill is active.
		if ( !isUsing ) {
			return;
		}

		if ( IsNewTarget( target ) ) {
			int collisionOrder = -1;
			
			if ( skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.MyTeamCollision ) {
				int targetCount = GetTargetCount();
				// Only the first two distinct hits (orders 0 and 1) can act. Either one is skipped
				// if its parameter is zero.
				if ( targetCount < 2 ) {
					if ( GetCollisionParam( targetCount ) != 0 ) {
						collisionOrder = targetCount;
					}
				}
			} else if ( skillInfo.targetType == GameDB.UltimateSkillInfo.TargetType.MyTeamAll ) {
				// With MyTeamAll, every new target uses order 0.
				if ( GetCollisionParam( 0 ) != 0 ) {
					collisionOrder = 0;
				}
			}

			// A target that was rejected is not recorded, so a later collision with it is
			// evaluated again.
			if ( collisionOrder != -1 ) {
				AddTarget( target );
				DoSomething( target, collisionOrder );
			}
		}
		else {
			Debug.Log( string.Format( "---------- {0}, Duplicated !!! team : {1}", GetType(), target.gameObject.GetInstanceID() ) );
		}
	}

	/// <summary>
	/// This hook does nothing by default. Subclasses override it to apply the effect for the given
	/// order.
	/// </summary>
	protected virtual void DoSomething( Actor target, int collisionOrder ) {
		
	}

	protected void AttachStatueEffect( Actor target, int statusEffectType, int type, int value ) {
		// Only the Buff action type attaches a protection. Other types are ignored.
		if ( statusEffectType == (int)UltimateSkillTool.ACTValueActionType.Buff ) {
			target.protectionEffect.AttachProtection((ProtectionType)type, value);
		}
	}
}
