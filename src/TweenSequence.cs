/*
 * Plays a list of tween settings one after another each time the object is enabled, building each
 * tween on this object and chaining to the next from its finish event. After the last one the
 * object deactivates, so enabling it again restarts from the first.
 */
using System.Collections.Generic;

using UnityEngine;

public class TweenSequence : MonoBehaviour
{
	public enum TweenType
	{
		Alpha,		// 지원하는 속성이 있을때마다 작성
	}
	
	private	int	tweenIndex;
	
	[System.Serializable]
	public class TweenSetting
	{
		public TweenType	type;
		public UITweener.Method method;
		public UITweener.Style style;
		public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0, 0, 0, 1), new Keyframe(1, 1, 1, 0));
		public bool ignoreTimeScale = true;
		public float delay = 0.0f;
		public float duration = 1.0f;
		public GameObject eventReceiver;
		public string callWhenFinished;
		
		public float	fromAlpha;
		public float	toAlpha;
		public Vector3	fromVec;
		public Vector3	toVec;
	}
	
	public List<TweenSetting>	tweens = new List<TweenSetting>();
	
	private void OnEnable()
	{
		tweenIndex	= 0;
		
		_PlayTween();
	}
	
	private void _PlayTween()
	{
		TweenSetting	setting	= tweens[tweenIndex];
		UITweener		tw		= null;
		// Alpha is the only type, so tw is always set before the common fields are copied onto it.
		switch (setting.type)
		{
		case TweenType.Alpha:
				tw	= TweenAlpha.Begin(gameObject, setting.duration, setting.fromAlpha, setting.toAlpha);
			break;
		}
		
		// common
		tw.method					= setting.method;
		tw.style					= setting.style;
		tw.animationCurve			= setting.animationCurve;
		tw.ignoreTimeScale			= setting.ignoreTimeScale;
		tw.delay					= setting.delay;
		tw.duration					= setting.duration;
		tw.eventReceiver			= setting.eventReceiver;
		tw.callWhenFinished			= setting.callWhenFinished;
		
		// event
		tw.onFinished += this._OnFinishTween;
	}
	
	private void _OnFinishTween(UITweener tw)
	{
		// The index advances before the bounds check, so three settings play indices 0, 1 and 2
		// and then deactivate the object.
		if (++tweenIndex < tweens.Count)
			_PlayTween();
		else
			gameObject.SetActive(false);
	}
}
