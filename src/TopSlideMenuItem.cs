/*
 * Implements one shortcut in the slide menu: Initialize picks its icon, label and click action
 * from its SlideMenuType, and a repeating poll turns a counter badge on or off from user data. The
 * badge's active state is exposed as isActiveNewMark, which the parent menu counts. Clicks load a
 * scene or open a panel whose close delegate refreshes this item, and the free reward badge comes
 * from checking each listed free reward against the user's collection times and limits.
 */
using UnityEngine;

public class TopSlideMenuItem : MonoBehaviour {
	
	private UISprite m_image;
	private Transform m_Timer;
	private Transform m_Counter;
	private UILabel m_shortCutLabel;

	public SlideMenuType m_slideMenuType;
	
	/// <summary>
	/// Reads the badge state straight from the counter object, so any SetNewMark call changes it.
	/// </summary>
	public bool isActiveNewMark
	{
		get{ return m_Counter.gameObject.activeSelf; }
	}

	public GameObject btnRecord { get; set; }	
	
	public enum SlideMenuType : int{
		MAIL_BOX = 1,
		MISSION = 2,
		FREE_REWARD = 3,		
		SETTING = 4,
		FRIEND = 5,
	}
	
	/// <summary>
	/// Caches child references and hides timer and counter; Initialize uses these references, so it
	/// must run after Awake.
	/// </summary>
	void Awake()
	{
		m_image = this.transform.FindChild("image").GetComponent<UISprite>();
		m_Timer = this.transform.FindChild("timer");
		m_Timer.gameObject.SetActive(false);
		m_Counter = this.transform.FindChild("counter");
		m_Counter.gameObject.SetActive(false);		
		m_shortCutLabel = this.transform.FindChild("shortCutLabel").GetComponent<UILabel>();
	}	
	
	void Start () {
		
		InvokeRepeating("UpdateAlarm", 0.5f, Time.deltaTime);
	}

	public void Initialize(SlideMenuType slideMenuType){
		
		m_slideMenuType = slideMenuType;
		UIEventListener.Get(this.gameObject).onClick += OnClickItem;
		
		switch(slideMenuType){
			case SlideMenuType.MAIL_BOX:
				m_image.spriteName = "bt_letter";
				m_image.MakePixelPerfect();
				m_shortCutLabel.text = Localization.instance.Get("MAILBOX");
				break;
			case SlideMenuType.MISSION:
				m_image.spriteName = "Icon_Achievement";
				m_shortCutLabel.text = Localization.instance.Get("QUEST");
				m_image.MakePixelPerfect();
				break;
			case SlideMenuType.FREE_REWARD:
				m_image.spriteName = "Gift_Icon";
				m_image.MakePixelPerfect();
				m_shortCutLabel.text = Localization.instance.Get("MAINMENU_SHORTCUT_REWARD");
				SetNewMark(CanGetMainmenuReward());
				break;	
			case SlideMenuType.SETTING:
				m_image.spriteName = "Icon_Preperance_0";
				m_image.MakePixelPerfect();
				m_shortCutLabel.text = Localization.instance.Get("OPTION_MENU");
				break;
			case SlideMenuType.FRIEND:
				m_image.spriteName = "Icon_Menu_Friend";
				m_image.MakePixelPerfect();
				m_shortCutLabel.text = Localization.instance.Get("MAINMENU_FRIEND");
				break;
	
		}
	}

	void OnClickItem(GameObject sender)
	{
		switch (this.m_slideMenuType)
		{
		case SlideMenuType.MAIL_BOX:
			CommonTools.LoadLevel("GiftBox", true);
			break;	
		case SlideMenuType.MISSION:
			CommonTools.LoadLevel("Mission", true);
			break;
		case SlideMenuType.FREE_REWARD:
				// The reward panel goes under the main UI camera at z -45, and its close delegate
				// recomputes the reward badge once the user closes it.
				GameObject rewardPanelObject = NGUITools.AddChild(UICamera.mainCamera.gameObject, Resources.Load("Prefabs/UI/MainMenu/MainmenuRewardPenel") as GameObject) as GameObject;
				rewardPanelObject.transform.localPosition = new Vector3(0, 0, -45);
				rewardPanelObject.GetComponent<MainmenuRewardPenel>().closeDelegate 				= OnCloseMainmenuRewardPanel;			
			
			break;
			
		case SlideMenuType.SETTING:
			UIRoot uiroot				= UIRoot.list[0];
			Camera cam					= uiroot.GetComponentInChildren<Camera>();
			Transform ff				= cam.transform;
		 	// Settings open under the camera of the first UIRoot; on close, OnCloseResult resyncs
		 	// the record button.
		 	GameObject settingObject	= CommonTools.AddChild(ff.gameObject, (GameObject)Resources.Load("Prefabs/Common/Config"), true);
			Setting setting = settingObject.GetComponent<Setting>();
			if (setting)
			{
				setting.SetCloseDelegate( new Setting.CloseDelegate(OnCloseResult ));
			}
			break;
		case SlideMenuType.FRIEND :
			CommonTools.LoadLevel("Friend", true);
			break;
		}
	}
	
