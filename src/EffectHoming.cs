using UnityEngine;

/// <summary>
/// A soul-drain ball that flies from where it was made to its caster. On arrival it plays its hit
/// sound, starts the next effect of the chain and heals the target by the drained value.
/// </summary>
public class EffectHoming : MonoBehaviour
{
	// Set on the prefab before it is cloned, so the state is serialized with it.
	[SerializeField] Transform create;
	[SerializeField] Transform caster;
	[SerializeField] string hitSound;
	[SerializeField] string hitEffect;
	[SerializeField] float speed;
	[SerializeField] Actor target;
	[SerializeField] int value;

	public void SetTarget(Transform create, Transform caster, string hitSound, string hitEffect, float speed, Actor target, int value)
	{
		this.caster = caster;
		this.create = create;
		this.hitSound = hitSound;
		this.hitEffect = hitEffect;
		this.speed = speed;
		this.target = target;
		this.value = value;
	}

	void Update()
	{
		if (caster == null)
		{
			Destroy(gameObject);
			return;
		}
		Vector3 goal = new Vector3(caster.position.x, caster.position.y, transform.position.z);
		// speed is the share of the remaining way covered each second (10 = a tenth of a second).
		transform.position = Vector3.MoveTowards(transform.position, goal, Mathf.Max(1.0f, (goal - transform.position).magnitude) * speed * Time.deltaTime);
		if ((goal - transform.position).sqrMagnitude > 1.0f)
			return;

		if (CommonTools.IsStringValue(hitSound))
		{
			AudioClip clip = AssetBundleManager.instance.LoadBGM(hitSound) as AudioClip;
			if (clip != null)
				SoundManager.Inst.Play(clip);
		}
		if (target != null)
			EffectManager.Inst.SetEffectScript(hitEffect, create, caster, target, value);
		Destroy(gameObject);
	}
}
