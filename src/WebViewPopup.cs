using UnityEngine;

/// <summary>
/// Popup showing a web page (terms, privacy policy, notices); Prefabs/UI/WebViewPopup. The
/// device has no web view here, so the page address is only logged. Counted by UIPopupTracker
/// while open.
/// </summary>
public class WebViewPopup : MonoBehaviour
{
	public string webviewUrl;

	void Start()
	{
		CommonTools.Log("WebViewPopup: " + webviewUrl);
		UIPopupTracker.OnAddPopup(gameObject);
	}

	void OnDestroy()
	{
		UIPopupTracker.OnExitPopup(gameObject);
	}

	/// <summary>
	/// The close button.
	/// </summary>
	void OnCloseButtonClick()
	{
		Destroy(gameObject);
	}
}
