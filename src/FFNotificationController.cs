/*
 * Schedules and cancels local alarms and notifications and registers for remote push, all by
 * forwarding to FFMobileManager.CallActivityFunction, so each call does nothing off Android.
 * Registration sends the sender ID from FFMobileSettings. The native reply returns to
 * OnNotificationRegistered as a token string, which is wrapped in FFDeviceToken and dispatched to
 * listeners such as FFMobileInterface.
 */
using UnityEngine;

public class FFNotificationController : FFEventDispatcher
{	
	public const string METHOD_NOTIFICATION_REGISTERED = "OnNotificationRegistered";

//Unique Instance
	private static FFNotificationController instance = null;
	public static FFNotificationController UniqueInstance {
		get{
			if(instance == null){
				instance = GameObject.FindObjectOfType(typeof(FFNotificationController)) as FFNotificationController;
				if(instance == null) {
					instance = new GameObject(typeof(FFNotificationController).ToString(), typeof(FFNotificationController)).GetComponent<FFNotificationController>();
					Util.AddDontDestroyOnLoadObject(instance.gameObject);
				}
			}	
			
			return instance;
		}
	}

    /// <summary>
    /// Schedules only when the user has push enabled in UserDB; otherwise the call is dropped
    /// without notice. CancelLocalPush cancels by the same type value.
    /// </summary>
    public void SetLocalPush( int type, int sec, string msg ){
		if( UserDB.instance.pushEnable )
		{
			FFMobileManager.CallActivityFunction("SetAlarm", type, sec, msg);
		}
    }

	public void CancelLocalPush(int type) {
        FFMobileManager.CallActivityFunction("CancelAlarm", type);
    }
	
	public void CancelAllLocalPushes() {
        FFMobileManager.CallActivityFunction("CancelAllAlarms");
	}
	
    /// <summary>
    /// Sends the same native call as CancelAllLocalPushes.
    /// </summary>
    public void ClearLocalPushes(){
        FFMobileManager.CallActivityFunction("CancelAllAlarms");
    }

	public void AddNotification(int sec, string message, bool sound = true)
	{
		FFMobileManager.CallActivityFunction("AddNotification", sec, message);
	}

	public void ShowBanner( string title, string messgae)
	{
		FFMobileManager.CallActivityFunction("ShowToastNotification", messgae ,"1");
	}
	
	public void CancelNotifications()
	{
		FFMobileManager.CallActivityFunction("CancelNotifications");
	}
	
	public void RegisterForRemoteNotifications()
	{
		// Reads the sender ID from the settings asset, or a placeholder string when no asset is
		// loaded.
		FFMobileManager.CallActivityFunction("RegisterGCM", FFMobileSettings.Instance.GoogleSenderID);
	}
	
	public void OnNotificationRegistered(FFDeviceToken token) {
		Dispatch(METHOD_NOTIFICATION_REGISTERED, token);
	}
	
	/// <summary>
	/// String overload for the native reply; it wraps the token and goes through the dispatching
	/// overload, so listeners always receive an FFDeviceToken.
	/// </summary>
	public void OnNotificationRegistered(string tokenID) {
		OnNotificationRegistered(new FFDeviceToken(tokenID));
	}
}
