/*
 * Runs a consent panel with two checkboxes. Its links open web views, and it calls a login
 * callback once both boxes are checked. Start clears both checkboxes and draws underlines under
 * the colored part of each localized label. Activate stores the callback and shows the panel, and
 * it leaves the checkbox state as it was. OnOk hides the panel's pieces before it runs the stored
 * callback.
 */
using UnityEngine;

public class AgreeProvisionPanel : MonoBehaviour 
{
	public UILabel				agreePersonalInfoCollection;
	public UILabel				useAgreement;
	public UISprite				agreePersonalInfoCollectionLine;
	public UISprite				useAgreementLine;
	public UICheckbox			checkAgreePersonalInfoCollection;
	public UICheckbox			checkUseAgreement;
	public GameObject			objBg;
	public GameObject			objAgreePersonalInfoCollection;
	public GameObject			objUseAgreement;
	public GameObject			objOk;
	
	/// <summary>
	/// Set by Activate and run by OnOk, only after both boxes are checked.
	/// </summary>
	public LoginClickHandler	OnLoginHandler = null;

	
	void Start()
	{
		InitAgreeProvisionCheckBox();
		showLabelUnderLine();
	}
	
	void showLabelUnderLine()
	{
		agreePersonalInfoCollection.text = Localization.instance.Get("PERSONALINFO_AGREEMENT");
		// startGap is the index of the NGUI color tag in the trimmed text, while endGap is the
		// index of the closing "[-]" in the text after subGap has stripped its spaces.
		float startGap = agreePersonalInfoCollection.text.Trim().IndexOf("[7FAFFF]");
		float endGap = subGap(agreePersonalInfoCollection.text).Trim().IndexOf("[-]");
		// Counts the characters between the end of the 8-character opening tag and the closing
		// tag, e.g. an opening tag at 5 and a close at 20 give 20 - 13 = 7, which becomes 7 * 19.8
		// = 138.6 units wide.
		float lintWidth = (endGap - (startGap + 8));
		float scale = agreePersonalInfoCollection.transform.localScale.x;
		// The value read from the transform is replaced by a fixed 19.8 units per character.
		scale = 19.8f;
		agreePersonalInfoCollectionLine.transform.localScale = new Vector3((lintWidth * scale), 5, 0);
		Vector3 tf = agreePersonalInfoCollectionLine.transform.localPosition;
		// Adds the offset to the line's current position, so each run shifts it again from
		// wherever it sits.
		agreePersonalInfoCollectionLine.transform.localPosition = new Vector3(tf.x + (startGap * scale), tf.y, tf.z);
	
		useAgreement.text = Localization.instance.Get("USE_AGREEMENT");
		startGap = useAgreement.text.Trim().IndexOf("[7FAFFF]");
		endGap = subGap(useAgreement.text).Trim().IndexOf("[-]");
		lintWidth = (endGap - (startGap + 8));
		useAgreementLine.transform.localScale = new Vector3((lintWidth * scale), 5, 0);
		tf = useAgreementLine.transform.localPosition;
		useAgreementLine.transform.localPosition = new Vector3(tf.x + (startGap * scale), tf.y, tf.z);
	}
	
	/// <summary>
	/// Removes one space per pass, e.g. "a b c" becomes "ab c" and then "abc", and stops when no
	/// space is left or the first one left is at index 0.
	/// </summary>
	string subGap(string _str)
	{
		int index = 0;
		string orgStr = _str;
		while(orgStr.IndexOf(" ") > 0) // 공백이 들어있지 않을 경우에는 -1로 전달됨.
		{
			index = orgStr.IndexOf(" ");
			string subStr = orgStr.Substring(0, index);
			subStr = subStr + orgStr.Substring(index+1);
			orgStr = subStr;
		}
		return orgStr;
	}

	void OnClickAgreePersonalInfoCollection()
	{
		string url = GameDB.instance.GetBalanceSettingStrValue("privacy");
		ShowWebViewPopup (url);
	}

	void OnClickUseAgreement()
	{
		string url = GameDB.instance.GetBalanceSettingStrValue("join_law");
		ShowWebViewPopup (url);
	}

	/// <summary>
	/// A null or empty url opens nothing; otherwise the popup prefab is parented under the camera
	/// of the first UIRoot.
	/// </summary>
	void ShowWebViewPopup(string url)
	{
		if (!string.IsNullOrEmpty (url)) {
			UIRoot uiRoot = UIRoot.list[0];
			Camera camera = uiRoot.GetComponentInChildren<Camera> ();

			Transform t = camera.transform;
			GameObject go = CommonTools.AddChild (t.gameObject, (GameObject)Resources.Load ("Prefabs/UI/WebViewPopup"), true);
			WebViewPopup popup = go.GetComponent<WebViewPopup> ();
			if (popup) {
				popup.webviewUrl = url;
			}
		}
	}

	#region Agree Event
	public delegate void LoginClickHandler();
	
	public void Activate(LoginClickHandler handler, AccountCertificationType aCheckType = AccountCertificationType.None)
	{
		OnLoginHandler = handler;
		
		this.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// The panel's own GameObject stays active, because OnActiveAgreeProvision only hides its four
	/// child objects.
	/// </summary>
	void OnOk()
	{
		if (checkAgreePersonalInfoCollection.isChecked && checkUseAgreement.isChecked)
		{
			OnActiveAgreeProvision(false);
			
			if (OnLoginHandler != null)
			{
				OnLoginHandler();
			}
		}
		else
		{
			CommonTools.MessageBox(Localization.instance.Get("AGREEMENT_POPUP"), UIPopupType.OK);
		}
	}
	
	public void InitAgreeProvisionCheckBox()
	{
		checkAgreePersonalInfoCollection.isChecked	= false;
		checkUseAgreement.isChecked					= false;
	}
	
	public void OnActiveAgreeProvision(bool bOn)
	{
		objBg.SetActive(bOn);
		objAgreePersonalInfoCollection.SetActive(bOn);
		objUseAgreement.SetActive(bOn);
		objOk.SetActive(bOn);
	}
	#endregion
}
