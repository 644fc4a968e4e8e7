/*
 * Builds the free-reward panel. Awake adds one grid slot per configured reward, repositions the
 * grid, and starts a once-per-second check that enables the receive-all button while any slot
 * reports Receivable. Receive-all sends the OnRequestFreeRewardAll message to each grid child
 * whose receive button is enabled. Closing invokes closeDelegate before destroying the panel, and
 * OnEnable and OnDisable register the panel with UIPopupTracker.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class MainmenuRewardPenel : MonoBehaviour 
{
	public delegate void PanelCloseDelegate();
	
    public MainmenuRewardGridView gridView;
    public GameObject rcvAllBtn = null;

	void OnEnable() {
		UIPopupTracker.OnAddPopup(gameObject);
	}

	void OnDisable() {
		UIPopupTracker.OnExitPopup(gameObject);
	}

    void Awake()
    {
        InitItem();
        Refresh();
        // The coroutine is started by name, so StopCoroutine can stop it with the same string.
        StartCoroutine("RefreshRcvAllBtn");
    }

    IEnumerator RefreshRcvAllBtn()
    {
        while (true)
        {
            bool bActive = false;
            var slotList = GetComponentsInChildren<MainmenuRewardSlot>();
            foreach (var slot in slotList)
            {
                // The results are ORed across slots, so one receivable slot is enough to enable
                // the button.
                bActive = bActive || slot.Receivable();
            }
            rcvAllBtn.GetComponent<UIImageButton>().isEnabled = bActive;
            yield return new WaitForSeconds(1);
        }
    }

    public PanelCloseDelegate closeDelegate
    {
        get;
        set;
    }

    public void InitItem()
	{
		List<GameDB.FreeRewardInfo> list = GameDB.instance.GetFreeRewardList();
		foreach (var item in list)
		{
            // Enum.Parse throws if a reward key does not match a MainmenuRewardType name exactly.
            MainmenuRewardSlot.MainmenuRewardType type = 
                (MainmenuRewardSlot.MainmenuRewardType)Enum.Parse(typeof(MainmenuRewardSlot.MainmenuRewardType), item.key);

            bool bAppend = true;
            switch (type)
            {
                case MainmenuRewardSlot.MainmenuRewardType.reward_quickbattle_ticket:
                    // A VIP reward is listed only when the user's VIP level info has a count of
                    // zero or more. A negative value hides the slot, while zero still shows it,
                    // and the slot then displays the VIP guide.
                    bAppend = UserDB.instance.vipLevelInfo.reward_quickbattle_ticket >= 0;
                    break;
                case MainmenuRewardSlot.MainmenuRewardType.reward_resurrection:
                    bAppend = UserDB.instance.vipLevelInfo.reward_resurrection >= 0;
                    break;
                default:
                    bAppend = true;
                    break;
            }

            if (bAppend)
            {
                gridView.addGridItem(type);
            }
		}
	}
	
	public void Refresh()
	{
		gridView.GetComponent<UIGrid>().Reposition();
	}
	
	public void OnCloseMainmenuRewardPenel()
	{
		if (closeDelegate != null)
		{ 
			closeDelegate();
		}
		Destroy(gameObject);
	}

    public void OnRequestReceiveAll()
    {
        foreach (Transform slotObj in gridView.transform)
        {
            // Every direct child of the grid must carry a MainmenuRewardSlot; slots with a
            // disabled button are skipped.
            if (slotObj.GetComponent<MainmenuRewardSlot>().EnableRcvBtn())
            {
                slotObj.SendMessage("OnRequestFreeRewardAll", SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    bool IsVipReward(MainmenuRewardSlot.MainmenuRewardType type)
    {
        switch(type)
        {
            case MainmenuRewardSlot.MainmenuRewardType.freeAP:
            case MainmenuRewardSlot.MainmenuRewardType.freeCrystal:
                return false;

            case MainmenuRewardSlot.MainmenuRewardType.reward_quickbattle_ticket:
            case MainmenuRewardSlot.MainmenuRewardType.reward_resurrection:
                return true;

            default:
                CommonTools.LogError("Undefined MainmenuRewardType : " + type.ToString());
                break;
        }
        return false;
    }
}
