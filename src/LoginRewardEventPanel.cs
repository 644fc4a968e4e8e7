/*
 * Shows the login-reward event panel from EventRewardMgr.loginRewardEventInfo. On Start the panel
 * destroys itself if no info exists; otherwise it fills the period and description labels, shows
 * the featured next-special reward character, and builds one grid item per reward day.
 * SpecialRewardReset repeats the label and character steps without rebuilding the list. Grid items
 * are named with zero-padded numbers so the sorted UIGrid puts unclaimed days in day order and
 * claimed days after all of them. The nested FrameUi picks tier-one or tier-two frame sprites and
 * colors from the character's slot grade.
 */
using UnityEngine;

public class LoginRewardEventPanel : MonoBehaviour {

	public UILabel desc1;
	public UILabel eventDayLabel;
	public UILabel desc2;

	public GameObject CharacterIllustPanel;
	public GameObject SimpleInfoPanel;

	public Transform StrengthFrame;

	public GameObject BtnClassInfo;

	public UIGrid itemGrid;

	/// <summary>
	/// Stays -1 until SetSpecialRewardCharacter stores the shown character; OnClassInfoClick opens
	/// the info window for this value.
	/// </summary>
	private int characterID = -1;
	// Use this for initialization
	void Start () {
		setLoginRewardEventPanel();
	}

	public void CloseBtn()
	{
		// Destroys the whole panel; also used when there is no event info to show.
		if( gameObject != null )
		{
			GameObject.Destroy( gameObject );
		}
	}

	void setLoginRewardEventPanel()
	{
		// Every later step reads loginRewardEventInfo, so with no info the panel closes before
		// building anything.
		if( EventRewardMgr.loginRewardEventInfo == null)
		{
			CloseBtn();
			return;
		}

		// 라벨 이벤트 텍스트에 기간 넣기 ( 2014-10-08 )
		SetEventLabel();
		//  2014-10-09, UI 임시 리소스
		SetSpecialRewardCharacter(EventRewardMgr.loginRewardEventInfo.mainNextSpecial_value ,0 , 0);
		SetList();
	}

	void SetEventLabel()
	{
		// 보상 날짜 별 보상 받을 캐릭터 이름으로 바꾸기
		if (EventRewardMgr.loginRewardEventInfo.mainNextSpecial_type == 6) {

			// Only for special type 6 is desc1 rewritten with the day count and the character's
			// name; other types, or an unknown character, keep desc1's text.
			GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(EventRewardMgr.loginRewardEventInfo.mainNextSpecial_value);

			if(character !=null)
				desc1.text = string.Format(Localization.instance.Get("LOGIN_REWARD_EVENT_DESC1"), EventRewardMgr.loginRewardEventInfo.beRewardDay, character.name);
		}
		SetDesc();

		// Both dates go through DateTime.Parse, which throws if the stored strings are not in a
		// parseable form.
		System.DateTime sTime = System.DateTime.Parse(EventRewardMgr.loginRewardEventInfo.startDate);
		System.DateTime eTime = System.DateTime.Parse(EventRewardMgr.loginRewardEventInfo.endDate);
		
		// Month and day are zero-padded to two digits, so months 3 and 4 with days 5 and 12 give
		// "03.05 ~ 04.12".
		string eventPeriodDay = string.Format("{0:D2}.{1:D2} ~ {2:D2}.{3:D2}",sTime.Month,sTime.Day,eTime.Month,eTime.Day);
		// The period is wrapped in NGUI color markup; [-] ends the color.
		eventDayLabel.text = Localization.instance.Get("EVENT_PERIOD")+" : [FFD773]"+eventPeriodDay+"[-]";
	}

	public void SetDesc()
	{
		// 오늘 보상을 받을 수 있으면 오늘보상획득에 대한 문구 보여주고 icon 숨기기 아니면 문구 숨기기 ( 2014-10-09 ) 
		if( EventRewardMgr.loginRewardEventInfo.beRewardDay == 0)
		{
			// The icon is a sibling of desc1 under the same parent; a missing icon is tolerated.
			Transform iconTF = desc1.transform.parent.FindChild("icon");
			if(iconTF){
				iconTF.gameObject.SetActive(false);
			}
			desc1.gameObject.SetActive(false);
		}
		// This text is always set first, then replaced below when beRewardDay is 0.
		desc2.text = string.Format(Localization.instance.Get("LOGIN_REWARD_EVENT_DESC2"), EventRewardMgr.loginRewardEventInfo.beRewardDay);
		
		if(EventRewardMgr.loginRewardEventInfo.beRewardDay == 0)
		{
			//오늘보상 획득 완료라면 => 보상받기 창과 BeRewardDay 의 보상지급일자값이 동일하다면
			if(EventRewardMgr.loginRewardEventInfo.getInfos.ContainsKey((int)EventRewardMgr.loginRewardEventInfo.mainNextSpecial_Day))
			{
				// When the next-special day already has an entry in getInfos the reward is shown
				// as taken; otherwise as still available.
				desc2.text = Localization.instance.Get("GET_COMPLETE");
			}
			else
			{
				//보상 시스템을 통한 지급일이자가 아닌 오늘 지급일의 다음날 일 경우
				desc2.text = Localization.instance.Get("CAN_GET_REWARD");
			}
		}
	}

