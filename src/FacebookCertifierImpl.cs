/*
 * Certifies the account through Facebook login and requires the "public_profile" permission. Start
 * initializes the SDK if needed, then either checks the permissions of an existing login or logs
 * in. Permission checks and login results feed into each other until the permission is granted or
 * the single login attempt is used up. OnEnd sets isCertified and delivers the result to the Start
 * callback once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using MiniJSON;


public class FacebookCertifierImpl : AccountCertifierImpl
{
	static readonly string[] permissionS = { "public_profile" };
	const int loginTryCountLimit = 1;

	private System.Action<AccountCertifyError> _onEnd;

	private int loginTryCount;

	static void HACK_LOG(string message)
	{
		Debug.Log("[FACEBOOK]" + message);
	}

	public FacebookCertifierImpl()
	{

	}

	public override bool Start(System.Action<AccountCertifyError> endCallback)
	{
		_onEnd = endCallback;

		if (FB.IsInitialized) {
			OnInit ();
		} else {
			FB.Init(OnInit);
		}
		return true;
	}

	public override void Reset(System.Action callback)
	{
		FB.Logout();
		base.Reset (callback);
	}

	public override string accountId
	{
		get
		{
			return FB.UserId;
		}
	}
	public override string accessToken
	{
		get
		{
			return FB.AccessToken;
		}
	}

	private void OnInit()
	{
		// The login counter is reset on each init, so each Start allows one login attempt.
		loginTryCount = 0;
		if (FB.IsLoggedIn 
		    && !string.IsNullOrEmpty(accessToken))
		{
			CheckPermission();
		}
		else
		{
			LogIn();
		}
	}

	public void CheckPermission()
	{
		FB.API ("/v2.2/me/permissions", Facebook.HttpMethod.GET, OnCheckPermission);
	}

	private void OnCheckPermission(FBResult result)
	{

		bool done = false;

		// Each entry with status "granted" removes its permission from this set, and done is true
		// only when the set empties. For example, data holding
		// {"permission":"public_profile","status":"granted"} leaves it empty.
		var requiredPermissions = new HashSet<string>(permissionS);

		if(!string.IsNullOrEmpty(result.Error))
		{
			CommonTools.LogError("FB Check permission fail: "+result.Error);
		} else if (string.IsNullOrEmpty(result.Text))
		{
			CommonTools.LogError("FB Check permission fail: empty result text ");
		}else{
			var jsonObject =  Json.Deserialize(result.Text) as Dictionary<string, object>;
			if (jsonObject.ContainsKey("data") && jsonObject ["data"] != null) {
				var list = jsonObject ["data"] as List<object>;

				for (var i = 0; i < list.Count; i++) {
					if (requiredPermissions.Count == 0) {
						break;
					}

					var dict = list[i] as Dictionary<string, object>;
					var permission = (string)dict["permission"];
					var status = (string)dict["status"];
					if (status == "granted") {
						requiredPermissions.Remove(permission);
					}
				}

				done = (requiredPermissions.Count == 0);
			}
		}

		if (!done) { // DO LOGIN
			if (Debug.isDebugBuild) {
				var builder = new StringBuilder ();
				builder.Append ("FB is not permited : ");
				foreach (var missing in requiredPermissions) {
					builder.Append(missing);
					builder.Append(',');
				}
				CommonTools.Log (builder.ToString());
			}
			LogIn ();
		} else { // DONE
			OnEnd (AccountCertifyError.None);
		}
	}

	public void LogIn()
	{
		// With a limit of 1, a second call in the same attempt ends with InsufficientPermission.
		// This happens when login succeeds but the permission check still finds the permission
		// missing.
		if (loginTryCount < loginTryCountLimit) {
			loginTryCount++;
			FB.Login (string.Join (",", permissionS), OnLogin);
		} else {
			OnEnd (AccountCertifyError.InsufficientPermission);
		}
	}

	private void OnLogin(FBResult result)
	{
		// An empty access token after login is treated as the user declining, whatever
		// result.Error holds.
		if (string.IsNullOrEmpty(accessToken)) {
			OnEnd (AccountCertifyError.DecliendByUser);
			return;
		}

		if (string.IsNullOrEmpty(result.Error)) {
			CheckPermission();
		} else {
			CommonTools.LogError("FB Login fail fail: "+result.Error);
			LogIn();
		}
	}

	private void OnEnd(AccountCertifyError error)
	{
		this.isCertified = error == AccountCertifyError.None;
		if (_onEnd != null)
		{
			// The callback is cleared before it is called, so a later result cannot report a
			// second time.
			var callback = _onEnd;
			_onEnd=null;
			callback(error);
		}
	}
}
