/*
 * Static login, friend-list and messaging entry points that do no work here: Init always reports
 * success, HasTokens always reports no tokens, the action methods return at once, and the three
 * getters return string.Empty.
 */
using UnityEngine;

public class KakaoController
{
	public static bool Init(string properties, string gameObjectName)
	{
		return true;
	}

	public static bool HasTokens()
	{
		return false;
	}

	public static void Login()
	{
		
	}

	public static void Logout()
	{

	}

	public static void UnRegister()
	{

	}

	public static void FriendList()
	{

	}

	public static void SendMessage(string friendUserId, string msg, string executeUrl)
	{

	}

	public static void SendInviteMessage(string friendUserId, string templateId, string msg, string executeUrl)
	{

	}

	public static string GetExecuteUrl()
	{
		return string.Empty;
	}

	public static string GetAccessToken()
	{
		return string.Empty;
	}

	public static string GetRefreshToken()
	{
		return string.Empty;
	}
}
