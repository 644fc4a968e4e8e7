/*
 * Shows the mercenary slot of the PVP war base and lets the player hire a first mercenary or
 * upgrade it with silver. Refresh reads the hired level from UserDB, where -1 gives the empty
 * slot, and switches between a build button and a character view filled from that level's GameDB
 * entry. A click opens a confirm popup for the next level. On confirmation,
 * OnMercenaryUpgradeMessageBoxResult checks silver and sends the request. OnMercenaryNetworkResult
 * then writes the new level and the charged silver into UserDB and calls Refresh again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PVPWarMecenary : MonoBehaviour
{
    public UIAnimationCharacter characterAni;
    public GameObject buildButton; 
    public GameObject simpleInfoUI;
    public UISprite buildLockIcon;
    public ClassGrade classGrade;
    public UISprite classIconSprite;
    public UILabel strengthGradeLabel;
    public UILabel levelLabel;
    public UILabel characterNameLabel;
    public GameObject tip;
    public GameObject emptyIcon;
    /// <summary>
    /// True only while the slot is empty and the tax storage level is below what entry 0 requires;
    /// Refresh sets it false whenever a mercenary is hired.
    /// </summary>
    public bool buildLock
    {
        get;
        private set;
    }
    public Transform buildButtonLabel;

    public void Initialize()
    {
        Refresh();
    }

    public void Refresh()
    {
        int mercenaryLevel = UserDB.instance.pvpWarBuildingInfo.mercenary;

        // -1 is the empty state, so the slot is judged against entry 0, the first mercenary that
        // can be hired.
        if (mercenaryLevel == -1)
        {
            simpleInfoUI.SetActive(false);
            buildButton.SetActive(true);

            GameDB.PVPMercenary mercenary = GameDB.instance.GetPVPMercenaryInfo(0);
            characterAni.gameObject.SetActive(false);
            emptyIcon.SetActive(true);
            // With the collider off, the empty slot takes no collider hits such as clicks.
            GetComponent<Collider>().enabled = false;

            //구역청으로 mercenary 고용할수있는지검사.
            if(UserDB.instance.pvpWarBuildingInfo.tax_storage_level < mercenary.unlock_tax_storage_level)
            {
                buildLock = true;
            }
            else
            {
                buildLock = false;
            }

            // The lock icon follows buildLock; for example, tax storage level 1 against an unlock
            // level of 2 shows it.
            buildLockIcon.gameObject.SetActive(buildLock);

            //init label position
            if(!buildLock){
                // With the lock icon hidden, the button label's x is set back to 0 while its y and
                // z are kept.
                Vector3 pos = buildButtonLabel.localPosition;
                pos.x = 0;
                buildButtonLabel.localPosition = pos;
            }
        }
        else
        {
            simpleInfoUI.SetActive(true);
            buildButton.SetActive(false);
            emptyIcon.SetActive(false);

            // The hired level's entry supplies the character id, strength grade and level shown
            // here; the name, class icon and grade come from that character's own GameDB info.
            GameDB.PVPMercenary mercenary = GameDB.instance.GetPVPMercenaryInfo(mercenaryLevel);
            characterAni.gameObject.SetActive(true);
            characterAni.SetCharacter(mercenary.character_id, mercenary.character_strength_grade, 0.55f);
            GetComponent<Collider>().enabled = true;
            buildLock = false;


            GameDB.CharacterInfo info = GameDB.instance.GetCharacterInfo(mercenary.character_id);
            levelLabel.text  = "Lv " + mercenary.character_level.ToString();
            strengthGradeLabel.text = string.Format("+{0}", mercenary.character_strength_grade);
            characterNameLabel.text = info.name;
            classIconSprite.spriteName = info.GetClassIcon(false);
            classGrade.UpdateGrade(info.grade);
            
            

            //init label position
            if (!buildLock) {
                Vector3 pos = buildButtonLabel.localPosition;
                pos.x = 0;
                buildButtonLabel.localPosition = pos;
            }
        }
    }

    private void OnUpgradeButtonClick()
    {
        // Compares the current level's entry with the next one; with no mercenary hired (-1), the
        // next one is entry 0.
        GameDB.PVPMercenary current = GameDB.instance.GetPVPMercenaryInfo(UserDB.instance.pvpWarBuildingInfo.mercenary);
        GameDB.PVPMercenary next = GameDB.instance.GetPVPMercenaryInfo(UserDB.instance.pvpWarBuildingInfo.mercenary + 1);

        // No entry above the current level means the top level is reached, so only a message is
        // shown.
        if (next == null)
        {
            CommonTools.MessageBox(Localization.instance.Get("PVPWAR_UPGRADE_ALREADY_MAX_LEVEL"));
            return;
        }

        if (UserDB.instance.pvpWarBuildingInfo.tax_storage_level < next.unlock_tax_storage_level)
        {
            // The required tax storage level is shown plus one; for example, a stored 2 appears as
            // 3.
            CommonTools.MessageBox(string.Format(Localization.instance.Get("PVPWAR_UPGRADE_LIMIT_LEVEL"), next.unlock_tax_storage_level + 1));
            return;
        }

        // Without a current entry, one full-size preview of the next character goes into the
        // arrange popup; otherwise two small previews, before and after, go into the upgrade
        // popup.
        if (current == null)
        {
            //mercenary를 처음 구입할때.
            GameObject prefab = (GameObject)Resources.Load("Prefabs/CharacterSimpleInfoPrefab");
            GameObject characterSimpleInfo = (GameObject)GameObject.Instantiate(prefab) as GameObject;
            characterSimpleInfo.GetComponent<CharacterSimpleInfoPrefab>().SetCharacter(next.character_id, next.character_strength_grade, next.character_level);
            
            PVPWarArrangeConfirmUI confirmPopup = (PVPWarArrangeConfirmUI) PVPWarArrangeConfirmUI.Show(next.upgrade_cost,
                characterSimpleInfo, OnMercenaryUpgradeMessageBoxResult);
            
            confirmPopup.msgLabel.text = Localization.instance.Get("PVPWAR_GET_MECENARY_CONFIRM_MSG");
            confirmPopup.titleLabel.text = Localization.instance.Get("PVPWAR_GET_MECENARY_TITLE_LABEL");
        }
        else
        {
            // next 메카를 구입할때. 
            GameObject prefabBefore = (GameObject)Resources.Load("Prefabs/CharacterSimpleInfoPrefabSmall");
            GameObject characterSimpleInfoBefore = (GameObject)GameObject.Instantiate(prefabBefore) as GameObject;
            characterSimpleInfoBefore.GetComponent<CharacterSimpleInfoPrefab>()
                .SetCharacter(current.character_id, current.character_strength_grade, current.character_level);

            GameObject characterSimpleInfoAfter = (GameObject)GameObject.Instantiate(prefabBefore) as GameObject;
            characterSimpleInfoAfter.GetComponent<CharacterSimpleInfoPrefab>()
                .SetCharacter(next.character_id, next.character_strength_grade, next.character_level);

            PVPWarUpgradeConfirmUI.Show(next.upgrade_cost, characterSimpleInfoBefore, characterSimpleInfoAfter, OnMercenaryUpgradeMessageBoxResult, null);
        }
    }

    private void OnMercenaryUpgradeMessageBoxResult(params System.Object[] args)
    {
        // The callback treats its first argument as the cost and only checks for enough silver;
        // silver is deducted after the server answers.
        int cost = Convert.ToInt32(args[0]);
        if (CommonTools.CheckMoney(MoneyType.Silver, cost))
        {
            StartCoroutine(NetworkManager.instance.RequestPVPWarUpgradeMercenary(
                new NetworkManager.ResultHandler(this.OnMercenaryNetworkResult)));
        }
    }

    private void OnMercenaryNetworkResult(Dictionary<string, System.Object> result, string error)
    {
        if (!string.IsNullOrEmpty(error))
            return;

        // The new level and the charged silver come from the server's answer, and Refresh redraws
        // the slot from them.
        UserDB.instance.pvpWarBuildingInfo.mercenary = Convert.ToInt32(result["MERCENARY"]);
        UserDB.instance.silver -= Convert.ToInt32(result["SILVER_COST"]);
        Refresh();
        CommonTools.MessageBox(Localization.instance.Get("PVPWAR_UPGRADE_COMPLETE"));
    }

    public void OnLockClick()
    {
        // Looks up the next level, which for an empty slot is entry 0, the same entry Refresh
        // checks; the level is shown plus one.
        GameDB.PVPMercenary mercenary = GameDB.instance.GetPVPMercenaryInfo(UserDB.instance.pvpWarBuildingInfo.mercenary + 1);
        CommonTools.MessageBox(string.Format(Localization.instance.Get("PVPWAR_GET_MECENARY_LIMIT_LEVEL"), mercenary.unlock_tax_storage_level + 1));
    }
}
