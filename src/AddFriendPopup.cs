/*
 * Shows a one-time yes/no popup that offers to send a friend request to an adventurer whose info
 * was stored under "AdventurerInfo" in MemPlayerPrefs. Show takes that stored info, removes it,
 * instantiates the popup prefab and passes control to _Show, which fills in the texts and a
 * preview item. Choosing yes sends the request through NetworkManager. Success or error then shows
 * a second message box, and dismissing it fires the end event. Choosing no fires the end event
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AddFriendPopup : UIPopup 
{
    private UserDB.RecommendFrindInfo friendInfo;

    [SerializeField]
    private GameObject friendItemRoot;

    [SerializeField]
    private GameObject friendItemPrefab;

    private CommonTools.SafeEvent onEndEvent = new CommonTools.SafeEvent();

    public static AddFriendPopup Show(System.Action onEndDelegate, Transform parentUI = null)
    {
        UserDB.RecommendFrindInfo   friendInfo = MemPlayerPrefs.instance.GetObject("AdventurerInfo") as UserDB.RecommendFrindInfo;
        // When no info is stored, the caller's end delegate runs at once and no popup is created,
        // so callers must handle a null return.
        if( friendInfo == null )
        {
            if( onEndDelegate != null )
                onEndDelegate();
            return null;
        }

        // Removing the key means the stored adventurer is offered only once; a later Show finds
        // nothing until the key is stored again.
        MemPlayerPrefs.instance.DeleteKey("AdventurerInfo");

        if (parentUI == null)
        {
            // Without a given parent, the popup goes under the camera of the first UIRoot in the
            // list.
            UIRoot uiRoot = UIRoot.list[0];
            Camera camera = uiRoot.GetComponentInChildren<Camera>();
            parentUI = camera.transform;
        }

        GameObject resource = Resources.Load("Prefabs/UI/Battle/AddFriendPopup") as GameObject;
        GameObject inst_obj = CommonTools.AddChild(parentUI.gameObject, resource, true);

        AddFriendPopup popup = inst_obj != null ? inst_obj.GetComponent<AddFriendPopup>() : null;
        if (popup == null)
        {
            return null;
        }

        popup._Show(friendInfo, onEndDelegate);
        return popup;
    }

    private void _Show(UserDB.RecommendFrindInfo friendInfo, System.Action onEndDelegate)
    {
        this.friendInfo = friendInfo;
        onEndEvent.handler += onEndDelegate;

        _messageBox.pivot = UIWidget.Pivot.Center;
        _messageBox.content.pivot = UIWidget.Pivot.Center;
        _messageBox.content.transform.localPosition = new Vector3(0, -97f, -4);

        mainText = Localization.LocalizeFormat("ADD_FRIEND_FOR_ADVENTURER_MSG", friendInfo.name);
        titleText = Localization.Localize("ADD_FRIEND_TITLE");

        SetClickDelegate(OnPopupClose);
        SetType(UIPopupType.YN);


        GameObject item = CommonTools.AddChild(friendItemRoot, friendItemPrefab, false);

        RentalFriendCharacterGridItem grid_item = item.GetComponent<RentalFriendCharacterGridItem>() as RentalFriendCharacterGridItem;
        grid_item.UpdateGridItem(friendInfo);
        // Disabling the item's collider keeps the preview from reacting to taps.
        grid_item.collider.enabled = false;

        GetComponent<UIPanel>().Refresh();
    }

    private void OnPopupClose(UIPopupState state)
    {
        switch (state)
        {
            case UIPopupState.SUBMIT:
                {
                    RequestAddFriend();
                }
                break;
            case UIPopupState.CANCEL:
            // Any state other than SUBMIT, not only CANCEL, closes without sending a request.
            default:
                {
                    Close();
                }
                break;
        }
    }

    private void RequestAddFriend()
    {
        StartCoroutine(NetworkManager.instance.RequestFriendRequest(
            UserDB.instance.nick,
            friendInfo.name,
            true,
            new NetworkManager.ResultHandler(OnRequestAddFriend)
            ));
    }

    private void OnRequestAddFriend(Dictionary<string, object> result, string error)
    {
        if (string.IsNullOrEmpty(error) == false)
        {
            // The error string must hold a numeric code; Convert.ToInt32 throws on anything else.
            int errorCode = Convert.ToInt32(error);
            CommonTools.GameErrorMessageBox(errorCode, OnNotifyAddFriend);
            return;
        }

        string status = result["FRIEND"].ToString();
        // An empty "FRIEND" value picks RECOMMENDITEM_MSG02 and any other value picks
        // RECOMMENDITEM_MSG01; both are formatted with the friend's name.
        string index = string.IsNullOrEmpty(status) ? "RECOMMENDITEM_MSG02" : "RECOMMENDITEM_MSG01";
        CommonTools.MessageBox(Localization.LocalizeFormat(index, friendInfo.name), UIPopupType.OK, OnNotifyAddFriend);
    }

    private void OnNotifyAddFriend(UIPopupState state)
    {
        Close();
    }

    private void Close()
    {
        // Only fires the end event, so whatever the delegate registered in _Show does is what ends
        // the popup.
        onEndEvent.Fire();
    }
}
