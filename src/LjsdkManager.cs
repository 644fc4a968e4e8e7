/*
 * Bridges the game to an Android SDK through the Unity player's current activity. A single
 * persistent component sends login, exit, resource release and role data calls to Java. Private
 * handlers that take a string message receive the login, logout and exit results. A successful
 * login stores the user, channel, product and token values, installs exit as the custom quit
 * popup, and subscribes to server entry, user creation and level up events so each one reports
 * role data.
 */
using UnityEngine;
using LitJson;

public class LjsdkManager : MonoBehaviour {
	
	private const string _INSTNACE_NAME = "LjsdkManager";
	private const int hack_serverId = 1;
	private const string hack_serverName = "Finger1server";
	private const int hack_balance = 0;
	private const string hack_partyName = "no party";
	private static LjsdkManager instance;
	
	/// <summary>
	/// 用户ID，由登陆接口返回。
	/// </summary>
	public string uId {
		get; internal set;
	}
	
	/// <summary>
	/// 渠道ID，由登陆接口返回。
	/// </summary>
	public string channelId {
		get; internal set;
	}
	
	/// <summary>
	/// 渠道Token，用于服务端做登陆验证使用，由登陆接口返回。
	/// </summary>
	public string token {
		get; internal set;
	}
	
	/// <summary>
	/// 商品编码，SDK与CP进行对账的字段。
	/// </summary>
	public string productCode {
		get; internal set;
	}
	
	/// <summary>
	/// 确认只能存在这样一个实例
	/// </summary>
	/// <returns>The UniqueInstance.</returns>
	public static LjsdkManager UniqueInstance{
		
		get {
			if (instance == null) {
				// An existing component in the scene is reused. Only if none exists is a new
				// GameObject created with the component attached.
				instance = FindObjectOfType (typeof(LjsdkManager)) as LjsdkManager;
				if (instance == null) {
					instance = new GameObject (_INSTNACE_NAME, typeof(LjsdkManager)).GetComponent<LjsdkManager>();
				}
			}
			return LjsdkManager.instance;
		}
	}
	
	private void Awake() {
		// The fixed name keeps the object findable by that name. The object is kept across scene
		// loads, and SDK resources are released on the app's pre-quit event.
		name = _INSTNACE_NAME;
		DontDestroyableOnLoad.Join (this.gameObject);
		GameApp.UniqueInstance.events.preQuit.handler += releaseResource;
	}
	
	/// <summary>
	/// 测试用方法：用于显示SDK返回提示
	/// </summary>
	/// <param name='info'>
	/// 提示内容
	/// </param>
	public void showAndroidToast(string info) {
		CommonTools.MessageBox(info);
	}
	
	
	/// <summary>
	/// 调用Login接口
	/// </summary>
	/// <param name="callback"></param>
	public void Login(System.Action<AccountCertifyError> callback){
		
		// Only one pending login callback is kept, so a new Login replaces it. onLoginSuccess or
		// onLoginFailed clears it after calling it.
		onLoginCallback = callback;
		using (Wrapper wrapper = new Wrapper()) {
			// The Wrapper is disposed at the end of the using block, which releases both Java
			// references.
			wrapper.@object.Call("Login", string.Empty);
		}
	}
	
	
	/// <summary>
	/// 退出回调
	/// </summary>
	/// <param name="msg">Message.</param>
	private void onLogout(string msg) {
		CommonTools.MessageBox (msg);
		// After all certifiers are reset, the preference is saved and the scene is relaunched.
		Singleton<AccountCertifier>.instance.ResetAll(delegate() {
			Singleton<AccountCertifier>.instance.SavePerference();
			RelaunchScene.Go();
		});
	}
	
	/// <summary>
	/// 调用SDK退出接口。
	/// </summary>
	public void exit() {
		CommonTools.Log("[LJSDK] exit");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currActivity.Call("exit");
		
		unityPlayer.Dispose();
		currActivity.Dispose();
	}
	
	/// <summary>
	/// 释放插屏接口。
	/// 游戏退出<b>必须</b>调用，否则插件展示缓存会导致，游戏异常退出。
	/// </summary>
	private void releaseResource() {
		CommonTools.Log("[LJSDK] releaseResource");
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currActivity.Call("releaseResource");
		
		unityPlayer.Dispose();
		currActivity.Dispose();
	}
	
	
	/// <summary>
	/// 渠道没有插屏退出，使用游戏内部退出接口（包括插屏提示）。
	/// </summary>
	/// <param name='msg'>
	/// Message.
	/// </param>
	private void onNo3rdExiterProvide(string msg) {
		CommonTools.Log("[LJSDK] onNo3rdExiterProvide" + msg);
		GameApp.UniqueInstance._ForceShowQuitPopup ();
	}
	
