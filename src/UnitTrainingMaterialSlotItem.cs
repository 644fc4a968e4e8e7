/*
 * One material slot in the training screen. The slot counts as empty while characterSrl is zero or
 * below; SetMaterialCharacterSrl fills it from UserDB and ResetSlotItem empties it. The release
 * button and a click on the unit panel both report to UnitTrainingScene.instance. The bonus
 * display compares against the destination slot's characterClassType, so that slot should already
 * hold a character.
 */
using UnityEngine;
using System;

public class UnitTrainingMaterialSlotItem : MonoBehaviour 
{
	public long characterSrl { get; private set; }
	
	public UIPanel BonusExpPanel;
	public UIPanel UnitInfoPanel;
	public UIPanel EmptyUnitPanel;
	
	public UIImageButton BtnRelease;
	
	public UITexture illust;
	public UILabel levelLabel;
	public UILabel strengthLabel;
	
	public UISprite classIcon;
	public ClassGrade gradeUI;
	
	void Start()
	{
		// The handlers are attached once here; attaching them again elsewhere would make each
		// click fire twice.
		UIEventListener.Get(BtnRelease.gameObject).onClick += OnReleaseBtnClick;
		UIEventListener.Get(UnitInfoPanel.gameObject).onClick += OnMaterialCharacterClick;
	}
	
	public bool IsEmplty()
	{
		if (characterSrl > 0)
			return false;
		
		return true;
	}
	
	public void SetMaterialCharacterSrl(long charSrl)
	{
		characterSrl = charSrl;
		
		var userChar = UserDB.instance.GetUserOwnedCharacter(charSrl);
		
		BtnRelease.gameObject.SetActive(true);
		UnitInfoPanel.gameObject.SetActive(true);
		
		gradeUI.UpdateGrade(userChar.grade);
		classIcon.spriteName = userChar.characterInfo.GetClassIcon(false);
		levelLabel.text = userChar.level.ToString();
		
		if (userChar.strengthGrade > 0)
			strengthLabel.text = String.Format("+{0}", userChar.strengthGrade);
		else
			strengthLabel.text = String.Empty;
		
		// The illustration is tinted grey, at 128 of 255 per colour channel.
		SetCharacterIllust(userChar.characterInfo.illust, new Color32(128, 128, 128, 255));
	
		// The bonus panel appears only when the material's class equals the destination's class.
		// The multiplier comes from the material's exp table entry, so an exp_multiple of 2 shows
		// EXP x2.
		if (userChar.characterInfo.classType == UnitTrainingScene.instance.unitTrainingDestSlot.characterClassType)
		{
			BonusExpPanel.gameObject.SetActive(true);
			
			BonusExpPanel.transform.FindChild("ClassIcon").GetComponent<UISprite>().spriteName = userChar.characterInfo.GetClassIcon(false);
			var expInfo = GameDB.instance.GetTrainingMaterialExpInfo(userChar.characterInfo.material_exp_id);
			int expMultiple = expInfo.exp_multiple;
			BonusExpPanel.transform.FindChild("ExpLabel").GetComponent<UILabel>().text
				= String.Format("[99ff22]EXP[-] [ff4422]x{0}[-]", expMultiple);
		}
		else
		{
			BonusExpPanel.gameObject.SetActive(false);
		}
	}
	
	public void ResetSlotItem()
	{
		characterSrl = 0;
		
		EmptyUnitPanel.gameObject.SetActive(true);
		UnitInfoPanel.gameObject.SetActive(false);
		BtnRelease.gameObject.SetActive(false);
		BonusExpPanel.gameObject.SetActive(false);
	}
	
	void OnReleaseBtnClick(GameObject sender)
	{
		// The serial is copied before ResetSlotItem zeroes it, so the scene learns which character
		// was released.
		long charSrl = characterSrl;
		
		ResetSlotItem();		
		UnitTrainingScene.instance.OnMaterialSlotItemRelease(charSrl);
	}
	
	void OnMaterialCharacterClick(GameObject sender)
	{
		UnitTrainingScene.instance.OnMaterialSlotITemClick(characterSrl); 
	}

	void SetCharacterIllust(string illustName, Color32 color)
	{
		// A null illustration name hides the texture instead of loading an asset.
		if (illustName == null)
		{
			illust.enabled = false;
			return;
		}
		else
			illust.enabled = true;

		illust.mainTexture = AssetBundleManager.instance.LoadCharacterIconAsset(illustName) as Texture;
		illust.color = color;
	}
}
