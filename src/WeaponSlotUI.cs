/*
 * Draws one weapon icon slot, either from equipped weapon data or from a weapon catalogue ID, and
 * hides the icon and grade when neither yields weapon info.
 */
using UnityEngine;

public class WeaponSlotUI : MonoBehaviour 
{
    public UITexture uiIcon;
    public UISprite uiFrame;
    public ClassGrade classGrade;
    public UISprite uiBG;

    public UserDB.WeaponSlotData weapon;
    

    public void UpdateSlotUI(UserDB.WeaponSlotData weapon)
    {
        // Stored before any check, so it holds the passed data even when that data is null or has
        // no weapon info.
        this.weapon = weapon;

        if(weapon != null)
        {
            GameDB.WeaponInfo weaponInfo = weapon.weaponInfo;
            if(weaponInfo == null)
            {
                DisplayUI(false);
                return;
            }
            DisplayUI(true);

            uiIcon.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(weaponInfo.img_name) as Texture;
            uiIcon.MakePixelPerfect();

            classGrade.UpdateGrade(weaponInfo.grade);
            // The background reflects the equipped weapon's strength grade; the ID overload below
            // has no such data and passes 0.
            uiBG.color = WeaponHelper.GetBGColor(weapon.strengthGrade);
        }
        else
        {
            DisplayUI(false);
        }
    }
    
    public void UpdateSlotUI(int weaponID)
    {
        // IDs of 0 or less count as an empty slot, with no lookup.
        if(weaponID <= 0)
        {
            DisplayUI(false);
            return;
        }
        
        GameDB.WeaponInfo weaponInfo = GameDB.instance.GetWeaponInfo(weaponID);
        if(weaponInfo == null)
        {
            DisplayUI(false);
            return;
        }
        DisplayUI(true);
        
        uiIcon.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset(weaponInfo.img_name) as Texture;
        uiIcon.MakePixelPerfect();
        
        classGrade.UpdateGrade(weaponInfo.grade);
        uiBG.color = WeaponHelper.GetBGColor(0);
    }



    void DisplayUI(bool flag)
    {
        uiIcon.enabled = flag;
        classGrade.gameObject.SetActive(flag);
        // Resets the background to white; the show paths call this before setting their own
        // background, so white remains only when the slot is hidden.
        uiBG.color = new Color32 (255, 255, 255, 255);
    }
}
