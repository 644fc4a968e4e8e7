/*
 * Sends this game's client requests to the server and routes each reply back to its caller, all
 * through one MonoBehaviour singleton. Most public request coroutines fill a WWWForm and yield to
 * RequestStart, which posts it to ServerAddress plus an endpoint name, waits up to ten seconds,
 * keeps any returned session cookie and hands the reply to ResultInvoker. ResultInvoker unpacks
 * gzip bodies, parses the JSON into a dictionary, shows popups for transport failures and server
 * ERROR codes, and calls the caller's ResultHandler. Requests made with errorRetry store their
 * form, address and handler in shared fields so the retry popup can replay the latest one through
 * RetryRequest. Focus and quit events drive a seed-then-cookie exchange that ends in an "alive"
 * post, and a "logout" post.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zlib;
using MiniJSON;
using UnityEngine;

/// <summary>
/// Request methods return IEnumerator and do nothing until started as a coroutine; each then calls
/// StartCoroutine on this component itself, so this GameObject must stay active for requests to
/// run.
/// </summary>
public class NetworkManager : MonoBehaviour
{
	/// <summary>
	/// Unity creates components itself, so setup lives in Awake rather than in this constructor.
	/// </summary>
	public NetworkManager()
	{
	}

	/// <summary>
	/// True once a request has failed or timed out (set in ResultInvoker); reset to false in Awake
	/// and when the user answers the retry popup in StartRetryRequest. Only this class can change
	/// it.
	/// </summary>
	public bool IsNotConnectedPopup
	{
		get
		{
			return this.isNotConnectedPopup;
		}
		private set
		{
			this.isNotConnectedPopup = value;
		}
	}

	/// <summary>
	/// Keeps the first NetworkManager as the shared instance; any later copy removes itself, so
	/// exactly one stays reachable through NetworkManager.instance.
	/// </summary>
	private void Awake()
	{
		if (null == NetworkManager.instance)
		{
			NetworkManager.instance = this;
			// Clears the flag as the singleton is claimed, so a fresh instance starts without a
			// pending not-connected state.
			NetworkManager.instance.IsNotConnectedPopup = false;
		}
		else
		{
			// Destroys the whole GameObject of the duplicate, not just this component, so anything
			// else on that object goes with it.
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Drops the session cookie so the next RequestStart adds no Cookie header. Null and the
	/// initial empty string are treated alike by the IsNullOrEmpty checks; a later reply carrying
	/// SET-COOKIE stores a new value.
	/// </summary>
	public void ClearCookie()
	{
		CommonTools.Log("Clear Cookie");
		this.cookie = null;
	}

	private void OnApplicationQuit()
	{
		// Posts only when UserDB exists and holds a positive gsn; with gsn 0 no logout request is
		// made.
		if (null != UserDB.instance && 0L < UserDB.instance.gsn)
		{
			WWWForm form = new WWWForm();
			// The empty form still gets the "0" field in RequestStart. errorRetry is false, so the
			// retry fields are left alone, no indicator is shown and a failure brings up no popup;
			// OnResult is null, so the reply is only logged.
			base.StartCoroutine(this.RequestStart(form, "logout", null, false));
		}
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		// Runs only when focus comes back (focusStatus true), UserDB holds a positive gsn and no
		// NetworkIndicator instance exists.
		if (focusStatus && null != UserDB.instance && 0L < UserDB.instance.gsn && null == NetworkIndicator.instance)
		{
			// Starts the chain RequestXignCookieEncSeed, then OnXignCookieEncSeed, then the
			// OnXigncodeCookie event, which finally calls SendAlive once through the stored
			// callback.
			base.StartCoroutine(NetworkManager.instance.RequestXignCookieEncSeed(new Action(this.SendAlive)));
		}
	}

	/// <summary>
	/// Used as the callback once a new XigncodeCookie has arrived, so the "alive" post carries the
	/// value just received.
	/// </summary>
	public void SendAlive()
	{
		WWWForm www_form = new WWWForm();
		www_form.AddField("xigncode_cookie", this.XigncodeCookie);
		www_form.AddField("os", UserDB.instance.os);
		// errorRetry false: a failed "alive" post shows no retry popup and does not replace the
		// stored retry request.
		base.StartCoroutine(this.RequestStart(www_form, "alive", null, false));
	}

	/// <summary>
	/// Single exit point for RequestStart and RetryRequest. A transport failure (WWW error or
	/// timeout) never reaches OnResult. Otherwise the body is decoded to a dictionary and OnResult
	/// gets (dict, null) on success or (dict, error text) for most server errors. Server error
	/// 67000 and error 9 return without calling OnResult.
	/// </summary>
	private void ResultInvoker(WWW www, NetworkManager.ResultHandler OnResult, bool errorRetry, bool disconnected)
	{
		// Unlocks input on every path, including the early return for 67000; this is the
		// counterpart of LockInputForNGUI in the battle-start requests and in RetryRequest.
		CommonTools.UnlockInputForNGUI();
		// disconnected alone covers a timeout with no WWW error; either condition takes the
		// failure path.
		if (www.error != null || disconnected)
		{
			if (www.error != null)
			{
				CommonTools.Log(www.error);
				// Disposed here only when an error was reported.
				www.Dispose();
			}
			if (errorRetry)
			{
				// With errorRetry the user gets a yes/no popup whose answer goes to
				// StartRetryRequest; without it the failure is silent apart from the flag set
				// below.
				CommonTools.MessageBox(Localization.instance.Get("NETWORKMNG_MSG01"), UIPopupType.YN, new ClickDelegate(this.StartRetryRequest), null, null, false);
			}
			// Set even when no popup was shown, so callers can still check IsNotConnectedPopup
			// after an errorRetry=false request fails.
			this.IsNotConnectedPopup = true;
			if (FETutorial.IsActive() && null != FETutorial.inst.tapLock)
			{
				// Passes true on failure; StartRetryRequest later passes false to the same
				// ReleaseTemporaryLock.
				FETutorial.inst.tapLock.ReleaseTemporaryLock(true);
			}
		}
		else
		{
			string result = string.Empty;
			if (www.responseHeaders.ContainsKey("CONTENT-ENCODING") && www.responseHeaders["CONTENT-ENCODING"] == "gzip")
			{
				// ms collects the inflated bytes; stream wraps the raw response so GZipStream can
				// read it.
				MemoryStream ms = new MemoryStream();
				Stream stream = new MemoryStream(www.bytes);
				using (GZipStream decompress = new GZipStream(stream, CompressionMode.Decompress))
				{
					byte[] buf = new byte[4096];
					int decompressedByteReadSize = 0;
					// Reads up to 4096 bytes per pass until Read returns 0. For a 10,000-byte
					// inflated body the passes return 4096, 4096 and 1808, then 0 ends the loop.
					while ((decompressedByteReadSize = decompress.Read(buf, 0, buf.Length)) > 0)
					{
						ms.Write(buf, 0, decompressedByteReadSize);
					}
				}
				// The inflated bytes are decoded as UTF-8 before JSON parsing.
				result = Encoding.UTF8.GetString(ms.ToArray());
				ms.Dispose();
				stream.Dispose();
			}
			else
			{
				result = www.text;
			}
			// Disposed only after bytes or text have been read, since the body is not read from
			// www after this.
			www.Dispose();
			// Logs the full decoded body, including any tokens the server returned.
			CommonTools.Log(result);
			// d is null when the body is not a JSON object (for example an array or a bare value);
			// that case skips the ERROR checks and reaches the final else-if, which calls
			// OnResult(null, null).
			Dictionary<string, object> d = Json.Deserialize(result) as Dictionary<string, object>;
			if (null != d && d.ContainsKey("ERROR"))
			{
				if (null != d["ERROR"])
				{
					// Compares string forms, so a numeric 67000 and the string "67000" both match.
					// This case ends processing with no popup and no OnResult call.
					if (d["ERROR"].ToString() == 67000.ToString())
					{
						return;
					}
					if (d["ERROR"].ToString() == 9.ToString())
					{
						// {0:D3} pads to three digits, so code 9 looks up the localization key
						// "GAMEERR_009".
						string msg = Localization.instance.Get(string.Format("GAMEERR_{0:D3}", 9));
						// The OK button runs UIPopup.OnOkReLogin; OnResult is not called for this
						// code.
						CommonTools.MessageBox(msg, UIPopupType.OK, new ClickDelegate(UIPopup.OnOkReLogin), null, null, false);
					}
					else
					{
						// The server can add an ERROR_NO_MSGBOX key to suppress the popup;
						// OnResult below is called either way.
						if (!d.ContainsKey("ERROR_NO_MSGBOX"))
						{
							int errorCode = 0;
							try
							{
								// Convert.ToInt32 accepts the long that JSON numbers usually parse
								// to and numeric strings; a non-numeric string throws
								// FormatException and a value beyond int range throws
								// OverflowException.
								errorCode = Convert.ToInt32(d["ERROR"]);
							}
							catch (Exception e)
							{
								CommonTools.Log("Cant cast Error code " + e);
								// On a failed conversion a code-1 box is shown; the finally block
								// then still runs with errorCode left at 0 and passes 0 on to
								// GameErrorMessageBox.
								CommonTools.GameErrorMessageBox(1, null);
							}
							finally
							{
								// Code 3101 is shown as 3102 when GameDB.instance.vipEnabled is
								// false; OnResult still receives the server's original text
								// "3101".
								if (errorCode == 3101 && !GameDB.instance.vipEnabled)
								{
									errorCode = 3102;
								}
								// Code 421 shows no error box; it asks a PvEManager in the scene,
								// if there is one, to run OnClickRewardPveWeeklyReset.
								if (errorCode == 421)
								{
									PvEManager pm = (UnityEngine.Object.FindObjectOfType(typeof(PvEManager)) as PvEManager);
									if (null != pm)
									{
										// SendMessage with DontRequireReceiver does nothing when
										// no component on that object has the method.
										pm.SendMessage("OnClickRewardPveWeeklyReset", SendMessageOptions.DontRequireReceiver);
									}
								}
								else
								{
									CommonTools.GameErrorMessageBox(errorCode, null);
								}
							}
						}
						if (OnResult != null)
						{
							// The error argument is the server's ERROR value as text, for example
							// "3101", even when a popup was already shown.
							OnResult(d, d["ERROR"].ToString());
						}
					}
				}
				else
				{
					// An ERROR key with a null value shows the whole raw body in the popup, with a
					// re-login OK button.
					CommonTools.MessageBox(result, UIPopupType.OK, new ClickDelegate(UIPopup.OnOkReLogin), null, null, false);
					if (OnResult != null)
					{
						// Here the error argument is the entire body text, not a code.
						OnResult(d, result);
					}
				}
			}
			else if (OnResult != null)
			{
				// Success path: no ERROR key, and error is null, which callbacks use to tell
				// success apart from failure.
				OnResult(d, null);
			}
		}
	}

	/// <summary>
	/// Shows the indicator and sets its "trying to connect" message.
	/// </summary>
	private IEnumerator CheckTimeOut()
	{
		NetworkIndicator.Init();
		float timeoutForWaitScreen = 0f;
		float time = 0f;
		// timeoutForWaitScreen is 0, so the loop body never runs and the message is set in the
		// same frame as Init.
		while (time < timeoutForWaitScreen)
		{
			time += Time.deltaTime;
			yield return null;
		}
		NetworkIndicator.SetMessage(Localization.instance.Get("TRYTOCONNECT_NETWORK"));
		yield break;
	}

	/// <summary>
	/// Answer handler for the not-connected popup: SUBMIT replays the last stored request; any
	/// other answer wipes MemPlayerPrefs and restarts through RelaunchScene.
	/// </summary>
	private void StartRetryRequest(UIPopupState state)
	{
		if (FETutorial.IsActive() && null != FETutorial.inst.tapLock)
		{
			// Passes false here, while the failure path in ResultInvoker passes true to the same
			// call.
			FETutorial.inst.tapLock.ReleaseTemporaryLock(false);
		}
		// Cleared before either branch, so a new failure inside RetryRequest can set it again.
		this.IsNotConnectedPopup = false;
		if (state == UIPopupState.SUBMIT)
		{
			base.StartCoroutine(this.RetryRequest());
		}
		else
		{
			// Runs before RelaunchScene.Go, so the relaunched scene starts with cleared
			// MemPlayerPrefs.
			MemPlayerPrefs.instance.DeleteAll();
			RelaunchScene.Go();
		}
	}

	/// <summary>
	/// Replays the last errorRetry request using _wwwForm, _serverAddress and _resultHandler.
	/// Unlike RequestStart it does not call IncreaseBattleSrl, add the "0" field again or store
	/// SET-COOKIE.
	/// </summary>
	private IEnumerator RetryRequest()
	{
		// _serverAddress starts as string.Empty, so nothing is sent until at least one errorRetry
		// request has stored its state.
		if (this._wwwForm != null && this._serverAddress != string.Empty)
		{
			// Locks input for the replay; ResultInvoker unlocks it when the reply or failure is
			// handled.
			CommonTools.LockInputForNGUI();
			NetworkIndicator.Init();
			Hashtable header = new Hashtable();
			if (this.compressMode)
			{
				// Header rules match RequestStart, so the replay carries the same gzip request and
				// current cookie.
				header["accept-encoding"] = "gzip";
			}
			if (!string.IsNullOrEmpty(this.cookie))
			{
				header["Cookie"] = this.cookie;
			}
			// The stored form is the same object RequestStart sent, already holding the "0" field,
			// so the same body is posted again.
			WWW www = new WWW(this._serverAddress, this._wwwForm.data, header);
			float waitingtime = 0f;
			// Same ten-second limit as RequestStart, counted from Time.deltaTime each frame.
			while (!www.isDone && www.error == null && waitingtime < 10f)
			{
				waitingtime += Time.deltaTime;
				yield return 0;
			}
			// Closed on every outcome, since this path always opened the indicator.
			NetworkIndicator.Close();
			bool disconnected = false;
			if (www.error != null || waitingtime >= 10f)
			{
				disconnected = true;
				if (waitingtime >= 10f)
				{
					CommonTools.Log("Network timeout !!");
				}
			}
			// errorRetry is true, so another failure brings up the popup again; the user can keep
			// retrying or choose the relaunch branch.
			this.ResultInvoker(www, this._resultHandler, true, disconnected);
		}
		yield break;
	}

	/// <summary>
	/// Shared sender for almost every request: posts wwwform to ServerAddress + requestTarget,
	/// waits, then calls ResultInvoker in the same frame the wait ends. A caller yielding on this
	/// coroutine therefore resumes after OnResult has run or the failure popup has been raised.
	/// errorRetry defaults to true.
	/// </summary>
	public IEnumerator RequestStart(WWWForm wwwform, string requestTarget, NetworkManager.ResultHandler OnResult, bool errorRetry = true)
	{
		// Passes the endpoint name to UserDB.instance.IncreaseBattleSrl on every request,
		// including "logout" and "alive", before anything is sent.
		UserDB.instance.IncreaseBattleSrl(requestTarget);
		CommonTools.Log(requestTarget);
		// Only retryable requests overwrite the stored retry state, so the popup always replays
		// the most recent errorRetry request, not an errorRetry=false one that failed later.
		if (errorRetry)
		{
			this._wwwForm = wwwform;
			// Plain string concatenation with no separator: ServerAddress must end where an
			// endpoint can be appended directly. Targets such as "infinityTower/clear" show that
			// endpoints may carry path segments.
			this._serverAddress = this.ServerAddress + requestTarget;
			this._resultHandler = OnResult;
			NetworkIndicator.Init();
		}
		// Every request form gets a "0" field with value 0; because _wwwForm is the same object,
		// the stored retry form includes it too.
		wwwform.AddField("0", 0);
		Hashtable header = new Hashtable();
		// compressMode (default true) asks for gzip; ResultInvoker decodes it only when the
		// reply's CONTENT-ENCODING is exactly "gzip".
		if (this.compressMode)
		{
			header["accept-encoding"] = "gzip";
		}
		// The stored cookie is echoed as-is, so requests made after a SET-COOKIE reply share that
		// session.
		if (!string.IsNullOrEmpty(this.cookie))
		{
			header["Cookie"] = this.cookie;
		}
		// Passing post data makes WWW send a POST with the form's encoded body and these headers.
		WWW www = new WWW(this.ServerAddress + requestTarget, wwwform.data, header);
		float waitingtime = 0f;
		// Waits one frame per pass. At 60 frames per second about 600 frames pass before
		// waitingtime reaches 10 and the request is treated as disconnected.
		while (!www.isDone && www.error == null && waitingtime < 10f)
		{
			waitingtime += Time.deltaTime;
			yield return 0;
		}
		// The indicator is closed only when this call opened it above.
		if (errorRetry)
		{
			NetworkIndicator.Close();
		}
		bool disconnected = false;
		// A timeout is reported as disconnected even though www may still be running.
		if (www.error != null || waitingtime >= 10f)
		{
			disconnected = true;
			if (waitingtime >= 10f)
			{
				CommonTools.Log("Network timeout !!");
			}
		}
		else if (www.responseHeaders.ContainsKey("SET-COOKIE"))
		{
			// The cookie is stored only from in-time replies with no WWW error, and the whole
			// header value is kept.
			this.cookie = www.responseHeaders["SET-COOKIE"];
		}
		// The same errorRetry flag decides whether ResultInvoker offers the retry popup.
		this.ResultInvoker(www, OnResult, errorRetry, disconnected);
		yield break;
	}

	/// <summary>
	/// Posts only the "0" field to "getVersion"; the reply goes straight to OnResult.
	/// </summary>
	public IEnumerator RequestVersion(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getVersion", OnResult, true));
		yield break;
	}

	public IEnumerator RequestXignCookieEncSeed(Action Callback)
	{
		// The callback is kept in a single field, so a second call before the cookie arrives
		// replaces the first callback.
		this.CallbackOnXigncookie = Callback;
		WWWForm wwwform = new WWWForm();
		// Uses OnXignCookieEncSeed as the handler, so callers learn of completion only through
		// Callback.
		yield return base.StartCoroutine(this.RequestStart(wwwform, "requestXignCookieEncSeed", new NetworkManager.ResultHandler(this.OnXignCookieEncSeed), true));
		yield break;
	}

	/// <summary>
	/// Handles the seed reply: on success it subscribes to OnXigncodeCookie and asks
	/// FFMobileManager for a cookie built from the seed.
	/// </summary>
	private void OnXignCookieEncSeed(Dictionary<string, object> result, string error)
	{
		// Server errors end the chain here; the stored callback stays pending until a later seed
		// request overwrites it.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}
		// Without a SEED key no cookie is requested and the callback is not run.
		if (result.ContainsKey("SEED"))
		{
			this.XigncodeEncSeed = Convert.ToString(result["SEED"]);
			// A listener is added each time a seed arrives; OnXigncodeCookie clears the callback
			// after its first run.
			FFMobileManager.UniqueInstance.AddEventListener("OnXigncodeCookie", new FFDataEventHandlerFunc(this.OnXigncodeCookie));
			FFMobileManager.UniqueInstance.GetXignCookie(this.XigncodeEncSeed);
		}
	}

	/// <summary>
	/// Event handler that stores the cookie text and runs the pending callback once.
	/// </summary>
	public void OnXigncodeCookie(FFEvent e)
	{
		// The as-cast leaves XigncodeCookie null when the event data is not a string.
		this.XigncodeCookie = (e.Data as string);
		CommonTools.Log("XigncodeCookie received");
		if (this.CallbackOnXigncookie != null)
		{
			// Cleared after running, so repeated events with no new request do not call the
			// callback again.
			this.CallbackOnXigncookie();
			this.CallbackOnXigncookie = null;
		}
	}

	/// <summary>
	/// Login request with no stored-state fields beyond the retry copy; gsn goes as text because
	/// the form's numeric overload takes int, and ppAccessToken is sent under the "accessToken" key
	/// while kakaoToken has its own field.
	/// </summary>
	public IEnumerator RequestLoginByKakao(long gsn, string os, string kakaoId, string kakaoToken, string kakaoSdkVer, string ppAccessToken, int bribevelId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("os", os);
		wwwform.AddField("kakaoId", kakaoId);
		wwwform.AddField("accessToken", ppAccessToken);
		wwwform.AddField("kakaoToken", kakaoToken);
		wwwform.AddField("kakaoSdkVer", kakaoSdkVer);
		wwwform.AddField("bribevelId", bribevelId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "loginByKakao", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Mixes parameters with UserDB.instance.pmangid, which must be set before this call;
	/// androidversion is sent as an int field.
	/// </summary>
	public IEnumerator RequestLoginByDeviceId(long gsn, string os, string deviceId, string secondDeviceId, int androidversion, string pushId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("os", os);
		wwwform.AddField("deviceId", deviceId);
		wwwform.AddField("pushId", pushId);
		wwwform.AddField("pmangid", UserDB.instance.pmangid);
		wwwform.AddField("seconddeviceId", secondDeviceId);
		wwwform.AddField("androidversion", androidversion);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "loginByDeviceId", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Sends gsn as text plus the given ids and push id to "loginByFacebook".
	/// </summary>
	public IEnumerator RequestLoginByFacebook(long gsn, string os, string facebookId, string accessToken, string pushId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("os", os);
		wwwform.AddField("facebookId", facebookId);
		wwwform.AddField("accessToken", accessToken);
		wwwform.AddField("pushId", pushId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "loginByFacebook", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Generic account login; accountType is sent as an int, the other ids as strings.
	/// </summary>
	public IEnumerator RequestLoginByAccount(long gsn, string os, int accountType, string accountSubParam, string accountId, string accessToken, string pushId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("os", os);
		wwwform.AddField("pushId", pushId);
		wwwform.AddField("accountType", accountType);
		wwwform.AddField("accountSubParam", accountSubParam);
		wwwform.AddField("accountId", accountId);
		wwwform.AddField("accessToken", accessToken);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "loginByAccount", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Also sends pmangid from UserDB and the bundle version from LaunchEnv.bundleInfo; the push id
	/// is logged before sending.
	/// </summary>
	public IEnumerator RequestLoginByGsn(long gsn, string os, string pushId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("os", os);
		wwwform.AddField("pushId", pushId);
		wwwform.AddField("pmangid", UserDB.instance.pmangid);
		wwwform.AddField("version", LaunchEnv.bundleInfo.version);
		CommonTools.Log("RequestLoginByGsn : " + pushId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "loginByGsn", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Sends the current XigncodeCookie, so the cookie exchange should finish first for a fresh
	/// value to be included.
	/// </summary>
	public IEnumerator RequestGsnByName(string name, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("name", name);
		wwwform.AddField("xigncode_cookie", this.XigncodeCookie);
		wwwform.AddField("os", UserDB.instance.os);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGsnByName", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Same pattern as RequestGsnByName: id plus XigncodeCookie and UserDB os.
	/// </summary>
	public IEnumerator RequestGsnByKakaoId(string kakaoId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("kakaoId", kakaoId);
		wwwform.AddField("xigncode_cookie", this.XigncodeCookie);
		wwwform.AddField("os", UserDB.instance.os);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGsnByKakaoId", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Here "version" carries UserDB.instance.androidVersion, not the bundle version used by
	/// RequestLoginByGsn.
	/// </summary>
	public IEnumerator RequestGsnByDeviceId(string deviceId, string seconddeviceId, string devicename, string advertiseID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("deviceId", deviceId);
		wwwform.AddField("seconddeviceId", seconddeviceId);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("version", UserDB.instance.androidVersion);
		wwwform.AddField("devicename", devicename);
		wwwform.AddField("advertiseID", advertiseID);
		wwwform.AddField("xigncode_cookie", this.XigncodeCookie);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGsnByDeviceId", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Account lookup by the given id and token, plus XigncodeCookie and os.
	/// </summary>
	public IEnumerator RequestGsnByFacebookId(string facebookId, string accessToken, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("facebookId", facebookId);
		wwwform.AddField("accessToken", accessToken);
		wwwform.AddField("xigncode_cookie", this.XigncodeCookie);
		wwwform.AddField("os", UserDB.instance.os);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGsnByFacebookId", OnResult, true));
		yield break;
	}

	/// <summary>
	/// accountType goes as an int field; the rest mirrors the other lookups.
	/// </summary>
	public IEnumerator RequestGsnByAccount(int accountType, string accountSubParam, string accountId, string accessToken, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("accountType", accountType);
		wwwform.AddField("accountSubParam", accountSubParam);
		wwwform.AddField("accountId", accountId);
		wwwform.AddField("accessToken", accessToken);
		wwwform.AddField("xigncode_cookie", this.XigncodeCookie);
		wwwform.AddField("os", UserDB.instance.os);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGsnByAccount", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Sends gsn as text to "inspectionBannerCheck" with retry enabled.
	/// </summary>
	public IEnumerator InspectionBannerCheck(long gsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "inspectionBannerCheck", OnResult, true));
		yield break;
	}

	/// <summary>
	/// The password is posted as a plain form field; any protection depends on the transport behind
	/// ServerAddress.
	/// </summary>
	public IEnumerator RequestSetPassword(string password, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("password", password);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setPassword", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Combines the given credentials and device ids with pmangid, androidVersion and os taken from
	/// UserDB.
	/// </summary>
	public IEnumerator RequestAccountSuccession(string id, string password, string deviceId, string seconddeviceId, string deviceModelname, string advertiseID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("id", id);
		wwwform.AddField("password", password);
		wwwform.AddField("deviceId", deviceId);
		wwwform.AddField("pmangid", UserDB.instance.pmangid);
		wwwform.AddField("advertiseID", advertiseID);
		wwwform.AddField("seconddeviceId", seconddeviceId);
		wwwform.AddField("deviceModelname", deviceModelname);
		wwwform.AddField("version", UserDB.instance.androidVersion);
		wwwform.AddField("os", UserDB.instance.os);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "accountSuccession", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Body holds only the "0" field; the player is identified by the stored cookie, if any.
	/// </summary>
	public IEnumerator RequestGetUserInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getUserInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetUserCharacterList(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getUserCharacterList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetUserCharacterSlotInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getUserCharacterSlotInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// slots is sent as a JSON array string, so a list of 101 and 102 becomes "[101,102]".
	/// </summary>
	public IEnumerator RequestSetUserCharacterSlotInfo(int unitIdx, List<long> slots, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("unitIdx", unitIdx);
		wwwform.AddField("slots", Json.Serialize(slots));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setUserCharacterSlotInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Sends the slot info for units 0, 1 and 2 as three JSON strings, read from UserDB at call
	/// time.
	/// </summary>
	public IEnumerator RequestSetUserAllCharacterSlotInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("unit0", Json.Serialize(UserDB.instance.GetCharacterSlotInfo(0)));
		wwwform.AddField("unit1", Json.Serialize(UserDB.instance.GetCharacterSlotInfo(1)));
		wwwform.AddField("unit2", Json.Serialize(UserDB.instance.GetCharacterSlotInfo(2)));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setUserAllCharacterSlotInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// gameMode goes as an int field to "getPvEEventInfo".
	/// </summary>
	public IEnumerator RequestGetPvEEventInfo(int gameMode, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gameMode", gameMode);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvEEventInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestUpdateUserAp(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "updateUserAp", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Locks input before posting; ResultInvoker unlocks it. adventurerGsn is sent only when
	/// non-zero, and battleSRL is read from UserDB after RequestStart has not yet run, so it holds
	/// the value from before this request's IncreaseBattleSrl call.
	/// </summary>
	public IEnumerator RequestStartUserPvE(long friendGsn, long adventurerGsn, int baseId, long mercenarySrl, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.LockInputForNGUI();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("mercenarySrl", mercenarySrl.ToString());
		if (adventurerGsn != 0L)
		{
			wwwform.AddField("adventurerGsn", adventurerGsn.ToString());
		}
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "startUserPvE", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Input stays locked until ResultInvoker handles the reply or the failure.
	/// </summary>
	public IEnumerator RequestEnterUserDungeon(int dungeonId, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.LockInputForNGUI();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("dungeonId", dungeonId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "enterUserDungeon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Same fields as RequestEnterUserDungeon but a different endpoint.
	/// </summary>
	public IEnumerator RequestReEnterUserDungeonByCrystal(int dungeonId, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.LockInputForNGUI();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("dungeonId", dungeonId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "reenterUserDungeonByCrystal", OnResult, true));
		yield break;
	}

	/// <summary>
	/// The bools go as 0 or 1; adventurerGsn is added only when non-zero, and battleSRL is read
	/// from UserDB before RequestStart runs.
	/// </summary>
	public IEnumerator RequestStartUserDungeon(bool isAuto, bool byCrystal, long friendGsn, long adventurerGsn, long mercenarySrl, int dungeonId, int dungeonStage, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.LockInputForNGUI();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("isAuto", (!isAuto) ? 0 : 1);
		wwwform.AddField("byCrystal", (!byCrystal) ? 0 : 1);
		wwwform.AddField("friendGsn", friendGsn.ToString());
		wwwform.AddField("mercenarySrl", mercenarySrl.ToString());
		wwwform.AddField("dungeonId", dungeonId);
		wwwform.AddField("dungeonStage", dungeonStage);
		if (adventurerGsn != 0L)
		{
			wwwform.AddField("adventurerGsn", adventurerGsn.ToString());
		}
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "startUserDungeon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts to "getDungeonInfo" despite the method name.
	/// </summary>
	public IEnumerator RequestDungeonProgress(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getDungeonInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Convert.ToInt32 turns win into 1 for true and 0 for false; os comes from UserDB.
	/// </summary>
	public IEnumerator RequestUserDungeonResult(int dungeonId, int dungeonStage, bool win, int score, int myteampower, int enemyteampower, int turn, int resurrection, int resultreason, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("dungeonId", dungeonId);
		wwwform.AddField("dungeonStage", dungeonStage);
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("score", score);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("enemyteampower", enemyteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("resurrection", resurrection);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userDungeonResult", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Uses the same "userDungeonResult" endpoint as RequestUserDungeonResult but sends only os,
	/// dungeonId and dungeonStage.
	/// </summary>
	public IEnumerator RequestUserAutoDungeonResult(int dungeonId, int dungeonStage, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("dungeonId", dungeonId);
		wwwform.AddField("dungeonStage", dungeonStage);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userDungeonResult", OnResult, true));
		yield break;
	}

	/// <summary>
	/// dungeonID is sent under the "dungeonId" key.
	/// </summary>
	public IEnumerator RequestGiveupDungeon(int dungeonID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("dungeonId", dungeonID);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "giveupDungeon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Locks input like the other battle starts. The byCrystal field appears only when byCrystal is
	/// true, so its value is always 1 when present.
	/// </summary>
	public IEnumerator RequestStartUserAutoPvE(int baseId, int playCount, bool byCrystal, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.LockInputForNGUI();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("playCount", playCount);
		if (byCrystal)
		{
			wwwform.AddField("byCrystal", (!byCrystal) ? 0 : 1);
		}
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "startUserAutoPVE", OnResult, true));
		yield break;
	}

	/// <summary>
	/// dropBoxInfo is added only when non-empty; the other results go as ints, with win as 0 or 1.
	/// </summary>
	public IEnumerator RequestUserPvEResult(bool win, int regionId, int baseId, int score, int resultgrade, int myteampower, int enemyteampower, int turn, int nResurrection, int resultreason, string dropBoxInfo, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("regionId", regionId);
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("score", score);
		wwwform.AddField("resultgrade", resultgrade);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("enemyteampower", enemyteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("resurrection", nResurrection);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		if (!string.IsNullOrEmpty(dropBoxInfo))
		{
			wwwform.AddField("dropBoxInfo", dropBoxInfo);
		}
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userPvEResult", OnResult, true));
		yield break;
	}

	/// <summary>
	/// win as 0 or 1, plus baseId, os and playCount.
	/// </summary>
	public IEnumerator RequestUserAutoPvEResult(bool win, int baseId, int playCount, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("playCount", playCount);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userAutoPvEResult", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts only the "0" field to "userPvEAllClear".
	/// </summary>
	public IEnumerator RequestUserPvEAllClear(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userPvEAllClear", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts to "initPve".
	/// </summary>
	public IEnumerator RequestUserPvEInit(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "initPve", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Creates a user from the given name, os and ids; bribevelId is an int field.
	/// </summary>
	public IEnumerator RequestCreateUserKakao(string name, string os, string kakaoId, int bribevelId, string kakaoHashedId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("name", name);
		wwwform.AddField("os", os);
		wwwform.AddField("kakaoId", kakaoId);
		wwwform.AddField("bribevelId", bribevelId);
		wwwform.AddField("kakaoHashedId", kakaoHashedId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createUserKakao", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Adds pmangid from UserDB to the given device details.
	/// </summary>
	public IEnumerator RequestCreateUserDeviceId(string name, string os, string deviceId, string secondDeviceId, int androidversion, string deviceModelname, string pushId, string advertiseID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("name", name);
		wwwform.AddField("os", os);
		wwwform.AddField("deviceId", deviceId);
		wwwform.AddField("pushId", pushId);
		wwwform.AddField("pmangid", UserDB.instance.pmangid);
		wwwform.AddField("advertiseID", advertiseID);
		wwwform.AddField("seconddeviceId", secondDeviceId);
		wwwform.AddField("androidversion", androidversion);
		wwwform.AddField("deviceModelname", deviceModelname);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createUserDeviceId", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Creates a user from the given name, os, ids and push id.
	/// </summary>
	public IEnumerator RequestCreateUserFacebookId(string name, string os, string facebookId, string accessToken, string pushId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("name", name);
		wwwform.AddField("os", os);
		wwwform.AddField("facebookId", facebookId);
		wwwform.AddField("accessToken", accessToken);
		wwwform.AddField("pushId", pushId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createUserFacebookId", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Same field set as RequestLoginByAccount, with name in place of gsn.
	/// </summary>
	public IEnumerator RequestCreateUserAccount(string name, string os, int accountType, string accountSubParam, string accountId, string accessToken, string pushId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("name", name);
		wwwform.AddField("os", os);
		wwwform.AddField("pushId", pushId);
		wwwform.AddField("accountType", accountType);
		wwwform.AddField("accountSubParam", accountSubParam);
		wwwform.AddField("accountId", accountId);
		wwwform.AddField("accessToken", accessToken);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createUserAccount", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Sends only name and os to "createUserDev".
	/// </summary>
	public IEnumerator RequestCreateUserDev(string name, string os, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("name", name);
		wwwform.AddField("os", os);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createUserDev", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts to "selectCreateCharacter"; gsn as text, character as an int.
	/// </summary>
	public IEnumerator RequestSelectCharacter(long gsn, int character, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("character", character);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "selectCreateCharacter", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Sends analytics events before the request: "SummonStone" and "Crystal" pick the 1- or
	/// 10-count event name from isMulti; a free crystal summon logs "Gacya Crystal1 Free" to the
	/// second service whatever isMulti is. Other summonType values send no events.
	/// </summary>
	public IEnumerator RequestNewCharacter(string summonType, bool isMulti, bool isFree, NetworkManager.ResultHandler OnResult)
	{
		if (summonType == "SummonStone")
		{
			ExternalSDKManager.UniqueInstance.sendTapjoyEvent("Gacya", (!isMulti) ? "Gacya Strone1" : "Gacya Strone10", 1L);
			ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("af_order_id", (!isMulti) ? "Gacya Strone1" : "Gacya Strone10", 1L);
		}
		else if (summonType == "Crystal")
		{
			ExternalSDKManager.UniqueInstance.sendTapjoyEvent("Gacya", (!isMulti) ? "Gacya Crystal1" : "Gacya Crystal10", 1L);
			if (!isFree)
			{
				ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("af_order_id", (!isMulti) ? "Gacya Crystal1" : "Gacya Crystal10", 1L);
			}
			else
			{
				ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("af_order_id", "Gacya Crystal1 Free", 1L);
			}
		}
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("summonType", summonType);
		// These flags go as the strings "true" and "false", not as the 0/1 used by most other
		// requests.
		wwwform.AddField("isMulti", (!isMulti) ? "false" : "true");
		wwwform.AddField("isFree", (!isFree) ? "false" : "true");
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getNewCharacter", OnResult, true));
		yield break;
	}

	public IEnumerator RequestNewCharacterInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getNewCharacterInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// materials is sent as a JSON array string; immediate as 1 or 0.
	/// </summary>
	public IEnumerator RequestSetTrainingCharacter(long targetSrl, List<long> materials, bool immediate, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("targetSrl", targetSrl.ToString());
		wwwform.AddField("materials", Json.Serialize(materials));
		if (immediate)
		{
			wwwform.AddField("immediate", 1);
		}
		else
		{
			wwwform.AddField("immediate", 0);
		}
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setUserTrainingCharacter", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetTrainingCharacterInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getUserTrainingCharacterInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// immediate is passed through as given, with no conversion.
	/// </summary>
	public IEnumerator RequestTrainingComplete(long characterSrl, int immediate, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		wwwform.AddField("immediate", immediate);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "trainingComplete", OnResult, true));
		yield break;
	}

	public IEnumerator RequestUseTrainingCompleteItem(long characterSrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "useTrainingCompleteItem", OnResult, true));
		yield break;
	}

	/// <summary>
	/// destSrl is sent under the key "dest_csn"; each material list becomes its own JSON array
	/// string.
	/// </summary>
	public IEnumerator RequestCharacterStrength(long destSrl, List<long> material_1, List<long> material_2, List<long> material_3, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("dest_csn", destSrl.ToString());
		wwwform.AddField("material_1", Json.Serialize(material_1));
		wwwform.AddField("material_2", Json.Serialize(material_2));
		wwwform.AddField("material_3", Json.Serialize(material_3));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "characterStrength", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFriendBattleUserInfo(long oppGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("oppGsn", oppGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendBattleUserInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Adds battleSRL from UserDB, read before RequestStart runs.
	/// </summary>
	public IEnumerator RequestFriendBattleStart(long oppGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("oppGsn", oppGsn.ToString());
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendBattleStart", OnResult, true));
		yield break;
	}

	/// <summary>
	/// page goes as an int field to "getPvPRank".
	/// </summary>
	public IEnumerator RequestPvPWarRank(int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm form = new WWWForm();
		form.AddField("page", page);
		yield return base.StartCoroutine(this.RequestStart(form, "getPvPRank", OnResult, true));
		yield break;
	}

	/// <summary>
	/// The whole list goes in one JSON field, for example "[5,6,7]".
	/// </summary>
	public IEnumerator RequestSellCharacter(List<long> characterSrlList, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrlList", Json.Serialize(characterSrlList));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "sellCharacter", OnResult, true));
		yield break;
	}

	/// <summary>
	/// productID is sent under "product_id".
	/// </summary>
	public IEnumerator RequestItemShopBuy(int productID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("product_id", productID);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "buyItem", OnResult, true));
		yield break;
	}

	public IEnumerator RequestAPRecoveryByCrystal(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "apRecoveryByCrystal", OnResult, true));
		yield break;
	}

	public IEnumerator RequestUseRevivalItem(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "useRevivalItem", OnResult, true));
		yield break;
	}

	/// <summary>
	/// method goes as an int field to "RevivalByCrystal".
	/// </summary>
	public IEnumerator RequestRevivalByCrystal(int method, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("method", method);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "RevivalByCrystal", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Same endpoint as the characterSrl overload above, but without the characterSrl field.
	/// </summary>
	public IEnumerator RequestUseTrainingCompleteItem(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "useTrainingCompleteItem", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts the given gift values to "addGiftBox"; the sender goes under "from" and the text under
	/// "message".
	/// </summary>
	public IEnumerator RequestGiftItemTest(int giftType, int giftValue, int count, string msg, string sender, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gift_type", giftType);
		wwwform.AddField("gift_value", giftValue);
		wwwform.AddField("gift_count", count);
		wwwform.AddField("message", msg);
		wwwform.AddField("from", sender);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "addGiftBox", OnResult, true));
		yield break;
	}

	public IEnumerator RequestOpenGiftBox(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGiftBoxList", OnResult, true));
		yield break;
	}

	/// <summary>
	/// srl goes as text since the form's numeric overload takes int.
	/// </summary>
	public IEnumerator RequestGetGiftItem(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("srl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGiftItem", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetAllGiftItems(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getAllGiftItems", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Endpoint name starts with a capital letter, "SendGiftStone".
	/// </summary>
	public IEnumerator RequestSendGiftStone(long friendGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "SendGiftStone", OnResult, true));
		yield break;
	}

	/// <summary>
	/// friendGsn as text, baseId as an int, to "startUserMaze".
	/// </summary>
	public IEnumerator RequestStartUserMaze(long friendGsn, int baseId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		wwwform.AddField("baseId", baseId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "startUserMaze", OnResult, true));
		yield break;
	}

	/// <summary>
	/// win as 0 or 1, plus baseId and score.
	/// </summary>
	public IEnumerator RequestUserMazeResult(bool win, int baseId, int score, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("score", score);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userMazeResult", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetFriendList(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getFriendList", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Returns the four-argument iterator directly, with errorNoMessageBox false.
	/// </summary>
	public IEnumerator RequestFriendRequest(string myName, string friendName, NetworkManager.ResultHandler OnResult)
	{
		return this.RequestFriendRequest(myName, friendName, false, OnResult);
	}

	/// <summary>
	/// errorNoMessageBox adds a request field only when true; ResultInvoker separately looks for
	/// ERROR_NO_MSGBOX in the reply before showing a popup.
	/// </summary>
	public IEnumerator RequestFriendRequest(string myName, string friendName, bool errorNoMessageBox, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("myName", myName);
		wwwform.AddField("friendName", friendName);
		if (errorNoMessageBox)
		{
			wwwform.AddField("errorNoMessageBox", 1);
		}
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendRequest", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Sends the name to "findFriend".
	/// </summary>
	public IEnumerator RequestFindFriend(string friendName, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendName", friendName);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "findFriend", OnResult, true));
		yield break;
	}

	/// <summary>
	/// friendGsn goes as text to "acceptFriend".
	/// </summary>
	public IEnumerator RequestAcceptFriend(long friendGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "acceptFriend", OnResult, true));
		yield break;
	}

	public IEnumerator RequestRejectFriend(long friendGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "rejectFriend", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFriendUnitInfo(long friendGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendUnitInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFriendArenaDefenseUnitInfo(long friendGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendArenaDefenseUnitInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFriendLike(long friendGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendLike", OnResult, true));
		yield break;
	}

	/// <summary>
	/// win as 0 or 1; os from UserDB.
	/// </summary>
	public IEnumerator RequestFriendBattleResult(long oppGsn, bool win, int turn, int myteampower, int resultreason, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("oppGsn", oppGsn.ToString());
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendBattleResult", OnResult, true));
		yield break;
	}

	public IEnumerator RequestUnlockCharacter(long characterSrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getUnlockCharacter", OnResult, true));
		yield break;
	}

	/// <summary>
	/// materials as a single JSON array string.
	/// </summary>
	public IEnumerator RequestCharacterFusion(List<long> materials, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("materials", Json.Serialize(materials));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCharacterFusion", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGatherCrystal(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "gatherCrystal", OnResult, true));
		yield break;
	}

	/// <summary>
	/// occupied_count goes as an int field.
	/// </summary>
	public IEnumerator RequestGatherStone(int occupied_count, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("occupied_count", occupied_count);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "gatherStone", OnResult, true));
		yield break;
	}

	/// <summary>
	/// rewardName is sent to "gatherVipReward".
	/// </summary>
	public IEnumerator RequestVipReward(string rewardName, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("rewardName", rewardName);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "gatherVipReward", OnResult, true));
		yield break;
	}

	/// <summary>
	/// weaponID as an int, equipCharacterSrl as text under "characterSrl".
	/// </summary>
	public IEnumerator RequestEquipWeapon(long equipCharacterSrl, int weaponID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("weaponID", weaponID);
		wwwform.AddField("characterSrl", equipCharacterSrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "equipWeapon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// weaponID and weaponCount as int fields.
	/// </summary>
	public IEnumerator RequestSellWeapon(int weaponID, int weaponCount, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("weaponID", weaponID);
		wwwform.AddField("weaponCount", weaponCount);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "sellWeapon", OnResult, true));
		yield break;
	}

	public IEnumerator RequestStrengthWeapon(long characterSrl, int weaponID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		wwwform.AddField("weaponID", weaponID);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "strengthWeapon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts to "releaseWeapon".
	/// </summary>
	public IEnumerator RequestReleaaseWeapon(long characterSrl, int weaponID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("weaponID", weaponID);
		wwwform.AddField("characterSrl", characterSrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "releaseWeapon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Body holds only the "0" field, for "gatherPVPWar".
	/// </summary>
	public IEnumerator RequestGatherPVPWar(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "gatherPVPWar", OnResult, true));
		yield break;
	}

	public IEnumerator RequestCreatePVPWarUserInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createPvPWarUserInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestEnterPVPWarSceneInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "enterPvPWarSceneInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarUserInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvPWarUserInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarUserRecord(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvPWarUserRecord", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarActivateProtection(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarActivateProtection", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarExplore(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarExplore", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarAPRecoveryByCrystal(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarRecoveryAPByCrystal", OnResult, true));
		yield break;
	}

	/// <summary>
	/// oppGsn goes under "opp_gsn"; revenge is sent as 0 or 1 together with revenge_recordID.
	/// </summary>
	public IEnumerator RequestPVPWarOppUserInfo(long oppGsn, bool revenge, int revenge_recordID, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("opp_gsn", oppGsn.ToString());
		wwwform.AddField("revenge", Convert.ToInt32(revenge));
		wwwform.AddField("revenge_recordID", revenge_recordID);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarOppUserInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// isAuto as 0 or 1; battleSRL from UserDB, read before RequestStart runs.
	/// </summary>
	public IEnumerator RequestPvPWarStart(long oppGsn, bool isAuto, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("oppGsn", oppGsn.ToString());
		wwwform.AddField("isAuto", (!isAuto) ? 0 : 1);
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarStart", OnResult, true));
		yield break;
	}

	/// <summary>
	/// leaderCharacterId is sent as "oppLeader"; isAuto is added, as 1, only when true.
	/// </summary>
	public IEnumerator RequestPVPWarResult(long oppGsn, bool win, int leaderCharacterId, int turn, int myteampower, int resultreason, bool isAuto, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("oppGsn", oppGsn.ToString());
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		wwwform.AddField("oppLeader", leaderCharacterId);
		if (isAuto)
		{
			wwwform.AddField("isAuto", 1);
		}
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarResult", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarGiveUp(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarGiveUp", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarSeasonEndReward(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarSeasonEndReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarCollectTax(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarCollectTax", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarUpgradeMercenary(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarUpgradeMercenary", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarUpgradeTaxStorage(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarUpgradeTaxStorage", OnResult, true));
		yield break;
	}

	/// <summary>
	/// slot_index is already an int, so Convert.ToInt32 leaves it unchanged.
	/// </summary>
	public IEnumerator RequestPVPWarUpgradeDefenseTower(int slot_index, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("slot_index", Convert.ToInt32(slot_index));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarUpgradeDefenseTower", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarRepairDefenseTower(int slot_index, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("slot_index", Convert.ToInt32(slot_index));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpWarRepairDefenseTower", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts only the "0" field to "getRandomRewardFirstSelect".
	/// </summary>
	public IEnumerator RequestRandomRewardFirstSelect(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRandomRewardFirstSelect", OnResult, true));
		yield break;
	}

	public IEnumerator RequestRandomRewardSecondSelect(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRandomRewardSecondSelect", OnResult, true));
		yield break;
	}

	public IEnumerator RequestRandomRewardForMultiplePlay(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRandomRewardForMultiplePlay", OnResult, true));
		yield break;
	}

	/// <summary>
	/// gsn as text, count as an int.
	/// </summary>
	public IEnumerator RequestFillStrengthStone(long gsn, int count, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("count", count);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "fillStrengthStone", OnResult, true));
		yield break;
	}

	/// <summary>
	/// gsn as text, gameMode as an int.
	/// </summary>
	public IEnumerator RequestGetFeverEventInfo(long gsn, int gameMode, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("gameMode", gameMode);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getFeverEventInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetSaleEventInfo(long gsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getSaleEventInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFillTrainingCompleteItem(long gsn, int count, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("count", count);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "fillTrainingCompleteItem", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetRandomCharacterEventInfo(long gsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRandomCharacterEventInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestSetCharacterSlotExpand(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setCharacterSlotExpand", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetTutorial(long gsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getTutorial", OnResult, true));
		yield break;
	}

	/// <summary>
	/// errorRetry false: a failure shows no retry popup and does not replace the stored retry
	/// request.
	/// </summary>
	public IEnumerator RequestSetTutorial(long gsn, int tutorial, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("tutorial", tutorial);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setTutorial", OnResult, false));
		yield break;
	}

	/// <summary>
	/// Takes gsn as an int, unlike the long used elsewhere; it is still sent as text.
	/// </summary>
	public IEnumerator RequestGetTutorialBitFlag(int gsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getTutorialBitFlag", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Also errorRetry false, so a failed flag update is not offered for retry.
	/// </summary>
	public IEnumerator RequestAddTutorialBitFlag(long gsn, int tutorialBit, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("tutorial_bit_flag", tutorialBit);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "addTutorialBitFlag", OnResult, false));
		yield break;
	}

	public IEnumerator RequestCharacterinfo(long gsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCharacterinfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// The enum is sent as its underlying int value.
	/// </summary>
	public IEnumerator RequestGetNewSkill(long character_srl, int skill_slot_idx, ITEMSALETYPE item_sale_type, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("character_srl", character_srl.ToString());
		wwwform.AddField("skill_slot_idx", skill_slot_idx);
		wwwform.AddField("item_sale_type", (int)item_sale_type);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getNewSkill", OnResult, true));
		yield break;
	}

	public IEnumerator RequestChangeSkillSlot(long character_srl, int skill_slot_idx, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("character_srl", character_srl.ToString());
		wwwform.AddField("skill_slot_idx", skill_slot_idx);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "changeSkillSlot", OnResult, true));
		yield break;
	}

	public IEnumerator RequestChangeSkillSlotDecide(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "changeSkillSlotDecide", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Both bools go as 0 or 1 through Convert.ToInt32.
	/// </summary>
	public IEnumerator RequestSkillLevelUp(long character_srl, bool leader_skill, bool character_skill, int added_skill_slot_idx, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("character_srl", character_srl.ToString());
		wwwform.AddField("leader_skill", Convert.ToInt32(leader_skill));
		wwwform.AddField("character_skill", Convert.ToInt32(character_skill));
		wwwform.AddField("added_skill_slot_idx", added_skill_slot_idx);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "skillLevelUp", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Logs its entry and sends the purchase details and os as given.
	/// </summary>
	public IEnumerator RequestEffectuateAndroid(long gsn, string transactionId, string developerPayload, string purchaseToken, string os, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.Log("[HR] RequestEffectuateAndroid");
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("transactionId", transactionId);
		wwwform.AddField("developerPayload", developerPayload);
		wwwform.AddField("purchaseToken", purchaseToken);
		wwwform.AddField("os", os);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "effectuateAndroid", OnResult, true));
		yield break;
	}

	/// <summary>
	/// gsn as text, transactionId as given.
	/// </summary>
	public IEnumerator RequestCheckEffectuate(long gsn, string transactionId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("transactionId", transactionId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "checkEffectuate", OnResult, true));
		yield break;
	}

	/// <summary>
	/// kakaoIds goes as one JSON array of strings.
	/// </summary>
	public IEnumerator RequestKakaoFriendsInfo(long gsn, List<string> kakaoIds, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("kakaoIds", Json.Serialize(kakaoIds));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getKakaoFriendsInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts to "addNewKakaoFriens", spelled as shown.
	/// </summary>
	public IEnumerator RequestAddNewKakaoFriends(long gsn, List<string> kakaoIds, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("kakaoIds", Json.Serialize(kakaoIds));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "addNewKakaoFriens", OnResult, true));
		yield break;
	}

	public IEnumerator RequestLoginFriendList(long gsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getLoginFriendList", OnResult, true));
		yield break;
	}

	/// <summary>
	/// scanCode goes as an int field.
	/// </summary>
	public IEnumerator RequestRecommendFriendList(long gsn, int scanCode, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("scanCode", scanCode);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRecommendFriendList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestDeleteFriend(long friendGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "deleteFriend", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts only the "0" field; the account is identified by the stored cookie, if any.
	/// </summary>
	public IEnumerator RequestUnregisterUser(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "unregisterUser", OnResult, true));
		yield break;
	}

	/// <summary>
	/// kakaoId is read from UserDB, not passed in.
	/// </summary>
	public IEnumerator RequestRecommendUser(string name, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("name", name);
		wwwform.AddField("kakaoId", UserDB.instance.kakaoId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "recommenduser", OnResult, true));
		yield break;
	}

	public IEnumerator RequestKakaoFriendInvitationEvent(string kakaoId, string hashedId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("kakaoId", kakaoId);
		wwwform.AddField("hashedId", hashedId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "kakaoFriendInvitationEvent", OnResult, true));
		yield break;
	}

	/// <summary>
	/// isEnable is already an int and is sent as given.
	/// </summary>
	public IEnumerator RequestSetReceiveKakao(int isEnable, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("isEnable", isEnable);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setReceiveKakao", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetKakaoInvitaionEventInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getKakaoInvitationInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// eventsrl as text; same fields as RequestOverlapCouponEvent but a different endpoint.
	/// </summary>
	public IEnumerator RequestCouponEvent(string couponkey, long eventsrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("couponkey", couponkey);
		wwwform.AddField("eventsrl", eventsrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCouponEvent", OnResult, true));
		yield break;
	}

	public IEnumerator RequestOverlapCouponEvent(string couponkey, long eventsrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("couponkey", couponkey);
		wwwform.AddField("eventsrl", eventsrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getOverlapCouponEvent", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFriendRecommend(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRecommendEventInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// pushState goes as an int field.
	/// </summary>
	public IEnumerator RequestSetReceivePush(int pushState, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("pushState", pushState);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setReceivePush", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Field set matches the PvE result requests, plus gamemode, and goes to "userBattleGiveup".
	/// </summary>
	public IEnumerator RequestBattleGiveup(int gamemode, int regionId, int baseId, int score, int myteampower, int enemyteampower, int turn, int nResurrection, int resultreason, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gamemode", gamemode);
		wwwform.AddField("regionId", regionId);
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("score", score);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("enemyteampower", enemyteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("resurrection", nResurrection);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userBattleGiveup", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGoogleReviewReward(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "googleReviewReward", OnResult, true));
		yield break;
	}

	/// <summary>
	/// quest_id goes as an int field.
	/// </summary>
	public IEnumerator RequestGetDailyQuestReward(int quest_id, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("quest_id", quest_id);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getDailyQuestReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetCharacterIllustBook(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCharacterIllustBook", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFriendInvitationCouponEventAdvancedWork(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendInvitationEventAdvancedWork", OnResult, true));
		yield break;
	}

	public IEnumerator RequestFriendInvitationCouponEvent(string kakaoId, string coupon, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("kakaoId", kakaoId);
		wwwform.AddField("coupon", coupon);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "friendInvitationCouponEvent", OnResult, true));
		yield break;
	}

	public IEnumerator RequestOpenInvitationCouponBox(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "openInvitationCouponBox", OnResult, true));
		yield break;
	}

	/// <summary>
	/// eventsrl as text to "getInvitationCouponEvent".
	/// </summary>
	public IEnumerator RequestInvitationCouponEvent(string couponkey, long eventsrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("couponkey", couponkey);
		wwwform.AddField("eventsrl", eventsrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getInvitationCouponEvent", OnResult, true));
		yield break;
	}

	/// <summary>
	/// base_id goes as an int field to "setPvPWarUserBaseMap".
	/// </summary>
	public IEnumerator RequestSetPVPUserBaseMap(int base_id, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("base_id", base_id);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setPvPWarUserBaseMap", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Bypasses RequestStart: a plain GET to the given url with no cookie, no gzip header, no
	/// timeout, no indicator and no retry. The reply is parsed as JSON and OnResult always receives
	/// a null error.
	/// </summary>
	public IEnumerator RequestRegisterCrossPromotion(string url, NetworkManager.ResultHandler OnResult)
	{
		using (WWW www = new WWW(url))
		{
			// Yielding the WWW waits until the download finishes, however long that takes.
			yield return www;
			if (!string.IsNullOrEmpty(www.error))
			{
				// A download error throws, which ends the coroutine before OnResult is called.
				throw new Exception("WWW download: " + www.error);
			}
			Dictionary<string, object> result = Json.Deserialize(www.text) as Dictionary<string, object>;
			if (OnResult != null)
			{
				OnResult(result, null);
			}
			www.Dispose();
		}
		yield break;
	}

	public IEnumerator RequestGetIllustBookEvent(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getIllustBookEvent", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetInvitationCouponEventInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getInvitationCouponEventInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestMonsterHuntingEventUserInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getMonsterHuntingEventUserInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// group_idx goes as an int field.
	/// </summary>
	public IEnumerator RequestMonsterHuntingEventReward(int group_idx, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("group_idx", group_idx);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getMonsterHuntingEventReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetRaidBossRewardInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		// Reads raid_srl from UserDB.bossRaidInfo, which must be set before this call.
		wwwform.AddField("raidbossSRL", UserDB.instance.bossRaidInfo.raid_srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRaidBossRewardInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetRaidBossInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRaidBossInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Only battleSRL is sent, read from UserDB before RequestStart runs.
	/// </summary>
	public IEnumerator RequestStartRaidBoss(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "startRaidBoss", OnResult, true));
		yield break;
	}

	public IEnumerator RequestRecoveryBossRaidAP(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "recoveryBossRaidAP", OnResult, true));
		yield break;
	}

	/// <summary>
	/// win as 0 or 1, plus damage, power, reason and turn as ints.
	/// </summary>
	public IEnumerator RequestRaidBossResult(bool win, int totaldamage, int myteampower, int turn, int resultreason, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("totaldamage", totaldamage);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("resultreason", resultreason);
		wwwform.AddField("turn", turn);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userRaidBossResult", OnResult, true));
		yield break;
	}

	/// <summary>
	/// page is sent under "rankpage".
	/// </summary>
	public IEnumerator RequestGetRaidBossRank(int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("rankpage", page);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getRaidBossRankPerPage", OnResult, true));
		yield break;
	}

	public IEnumerator RequestBossRaidReward(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getBossRaidEndReward", OnResult, true));
		yield break;
	}

	/// <summary>
	/// raid_srl goes as text.
	/// </summary>
	public IEnumerator RequestBossRaidRecord(long raid_srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("raid_srl", raid_srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getBossRaidRecord", OnResult, true));
		yield break;
	}

	public IEnumerator RequestRefusion(long characterSrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCharacterRefusion", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetPveEnterLimitInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPveEnterLimitInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestChargePveEnterLimitCount(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "chargePveEnterLimitCount", OnResult, true));
		yield break;
	}

	/// <summary>
	/// tgameId goes as an int field.
	/// </summary>
	public IEnumerator RequestRegCrossPromotionBannerClick(int tgameId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("tgameId", tgameId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "regCrossPromotionBannerClick", OnResult, true));
		yield break;
	}

	public IEnumerator RequestSetUserActiveUnit(int unitIdx, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("unitIdx", unitIdx);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setUserActiveUnit", OnResult, true));
		yield break;
	}

	public IEnumerator RequestSetUserDefenseUnit(int unitIdx, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("unitIdx", unitIdx);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setUserDefenseUnit", OnResult, true));
		yield break;
	}

	/// <summary>
	/// platform is always "google" and packagename comes from FFMobileSettings.Instance.GoogleID;
	/// onlogin is added, as 1, only when true. The product id is logged first.
	/// </summary>
	public IEnumerator RequestIABVerify(string receipt, string signature, string productid, NetworkManager.ResultHandler OnResult, bool onlogin = false)
	{
		WWWForm wwwform = new WWWForm();
		CommonTools.Log("RequestIABVerify : " + productid);
		wwwform.AddField("platform", "google");
		wwwform.AddField("receipt", receipt);
		wwwform.AddField("signature", signature);
		wwwform.AddField("productid", productid);
		wwwform.AddField("packagename", FFMobileSettings.Instance.GoogleID);
		if (onlogin)
		{
			wwwform.AddField("onlogin", 1);
		}
		yield return base.StartCoroutine(this.RequestStart(wwwform, "buyItemIAB", OnResult, true));
		yield break;
	}

	/// <summary>
	/// evolutionType is sent as its int value; each material list as its own JSON array.
	/// </summary>
	public IEnumerator RequestCharacterEvolution(long characterSrl, EvolutionType evolutionType, List<long> material_1, List<long> material_2, List<long> material_3, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		wwwform.AddField("evolutionType", (int)evolutionType);
		wwwform.AddField("material_1", Json.Serialize(material_1));
		wwwform.AddField("material_2", Json.Serialize(material_2));
		wwwform.AddField("material_3", Json.Serialize(material_3));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "characterEvolution", OnResult, true));
		yield break;
	}

	/// <summary>
	/// bLock goes as 0 or 1.
	/// </summary>
	public IEnumerator RequestSetCharacterConsumptionLock(long characterSrl, bool bLock, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		wwwform.AddField("bLock", (!bLock) ? 0 : 1);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setCharacterConsumptionLock", OnResult, true));
		yield break;
	}

	public IEnumerator RequestOpenSkill(long character_srl, int skill_slot_idx, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("character_srl", character_srl.ToString());
		wwwform.AddField("skill_slot_idx", skill_slot_idx);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "openSkill", OnResult, true));
		yield break;
	}

	/// <summary>
	/// The endpoint name here is "RequestImmediateCommitDailyQuest", the same text as the method
	/// name.
	/// </summary>
	public IEnumerator RequestImmediateCommitDailyQuest(int quest_id, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("quest_id", quest_id);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "RequestImmediateCommitDailyQuest", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGatherFreeAP(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "gatherFreeAP", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetMonthlyFixedAmountReward(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getMonthlyFixedAmountReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestBindFacebookId(string facebookId, string accessToken, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("facebookId", facebookId);
		wwwform.AddField("accessToken", accessToken);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "bindFacebookId", OnResult, true));
		yield break;
	}

	public IEnumerator RequestSoulStoneSummon(int characterid, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterid", characterid);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "soulstonesummon", OnResult, true));
		yield break;
	}

	public IEnumerator RequestexchangeCrystalToSilver(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "exchangeCrystalToSilver", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Named without the Request prefix, but it works like the others and posts to
	/// "dungeonResetByCrystal".
	/// </summary>
	public IEnumerator dungeonResetByCrystal(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "dungeonResetByCrystal", OnResult, true));
		yield break;
	}

	/// <summary>
	/// guildType and emblemIndex go as ints.
	/// </summary>
	public IEnumerator RequestCreateGuild(string guildName, int guildType, int emblemIndex, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildName", guildName);
		wwwform.AddField("guildType", guildType);
		wwwform.AddField("emblemIndex", emblemIndex);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createGuild", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGuildList(int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("page", page);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestSearchGuild(string guildName, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildName", guildName);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "searchGuild", OnResult, true));
		yield break;
	}

	public IEnumerator RequestCheckDuplicateGuild(string guildName, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildName", guildName);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "checkDuplicateGuild", OnResult, true));
		yield break;
	}

	/// <summary>
	/// srl is sent under "guildSrl", as in the other guild requests.
	/// </summary>
	public IEnumerator RequestJoinGuild(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "joinGuild", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGuildJoinRequestList(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildJoinRequestList", OnResult, true));
		yield break;
	}

	/// <summary>
	/// requestGsn and srl as text; isAccept is sent as given.
	/// </summary>
	public IEnumerator RequestAcceptJoinGuild(long requestGsn, long srl, int isAccept, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("requestGsn", requestGsn.ToString());
		wwwform.AddField("guildSrl", srl.ToString());
		wwwform.AddField("isAccept", isAccept);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "acceptJoinGuild", OnResult, true));
		yield break;
	}

	/// <summary>
	/// notice and intro are sent as given; joinType and joinCondition as ints.
	/// </summary>
	public IEnumerator RequestConfigGuild(long srl, int joinType, int joinCondition, string notice, string intro, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		wwwform.AddField("joinType", joinType);
		wwwform.AddField("joinCondition", joinCondition);
		wwwform.AddField("notice", notice);
		wwwform.AddField("intro", intro);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "configGuild", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts to "getGuildConifg", spelled as shown.
	/// </summary>
	public IEnumerator RequestGetGuildConifg(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildConifg", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildMemberList(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildMemberList", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Both ids go as text.
	/// </summary>
	public IEnumerator RequestEntrustGuildMaster(long srl, long newMasterGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		wwwform.AddField("newMasterGsn", newMasterGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "entrustGuildMaster", OnResult, true));
		yield break;
	}

	public IEnumerator RequestDeportGuildMember(long srl, long deportGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		wwwform.AddField("deportGsn", deportGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "deportGuildMember", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPraiseGuildMember(long srl, long praiseGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		wwwform.AddField("praiseGsn", praiseGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "praiseGuildMember", OnResult, true));
		yield break;
	}

	public IEnumerator RequestWithdrawGuildMeber(long srl, long withdrawGsn, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		wwwform.AddField("withdrawGsn", withdrawGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "withdrawGuildMember", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildInfo(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildMercenaryList(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildMercenaryList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestSetGuildMercenary(long characterSrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setGuildMercenary", OnResult, true));
		yield break;
	}

	public IEnumerator RequestRecoveryGuildMercenary(long characterSrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("characterSrl", characterSrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "recoveryGuildMercenary", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetArrangeGuildMercenary(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getArrangeGuildMercenary", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildTotalCount(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getguildTotalCount", OnResult, true));
		yield break;
	}

	public IEnumerator RequestReleaseGuild(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "releaseGuild", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Locks input like the other battle starts; adventurerGsn is added only when non-zero;
	/// eventsrl and the gsns go as text.
	/// </summary>
	public IEnumerator RequestStartEventDungeon(long friendGsn, long adventurerGsn, long eventsrl, int baseId, long mercenarySrl, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.LockInputForNGUI();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("friendGsn", friendGsn.ToString());
		wwwform.AddField("eventsrl", eventsrl.ToString());
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("mercenarySrl", mercenarySrl.ToString());
		if (adventurerGsn != 0L)
		{
			wwwform.AddField("adventurerGsn", adventurerGsn.ToString());
		}
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "startUserEventDungeon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// dropBoxInfo is added only when non-empty; missioncomplete goes as an int.
	/// </summary>
	public IEnumerator RequestEventDungeonResult(bool win, long eventsrl, int baseId, int score, int resultgrade, int myteampower, int enemyteampower, int turn, int nResurrection, int resultreason, int missioncomplete, string dropBoxInfo, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("eventsrl", eventsrl.ToString());
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("score", score);
		wwwform.AddField("resultgrade", resultgrade);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("enemyteampower", enemyteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("resurrection", nResurrection);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		wwwform.AddField("missioncomplete", missioncomplete);
		if (!string.IsNullOrEmpty(dropBoxInfo))
		{
			wwwform.AddField("dropBoxInfo", dropBoxInfo);
		}
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userEventDungeonResult", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildRankList(int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("page", page);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildRankList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildRankTotalCount(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getguildRankTotalCount", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetMyGuildRank(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getMyGuildRank", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetTeampowerRank(int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("page", page);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getTeamPowerRank", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildDungeonCharacterList(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildDungeonCharacterList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetUserGuildDungeonCharacterSlot(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildDungeonCharacterSlot", OnResult, true));
		yield break;
	}

	/// <summary>
	/// slots goes as one JSON array string.
	/// </summary>
	public IEnumerator RequestSetUserGuildDungeonCharacterSlot(List<long> slots, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("slots", Json.Serialize(slots));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setGuildDungeonCharacterSlot", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Locks input and sends battleSRL from UserDB, read before RequestStart runs.
	/// </summary>
	public IEnumerator RequestStartUserGuildDungeon(int dungeonId, NetworkManager.ResultHandler OnResult)
	{
		CommonTools.LockInputForNGUI();
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("dungeonId", dungeonId);
		wwwform.AddField("battleSRL", UserDB.instance.battleSRL.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "startUserGuildDungeon", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Each of the six lists becomes its own JSON array field; the enemy keys are lower-case
	/// ("enemyindex", "enemyhp", "enemydead").
	/// </summary>
	public IEnumerator RequestUserGuildDungeonResult(bool win, int score, int baseId, int myteampower, int enemyteampower, int turn, int resurrection, int resultreason, List<long> srl, List<int> hp, List<int> dead, List<int> enemyIndex, List<int> enemyHp, List<int> enemyDead, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", Convert.ToInt32(win));
		wwwform.AddField("score", score);
		wwwform.AddField("baseId", baseId);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("enemyteampower", enemyteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("resurrection", resurrection);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		string serializedSrl = Json.Serialize(srl);
		wwwform.AddField("srl", serializedSrl);
		string serializedHp = Json.Serialize(hp);
		wwwform.AddField("hp", serializedHp);
		string serializedDad = Json.Serialize(dead);
		wwwform.AddField("dead", serializedDad);
		string serializedIndex = Json.Serialize(enemyIndex);
		wwwform.AddField("enemyindex", serializedIndex);
		string serializedEnemyHp = Json.Serialize(enemyHp);
		wwwform.AddField("enemyhp", serializedEnemyHp);
		string serializedEnemyDead = Json.Serialize(enemyDead);
		wwwform.AddField("enemydead", serializedEnemyDead);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "userGuildDungeonResult", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildDungeonUserList(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildDungeonUserList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildDungeonGuildList(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildDungeonGuildList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildDungeonClearUserList(int dungeonId, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("dungeonId", dungeonId);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildDungeonClearUserList", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildDungeonGuildInfo(long srl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("guildSrl", srl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildDungeonGuildInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestEnterGuildDungeon(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "enterGuildDungeon", OnResult, true));
		yield break;
	}

	public IEnumerator RequestEnterArenaSceneInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "enterArenaSceneInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetArenaUserInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getArenaUserInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetArenaUserRecord(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getArenaUserRecord", OnResult, true));
		yield break;
	}

	public IEnumerator RequestCreateArenaUserInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "createArenaUserInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestArenaExplore(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "arenaExplore", OnResult, true));
		yield break;
	}

	/// <summary>
	/// OnResult comes before oppGsn here, unlike the other requests.
	/// </summary>
	public IEnumerator RequestArenaPlay(NetworkManager.ResultHandler OnResult, long oppGsn)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("oppGsn", oppGsn.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "arenaPlay", OnResult, true));
		yield break;
	}

	public IEnumerator RequestUpdateLastArenaBattleTime(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "updateLastArenaBattleTime", OnResult, true));
		yield break;
	}

	/// <summary>
	/// begin and end go as int fields to "getArenaRanking".
	/// </summary>
	public IEnumerator RequestGetArenaRanking(int begin, int end, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("begin", begin);
		wwwform.AddField("end", end);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getArenaRanking", OnResult, true));
		yield break;
	}

	public IEnumerator RequestSetArenaDefenseUnit(int unitIdx, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("unitIdx", unitIdx);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "setArenaDefenseUnit", OnResult, true));
		yield break;
	}

	public IEnumerator RequestResetArenaCoolTime(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "resetArenaCoolTime", OnResult, true));
		yield break;
	}

	public IEnumerator RequestResetGuildShop(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "resetGuildShop", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildShopInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildShopInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// gsn as text, gameMode as an int.
	/// </summary>
	public IEnumerator RequestResetMainMenuEvent(long gsn, int gameMode, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("gsn", gsn.ToString());
		wwwform.AddField("gameMode", gameMode);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "resetMainMenuEvent", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetGuildMainInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGuildMainInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGuildRankSeasonEndReward(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "guildRankSeasonEndReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGuildDungeonSeasonEndReward(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "guildDungeonSeasonEndReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestResetArenaShop(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "resetArenaShop", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetArenaShopInfo(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getArenaShopInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Posts to the path-style endpoint "infinityTower/clear"; win goes as 0 or 1.
	/// </summary>
	public IEnumerator RequestInfinityTowerResult(bool win, int baseId, int myteampower, int turn, int nResurrection, int resultreason, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", (!win) ? 0 : 1);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("resurrection", nResurrection);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "infinityTower/clear", OnResult, true));
		yield break;
	}

	public IEnumerator RequestInfinityTowerStats(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "infinityTower/stats", OnResult, true));
		yield break;
	}

	/// <summary>
	/// level goes as an int field.
	/// </summary>
	public IEnumerator RequestInfinityTowerEnter(int level, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("level", level);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "infinityTower/enter", OnResult, true));
		yield break;
	}

	public IEnumerator RequestInfinityTowerEnterAdventurer(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "infinityTower/enterAdventurer", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Same fields as RequestInfinityTowerResult, sent to "infinityTower/clearAdventurer".
	/// </summary>
	public IEnumerator RequestInfinityTowerResultAdventurer(bool win, int baseId, int myteampower, int turn, int nResurrection, int resultreason, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("win", (!win) ? 0 : 1);
		wwwform.AddField("myteampower", myteampower);
		wwwform.AddField("turn", turn);
		wwwform.AddField("resurrection", nResurrection);
		wwwform.AddField("os", UserDB.instance.os);
		wwwform.AddField("resultreason", resultreason);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "infinityTower/clearAdventurer", OnResult, true));
		yield break;
	}

	public IEnumerator RequestInfinityTowerResetTicket(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "infinityTower/resetTicket", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetLoginRewardEvent(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getLoginRewardEventListInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// day goes as an int field.
	/// </summary>
	public IEnumerator RequestGetLoginRewardEventGetReward(int day, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("day", day);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getLoginRewardEventGetReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetLoginRewardEventGetVipReward(int day, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("day", day);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getLoginRewardEventGetVipReward", OnResult, true));
		yield break;
	}

	/// <summary>
	/// bitArr goes as a single int field.
	/// </summary>
	public IEnumerator RequestGetGameDBAlterInfos(int bitArr, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("bitArr", bitArr);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getGameDBAlterInfos", OnResult, true));
		yield break;
	}

	public IEnumerator RequestRewardPveWeeklyResetByCrystal(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "rewardPveWeeklyResetByCrystal", OnResult, true));
		yield break;
	}

	/// <summary>
	/// errorRetry false: a failure shows no retry popup and keeps the stored retry request.
	/// </summary>
	public IEnumerator RequestMaintenanceNotice(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getMaintenanceNotice", OnResult, false));
		yield break;
	}

	public IEnumerator RequestGetCustomEventInfo(long eventsrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCustomEventInfo", OnResult, true));
		yield break;
	}

	/// <summary>
	/// eventsrl as text, score as an int.
	/// </summary>
	public IEnumerator RequestGetCustomEventReward(long eventsrl, int score, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		wwwform.AddField("score", score);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCustomEventReward", OnResult, true));
		yield break;
	}

	/// <summary>
	/// page is sent under "rankpage".
	/// </summary>
	public IEnumerator RequestGetCustomEventTotalRank(long eventsrl, int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		wwwform.AddField("rankpage", page);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getCustomEventRankPerPage", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Also errorRetry false.
	/// </summary>
	public IEnumerator RequestOpenNewSlot(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwForm = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwForm, "openNewSlot", OnResult, false));
		yield break;
	}

	/// <summary>
	/// materials is a List&lt;int&gt; here and goes as one JSON array string.
	/// </summary>
	public IEnumerator RequestUnlockUltimateSkill(long characterSrl, List<int> materials, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("character_srl", characterSrl.ToString());
		wwwform.AddField("materials", Json.Serialize(materials));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "unlockUltimateSkill", OnResult, true));
		yield break;
	}

	public IEnumerator RequestExpupUltimateSkill(long characterSrl, List<int> materials, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("character_srl", characterSrl.ToString());
		wwwform.AddField("materials", Json.Serialize(materials));
		yield return base.StartCoroutine(this.RequestStart(wwwform, "expupUltimateSkill", OnResult, true));
		yield break;
	}

	/// <summary>
	/// videoid as given, videotype as an int.
	/// </summary>
	public IEnumerator RequestUploadVideoResult(string videoid, int videotype, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("videoid", videoid);
		wwwform.AddField("videotype", videotype);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "uploadVideoResult", OnResult, true));
		yield break;
	}

	/// <summary>
	/// eventsrl as text; page under "rankpage".
	/// </summary>
	public IEnumerator RequestGetPVPRankingEventRank(long eventsrl, int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		wwwform.AddField("rankpage", page);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvpRankingEventRankPerPage", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetPVPRankingEventMyRank(long eventsrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvpRankingEventMyRank", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetPvpRankingEventInfo(long eventsrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvpRankingEventInfo", OnResult, true));
		yield break;
	}

	public IEnumerator RequestPVPWarRankingEventEndReward(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "pvpRankingEventEndReward", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetPVPPrevRankingEventMyRank(long eventsrl, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvpPrevRankingEventMyRank", OnResult, true));
		yield break;
	}

	public IEnumerator RequestGetPVPPrevRankingEventRank(long eventsrl, int page, NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		wwwform.AddField("eventsrl", eventsrl.ToString());
		wwwform.AddField("rankpage", page);
		yield return base.StartCoroutine(this.RequestStart(wwwform, "getPvpPrevRankingEventRankPerPage", OnResult, true));
		yield break;
	}

	public IEnumerator RequestUltimateSkillTip(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "ultimateSkillTip", OnResult, true));
		yield break;
	}

	public IEnumerator RequestCheckJoinGuild(NetworkManager.ResultHandler OnResult)
	{
		WWWForm wwwform = new WWWForm();
		yield return base.StartCoroutine(this.RequestStart(wwwform, "checkJoinGuild", OnResult, true));
		yield break;
	}

	/// <summary>
	/// Ten seconds, the same limit the wait loops in RequestStart and RetryRequest compare against.
	/// </summary>
	private const float networktimeout = 10f;

	/// <summary>
	/// Set by Awake to the first NetworkManager; later copies destroy themselves.
	/// </summary>
	public static NetworkManager instance;

	/// <summary>
	/// Base address; RequestStart appends the endpoint name with no separator.
	/// </summary>
	public string ServerAddress;

	/// <summary>
	/// When true, requests ask for gzip replies.
	/// </summary>
	public bool compressMode = true;

	/// <summary>
	/// With _serverAddress and _resultHandler, holds the last errorRetry request so RetryRequest
	/// can replay it; each new errorRetry request overwrites all three.
	/// </summary>
	private WWWForm _wwwForm;

	private NetworkManager.ResultHandler _resultHandler;

	/// <summary>
	/// Seed from the last "requestXignCookieEncSeed" reply, passed on to
	/// FFMobileManager.GetXignCookie.
	/// </summary>
	private string XigncodeEncSeed;

	private bool isNotConnectedPopup;

	/// <summary>
	/// Starts empty, which RetryRequest treats as nothing to replay.
	/// </summary>
	private string _serverAddress = string.Empty;

	/// <summary>
	/// One-shot callback run by OnXigncodeCookie and then cleared.
	/// </summary>
	private Action CallbackOnXigncookie;

	/// <summary>
	/// Sent by SendAlive and the getGsnBy* requests; null until the first OnXigncodeCookie event
	/// stores a value.
	/// </summary>
	public string XigncodeCookie;

	/// <summary>
	/// Session cookie from the last in-time SET-COOKIE reply, sent back as the Cookie header;
	/// ClearCookie sets it to null.
	/// </summary>
	private string cookie = string.Empty;

	/// <summary>
	/// On success error is null; on a server error it is the ERROR text or the whole body.
	/// Transport failures never reach the handler, and result may be null when the reply was not a
	/// JSON object.
	/// </summary>
	public delegate void ResultHandler(Dictionary<string, object> result, string error);
}
