// Stand-in for NGUI 2.x (Tasharen): UITweener and the position, scale, alpha, colour, rotation and
// transform tweens. They run in Update over (unscaled, when ignoreTimeScale) simulated time.
using AnimationOrTween;
using UnityEngine;

/// <summary>Base tween: moves a factor between 0 and 1 over duration after delay and hands it to OnUpdate.</summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool mStarted = false;
	float mStartTime = 0f;
	float mDuration = 0f;
	float mAmountPerDelta = 1f;
	float mFactor = 0f;

	/// <summary>Factor change a second: 1/duration, negative when playing in reverse.</summary>
	public float amountPerDelta
	{
		get
		{
			if (mDuration != duration)
			{
				mDuration = duration;
				mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
			}
			return mAmountPerDelta;
		}
	}

	public float tweenFactor { get { return mFactor; } }

	public Direction direction { get { return mAmountPerDelta < 0f ? Direction.Reverse : Direction.Forward; } }

	void Start()
	{
		Update();
	}

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!mStarted)
		{
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
			return;

		mFactor += amountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (mFactor > 1f)
				mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			if (onFinished != null)
				onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			// A callback may have started it again.
			if ((mFactor == 1f && mAmountPerDelta > 0f) || (mFactor == 0f && mAmountPerDelta < 0f))
				enabled = false;
		}
		else
			Sample(mFactor, false);
	}

	/// <summary>Applies the eased factor to the tweened value.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				val = Bounce(val);
				break;
			case Method.BounceOut:
				val = 1f - Bounce(1f - val);
				break;
		}
		if (animationCurve != null && animationCurve.length > 0)
			val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	static float Bounce(float val)
	{
		if (val < 0.363636f)
			return 7.5685f * val * val;
		if (val < 0.727272f)
			return 7.5625f * (val -= 0.545454f) * val + 0.75f;
		if (val < 0.90909f)
			return 7.5625f * (val -= 0.818181f) * val + 0.9375f;
		return 7.5625f * (val -= 0.9545454f) * val + 0.984375f;
	}

	/// <summary>Plays forward or in reverse from the current factor.</summary>
	public void Play(bool forward = true)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward)
			mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	/// <summary>Back to the start of the current direction (waiting for delay again) and shows it.</summary>
	public void Reset()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Reverses the direction and plays.</summary>
	public void Toggle()
	{
		if (mFactor > 0f)
			mAmountPerDelta = -amountPerDelta;
		else
			mAmountPerDelta = Mathf.Abs(amountPerDelta);
		enabled = true;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The tween of type T on the object (added when missing), reset to play once forward from the start.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = NGUITools.Find<T>(go);
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished = null;
		comp.enabled = true;
		return comp;
	}

	/// <summary>A zero duration applies the end value at once.</summary>
	protected void FinishIfInstant(float duration)
	{
		if (duration <= 0f)
		{
			Sample(1f, true);
			enabled = false;
		}
	}
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		position = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		comp.FinishIfInstant(duration);
		return comp;
	}
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		scale = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		comp.FinishIfInstant(duration);
		return comp;
	}
}

/// <summary>Tweens the local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localRotation = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}
}

/// <summary>Tweens position, rotation and scale from one transform's to another's.</summary>
public class TweenTransform : UITweener
{
	public Transform from;
	public Transform to;

	Vector3 mPos, mScale;
	Quaternion mRot;
	bool mCaptured;

	/// <summary>Without from, it starts from where the object stood at the first sample.</summary>
	protected override void OnUpdate(float factor, bool isFinished)
	{
		if (to == null)
			return;
		if (!mCaptured)
		{
			mCaptured = true;
			mPos = transform.position;
			mRot = transform.rotation;
			mScale = transform.localScale;
		}
		transform.position = (from != null ? from.position : mPos) * (1f - factor) + to.position * factor;
		transform.rotation = Quaternion.Slerp(from != null ? from.rotation : mRot, to.rotation, factor);
		transform.localScale = (from != null ? from.localScale : mScale) * (1f - factor) + to.localScale * factor;
	}
}

/// <summary>Tweens the alpha of the panel or the widget on the object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIPanel mPanel;
	UIWidget mWidget;
	bool mFound;

	public float alpha
	{
		get
		{
			Find();
			return mPanel != null ? mPanel.alpha : (mWidget != null ? mWidget.alpha : 0f);
		}
		set
		{
			Find();
			if (mPanel != null)
				mPanel.alpha = value;
			else if (mWidget != null)
				mWidget.alpha = value;
		}
	}

	void Find()
	{
		if (mFound)
			return;
		mFound = true;
		mPanel = NGUITools.Find<UIPanel>(gameObject);
		if (mPanel == null)
		{
			UIWidget[] ws = GetComponentsInChildren<UIWidget>(true);
			mWidget = ws.Length > 0 ? ws[0] : null;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.FinishIfInstant(duration);
		return comp;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float from, float to)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = from;
		comp.to = to;
		comp.alpha = from;
		comp.FinishIfInstant(duration);
		return comp;
	}
}

/// <summary>Tweens the colour of the widget on the object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	UIWidget mWidget;

	public Color color
	{
		get { UIWidget w = Widget(); return w != null ? w.color : Color.black; }
		set { UIWidget w = Widget(); if (w != null) w.color = value; }
	}

	UIWidget Widget()
	{
		if (mWidget == null)
		{
			UIWidget[] ws = GetComponentsInChildren<UIWidget>(true);
			mWidget = ws.Length > 0 ? ws[0] : null;
		}
		return mWidget;
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		comp.FinishIfInstant(duration);
		return comp;
	}
}
