/*
 * Shows a character's four equipped weapon slots and the weapon set formed by the attack, defense
 * and accessory slots. UpdateWeaponSlotPanel clears every slot and gives each one its equipped
 * data along with this panel. It then calls UpdateSetInfo, which uses GetSetID to pick one set ID.
 * Each set piece's name, label and icon are coloured by whether the matching slot holds exactly
 * that weapon, and the set info item is filled. The chosen ID is kept in selectSetID so OnDetail
 * can open the set panel for it; the rune stone slot is shown but never counted toward a set.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponSlotPanel : MonoBehaviour 
{
    public WeaponSlot attackSlot;
    public WeaponSlot defenseSlot;
    public WeaponSlot accesorySlot;
    public WeaponSlot runeStoneSlot;
    public GameObject objSetInfo;
    public UISprite attackIcon;
    public UILabel attackName;
    public UILabel attackLabel;
    public UISprite defenseIcon;
    public UILabel defenseName;
    public UILabel defenseLabel;
    public UISprite accessoryIcon;
    public UILabel accessoryName;
    public UILabel accessoryLabel;
    public GameObject setDeTailButton;
    public WeaponSetInfoItem weaponSetInfoItem;

    /// <summary>
    /// Parent screen; its character serial is passed to the set info item, and its stat display is
    /// refreshed through UpdateEquipWeaponMain.
    /// </summary>
    public EquipWeaponMain equipWeaponMain;

    /// <summary>
    /// Last set ID that passed both checks in UpdateSetInfo; only that method assigns it, and a
    /// later update that fails leaves it as it was.
    /// </summary>
    string selectSetID = string.Empty;
    
    public void UpdateWeaponSlotPanel(UserDB.WeaponSlot weaponSlot)
    {
        // Release runs before any slot is filled, so both the null path and the normal path start
        // from empty slots.
        ReleaseAllSlot();

        // With no slot data, each slot still gets null so it can show its empty state; set info is
        // not touched on this path.
        if(weaponSlot == null)
        {
            attackSlot.UpdateSlotEquipedWeapon(null, this);
            defenseSlot.UpdateSlotEquipedWeapon(null, this);
            accesorySlot.UpdateSlotEquipedWeapon(null, this);
            runeStoneSlot.UpdateSlotEquipedWeapon (null, this);
            return;
        }

        UserDB.WeaponSlotData attack = weaponSlot.GetEquipWeaponData(WeaponSlotType.Attack);
        attackSlot.UpdateSlotEquipedWeapon(attack, this);

        UserDB.WeaponSlotData defense = weaponSlot.GetEquipWeaponData(WeaponSlotType.Defense);
        defenseSlot.UpdateSlotEquipedWeapon(defense, this);

        UserDB.WeaponSlotData accesory = weaponSlot.GetEquipWeaponData(WeaponSlotType.Accessory);
        accesorySlot.UpdateSlotEquipedWeapon(accesory, this);

        UserDB.WeaponSlotData runestone = weaponSlot.GetEquipWeaponData(WeaponSlotType.RuneStone);
        runeStoneSlot.UpdateSlotEquipedWeapon (runestone, this);

        UpdateSetInfo(weaponSlot);
    }
    public void UpdateEquipWeaponMain()
    {
        equipWeaponMain.UpdateStatInfo(null);
    }

    public void ReleaseAllSlot()
    {
        attackSlot.Release();
        defenseSlot.Release();
        accesorySlot.Release();
        runeStoneSlot.Release();
    }

    /// <summary>
    /// Forwards the selected slot to all four slots so each can compare itself with it.
    /// </summary>
    public void SelectedWeaponSlotType(WeaponSlot selectedSlot)
    {
        attackSlot.SelectedWeaponSlotType(selectedSlot);
        defenseSlot.SelectedWeaponSlotType(selectedSlot);
        accesorySlot.SelectedWeaponSlotType(selectedSlot);
        runeStoneSlot.SelectedWeaponSlotType(selectedSlot);
    }

    
    void UpdateSetInfo(UserDB.WeaponSlot weaponSlot)
    {
        if (weaponSlot == null)
        {
            SetVisibleSetInfo(false);
            return;
        }

        // Only the attack, defense and accessory slots take part in sets; when none of them holds
        // a set weapon, the detail button is offered and the set info item is hidden.
        if(!weaponSlot.IsSetWeapon(WeaponSlotType.Attack)
            && !weaponSlot.IsSetWeapon(WeaponSlotType.Defense)
           && !weaponSlot.IsSetWeapon(WeaponSlotType.Accessory))
        {
            setDeTailButton.SetActive(true);
            weaponSetInfoItem.gameObject.SetActive(false);
            SetVisibleSetInfo(false);
            return;
        }
	
        string setID = GetSetID(weaponSlot);
        // An empty ID here is treated as an error: it is logged and the set names are blanked.
        if(setID == string.Empty)
        {
            CommonTools.LogError("Set ID Empty");
            SetVisibleSetInfo(false);
            return;
        }
		
        GameDB.WeaponSetInfo weaponSetInfo = GameDB.instance.GetWeaponSetInfo(setID);
        if(weaponSetInfo == null)
        {
            CommonTools.LogError("Invalid Set ID");
            SetVisibleSetInfo(false);
            return;
        }
		
        // Stored only after the ID resolves to set info, so OnDetail never opens with an ID that
        // failed the lookup here.
        selectSetID = setID;

        SetVisibleSetInfo(true);

		
		
        // Each piece's name comes from the set definition, not from what is equipped; the colour
        // then marks whether the equipped weapon in that slot has exactly that ID, and an empty
        // slot counts as not matching.
        GameDB.WeaponInfo attack = GameDB.instance.GetWeaponInfo(weaponSetInfo.attack_weapon_id);
        attackName.text =  attack.name;
		
        UserDB.WeaponSlotData attackData = weaponSlot.GetEquipWeaponData(WeaponSlotType.Attack);
        if(attackData != null)
        {
            if(attackData.id != weaponSetInfo.attack_weapon_id)
            {
                SetColorAttack(false);
            }
            else
            {
                SetColorAttack(true);
            }
        }
        else
        {
            SetColorAttack(false);
        }
		

        GameDB.WeaponInfo defense = GameDB.instance.GetWeaponInfo(weaponSetInfo.defense_weapon_id);
        defenseName.text =  defense.name;
		
        UserDB.WeaponSlotData defenseData = weaponSlot.GetEquipWeaponData(WeaponSlotType.Defense);
        if(defenseData != null)
        {
            if(defenseData.id != weaponSetInfo.defense_weapon_id)
            {
                SetColorDefense(false);
            }
            else
            {
                SetColorDefense(true);
            }
        }
        else
        {
            SetColorDefense(false);
        }
		
		
        GameDB.WeaponInfo accessory = GameDB.instance.GetWeaponInfo(weaponSetInfo.accessory_weapon_id);
        accessoryName.text =  accessory.name;
		
        UserDB.WeaponSlotData accessoryData = weaponSlot.GetEquipWeaponData(WeaponSlotType.Accessory);
        if(accessoryData != null)
        {
            if(accessoryData.id != weaponSetInfo.accessory_weapon_id)
            {
                SetColorAccessory(false);
            }
            else
            {
                SetColorAccessory(true);
            }
        }
        else
        {
            SetColorAccessory(false);
        }

        // The reverse of the no-set case: the detail button is hidden and the filled set info item
        // is shown.
        setDeTailButton.SetActive(false);
        weaponSetInfoItem.gameObject.SetActive(true);
        weaponSetInfoItem.UpdateInfo(weaponSetInfo, null, WeaponSetInfoItem.WEAPON_SET_INFO_TYPE.CharacterEquip, equipWeaponMain.character.characterSerial);
    }



    /// <summary>
    /// Only a false flag has any effect: it blanks the three piece names and gives them the
    /// unmatched colours, while true leaves the fields for UpdateSetInfo to write next.
    /// </summary>
    void SetVisibleSetInfo(bool flag)
    {
        if(!flag)
        {
            attackName.text = string.Empty;
            defenseName.text = string.Empty;
            accessoryName.text = string.Empty;

            SetColorAttack(false);
            SetColorDefense(false);
            SetColorAccessory(false);
        }
    }

    /// <summary>
    /// Colour for a piece's label and icon: one tone when the piece is equipped, otherwise the same
    /// grey that the name colour uses for its unmatched case.
    /// </summary>
    Color32 SetColorEquipWeapon(bool flag)
    {
        if(flag)
            return new Color32(101,67,49,255);
        else
            return new Color32(110,106,106,255);
    }

    Color32 SetColorEquipWeaponName(bool flag)
    {
        if(flag)
            return new Color32(210,110,65,255);
        else
            return new Color32(110,106,106,255);
    }

    
    /// <summary>
    /// Applies the matched or unmatched colours to the attack piece's name, label and icon; the
    /// defense and accessory versions below do the same for their own widgets.
    /// </summary>
    void SetColorAttack(bool flag)
    {
        attackName.color =  SetColorEquipWeaponName(flag);
        attackLabel.color =  SetColorEquipWeapon(flag);
        attackIcon.color = SetColorEquipWeapon(flag);
    }
    
    void SetColorDefense(bool flag)
    {
        defenseName.color =  SetColorEquipWeaponName(flag);
        defenseLabel.color = SetColorEquipWeapon(flag);
        defenseIcon.color = SetColorEquipWeapon(flag);
    }
    
    void SetColorAccessory(bool flag)
    {
        accessoryName.color =  SetColorEquipWeaponName(flag);
        accessoryLabel.color =  SetColorEquipWeapon(flag);
        accessoryIcon.color =  SetColorEquipWeapon(flag);
    }



    /// <summary>
    /// Chooses which set to display from the attack, defense and accessory slots. Each set ID is
    /// counted, and the highest grade and highest tier seen are tracked; ties keep the earlier slot
    /// because the comparisons are strict. Example: attack in set A with grade 3, defense in set B
    /// with grade 5 and accessory in set A give A a count of 2, so A is returned. With A, B and C
    /// once each, no count reaches 2 and B, the set of the grade-5 piece, wins.
    /// </summary>
    string GetSetID(UserDB.WeaponSlot weaponSlot)
    {
        string finalSetID = string.Empty;

        string bestGradeSetID = string.Empty;					//면면마다 들고 있는 것 중 제일 Grade가 높은 것
        string bestTierSetID = string.Empty;						//면면마다 들고 있는 것 중 제일 Tier가 높은 것

        int bestGradeNum = 0;

        int bestTier = 0;
        int bestTierNum = 0;

        Dictionary<string, int> setList = new Dictionary<string, int> ();

        UserDB.WeaponSlotData attack = weaponSlot.GetEquipWeaponData(WeaponSlotType.Attack);
        if(attack != null && attack.weaponInfo.IsSet())
        {
            // The attack slot is checked first, so its set ID can be added without a containment
            // test.
            setList.Add(attack.weaponInfo.set_id, 1 );

            if(attack.weaponInfo.grade > bestGradeNum)
            {
                bestGradeNum = attack.weaponInfo.grade;
                bestGradeSetID = attack.weaponInfo.set_id;
            }

            if(attack.weaponInfo.tier > bestTierNum)
            {
                bestTierNum = attack.weaponInfo.tier;
                bestTierSetID = attack.weaponInfo.set_id;
            }
        }
        
        UserDB.WeaponSlotData defense = weaponSlot.GetEquipWeaponData(WeaponSlotType.Defense);
        if(defense != null && defense.weaponInfo.IsSet())
        {
            if(setList.ContainsKey(defense.weaponInfo.set_id))
                setList[defense.weaponInfo.set_id] ++;
            else
                setList.Add(defense.weaponInfo.set_id, 1 );

            if(defense.weaponInfo.grade > bestGradeNum)
            {
                bestGradeNum = defense.weaponInfo.grade;
                bestGradeSetID = defense.weaponInfo.set_id;
            }

            if(defense.weaponInfo.tier > bestTierNum)
            {
                bestTierNum = defense.weaponInfo.tier;
                bestTierSetID = defense.weaponInfo.set_id;
            }
        }

        UserDB.WeaponSlotData accessory = weaponSlot.GetEquipWeaponData(WeaponSlotType.Accessory);
        if(accessory != null && accessory.weaponInfo.IsSet())
        {
            if(setList.ContainsKey(accessory.weaponInfo.set_id))
                setList[accessory.weaponInfo.set_id] ++;
            else
                setList.Add(accessory.weaponInfo.set_id, 1 );

            if(accessory.weaponInfo.grade > bestGradeNum)
            {
                bestGradeNum = accessory.weaponInfo.grade;
                bestGradeSetID = accessory.weaponInfo.set_id;
            }

            if(accessory.weaponInfo.tier > bestTierNum)
            {
                bestTierNum = accessory.weaponInfo.tier;
                bestTierSetID = accessory.weaponInfo.set_id;
            }
        }

        // With three slots at most one set can reach a count of 2; the strict comparison keeps the
        // first set found with the highest count.
        foreach( var set in setList )
        {
            if(set.Value > bestTier)
            {
                bestTier = set.Value;
                finalSetID = set.Key;
            }
        }

        if(bestTier >= 2) 
            return finalSetID;

        // Without a pair, the highest grade decides; the tier pick is used only when no counted
        // piece has a grade above 0, and it is empty when no piece was counted.
        if(bestGradeNum > 0) 
            return bestGradeSetID;

        return bestTierSetID;
    }

    /// <summary>
    /// Opens the set panel for the last stored set ID, or with "0" when none has been stored.
    /// </summary>
    void OnDetail()
    {
        if(selectSetID != string.Empty)
            WeaponSetAndExclusivePanel.Show(selectSetID, null);
        else
            WeaponSetAndExclusivePanel.Show("0", null);
    }
}
