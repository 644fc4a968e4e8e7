/*
 * Builds a horizontal, auto-scrolling strip of downloaded banner images. Start fetches a
 * comma-separated list from a URL in the balance settings, reads it as pairs of image path and
 * link, and starts one download coroutine per pair. Each download repeats until its texture is
 * set, places its banner by loadedBannerCount and counts delayBannerCount down; at zero the strip
 * appears and ScrollBanner runs. Pressing a banner stops scrolling, a finished drag restarts it,
 * and a click loads a level or opens a web view popup.
 */
using UnityEngine;
using System.Collections;

public class WebImageBanner : MonoBehaviour
{
	[SerializeField]
	GameObject bg = null;

	[SerializeField]
	UIDraggablePanel dragPanel;

	[SerializeField]
	GameObject bannerPrefab;

	[SerializeField]
	Transform bannerRoot;

	[SerializeField]
	float bannerStride;

	[SerializeField]
	float delayTime;

	/// <summary>
	/// Banners created so far, which is also the slot of the next one, so positions follow the
	/// order in which downloads finish.
	/// </summary>
	int loadedBannerCount = 0;
	/// <summary>
	/// Downloads still pending. The strip appears when this reaches zero.
	/// </summary>
	int delayBannerCount = 0;

	// Use this for initialization
	IEnumerator Start()
	{
		// Everything stays hidden until all banners have loaded.
		collider.enabled = false;
		bg.SetActive(false);
		bannerRoot.gameObject.SetActive(false);
		string[] reqList = null;

		// get banner list
		string listUrl = GameDB.instance.GetBalanceSettingStrValue("mainmenu_banner_url");
		while(true)
		{
			using(WWW www = new WWW(listUrl))
			{
				yield return www;
				// On a request error the strip stays hidden, because reqList stays null.
				if(false == string.IsNullOrEmpty(www.error) || false == www.isDone)
				{
					break;
				}

				string reqListString = www.text;
				if(false == string.IsNullOrEmpty(reqListString))
				{
					// For example, "banners/a.png, Shop,b.png,Lobby" gives four trimmed entries
					// and so two banners.
					reqList = reqListString.Split(new char[] { ',' });
					for(int i = 0; i < reqList.Length; ++i)
					{
						reqList[i] = reqList[i].Trim(new char[] { ' ', '\r', '\n' });
					}
				}
				else
				{
					gameObject.SetActive(false);
					break;
				}
			}
			break;
		}

		// download banners
		if(null == reqList || reqList.Length == 0)
		{
			yield break;
		}

		// An odd trailing entry is dropped, so five entries give two banners.
		var bannerCount = reqList.Length / 2;
		delayBannerCount = bannerCount;
		for(int i = 0; i < bannerCount; ++i)
		{
			StartCoroutine(DownloadRequest(reqList[2 * i], reqList[2 * i + 1], i));
			yield return null;
		}
	}

	IEnumerator DownloadRequest(string reqUrl, string link, int order)
	{
		CommonTools.Log(string.Format("RequestImage: {0}", reqUrl));

		string bannerPath = reqUrl;
		bool isLocalFile = false;
		if(bannerPath.StartsWith("banners/"))
		{
			bannerPath = "file://" + Application.streamingAssetsPath + "/" + reqUrl;
			CommonTools.Log("LocalBanner: " + bannerPath);
			isLocalFile = true;
		}

		bool alreadyCreateBanner = false;
		GameObject instance = null;
		while(true)
		{
			using(WWW www = new WWW(bannerPath))
			{
				yield return www;

				if(www.error == null && www.isDone)
				{
					if(false == alreadyCreateBanner)
					{
						Vector3 offset = new Vector3((float)loadedBannerCount * bannerStride, 0, 0);

						instance = NGUITools.AddChild(bannerRoot.gameObject, bannerPrefab);
						// OnBannerClick parses this name; a link with a colon is kept as a web
						// address, otherwise the trailing comma ends the level name when it is split.
						instance.name = link.Contains(":") ? link : string.Format("loadlevel:{0},", link);
						instance.transform.localPosition = offset;

						var listener = UIEventListener.Get(instance);
						listener.onPress += OnBannerPress;
						listener.onClick += OnBannerClick;

						++loadedBannerCount;
						alreadyCreateBanner = true;
					}

					var tex = instance.GetComponent<UITexture>();
					if(tex)
					{
						tex.mainTexture = www.texture;
						tex.MakePixelPerfect();

						// Only a set texture counts down, so a single banner that never loads
						// keeps the whole strip hidden.
						--delayBannerCount;
						StartBannerIf();
						break;
					}
					else
					{
						CommonTools.Log("WebImageBanner.SetTexture Failed");
					}
				}
				else
				{
					CommonTools.LogWarning(www.error);
				}
			}
		}
	}

	void StartBannerIf()
	{
		if(0 != delayBannerCount)
		{
			return;
		}

		bg.SetActive(true);
		bannerRoot.gameObject.SetActive(true);

		dragPanel.onDragFinished += OnBannerDragFinish;
		// Started by name so that StopCoroutine("ScrollBanner") can stop it.
		StartCoroutine("ScrollBanner");
	}

	void OnBannerPress(GameObject go, bool isPressed)
	{
		if(isPressed)
		{
			StopCoroutine("ScrollBanner");
		}
	}

	void OnBannerClick(GameObject go)
	{
		string instName = go.name;
		if(instName.Substring(0, 9) == "loadlevel")
		{
			// For example, "loadlevel:Lobby," splits into "loadlevel", "Lobby" and an empty entry,
			// so index 1 is the level name.
			string[] levelArgs = instName.Split(new char[] { ':', ',' });
			string levelName = levelArgs[1];
			CommonTools.LoadLevel(levelName);
		}
		else
		{
			ShowWebViewPopup(go.name);
		}
	}

	private void ShowWebViewPopup(string url)
	{
		if(string.IsNullOrEmpty(url))
		{
			return;
		}

		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();

		var webViewPopup = CommonTools.AddChild(cam.transform.gameObject, Resources.Load("Prefabs/UI/WebViewPopup") as GameObject).GetComponent<WebViewPopup>();

		if( webViewPopup )
			webViewPopup.webviewUrl = url;
	}

	void OnBannerDragFinish()
	{
		StartCoroutine("ScrollBanner");
	}

	IEnumerator ScrollBanner()
	{
		while(true)
		{
			yield return new WaitForSeconds(delayTime);
			// While drag momentum remains, this step is skipped and checked again after the next
			// delay.
			if(Mathf.Abs(dragPanel.currentMomentum.x) > float.Epsilon)
			{
				continue;
			}

			Vector3 currentPos = dragPanel.panel.cachedTransform.localPosition;
			// The page index is -x divided by the stride, rounded. For example, with stride 600,
			// three banners and x at -1200, the index is 2, the last page, so the panel springs
			// back to x 0.
			Vector3 offset = Mathf.RoundToInt(-currentPos.x / bannerStride) < loadedBannerCount - 1 ? new Vector3(-bannerStride, 0, 0) : new Vector3(-currentPos.x, 0, 0);

			SpringPanel.Begin(dragPanel.gameObject, dragPanel.panel.cachedTransform.localPosition + offset, bannerStride * 0.1f);
		}
	}
}
