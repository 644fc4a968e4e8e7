/*
 * Fills a card with a character's name, grey-tinted illustration and grade. A negative id hides
 * the picture and grade parts instead.
 */
using UnityEngine;

public class WeaponExclusiveCharacter : MonoBehaviour
{
	public UILabel name;
	public UITexture illust;
	public ClassGrade gradeUI;
	public GameObject gradeBG;

	public void SetCharacter(int characterId)
	{
		// Init runs before the lookup, so for an unknown id the parts stay visible with their
		// earlier content after the error is logged.
		if (characterId < 0) {
			Init (false);
			return;
		} else {
			Init (true);
		}
		
		var character = GameDB.instance.GetCharacterInfo(characterId);
		if (character == null)
		{
			CommonTools.LogError(string.Format("[WeaponExclusiveCharacter] invalid character id : {0}", characterId));
			return;
		}
		
		name.text = character.name;
		SetCharacterIllust(character.illust, new Color32(128, 128, 128, 255));
		gradeUI.UpdateGrade(character.grade);
	}

	public void Init(bool flag)
	{
		illust.gameObject.SetActive (flag);
		gradeUI.gameObject.SetActive (flag);
		gradeBG.SetActive (flag);
	}
	
	private void SetCharacterIllust(string illustName, Color32 color)
	{
		// A null illustration name disables the texture widget instead of loading an asset.
		if (illustName == null)
		{
			illust.enabled = false;
			return;
		}
		
		illust.enabled = true;
		illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
		illust.color = color;
	}
}
