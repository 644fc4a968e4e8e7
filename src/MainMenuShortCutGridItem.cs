/*
 * Configures one shortcut button in the main menu grid by type, setting its icon, label and
 * layout, and routes clicks to a scene or popup for that type. Awake finds the child widgets and
 * hides the timer, counter and optional monthly card, so Initialize must come after Awake. The
 * counter serves as the new mark toggled by SetNewMark, and closing the month card popup refreshes
 * it from the user's reward state.
 */
using UnityEngine;

public class MainMenuShortCutGridItem : MonoBehaviour {
    public Type ShortCutType{
        get{ return m_shortCutType;}
    }
    public enum Type{
        //주의 현재 서버하고 동일함. 구조 변경 시, 서버도 변경 요청 할 것.  
        _1_FreeReward=0,        
        _2_TrainingUnit=1,      
        _3_Mission=2,           
        _4_CouponEvent=3,
        _5_MonthCard=4,
        _6_PackageItem=5,
    }
    private MainMenuShortCutGridItem.Type m_shortCutType;

    private UISprite        m_image;
    private UISprite        m_bg;
    private Transform       m_Timer;
    private Transform       m_Counter;

    private UILabel         m_shortCutLabel;

	private Transform		montlyCard;

    void Awake(){
        m_image = transform.FindChild("image").GetComponent<UISprite>();
        m_bg = transform.FindChild("bg").GetComponent<UISprite>();

        m_Timer = transform.FindChild("timer");
        // The timer and counter start hidden; the counter is later shown through SetNewMark.
        m_Timer.gameObject.SetActive(false);

        m_Counter = transform.FindChild("counter");
        m_Counter.gameObject.SetActive(false);

        m_shortCutLabel = transform.FindChild("shortCutLabel").GetComponent<UILabel>();
		// The monthly card child is optional; when it is absent, the month card type falls back to
		// a ticket icon.
		montlyCard = transform.FindChild ("montlyCard");
		if(montlyCard != null)
			montlyCard.gameObject.SetActive (false);
    }

    public void Initialize(Type shorCutType){
        m_shortCutType = shorCutType;

        UIEventListener.Get(this.gameObject).onClick += OnClickItem;

        // _1_FreeReward has no case here or in OnClickItem, so that type keeps the prefab's look
        // and its click does nothing.
        switch (m_shortCutType) {

        case MainMenuShortCutGridItem.Type._2_TrainingUnit:
            m_image.spriteName = "Icon_Charac_LevelUp";
            m_image.MakePixelPerfect();
            m_image.transform.localPosition = new Vector3(10,-5,0);
            m_shortCutLabel.gameObject.SetActive(false);
            break;

        case MainMenuShortCutGridItem.Type._3_Mission:
            m_image.spriteName = "Icon_Achievement";
            m_shortCutLabel.text = Localization.instance.Get("QUEST");
            m_image.MakePixelPerfect();
            break;
            
        case MainMenuShortCutGridItem.Type._4_CouponEvent:
            m_image.spriteName = "Icon_CouponEvent";

            // Spawn의 Mainbackground에 있는 coponet scene  이미지의 scale을 벗대서 90으로 바꿈 
            m_image.transform.localScale = new Vector3(90f, 90f, 1f);
            m_image.MakePixelPerfect();

            m_shortCutLabel.text = Localization.instance.Get("COUPON_EVENT");
            break;

		case MainMenuShortCutGridItem.Type._5_MonthCard:
			if(montlyCard == null) {
				m_image.spriteName = "Icon_ticket";
				m_image.MakePixelPerfect();
			}else {
				m_image.gameObject.SetActive(false);
				// With the card child present, the plain image is hidden and the label's z is
				// lowered by one.
				m_shortCutLabel.transform.localPosition = new Vector3 (m_shortCutLabel.transform.localPosition.x, m_shortCutLabel.transform.localPosition.y, m_shortCutLabel.transform.localPosition.z -1);
				montlyCard.gameObject.SetActive (true);
			}
			
			m_shortCutLabel.text = Localization.instance.Get("MONTH_CARD");

			// 플래그 이미지 위치
			m_Counter.FindChild("bg").GetComponent<UISprite>().depth = 6;

			break;

		case MainMenuShortCutGridItem.Type._6_PackageItem:
			m_image.spriteName = "Icon_PackageEvent";

			m_image.MakePixelPerfect();
			m_image.transform.localPosition = new Vector3(0,0, -1);
			m_shortCutLabel.text = Localization.instance.Get("PACKAGE_EVENT");
			m_bg.gameObject.SetActive(true);
			break;
        }

        

    }

    public void SetNewMark(bool flag = true){
        m_Counter.gameObject.SetActive(flag);
    }

    private void OnClickItem(GameObject sender)
    {
        switch (m_shortCutType) {
        case Type._2_TrainingUnit:
            CommonTools.LoadLevel("UnitTrainingStateScene");
            break;
        case Type._3_Mission:
            CommonTools.LoadLevel("Mission");
            break;
        case Type._4_CouponEvent:
            CommonTools.LoadLevel("CouponeScene");
            break;
		case Type._5_MonthCard:
            ChargeEventPopupUI.Show(OnCloseMonthCardUI);
			break;
      case Type._6_PackageItem:
            EventRewardMgr.PopupPackageItemEventPanel(true, true);
			break;
        }
    }

    void OnCloseMonthCardUI()
    {
       // After the popup closes, the new mark shows only if today's monthly reward can still be
       // claimed.
       if(UserDB.instance.CanGetMonthlyFixedAmountRewardToday())
            SetNewMark(true);
       else
           SetNewMark(false);
    }
}
