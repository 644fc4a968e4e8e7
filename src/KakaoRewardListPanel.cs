/*
 * Replaces the reward grid's rows with one per given reward, in list order, then repositions the
 * grid and refreshes the panel.
 */
using UnityEngine;
using System.Collections.Generic;


public class KakaoRewardListPanel : MonoBehaviour 
{
	public KakaoRewardGridView gridView;
	
	public void UpdateKakaoRewardList(List<FriendScene.KakaoInvitationReward> rewards)
	{
		gridView.Clear();

		foreach (FriendScene.KakaoInvitationReward item in rewards)
		{
			gridView.addGridItem( item );
		}
		
		gridView.GetComponent<UIGrid>().Reposition();
		GetComponent<UIPanel>().Refresh();
	}	
}
