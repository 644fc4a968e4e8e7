/*
 * A persistent singleton around the Kakao SDK controller. Init serializes client settings to JSON,
 * passes them with this GameObject's name, and reports whether stored tokens exist. The public
 * request methods store one caller callback in one of two shared fields before acting. The OnXxx
 * handlers take the SDK's JSON result text, parse it with MiniJSON, write user and friend data
 * into UserDB and then invoke the stored callback. Because each request overwrites the shared
 * fields, a newer request replaces the callback of an earlier one.
 */
using System;
using System.Collections;
using MiniJSON;
using UnityEngine;

public class KakaoManager : MonoBehaviour, KakaoDelegate
{
	/// <summary>
	/// Set by the first Awake. Any later copy destroys its own GameObject, so one instance survives
	/// scene loads.
	/// </summary>
	public static KakaoManager instance
	{
		get; protected internal set;
	}

	public delegate void KakaoCallback();
	
	public delegate void KakaoCallbackParam(string msg);

	public string sdkVersion = "1.2.5";
	
	private string accessToken = String.Empty;

	/// <summary>
	/// Two callback slots shared by all requests. The parameterless one serves login, local user
	/// and friend list results. The string one serves logout, unregister and message results and
	/// receives the raw result text or an empty string.
	/// </summary>
	KakaoCallback _kakaoCB = null;
	KakaoCallbackParam _kakaoCBParam = null;
	
	void Awake()
	{
		if ( instance != null )
		{
			CommonTools.Log("KakaoManager is a singleton!");
			Destroy(gameObject);
			return ;
		}
		
		instance = this;

		DontDestroyableOnLoad.Join(gameObject);
	}

	public bool Init(out bool hasTokens)
	{
		hasTokens = false;

		var obj = new Hashtable
		{
			{ "client_id", "YOUR_KAKAO_CLIENT_ID" },
			{ "client_secret_key", "YOUR_KAKAO_CLIENT_SECRET" },
			{ "pref_key", "com.evtevik.HR" }
		};

		string clientInfo = Json.Serialize(obj);
		// If init fails, hasTokens stays false and false is returned without querying tokens.
		bool result = KakaoController.Init(clientInfo, gameObject.name);

		if(!result)
		{
			return result;
		}

		hasTokens = KakaoController.HasTokens();
		
		return result;
	}

	public void Login(KakaoCallback cb)
	{
		// Invokes the callback at once. OnLoginSuccess later calls Login again with the stored
		// callback, which runs it a second time.
		_kakaoCB = cb;

		if ( _kakaoCB != null)
		{
			_kakaoCB();
		}
	}

	public void FriendList(KakaoCallback cb)
	{
		_kakaoCB = cb;

		if ( _kakaoCB != null)
		{
			_kakaoCB();
		}
	}

	public void Logout(KakaoCallbackParam cb)
	{
		// The callback is kept only for OnLogoutFail; the scene is relaunched straight away.
		_kakaoCBParam = cb;

		RelaunchScene.Go ();
	}

	public void UnRegister(KakaoCallbackParam cb)
	{
		// Reports an empty string immediately, the same value OnUnRegisterSuccess passes.
		_kakaoCBParam = cb;

		if (_kakaoCBParam != null) {
			_kakaoCBParam (String.Empty);
		}
	}

	public void SendKakaoMessage(string friendUserId, string msg, string executeUrl, KakaoCallbackParam cb)
	{
		// Replies to the callback at once with the fixed JSON text {"status":0}.
		_kakaoCBParam = cb;

		if (_kakaoCBParam != null) {
			_kakaoCBParam ("{\"status\":0}");
		}
	}
	
	public void SendInviteMessage(string friendUserId, string templateId, string msg, string executeUrl, KakaoCallbackParam cb)
	{
		_kakaoCBParam = cb;
		
		if (_kakaoCBParam != null) {
			_kakaoCBParam ("{\"status\":0}");
		}
	}
	
	public string GetGSNFromExecuteUrl()
	{
		string url = KakaoController.GetExecuteUrl();
		string keyword = "invite=";
		string ret = String.Empty;
		if (url.Contains(keyword)) {
			int idx = url.LastIndexOf(keyword);
			ret = url.Substring(idx + keyword.Length);
			
			CommonTools.Log (String.Format ("[KakaoManager::GetGSNFromExecuteUrl] result[{0}] GSN[{1}]", url, ret));
		} else {
			CommonTools.Log (String.Format ("[KakaoManager::GetGSNFromExecuteUrl] result[{0}]", url));
		}
		
		return ret;
	}

