/*
 * Keeps one persistent component that drives the Facebook SDK login flow. Instance goes through a
 * swappable delegate: the first read runs init, which creates a GameObject with this component if
 * none exists and then points current at then, so later reads only return _instance. Awake
 * destroys any second copy. Init starts the SDK; when it reports completion, Login runs if the
 * user is not logged in. A successful login sends OnLogin to the "Init" object, but only while the
 * init scene is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	private delegate FacebookManager InstanceStep();
	private static FacebookManager _instance;
	
	/// <summary>
	/// The two steps behind Instance: init creates and swaps, then only returns the cached
	/// component.
	/// </summary>
	private static InstanceStep init, then;
	private static InstanceStep current;
	
	static FacebookManager()
	{
		init = () => {
			// 처음 한번만 인스턴스 생성, 이후 스텝은 instance 리턴만 함
			if (_instance == null) {
				// AddComponent runs Awake at once, so Awake also sets _instance and calls
				// DontDestroyableOnLoad.Join before this assignment repeats it.
				GameObject go = new GameObject("FacebookManager");
				_instance = go.AddComponent<FacebookManager>();
			}
			// After this swap, later Instance reads skip the creation check and just return
			// _instance.
			current = then;

			return _instance;
		};
		then = () => {
			return _instance;
		};
		
		current = init;
	}
	
	// 메서드 호출을 분기하는 껍데기 프로퍼티
	public static FacebookManager Instance {
		get{return current();}
	}

	public FacebookManager( ) {}

	void Awake()
	{
		CommonTools.Log("[FacebookManager::Awake]");
		// A copy that is not the recorded instance removes its whole GameObject, which keeps a
		// single manager across scenes.
		if(_instance != null && _instance != this) {
			Destroy (gameObject);
			return;
		}
		
		DontDestroyableOnLoad.Join(gameObject);
		

		_instance = this;
	}

	public void Init() {
		FB.Init (OnInitComplete, OnHideUnity, null);
	}


	public void OnInitComplete()
	{
		CommonTools.Log("[FacebookManager::Awake] FB.IsLoggedIn : " + FB.IsLoggedIn);
		if( !FB.IsLoggedIn )
		{
			Login();
		}
	}
	
	public void OnHideUnity(bool isGameShown)
	{
		CommonTools.Log("[FacebookManager::OnHideUnity]");
		
		if (!isGameShown) {
			// A time scale of 0 stops time-scaled updates while the SDK's own UI covers the game;
			// 1 resumes them.
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}


	public void Login()
	{
		CommonTools.Log("[FacebookManager::Login]");

		CommonTools.LockInputForNGUI();

		if (FB.IsLoggedIn) {
			if (Application.loadedLevelName == CommonTools.InitScene) {
				GameObject.Find ("Init").SendMessage ("OnLogin");
			}
		} else {
			FB.Login("public_profile, user_friends, email, publish_actions" , OnLoginComplete);
		}
	}


	private void OnLoginComplete(FBResult result) {
		CommonTools.Log("[FacebookManager::OnLoginComplete]");
		if (result.Error != null) {
			CommonTools.MessageBox(Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG6"), UIPopupType.OK, null, null, null, false);
			return;
		}

		if (result != null) {
			Dictionary<string, object> dict = Facebook.MiniJSON.Json.Deserialize(result.Text) as Dictionary<string, object>;
			object outObj = new object();
			// The login result text is parsed as a JSON object; a "cancelled" entry whose text is
			// "true" ends the flow with no message.
			bool IsOut = dict.TryGetValue("cancelled", out outObj);
			if ((IsOut == true) && (outObj.ToString().CompareTo("true") == 0)) {
				CommonTools.Log ("[FacebookManager::OnLoginComplete] cancelled");
				return;
			}

			if (FB.IsLoggedIn) {
				if ( Application.loadedLevelName == CommonTools.InitScene ) {
					GameObject.Find ("Init").SendMessage ("OnLogin");
				}
			} else {
				CommonTools.MessageBox(Localization.instance.Get("KAKAO_INVITATION_RESULT_MSG6"), UIPopupType.OK, null, null, null, false);
				return;
			}
		}
		else {
			return;
		}
	}
}
