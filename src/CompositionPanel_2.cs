/*
 * Manages the fusion screen's four character slots: the target, the main material, and two extra
 * slots (targetAddSlot, materialAddSlot). Slots are tracked by owned-character serials, where 0 or
 * less means empty. OnUnitItemClick routes a clicked inventory character into a slot and moves it
 * out of the inventory, returning any displaced character. GetFusionCharacterList reports the four
 * serials for the fusion request.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompositionPanel_2 : MonoBehaviour
{
    public UISprite targetClassIcon;
    public UILabel targetName;
    public UILabel targetStrengthGrade;
    public GameObject targetGrade;

    public GameObject targetSprite;
    /// <summary>
    /// Serial of the character in the target slot, set by SetTargetCharacter.
    /// </summary>
    public long targetSrl;

    public UISprite materialClassIcon;
    public UILabel materialName;
    public UILabel materialStrengthGrade;
    public GameObject materialGrade;

    public GameObject materialSprite;
    /// <summary>
    /// Serial of the main material character; 0 means the slot is empty.
    /// </summary>
    public long materialSrl;

    public CompositionuUnit targetAddSlot;
    public CompositionuUnit materialAddSlot;

    #region UNTIY_METHODS
    /// <summary>
    /// The material slot starts empty. The target slot is not cleared here and waits for
    /// SetTargetCharacter.
    /// </summary>
    void Start()
    {
        ClearMaterialCharacter();
    }
    #endregion


    #region PUBLIC_CLEAR_METHODS
    /// <summary>
    /// Hides the material sprite, icon and grade, blanks its labels and resets materialSrl to 0.
    /// The material add slot is left as it is.
    /// </summary>
    public void ClearMaterialCharacter()
    {
        materialSprite.SetActive(false);
        materialName.text = string.Empty;
        materialClassIcon.gameObject.SetActive(false);
        materialStrengthGrade.text = string.Empty;
        materialGrade.gameObject.SetActive(false);

        materialSrl = 0;
    }
    #endregion


    #region PUBLIC_SET_METHODS_WITH_PARAM
    /**
    *@brief 합성을 통해서 획득되는 타겟 캐릭터 정보 표기
    */
    public void SetTargetCharacter(long characterSrl)
    {
        // An unknown serial returns early and leaves the current target display and targetSrl
        // unchanged.
        var character = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        if (character == null)
            return;

        targetSrl = characterSrl;
        tk2dAnimatedSprite sprite = targetSprite.GetComponent<tk2dAnimatedSprite>();
        // The prefab depends on the strength grade. Its animation and colour are copied onto the
        // existing sprite instead of instantiating it.
        var prefab = AssetBundleManager.instance.LoadCharacterAsset(character.characterInfo.GetCharacterPrefabName(character.strengthGrade));
        sprite.anim = prefab.GetComponent<tk2dAnimatedSprite>().anim;
        sprite.color = prefab.GetComponent<tk2dAnimatedSprite>().color;
        sprite.Play("idle");
        targetName.text = character.characterInfo.name;
        ClassGrade classGrade = targetGrade.GetComponent<ClassGrade>();
        classGrade.UpdateGrade(character.characterInfo.grade);

        targetClassIcon.spriteName = "Unit_CharacInfo_ClassIcon_" + (int)character.characterInfo.classType;
        // Always shows "+N", including "+0".
        targetStrengthGrade.text = string.Format("+{0}", character.strengthGrade);
    }

    /**
    *@brief 합성을 재료로 넣을 캐릭터 정보
    */
    public void SetMaterialCharacter(long characterSrl)
    {
        var character = UserDB.instance.GetUserOwnedCharacter(characterSrl);
        // An unknown serial changes nothing, so the slot stays hidden or keeps its previous
        // character.
        if (character == null)
            return;
        
        materialSrl = characterSrl;
        // These widgets are re-shown because ClearMaterialCharacter hides them.
        materialSprite.SetActive(true);
        materialClassIcon.gameObject.SetActive(true);
        materialGrade.gameObject.SetActive(true);
        tk2dAnimatedSprite sprite = materialSprite.GetComponent<tk2dAnimatedSprite>();
        var prefab = AssetBundleManager.instance.LoadCharacterAsset(character.characterInfo.GetCharacterPrefabName(character.strengthGrade));
        sprite.anim = prefab.GetComponent<tk2dAnimatedSprite>().anim;
        sprite.color = prefab.GetComponent<tk2dAnimatedSprite>().color;
        sprite.Play("idle");
        materialName.text = character.characterInfo.name;
        ClassGrade classGrade = materialGrade.GetComponent<ClassGrade>();
        classGrade.UpdateGrade(character.characterInfo.grade);

        materialClassIcon.spriteName = "Unit_CharacInfo_ClassIcon_" + (int)character.characterInfo.classType;
        materialStrengthGrade.text = string.Format("+{0}", character.strengthGrade);
    }

    /**
    *@brief 타겟 캐릭터 슬롯에 캐릭터 추가
    */
    public void SetTargetAddCharacter(long characterSrl)
    {
        targetAddSlot.SetItem(characterSrl);
    }

    /**
    *@brief 재료 추가 슬롯에 캐릭터 추가
    */
    public void SetMaterialAddCharacter(long characterSrl)
    {
        materialAddSlot.SetItem(characterSrl);
    }

    /// <summary>
    /// Returns false only when the clicked entry has no serial or there is no target. Otherwise it
    /// returns true, even when no slot accepted the character.
    /// </summary>
    public bool OnUnitItemClick(UserDB.UserOwnedCharacter targetCharacter, UnitInventory.ItemData itemData, UnitInventory unitInven)
    {
        if (itemData.characterSerial <= 0 || targetCharacter == null)
            return false;

        long itemCharacterSrl = itemData.characterSerial;
        UserDB.UserOwnedCharacter itemcharacter = UserDB.instance.GetUserOwnedCharacter(itemCharacterSrl);

        // A grade 4 character at strength 5 always becomes the main material. The previous
        // material goes back to the inventory. A character in the material add slot is also
        // returned and removed if its class differs from the new material's class.
        if (itemcharacter.characterInfo.grade == 4 && itemcharacter.strengthGrade == 5)
        {
            if (materialSrl > 0)
                unitInven.AddItem(materialSrl);
            if (materialAddSlot.objectserial > 0)
            {
                UserDB.UserOwnedCharacter addMaterial = UserDB.instance.GetUserOwnedCharacter(materialAddSlot.objectserial);
                if (itemcharacter.characterInfo.classType != addMaterial.characterInfo.classType)
                {
                    unitInven.AddItem(materialAddSlot.objectserial);
                    materialAddSlot.RemoveItem();
                }
            }
            SetMaterialCharacter(itemCharacterSrl);

            unitInven.RemoveItem(itemCharacterSrl);
            unitInven.Refresh(false);
        }
        else if (itemcharacter.strengthGrade == 5)
        {
            if (itemcharacter.characterInfo.classType == targetCharacter.characterInfo.classType &&
                targetAddSlot.objectserial <= 0)
            {
                SetTargetAddCharacter(itemCharacterSrl);
                unitInven.RemoveItem(itemCharacterSrl);
                unitInven.Refresh(false);
            }
            else if (materialSrl > 0)
            {
                UserDB.UserOwnedCharacter materialCharcter = UserDB.instance.GetUserOwnedCharacter(materialSrl);
                if (itemcharacter.characterInfo.classType == materialCharcter.characterInfo.classType)
                {
                    if (materialAddSlot.objectserial > 0)
                        unitInven.AddItem(materialAddSlot.objectserial);
                    SetMaterialAddCharacter(itemCharacterSrl);

                    unitInven.RemoveItem(itemCharacterSrl);
                    unitInven.Refresh(false);
                }
            }
        }
        // Characters below strength 5 fall through both branches and are ignored, yet the call
        // still returns true.
        return true;
    }
    #endregion


    #region PUBLIC_GET_METHODS
    /// <summary>
    /// The order is always target, material, target add, material add. Empty slots appear as 0 or
    /// less rather than being omitted.
    /// </summary>
    public List<long> GetFusionCharacterList()
    {
        var fusionCharacterList = new List<long>();
        fusionCharacterList.Add(targetSrl);
        fusionCharacterList.Add(materialSrl);

        fusionCharacterList.Add(targetAddSlot.objectserial);
        fusionCharacterList.Add(materialAddSlot.objectserial);

        return fusionCharacterList;
    }
    #endregion


    #region OnClick_HANDLER
    void OnClickHelp()
    {
        // Opens a large OK-only message box with left-aligned help text.
        CommonTools.MessageBoxBig(Localization.instance.Get("FUSION_HELP_MSG"), UIPopupType.OK, UIWidget.Pivot.Left, null, null, null, false);
    }
    #endregion

}
