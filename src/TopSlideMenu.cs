/*
 * Builds a collapsible slide-out menu of five shortcut items and polls them for new marks. Start
 * creates the items, then repeatedly counts items whose new mark is showing and shows the menu
 * button's alarm when any is. LoadMenuList toggles the open state, moving the icon, sliding the
 * parent tween and showing or hiding the right anchor in the main menu, then runs the tutorial
 * check after the slide.
 */
using UnityEngine;

public class TopSlideMenu : MonoBehaviour {
	public bool isClose = true;
	public Transform bg;
	public Transform icon;
	public GameObject slideMenuBtnAlarm;
	
	private TopSlideMenuItem[] items;
	public GameObject btnRecord;

	private int count = 0;

	// Use this for initialization
	void Start () {
		// item list
		Initialize();
		
		// alarm
		slideMenuBtnAlarm.SetActive(false);
		
		// The repeat interval is the frame time read once at Start, so the poll runs about once
		// per frame.
		InvokeRepeating("UpdateAlarm", 0.5f, Time.deltaTime);
	}
	
	/// <summary>
	/// 서브 메뉴 리스트 열기/닫기
	/// </summary>
	private void LoadMenuList()
	{
		GameObject anchor = GameObject.Find("Anchor - Right");
		// The flag flips first; while a tutorial plays, the closing branch returns before touching
		// the icon, the tween or the tutorial check.
		isClose = !isClose;
		if (isClose)
		{
			if(FETutorial.inst.IsPlaying()) return;
				
			icon.localRotation = new Quaternion(0, 0, 0, 0);
			icon.localPosition = new Vector3(0f, 34f, 0f);
			this.GetComponentInParent<TweenPosition>().Play(false);

			if (Application.loadedLevelName == "MainMenu" && anchor != null){
				anchor.transform.FindChild("Right").GetComponent<Transform>().gameObject.SetActive(true);
			}
		}
		else
		{		
			icon.localRotation = new Quaternion(180, 0, 0, 0);
			icon.localPosition = new Vector3(0, 0, 0);
			this.GetComponentInParent<TweenPosition>().Play(true);

			if (Application.loadedLevelName == "MainMenu" && anchor != null){
				anchor.transform.FindChild("Right").GetComponent<Transform>().gameObject.SetActive(false);
			}
		}

		// 메뉴 등장이 끝난후 시작해야 할 튜토리얼 처리
		Invoke("SlideMoveEnd", this.GetComponentInParent<TweenPosition>().duration + 0.1f);
	}

	void SlideMoveEnd()
	{
		FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ClickSlideMenuBtn);
	}

	/// <summary>
	/// KRT_UI_UPD_M16 : 슬라이드 메뉴 리스트 정보, 순서 변경
	/// </summary>
	public void Initialize()
	{
		items = new TopSlideMenuItem[5];
		items[0]	= NewItem(TopSlideMenuItem.SlideMenuType.MAIL_BOX);
		items[1]	= NewItem(TopSlideMenuItem.SlideMenuType.MISSION);
		items[2]	= NewItem(TopSlideMenuItem.SlideMenuType.FREE_REWARD);
		items[3]	= NewItem(TopSlideMenuItem.SlideMenuType.FRIEND);
		items[4]	= NewItem(TopSlideMenuItem.SlideMenuType.SETTING);
		
		// Only the SETTING item gets the record button, which its settings-close handler shows or
		// hides.
		items[4].btnRecord = btnRecord;

		GetComponent<UIGrid>().Reposition();
		// Plays the parent slide in reverse so the menu starts closed, matching the initial true
		// of isClose.
		GetComponentInParent<TweenPosition>().Play(false);
	}
	
	private TopSlideMenuItem NewItem(TopSlideMenuItem.SlideMenuType type)
	{
		GameObject obj = Resources.Load("Prefabs/UI/MainMenu/TopSlideMenuItem") as GameObject;
		GameObject itemObj = CommonTools.AddChild(gameObject, obj, true);
		TopSlideMenuItem item = itemObj.GetComponent<TopSlideMenuItem>();
		item.Initialize(type);
		item.name = type.ToString();
		return item;
	}
	
	
	private void UpdateAlarm()
	{
		count = 0;
		foreach (TopSlideMenuItem i in items){
			if(i.isActiveNewMark){
				count++;
			}
		}
		
		if (count > 0){
			slideMenuBtnAlarm.SetActive(true);
			if (slideMenuBtnAlarm.transform.FindChild("Effect")){
				slideMenuBtnAlarm.transform.FindChild("Effect").gameObject.SetActive(UserDB.instance.newGift);
			}
		}
		else{
			slideMenuBtnAlarm.SetActive(false);
		}
	}
}