	/// <summary>
	/// 渠道内部退出，执行游戏内退出逻辑。
	/// </summary>
	/// <param name='msg'>
	/// Message.
	/// </param>
	private void onExit(string msg) {
		CommonTools.Log("[LJSDK] onExit" + msg);
		GameApp.UniqueInstance.ForceQuit ();
	}
	
	/// <summary>
	/// 在进入服务器时调用的方法
	/// </summary>
	private void onEnterServer() {
		setExtData ("enterServer");
	}
	
	/// <summary>
	/// 在创建角色时调用的方法
	/// </summary>
	private void onCreateUser() {
		setExtData ("createRole");
	}
	
	/// <summary>
	/// 在等级提升时调用的方法
	/// </summary>
	private void onLevelUp() {
		setExtData ("levelUp");
	}
	
	/// <summary>
	/// 提交数据给sdk接口，数据请提交实时的数据
	/// </summary>
	/// <param name="id">传入创建角色标识</param>
	private void setExtData (string id) {
		CommonTools.Log ("[LJSDK] setExtData: " + id);
		//角色id 请角色id不为空
		string roleid = UserDB.instance.gsn.ToString ();
		//角色名称不为空
		string roleName = UserDB.instance.name.ToString ();
		//等级，范围1~60
		int roleLevel = UserDB.instance.level;
		//服务器ID，范围从1开始
		int roleServerId = hack_serverId;
		//服务器名称，从1区开始，如果是1区，返回“1区服务器名”
		string serverName = hack_serverName;
		//角色余额，如果没有，返回0
		int roleBalance = hack_balance;
		//VIP等级，没有填写“0”
		int vipLevel = UserDB.instance.level;
		//工会，如果没有，返回“no party”
		string partyName = hack_partyName;
		
		//直接传入
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		// The arguments go to the activity's setExtData in this order. Role ID, name and level
		// come from UserDB, while server ID, server name, balance and party are fixed constants.
		jo.Call("setExtData", id, roleid,roleName,roleLevel,roleServerId,serverName,roleBalance,vipLevel,partyName);
		
		jc.Dispose();
		jo.Dispose();
	}
	
	private void onLoginSuccess(string msg) {
		// The message is a JSON object whose uid, channelid, productcode and token fields fill the
		// properties. For example, {"uid":"42","channelid":"7","productcode":"p","token":"t"} sets
		// uId to "42".
		JsonData jsonResult = JsonMapper.ToObject(msg);
		uId = (string) jsonResult["uid"];
		channelId = (string) jsonResult["channelid"];
		productCode = (string) jsonResult["productcode"];
		token = (string) jsonResult["token"];

		var app = GameApp.UniqueInstance;
		// From here on, the game's quit popup is replaced by the SDK exit call.
		app.SetCustomQuitPopup(exit);
		app.events.enterServer.handler += onEnterServer;
		app.events.createUser.handler += onCreateUser;
		app.events.levelUp.handler += onLevelUp;

		// The callback is cleared after use, so it reports only once per Login.
		if (onLoginCallback != null) {
			onLoginCallback (AccountCertifyError.None);
			onLoginCallback = null;
		}
	}

	private void onLoginFailed(string msg)
	{
		if (onLoginCallback != null) {
			// Any failure maps to UnknownError, and the message text is not used.
			onLoginCallback (AccountCertifyError.UnknownError);
			onLoginCallback = null;
		}
	}

	System.Action<AccountCertifyError> onLoginCallback;

	/// <summary>
	/// Holds the UnityPlayer class and its current activity for a single call. Dispose releases
	/// both.
	/// </summary>
	internal class Wrapper : System.IDisposable {
		internal AndroidJavaClass @class;
		internal AndroidJavaObject @object;

		public Wrapper() {
			@class = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			@object = @class.GetStatic<AndroidJavaObject>("currentActivity");
		}

		public void Dispose() {
			@class.Dispose();
			@object.Dispose();
		}
	}
}
