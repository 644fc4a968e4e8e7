using UnityEngine;

/// <summary>
/// Tweens the colour of the 2D Toolkit sprite on the object, as NGUI's TweenColor does for widgets.
/// </summary>
public class tk2dTweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	private tk2dBaseSprite mSprite;

	override protected void OnUpdate(float factor, bool isFinished)
	{
		if (mSprite == null)
		{
			mSprite = GetComponent<tk2dBaseSprite>();
		}
		if (mSprite != null)
		{
			mSprite.color = Color.Lerp(from, to, factor);
		}
	}
}
