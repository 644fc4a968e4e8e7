/*
 * One tier of the invite-count rewards. SetInfo shows the reward and the invite count it needs.
 * The coupon-event flag and the invited count are read from the FriendScene found by object name
 * and cached.
 */
using UnityEngine;

public class KakaoInviteRewardGridItem : MonoBehaviour
{
	public EnterRewardSlot rewardSlot;
	public GameObject objBgComplete;
	public GameObject objComplete;
	public UILabel descLabel;

	public UILabel rewardLabel;

	public UILabel eventRewardLabel;
	public GameObject objEventReward;

	FriendScene friendScene = null;
	FriendScene GetFriendScene()
	{
		if ( friendScene != null )
			return friendScene;
		
		GameObject sceneObj = GameObject.Find("@FriendScene");
		friendScene = sceneObj.GetComponent<FriendScene>();
		
		return friendScene;
	}
	
	public void SetInfo( FriendScene.KakaoInvitationReward rewardItem ) 
	{
		rewardSlot.UpdateRewardSlot( (GiftType)rewardItem.rewardType, rewardItem.rewardValue, 1, false, 0, false, false, false, 0 );

		descLabel.text = string.Format( Localization.instance.Get("INVITE_REWARD_DESC"), rewardItem.inviteCount );

		// Outside the coupon event, every tier shows plain reward text. During the event, only the
		// one-invite tier shows the event label, with an extra invitation-box line.
		if( !GetFriendScene().isInvitationCouponEvent )
		{
			eventRewardLabel.gameObject.SetActive(false);
			objEventReward.SetActive( false );

			rewardLabel.text = RewardHelp.GetRewardTextWithoutEndingWord( (GiftType)rewardItem.rewardType, rewardItem.rewardValue );
		}
		else
		{
			if( rewardItem.inviteCount == 1 )
			{
				rewardLabel.gameObject.SetActive(false);
				eventRewardLabel.gameObject.SetActive(true);
				objEventReward.SetActive( true );

				eventRewardLabel.text = string.Format( "{0}\n{1}", RewardHelp.GetRewardTextWithoutEndingWord( (GiftType)rewardItem.rewardType, rewardItem.rewardValue ), "초대 상자 1개" );
			}
			else
			{
				eventRewardLabel.gameObject.SetActive(false);
				objEventReward.SetActive( false );

				rewardLabel.text = RewardHelp.GetRewardTextWithoutEndingWord( (GiftType)rewardItem.rewardType, rewardItem.rewardValue );
			}
		}

		// The one-invite tier is never marked complete. Other tiers are complete once
		// kakaoInvitedCount reaches inviteCount: with 3 invites, the 3 tier hides its description
		// and shows complete, while the 5 tier does not.
		if( rewardItem.inviteCount == 1 )
		{
			objComplete.SetActive( false );
			objBgComplete.SetActive( false );
		}
		else
		{
			if( rewardItem.inviteCount <= GetFriendScene().kakaoInvitedCount )
			{
				descLabel.gameObject.SetActive( false );

				objComplete.SetActive( true );
				objBgComplete.SetActive( true );
			}
			else
			{
				objComplete.SetActive( false );
				objBgComplete.SetActive( false );
			}
		}
	}
}
