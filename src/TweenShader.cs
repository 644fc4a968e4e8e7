/*
 * Tweens one float or color property of this renderer's material, lerping from start to end by the
 * tween factor on each update.
 */
using UnityEngine;

public class TweenShader : UITweener {
	public enum PropertyType
	{
		Float,
		Color,
	}
	
	public PropertyType propertyType = PropertyType.Float;
	public string propertyName;
	
	public float from;
	public float to;
	
	public Color fromColor;
	public Color toColor;
	
	Material mMat;
	
	public float fProperty
	{
		get
		{
			if (mMat != null)
				return mMat.GetFloat(propertyName);
			
			return 0;
		}
		
		set
		{
			if (mMat != null)
				mMat.SetFloat(propertyName, value);
		}
	}
	
    public Color cProperty
	{
		get
		{
			if (mMat != null)
				return mMat.GetColor(propertyName);
			
			return Color.white;
		}
		
		set
		{
			if (mMat != null)
				mMat.SetColor(propertyName, value);
		}
	} 
	
	void Awake()
	{
		// Reading material gives this renderer its own copy, leaving the shared material
		// untouched; without a renderer the getters return 0 or white and the setters do nothing.
		Renderer mRen = renderer;
		
		if(mRen != null)
			mMat = mRen.material;
	}
	
	protected override void OnUpdate (float factor, bool isFinished)
	{
		if (propertyType == PropertyType.Float)
			fProperty	= Mathf.Lerp (from, to, factor);
		else if (propertyType == PropertyType.Color)
			cProperty	= Color.Lerp (fromColor, toColor, factor);
	}
}
