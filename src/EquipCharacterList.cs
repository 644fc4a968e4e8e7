/*
 * Keeps a row of character slots in step with a team and with the weapon screen.
 * UpdateCharacterList fills each child slot from the team's serials. SelectSlot (called on a slot
 * click) and SelectSlotByIndex each mark one slot as chosen and release the others, then refresh
 * the main weapon view and weapon status for that slot's character.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipCharacterList : MonoBehaviour
{
    /// <summary>
    /// Last slot picked; SelectSlot releases it when a different slot is chosen.
    /// </summary>
    EquipCharacterSlot selectedSlot;

    public EquipWeaponMain equipWeaponMain;
    public WeaponManagerPanel waponManagerPanel;

	public void UpdateCharacterList(int unitIndex = -1)
	{
        if(unitIndex == -1)
        {
            unitIndex = UserDB.instance.activeUnit;
        }
        List<long> team = UserDB.instance.GetCharacterSlotInfo(unitIndex);
	
		int i = 0;

        // Slots are indexed in hierarchy order among active children, so team needs at least as
        // many entries as there are active slots.
        foreach (EquipCharacterSlot item in GetComponentsInChildren<EquipCharacterSlot>())
        {
            item.SetSlotIdx(i);

            item.SetCharacter(team[i]);

            i++;
        }
	}

    public void SelectSlot(EquipCharacterSlot slot, bool selected)
    {
        if (!selected)
            return;

        if (selectedSlot != slot && selectedSlot != null)
            selectedSlot.Release();
        
        selectedSlot = slot;

        equipWeaponMain.UpdateEquipWeaponMain(slot.characterSrl);
        waponManagerPanel.UpdateWeaponStatus();
    }

    public void SelectSlotByIndex(int slotID)
    {
        EquipCharacterSlot[] slots = GetComponentsInChildren<EquipCharacterSlot>();

        foreach (EquipCharacterSlot item in slots)
        {
            if(item.slotIdx == slotID)
            {
                selectedSlot = item;
                selectedSlot.Select();

                equipWeaponMain.UpdateEquipWeaponMain(item.characterSrl);
                waponManagerPanel.UpdateWeaponStatus();
            }
            else
            {
                item.Release();
            }
        }
    }
}
