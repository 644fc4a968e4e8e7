using UnityEngine;

/// <summary>
/// Tweens the scale of the 2D Toolkit sprite on the object, as NGUI's TweenScale does for transforms.
/// </summary>
public class tk2dTweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	private tk2dBaseSprite mSprite;

	override protected void OnUpdate(float factor, bool isFinished)
	{
		if (mSprite == null)
		{
			mSprite = GetComponent<tk2dBaseSprite>();
		}
		if (mSprite != null)
		{
			mSprite.scale = Vector3.Lerp(from, to, factor);
		}
	}
}
