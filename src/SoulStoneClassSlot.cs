/*
 * Represents one class tab on the soul stone screen. Init links it to the parent screen, sets its
 * highlight and sets its new marker by the same rules as SoulStoneAlram, limited to this slot's
 * class. A click tells the parent, which re-initializes every slot, then clears a tutorial check
 * and deletes this class's Getsoulstone_ key.
 */
using UnityEngine;

public class SoulStoneClassSlot : MonoBehaviour 
{
    public UISprite newIcon;
	public UISprite selectClass;
	public CharacterClass classType;

	SoulStone soulstone;
	void Start () 
    {	
	}
	
	public void Init (SoulStone parent) 
    {
        soulstone = parent;
        SelectClass(parent.selectClass == classType);

		bool bExistNewSoulstone = false;
		foreach (var info in UserDB.instance.soulstoneinfo)
		{   
            GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(info.Key);
            if (character.classType == classType 
                && character.soulstone_count > 0
                && character.is_release)
            {
                if (info.Value >= character.soulstone_count)
                {
		            bExistNewSoulstone = true;		
                    newIcon.spriteName = "i_new";
		            break;
                }
            }
		}
	
		if (bExistNewSoulstone == false)
		{		
			// The key uses the class's integer value; for example, class 2 gives Getsoulstone_2.
			string getSoulstoneName = "Getsoulstone_" + ((int)classType).ToString();
		
			int iVal = MemPlayerPrefs.instance.GetInt(getSoulstoneName, -1);
			if (iVal != -1)
			{
				bExistNewSoulstone = true;		
				newIcon.spriteName = "i_new_1";
			}
		}

		newIcon.gameObject.SetActive(bExistNewSoulstone);
	}

    public void SelectClass(bool flag)
    {
        selectClass.gameObject.SetActive(flag);
    }

    void OnSelectClassSlot()
    {
        // The parent re-runs Init on every slot before the key below is deleted, so this slot's
        // i_new_1 marker stays until the next Init.
        soulstone.SelectClassSlot(classType);

		if (ConditionalTutorialController.IsActive())
		{
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.SelectSoulStoneClass);
		}
		string getSoulstoneName = "Getsoulstone_" + ((int)classType).ToString();
		MemPlayerPrefs.instance.DeleteKey(getSoulstoneName);
    }

}
