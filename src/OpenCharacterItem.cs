/*
 * A character card that is filled from an owned serial or a catalogue id and then revealed with
 * timed effects. SetInfo or SetInfoByCharacterId configures the visuals, creates the
 * OpenCharacterEffect on first use and leaves the card hidden. _StartDramatic plays the timed
 * reveal, while EndDramatic shows the final state at once; both branch on characterGrade, which
 * prefers the owned character's grade over the catalogue grade. Clicking opens the character info
 * popup for whichever of the two the card holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class OpenCharacterItem : MonoBehaviour {
	public HeroRarityName heroRarityName;
	public UISprite getGradeMark;
	public ClassGrade classGrade;
	public UIAnimationCharacter aniCharacter;
	public UISprite classIcon;

	public GameObject luckyEffect;

	/// <summary>
	/// Created by the first SetInfo call as a sibling of characterSet and reused afterwards.
	/// </summary>
	OpenCharacterEffect effect;
	/// <summary>
	/// Natural pixel-perfect scale of the grade mark and the end point of its grow-in tween.
	/// </summary>
	Vector3 gradeMarkScale;

	[SerializeField] GameObject characterSet;
	[SerializeField] GameObject remarks;
	[SerializeField] GameObject newMark;

	/// <summary>
	/// SetInfoByCharacterId sets the serial to 0 and the id; SetInfo sets only the serial.
	/// </summary>
	public long characterSrl {get; private set;}
	public int characterId {get; private set;}

	List<int> _openCharacterList;

	private bool _autoClickEnable = true;
	/// <summary>
	/// When false, neither reveal path enables the collider, and the owner has to enable it.
	/// </summary>
	public bool autoClickEnable {
		get {
			return _autoClickEnable;
		}
		set {
			_autoClickEnable = value;
		}
	}

	/// <summary>
	/// Returns the owned character's grade when the serial resolves, otherwise the catalogue grade,
	/// otherwise 0. For example, a catalogue-only card of grade 3 returns 3, and the reveal then
	/// adds the lucky effect.
	/// </summary>
	public int characterGrade {
		get {
			var userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
			if (userOwnedCharacter != null) {
				return userOwnedCharacter.grade;
			}

			var characterInfo = GameDB.instance.GetCharacterInfo(characterId);
			return characterInfo == null ? 0 : characterInfo.grade;
		}
	}

	/// <summary>
	/// Starts fully hidden and not clickable until it has been set up and revealed.
	/// </summary>
	void Awake() {
		getGradeMark.gameObject.SetActive(false);
		collider.enabled = false;

		characterSet.SetActive(false);
		aniCharacter.gameObject.SetActive(false);
		remarks.SetActive(false);

		luckyEffect.SetActive(false);
	}



	public void SetInfo(long characterSrl, bool isNew, bool isBig) {
		this.characterSrl = characterSrl;
		luckyEffect.SetActive(false);

		var userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);

		if (effect == null) {
			var prefab = Resources.Load("Prefabs/UI/OpenCharacterResult/OpenCharacterEffect") as GameObject;
			// Parented to characterSet's parent, so it stays visible while characterSet itself is
			// hidden.
			var clone = CommonTools.AddChild(characterSet.transform.parent.gameObject, prefab, false);

			effect = clone.GetComponent<OpenCharacterEffect>();
		}

		// These parts are switched on while being configured and switched off again at the end;
		// showing them is left to _StartDramatic or EndDramatic.
		characterSet.SetActive(true);
		remarks.SetActive(true);
		aniCharacter.gameObject.SetActive(true);

		if (userOwnedCharacter != null) {
			heroRarityName.SetHeroRarityUI(userOwnedCharacter.characterInfo);
			aniCharacter.SetCharacter(userOwnedCharacter.characterID, userOwnedCharacter.strengthGrade, 0.55f);
			classGrade.UpdateGrade(userOwnedCharacter.characterInfo.grade);

			// isBig selects the sprite for the large highlight card. The scale is captured after
			// MakePixelPerfect so the tween can return to it.
			getGradeMark.spriteName = CharacterHelper.GetGradeMark(userOwnedCharacter.characterInfo.grade, isBig);
			getGradeMark.MakePixelPerfect();
			gradeMarkScale = getGradeMark.transform.localScale;

			classIcon.spriteName = userOwnedCharacter.characterInfo.GetClassIcon(false);

			effect.visible = true;
			effect.InitWithGrade(userOwnedCharacter.grade);
			// The grade mark appears only from grade 2.
			getGradeMark.gameObject.SetActive(userOwnedCharacter.characterInfo.grade >= 2);
		} else {
			// With no owned character, the card shows no character, grade or effect.
			heroRarityName.SetHeroRarityUI(null);
			getGradeMark.gameObject.SetActive(false);
			classGrade.gameObject.SetActive(false);
			aniCharacter.gameObject.SetActive(false);
			effect.visible = false;
		}

		remarks.SetActive(false);
		characterSet.SetActive(false);
		aniCharacter.gameObject.SetActive(false);

		newMark.SetActive(isNew);
	}

	public void SetInfoByCharacterId(int charId, bool isNew, bool isBig) {
		characterSrl = 0;
		characterId = charId;
		luckyEffect.SetActive(false);

		if (effect == null) {
			var prefab = Resources.Load("Prefabs/UI/OpenCharacterResult/OpenCharacterEffect") as GameObject;
			var clone = CommonTools.AddChild(characterSet.transform.parent.gameObject, prefab, false);

			effect = clone.GetComponent<OpenCharacterEffect>();
		}

		characterSet.SetActive(true);
		remarks.SetActive(true);
		aniCharacter.gameObject.SetActive(true);

		var charInfo = GameDB.instance.GetCharacterInfo(characterId);
		if (charInfo != null) {
			heroRarityName.SetHeroRarityUI(charInfo);
			// A catalogue character is shown at strength grade 0.
			aniCharacter.SetCharacter(charInfo.characterID, 0, 0.55f);
			classGrade.UpdateGrade(charInfo.grade);

			getGradeMark.spriteName = CharacterHelper.GetGradeMark(charInfo.grade, isBig);
			getGradeMark.MakePixelPerfect();
			gradeMarkScale = getGradeMark.transform.localScale;

			classIcon.spriteName = charInfo.GetClassIcon(false);

			effect.visible = true;
			effect.InitWithGrade(charInfo.grade);
			getGradeMark.gameObject.SetActive(charInfo.grade >= 2);
		} else {
			heroRarityName.SetHeroRarityUI(null);
			getGradeMark.gameObject.SetActive(false);
			classGrade.gameObject.SetActive(false);
			aniCharacter.gameObject.SetActive(false);
			effect.visible = false;
		}

		remarks.SetActive(false);
		characterSet.SetActive(false);
		aniCharacter.gameObject.SetActive(false);

		newMark.SetActive(isNew);
	}

    void OnClick()
    {
        OnOpenCharacterInfoUIBtnClick();
    }

    /// <summary>
    /// Opens the popup for the owned character if the serial resolves, else for the catalogue entry
    /// with fixed arguments. If neither resolves, it returns before the z adjustment.
    /// </summary>
    void OnOpenCharacterInfoUIBtnClick()
    {
        var userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        if (userOwnedCharacter != null)
        {
            CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(characterSrl), false);
        }
        else
        {
            GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo(characterId);
            if (charInfo != null)
            {
                CharacterInfoUI.Show(characterId, 0, 1, false);
            } else
            {
                return;
            }
        }

		// 팝업이 사라지면 UIPanel의 z-Order를 재지정해준다.
		// 지금 캐릭터 정보팝업은 UIPanel을 가지고 있지 않아서 원래 사용하던 웹뷰의 z를 쫓아가도록 되어있다.
		// 팝업이 사라지고 나서도 z를 쫓아가도록 하는 법을 몰라서 강제로 밀어내야 한다.
		var info = CharacterInfoUI.instance.transform;
		var pos = info.position;
		// Matches the card's world z, then moves the popup 50 units back in local z.
		pos.z = transform.position.z;
		info.position = pos;
		var localPos = info.localPosition;
		localPos.z = localPos.z - 50;
		info.localPosition = localPos;

    }

	/// <summary>
	/// Returns the Coroutine so that a caller can yield on it, as the highlight does.
	/// </summary>
	public Coroutine StartDramatic() {
    	return StartCoroutine(_StartDramatic());
	}
    
	IEnumerator _StartDramatic() {
    	// Read once up front and used for every grade branch below.
    	var grade = characterGrade;

		remarks.SetActive(false);
		collider.enabled = false;

		characterSet.SetActive(false);
		aniCharacter.gameObject.SetActive(false);

		SoundManager.Inst.Play("CHARACTER_OPEN_EFFECT_START_5");


		// With openigTime at 1, grade 1 waits 0.73 s, fades in for 0.25 s and holds 1 s, for 1.73
		// s in all. Grade 2 and up waits 0.5 s more and 0.2 s for the mark, for 2.43 s.
		yield return new WaitForSeconds(0.73f);

		if (grade >= 2) {
			yield return new WaitForSeconds(effect.openigTime-0.5f);
		}

		aniCharacter.gameObject.SetActive(true);
		var col = aniCharacter.color;
		// Alpha starts at 0 so that tk2dTweenAlpha fades the character in.
		col.a = 0f;
		aniCharacter.color = col;
		tk2dTweenAlpha.Begin(aniCharacter.gameObject, effect.openigTime * 0.25f, 1f);
		SoundManager.Inst.Play("CHARACTER_OPEN_EFFECT_END_5");
		effect.ShowOpening();

		yield return new WaitForSeconds(effect.openigTime);

		// A zero-duration tween forces full opacity in case the fade has not completed.
		tk2dTweenAlpha.Begin(aniCharacter.gameObject, 0f, 1f);

		characterSet.SetActive(true);
		remarks.SetActive(true);
		if (grade >= 2) {
			var tw = getGradeMark.GetComponent<TweenScale>();
			// The mark shrinks from five times its natural size down to it.
			tw.from = gradeMarkScale * 5;
			tw.to = gradeMarkScale;
			getGradeMark.gameObject.SetActive(true);
			tw.Reset();
			tw.Play(true);

			yield return new WaitForSeconds(0.2f);
		}

		// Grade 3 and above also gets the lucky effect.
		if (grade >= 3) {
			luckyEffect.SetActive(true);
		}

		if (autoClickEnable) {
			collider.enabled = true;
		}

		yield return null;
	}

	/// <summary>
	/// Shows the final state at once, with the same grade rules as the reveal but no waits.
	/// </summary>
	public void EndDramatic() {
		var grade = characterGrade;

		getGradeMark.gameObject.SetActive(false);
		collider.enabled = false;

		characterSet.SetActive(false);
		aniCharacter.gameObject.SetActive(false);
		characterSet.SetActive(true);
		aniCharacter.gameObject.SetActive(true);
		tk2dTweenAlpha.Begin(aniCharacter.gameObject, 0f, 1f);

		// Clears the opening burst and the idle effects; bottomFx is not part of CloseOpening.
		effect.CloseOpening();

		if (grade >= 2) {
			var tw = getGradeMark.GetComponent<TweenScale>();
			tw.from = gradeMarkScale * 5;
			tw.to = gradeMarkScale;
			getGradeMark.gameObject.SetActive(true);
			tw.Play(true);
		}
		remarks.SetActive(true);
		if (grade >= 3) {
			luckyEffect.SetActive(true);
		}
		// Same rule as the reveal: the collider turns on only when autoClickEnable is set.
		if (_autoClickEnable) {
			collider.enabled = true;
		}
	}

	[ContextMenu("Effect  추가")]
	void _AddEffect() {
	}
}
