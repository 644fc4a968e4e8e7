/*
 * Opens the shared character info popup for a battle character with its equip button hidden. User
 * battle control stays locked until the popup's close callback unlocks it.
 */
using UnityEngine;

public class CharacterInfoUIPanel : MonoBehaviour
{
    public CharacterInfoUI characterInfoUItemplate;

	public void Start()
	{
	}
	
	public void SetInfo(Character character)
	{
        BattleController.instance.UserControllLockWithoutNGUI(true);
        CharacterInfoUI.Show(character, OnCloseInfo);
        CharacterInfoUI.ShowButton("equip", false);
	}

    /// <summary>
    /// The serial argument is ignored; this only releases the lock taken in SetInfo.
    /// </summary>
    public void OnCloseInfo(long charSrl)
    {
        BattleController.instance.UserControllLockWithoutNGUI(false);
    }

    public void Close()
    {
        CharacterInfoUI.Close();
    }
}
