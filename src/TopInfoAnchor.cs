/*
 * Drives a scene's top information bar. Awake publishes the component through the static inst.
 * Start slides the info panel in and sets which home, record, back and shop buttons show for the
 * current scene. The letterbox methods fade a covering panel in or out, and fading out hands the
 * tween the callback name DisalbleLetterBox, so that string and the method name must stay in sync.
 */
using UnityEngine;

public class TopInfoAnchor : MonoBehaviour {
	
	public GameObject letterboxPanel;
	public GameObject infoPanel;
	
	public GameObject btnGoHome;
	public GameObject btnRecord;
	public GameObject apShopBtn;
	public GameObject silverShopBtn;
	
	/// <summary>
	/// Set in Awake, so with several instances alive the last one to wake is the one published.
	/// </summary>
	public static TopInfoAnchor inst {get; private set;}
	private void Awake()
	{
		inst = this;	
	}
	
	void Start () 
	{
		if (infoPanel) {
			TweenPosition tp = infoPanel.GetComponent<TweenPosition>();
			CommonTools.TweenReplay(tp, false);

			// 메인 메뉴라면 record / 서브메뉴에 따라 행동을 다르게 제한.
			if (Application.loadedLevelName == "MainMenu") {	
				if (btnGoHome)
					btnGoHome.SetActive(false);
							
				if (OpenRecInstance.instance.enableRecord && UserDB.instance.recordControlType != RecordContolType.None)
				{
					if (btnRecord)
						btnRecord.SetActive(true);
				}
				else
				{
					if (btnRecord)
						btnRecord.SetActive(false);
				}

				// Counts every live TopInfoAnchor; the back button is hidden only when this anchor
				// has a parent and fewer than two exist, and the divider line then moves to a
				// fixed position.
				TopInfoAnchor [] list = Object.FindObjectsOfType<TopInfoAnchor>();
				// BackButton is for Back to Mypack
				if(infoPanel.transform.FindChild("Left/BackBtnPos") && this.transform.parent != null && list != null && list.Length < 2)
				{
					infoPanel.transform.FindChild("Left/BackBtnPos").gameObject.SetActive(false);
					UISprite bar = infoPanel.transform.FindChild("Left/Line").GetComponent<UISprite>();
					bar.transform.localPosition = new Vector3(393f , -33.5f , 0f);
				}

			// 메인 메뉴가 아니라면.
			} else {
				if (btnGoHome)
					btnGoHome.SetActive(true);
				if (btnRecord)
					btnRecord.SetActive(false);					
			}			
			
			bool enabledVip = GameDB.instance.vipEnabled;
			// A balance setting of zero hides that shop button and any other value shows it; the
			// shop buttons are only toggled when VIP is off, otherwise their scene state is left
			// alone.
			bool useAp = GameDB.instance.GetBalanceSettingValue("itemshop_category_ap") != 0;
			bool useBullion = GameDB.instance.GetBalanceSettingValue("itemshop_category_silver") != 0;
			if (!enabledVip)
			{
				if (apShopBtn != null)
					apShopBtn.SetActive(useAp);
				if (silverShopBtn != null)
					silverShopBtn.SetActive(useBullion);
			}
		}
	}
	
	
	/// <summary>
	/// 레터 박스 Show 
	/// </summary>
	/// <param name='forward'>
	/// true : 화면을 비추며, false : 화면을 가립니다
	/// </param>
	public void ShowLetterBoxWithFlag(bool forward)
	{
		// Here the info panel always plays forward whatever the flag, whereas ShowLetterBox passes
		// the flag through.
		if (infoPanel != null)
			infoPanel.GetComponent<TweenPosition>().Play(true);
		
		letterboxPanel.SetActive(true);
		TweenAlpha tp = letterboxPanel.GetComponent<TweenAlpha>();
		
		tp.Play(forward);
		
		if (forward)
		{
			// Clearing the receiver keeps a callback set by an earlier fade-out on this same tween
			// from hiding the panel after this fade-in ends.
			tp.eventReceiver = null;
			tp.callWhenFinished = string.Empty;
		}
		else
		{
			tp.eventReceiver = this.gameObject;
			tp.callWhenFinished = "DisalbleLetterBox";
		}
	}

	/// <summary>
	/// 레터 박스 Show 
	/// </summary>
	/// <param name='forward'>
	/// true : 화면을 비추며, false : 화면을 가립니다
	/// </param>
	public void ShowLetterBox(bool forward)
	{
		if (infoPanel != null)
			infoPanel.GetComponent<TweenPosition>().Play(forward);
		
		letterboxPanel.SetActive(true);
		TweenAlpha tp = letterboxPanel.GetComponent<TweenAlpha>();
		
		tp.Play(forward);
		
		if (forward)
		{
			tp.eventReceiver = null;
			tp.callWhenFinished = string.Empty;
		}
		else
		{
			tp.eventReceiver = this.gameObject;
			tp.callWhenFinished = "DisalbleLetterBox";
		}
	}
	
	private void DisalbleLetterBox()
	{
		letterboxPanel.SetActive(false);
	}
	
	
	public void TweenReversePlay()
	{
		TweenPosition tp = infoPanel.GetComponent<TweenPosition>();
		
		// Swaps from and to before replaying, so each call slides the panel the opposite way from
		// the previous call.
		Vector3 t = tp.to;
		tp.to = tp.from;
		tp.from = t;
		CommonTools.TweenReplay(tp, false);
	}
}
