/*
 * Computes one stat line for the weapon screen: the base stat from level data plus equipped weapon
 * and set bonuses. When a candidate weapon is given, it also shows the total after swapping that
 * weapon in, with a signed difference and a gain or loss color. GetEquipedWeaponStat sums what the
 * current slots give, GetWeaponStat finds what the candidate would replace, and GetSetStat returns
 * the current set bonus.
 */
using System;
using UnityEngine;

public class StatInfoItem : MonoBehaviour
{
    public UILabel statName;
    public UILabel addStatValue;
    public UILabel statValue;

    public void UpdateStatInfoItem(eStatType type, UserDB.UserOwnedCharacter character, GameDB.WeaponInfo weapon)
    {
        // Color is reset on every call so a previous preview's gain or loss color does not linger.
        statValue.color = new Color32(240, 230, 195, 255);

        statName.text = CharacterHelper.GetStatString(type);

        int baseStatValue = CharacterHelper.GetStat(type, character.characterID, character.strengthGrade, character.level);

        int oldWeaponStat = 0;

        if (weapon != null)
            oldWeaponStat = GetWeaponStat((WeaponSlotType)GameDB.instance.GetWeaponInfo(weapon.weapon_id).slot_type, type, character.weaponSlot);

        int equipedWeaponStat = 0;
        int setWeaponStat = 0;

        if (weapon != null && character != null)
        {
            equipedWeaponStat = GetEquipedWeaponStat(type, character.weaponSlot, character.characterID);
            setWeaponStat = GetSetStat(type, character.weaponSlot, character.characterID);
        }
        else if (weapon == null)
        {
            equipedWeaponStat = GetEquipedWeaponStat(type, character.weaponSlot, character.characterID);
            setWeaponStat = character.weaponSlot.GetWeaponSetStat(type, character.characterID, null); 
        }

        // stat already includes the current set bonus, because GetEquipedWeaponStat adds it.
        int stat = baseStatValue + equipedWeaponStat;

        int newWeaponStat = 0;
        int newSetStat = 0;

        if (weapon != null)
        {
            newWeaponStat = weapon.GetStatValueByStatType((int)type, 0);
            newSetStat = character.weaponSlot.GetWeaponSetStat(type, character.characterID, weapon);
        }

        // Example: base 100, attack weapon 20 and set bonus 5 give stat 125; a candidate attack
        // weapon of 30 that breaks the set gives 125 - 20 - 5 + 30 + 0 = 130, shown as 130 (+5).
        int finalStat = stat - oldWeaponStat - setWeaponStat + newWeaponStat + newSetStat;

        // With no candidate, or no net change, only the plain total shows and the difference label
        // is cleared.
        if (weapon == null || stat == finalStat)
        {
            statValue.text = stat.ToString();
            addStatValue.text = string.Empty;
        }
        else
        {
            bool plusFlag = (finalStat > stat);

            statValue.text = finalStat.ToString();
            addStatValue.text = string.Format("({0}{1})", (plusFlag ? "+" : "-"), Math.Abs(finalStat - stat));

            if (plusFlag)
            {
                statValue.color = new Color32(150, 255, 0, 255);
                addStatValue.color = new Color32(150, 255, 0, 255);
            }
            else
            {
                statValue.color = new Color32(210, 0, 0, 255);
                addStatValue.color = new Color32(210, 0, 0, 255);
            }
        }
    }

    /// <summary>
    /// Power comes from the attack slot and Defence from the defense slot; HP, Mass and Speed come
    /// from the accessory only when its stat type matches. The set bonus is then added for any
    /// type, and a null slot gives 0.
    /// </summary>
    public static int GetEquipedWeaponStat(eStatType type, UserDB.WeaponSlot weaponSlot, int character_id)
    {
        int stat = 0;
        if (weaponSlot != null)
        {
            switch (type)
            {
                case eStatType.Power:
                    stat = weaponSlot.GetAttackWeaponStat();
                    break;
                case eStatType.Defence:
                    stat = weaponSlot.GetDefenseWeaponStat();
                    break;
                case eStatType.HP:
                    if ((int)type == weaponSlot.GetAccesoryWeaponType())
                    {
                        stat = weaponSlot.GetAccesoryWeaponStat();
                    }
                    break;
                case eStatType.Mass:
                    if ((int)type == weaponSlot.GetAccesoryWeaponType())
                    {
                        stat = weaponSlot.GetAccesoryWeaponStat();
                    }
                    break;
                case eStatType.Speed:
                    if ((int)type == weaponSlot.GetAccesoryWeaponType())
                    {
                        stat = weaponSlot.GetAccesoryWeaponStat();
                    }
                    break;
            }

            int weaponSetStat = weaponSlot.GetWeaponSetStat(type, character_id, null);

            stat += weaponSetStat;
        }

        return stat;
    }

    /// <summary>
    /// Returns 0 when the slot type does not supply this stat, for example an attack slot asked for
    /// Defence.
    /// </summary>
    public int GetWeaponStat(WeaponSlotType weaponSlotType, eStatType type, UserDB.WeaponSlot weaponSlot)
    {
        if (weaponSlotType == WeaponSlotType.Attack && type == eStatType.Power)
        {
            return weaponSlot.GetAttackWeaponStat();
        }
        else if (weaponSlotType == WeaponSlotType.Defense && type == eStatType.Defence)
        {
            return weaponSlot.GetDefenseWeaponStat();
        }
        else if (weaponSlotType == WeaponSlotType.Accessory && (int)type == weaponSlot.GetAccesoryWeaponType())
        {
            return weaponSlot.GetAccesoryWeaponStat();
        }
        else if (weaponSlotType == WeaponSlotType.RuneStone && (int)type == weaponSlot.GetRuneStoneWeaponType())
        {
            return weaponSlot.GetRuneStoneWeaponStat();
        }

        return 0;
    }

    public int GetSetStat(eStatType type, UserDB.WeaponSlot weaponSlot, int character_id)
    {
		return weaponSlot.GetWeaponSetStat(type, character_id, null);
    }
}
