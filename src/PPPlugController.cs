/*
 * Wraps one Java object on Android in static methods. initialize creates it once, using the
 * current Unity activity and a game-object name. Every other method forwards its arguments to the
 * Java method of the same name and returns the Java result where a return type is declared. All
 * forwarding methods need a successful initialize first, since ppFacade stays null until then. Two
 * methods only write a console message and reach no Java code.
 */
using UnityEngine;

public class PPPlugController : MonoBehaviour 
{
	/// <summary>
	/// Shared by all calls. Once set, it is never replaced, so a second initialize with another
	/// name has no effect.
	/// </summary>
	private static AndroidJavaObject ppFacade;

	/*********************************************************************
		Public APIs
	*********************************************************************/

	public static void initialize(string gameObject) 
	{
		// If currentActivity is null, nothing is created, and a later initialize call can try
		// again.
		if (ppFacade == null) {
			AndroidJavaClass jc = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity");

			if (jo != null) 
			{
				ppFacade = new AndroidJavaObject("com.pmangplus.unity3d.PPFacade");
				ppFacade.Call("initialize", jo, gameObject);
			}
		}
	}

	public static void setProperties(string jsonString) 
	{
		ppFacade.Call("setProperties", jsonString);
	}

	public static bool openDashboard(int selectedTabId) 
	{
		return ppFacade.Call<bool>("openDashboard", selectedTabId);
	}

	public static bool openAchievement() 
	{
		return ppFacade.Call<bool>("openAchievement");
	}

	public static bool openLeaderboard() 
	{
		return ppFacade.Call<bool>("openLeaderboard");
	}

	public static bool openLeaderboardDetail(long boardSrl) 
	{
		return ppFacade.Call<bool>("openLeaderboardDetail", boardSrl);
	}

	public static bool openPromotionBanner(string selectionByKeyword) 
	{
		return ppFacade.Call<bool>("openPromotionBanner", selectionByKeyword);
	}

	public static bool openCustomerCenter() 
	{
		return ppFacade.Call<bool>("openCustomerCenter");
	}

	public static bool purchase(string storeInAppId) 
	{
		return ppFacade.Call<bool>("purchase", storeInAppId);
	}
	public static void setPurchaseProperties(string purchaseId, string properties) 
	{
		// PPSample's onQueryPurchaseProperties calls this, so its data reaches only the console.
		Debug.Log("This method was removed.");
	}

	public static void finishPurchase(string purchaseId) 
	{
		ppFacade.Call("finishPurchase", purchaseId);
	}

	public static void retryUnfinishedPurchase() 
	{
		ppFacade.Call("retryUnfinishedPurchase");
	}

	public static void retrieveUnfinishedPurchaseItemCount() 
	{
		ppFacade.Call("retrieveUnfinishedPurchaseItemCount");
	}

	public static void restoreCompletedPurchases() 
	{
		Debug.Log("This method was removed.");
	}

	public static long exportContacts() 
	{
		return ppFacade.Call<long>("exportContacts");
	}

	public static void login() 
	{
		ppFacade.Call("login");
	}

	public static void request(string path, string jsonParam, string method, bool requireAccessToken, string extraInfo) 
	{
		// AndroidJavaObject.Call passes arguments by position, so their order must match the Java
		// method's parameters.
		ppFacade.Call("request", path, jsonParam, method, requireAccessToken, extraInfo);
	}

	public static void resetDevice() 
	{
		ppFacade.Call("resetDevice");
	}

	public static void sendInvitation(string encPhoneNumber, string snsUserSrl, string rewardId) 
	{
		ppFacade.Call("sendInvitation", encPhoneNumber, snsUserSrl, rewardId);
	}

	public static void checkUseServerSMS(string encPhoneNumber) 
	{
		ppFacade.Call("checkUseServerSMS", encPhoneNumber);
	}

	public static void shareInvitation() 
	{
		ppFacade.Call("shareInvitation");
	}

	public static int checkNetworkStatus() 
	{
		return ppFacade.Call<int>("checkNetworkStatus");
	}
}
