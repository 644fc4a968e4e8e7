/*
 * Shows a slingshot projectile sprite that grows with pull power and switches animation by charge
 * level. Init stores the maximum power. StartThrower places the sprite at the character's centre
 * and clears the released flag. Scale is then called repeatedly while aiming. ReleaseThrower plays
 * the go clip, and the object hides itself when that clip ends; CancelThrower hides it at once.
 */
using UnityEngine;

//슬링샷 모드의 발사체
public class CharacterThrower : MonoBehaviour
{
	tk2dAnimatedSprite ani;

	float _maxPower;

    public bool isReleased { get; private set; }

	public float idleScale = 0.5f;
	public float readyScale = 0.8f;


	void Awake() {
		ani = GetComponent<tk2dAnimatedSprite>();
		if(ani) {
			// The callback runs whenever any clip finishes, but it only hides the object when the
			// finished clip is go.
			ani.animationCompleteDelegate = AnimationCompleteDelegate;
		}
	}

	public void Init(float minPower, float maxPower) {
		_maxPower = maxPower;
	}

	public void Scale(float power) {
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		Vector3 targetScale;
		// Scale is the fraction power/_maxPower, so power 50 with a max of 100 gives 0.5. Init
		// must run first, or the division uses a max of zero.
		targetScale.x = targetScale.y = power / _maxPower;
		targetScale.z = 1.0f;
		transform.localScale = targetScale;

		if(!isReleased) {
			float progress = power / _maxPower;
			// With the default thresholds, progress 0.3 plays idle, 0.6 plays ready and 0.9 plays
			// ready2. The IsPlaying checks stop the current clip from restarting on every call.
			if(progress < idleScale) {
				if(!ani.IsPlaying("idle")) {
					ani.Play("idle");
				}
			}
			else if(progress < readyScale) {
				if(!ani.IsPlaying("ready")) {
					ani.Play("ready");
				}
			}
			else {
				if(!ani.IsPlaying("ready2")) {
					ani.Play("ready2");
				}
			}
		}
	}

	public void ReleaseThrower() {
		isReleased = true;
		ani.Play("go");
	}

	public void StartThrower(Character character) {
		this.gameObject.transform.position = new Vector3(character.centerPos.x, character.centerPos.y, -10f);
		isReleased = false;
	}

	public void CancelThrower() {
		if(gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
	}

	void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip) {
		if(clip.name == "go") {
			gameObject.SetActive(false);
		}
	}

}
