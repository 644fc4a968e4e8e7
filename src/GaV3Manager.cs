/*
 * Owns the single GoogleAnalyticsV3 tracker object. Create builds it inactive, fills in its
 * settings from the SDK entry and bundle info, and subscribes static handlers to game events. It
 * then activates the tracker and starts a session. The handlers forward user id, scene,
 * tutorial-skip, focus-loss and quit events to the tracker. OnReset unsubscribes the handlers,
 * stops the session and destroys the object.
 */
using UnityEngine;

using System;

// 便利クラス（nameをつけて書きたくない所用）
public static class GaV3Manager
{	
	private const string _INSTNACE_NAME = "@GoogleAnalytics";

	public static GoogleAnalyticsV3 impl
	{
		get;
		internal set;
	}
	
	public static void Create(LaunchProfile.ExtSdk sdk)
	{
		// DestroyImmediate removes any earlier tracker at once, so two never exist at the same
		// time.
		if (impl != null) {
			MonoBehaviour.DestroyImmediate(impl.gameObject);
			impl = null;
		}
		var obj = new GameObject (_INSTNACE_NAME);
		// Created inactive so all fields are set in OnCreate before the component is activated.
		obj.SetActive (false);
		impl = obj.AddComponent<GoogleAnalyticsV3>();
		OnCreate (sdk);
	}

	private static void OnCreate (LaunchProfile.ExtSdk sdk)
	{  
		// One appId serves as the tracking code for Android, iOS and every other platform.
		impl.androidTrackingCode	= impl.IOSTrackingCode = impl.otherTrackingCode = sdk.appId;
		impl.productName			= LaunchEnv.bundleInfo.productName;
		impl.bundleIdentifier		= LaunchEnv.bundleInfo.id;
		impl.bundleVersion			= LaunchEnv.bundleInfo.versionCode.ToString ();
		impl.UncaughtExceptionReporting	= true;
		impl.sendLaunchEvent		= true;
		impl.sessionTimeout			= 1800;
		impl.dispatchPeriod			= 1800;

		RemoveHandlers ();
		var events = GameApp.UniqueInstance.events;
		// The handlers are removed before being added on each Create, and removed again on reset.
		events.createUser.handler	+= OnSetUserId;
		events.enterServer.handler	+= OnSetUserId;
		events.sceneLoad.handler	+= OnLoadScene;
		events.tutorialSkip.handler	+= OnTutorialSkip;
		events.loseFocus.handler	+= OnLostFocus;
		events.quit.handler			+= OnQuit;
		DontDestroyableOnLoad.Join (OnReset);

		impl.gameObject.SetActive (true);
		impl.StartSession ();
	}

	private static void RemoveHandlers ()
	{
		var events = GameApp.UniqueInstance.events;
		events.createUser.handler	-= OnSetUserId;
		events.enterServer.handler	-= OnSetUserId;
		events.sceneLoad.handler	-= OnLoadScene;
		events.tutorialSkip.handler	-= OnTutorialSkip;
		events.loseFocus.handler	-= OnLostFocus;
		events.quit.handler			-= OnQuit;
	}

	private static void OnReset ()
	{
		RemoveHandlers ();
		impl.StopSession ();
		impl.Dispose ();
		GameObject.Destroy (impl.gameObject);
	}

	private static void OnSetUserId ()
	{
		// The gsn, written with the "G" format, becomes the user id override.
		impl.SetUserIDOverride (UserDB.instance.gsn.ToString ("G"));
	}

	private static void OnLoadScene (string level)
	{
		impl.LogScreen (level);
	}

	private static void OnError (object message)
	{
		try {
			var exMessage = "[ERROR] " + message.ToString ();
			impl.LogException (exMessage, false);
		} catch (Exception) {
		}
	}

	private static void OnTutorialSkip (int tutorialId)
	{
		// For tutorialId 5, this gives the category Tutorial_5 and the action Tutorial_5_skip.
		var eventCategory = string.Format ("Tutorial_{0:D}", tutorialId);
		var eventAction = string.Format ("Tutorial_{0:D}_skip", tutorialId);
		impl.LogEvent (eventCategory, "skip", eventAction, 1);
	}

	private static void OnLostFocus ()
	{
		impl.DispatchHits ();
	}

	private static void OnQuit ()
	{
		// Stops and flushes on quit. Unlike OnReset, it leaves the handlers and the object in
		// place.
		impl.StopSession ();
		impl.DispatchHits ();
		impl.Dispose();
	}
}
