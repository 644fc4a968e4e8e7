/*
 * An action that takes its info through the base SetActionInfo but does nothing when DoAction is
 * called.
 */
using UnityEngine;
using static GameDB;

public class CharacterActionEffect : CharacterActionBase
{
	GameObject missileObject = null;
	
	public CharacterActionEffect()
	{}

	public override void DoAction(Character trigger, Actor target, Vector2 goDir)
	{
	}
	
	public override void SetActionInfo(ActionImplInfo actionInfo)
	{
		base.SetActionInfo(actionInfo);
	}
}