	public string GetAccessToken()
	{
		// Replaces the cached token with the controller's current one and logs only whether it is
		// empty, never its value.
		accessToken = KakaoController.GetAccessToken();

		CommonTools.Log(String.Format("[KakaoManager::GetAccessToken] [{0}]", String.IsNullOrEmpty(accessToken) ? "empty" : "set"));
		
		return accessToken;
	}

	public string GetRefreshToken()
	{
		string refreshToken = KakaoController.GetRefreshToken();

		CommonTools.Log(String.Format("[KakaoManager::GetRefreshToken] [{0}]", String.IsNullOrEmpty(refreshToken) ? "empty" : "set"));

		return refreshToken;
	}

	/// <summary>
	/// Yields null when the text is not a JSON object.
	/// </summary>
	IDictionary DecodeMessage(string msg)
	{
		var obj = Json.Deserialize(msg);
		return obj as IDictionary;
	}

	//CallBack Start
	public void OnLoginSuccess(string msg)
	{
		CommonTools.Log("[KakaoManager] OnLoginSuccess");
		
		IDictionary resultDic = DecodeMessage(msg);

		// The cached token changes only when the reply carries one. Login then re-invokes the
		// stored callback.
		if(resultDic.Contains("access_token"))
		{
			this.accessToken = Convert.ToString(resultDic["access_token"]);
		}

		Login(_kakaoCB);
	}
	
	public void OnLoginFail(string msg)
	{
		CommonTools.Log("[KakaoManager] OnLoginFail msg :" + msg);
		
		CommonTools.UnlockInputForNGUI ();
	}
	
	public void OnLocalUserSuccess(string msg )
	{
		CommonTools.Log("[KakaoManager] OnLocalUserSuccess msg :" + msg);
		
		IDictionary resultDic = DecodeMessage(msg);

		// A key missing from the reply reads as null through IDictionary, so Convert turns it into
		// an empty string or false. A missing hashed talk id is only logged.
		UserDB.KakaoUserInfo kakaoUserInfo = new UserDB.KakaoUserInfo ();
		kakaoUserInfo.kakaoId = Convert.ToString(resultDic["user_id"]);
		kakaoUserInfo.nickname = Convert.ToString(resultDic["nickname"]);
		kakaoUserInfo.profileUrl = Convert.ToString(resultDic["profile_image_url"]);
		kakaoUserInfo.messageBlocked = Convert.ToBoolean(resultDic["message_blocked"]);
		kakaoUserInfo.hashedTalkUserId = Convert.ToString(resultDic["hashed_talk_user_id"]);

		if(string.IsNullOrEmpty(Convert.ToString(resultDic["hashed_talk_user_id"])))
			CommonTools.Log ("OnLocalUserSuccess - hashed_talk_user_id NULL");
		
		UserDB.instance.SetKakaoInfo(kakaoUserInfo);

		if ( _kakaoCB != null)
		{
			_kakaoCB();
		}
	}
	
	public void OnLocalUserFail(string msg)
	{
		CommonTools.Log("[KakaoManager] OnLocalUserFail msg :" + msg);
	}
	
