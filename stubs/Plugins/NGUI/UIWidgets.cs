// Stand-in for NGUI 2.x (Tasharen): the widgets, panel, root, atlas, font and draw call. No renderer:
// they hold their values.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>Base of every NGUI widget: colour, depth and pivot; its size is the transform's scale times relativeSize.</summary>
public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mDepth = 0;
	[SerializeField] protected Material mMat;
	[SerializeField] protected Texture mTex;

	public Color color { get { return mColor; } set { mColor = value; } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; mColor = c; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }
	public virtual Texture mainTexture { get { return mTex != null ? mTex : (mMat != null ? mMat.mainTexture : null); } set { mTex = value; } }

	/// <summary>The panel this widget draws in: the nearest one up the hierarchy.</summary>
	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	/// <summary>Size in units of the transform's scale.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Where the pivot sits in the widget's rectangle: x 0 left .. 1 right, y 0 bottom .. 1 top.</summary>
	public Vector2 pivotOffset
	{
		get
		{
			int p = (int)mPivot;
			return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
		}
	}

	/// <summary>Sets the scale to the size of the widget's source image, when it has one.</summary>
	public virtual void MakePixelPerfect()
	{
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
	}
}

/// <summary>NGUI label: the text exactly as set, font, effect and wrapping settings.</summary>
public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	[SerializeField] UIFont mFont;
	[SerializeField] string mText = "";
	[SerializeField] int mMaxLineWidth = 0;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] Vector2 mEffectDistance = Vector2.one;

	static readonly Regex s_Codes = new Regex(@"\[[0-9a-fA-F]{6}\]|\[-\]");

	public string text { get { return mText; } set { mText = value; } }
	public UIFont font { get { return mFont; } set { mFont = value; } }
	public int lineWidth { get { return mMaxLineWidth; } set { mMaxLineWidth = value; } }
	public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public Vector2 effectDistance { get { return mEffectDistance; } set { mEffectDistance = value; } }

	/// <summary>Printed size in units of the font size: a glyph is half as wide as high; lines wrap at lineWidth.</summary>
	public override Vector2 relativeSize
	{
		get
		{
			string plain = s_Codes.Replace(mText ?? "", "");
			float scale = transform.localScale.x;
			float wrap = (mMaxLineWidth > 0 && scale > 0f) ? mMaxLineWidth / scale : 0f;
			float width = 0f;
			int lines = 0;
			foreach (string line in plain.Split('\n'))
			{
				float w = line.Length * 0.5f;
				int n = 1;
				if (wrap > 0f && w > wrap)
				{
					n = Mathf.CeilToInt(w / wrap);
					w = wrap;
				}
				width = Mathf.Max(width, w);
				lines += n;
			}
			if (mMaxLineCount > 0)
				lines = Mathf.Min(lines, mMaxLineCount);
			return new Vector2(width, Mathf.Max(lines, 1));
		}
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		if (mFont != null)
			transform.localScale = new Vector3(mFont.size, mFont.size, 1f);
	}
}

/// <summary>NGUI sprite: a named sprite of an atlas.</summary>
public class UISprite : UIWidget
{
	[SerializeField] UIAtlas mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : base.material; } }

	/// <summary>The atlas entry of spriteName, or null.</summary>
	public UIAtlas.Sprite GetAtlasSprite()
	{
		return mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
	}

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		UIAtlas.Sprite sp = GetAtlasSprite();
		if (sp != null)
			transform.localScale = new Vector3(sp.outer.width, sp.outer.height, 1f);
	}
}

/// <summary>NGUI texture widget: a whole texture with its material, shader and uv rectangle.</summary>
public class UITexture : UIWidget
{
	[SerializeField] Shader mShader;
	[SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);

	public Shader shader { get { return mShader; } set { mShader = value; if (mMat != null) mMat.shader = value; } }
	public Rect uvRect { get { return mRect; } set { mRect = value; } }

	public override void MakePixelPerfect()
	{
		base.MakePixelPerfect();
		Texture tex = mainTexture;
		if (tex != null)
			transform.localScale = new Vector3(tex.width * mRect.width, tex.height * mRect.height, 1f);
	}
}

/// <summary>NGUI panel: alpha and clipping of the widgets below it.</summary>
public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = Vector4.zero;
	[SerializeField] Vector2 mClipSoftness = new Vector2(40f, 40f);

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }

	/// <summary>Clip rectangle: x, y centre and z, w size, in the panel's local space.</summary>
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }
	public Transform cachedTransform { get { return transform; } }

	/// <summary>Rebuilds the draw calls; there are none to rebuild here.</summary>
	public void Refresh()
	{
	}
}

/// <summary>NGUI draw call: only its clipping kinds are used.</summary>
public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		HardClip,
		AlphaClip,
		SoftClip,
	}
}

/// <summary>NGUI root: the list of live roots and the virtual screen height.</summary>
public class UIRoot : MonoBehaviour
{
	public static List<UIRoot> list = new List<UIRoot>();

	public bool automatic = false;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// <summary>The height the UI is laid out for: manualHeight, or the screen height clamped when automatic.</summary>
	public int activeHeight { get { return automatic ? Mathf.Clamp(Screen.height, minimumHeight, maximumHeight) : manualHeight; } }

	void Awake()
	{
		list.Add(this);
	}

	void OnDestroy()
	{
		list.Remove(this);
	}
}

/// <summary>NGUI atlas: named sprite rectangles on one material.</summary>
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	[SerializeField] Material material;
	[SerializeField] List<Sprite> sprites = new List<Sprite>();

	public Material spriteMaterial { get { return material; } set { material = value; } }
	public List<Sprite> spriteList { get { return sprites; } set { sprites = value; } }
	public Texture texture { get { return material != null ? material.mainTexture : null; } }

	/// <summary>The sprite of that name, or null.</summary>
	public Sprite GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
			return null;
		foreach (Sprite s in sprites)
			if (s != null && s.name == name)
				return s;
		return null;
	}
}

/// <summary>NGUI font: its size and the dynamic font behind it.</summary>
public class UIFont : MonoBehaviour
{
	[SerializeField] Font mDynamicFont;
	[SerializeField] int mDynamicFontSize = 16;

	public Font dynamicFont { get { return mDynamicFont; } set { mDynamicFont = value; } }
	public int size { get { return mDynamicFontSize; } set { mDynamicFontSize = value; } }
}
