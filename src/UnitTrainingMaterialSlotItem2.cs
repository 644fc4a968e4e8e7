/*
 * An alternative material slot that draws its unit through an EnterRewardSlotCharacter. It shows
 * an exp multiplier only for materials that share the target's original character. A characterSrl
 * of zero marks the slot empty; UpdateMaterialSlot fills it, and RemoveMaterial clears it and
 * notifies UnitTrainingScene.
 */
using UnityEngine;

public class UnitTrainingMaterialSlotItem2 : MonoBehaviour 
{
	public GameObject classWeight;
	public GameObject removeBtn;
	public EnterRewardSlotCharacter characterSlot;
	
	public long characterSrl;
	
	public void UpdateMaterialSlot(long targerCharSrl, long matCharSrl)
	{
		characterSrl =  matCharSrl;
		
		UserDB.UserOwnedCharacter targetChar = UserDB.instance.GetUserCharacter(targerCharSrl);
		UserDB.UserOwnedCharacter matChar = UserDB.instance.GetUserCharacter(characterSrl);
		
		UpdateClassWeight(targetChar, matChar);		
		removeBtn.SetActive(true);		
		UpdateCharacterSlot(matChar);
	}
	
	public void RemoveMaterial()
	{
		long removeSlotCharSrl = characterSrl;
		// The serial is zeroed before the scene is notified, so this slot already reports empty
		// during that callback.
		characterSrl = 0;
		
		UnitTrainingScene.instance.OnMaterialSlotItemRelease(removeSlotCharSrl);
		
		classWeight.SetActive(false);
		removeBtn.SetActive(false);
		characterSlot.gameObject.SetActive(false);
	}

	public bool IsEmplty()
	{
		if (characterSrl > 0)
			return false;
		
		return true;
	}
	
	private void UpdateClassWeight(UserDB.UserOwnedCharacter targetChar, UserDB.UserOwnedCharacter matChar)
	{
		// A missing character or a different original ID hides the multiplier.
		if (targetChar == null || matChar == null || 
			targetChar.characterInfo.character_original_id != matChar.characterInfo.character_original_id)
		{
			classWeight.SetActive(false);
			return;	
		}
		
		var expInfoId = matChar.characterInfo.material_exp_id;
		var expInfo = GameDB.instance.GetTrainingMaterialExpInfo(expInfoId);
		
		var mult = expInfo.exp_multiple;
		// Only multipliers above 1 are shown, so 3 gives x3 and 1 hides the label.
		if (mult > 1)
		{
	        classWeight.transform.Find("Label").GetComponent<UILabel>().text = string.Format("x{0}", mult);
			classWeight.SetActive(true);	
		}
		else
		{
			classWeight.SetActive(false);
		}
	}	

	private void UpdateCharacterSlot(UserDB.UserOwnedCharacter matChar)
	{
		characterSlot.gameObject.SetActive(true);
		characterSlot.UpdateRewardSlot(matChar.characterID, false, 0);
		
	}
	
	void OnClickRemoveBtn()
	{
		RemoveMaterial();
	}
}
