/*
 * Holds the invite rows. addGridItem instantiates a row from gridItemPrefab and fills it. Clear
 * destroys all rows, inactive ones included. Every frame, Update keeps active only the rows near
 * the visible part of the parent scroll panel.
 */
using UnityEngine;
using System;

public class KakaoInviteGridView : MonoBehaviour 
{
	public GameObject gridItemPrefab;

	#region Public Method

	public KakaoInviteGridItem addGridItem(UserDB.KakaoFriendInfo kakaoItem)
	{
		GameObject go = CommonTools.AddChild(gameObject, gridItemPrefab);
		var gridItem = go.GetComponent<KakaoInviteGridItem>();
		gridItem.SetInfo( kakaoItem );
		return gridItem;
	}

	public void Clear()
	{
		// true includes inactive rows, which Update may have hidden.
		KakaoInviteGridItem[] items = GetComponentsInChildren<KakaoInviteGridItem>(true);
		if( items != null )
		{
			CommonTools.Log( "KakaoInviteGridView Clear count:" + items.Length );
			foreach( KakaoInviteGridItem item in items )
				NGUITools.Destroy(item.gameObject);
		}
	}

	public void DeleteRequestFriend(GameObject kakao)
	{
		NGUITools.Destroy(kakao);
		gameObject.GetComponent<UIGrid>().Reposition();
	}

	#endregion

	void Update()
	{
		float scrollViewY = transform.parent.transform.localPosition.y;
		// Rows within three clip heights of the scroll offset stay active. For example, clip
		// height 400.7 truncates to 400, giving 1200; a row at y -1500 with scroll y 200 has a gap
		// of 1300 and is hidden.
		int panelRadius = (int)(transform.parent.GetComponent<UIPanel>().clipRange.w) * 3;

		GameObject go = null;
		for (int i=0; i<transform.childCount; i++)
		{
			go = transform.GetChild(i).gameObject;
			var gap = Math.Abs(go.transform.localPosition.y + scrollViewY);
			if (gap <= panelRadius) 
			{
				go.SetActive(true);
			}
			else 
			{
				go.SetActive(false);
			}
		}
	}
}