	/// <summary>
	/// In the main menu the record button shows only when recording is enabled and is then
	/// refreshed to the current recording state; in other scenes it is hidden.
	/// </summary>
	public void OnCloseResult()
	{
		if (Application.loadedLevelName == "MainMenu")
		{
			if (!OpenRecInstance.instance.IsEnableRecord())
			{
				if (btnRecord)
					btnRecord.SetActive(false);
			}
			else
			{
				if (btnRecord)
					btnRecord.SetActive(true);
				var manual = btnRecord.GetComponent<ManualRecordBtn>() as ManualRecordBtn;
				if (OpenRecInstance.instance.IsRecording())
				{
					manual.RefreshBtn(true);
				}
				else 
				{
					manual.RefreshBtn(false);
				}
			}
		}
		else
		{
			if (btnRecord)
				btnRecord.SetActive(false);
		}
			
	}
	public void SetNewMark(bool flag = true)
	{
		m_Counter.gameObject.SetActive(flag);
		// The Effect child is switched only when the mark turns on, and only the mail box shows
		// it.
		if (flag)
			m_Counter.FindChild("Effect").gameObject.SetActive(m_slideMenuType == SlideMenuType.MAIL_BOX);
	}

	private void OnCloseMainmenuRewardPanel()
	{
		SetNewMark(CanGetMainmenuReward());
	}

	private bool CanGetMainmenuReward()
	{
		var freeReward = GameDB.instance.GetFreeRewardList();

		foreach(GameDB.FreeRewardInfo freeRewardInfo in freeReward)
		{
			// Each key must name a MainmenuRewardType member or Enum.Parse throws; the first
			// claimable reward ends the scan, and an empty list yields false.
			MainmenuRewardSlot.MainmenuRewardType type = (MainmenuRewardSlot.MainmenuRewardType)System.Enum.Parse(typeof(MainmenuRewardSlot.MainmenuRewardType), freeRewardInfo.key);
			if (CanGetMainmenuReward(type))
			{
				return true;
			}
		}
		return false;
	}
	
	private bool CanGetMainmenuReward(MainmenuRewardSlot.MainmenuRewardType type)
	{
		// Free AP is claimable when now falls inside some event window that the last AP gather is
		// not inside, and AP is below max; with now halfway through a one hour window, a gather
		// before the window opened gives true if AP is not full, while a gather earlier in the
		// same window gives false.
		if (type == MainmenuRewardSlot.MainmenuRewardType.freeAP)
		{
			GameDB.FreeRewardInfo freeRewardInfo = GameDB.instance.GetFreeRewardInfo(type.ToString());

			var eventCanReceive = false;
			foreach (var eventInfo in freeRewardInfo.eventList)
			{
				var eventTime = eventInfo as GameDB.FreeRewardInfo.EventTime;
				if (eventTime.begin <= System.DateTime.Now && System.DateTime.Now < eventTime.end)
				{
					if (!(eventTime.begin <= UserDB.instance.gather_freeAP_time && UserDB.instance.gather_freeAP_time < eventTime.end))
					{
						eventCanReceive = true;
						break;
					}
				}
			}
			return (eventCanReceive && UserDB.instance.ap < UserDB.instance.maxAp); 
		}
		else if (type == MainmenuRewardSlot.MainmenuRewardType.freeCrystal)
		{
			GameDB.FreeRewardInfo freeRewardInfo = GameDB.instance.GetFreeRewardInfo(type.ToString());
			// The first event entry is the cool-down in minutes; with 30 minutes and the last
			// gather 25 minutes ago, 300 seconds remain, so the result stays false until the full
			// 30 minutes pass.
			double minCrystal = (int)freeRewardInfo.eventList[0];

			System.DateTime crystalTime = UserDB.instance.gather_crystal_time;
			crystalTime = crystalTime.AddMinutes(minCrystal);
			return ((crystalTime - System.DateTime.Now).TotalSeconds <= 0);			
		}
		else if(type == MainmenuRewardSlot.MainmenuRewardType.reward_quickbattle_ticket)
		{
			// Claimable when none has been received yet and the VIP level grants a positive
			// amount; the resurrection reward below follows the same rule.
			return (UserDB.instance.rewardQuickbattleTicket == 0 && UserDB.instance.vipLevelInfo.reward_quickbattle_ticket > 0);
		}
		else if(type == MainmenuRewardSlot.MainmenuRewardType.reward_resurrection)
		{
			return (UserDB.instance.rewardResurrection == 0 && UserDB.instance.vipLevelInfo.reward_resurrection > 0);
		}
		return true;
	}

	private int requestedNotifyCount = 0;
	private void UpdateAlarm()
	{
		
		switch (this.m_slideMenuType)
		{
		case SlideMenuType.MAIL_BOX:
				SetNewMark(UserDB.instance.newGift);
			break;	
		case SlideMenuType.MISSION:
				if(UserDB.instance.GetDailyQuestCompletCount() > 0) {
					SetNewMark(true);
				}
				else {
					SetNewMark(false);
				}
			break;
		case SlideMenuType.FREE_REWARD:
				SetNewMark(CanGetMainmenuReward());
			break;
			
		case SlideMenuType.SETTING:
				SetNewMark(UserDB.instance.canGetPasswordRegistrationReward);
			break;
		case SlideMenuType.FRIEND :
				// Reacts only when the request count changes; the stored count starts at 0, so
				// with no requests SetNewMark is never called and the badge stays hidden from
				// Awake.
				if(UserDB.instance.requestedFriendCount != requestedNotifyCount)
				{
					requestedNotifyCount = UserDB.instance.requestedFriendCount;
					SetNewMark( requestedNotifyCount > 0 );
				}
			break;
		}
	}
}
