/*
 * One row of the Kakao invite list. SetInfo shows a friend's nickname and photo and tints the
 * invite button white or grey, depending on whether FriendScene still allows inviting that friend.
 * Pressing invite asks for confirmation, then sends a Kakao message. During a coupon event, a
 * coupon code is fetched first and appended to the message. A successful send is reported to the
 * server, through the coupon-event call first when that event runs. The reward reply raises the
 * scene's invited count and shows each reward. Input is locked on confirmation, and the
 * send-failure branch unlocks it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

public class KakaoInviteGridItem : MonoBehaviour
{
	public UILabel uiName;
	public ProfilePhoto profilePhoto;
	public UIImageButton uiInviteButton;
	public GameObject rewardBox;

	private UserDB.KakaoFriendInfo friendInfo;
	private FriendScene friendScene = null;
	/// <summary>
	/// Filled by the coupon pre-request, then sent again with the coupon-event request after the
	/// message goes out.
	/// </summary>
	private string couponCode = string.Empty;

	FriendScene GetFriendScene()
	{
		if ( friendScene == null )
		{
			GameObject sceneObj = GameObject.Find("@FriendScene");
			friendScene = sceneObj.GetComponent<FriendScene>();
		}
		return friendScene;
	}

	public void SetInfo( UserDB.KakaoFriendInfo friendItem ) 
	{
		friendInfo = friendItem;
		uiName.text = friendInfo.nickname;
		profilePhoto.SetProfileUrl( friendItem.profileUrl );

		// Without a scene, the button keeps its prefab colour and the reward box keeps its prefab
		// state.
		if( GetFriendScene() )
		{
			if( GetFriendScene().CheckInvitaionPossibleKakaoFriend( friendItem.kakaoId ) )
			{
				uiInviteButton.target.color = new Color32(255, 255, 255, 255);
			}
			else
			{
				// Grey marks a friend who can't be invited now. Only in that case is the reward
				// box shown, and only during a coupon event.
				uiInviteButton.target.color = new Color32(160, 160, 160, 255);

				rewardBox.SetActive( GetFriendScene().isInvitationCouponEvent );
			}
		}
	}

	void OnInviteButton()
	{
		CommonTools.Log( "OnInviteButton" );

		// Friends on unsupported devices get a notice, and no message is sent.
		if( friendInfo.supportedDevice == false )
		{
			CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG7"), UIPopupType.OK );
			return;
		}

		// The Yes/No popup routes its answer to OnPopupInviteResult, with the submit button
		// relabelled.
		UIPopup popup = CommonTools.MessageBox( string.Format( Localization.instance.Get("KAKAO_INVITATION_MSG01"), friendInfo.nickname ), UIPopupType.YN, OnPopupInviteResult, null, null );
		popup.ChangeButtonName (UIPopupState.SUBMIT , Localization.instance.Get ("FRIEND_INVITATION"));
	}

	void OnPopupInviteResult(UIPopupState state)
	{
		// Any other answer just closes the popup, and input is never locked.
		if( state == UIPopupState.SUBMIT )
		{
			// Blocks NGUI input while the request chain below runs.
			CommonTools.LockInputForNGUI();

			if( GetFriendScene().isInvitationCouponEvent )
			{
				StartCoroutine( NetworkManager.instance.RequestFriendInvitationCouponEventAdvancedWork(OnFriendInvitationCouponEventAdvancedWorkResult) );
			}
			else
			{
				string message = string.Format( Localization.instance.Get("KAKAO_INVITATION_MSG02"), UserDB.instance.nick );
				KakaoManager.instance.SendKakaoMessage( friendInfo.kakaoId, message, string.Empty, OnInviteFriendResult );
			}
		}
	}

	void OnFriendInvitationCouponEventAdvancedWorkResult(System.Collections.Generic.Dictionary<string, object> result, string error)
	{
		// On error the chain stops here without sending any message.
		if( !string.IsNullOrEmpty( error ) )
		{
			return;
		}

		// If the reply has no coupon, nothing is sent.
		if( result.ContainsKey( "FRIEND_INVITATION_EVENT_COUPON" ) )
		{
			couponCode = Convert.ToString(result["FRIEND_INVITATION_EVENT_COUPON"]);

			string message = string.Format( Localization.instance.Get("KAKAO_INVITATION_MSG02"), UserDB.instance.nick );
			// The coupon line follows the invitation text after one blank line.
			message += "\n\n";
			message += string.Format( Localization.instance.Get("KAKAO_INVITATION_MSG03"), couponCode );

			KakaoManager.instance.SendKakaoMessage( friendInfo.kakaoId, message, string.Empty, OnInviteFriendResult );
		}
	}

	void OnInviteFriendResult( string msg ) 
	{
		CommonTools.Log( "OnInviteFriendResult" );

		// msg is the JSON reply of the send, and only status 0 continues the chain.
		if ( CheckSendKakaoMessageResult( msg ) )
		{
			if( GetFriendScene().isInvitationCouponEvent )
			{
				// The coupon-event call runs first, and its result handler then makes the regular
				// invitation call.
				StartCoroutine( NetworkManager.instance.RequestFriendInvitationCouponEvent( friendInfo.kakaoId, couponCode, OnFriendInvitationCouponEventResult ) );
			}
			else
			{
				StartCoroutine (NetworkManager.instance.RequestKakaoFriendInvitationEvent (friendInfo.kakaoId, friendInfo.hashedTalkUserId, OnInviteFriendResult));
			}
		}
		else
		{
			CommonTools.UnlockInputForNGUI();
		}
	}

	void OnFriendInvitationCouponEventResult(System.Collections.Generic.Dictionary<string, object> result, string error)
	{
		if( !string.IsNullOrEmpty( error ) )
		{
			// A failed coupon call still goes on to record the invitation itself.
			StartCoroutine (NetworkManager.instance.RequestKakaoFriendInvitationEvent (friendInfo.kakaoId, friendInfo.hashedTalkUserId, OnInviteFriendResult));
			return;
		}

		if( result.ContainsKey( "INVITATION_COUPON_EVENT" ) )
		{
			var couponData = result["INVITATION_COUPON_EVENT"] as Dictionary<string, object>;

			// Stores the new reward-box count, then lets the scene refresh its coupon display.
			int rewardBox = Convert.ToInt32( couponData["REWARD_BOX"] );

			UserDB.instance.invitationCouponBox = rewardBox;

			GetFriendScene().UpdateInvitationCouponInfo();
		}

		StartCoroutine (NetworkManager.instance.RequestKakaoFriendInvitationEvent (friendInfo.kakaoId, friendInfo.hashedTalkUserId, OnInviteFriendResult));
	}

	void OnInviteFriendResult(System.Collections.Generic.Dictionary<string, object> result, string error)
	{
		// An error ends the chain without counting the invite.
		if( !string.IsNullOrEmpty( error ) )
		{
			return;
		}
	
		if(GetFriendScene())
		{
			// Counted before the reply is read, so the count grows even when result is null.
			GetFriendScene().IncreaseKakaoInvitedCount();
		}
		if( result != null )
		{
			// A non-zero NEW_GIFT_BOX sets the new-gift flag, and a missing key clears it.
			if( result.ContainsKey("NEW_GIFT_BOX") )
			{
				int newGiftBoxBlink = Convert.ToInt32( result["NEW_GIFT_BOX"] );
				UserDB.instance.newGift = ( newGiftBoxBlink != 0 );
			}
			else
			{
				UserDB.instance.newGift = false;
			}

			// Each reward entry supplies a TYPE cast to GiftType and a VALUE. One popup with a
			// reward-slot image opens per entry, so two rewards show two popups.
			var rewards = result["KAKAO_INVITATION_EVENT"] as List<object>;

			foreach( var rewardObj in rewards )
			{
				var rewardData = rewardObj as Dictionary<string, object>;

				int rewardType = Convert.ToInt32( rewardData["TYPE"] );
				int rewardValue = Convert.ToInt32( rewardData["VALUE"] );

				string rewardText = RewardHelp.GetRewardText( (GiftType)rewardType, rewardValue );

				// 보상 아이템 이미지 생성.
				var rewardSlot = Instantiate(Resources.Load("Prefabs/UI/Events/EnterSmallRewardSlot")) as GameObject;
				rewardSlot.GetComponent<EnterRewardSlot>().UpdateRewardSlot( (GiftType)rewardType, rewardValue, 1, false, 0, false, false, false, 0 );

				CommonTools.MessageBox( string.Format( Localization.instance.Get("KAKAO_INVITATION_REWARD_MSG"), rewardText ), UIPopupType.OK, null, null, rewardSlot);
			}
			
			// Greyed like a friend who can't be invited.
			uiInviteButton.target.color = new Color32(160, 160, 160, 255);
		}
	}

	/// <summary>
	/// Returns true only when the reply parses to a dictionary with status 0. Other statuses show
	/// their matching localized message, and a reply that doesn't parse to a dictionary returns
	/// false with no message. For example, {"status":-17} shows KAKAO_INVITATION_RESULT_MSG3 and
	/// returns false.
	/// </summary>
	public bool CheckSendKakaoMessageResult(string msg)
	{
		IDictionary dic = Json.Deserialize(msg) as IDictionary;
		if(dic != null)
		{
			int status = Convert.ToInt32(dic["status"]);
			// kakao.js 에서 정의한 에러코드 값.
			if(status == 0)
			{
				return true;
			}
			else if(status == -30)
			{
				// 메시지 전송 제약조건 오류
				CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG0"), UIPopupType.OK );
			}
			else if(status == -32)
			{
				// 메시지 발송 불가색션 오류
				CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG1"), UIPopupType.OK );
			}
			else if(status == -31)
			{
				// 한 색션에 메시지 발송량 제한
				CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG2"), UIPopupType.OK );
			}
			else if(status == -17)
			{
				// 최근 메시지를 보낸 사용자
				CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG3"), UIPopupType.OK );
			}
			else if(status == -16)
			{
				// 메시지 수신자가 여러사용자
				CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG4"), UIPopupType.OK );
			}
			else if(status == -11)
			{
				// 인증되지 않은 오픈
				CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG5"), UIPopupType.OK );
			}
			else
			{
				// 기타오류
				CommonTools.MessageBox( Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG6"), UIPopupType.OK );
			}
		}

		return false;
	}
}
