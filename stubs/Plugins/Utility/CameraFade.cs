// Stand-in for CameraFade (the Unify-wiki screen fade script): fades a full-screen colour in or out
// over time, then calls the finish callback. No renderer: the overlay colour is held.
using System;
using UnityEngine;

/// <summary>Full-screen colour fade: isFadeIn goes from the colour to clear, otherwise from clear to the colour.</summary>
public class CameraFade : MonoBehaviour
{
	static CameraFade s_Instance;

	Color mColor;
	Color mTarget;
	float mDelay, mDuration, mTime;
	bool mFadeIn, mFading;
	Action mOnFinish;

	/// <summary>The overlay colour shown now.</summary>
	public Color overlayColor { get { return mColor; } }

	static CameraFade Instance
	{
		get
		{
			if (s_Instance == null)
				s_Instance = new GameObject("CameraFade").AddComponent<CameraFade>();
			return s_Instance;
		}
	}

	public static void StartAlphaFade(Color color, bool isFadeIn, float duration)
	{
		StartAlphaFade(color, isFadeIn, duration, 0f, null);
	}

	/// <summary>The last flag is the game's own addition; the fade does not depend on it.</summary>
	public static void StartAlphaFade(Color color, bool isFadeIn, float duration, bool flag)
	{
		StartAlphaFade(color, isFadeIn, duration, 0f, null, flag);
	}

	public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay, bool flag = false)
	{
		StartAlphaFade(color, isFadeIn, duration, delay, null, flag);
	}

	/// <summary>Starts a fade after delay seconds, replacing the running one; onFinish runs when it ends.</summary>
	public static void StartAlphaFade(Color color, bool isFadeIn, float duration, float delay, Action onFinish, bool flag = false)
	{
		CameraFade fade = Instance;
		fade.mTarget = color;
		fade.mFadeIn = isFadeIn;
		fade.mDuration = duration;
		fade.mDelay = delay;
		fade.mTime = 0f;
		fade.mOnFinish = onFinish;
		fade.mFading = true;
		fade.Apply(0f);
	}

	void Apply(float t)
	{
		Color c = mTarget;
		c.a = mTarget.a * (mFadeIn ? 1f - t : t);
		mColor = c;
	}

	void Update()
	{
		if (!mFading)
			return;
		mTime += Time.deltaTime;
		if (mTime < mDelay)
			return;
		float t = mDuration > 0f ? Mathf.Clamp01((mTime - mDelay) / mDuration) : 1f;
		Apply(t);
		if (t < 1f)
			return;
		mFading = false;
		Action done = mOnFinish;
		mOnFinish = null;
		if (done != null)
			done();
	}
}
