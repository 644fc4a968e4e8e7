/*
 * Shows one unit from a UnitInventory as a clickable slot and keeps a two-way link with the
 * ItemData it shows. SetItemData stores the data, points the data's ui back at this item, and
 * redraws the position, name, marks and UnitSlot. Clicks are passed to the inventory set through
 * SetInventory. Selection lives in the ItemData, so the toggle methods change the data and then
 * redraw only the selection mark.
 */
using UnityEngine;

public class UnitInvenItem : MonoBehaviour
{
    public GameObject arrangedMark;
    public GameObject selectedMark;
    public GameObject newMark;
    public GameObject expMaterialMark;
    public UnitSlot unitSlot;

    private UnitInventory mInventory;
    private UnitInventory.ItemData mItemData;
    private bool mVisible = false;

    public static GameObject prefab
    {
        get
        { 
            return Resources.Load("Prefabs/UnitInvenItem") as GameObject;
        }
    }

    /// <summary>
    /// When no data is bound, the numeric properties return -1, classType returns
    /// CharacterClass.All, and the flags return false.
    /// </summary>
    public long characterSrl
    {
        get { return (mItemData == null) ? -1 : mItemData.characterSerial; }
    }
    public int strengthGrade
    {
        get { return (mItemData == null) ? -1 : mItemData.strengthGrade; }
    }
    public int level
    {
        get { return (mItemData == null) ? -1 : mItemData.level; }
    }
    public int grade
    {
        get { return (mItemData == null) ? -1 : mItemData.grade; }
    }
    public CharacterClass classType
    {
        get { return (mItemData == null) ? CharacterClass.All : mItemData.classType; }
    }
    public bool selected
    {
        get
        {
            return (mItemData == null) ? false : mItemData.selected;
        }

        // Only the toggle methods below write this. When no data is bound, the write is dropped
        // and selected keeps reading false.
        private set
        {
            if (mItemData != null)
                mItemData.selected = value;
        }
    }

    public bool IsArranged
    {
        get { return (mItemData == null) ? false : mItemData.isArranged; }
    }
        
    public bool IsActiveArranged
    {
        get { return (mItemData == null) ? false : mItemData.isActiveArranged; }
    }

    public UnitInventory.ItemData ItemData
    { 
        get { return mItemData; } 
    }

    /// <summary>
    /// This reads character.characterInfo directly, because SetItemData only keeps data whose
    /// character and characterInfo are non-null.
    /// </summary>
    bool IsExpMaterialRace
    {
        get { return mItemData != null && mItemData.character.characterInfo.race == CharacterRace.ExpMaterial; }
    }

    Transform _cachedXform;
    Transform chchedXform
    {
        get 
        { 
            if (_cachedXform == null)
                _cachedXform = transform;
            return _cachedXform; 
        }
    }

    void Awake()
    {
        UIEventListener listener = UIEventListener.Get(gameObject);
        listener.onClick += OnItemClicked;
    }

    void OnItemClicked(GameObject sender)
    {
        if (mInventory != null)
            mInventory.OnUnitItemClicked(ItemData);
    }

    public void SetInventory(UnitInventory inven)
    {
        mInventory = inven;
    }

    public void Invalidate()
    {
        mItemData = null;
    }

    public void SetItemData(UnitInventory.ItemData itemData)
    {
        // Clears the back-reference of the data shown before, so replaced data no longer points at
        // this item, even when the new data is null.
        if (mItemData != null && mItemData != itemData)
        {
            mItemData.ui = null;
        }

        mItemData = itemData;
        // Incomplete data is dropped: mItemData becomes null and the new data's ui is never set.
        if (itemData == null || itemData.character == null || itemData.character.characterInfo == null)
        {
            Invalidate();
            return;
        }

        mItemData.ui = this;

        {
            Vector2 v = itemData.localPosition;
            chchedXform.localPosition = new Vector3(v.x, v.y, 0);
        }

        name = itemData.characterSerial.ToString();

        SetArranged(IsArranged);
        EnableSelectedMark(selected);

        // The exp-material mark shows only in the scene named UnitTrainingScene, and only for
        // ExpMaterial-race characters.
        bool isExpMaterialrace = Application.loadedLevelName == "UnitTrainingScene" && IsExpMaterialRace;
        SetExpMaterialRace(isExpMaterialrace, strengthGrade);

        var isNewChracter = UserDB.instance.IsNewCharacter(itemData.characterSerial);
        SetNewMark(isNewChracter);
	
        unitSlot.SetCharacter(itemData.character);
    }


    public void SetVisible(bool value)
    {
        // mVisible starts false, so a first SetVisible(false) returns here and leaves the widgets
        // as they are.
        if (mVisible == value)
            return;

        mVisible = value;
        // GetComponentsInChildren skips widgets under inactive GameObjects, so marks that are
        // hidden now keep their own enabled state.
        var widgets = GetComponentsInChildren<UIWidget>();
        foreach (var widget in widgets)
        {
            widget.enabled = mVisible;
        }
    }
    void SetNewMark(bool isNewChracter)
    {
        newMark.SetActive(isNewChracter);
    }

    public void EnableSelectedMark(bool sel)
    {
        selectedMark.gameObject.SetActive(sel);
    }

    public void SetArranged(bool isArranged)
    {
        arrangedMark.SetActive(isArranged);

        // The label colour tells active from inactive arrangement; it is left alone while the mark
        // is hidden.
        if (isArranged)
        {
            if (IsActiveArranged == false)
            {
                arrangedMark.transform.Find("label").GetComponent<UILabel>().color = new Color32(225, 85, 40, 255);
            }
            else
            {
                arrangedMark.transform.Find("label").GetComponent<UILabel>().color = new Color32(225, 250, 25, 255);       
            }
        }
    }
    
    public void SetExpMaterialRace(bool isExpMaterialRace, int strengthGrade)
    {
        expMaterialMark.SetActive(isExpMaterialRace);
        if (isExpMaterialRace)
        {
            // A strength grade above 0 shows slot0. A grade of 0 or below, including the -1
            // sentinel, shows slot2.
            bool exp0 = strengthGrade > 0;
            expMaterialMark.transform.FindChild("slot0").gameObject.SetActive(exp0);
            expMaterialMark.transform.FindChild("slot2").gameObject.SetActive(exp0 == false);
        }
    }

    public void Refresh()
    {
        // Re-applies the bound data. After Invalidate this passes null, so the item stays empty.
        SetItemData(mItemData);
    }

    public void _onToggleSelected()
    {
        // When no data is bound the setter ignores the write, so the mark is turned off rather
        // than toggled.
        selected = !selected;
        EnableSelectedMark(selected);
    }

    public void _onSetSelectedForce(bool sel)
    {
        selected = sel;
        EnableSelectedMark(selected);
    }
}
