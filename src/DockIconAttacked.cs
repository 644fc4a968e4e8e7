/*
 * Plays a hit flash. StartAttackedEffect activates the object, fades it by firstTween, waits,
 * applies secondTween, then deactivates after durationBlink. isPlaying keeps a second start from
 * overlapping, and deactivation clears it.
 */
using UnityEngine;
using System.Collections;

public class DockIconAttacked : MonoBehaviour
{
	[System.Serializable]
	public class AttackedTween
	{
		public UITweener.Method method;
		public UITweener.Style style;
		[SerializeField]
		public float duration = 0.3f;
		public float fromAlpha = 0f;
		public float toAlpha = 1f;
	}
	public AttackedTween firstTween;
	public AttackedTween secondTween;
	
	public float durationBlink = 0.3f;
	
	private bool isPlaying = false;

	void OnDisable()
	{
		isPlaying = false;
	}

	public void StopAttackedEffect()
	{
		isPlaying = false;
		// Stopped by name, matching the string form used to start it.
		StopCoroutine("PlayAttackedEffect");
		gameObject.SetActive(false);
	}

	public void StartAttackedEffect()
	{
		gameObject.SetActive(true);
		StartCoroutine("PlayAttackedEffect");
	}
	
	private IEnumerator PlayAttackedEffect()
	{
		if(isPlaying) yield break;

		isPlaying = true;
		TweenAlpha tween = TweenAlpha.Begin(gameObject, firstTween.duration, firstTween.fromAlpha, firstTween.toAlpha);
		tween.method = firstTween.method;
		tween.style = firstTween.style;
		yield return StartCoroutine(WaitForRealTimeSeconds(firstTween.duration));
		tween = TweenAlpha.Begin(gameObject, secondTween.duration, secondTween.fromAlpha, secondTween.toAlpha);
		tween.method = secondTween.method;
		tween.style = secondTween.style;
		yield return StartCoroutine(WaitForRealTimeSeconds(durationBlink));
		StopAttackedEffect();
	}

	/// <summary>
	/// Waits on realtimeSinceStartup, so the flash timing ignores Time.timeScale.
	/// </summary>
	private IEnumerator WaitForRealTimeSeconds(float time)
	{
		float startTime = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup < startTime + time)
		{
			yield return null;
		}
	}
}
