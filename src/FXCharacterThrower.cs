/*
 * Sizes a slingshot effect object by pull power, with no animation. Init stores the maximum power,
 * StartThrower places the object at the character's centre at z -10 and clears the released flag,
 * Scale activates and scales it, and CancelThrower hides it.
 */
using UnityEngine;

//슬링샷 모드의 발사체
public class FXCharacterThrower : MonoBehaviour
{
	float _maxPower;

    public bool isReleased { get; private set; }

	public float idleScale = 0.5f;
	public float readyScale = 0.8f;

	void Awake() {}

	public void Init(float minPower, float maxPower) {
		_maxPower = maxPower;
	}

	public void Scale(float power) {
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		Vector3 targetScale;
		// x and y both equal power/_maxPower, so 80 of 100 gives 0.8, while z stays 1.
		targetScale.x = targetScale.y = power / _maxPower;
		targetScale.z = 1.0f;
		transform.localScale = targetScale;
	}

	public void ReleaseThrower() {
		// Only the flag changes here; the object stays visible until CancelThrower is called.
		isReleased = true;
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
