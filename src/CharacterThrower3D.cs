/*
 * Drives a 3D aiming arrow for slingshot mode. Pull power scrubs the arrow's ArrowLength
 * animation, and the drag direction turns a child pivot around the Y axis. Init sets the maximum
 * power, StartThrower moves the object relative to the character, UpdateTransform runs while
 * aiming, and ReleaseThrower hides the pivot. The pivot and the arrow animation are found by child
 * path in Awake, so the prefab needs OffSet/OffSet/FKArrow.
 */
using UnityEngine;

//슬링샷 모드의 발사체
public class CharacterThrower3D : MonoBehaviour
{
	float _maxPower;

    public bool isReleased { get; private set; }

	public float idleScale = 0.5f;
	public float readyScale = 0.8f;

	GameObject _AxisOfRotation;
	Animation _ArrowAni;

	void Awake() {
		_AxisOfRotation = transform.FindChild("OffSet/OffSet").gameObject;
		_ArrowAni = transform.FindChild("OffSet/OffSet/FKArrow").gameObject.GetComponent<Animation> ();
	}

	public void Init(float minPower, float maxPower) {
		_maxPower = maxPower;
	}

	public void SetAniTime(float power){
		// Power is clamped to the full clip. With a max of 100, power 40 puts the animation at 40%
		// of its length, and power 150 puts it at the end.
		float percent = (power > _maxPower) ? 1 : power / _maxPower;
		float duration = _ArrowAni["ArrowLength"].length;
		_ArrowAni ["ArrowLength"].time = duration * percent;
	}

	public void ReleaseThrower() {
		isReleased = true;
		_AxisOfRotation.SetActive (false);
	}

	public void StartThrower(Character character) {
		Vector3 throwerPos = character.transform.position;
		throwerPos.z += 354f; //Return to Magic number
		this.gameObject.transform.position = throwerPos;
		isReleased = false;
	}

	public void UpdateTransform(float power, Vector3 dir){
		UpdateScale (power);
		UpdatePosition (dir);
	}

	private void UpdateScale(float power){
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		Vector3 targetScale;
		targetScale.x = targetScale.y = power / _maxPower;
		targetScale.z = 1.0f;

		SetAniTime (power);

		if(!isReleased) {
			float progress = power / _maxPower;
			// Below idleScale the pivot is hidden, so a weak pull shows no arrow. After release
			// this check is skipped and the pivot keeps its last state.
			if(progress < idleScale) {
				_AxisOfRotation.SetActive (false);
			}
			else {
				_AxisOfRotation.SetActive (true);
			}
		}
	}

	private void UpdatePosition(Vector3 dir){
		Vector3 adjustedDir = dir;  // Renderer와 z축 360도 기준 (0,45,0) 앵글 보정 //0,1,-1- > 0,2^1/2,-1

		if (null != _AxisOfRotation) {
			// The y component is scaled by √2 before normalising. For example, dir (1,1,0) becomes
			// (1,1.414,0) and then about (0.58,0.82,0).
			adjustedDir.y = adjustedDir.y * Mathf.Sqrt (2f);

			adjustedDir = adjustedDir.normalized;
			Quaternion targetRot;

			// Vector3.Angle only returns 0 to 180, so the flip for positive y extends the range to
			// 0 to 360. For example, (0,1,0) gives 90, then 270, then 180 after the shift; (1,0,0)
			// gives 0, then -90.
			float del = Vector3.Angle(new Vector3(1,0,0), adjustedDir); //(u,v)=0~180 (u,-v)=0~-180
			if(adjustedDir.y > 0) { // -180 to -360
				del = 360.0f - del;
			}
			del = del - 90.0f; //Because we have to move fire render Point from positive axis of X to negative axis of Z
			targetRot = Quaternion.Euler(0, del, 0);
			_AxisOfRotation.transform.localRotation = targetRot;
		}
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
