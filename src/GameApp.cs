using System;

using UnityEngine;

/// <summary>
/// Persistent app singleton. It survives scene loads, shows the quit confirmation and raises
/// app-level events.
/// </summary>
public class GameApp : MonoBehaviour
{
	/* public property; */

	/// <summary>
	/// ゲーム内イベント
	/// </summary>
	public class Events
	{
		/// <summary>
		/// 終了前イベント
		/// </summary>
		public CommonTools.SafeEvent preQuit = new CommonTools.SafeEvent();
		/// <summary>
		/// ユーザー作成済みか？でイベント
		/// </summary>
		public CommonTools.SafeEvent createUser = new CommonTools.SafeEvent();
		/// <summary>
		/// 接続済み？でイベント
		/// </summary>
		public CommonTools.SafeEvent enterServer = new CommonTools.SafeEvent();
		/// <summary>
		/// レベルアップ
		/// </summary>
		public CommonTools.SafeEvent levelUp = new CommonTools.SafeEvent();
		/// <summary>
		/// シーン読み込み
		/// </summary>
		public CommonTools.SafeEvent<string> sceneLoad = new CommonTools.SafeEvent<string>();
		/// <summary>
		/// サーバーエラーでイベント
		/// </summary>
		public CommonTools.SafeEvent<object> error = new CommonTools.SafeEvent<object>();
		/// <summary>
		/// チュートリアルスキップイベント
		/// </summary>
		public CommonTools.SafeEvent<int> tutorialSkip = new CommonTools.SafeEvent<int>();
		/// <summary>
		/// 終了イベント
		/// </summary>
		public CommonTools.SafeEvent quit = new CommonTools.SafeEvent();
		/// <summary>
		/// フォーカスが外れているイベント
		/// </summary>
		public CommonTools.SafeEvent loseFocus = new CommonTools.SafeEvent();
	}
	/// <summary>
	/// One shared Events object per instance. Handlers subscribe here, so replacing it would drop
	/// every existing subscription.
	/// </summary>
	public Events events = new Events();
	
	/* public method */
	/// <summary>
	/// 作成
	/// 未作成の場合はインスタンス取得で作成され、Awakeが走って初期化されるはず。
	/// </summary>
	public static void Create()
	{
		// Reading the property is enough: it finds or creates the instance, and Awake then joins
		// it to the persistent objects.
		GameApp tmp = UniqueInstance;
	}
	/// <summary>
	/// 破棄
	/// </summary>
	public static void Destory()
	{
		// Clearing the static field after destroying lets the next UniqueInstance build a fresh
		// object instead of returning a destroyed one.
		if (instance != null)
		{
			DestroyImmediate(instance.gameObject);
			instance = null;
		}
	}
	/// <summary>
	/// インスタンス取得
	/// </summary>
	public static GameApp UniqueInstance
	{
		get {
			if (instance == null)
			{
				// A GameApp already placed in the scene is reused before a new one is made, so
				// only one instance is expected.
				instance = UnityEngine.Object.FindObjectOfType(typeof(GameApp)) as GameApp;
				
				if (instance == null)
				{
					// Adding the component runs Awake at once, so the new object is persistent
					// before it is returned.
					instance = new GameObject(_INSTNACE_NAME, typeof(GameApp)).GetComponent<GameApp>();
				}
			}
			return instance;
		}
	}
	
	/// <summary>
	/// 終了
	/// 終了時に実行するアクションを設定しておく
	/// </summary>
	public void SetCustomQuitPopup( Action aQuitPopupAction )
	{
		customQuitPopupAction = aQuitPopupAction;
	}

	/// <summary>
	/// 終了
	/// SetCustomQuitPopup()で設定されたアクションがあればそれを実行
	/// </summary>
	public void Quit()
	{
		// A custom action replaces the default popup entirely. Passing null to SetCustomQuitPopup
		// restores the default.
		if (customQuitPopupAction != null)
		{
			customQuitPopupAction.Invoke();
		}
		else 
		{
			ShowQuitGamePopup();
		}
	}
	/// <summary>
	/// 強制終了
	/// </summary>
	public void ForceQuit()
	{
		// This skips any confirmation but still fires preQuit.
		_implQuit();
	}
	/// <summary>
	/// 強制表示
	/// </summary>
	public void _ForceShowQuitPopup()
	{
		ShowQuitGamePopup();
	}
	
	/* private property. */
	private const string _INSTNACE_NAME = "@GameApp";
	
	/* static private property. */
	private static GameApp instance;
	
	/* private property */
	private System.Action customQuitPopupAction;
	/// <summary>
	/// Guards against stacking a second quit popup. It is only reset when the popup answers.
	/// </summary>
	private bool isAppearQuitPopup = false;
	
	/* private method */
	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		// Keeps this object alive across scene loads, so the events and subscriptions persist.
		DontDestroyableOnLoad.Join(gameObject);
	}
	
	/// <summary>
	/// 終了ポップアップ表示
	///  private method.
	/// </summary>
	private void ShowQuitGamePopup()
	{
		if (!isAppearQuitPopup)
		{
			// Input is unlocked first so the popup can be tapped even while NGUI input is blocked.
			CommonTools.UnlockInputForNGUI(); // 入力ブロック解除
			isAppearQuitPopup = true;
			UIPopup messageBox = CommonTools.MessageBox(Localization.instance.Get("COMMONTOOLS_QUITGAME"), UIPopupType.YN, OnExitPopup);
			// Moving to z -500 places the popup in front of other NGUI widgets.
			messageBox.transform.localPosition = new Vector3(messageBox.transform.localPosition.x, messageBox.transform.localPosition.y, -500);
		}
	}
	
	/// <summary>
	/// 終了ポップアップ押された場合
	///  private method.
	/// </summary>
	private void OnExitPopup(UIPopupState state)
	{
		// Reset before acting, so choosing "no" lets the popup be shown again.
		isAppearQuitPopup = false;
		if (state == UIPopupState.SUBMIT)
		{
			_implQuit();
		}
	}
	
	/// <summary>
	/// 終了時の実装
	///  private method.
	/// </summary>
	private void _implQuit()
	{
		// preQuit fires before Application.Quit, letting handlers finish their work while the app
		// is still running. The quit event is raised separately, from OnApplicationQuit.
		events.preQuit.Fire();
		Application.Quit();
	}
	
	/// <summary>
	/// アプリケーション終了時
	/// </summary>
	void OnApplicationQuit()
	{
		events.quit.Fire();
	}
	
	/// <summary>
	/// アプリケーションのフォーカスイベント
	/// </summary>
	void OnApplicationFocus(bool isFocus)
	{
		// Only focus loss is reported; regaining focus raises nothing.
		if (!(isFocus))
		{
			events.loseFocus.Fire();
		}
	}
	
}
