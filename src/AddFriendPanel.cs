/*
 * Runs the add-friend flow. CurseFilter checks the typed name, RequestFindFriend looks it up, and
 * the user confirms in a yes/no popup. RequestFriendRequest then sends the friend request. Each
 * step passes control on through a callback. Each step reads addFriendName.text again, so the name
 * in the field at confirm time is the one that gets requested.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AddFriendPanel : MonoBehaviour 
{
    public UIInput addFriendName = null;
    public UIFont uiFont;

    void OnAddFriendButton()
    {
	    // An empty field does nothing: no popup and no request.
	    if (!string.IsNullOrEmpty(addFriendName.text))
	    {
            CurseFilter curseFilter = new CurseFilter(uiFont);  //주어진 폰트로
            bool Result = curseFilter.FilterCurse(addFriendName.text);

            if (Result == false)
            {
                CommonTools.MessageBox(Localization.instance.Get("CREATEUSER_PROHIBITED_WORD"), UIPopupType.OK, null, null, null);
                return;
            }
		    StartCoroutine(NetworkManager.instance.RequestFindFriend(addFriendName.text, OnFindFriend));
	    }

    }

    void OnFindFriend(Dictionary<string, object> result, string error)
	{
		// On an error, or an empty FRIEND value, the flow stops quietly, so the confirm popup
		// shows only when the server returned a name.
		if (!string.IsNullOrEmpty(error)) 
			return;
		
		string friend = Convert.ToString(result["FRIEND"]);
		if (string.IsNullOrEmpty(friend))
            return;

        CommonTools.MessageBox(string.Format(Localization.instance.Get("FIND_FRIEND"), friend), UIPopupType.YN, OnAddFriend);
	}

    void OnAddFriend(UIPopupState state)
    {
        if (state == UIPopupState.SUBMIT)
        {
            StartCoroutine(NetworkManager.instance.RequestFriendRequest(UserDB.instance.nick, addFriendName.text, OnAddFriendResult));
        }
    }

    void OnAddFriendResult(Dictionary<string, object> result, string error)
    {
        if (!string.IsNullOrEmpty(error)) 
			return;

        // A non-empty FRIEND selects message 01 and an empty one selects message 02; a colour tag
        // is put before the name.
        string strFriend = result["FRIEND"].ToString();
        if (strFriend != string.Empty)
        {
            CommonTools.MessageBox("[9B2837]" + addFriendName.text + Localization.instance.Get("FRIENDSCENE_MSG01"), UIPopupType.OK, null, null, null);
        }
        else
        {
            CommonTools.MessageBox("[9B2837]" + addFriendName.text + Localization.instance.Get("FRIENDSCENE_MSG02"), UIPopupType.OK, null, null, null);
        }
    }

}
