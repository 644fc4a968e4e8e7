// Stands in for the Facebook Unity SDK 6.x (FB, FBResult, FBSettings, Facebook.HttpMethod and its
// callback delegates). Facebook.MiniJSON is written apart. No account is signed in on this machine:
// a login answers cancelled and a Graph API call answers not signed in.
using UnityEngine;

namespace Facebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);

	public enum HttpMethod
	{
		GET,
	}
}

/// <summary>
/// Text is the JSON body of the answer, Error the failure message or null.
/// </summary>
public class FBResult
{
	public FBResult(string text, string error)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
}

/// <summary>
/// The settings asset loaded as Resources "FacebookSettings".
/// </summary>
public class FBSettings : ScriptableObject
{
	public string[] AppIds = new string[0];
	public int SelectedAppIndex;
}

public static class FB
{
	public static bool IsInitialized { get; private set; }

	/// <summary>
	/// Stays false: no Facebook account is signed in here.
	/// </summary>
	public static bool IsLoggedIn
	{
		get { return false; }
	}

	public static string UserId
	{
		get { return string.Empty; }
	}

	public static string AccessToken
	{
		get { return string.Empty; }
	}

	public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		IsInitialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	/// <summary>
	/// The login dialog is closed unanswered: the callback gets a cancelled result and no token.
	/// </summary>
	public static void Login(string scope, Facebook.FacebookDelegate callback)
	{
		if (callback != null)
		{
			callback(new FBResult("{\"cancelled\":true}", null));
		}
	}

	public static void Logout()
	{
	}

	public static void API(string query, Facebook.HttpMethod method, Facebook.FacebookDelegate callback)
	{
		if (callback != null)
		{
			callback(new FBResult(string.Empty, "not signed in"));
		}
	}

	public static void ActivateApp()
	{
	}
}