	/// <summary>
	/// Only characterid is read; the grade and level arguments are ignored. If GetCharacterInfo
	/// returns no character, the featured character is left as it is.
	/// </summary>
	void SetSpecialRewardCharacter(int characterid , int maxStrengthgrade ,int level)
	{
		// Only the character id drives what is shown; an unknown id returns before any UI changes,
		// so characterID keeps its previous value.
		GameDB.CharacterInfo character = GameDB.instance.GetCharacterInfo(characterid);
		if (character == null)
			return;
		// These four children must exist under SimpleInfoPanel; only IllustBG below is checked
		// before use.
		SimpleInfoPanel.transform.FindChild("NameLabel").GetComponent<UILabel>().text = character.name;
		SimpleInfoPanel.transform.FindChild("ClassIcon").GetComponent<UISprite>().spriteName = character.GetClassIcon(true);
		SimpleInfoPanel.transform.FindChild("HeroRarityIcon").GetComponent<HeroRarityIcon>().SetHeroRarityUI(character);
		SimpleInfoPanel.transform.FindChild("StarGradeIcon").GetComponent<ClassGrade>().UpdateGrade(character.grade);

		if (CharacterIllustPanel.transform.FindChild("IllustBG")) {
			UITexture bgIlluTT = CharacterIllustPanel.transform.FindChild("IllustBG").GetComponent<UITexture>();
			bgIlluTT.mainTexture = AssetBundleManager.instance.LoadBackgroundImage(character.illust_bg) as Texture;	
		}

		UITexture illuTT = CharacterIllustPanel.transform.FindChild("Illust").GetComponent<UITexture>();
		illuTT.mainTexture = AssetBundleManager.instance.LoadCharacterIllustAsset(character.illust_large) as Texture;

		illuTT.color = character.GetIllustRGB();

		// The illustration is sized to 70% of its texture's pixel size, e.g. a 1000x800 texture
		// gives a 700x560 scale.
		illuTT.transform.localScale = new Vector3( illuTT.mainTexture.width*0.7f , illuTT.mainTexture.height *0.7f,1);

		// The character grade maps to a slot grade, which FrameUi.Show turns into frame sprites
		// and colors.
		CharacterSlotGrade slotGrade = CharacterHelper.GetSlotGrade(character.grade);

		FrameUi frameUI = new FrameUi(StrengthFrame);
		frameUI.Show(slotGrade);

		characterID = characterid;

		// SpecialRewardReset calls this again: the handler is taken off first, so a click opens one info window.
		UIEventListener.Get(BtnClassInfo).onClick -= OnClassInfoClick;
		UIEventListener.Get(BtnClassInfo).onClick += OnClassInfoClick;
	}

