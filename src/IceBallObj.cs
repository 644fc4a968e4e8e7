/*
 * Snowball actor that starts sliding when it hits another actor and damages any boss part it hits.
 * Each collision resets the travel timer, turns the sprite toward the target and plays the go
 * clip. Update returns the snowball to idle once its speed drops below 2, or once more than 7
 * seconds have passed since the last collision while it is moving.
 */
using UnityEngine;

public class IceBallObj : Actor {
	bool moveobj;
	float movingTime;
	public int power;

	void Awake () {
		base.Awake();
	}

	// Use this for initialization
	void Start () {
		aniSprite = GetComponent<tk2dAnimatedSprite>();
		aniSprite.Play("Snowball_idle");
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
		if(rigidbody) {
			movingTime += Time.deltaTime;
			// The slow case also zeroes the velocity so the ball comes to a full stop. Both cases
			// reach StopMove through Invoke rather than a direct call.
			if(rigidbody.velocity.magnitude < 2.0f && moveobj) {
				rigidbody.velocity = Vector3.zero;
				Invoke("StopMove", 0f);
			}
			else if(movingTime > 7.0f && moveobj) {
				Invoke("StopMove", 0f);
			}
		}
	}

	//캐릭터 렌더러가 바라보는 방향 설정
	private void SetCharacterHDirection(float dir) {
		Vector3 boostedScale = aniSprite.scale;
		// A negative dir (target to the left) makes the x scale negative and mirrors the sprite;
		// the size of the scale is kept.
		if(dir < 0) {
			boostedScale.x = -Mathf.Abs(boostedScale.x);
		}
		else {
			boostedScale.x = Mathf.Abs(boostedScale.x);
		}
		aniSprite.scale = boostedScale;
	}

	protected override void OnCollisionEnter(Collision collision) {
		movingTime = 0;
		Actor target = collision.gameObject.GetComponent<Actor>();

		if(target != null) {
			SetCharacterHDirection(target.centerPos.x - centerPos.x);
			aniSprite.Play("Snowball_go");
			moveobj = true;
			BossParts partsClass = collision.gameObject.GetComponent<BossParts>();

			if(partsClass) {
				// Only BossParts take damage here, using the public power value and no attacker.
				// The snow effect plays at the first contact point.
				partsClass.Damage(null, AttackType.AttackType_Collision, power, default(AttackInfo), false);
				EffectManager.PlayFxEffect("DestroyEffect_Snow", collision.contacts[0].point, true, false);
			}
		}
	}
	private void StopMove() {
		aniSprite.Play("Snowball_idle");
		moveobj = false;
	}
}
