/*
 * Plays a boss dragon's scripted appearance and roar using the clips on its boss_model child, with
 * sounds and smoke timed by coroutines. Awake reads the lengths of the appear1 and attack4 clips
 * into the end-timing properties so callers can wait for them, and switches the flame child off.
 * Appear plays appear1, queues idle, and spawns smoke at pointBottom after appearLandTiming. Roar
 * plays attack4, queues idle, and plays the roar sound two seconds later.
 */
using UnityEngine;
using System.Collections;

public class Dragon : MonoBehaviour
{
	private Animation dragonAnimation;

	//------------------------------ Prefab

	public GameObject impactSmokeEffectPrefab;			// 출력될 이펙트(데스트로이 박는 순간)
	public GameObject appearSmokeEffectPrefab;			// 출력될 이펙트(등장하는 순간)
	public GameObject flySmokeEffectPrefab;
	public GameObject objFlame;                         // 화염방사체 보스에 자식으로 만들어논 것

	public AudioClip audioRoar;
	public AudioClip audioAppear;
	public AudioClip audioFly;
	public AudioClip audioFire;
	public AudioClip audioImpact;
	
	//------------------------------ PointObj

	public GameObject pointFrontFootR;						// 착탄 지점
	public GameObject pointBottom;							// 등장 지점 밑부분
	
	//------------------------------ Timing

	public float impactTiming = 0.6f;						// 착탄 시간

	public float appearEndTiming { get; private set; }                             // 등장이 끝나는 시점
	public float appearLandTiming = 0.8f;					// 착지 시점

	public float flyTiming = 2.5f;							// 비행이 끝나는 시점
	public float flyEndtiming { get; private set; }

	public float roarEndTiming { get; private set; }

	public float fireEnableTiming = 0.5f;					// 불 발사 켜지는 시점
	public float fireDisableTiming = 1.8f;					// 불 발사 꺼지는 시점
	public float fireEndTiming { get; private set; }

	public float impactEndTiming { get; private set; }

	//------------------------------ Transform

	private ParticleSystem particleFlame1, particleFlame2;

	public bool isBlue;

	void Awake()
	{
		// The model must be a child named boss_model whose Animation holds appear1 and attack4,
		// because their lengths are read straight away.
		dragonAnimation = transform.FindChild("boss_model").animation;

		appearEndTiming = dragonAnimation.GetClip("appear1").length;
		roarEndTiming = dragonAnimation.GetClip("attack4").length;
		
		particleFlame1 = objFlame.GetComponent<ParticleSystem>();
		// GetComponentInChildren also searches objFlame itself, so this returns the same system as
		// particleFlame1 whenever objFlame has one.
		particleFlame2 = objFlame.GetComponentInChildren<ParticleSystem>();
		
		DisableFire();
	}

	public void Roar()
	{		
		// The animation starts immediately, while the coroutine delays only the roar clip by two
		// seconds.
		StartCoroutine("RoarSound");

		dragonAnimation.Play("attack4");
		// CrossFadeQueued starts idle only after attack4 finishes, so the dragon returns to idle
		// without another call.
		dragonAnimation.CrossFadeQueued("idle");		
	}

	IEnumerator RoarSound(){
		yield return new WaitForSeconds(2f);
		BGMPlayer.PlayOneShot(audioRoar);
	}

	public void Appear()
	{
		StartCoroutine(AppearAction());
	}

	IEnumerator AppearAction()
	{
		BGMPlayer.PlayOneShot(audioAppear);
		dragonAnimation.Play("appear1");
		dragonAnimation.CrossFadeQueued("idle");

		yield return new WaitForSeconds(appearLandTiming);

		// The smoke is parented under pointBottom at landing, appearLandTiming seconds after the
		// appear sound and clip start.
		CommonTools.AddChild(pointBottom, appearSmokeEffectPrefab, true);
	}

	private void DisableFire()
	{
		particleFlame1.enableEmission = false;
		particleFlame2.enableEmission = false;
		// Emission on both systems is switched off before the flame object is deactivated.
		objFlame.SetActive(false);
	}
}
