using UnityEngine;

/// <summary>
/// A web page shown over the UI (event notices, the gacha banner, the settings page). The device
/// has no web view here, so the page is only remembered and its visibility kept.
/// </summary>
public class WebViewBanner : MonoBehaviour
{
	string url;

	public bool visible { get; private set; }

	/// <summary>
	/// Shows the last page again.
	/// </summary>
	public void Show()
	{
		CommonTools.Log("WebViewBanner: " + url);
		visible = true;
	}

	public void Show(string url)
	{
		this.url = url;
		Show();
	}

	public void Hide()
	{
		visible = false;
	}
}
