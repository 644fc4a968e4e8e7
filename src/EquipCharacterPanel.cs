/*
 * Switches the character area between a full team list and a single character slot, hiding one
 * background and view before showing the other, then filling the shown view.
 */
using UnityEngine;

public class EquipCharacterPanel : MonoBehaviour
{
    public GameObject bgList;
    public GameObject bgSingle;
    public EquipCharacterList equipCharacterList;
    public EquipCharacterSlot equipCharacterSlot;

    public void UpdateCharacterList(int unitIndex = -1)
    {
        bgSingle.SetActive(false);
        equipCharacterSlot.gameObject.SetActive(false);
        
        bgList.SetActive(true);
        equipCharacterList.gameObject.SetActive(true);

        // Filled after activation, since the list's slot lookup skips inactive children.
        equipCharacterList.UpdateCharacterList(unitIndex);
    }

    public void UpdateCharacter(long characterSrl)
    {
        bgList.SetActive(false);
        equipCharacterList.gameObject.SetActive(false);

        bgSingle.SetActive(true);
        equipCharacterSlot.gameObject.SetActive(true);

        equipCharacterSlot.SetCharacter(characterSrl);
        
        equipCharacterSlot.Select();
    }
}
