/*
 * Drives the soul stone screen. Start loads the background, marks the selected class among six
 * class slots, fills the item list on the next frame, and starts the active conditional tutorial
 * if there is one. SelectClassSlot, called by a slot, stores the new class, re-initializes every
 * slot and rebuilds the list for that class.
 */
using System.Collections;
using UnityEngine;

public class SoulStone : MonoBehaviour
{
    public CharacterClass selectClass;
    public GameObject SoulstonePanel;
    public SoulStoneListView itemListview;
    public UITexture bg;

    void Start()
    {
        bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

        UpdateClassButton();
        StartCoroutine(ShowList());

        if (ConditionalTutorialController.IsActive())
        {
            int currentTutorial = ConditionalTutorialController.inst.GetEnableTutorialID();
            ConditionalTutorialController.inst.StartTutorial(currentTutorial);
        }
    }

    public IEnumerator ShowList()
    {
        // Waits one frame, so the list is filled after Start rather than during it.
        yield return null;
        UpdateSoulstoneItem();
    }

    void UpdateClassButton()
    {
        // The slots are found by path suffixes 0 to 5; each one is initialized and highlighted
        // only if its class matches selectClass.
        for (int idx = 0; idx < 6; ++idx)
        {
            string path = "Panel/ClassPanel/List/SoulStoneClassSlot_" + idx.ToString();
            SoulStoneClassSlot item = SoulstonePanel.transform.Find(path).GetComponent<SoulStoneClassSlot>();
            item.Init(this);
            item.SelectClass(item.classType == selectClass);
        }
    }

    void UpdateSoulstoneItem()
    {
        itemListview.UpdateList(selectClass);
    }

    public void SelectClassSlot(CharacterClass classType)
    {
        selectClass = classType;
        UpdateClassButton();
        UpdateSoulstoneItem();
    }

    public GameObject GetClassPanelList()
    {
        // Returns null when the list path is absent.
        Transform obj = SoulstonePanel.transform.Find("Panel/ClassPanel/List");
        if (null == obj)
            return null;
        return obj.gameObject;
    }
}
