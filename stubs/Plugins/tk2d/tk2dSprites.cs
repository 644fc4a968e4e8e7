// Stand-in for 2D Toolkit 1.x (tk2d): sprite collections, sprites, the animated sprite and its
// animation library, and the text mesh. No renderer: the sprites hold their values.
using UnityEngine;

/// <summary>One sprite of a collection: its mesh data and bounds.</summary>
[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name;
	public Vector3[] boundsData = new Vector3[0];
	public Vector3[] untrimmedBoundsData = new Vector3[0];
	public Vector3[] positions = new Vector3[0];
	public Vector2[] uvs = new Vector2[0];
	public int[] indices = new int[0];
	public int materialId;
}

/// <summary>A sprite collection: the sprite definitions and their materials.</summary>
public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];

	/// <summary>The index of the named sprite; 0 when there is none of that name.</summary>
	public int GetSpriteIdByName(string name)
	{
		for (int i = 0; i < spriteDefinitions.Length; i++)
			if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
				return i;
		return 0;
	}
}

/// <summary>Base of the tk2d sprites: collection, sprite id, colour and scale.</summary>
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData collection;
	[SerializeField] int _spriteId = 0;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;

	/// <summary>Keeps the material when the sprite changes (the game's own switch).</summary>
	public bool FixMaterial = false;

	public tk2dSpriteCollectionData Collection { get { return collection; } set { collection = value; } }
	public int spriteId { get { return _spriteId; } set { _spriteId = value; } }
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }

	public int GetSpriteIdByName(string name)
	{
		return collection != null ? collection.GetSpriteIdByName(name) : 0;
	}

	/// <summary>Local bounds of the current sprite times scale; empty without a definition.</summary>
	public Bounds GetBounds()
	{
		if (collection == null || _spriteId < 0 || _spriteId >= collection.spriteDefinitions.Length)
			return new Bounds(Vector3.zero, Vector3.zero);
		tk2dSpriteDefinition def = collection.spriteDefinitions[_spriteId];
		if (def == null || def.boundsData.Length < 2)
			return new Bounds(Vector3.zero, Vector3.zero);
		return new Bounds(Vector3.Scale(def.boundsData[0], _scale), Vector3.Scale(def.boundsData[1], _scale));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

/// <summary>A nine-sliced sprite with its own size.</summary>
public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50f, 50f);
}

/// <summary>One frame of a clip: the sprite it shows and an optional event.</summary>
[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public bool triggerEvent = false;
	public string eventInfo = "";
	public int eventInt = 0;
	public float eventFloat = 0f;
}

/// <summary>A named clip: frames played at fps in a wrap mode.</summary>
[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode
	{
		Loop,
		LoopSection,
		Once,
		PingPong,
		RandomFrame,
		RandomLoop,
		Single,
	}

	public string name = "Default";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public int loopStart = 0;
	public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>An animation library: its clips.</summary>
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	/// <summary>The index of the named clip, or -1.</summary>
	public int GetClipIdByName(string name)
	{
		for (int i = 0; i < clips.Length; i++)
			if (clips[i] != null && clips[i].name == name)
				return i;
		return -1;
	}
}

/// <summary>A sprite that plays clips of its animation library in Update, at the clip's fps.</summary>
public class tk2dAnimatedSprite : tk2dSprite
{
	public delegate void AnimationCompleteDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip);
	public delegate void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum);

	public tk2dSpriteAnimation anim;
	public int clipId = 0;
	public bool playAutomatically = false;
	public AnimationCompleteDelegate animationCompleteDelegate;
	public AnimationEventDelegate animationEventDelegate;

	tk2dSpriteAnimationClip mClip;
	float mClipTime;
	int mFrame = -1;
	bool mPlaying;
	bool mPaused;

	public tk2dSpriteAnimationClip CurrentClip { get { return mClip; } }

	public bool Playing { get { return mPlaying; } }

	void Start()
	{
		if (playAutomatically && !mPlaying)
			Play();
	}

	/// <summary>Plays the clip clipId from its start.</summary>
	public void Play()
	{
		if (anim != null && clipId >= 0 && clipId < anim.clips.Length)
			Play(anim.clips[clipId]);
	}

	/// <summary>Plays the named clip of anim from its start. A clip the library lacks (missing art) plays as an
	/// empty clip of that name, which completes at the next Update.</summary>
	public void Play(string name)
	{
		int id = anim != null ? anim.GetClipIdByName(name) : -1;
		if (id < 0)
		{
			Play(new tk2dSpriteAnimationClip { name = name, wrapMode = tk2dSpriteAnimationClip.WrapMode.Once });
			return;
		}
		clipId = id;
		Play(anim.clips[id]);
	}

	void Play(tk2dSpriteAnimationClip clip)
	{
		mClip = clip;
		mClipTime = 0f;
		mFrame = -1;
		mPaused = false;
		mPlaying = clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single || clip.frames.Length == 0;
		if (clip.frames.Length > 0)
			SetFrame(0);
	}

	public bool IsPlaying(string name)
	{
		return mPlaying && mClip != null && mClip.name == name;
	}

	public void Pause()
	{
		mPaused = true;
	}

	public void Resume()
	{
		mPaused = false;
	}

	public void Stop()
	{
		mPlaying = false;
	}

	void Update()
	{
		if (!mPlaying || mPaused || mClip == null)
			return;
		int count = mClip.frames.Length;
		mClipTime += Time.deltaTime * mClip.fps;
		int frame = (int)mClipTime;
		switch (count == 0 ? tk2dSpriteAnimationClip.WrapMode.Once : mClip.wrapMode)
		{
			case tk2dSpriteAnimationClip.WrapMode.Once:
				if (frame >= count)
				{
					if (count > 0)
						SetFrame(count - 1);
					mPlaying = false;
					if (animationCompleteDelegate != null)
						animationCompleteDelegate(this, mClip);
					return;
				}
				break;
			case tk2dSpriteAnimationClip.WrapMode.LoopSection:
				int start = Mathf.Clamp(mClip.loopStart, 0, count - 1);
				if (frame >= count)
					frame = start + (frame - start) % (count - start);
				break;
			case tk2dSpriteAnimationClip.WrapMode.PingPong:
				int period = Mathf.Max(1, count * 2 - 2);
				frame %= period;
				if (frame >= count)
					frame = period - frame;
				break;
			default:
				frame %= count;
				break;
		}
		SetFrame(frame);
	}

	/// <summary>Shows the frame's sprite and fires its event when the frame changes.</summary>
	void SetFrame(int frame)
	{
		if (frame == mFrame)
			return;
		mFrame = frame;
		tk2dSpriteAnimationFrame f = mClip.frames[frame];
		if (f == null)
			return;
		if (f.spriteCollection != null)
			Collection = f.spriteCollection;
		spriteId = f.spriteId;
		if (f.triggerEvent && animationEventDelegate != null)
			animationEventDelegate(this, mClip, f, frame);
	}
}

/// <summary>tk2d text mesh: text and colour, applied on Commit.</summary>
public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	/// <summary>Builds the mesh from text and colour; there is no mesh here.</summary>
	public void Commit()
	{
	}
}
