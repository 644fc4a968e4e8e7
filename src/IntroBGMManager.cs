using UnityEngine;
using System.Collections;

/// <summary>
/// Fades the intro music; IntroManager starts the fade-out duration seconds before the intro ends.
/// </summary>
public class IntroBGMManager : MonoBehaviour
{
	/// <summary>
	/// Length of the fade in seconds.
	/// </summary>
	public float duration = 2f;

	/// <summary>
	/// Fades the music in to the player's music volume (true) or out to silence (false).
	/// </summary>
	public void Play(bool fadeIn)
	{
		StopAllCoroutines();
		StartCoroutine(Fade(fadeIn ? UserDB.instance.musicVol : 0f));
	}

	IEnumerator Fade(float target)
	{
		AudioSource source = BGMPlayer.instance.audio;
		float start = source.volume;
		for (float t = 0f; t < duration; t += Time.deltaTime)
		{
			source.volume = Mathf.Lerp(start, target, t / duration);
			yield return null;
		}
		source.volume = target;
	}
}
