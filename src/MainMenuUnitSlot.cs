/*
 * Fills a unit slot from an owned character serial or from a character ID, strength grade and
 * level, showing a placeholder when no valid character is found.
 */
using UnityEngine;

public class MainMenuUnitSlot : MonoBehaviour {
	public UIAnimationCharacter ani;
	public ClassGrade grade;
	public UILabel characterName;
	public UILabel characterLevel;

	
	public void Init(long characterSrl) {
		// A serial of zero or less falls back to the placeholder, as an unknown character ID does
		// below.
		if(characterSrl <= 0) {
			InitNull();
		}else {
			var userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
			Init(userOwnedCharacter.characterID, userOwnedCharacter.strengthGrade, userOwnedCharacter.level);
		}
	}

	public void Init(int character_id,int strengthGrade,int level) {
		GameDB.CharacterInfo characterInfo = null;
		if(character_id > 0) {
			characterInfo = GameDB.instance.GetCharacterInfo(character_id);
		}
		
		if (characterInfo != null) {
			// White clears the dark tint that InitNull applies.
			ani.color = Color.white;
			ani.SetCharacter(characterInfo.characterID, strengthGrade);
			grade.gameObject.SetActive (true);
			grade.UpdateGrade(characterInfo.grade);
			characterName.text = characterInfo.name;
			characterLevel.text = level.ToString();
		}else {
			InitNull();
		}
	}

	void InitNull() {
		// The placeholder draws character 1112 as a 70% opaque black silhouette with a localized
		// name and no grade or level.
		ani.SetCharacter(1112, 0);
		ani.color = new Color(0f, 0f, 0f, 0.7f);
		grade.gameObject.SetActive (false);
		characterName.text = Localization.instance.Get("MAINMENUUNITSLOT_MSG01");
		characterLevel.text = string.Empty;
	}

	public void ShowName(bool enabled) {
		characterName.enabled = enabled;
	}

	public void ShowLevel(bool enabled) {
		characterLevel.enabled = enabled;
	}
}
