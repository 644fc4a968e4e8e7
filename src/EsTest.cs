/**모든 테스트용 기능을 하나의 class에 작성합니다.
 * 이 class 한 개로 모든게 해결 가능해야합니다.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

public class EsTest : MonoSingleton<EsTest>
{
	public enum eSceneName
	{
		EsTest,
		Init,
		MainMenu,
	}

	/// <summary>
	/// When true, Start loads the init scene right after this object registers with
	/// DontDestroyableOnLoad.
	/// </summary>
	public bool _loadInitScene = false;
	public GameObject _targetObj = null; //SendMessage 함수의 대상입니다.
	public string _functionName = string.Empty; //SendMessage 함수입니다.
	public string _paramStr = string.Empty; //SendMessage 의 파라미터입니다.
	public string _1_SceneName = string.Empty; //스트링으로 로드 할 씬의 이름입니다.
	public eSceneName _2_SceneName; //LoadLevel 하고자 하는 Scene 이름입니다.
	public string _findObjectName = string.Empty; //찾고자 하는 object 의 이름입니다.

	/// <summary>
	/// InitGameResultPrefab fills these three fields. OnUserPvEResult uses _objGameResult and
	/// _resultUI directly, so the prefab must already be loaded before a PvE result arrives.
	/// </summary>
	GameObject objGameResultPrefab;
	GameObject _objGameResult;
	BattleResultUI _resultUI;
	/// <summary>
	/// The same victory, regionID and baseID values go to the server request and to the result
	/// screen, so the two always describe the same battle.
	/// </summary>
	bool victory = true;
	int regionID = 11; //강화 몬스터 내성 연구실
	int baseID = 1101; //슬라임 1

	public Font _testFont;
	public string _str;
	public UIFont _uiFont;

	/// <summary>
	/// These fields hold the gesture state for CheckGestureAndOpenKeyboard: when the current
	/// three-finger hold began, whether a hold is under way, and how many seconds it must last.
	/// </summary>
	float touchStartTime;
	bool bPressed;
	float threshold = 2f;
	string query = string.Empty;
	/// <summary>
	/// The gesture opens this keyboard, and CheckKBDoneAndExecuteQuery reads it and sets it back to
	/// null once input is done.
	/// </summary>
	TouchScreenKeyboard keyboard;

	void Start()
	{
		DontDestroyableOnLoad.Join(this);

		if(true == _loadInitScene)
			LoadInitScene();


	}

	void Update()
	{

	}

	#region public function

	/// <summary>
	/// SendMessage()
	/// override SendMessage(string methodName) 에서는 Param 을 넣지 않으면 warning 이 발생되어
	/// 대상 함수가 있을 수도 있고 없을 수도 있는 조건에서는 처리를 다르게 해줍니다.
	/// </summary>
	public void SendMessage()
	{
		// The checks run in order, so a missing target is reported before an empty function name.
		// With _functionName "Foo", an empty _paramStr calls Foo() with no argument, and _paramStr
		// "3" passes the string "3". DontRequireReceiver keeps Unity silent when no component
		// defines Foo.
		if( null == _targetObj )
			CommonTools.LogError("_targetObj is null.");
		else if( true == string.IsNullOrEmpty( _functionName ) )
			CommonTools.LogError("_functionName is null or empty.");	
		else if( true == string.IsNullOrEmpty(_paramStr) )
			_targetObj.SendMessage(_functionName, SendMessageOptions.DontRequireReceiver);
		else
			_targetObj.SendMessage(_functionName, _paramStr, SendMessageOptions.DontRequireReceiver);

	}

	/// <summary>
	/// LoadLevel()
	/// </summary>
	public void LoadLevel()
	{
		// The typed name wins. The enum is used only when _1_SceneName is empty, e.g. MainMenu
		// loads the scene "MainMenu".
		if( true == string.IsNullOrEmpty(_1_SceneName) ) 
			CommonTools.LoadLevel( _2_SceneName.ToString() );
		else
			CommonTools.LoadLevel( _1_SceneName );

	}

	public void GetPvEGameResult()
	{
		// The result panel must exist before the request chain starts, because the final callback
		// shows it and fills it.
		InitGameResultPrefab();
		
		StartUserPvE();
	}

	public void InitGameResultPrefab() 
	{
		// Resources.Load gives null for a missing path, and "as GameObject" gives null for a
		// non-GameObject asset. In either case no panel is created.
		objGameResultPrefab = Resources.Load("Prefabs/UI/Battle/GameResultPanel") as GameObject;
		if(objGameResultPrefab)
		{
			// The panel is parented under the NGUI main UI camera and kept hidden until a
			// successful result arrives.
			_objGameResult = NGUITools.AddChild(UICamera.mainCamera.gameObject, objGameResultPrefab);
			_resultUI = _objGameResult.GetComponent<BattleResultUI>();
		
			_objGameResult.SetActive(false);
		}
	}
	
	
	/// <summary>
	/// PvE 게임을 시작합니다.
	/// </summary>
	public void StartUserPvE() {

		// The chain runs in this order: start request, OnStartUserPvEResult, RequestUserPvEResult,
		// OnUserPvEResult. Each step is started from the previous step's callback.
		StartCoroutine(NetworkManager.instance.RequestStartUserPvE( 0, 0, baseID, 0,
			new NetworkManager.ResultHandler(OnStartUserPvEResult) ) );
	}
	
	
	// PvE 게임 시작 요청 후 올바른 응답 수신 시 호출
	void OnStartUserPvEResult( Dictionary<string, object> result, string error ) {


		CommonTools.Log("OnStartUserPvEResult >> ^-^");
		
		// The second request is issued only from this callback, so it starts after the start
		// request has completed.
		RequestUserPvEResult();
	}
	
	
	/// <summary>
	/// PvE 게임 결과를 서버에 요청합니다.
	/// </summary>
	public void RequestUserPvEResult() {
		StartCoroutine(NetworkManager.instance.RequestUserPvEResult(
			victory, regionID, baseID, 
			2927, 4, 772, 186, 2, 0, 2, string.Empty, //현재 정보는 아무 의미없음.
			new NetworkManager.ResultHandler(OnUserPvEResult)));
	}
	
	
	// PvE 게임 결과 요청 후 올바른 응답 수신 시 호출
	void OnUserPvEResult( Dictionary<string, object> result, string error ) {
		
		// On error the panel stays hidden and nothing is shown.
		if (!string.IsNullOrEmpty(error))
		{
			
			return;
		}
		
		// The panel is activated before SetScore and Play, which then set it up. The score 2927
		// equals the first literal sent with the result request.
		_objGameResult.SetActive(true);
		_resultUI.SetScore(2927, 0, 0);
		
		
		// 결과 화면을 셋업한다.
		_resultUI.Play(BattleSetupInfo.GameMode.PvE, victory, result, error, regionID, baseID, true, false);
		
	}




	public void GatherFreeAP()
	{
		CommonTools.Log("GatherFreeAP!!!");
		// On success the callback applies the AP result through NetworkCommonHandler first, then
		// shows an OK popup.
		StartCoroutine(NetworkManager.instance.RequestGatherFreeAP(
			new NetworkManager.ResultHandler(OnGatherFreeAP)));
	}

	void OnGatherFreeAP( Dictionary<string, object> result, string error ) {

		if (!string.IsNullOrEmpty(error))
		{
			
			return;
		}

		NetworkCommonHandler.instance.OnAPInfoResult(result);

		CommonTools.MessageBox( Localization.instance.Get("NETWORKCOMMON_MSG01"), UIPopupType.OK);
	}





	public void AddTutorialBitFlag()
	{
		CommonTools.Log("AddTutorialBitFlag!!! >> Req~~~");

		// This sends the user's gsn taken from UserDB together with the flag value 2.
		StartCoroutine(NetworkManager.instance.RequestAddTutorialBitFlag(  UserDB.instance.gsn, 2,
			new NetworkManager.ResultHandler(OnAddTutorialBitFlag)));
	}

	void OnAddTutorialBitFlag( Dictionary<string, object> result, string error ) {
		CommonTools.Log("OnGetTutorialBitFlag!!");

		// The callback only logs, so the success and error paths end the same way.
		if (!string.IsNullOrEmpty(error))
		{
			
			return;
		}
	}



	public void LoadInitScene()
	{
		CommonTools.LoadLevel(CommonTools.InitScene);
	}

	/// <summary>
	/// scene 에서 원하는 이름의 object 를 찾습니다.
	/// </summary>
	public void FindObjectByName()
	{
		CommonTools.LogWarning("-------------------------------------------FindObjectByName --------------------------------- ");

		// An empty name returns early, before GameObject.Find is called.
		if(true == string.IsNullOrEmpty(_findObjectName) )
		{
			CommonTools.LogWarning("_findObjectName is null or empty.");
			return;
		}

		// GameObject.Find returns only active objects, so a hidden object is reported as not
		// found.
		GameObject temp = GameObject.Find(_findObjectName);
		if( null == temp)
		{
			CommonTools.LogWarning(_findObjectName + " is not found.");

		}
		else
		{
			CommonTools.LogWarning(_findObjectName + " is exist.");
			CommonTools.LogWarning("full path : " + GetGameObjectPath(temp.transform));
		}
		
	}

	/// <summary>
	/// TapLockObject 를 찾아서 켜거나 끕니다.
	/// </summary>
	public void OnOffTapLockObject()
	{
		// Instantiated copies get "(Clone)" appended to the prefab name, so this finds only an
		// instantiated TapLockObject. Each log message describes the state that is about to be
		// set.
		GameObject temp = GameObject.Find("TapLockObject(Clone)");
		if(null == temp)
		{
			CommonTools.LogWarning("TapLockObject is null.");
			return;
		}

		if( true == temp.activeSelf )
		{
			CommonTools.LogWarning("TapLockObject is off.");
			temp.SetActive(false);
		}
		else
		{
			CommonTools.LogWarning("TapLockObject is on.");
			temp.SetActive(true);
		}
	}



	#endregion public function

	#region private function

	/// <summary>
	/// 게임 오브젝트의 트리 구조의 전체 path 를 얻어옵니다.
	/// </summary>
	/// <param name="transform">Transform.</param>
	private static string GetGameObjectPath(Transform transform)
	{
		// This walks up the parents and prepends each name. For example, Button under UI under
		// Root gives "Root/UI/Button". Reassigning the parameter changes only the local variable.
		string path = transform.name;
		while (transform.parent != null)
		{
			transform = transform.parent;
			path = transform.name + "/" + path;
		}
		return path;
	}

	#endregion private function

	#region old

	/// <summary>
	/// ShowBound()
	/// </summary>
	public void ShowBound()
	{
		// This logs the combined absolute bounds of the widgets under _targetObj, so _targetObj
		// must be set.
		CommonTools.Log(NGUIMath.CalculateAbsoluteWidgetBounds(_targetObj.transform).ToString());
	} 



	public void CreateFurrrr()
	{
		StartCoroutine(CreateFurfur());
	}

	IEnumerator CreateFurfur() 
	{
		// A character is built from an asset bundle, given its id and the user's team, has its HUD
		// hidden, and is kept inactive while the battle camera starts chasing it.
		Character charObj = (Instantiate(AssetBundleManager.instance.LoadCharacterAsset("prefab_healer_furfur")) as GameObject).AddComponent<Character>();
		charObj.gameObject.name = "furfur_caster";
		charObj.characterId = 4252;
		charObj.SetTeamSide(BattleController.instance.userTeam);
		charObj.transform.FindChild("ActorHud").gameObject.SetActive(false);
		charObj.gameObject.SetActive(false);
		if ( charObj != null )
		{
			BattleController.instance.battleCamera.ChaseTransform(charObj.transform, true);
		}
		
		// After one second the character appears and fades its alpha from 0 to 1 over one second,
		// while a five-second buff effect plays on it.
		yield return new WaitForSeconds( 1.0f );
		
		charObj.gameObject.SetActive(true);
		tk2dTweenAlpha alpha = charObj.gameObject.AddComponent<tk2dTweenAlpha>();
		alpha.from = 0;
		alpha.to = 1;
		alpha.duration = 1.0f;
		alpha.Play(true);
		
		EffectManager.PlayFxEffect( "BuffEffect", charObj.transform, Vector3.zero, true, 5.0f, FxEffectPriority.Normal);
		
		yield return null;
	}


	public void ShowFontInfo()
	{
		
		CommonTools.LogError(_uiFont.dynamicFont.characterInfo.Length);
		
		
		char testChar = 'X';
		
		
		// A dynamic font holds glyph data only for characters requested into its texture, so the
		// request has to come before GetCharacterInfo.
		_uiFont.dynamicFont.RequestCharactersInTexture(testChar.ToString());
		
		CharacterInfo info = new CharacterInfo();
		_uiFont.dynamicFont.GetCharacterInfo(testChar, out info);
		{
			CommonTools.LogError("info ; " + info.index);
			CommonTools.LogError("testChar ; " + testChar);
		}
		
		// The label update is optional and is skipped when no TestLabel exists.
		GameObject obj = GameObject.Find("TestLabel");
		
		if( null != obj )
		{
			obj.GetComponent<UILabel>().text = testChar.ToString() + " " + testChar.ToString();
		}
		
		
	}

	#endregion



	#region MemoryCheck

	//메모리 체크용 딸깍


	void SetEnablePrefiler(bool b)
	{		
		Profiler.enabled = b;
	}

	/// <summary>
	/// A three-finger hold acts as an enter key. bPressed records the start time once per hold, and
	/// lifting any finger resets it.
	/// </summary>
	void CheckGestureAndOpenKeyboard()
	{
		//엔터키 역할
		if ( Input.touchCount == 3 )  
		{  
			if ( !bPressed ) 
			{
				bPressed=true;  
				touchStartTime = Time.time;  
			}  
			
			// Example: the touches begin at 10.0 s. At 12.1 s the elapsed time is 2.1, which
			// exceeds threshold 2, so the keyboard opens.
			if (Time.time-touchStartTime > threshold) {
				
				keyboard = TouchScreenKeyboard.Open(string.Empty);
			}  
		}
		else
		{
			bPressed =false;
		}
		
	}
	
	void CheckKBDoneAndExecuteQuery()
	{
		if( null != keyboard && keyboard.done)
		{
			query = keyboard.text;
			// The text is split on commas. "Foo" calls SendMessage("Foo"), "Foo,3" calls
			// SendMessage("Foo", "3"), and three or more parts do nothing. These calls go to
			// Unity's Component.SendMessage on this GameObject, not to the parameterless method
			// above.
			string[] words = query.Split(',');
			
			if(words.Length == 1)
				SendMessage(words[0], SendMessageOptions.DontRequireReceiver);
			else if(words.Length == 2)
				SendMessage(words[0], words[1], SendMessageOptions.DontRequireReceiver);
			
			
			
			// Clearing the keyboard stops the same text from being dispatched again on a later
			// check.
			keyboard.active = false;
			keyboard = null;
		}
	}
	
	/// <summary>
	/// 메모리 사용량을 출력하고 보스 캐릭터를 생성한 뒤 다시 메모리 사용량을 출력합니다.
	/// </summary>
	public void LD()
	{
		// Memory is printed before and after instantiating the boss, so the difference shows its
		// cost, alongside the Profiler's own size for the object.
		SM();
		
		GameObject Dragon = Instantiate( AssetBundleManager.instance.LoadBossAsset("prefab_raidboss_bluedragon_tutorial")) as GameObject;
		Dragon.SetActive(true);
		ShowRunTimeMemorySize(Dragon);
		
		SM();
	}
	
	
	private void SM()
	{
		// The Profiler totals are in bytes, while SystemInfo.systemMemorySize is in megabytes.
		CommonTools.LogWarning("GetTotalReservedMemory : " + Profiler.GetTotalReservedMemory());
		CommonTools.LogWarning("GetTotalAllocatedMemory : " + Profiler.GetTotalAllocatedMemory());
		CommonTools.LogWarning("GetTotalUnusedReservedMemory : " + Profiler.GetTotalUnusedReservedMemory());
		
		CommonTools.LogWarning("systemMemorySize : " + SystemInfo.systemMemorySize);
	}
	
	private void ShowRunTimeMemorySize(GameObject go)
	{
		
		CommonTools.LogWarning("Dragon memory : " + Profiler.GetRuntimeMemorySize(go));
	}
	
	//퀄리티 레벨 출력
	public void showq()
	{
		CommonTools.Log("GetQualityLevel : " + QualitySettings.GetQualityLevel());
	}
	
	/// <summary>
	/// 에셋번들 케시 소거
	/// </summary>
	public void cc()
	{
		
		// Caching.CleanCache removes the locally cached asset bundles.
		Caching.CleanCache();
		
		CommonTools.LogError("CleanCache~~~");
	}
	
	
	
	public void SetQuality(string strVal)
	{
		CommonTools.Log("QualityLevel be: " + QualitySettings.GetQualityLevel());
		
		// int.Parse throws on non-numeric text, so nothing is applied or stored. A valid level is
		// saved under the key "SetQuality".
		int quality = int.Parse(strVal);
		
		QualitySettings.SetQualityLevel( quality );
		
		PlayerPrefsWrapper.SetInt("SetQuality", quality);
		
		CommonTools.Log("QualityLevel : " + QualitySettings.GetQualityLevel());
	}
	
	
	
	public void SetResolution(string strPercent)
	{
		CommonTools.Log(string.Format("ScreenSize : {0}, {1}", Screen.width, Screen.height));
		
		// The input is a percentage: "50" becomes 0.5, so 1920x1080 requests 960x540 full screen.
		// The fraction 0.5 is stored, not 50. The resolution change applies at the end of the
		// frame, so the second log may still show the old size.
		float percent = float.Parse(strPercent) / 100;
		
		Screen.SetResolution((int)(Screen.width * percent), (int)(Screen.height * percent), true);
		
		PlayerPrefsWrapper.SetFloat("SetResolution", percent);
		CommonTools.Log(string.Format("ScreenSize : {0}, {1}", Screen.width, Screen.height));
	}
	
	#endregion





	#region 아레나

	/// <summary>
	/// 아레나 유저정보를 생성합니다.
	/// </summary>
	public void CreateArenaUserInfo()
	{
		// Each arena callback below logs the error and returns on failure, and otherwise logs its
		// own name.
		StartCoroutine(NetworkManager.instance.RequestCreateArenaUserInfo(
			new NetworkManager.ResultHandler(OnCreateArenaUserInfo)));
	}
	
	void OnCreateArenaUserInfo( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}
		
		CommonTools.Log("OnCreateArenaUserInfo");
	}
	

	/// <summary>
	/// 아레나 유저 정보를 갱신합니다.
	/// </summary>
	public void GetArenaUserInfo()
	{
		StartCoroutine(NetworkManager.instance.RequestGetArenaUserInfo(
			new NetworkManager.ResultHandler(OnGetArenaUserInfo)));

	}
	
	void OnGetArenaUserInfo( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		CommonTools.Log("OnGetArenaUserInfo");
	}



	/// <summary>
	/// 아레나 전적정보를 갱신합니다.
	/// </summary>
	public void GetArenaUserRecord()
	{
		StartCoroutine(NetworkManager.instance.RequestGetArenaUserRecord(
			new NetworkManager.ResultHandler(OnGetArenaUserRecord)));		
	}
	
	void OnGetArenaUserRecord( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		CommonTools.Log("OnGetArenaUserRecord");
	}



	/// <summary>
	/// 탐색을 합니다.
	/// </summary>
	public void RequestArenaExplore()
	{
		StartCoroutine(NetworkManager.instance.RequestArenaExplore(
			new NetworkManager.ResultHandler(OnRequestArenaExplore)));
	}


	void OnRequestArenaExplore( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}
		
		// Explore also needs a USER_LIST entry; without it, it logs an invalid result.
		if (result == null || !result.ContainsKey("USER_LIST"))
		{
			CommonTools.LogError("Invalid Result.");
			return;
		}

		CommonTools.Log("OnRequestArenaExplore");
	}


	/// <summary>
	/// 대전을 합니다.
	/// </summary>
	public void RequestArenaPlay()
	{
		StartCoroutine(NetworkManager.instance.RequestArenaPlay(new NetworkManager.ResultHandler(OnRequestArenaPlay),
			(long) 1395135222));
	}
	
	void OnRequestArenaPlay( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		CommonTools.Log("OnRequestArenaPlay");
	}

	public void RequestArenaRanking()
	{
	}
	
	
	void OnRequestArenaRankingResult( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}
		
		// The ranking callback also needs a RANKING_INFO entry before it logs success.
		if (result == null || !result.ContainsKey("RANKING_INFO"))
		{
			CommonTools.LogError("Invalid Result.");
			return;
		}
		
		CommonTools.Log("OnRequestArenaPlay");
	}


	public void OpenArenaRankingPopup()
	{
		GameObject temp = Resources.Load("Prefabs/ArenaRankingPopup") as GameObject ;
		GameObject popup = NGUITools.AddChild(UICamera.mainCamera.gameObject, temp);
		// Both popups are added under the UI camera at local z -100.
		popup.transform.localPosition = new Vector3(0, 0, -100);
	}

	public void OpenArenaRewardTablePopup()
	{
		GameObject temp = Resources.Load("Prefabs/ArenaRewardTablePopup") as GameObject ;
		GameObject popup = NGUITools.AddChild(UICamera.mainCamera.gameObject, temp);
		popup.transform.localPosition = new Vector3(0, 0, -100);
	}

	public void UpdateLastArenaBattleTime()
	{
		StartCoroutine(NetworkManager.instance.RequestUpdateLastArenaBattleTime(
			new NetworkManager.ResultHandler(OnUpdateLastArenaBattleTimeResult)));
	}
	
	void OnUpdateLastArenaBattleTimeResult( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}
		
		// The dictionary indexer throws when LAST_BATTLE_TIME is missing, and DateTime.Parse
		// throws when its text is not a date.
		object val = result["LAST_BATTLE_TIME"];
		
		UserDB.instance.arenaUserInfo.lastBattleTime = DateTime.Parse( val.ToString() );
	}



	public void ResetLastArenaBattleTime()
    {
		StartCoroutine(NetworkManager.instance.RequestResetArenaCoolTime(
			new NetworkManager.ResultHandler(OnResetLastArenaBattleTimeResult)));
	}
	
	void OnResetLastArenaBattleTimeResult( Dictionary<string, object> result, string error )
	{
		if (!string.IsNullOrEmpty(error))
		{
			CommonTools.LogError("error : " + error);
			return;
		}

		object val = result["LAST_BATTLE_TIME"];

		UserDB.instance.arenaUserInfo.lastBattleTime = DateTime.Parse( val.ToString() );

		// Crystal is reduced by the server-reported cost. Convert.ToInt32 accepts a boxed number
		// or a numeric string.
		UserDB.instance.crystal -= Convert.ToInt32( result["COST_CRYSTAL"] );

	}

	#endregion

	#region Boss Killer Title 
	
	/// <summary>
	/// 타이탄 광산 이벤트 타이틀    
	/// </summary>
    public void showTitle()
	{
		StartCoroutine (showKillerTitle ());
	}
	
    public IEnumerator showKillerTitle ()
	{
		GameObject killerNoticePrefab = Resources.Load ("Prefabs/UI/Battle/SwitchMapObjectKillerNotice") as GameObject;
		if (killerNoticePrefab != null) {
			
			// The notice goes under the camera of the first NGUI root.
			UIRoot uiRoot = UIRoot.list [0];
			Camera uiCamera = uiRoot.GetComponentInChildren<Camera> ();
			GameObject killerNotice = CommonTools.AddChild (uiCamera.gameObject, killerNoticePrefab, false);
			
			// The instance id is unique to the object just created. It is recorded in
			// BattleController's list so that each live notice is counted.
			int _id = killerNotice.GetInstanceID ();
			
			//Check Dictionary
			if (BattleController.instance.killerNoticeList.Contains (_id)) {
				
				if (killerNotice != null) {
					Destroy (killerNotice);
				}
				yield break;
			} else {
				BattleController.instance.killerNoticeList.Add (_id);
			}
			
			//존재하는 Notice 갯수
			int count = BattleController.instance.killerNoticeList.Count;
			float posY = 73f;				//Notice 이미지 position Y
			if (count < 2) {
				posY = 0f;
			}
			
			//위치 지정
			killerNotice.transform.localPosition = new Vector3 (15f, 227f - posY * (count - 1), 0);
			
			killerNotice.transform.FindChild ("Contents/name").GetComponent<UILabel> ().text = string.Format (Localization.instance.Get ("TOWER_KILLER_NOTICE1"), "TEST이름");
			killerNotice.transform.FindChild ("Contents/Label").GetComponent<UILabel> ().text = Localization.instance.Get ("TOWER_KILLER_NOTICE2");
			
			// The highlight turns on 0.16 s after the notice appears.
			yield return new WaitForSeconds (0.16f);
			
			killerNotice.transform.FindChild ("highlight").gameObject.SetActive (true);
			
			// The object is destroyed 4 s from now, and its list entry is removed after 3.8 s. The
			// count therefore drops just before the notice disappears.
			Destroy (killerNotice, 4.0f);
			
			yield return new WaitForSeconds (3.8f);
			
			if (BattleController.instance.killerNoticeList.Contains (_id)) {
				BattleController.instance.killerNoticeList.Remove (_id);
			}
		}
	}
    #endregion
}
