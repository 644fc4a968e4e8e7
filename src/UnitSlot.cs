/*
 * Fills one unit slot widget with a character's illustration, grade, class icon, level and slot
 * grade frame, plus rarity and lock icons when those are assigned. Owned characters and AI
 * characters both pass into the CharacterInfo overload. The AI overload takes only the ID,
 * strength grade and level from its input and the rest from GameDB, and it leaves the lock icon
 * hidden.
 */
using UnityEngine;

public class UnitSlot : MonoBehaviour {
	public UITexture illust;
	public ClassGrade gradeUI;
	public UILabel levelLabel;
	public UISprite classIcon;
	public UISprite lockIcon;
	public CharacterSlotGradeUI slotGradeUi;
	public HeroRarityIcon heroRarityIcon;

	public static GameObject prefab
	{
		get
		{
			// The prefab is the unitSlot of the inventory item prefab, not a separate asset.
			UnitInvenItem UII = UnitInvenItem.prefab.GetComponent<UnitInvenItem>();
			return UII.unitSlot.gameObject;
		}
	}

	public void SetCharacter(UserDB.UserOwnedCharacter character)
	{
		SetCharacter(character.characterInfo, character.strengthGrade, character.level, character.consumption_lock);
	}

	public void SetCharacter(GameDB.GameAICharacter character)
	{
		if (character == null)
			return;

		// ignore enemy info from stage
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(character.characterID);
		SetCharacter(characterInfo, character.strengthGrade, character.level);
	}

	public void SetCharacter(GameDB.CharacterInfo characterInfo, int strengthGrade, int level, bool consumptionLock = false) {
		slotGradeUi.Apply(characterInfo.grade, strengthGrade);

		// The illustration is tinted mid grey, 128 of 255 on each colour channel, and fully
		// opaque.
		SetCharacterIllust(characterInfo.illust, new Color32(128, 128, 128, 255));

		gradeUI.UpdateGrade(characterInfo.grade);
		classIcon.spriteName = characterInfo.GetClassIcon();
		levelLabel.text = string.Format("Lv {0}", level);

		// heroRarityIcon and lockIcon are optional; when they are null, that part is skipped.
		if(heroRarityIcon != null)
		{	
			heroRarityIcon.SetHeroRarityUI(characterInfo);
		}

		if (null != lockIcon) {
			lockIcon.gameObject.SetActive(consumptionLock);
		}
	}

	private void SetCharacterIllust(string illustName, Color32 color)
	{
		// A null name disables the texture and returns early, leaving its previous texture and
		// colour as they were.
		if (illustName == null)
		{
			illust.enabled = false;
			return;
		}
		
		illust.enabled = true;
		illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
		illust.color = color;
	}

	public void SetEmptySlotGrade() {
		slotGradeUi.ApplyEmpty();
	}
}
