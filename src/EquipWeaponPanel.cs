/*
 * Chooses the weapon screen's start mode from two one-shot preferences. With no option set, it
 * shows the team list and selects the requested character or the first one in the slots. Otherwise
 * it hides the team tabs and shows only the requested character.
 */
using UnityEngine;

public class EquipWeaponPanel : MonoBehaviour
{
    public EquipCharacterPanel equipCharacterPanel;
    public EquipWeaponMain equipWeaponMain;

    public GameObject unitSelectTab;
    public GameObject singleBg;

    void Start()
    {
        long equipCharacterSrl = MemPlayerPrefs.instance.GetInt64("EquipCharacterSrl");
        int weaponEquipOption = MemPlayerPrefs.instance.GetInt("WeaponEquipOption");

        // Both keys are cleared right after reading, so the next opening falls back to list mode
        // unless a caller sets them again.
        MemPlayerPrefs.instance.SetInt64("EquipCharacterSrl", 0);
        MemPlayerPrefs.instance.SetInt("WeaponEquipOption", 0);

        if (weaponEquipOption <= 0)
        {
            equipCharacterPanel.UpdateCharacterList();

            int slot = 0;

            UserDB.UserOwnedCharacter character = null;

            if (equipCharacterSrl > 0)
            {
                character = UserDB.instance.GetUserOwnedCharacter(equipCharacterSrl);
                slot = UserDB.instance.GetSlotIDByCharacterSrl(equipCharacterSrl);
            }
            else
                character = UserDB.instance.GetFirstCharacterInSlots();
			
            equipWeaponMain.UpdateEquipWeaponMain(character);
            // Selecting by index also marks the slot and refreshes the main view from that slot's
            // character.
            equipCharacterPanel.equipCharacterList.SelectSlotByIndex(slot);

            unitSelectTab.SetActive(true);
        }
        else
        {
            unitSelectTab.SetActive(false);
            singleBg.SetActive(true);

            equipCharacterPanel.gameObject.SetActive(false);

            equipWeaponMain.transform.localPosition = new Vector3(equipWeaponMain.transform.localPosition.x, 54, equipWeaponMain.transform.localPosition.z);

            UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(equipCharacterSrl);
            equipWeaponMain.UpdateEquipWeaponMain(character);
        }
    }
}