	public void OnFriendListSuccess(string msg)
	{
		IDictionary resultDic = DecodeMessage(msg);
		
		// App users go to the app-friend list and others to the non-app list, which also records a
		// supported-device flag. Each profile image URL is queued for download. A missing list is
		// logged and skipped, and the callback runs either way.
		IList appFriendList = resultDic["app_friends_info"] as IList;
		if (appFriendList != null) 
		{
			// App 사용 친구 리스트
			foreach (IDictionary childDic in appFriendList)
			{
				UserDB.KakaoFriendInfo friendInfo = new UserDB.KakaoFriendInfo();
				friendInfo.kakaoId = Convert.ToString(childDic["user_id"]);
				friendInfo.nickname = Convert.ToString(childDic["nickname"]);
				friendInfo.profileUrl = Convert.ToString(childDic["profile_image_url"]);
				friendInfo.friendNickname = Convert.ToString(childDic["friend_nickname"]);
				friendInfo.messageBlocked = Convert.ToBoolean(childDic["message_blocked"]);
				friendInfo.hashedTalkUserId = Convert.ToString(childDic["hashed_talk_user_id"]);
				
				CommonTools.Log(string.Format("[KakaoManager::OnFriendListSuccess] appFriendList user_id:{0}, nickname:{1}, blocked:{2}, url:{3}", friendInfo.kakaoId, friendInfo.nickname, friendInfo.messageBlocked, friendInfo.profileUrl));
				
				UserDB.instance.AddKakaoAppFriend(friendInfo);
				ProfilePhotoManager.instance.AddWaitDownloadTexture(friendInfo.profileUrl);
			}
		} else {
			CommonTools.Log("[KakaoManager::OnFriendListSuccess] appFriendList is null");
		}
		
		IList friendList = resultDic["friends_info"] as IList;
		if (friendList != null) 
		{
			// SDK 지원 친구 리스트
			foreach (IDictionary childDic in friendList)
			{
				UserDB.KakaoFriendInfo friendInfo = new UserDB.KakaoFriendInfo();
				friendInfo.kakaoId = Convert.ToString(childDic["user_id"]);
				friendInfo.nickname = Convert.ToString(childDic["nickname"]);
				friendInfo.profileUrl = Convert.ToString(childDic["profile_image_url"]);
				friendInfo.friendNickname = Convert.ToString(childDic["friend_nickname"]);
				friendInfo.messageBlocked = Convert.ToBoolean(childDic["message_blocked"]);
				friendInfo.supportedDevice = Convert.ToBoolean(childDic["supported_device"]);
				friendInfo.hashedTalkUserId = Convert.ToString(childDic["hashed_talk_user_id"]);
				
				CommonTools.Log(string.Format("[KakaoManager::OnFriendListSuccess] friendList user_id:{0}, nickname:{1}, blocked:{2}, supported device:{3}", friendInfo.kakaoId, friendInfo.nickname, friendInfo.messageBlocked, friendInfo.supportedDevice));
				
				UserDB.instance.AddKakaoNonAppFriend(friendInfo);
				ProfilePhotoManager.instance.AddWaitDownloadTexture(friendInfo.profileUrl);
			}
		} else {
			CommonTools.Log("[KakaoManager::OnFriendListSuccess] friendList is null");
		}
		
		if ( _kakaoCB != null)
		{
			_kakaoCB();
		}
	}
	
	public void OnFriendListFail(string msg)
	{
		// Failure runs the same parameterless callback as success, with no message.
		if ( _kakaoCB != null)
		{
			_kakaoCB();
		}
	}

	public void OnLogoutSuccess(string msg)
	{
		CommonTools.Log("[KAKAO] OnLogoutSuccess :" + msg);
		
		// Success relaunches the scene without calling the stored callback. Only failure passes
		// its message to it.
		RelaunchScene.Go ();
	}
	
	public void OnLogoutFail(string msg)
	{
		CommonTools.Log("[KAKAO] OnLogoutFail :" + msg);

		if(_kakaoCBParam != null)
		{
			_kakaoCBParam(msg);
		}
	}
	
	public void OnUnRegisterSuccess(string msg)
	{
		CommonTools.Log("[KAKAO] OnUnRegisterSuccess :" + msg);

		if(_kakaoCBParam != null)
		{
			// Passes an empty string, matching what UnRegister sends immediately. OnUnRegisterFail
			// below only logs.
			_kakaoCBParam(String.Empty);
		}
	}
	
	public void OnUnRegisterFail(string msg)
	{
		CommonTools.Log("[KAKAO] OnUnRegisterFail :" + msg);
	}

	public void OnSendMessageSuccess(string msg)
	{
		CommonTools.Log("[KAKAO] OnSendMessageSuccess :" + msg);

		if ( _kakaoCBParam != null)
		{
			// Send results, success and failure alike, pass the raw SDK message to the same string
			// callback.
			_kakaoCBParam(msg);
		}
	}
	
	public void OnSendMessageFail(string msg)
	{
		CommonTools.Log("[KAKAO] OnSendMessageFail :" + msg);

		if ( _kakaoCBParam != null)
		{
			_kakaoCBParam(msg);
		}
	}

	public void OnSendInviteMessageSuccess(string msg)
	{
		CommonTools.Log("[KAKAO] OnSendInviteMessageSuccess :" + msg);

		if ( _kakaoCBParam != null)
		{
			_kakaoCBParam(msg);
		}
	}
	
	public void OnSendInviteMessageFail(string msg)
	{
		CommonTools.Log("[KAKAO] OnSendInviteMessageFail :" + msg);

		if ( _kakaoCBParam != null)
		{
			_kakaoCBParam(msg);
		}
	}
}
