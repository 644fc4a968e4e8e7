/*
 * Appends recommended-friend rows from the random list UserDB returns for displayCount, without
 * clearing existing rows. Each row later removes itself through DeleteFriend.
 */
using UnityEngine;
using System.Collections.Generic;


public class RecommendFriendGridView : MonoBehaviour 
{
	public GameObject gridItemPrefab;
	public int displayCount = 6;


	#region Public Method

	public void UpdateRecommendFriendList()
	{
		List<UserDB.RecommendFrindInfo> recommendFriends = UserDB.instance.GetRandomRecommendFriendList( displayCount );
		// A null list leaves the grid untouched.
		if( recommendFriends == null )
			return ;

		foreach(UserDB.RecommendFrindInfo friend in recommendFriends )
		{
			// Entries whose leader has no character info are logged and skipped, so fewer rows
			// than the list holds can appear.
			if(friend.leaderCharacter.characterInfo == null)
			{
				CommonTools.LogError("RecommendFriend error >> friendName : " + friend.name + 
				                     ", characterID : " + friend.leaderCharacter.characterID );
				continue;
			}

			var go = CommonTools.AddChild(gameObject, gridItemPrefab);
			RecommendFriendItem item = go.GetComponent<RecommendFriendItem>();
			item.SetInfo( friend );
		}
		
		GetComponent<UIGrid>().Reposition();
	}

	public void DeleteFriend(GameObject friend)
	{
		NGUITools.Destroy(friend);
		gameObject.GetComponent<UIGrid>().Reposition();
	}

	#endregion

}
