/*
 * Rebuilds the invite grid from a friend list. It replaces old rows, adds at most 500, then
 * repositions the grid and refreshes the panel.
 */
using UnityEngine;
using System.Collections.Generic;


public class KakaoInviteListPanel : MonoBehaviour 
{
	public KakaoInviteGridView gridView;

	public void UpdateKakaoInviteList(List<UserDB.KakaoFriendInfo> friends)
	{
		gridView.Clear();

		CommonTools.Log( "UpdateKakaoInviteList count:" + friends.Count );
		int count = 0;
		foreach (UserDB.KakaoFriendInfo item in friends)
		{
			gridView.addGridItem( item );

			count++;
			// Stops after the 500th row, so later friends get no row.
			if(count >= 500)
				break;
		}

		gridView.GetComponent<UIGrid>().Reposition();
		GetComponent<UIPanel>().Refresh();
	}	
}
