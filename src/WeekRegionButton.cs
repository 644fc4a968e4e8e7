/*
 * Sets up the weekly PvE entry button. Init reads its lock state from the MenuLock child, shows
 * either the Open child or disableButton, and sets the range of the New child's SimpleLock. Clicks
 * show a warning while the button is locked; otherwise they open the base list and show the
 * character.
 */
using UnityEngine;

/// <summary>
/// WeekPvE 오픈 버튼.
/// </summary>
public class WeekRegionButton : MonoBehaviour {

    private int _UIregionID = -1;

    public int GetRegionID()
    {
        return _UIregionID;
    }


    public UILabel label;
    public bool locked
    {
        get;
        set;
    } 

    public GameObject normalCharacter;
    public GameObject disableButton;

    public void Init(int UIregionID)
    {
        _UIregionID = UIregionID;
        GameDB.GamePvERegion regioninfo = GameDB.instance.GetPvERegion(_UIregionID);

        MenuLock lockmenu = this.gameObject.transform.Find("MenuLock").GetComponent<MenuLock>();
        locked = lockmenu.IsLock();

        label.text = regioninfo.name;

        gameObject.transform.Find("Open").gameObject.SetActive(!locked);
        disableButton.gameObject.SetActive(locked);

        SimpleLock simplelockmenu = this.gameObject.transform.Find("New").GetComponent<SimpleLock>();
        GameDB.UnlockMenuInfo unlockmenu = GameDB.instance.GetUnlockInfoByContentsCode("PvEWeekly");

        simplelockmenu.start = unlockmenu.pve_base_id;
        // The range starts at the base ID from the PvEWeekly unlock info and ends at a fixed
        // value.
        simplelockmenu.end = 4105;
    }

    void OnClick()
    {
        if (locked)
        {
            PvEManager.instance.ShowShortWarning(transform.position);
        }
        else
        {
            PvEManager.instance.ShowBaseList(_UIregionID, false);
            normalCharacter.SetActive(true);
        }
    }


}
