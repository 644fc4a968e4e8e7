using UnityEngine;

/// <summary>
/// Moves the UISlider on the same object toward a value a step each frame, wrapping past full the given number
/// of times first (an exp bar filling over several level-ups); each wrap is reported to the over-loop delegate,
/// and the end is sent to the listener as endFunctionName.
/// </summary>
[RequireComponent(typeof(UISlider))]
public class UISliderAnimation : MonoBehaviour
{
	public delegate void OverLoopDelegate(int loopCount);

	/// <summary>Slider units moved each frame.</summary>
	public float speed = 0.02f;
	public AudioClip sliderSound;
	public GameObject listner;
	public string endFunctionName;

	private UISlider mSlider;
	private OverLoopDelegate mOverLoop;
	private float mTarget;
	private int mLoopsLeft;
	private int mLoopCount;
	private bool mIsUp;
	private bool mPlaying;

	private UISlider slider
	{
		get
		{
			if (mSlider == null)
			{
				mSlider = GetComponent<UISlider>();
			}
			return mSlider;
		}
	}

	public float sliderValue
	{
		get { return slider.sliderValue; }
		set { slider.sliderValue = value; }
	}

	public void SetOverLoopDelegate(OverLoopDelegate overLoop)
	{
		mOverLoop = overLoop;
	}

	public bool IsPlaying()
	{
		return mPlaying;
	}

	/// <summary>
	/// Starts from the given value, then plays as PlayFromCurrent.
	/// </summary>
	public void Play(float from, float to, int loops, bool isUp)
	{
		sliderValue = from;
		PlayFromCurrent(to, loops, isUp);
	}

	/// <summary>
	/// Moves from the current value to target, wrapping loops times first; isUp tells the direction.
	/// </summary>
	public void PlayFromCurrent(float target, int loops, bool isUp)
	{
		mTarget = Mathf.Clamp01(target);
		mLoopsLeft = Mathf.Max(0, loops);
		mLoopCount = 0;
		mIsUp = isUp;
		mPlaying = true;
	}

	/// <summary>
	/// Jumps to the end: every remaining wrap is reported and the slider shows the target.
	/// </summary>
	public void SkipAnimation()
	{
		if (!mPlaying)
		{
			return;
		}
		while (mLoopsLeft > 0)
		{
			Wrap();
		}
		sliderValue = mTarget;
		Finish();
	}

	private void Update()
	{
		if (!mPlaying)
		{
			return;
		}
		float value = sliderValue + (mIsUp ? speed : -speed);
		if (mLoopsLeft > 0)
		{
			if (mIsUp ? value >= 1f : value <= 0f)
			{
				// The end is shown before the wrap, so the slider's listener sees it full (or empty).
				sliderValue = mIsUp ? 1f : 0f;
				Wrap();
				return;
			}
			sliderValue = value;
			return;
		}
		if (mIsUp ? value >= mTarget : value <= mTarget)
		{
			sliderValue = mTarget;
			Finish();
			return;
		}
		sliderValue = value;
	}

	private void Wrap()
	{
		mLoopsLeft--;
		mLoopCount++;
		sliderValue = mIsUp ? 0f : 1f;
		if (mOverLoop != null)
		{
			mOverLoop(mLoopCount);
		}
	}

	private void Finish()
	{
		mPlaying = false;
		if (listner != null && !string.IsNullOrEmpty(endFunctionName))
		{
			listner.SendMessage(endFunctionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