	void SetList()
	{

		int day =0;
		// Days are counted from 1, so infos is indexed with 1 up to and including its Count; null
		// entries are skipped.
		for(var i = 1; i <= EventRewardMgr.loginRewardEventInfo.infos.Count; i++) //1일 부터 카운터
		{
			if(EventRewardMgr.loginRewardEventInfo.infos[i] != null)
			{

				// The item prefab is loaded and added under the grid on each pass.
				GameObject LoginRewardEventGridItem = CommonTools.AddChild( itemGrid.gameObject , (GameObject)Resources.Load("Prefabs/UI/Events/LoginRewardEventItem") , false);
				
				if( LoginRewardEventGridItem != null && LoginRewardEventGridItem.GetComponent<LoginRewardEventItem>())
				{
					day = EventRewardMgr.loginRewardEventInfo.infos[i].day;
					if(EventRewardMgr.loginRewardEventInfo.getInfos.Count > 0 && EventRewardMgr.loginRewardEventInfo.getInfos.ContainsKey(day))
					{	// 받은 보상이고 			//vip개편에 따른 수정 (Game.asp에서 vip_reward_type이 0이 아닌 -1로 날아옴) 2014-11-13
						// A claimed day with VIP rewards enabled, a vip_reward_type other than -1
						// and get_reward_type 0 gets the VIP button and stays in day order.
						if(GameDB.instance.vipEnabled && EventRewardMgr.loginRewardEventInfo.getInfos[day].vip_reward_type != -1 && EventRewardMgr.loginRewardEventInfo.getInfos[day].get_reward_type == 0 )
						{
							LoginRewardEventGridItem.gameObject.name = day.ToString("000"); //받기전 VIP 텍스트 보상은 그리드 배열 재정렬 시 day 값으로 정렬
							LoginRewardEventGridItem.GetComponent<LoginRewardEventItem>().setLoginRewardEventItem(day , LoginRewardEventItem.loginRewardEventItemBtn.VIP);
						}
						else
						{
							// Claimed days are named past every possible day, e.g. with 7 days,
							// day 3 becomes "011", so it sorts after "001" to "007".
							LoginRewardEventGridItem.gameObject.name = (EventRewardMgr.loginRewardEventInfo.infos.Count+1+day).ToString("000");//받은 보상 텍스트 보상은 그리드 배열 재정렬 시 리스트의 가장 뒤로
							LoginRewardEventGridItem.GetComponent<LoginRewardEventItem>().setLoginRewardEventItem(day , LoginRewardEventItem.loginRewardEventItemBtn.RECEIVED);
						}
					}
					else
					{//해당 일짜의 보상을 안 받은 상태
						
						LoginRewardEventGridItem.gameObject.name = day.ToString("000");//안 받은 보상 텍스트 보상은 그리드 배열 재정렬 시 day 값으로 정렬
						// Unclaimed days before cantDay get the NORMAL button and the rest CANT,
						// e.g. with cantDay 4, days 1 to 3 are NORMAL and day 4 on are CANT.
						if(day < EventRewardMgr.loginRewardEventInfo.cantDay)//오늘 전 날인데 안 받았을 경우
						{
							LoginRewardEventGridItem.GetComponent<LoginRewardEventItem>().setLoginRewardEventItem(day  , LoginRewardEventItem.loginRewardEventItemBtn.NORMAL);
						}
						else
						{
							LoginRewardEventGridItem.GetComponent<LoginRewardEventItem>().setLoginRewardEventItem(day  , LoginRewardEventItem.loginRewardEventItemBtn.CANT);
						}
					}
				}
			}
		}
		
		if( itemGrid != null )
		{
			// With sorted set, Reposition orders the children by their names, which are the padded
			// numbers set above.
			itemGrid.sorted = true;
			itemGrid.Reposition();
		}
	}

	private void OnClassInfoClick(GameObject sender)
	{
		// The info window is added under the camera of the first UIRoot and initialized with the
		// stored character id and 0.
		UIRoot rootGO = UIRoot.list[0];
		if(rootGO != null)
		{
			Camera cam = rootGO.GetComponentInChildren<Camera>();
			Transform camTr = cam.transform;
			GameObject infoGO = CommonTools.AddChild(camTr.gameObject, (GameObject)Resources.Load("Prefabs/CharacterStrengthInfo"), true);
			CharacterStrengthInfo info = infoGO.GetComponent<CharacterStrengthInfo>();
			info.Init(characterID, 0);
		}
	}

	public void SpecialRewardReset()
	{
		// Unlike Start, a missing info does nothing here, and the reward list is not rebuilt.
		if(EventRewardMgr.loginRewardEventInfo != null){
			SetEventLabel();
			SetSpecialRewardCharacter(EventRewardMgr.loginRewardEventInfo.mainNextSpecial_value ,0 , 0);
		}
	}

	//칼라
	// 등급별로 다른 프레임. 3.73
	struct FrameUi
	{
		UISprite classIconBG;
		UISprite classIconFrame;
		UISprite strengthBG;
		UISprite strengthLabelBG;
		UISprite strengthFrame;
		UISprite illustFrame1_tier1;
		UISprite illustFrame2_tier1;
		UISprite illustFrame1_tier2;
		UISprite illustFrame2_tier2;
		UISprite nameBG;
		UISprite nameFrame1;
		UISprite nameFrame2;
		
		public FrameUi(Transform root)
		{
			// Twelve sprites are looked up by child name under the given root; each child must
			// exist.
			classIconBG = root.FindChild("classIconBG").GetComponent<UISprite>();
			classIconFrame= root.FindChild("classIconFrame").GetComponent<UISprite>();
			strengthBG= root.FindChild("strengthBG").GetComponent<UISprite>();
			strengthLabelBG= root.FindChild("strengthLabelBG").GetComponent<UISprite>();
			strengthFrame= root.FindChild("strengthFrame").GetComponent<UISprite>();
			illustFrame1_tier1= root.FindChild("illustFrame1_tier1").GetComponent<UISprite>();
			illustFrame2_tier1= root.FindChild("illustFrame2_tier1").GetComponent<UISprite>();
			illustFrame1_tier2= root.FindChild("illustFrame1_tier2").GetComponent<UISprite>();
			illustFrame2_tier2= root.FindChild("illustFrame2_tier2").GetComponent<UISprite>();
			nameBG = root.FindChild("nameBG").GetComponent<UISprite>();
			nameFrame1 = root.FindChild("nameFrame1").GetComponent<UISprite>();
			nameFrame2 = root.FindChild("nameFrame2").GetComponent<UISprite>(); 
		}
		
