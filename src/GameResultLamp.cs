/*
 * Sets up the start delay and lengths of a lamp's two colour tweens and hides them when the lamp
 * is inactive.
 */
using UnityEngine;

public class GameResultLamp : MonoBehaviour 
{
	public UISprite BG;
	public TweenColor twMain;
	public TweenColor twSupport;

	public void Init(bool active, float delay = 0f, float duration = 0f)
	{
		twMain.delay = delay;
		twSupport.delay = delay;

		// A zero duration keeps the tweens' own durations. A duration of 1.5 gives the main tween
		// 1.0 and the support tween 1.5.
		if (duration != 0.0f)
		{
			twMain.duration = duration * 2f / 3f;
			twSupport.duration = duration;
		}

		if (!active)
		{
			twMain.gameObject.SetActive(false);
			twSupport.gameObject.SetActive(false);
		}

	}

	public void MainAnimationEnd()
	{
		BG.gameObject.SetActive(false);
	}
}
