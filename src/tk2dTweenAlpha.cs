using UnityEngine;

/// <summary>
/// Tweens the alpha of the 2D Toolkit sprites on the object and its children, as NGUI's TweenAlpha does for widgets.
/// </summary>
public class tk2dTweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	private tk2dBaseSprite[] mSprites;

	public float alpha
	{
		get
		{
			tk2dBaseSprite[] sprites = Sprites();
			return sprites.Length > 0 ? sprites[0].color.a : 1f;
		}
		set
		{
			foreach (tk2dBaseSprite sprite in Sprites())
			{
				Color c = sprite.color;
				c.a = value;
				sprite.color = c;
			}
		}
	}

	private tk2dBaseSprite[] Sprites()
	{
		if (mSprites == null)
		{
			mSprites = GetComponentsInChildren<tk2dBaseSprite>(true);
		}
		return mSprites;
	}

	override protected void OnUpdate(float factor, bool isFinished)
	{
		alpha = Mathf.Lerp(from, to, factor);
	}

	public static tk2dTweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		tk2dTweenAlpha comp = UITweener.Begin<tk2dTweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}
