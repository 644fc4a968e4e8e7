/*
 * Builds a slide-out panel of shortcut buttons and opens or shuts it on click. Init fills the
 * btnPos slots in order: first the monthly card, if the balance setting enables it, then the
 * package item, if the event manager allows it. It then widens the background to fit and moves the
 * tween start past that width. The click handler flips the opened flag and plays the parent tween
 * forward to open the panel or backward to close it.
 */
using UnityEngine;

public class Benefitslide : MonoBehaviour
{
	// 혜택에 슬라이드 되는것
	
	private bool opened=false;
	
	public GameObject slideobj;
	public UISprite bg;
	
	public GameObject[] btnPos = new GameObject[2];
	
	// Use this for initialization
	private void Awake()
	{

	}
	
	// Use this for initialization
	private void Start()
	{
	}
	
	public void Init()
	{
		// Counts the placed buttons and is also the next free btnPos index, so the two checks
		// below fill at most the two array slots.
		int iCountNumber = 0;
		
		if (GameDB.instance.GetBalanceSettingValue("monthly_card_open") != 0) 
		{
			MainMenuShortCutGridItem.Type type = MainMenuShortCutGridItem.Type._5_MonthCard;
			MainMenuShortCutGridItem obj = makeShortCut(type, btnPos[iCountNumber]);
						
			if(UserDB.instance.CanGetMonthlyFixedAmountRewardToday() == true )
				obj.SetNewMark( true );
			
			obj.name = type.ToString();
			++iCountNumber;
		}
		
		if (EventRewardMgr.PopupPackageItemEventPanel(false,true))
		{
			MainMenuShortCutGridItem.Type type = MainMenuShortCutGridItem.Type._6_PackageItem;
			MainMenuShortCutGridItem obj = makeShortCut(type, btnPos[iCountNumber]);
			obj.SetNewMark(EventRewardMgr.PopupPackageItemEventPanel(false));
			++iCountNumber;
		}
		
		// Two buttons give 140 + 2 * 60 = 260, and the tween then starts at x = 260 + 200 = 460.
		float bgSize = 140f + iCountNumber * 60;
		
		bg.transform.localScale = new Vector3(bgSize, bg.transform.localScale.y, bg.transform.localScale.z);
		
		TweenPosition tp =  slideobj.GetComponent<TweenPosition>();
		
		if (tp)
		{
			tp.from = new Vector3(bgSize + 200, tp.from.y, tp.from.z);
		}
		
		slideobj.GetComponentInParent<TweenPosition>().Play(false);
	}

	MainMenuShortCutGridItem makeShortCut(MainMenuShortCutGridItem.Type type, GameObject pos)
	{
		GameObject prefab = Resources.Load("Prefabs/UI/MainMenu/MainMenuShortCutGridItem") as GameObject;

		MainMenuShortCutGridItem shortcut = CommonTools.AddChild(pos, prefab, true).GetComponent<MainMenuShortCutGridItem>();
		shortcut.Initialize(type);

		return shortcut;
	}
	
	/// <summary>
	/// Called when [click event].
	/// </summary>
	private void OnClickEvent()
	{
		opened = !opened;
		
		if(opened)
		{
			slideobj.GetComponentInParent<TweenPosition>().Play(true);
		}
		else
		{
			slideobj.GetComponentInParent<TweenPosition>().Play(false);
		}
	}
}
