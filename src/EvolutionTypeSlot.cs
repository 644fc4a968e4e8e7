/*
 * Shows one evolution target character in a slot: its name, class icon, grade and an idle
 * animation borrowed from the character's loaded asset. An id with no character info clears and
 * hides the slot. The detail button then opens the info popup for whichever character was last
 * shown.
 */
using UnityEngine;

public class EvolutionTypeSlot : MonoBehaviour 
{
	public UILabel NameLabel;
	public UISprite ClassIcon;
	public GameObject targetGrade;

	public GameObject targetSprite;

	public EvolutionType evolutionType;

	private GameDB.CharacterInfo characterInfo;

	private void Clear()
	{
		NameLabel.text = string.Empty;
		ClassIcon.gameObject.SetActive(false);
		targetGrade.gameObject.SetActive(false);
		targetSprite.gameObject.SetActive(false);
	}

	public void UpdateCharacter(int characterId)
	{
		characterInfo = GameDB.instance.GetCharacterInfo(characterId);
		
		// A failed lookup leaves characterInfo null, which also makes the detail button do
		// nothing.
		if (characterInfo == null)
		{
			Clear();
			return;
		}
		
		ClassIcon.gameObject.SetActive(true);
		targetGrade.gameObject.SetActive(true);
		targetSprite.gameObject.SetActive(true);

		tk2dAnimatedSprite sprite = targetSprite.GetComponent<tk2dAnimatedSprite>();
		// Only the first prefab entry is loaded; its animation library and color are copied onto
		// the slot's existing sprite.
		GameObject obj = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.prefab[0]);
		sprite.anim = obj.GetComponent<tk2dAnimatedSprite>().anim;
		sprite.color = obj.GetComponent<tk2dAnimatedSprite>().color;
		sprite.Play("idle");

		NameLabel.text = characterInfo.name;
		ClassGrade sg = targetGrade.GetComponent<ClassGrade>();

		sg.UpdateGrade(characterInfo.grade);
		// The icon name ends in the class enum's integer value, so a class with value 2 gives
		// "Unit_CharacInfo_ClassIcon_2".
		ClassIcon.spriteName = "Unit_CharacInfo_ClassIcon_" + (int)characterInfo.classType;
	}
	
	private void OnTargetDetailButton()
	{
		if (characterInfo != null)
			CharacterInfoUI.Show(characterInfo.characterID, 0, 0);
	}
}
