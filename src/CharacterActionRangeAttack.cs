/*
 * Fires missiles for a ranged action. SetActionInfo must run first, because it loads the prefab
 * that DoAction and CreateMissile instantiate. DoAction fans fire_count missiles around goDir from
 * the trigger's center, while CreateMissile launches one missile from a caller-given position and
 * range.
 */
using UnityEngine;
using static GameDB;

public class CharacterActionRangeAttack : CharacterActionBase
{
	Vector2 scale = new Vector2(1f, 1f);

	public CharacterActionRangeAttack():base(){}

	public string destroy_effect { get; private set; }
	
	public override void DoAction(Character trigger, Actor target, Vector2 goDir)
	{
		// 관통샷 스킬 적용.
		bool piercingArrow = BattleHelper.CanPiercingArrow(trigger);
		bool alreadyMeleeAttack = CharacterActionType.FinishAction == actionType;
		
		if(alreadyMeleeAttack == false)
		{
			trigger.PlayAnimation("attack");
		}
		
		// The sound still plays when fire_count is 0 and no missile spawns.
		SoundManager.Inst.Play(atk_sound);
		
		int attackRange = range;
		for(int loop = 0; loop < fire_count; ++loop)
		{
			// Each index gets its own direction from GetRangeAttackAngle applied to goDir, so
			// fire_count and fire_angle together set the spread.
			Vector3 fireDir = BattleHelper.GetRangeAttackAngle(loop, fire_count, fire_angle) * (Vector3)goDir;
			
			GameObject missileObject = GameObject.Instantiate(missile_prefab) as GameObject;
			missileObject.GetComponent<Missile>().Fire(
													trigger,
													max_enemy_pass,
													attackRange,
													fireDir.normalized,
													trigger.centerPos,
													false,
													0f, 
													0f, 
													0f,
													atk_sound,
													dmg_sound,
													destroy_effect,
													piercingArrow );

			ActionEffectLoader effect = missileObject.GetComponent<ActionEffectLoader>();
			if(null != effect)
			{
				effect.ShowEffect(trigger, target, goDir, scale);
			}
			
			// Only the first missile of the volley is followed by the camera.
			if(loop == 0)
			{
				trigger.CameraChase(missileObject.transform, true);
			}
		}
	}
	
	public override void SetActionInfo(ActionImplInfo actionInfo)
	{
		// Range is read straight from the info, so a range of 1500 gives a scale of (1, 1.5); a
		// later SetAttackRange leaves the scale unchanged.
		scale = new Vector2(1f, actionInfo.@base.range/1000f);
		base.SetActionInfo(actionInfo);

		this.destroy_effect = actionInfo.effect.destroy_effect;
		// With an empty prefab name, the previous prefab and radius are kept.
		if (actionInfo.effect.effect_prefab.Length 	> 0)
		{
			missile_prefab = Resources.Load("Prefabs/Missile/" + actionInfo.effect.effect_prefab) as GameObject;
			SphereCollider collider = missile_prefab.GetComponent<SphereCollider>();
			// Without a SphereCollider, missile_radius keeps its old value, which is 0 if it was
			// never set.
			if ((bool)collider)
			{
				missile_radius = collider.radius;
			}
		}
	}

	public void SetAttackRange(int value)
	{
		range = value;
	}

	public void SetMaxEnemyPass(int value)
	{
		max_enemy_pass = value;
	}

	public Missile CreateMissile(Actor trigger, Vector3 startPos, Vector3 goDir, int missileRange, bool isPiercingArrow, float posOffset = 0, AttackInfo.SubAttackType subAttackType = AttackInfo.SubAttackType.None)
	{
		GameObject missileObject = GameObject.Instantiate(missile_prefab) as GameObject;
		Missile missile =  missileObject.GetComponent<Missile>();
		missile.Fire(trigger,
		             max_enemy_pass,
		             missileRange,
		             goDir.normalized,
		             startPos,
		             false,
		             0f, 
		             0f, 
		             0f,
		             atk_sound,
		             dmg_sound,
		             destroy_effect,
		             isPiercingArrow);
        missile.SetSubAttackType(subAttackType);
		// Shifts the missile sideways along its right axis by posOffset × radius × 1.5; posOffset
		// 2 and radius 0.5 move it 1.5 units.
		missileObject.transform.position += missileObject.transform.right * posOffset * missile_radius * 1.5f;
		
		ActionEffectLoader effect = missileObject.GetComponent<ActionEffectLoader>();
		if(null != effect)
		{
			// No target is known here, so the effect gets null.
			effect.ShowEffect(trigger.AsCharacter, null, goDir, scale);
		}

        return missile;
	}
}
