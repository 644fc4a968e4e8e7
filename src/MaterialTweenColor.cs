/*
 * UITweener that blends the _TintColor of this object's renderer material from one colour to
 * another as the tween factor runs from 0 to 1. Begin starts the tween from the current tint.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class MaterialTweenColor : UITweener
{
#region 컬러.
	
	public Color from = Color.white;
	public Color to = Color.white;
	
	public Color color
	{
		get
		{
			if (mat != null)
				return mat.GetColor("_TintColor");
			
			return Color.black;
		}
		
		set
		{
			if (mat != null)
				mat.SetColor("_TintColor", value);
		}
	}
	
#endregion
#region 베이스.
	
	private Material mat;
	
    private void Awake() 
	{
		// Reading renderer.material gives this renderer its own material instance, so the tint
		// does not change other objects that share the material.
		mat = renderer.material;
	}
    override protected void OnUpdate(float factor, bool isFinished) 
	{
		color = Color.Lerp(from, to, factor); 
    }
#endregion
#region 헬퍼 함수.
	
	public static MaterialTweenColor Begin (GameObject go, float duration, Color toColor)
	{
		MaterialTweenColor comp = UITweener.Begin<MaterialTweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = toColor;
		
		// A zero or negative duration jumps straight to the end colour and stops the tweener.
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		
		return comp;
	}

#endregion
}
