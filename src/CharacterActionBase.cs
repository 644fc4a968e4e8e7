/*
 * Holds the shared settings of a character action and the DoAction hook that subclasses override.
 * SetActionInfo copies the range, fire count and angle, enemy pass limit and both sounds from an
 * ActionImplInfo, and leaves the missile prefab and radius for subclasses to fill.
 */
using UnityEngine;
using static GameDB;

public abstract class CharacterActionBase
{
	public CharacterActionType actionType;

	protected CharacterActionBase() {}

	public GameObject missile_prefab { get; protected set; }
	public int range { get; protected set; }
	public int fire_count { get; protected set; }
	public int fire_angle { get; protected set; }
	public int max_enemy_pass { get; protected set; }
	/// <summary>
	/// Unlike the protected-set values, the two sounds can only be changed through SetActionInfo.
	/// </summary>
	public string atk_sound { get; private set; }
	public string dmg_sound { get; private set; }
	public float missile_radius { get; protected set; }

	public void SetFireAngle(int angle)
	{
		fire_angle = angle;
	}
	
	public virtual void DoAction(Character trigger, Actor target, Vector2 goDir) {}

	public virtual void SetActionInfo(ActionImplInfo actionImpl)
	{
		this.range = actionImpl.@base.range;
		this.fire_angle = actionImpl.@base.fire_angle;
		this.fire_count = actionImpl.@base.fire_count;
		this.max_enemy_pass = actionImpl.@base.max_enemy_pass;
		this.atk_sound = actionImpl.effect.atk_sound;
		this.dmg_sound = actionImpl.effect.dmg_sound;
	}

}