		// 3.73
		public void Show(CharacterSlotGrade slotGrade)
		{
			// Grades _0 to _3 use the tier-one layout with their own tint sets; _4 and _5 use
			// tier-two sprite families. Any other value leaves the frames unchanged.
			switch (slotGrade)
			{
			case CharacterSlotGrade._0:
				OnTier1("hero_frame1_1", new Color32(187, 138, 109, 255) // strengthbg
				        , new Color32(86, 60, 51, 255) // levellabelbg
				        , "Slot_4_up_0", new Color32(200, 143, 120, 255));
				break;
			case CharacterSlotGrade._1:
				OnTier1("hero_frame1_1", new Color32(156, 175, 70, 255) // strengthbg
				        , new Color32(57, 74, 39, 255) // levellabelbg
				        , "Slot_4_up_0", new Color32(133, 167, 89, 255));
				break;
			case CharacterSlotGrade._2:
				OnTier1("hero_frame1_2", new Color32(121, 140, 235, 255) // strengthbg
				        , new Color32(39, 55, 117, 255) // levellabelbg
				        , "Slot_4_up_1", new Color32(98, 126, 224, 255));
				break;
			case CharacterSlotGrade._3:
				OnTier1("hero_frame1_2", new Color32(189, 85, 198, 255) // strengthbg
				        , new Color32(87, 11, 76, 255) // levellabelbg
				        , "Slot_4_up_1", new Color32(169, 63, 165, 255));
				break;
			case CharacterSlotGrade._4:
				OnTier2("hero_frame2_1", new Color32(141, 39, 19, 255) // levellabelbg
				        , "hero_frame2_2", "hero_frame2_3");
				break;
			case CharacterSlotGrade._5:
				OnTier2("hero_frame3_1", new Color32(103, 70, 37, 255) // levellabelbg
				        , "hero_frame3_2", "hero_frame3_3");
				break;
			}
		}

		/// <summary>
		/// Both top frames share one sprite; backgrounds and tier-one illustration frames are shown
		/// and tinted with frameBgColor, and tier-two frames are hidden.
		/// </summary>
		void OnTier1(string topFrameSprite, Color32 frameBgColor, Color32 strengthLabelBgColor,
		                          string nameFrameSprite, Color32 nameBgColor)
		{
			classIconFrame.spriteName = topFrameSprite;
			strengthFrame.spriteName = topFrameSprite;
			// MakePixelPerfect resizes each sprite to its new sprite's native size after the swap.
			classIconFrame.MakePixelPerfect();
			strengthFrame.MakePixelPerfect();
			
			CommonTools.SafeSetActive(classIconBG.gameObject, true);
			CommonTools.SafeSetActive(strengthBG.gameObject, true);
			classIconBG.color= strengthBG.color= frameBgColor;
			strengthLabelBG.color = strengthLabelBgColor;
			
			illustFrame1_tier1.gameObject.SetActive(true);
			illustFrame2_tier1.gameObject.SetActive(true);
			illustFrame1_tier1.color = illustFrame2_tier1.color = frameBgColor;
			
			illustFrame1_tier2.gameObject.SetActive(false);
			illustFrame2_tier2.gameObject.SetActive(false);
			
			nameFrame1.spriteName = nameFrame2.spriteName = nameFrameSprite;
			nameBG.gameObject.SetActive(true);
			nameBG.color = nameBgColor;
		}
		
		/// <summary>
		/// Tier two hides the tinted backgrounds, the tier-one frames and the name background, and
		/// shows the tier-two illustration frames with their own sprite.
		/// </summary>
		void OnTier2(string topFrameSprite, Color32 strengthLabelBgColor 
		                          , string illustFrameSprite
		                          , string nameFrameSprite)
		{
			classIconFrame.spriteName = topFrameSprite;
			strengthFrame.spriteName = topFrameSprite;
			classIconFrame.MakePixelPerfect();
			strengthFrame.MakePixelPerfect();
			
			CommonTools.SafeSetActive(classIconBG.gameObject, false);
			CommonTools.SafeSetActive(strengthBG.gameObject, false);
			
			strengthLabelBG.color = strengthLabelBgColor;
			
			illustFrame1_tier1.gameObject.SetActive(false);
			illustFrame2_tier1.gameObject.SetActive(false);
			
			illustFrame1_tier2.gameObject.SetActive(true);
			illustFrame2_tier2.gameObject.SetActive(true);			
			illustFrame1_tier2.spriteName = illustFrame2_tier2.spriteName = illustFrameSprite;
			
			nameFrame1.spriteName = nameFrame2.spriteName = nameFrameSprite;
			nameBG.gameObject.SetActive(false);
		}
	}
}
