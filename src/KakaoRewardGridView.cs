/*
 * Holds the reward-tier rows. addGridItem instantiates a row from gridItemPrefab and fills it from
 * one reward. Clear destroys every row, inactive ones included.
 */
using UnityEngine;

public class KakaoRewardGridView : MonoBehaviour 
{
	public GameObject gridItemPrefab;
	
	#region Public Method
	
	public KakaoInviteRewardGridItem addGridItem(FriendScene.KakaoInvitationReward rewardItem)
	{
		GameObject go = CommonTools.AddChild(gameObject, gridItemPrefab, true);
		var gridItem = go.GetComponent<KakaoInviteRewardGridItem>();
		gridItem.SetInfo( rewardItem );
		return gridItem;
	}
	
	public void Clear()
	{
		KakaoInviteRewardGridItem[] items = GetComponentsInChildren<KakaoInviteRewardGridItem>(true);
		if( items != null )
		{
			foreach( KakaoInviteRewardGridItem item in items )
				NGUITools.Destroy( item.gameObject );
		}
	}

	#endregion
}
