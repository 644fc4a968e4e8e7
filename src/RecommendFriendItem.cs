/*
 * One recommended friend. SetInfo shows the name, level and leader character. The request button
 * sends a friend request for that name. On error, or once the result popup closes, the entry is
 * dropped from UserDB's recommendations and its row destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecommendFriendItem : MonoBehaviour 
{
	public UILabel uiName;
	public UILabel uiLevel;
	public UnitDisplaySlot unitSlot;

	private UserDB.RecommendFrindInfo friendInfo;

	#region Public Method

	public void SetInfo( UserDB.RecommendFrindInfo friend) 
	{
		friendInfo = friend;
		uiName.text = friend.name;
		uiLevel.text = friend.level.ToString();

		unitSlot.SetCharacter(friend.leaderCharacter, UnitDisplaySlot.Option.Strength);
	}

	#endregion

	#region Private Methods

	void OnRequestButton() 
	{
		StartCoroutine(NetworkManager.instance.RequestFriendRequest(UserDB.instance.nick, friendInfo.name, OnAddFriendResult));
	}
	
	void OnAddFriendResult(Dictionary<string, object> result, string error)
	{
		// On error the row is removed at once, with no popup.
		if (!string.IsNullOrEmpty(error))
		{
			OnUpdateRecommendList();
			return;
		}

		// A non-empty FRIEND name in the reply picks the first message; an empty one picks the
		// second, using this row's name. Closing either popup removes the row.
		string friendName = result["FRIEND"].ToString();
		if (friendName != string.Empty)
		{
			CommonTools.MessageBox( string.Format( Localization.instance.Get("RECOMMENDITEM_MSG01"), friendName ), UIPopupType.OK, OnUpdateRecommendList);			
		}
		else
		{
			CommonTools.MessageBox( string.Format( Localization.instance.Get("RECOMMENDITEM_MSG02"), friendInfo.name ) , UIPopupType.OK, OnUpdateRecommendList);
		}
	}

	/// <summary>
	/// The default state lets this run both as a popup callback and as a direct call.
	/// </summary>
	void OnUpdateRecommendList(UIPopupState state = UIPopupState.SUBMIT) 
	{
		UserDB.instance.RemoveRecommendFriend( friendInfo.gsn );

		// DeleteFriend runs only when the parent holds a RecommendFriendGridView.
		RecommendFriendGridView parentGrid = transform.parent.GetComponent<RecommendFriendGridView>();
		if(parentGrid)
			parentGrid.DeleteFriend(this.gameObject);
	}

	#endregion
}
