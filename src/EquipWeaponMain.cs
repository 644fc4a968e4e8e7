/*
 * Shows the chosen character's details, equipped weapons and five stats. Both
 * UpdateEquipWeaponMain overloads store the character first and then refresh the info labels, the
 * weapon slot panel and the stats, since all three read the stored character. UpdateStatInfo given
 * a weapon instead previews the stats as if that weapon were equipped.
 */
using UnityEngine;

public class EquipWeaponMain : MonoBehaviour
{
    public UILabel characterName;
    public UILabel level;
    public UILabel strengthGrade;
    
    public UISprite classIcon;
    public UIAnimationCharacter aniCharacter;
    public UISprite leaderIcon;

    public StatInfoItem statPower;
    public StatInfoItem statDefense;
    public StatInfoItem statHP;
    public StatInfoItem statSpeed;
    public StatInfoItem statMass;

    public WeaponSlotPanel weaponSlotPanel;

    public UITexture bg;

    public UserDB.UserOwnedCharacter character;

    void Start()
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("equipcharac_bg") as Texture;
    }

    public void UpdateEquipWeaponMain(UserDB.UserOwnedCharacter character)
    {
        // A null character leaves the previous display untouched.
        if (character == null)
            return;

        this.character = character;

        UpdateCharacterInfo();
        UpdateWeaponSlotPanel();
        UpdateStatInfo(null);
    }

    public void UpdateEquipWeaponMain(long characterSrl)
    {
        // Unlike the other overload, the lookup result is stored even if null; the info and slot
        // refreshes then skip their work.
        this.character = UserDB.instance.GetUserOwnedCharacter(characterSrl);

        UpdateCharacterInfo();
        UpdateWeaponSlotPanel();
        UpdateStatInfo(null);
    }

    public void UpdateCharacterInfo()
    {
        if (character == null)
            return;

        characterName.text = character.characterInfo.name;
        level.text = character.level.ToString();
        strengthGrade.text = character.strengthGrade.ToString();
        aniCharacter.SetCharacter(character.characterID, character.strengthGrade, 0.55f);
		
        // The leader icon marks the character sitting in team slot 0.
        if (UserDB.instance.GetCharacterSrlBySlotID(0) == character.characterSerial)
        {
            leaderIcon.enabled = true;
        }
        else
        {
            leaderIcon.enabled = false;
        }

    }

    /// <summary>
    /// Passing null shows current totals; passing a weapon makes each StatInfoItem show the value
    /// with that weapon and the change.
    /// </summary>
    public void UpdateStatInfo(GameDB.WeaponInfo weapon)
    {
        statHP.UpdateStatInfoItem(eStatType.HP, character, weapon);
        statPower.UpdateStatInfoItem(eStatType.Power, character, weapon);
        statDefense.UpdateStatInfoItem(eStatType.Defence, character, weapon);
        statSpeed.UpdateStatInfoItem(eStatType.Speed, character, weapon);
        statMass.UpdateStatInfoItem(eStatType.Mass, character, weapon);
    }

    public void UpdateWeaponSlotPanel()
    {
        if (weaponSlotPanel != null && this.character != null)
            weaponSlotPanel.UpdateWeaponSlotPanel(this.character.weaponSlot);
    }
}
