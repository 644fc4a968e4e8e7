using UnityEngine;

/// <summary>
/// The soul-drain effect on the drained body: once it has played for its delay it sends the
/// next effect of the chain (the ball) from there towards the caster.
/// </summary>
public class EffectAdditional : MonoBehaviour
{
	// Set on the prefab before it is cloned, so the state is serialized with it.
	[SerializeField] Transform create;
	[SerializeField] Transform caster;
	[SerializeField] string nextEffect;
	[SerializeField] float delay;
	[SerializeField] Actor target;
	[SerializeField] int value;

	public void SetTarget(Transform create, Transform caster, string sound, string nextEffect, float delay, Actor target, int value)
	{
		this.create = create;
		this.caster = caster;
		this.nextEffect = nextEffect;
		this.delay = delay;
		this.target = target;
		this.value = value;
	}

	void Start()
	{
		Invoke("Next", delay);
	}

	void Next()
	{
		if (target != null && create != null && caster != null)
			EffectManager.Inst.SetEffectScript(nextEffect, caster, create, target, value);
	}
}
