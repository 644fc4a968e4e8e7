using UnityEngine;

/// <summary>
/// A character's animated portrait inside an NGUI panel: takes the tk2d animation of the character's battle
/// prefab, plays its idle clip, and plays the attack, damage and dead clips on request.
/// </summary>
public class UIAnimationCharacter : MonoBehaviour
{
	/// <summary>After a one-shot clip the portrait goes back to idle even when the ready pose was asked.</summary>
	public bool isAlwaysIdle;
	public GameObject strengthEffect;
	public GameDB.CharacterInfo characterInfo;

	private tk2dAnimatedSprite mAniSprite;
	private string mClipAfter;

	private tk2dAnimatedSprite aniSprite
	{
		get
		{
			if (mAniSprite == null)
			{
				mAniSprite = GetComponent<tk2dAnimatedSprite>();
				if (mAniSprite == null)
				{
					mAniSprite = gameObject.AddComponent<tk2dAnimatedSprite>();
				}
				mAniSprite.animationCompleteDelegate = OnAnimationComplete;
			}
			return mAniSprite;
		}
	}

	public Color color
	{
		get { return aniSprite.color; }
		set { aniSprite.color = value; }
	}

	public void SetCharacter(int characterId, int strengthGrade)
	{
		SetCharacter(characterId, strengthGrade, 1f);
	}

	/// <summary>
	/// Shows the character's model of that strength grade at the given scale of the model's own, with its
	/// strength effect.
	/// </summary>
	public void SetCharacter(int characterId, int strengthGrade, float scale)
	{
		characterInfo = GameDB.instance.GetCharacterInfo(characterId);
		if (characterInfo == null)
		{
			CommonTools.LogError("UIAnimationCharacter: no character " + characterId);
			return;
		}
		SetModel(characterInfo.GetCharacterPrefabName(strengthGrade), scale);
		if (strengthEffect != null)
		{
			Destroy(strengthEffect);
		}
		strengthEffect = GameDB.CharacterInfo.AddStrengthEffect(gameObject, strengthGrade, false, CharacterAliance.None);
	}

	/// <summary>
	/// Shows a model by its prefab name (the raid bosses).
	/// </summary>
	public void SetCharacter(string prefabName)
	{
		characterInfo = null;
		SetModel(prefabName, 1f);
	}

	private void SetModel(string prefabName, float scale)
	{
		GameObject model = AssetBundleManager.instance.LoadCharacterAsset(prefabName);
		tk2dAnimatedSprite sprite = model != null ? model.GetComponent<tk2dAnimatedSprite>() : null;
		if (sprite != null)
		{
			aniSprite.anim = sprite.anim;
			aniSprite.color = sprite.color;
			aniSprite.scale = sprite.scale * scale;
		}
		PlayIdleAnimation();
	}

	public void PlayIdleAnimation()
	{
		mClipAfter = null;
		aniSprite.Play("idle");
	}

	public void PlayReadyAnimation()
	{
		mClipAfter = null;
		aniSprite.Play(isAlwaysIdle ? "idle" : "ready");
	}

	public void PlayAttackAnimation()
	{
		PlayAnimationOnce("attack");
	}

	/// <summary>
	/// Plays the dead clip and keeps its last frame.
	/// </summary>
	public void PlayDeadAnimationAndStay()
	{
		mClipAfter = null;
		aniSprite.Play("dead");
	}

	public void PlayAnimationOnce(string clipName)
	{
		PlayAnimationOnce(clipName, false);
	}

	/// <summary>
	/// Plays the clip once, then the ready pose (readyAfter) or idle.
	/// </summary>
	public void PlayAnimationOnce(string clipName, bool readyAfter)
	{
		mClipAfter = readyAfter && !isAlwaysIdle ? "ready" : "idle";
		aniSprite.Play(clipName);
	}

	private void OnAnimationComplete(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip)
	{
		if (mClipAfter != null)
		{
			string next = mClipAfter;
			mClipAfter = null;
			sprite.Play(next);
		}
	}
}
