/*
 * Bounces an Actor off this object by rescaling its rigidbody speed, up to 20 times per actor.
 */
using UnityEngine;

public class CustomSpring : MonoBehaviour 
{
	public float maxSpeed;	// 튕겨나가는 최대 하스
	public float minSpeed;	// 튕겨나가는 최소 하스
	public float multiplyFactor = 1.5f;	// 증폭 계수

	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	void OnCollisionEnter(Collision collision)
	{
		Actor actor = collision.gameObject.GetComponent<Actor>();
		if (actor.spingCollisionCount < 20)
		{
			actor.CollisionSpring();

			// Speed is scaled by multiplyFactor and clamped. Example: 4 becomes 6, then is limited
			// to the minSpeed to maxSpeed range.
			float speed = Mathf.Max(minSpeed, Mathf.Min(maxSpeed, collision.rigidbody.velocity.magnitude * multiplyFactor));
			
			// Only the magnitude changes; the incoming direction is kept.
			Vector3 dir = collision.rigidbody.velocity.normalized;
			
			collision.rigidbody.velocity = dir * speed;
		}
	}
}
