/*
 * Shows the monthly card popup, fills its reward figures from balance data and the user's card
 * state, and claims the daily reward. Show closes any open popup, adds the prefab under the camera
 * of the first UI root, stores the close callback and calls UpdateInfo. The reward button sends a
 * network request. Its result updates user data and redraws the popup, then opens a chain of
 * message boxes: the base crystals first, then the extra crystals, then the special reward, each
 * shown once.
 */
using UnityEngine;
using System.Collections.Generic; // List<>
using System;

public class ChargeEventPopupUI : MonoBehaviour
{
	public delegate void ClickDelegate();
	private ClickDelegate closeDelegate;
	
	/// <summary>
	/// Holds the single live popup. Awake sets it and OnClose clears it, so the static Close works
	/// only while a popup exists.
	/// </summary>
	private static ChargeEventPopupUI _instance = null;
	public static ChargeEventPopupUI instance 
	{
		get { return _instance; }
		set { _instance = value; }
	}

	public UILabel totalRewardLabel;
	public UILabel immediateRewardLabel;
	public UILabel dailyRewardLabel;
	
	public UILabel specialRewardLabel;
	public EnterRewardSlot specialReward;
	
	public UISlider totalSlider;
	public UILabel totalAccumulateCountLabel;

	public UILabel AddRewardLabel;

	public GameObject purchaseButton;
	public GameObject rewardButton;

	public UITexture iconTexture;

	bool isSpecial = false;
	bool isAdd = false;
	int addCrystal;
	int specialType;
	int specialValue;
	
	private void Awake()
	{
		instance = this;
		iconTexture.mainTexture = AssetBundleManager.instance.LoadWeaponIconAsset("monthlycard") as Texture;
	}

	public static void Close ()
	{
		instance.OnClose(); 
	}
	
	/// <summary>
	/// The callback runs before the instance is cleared and the object destroyed.
	/// </summary>
	public void OnClose()
	{
		if (closeDelegate != null)
		{
			closeDelegate();
		}
		
		instance = null;
		NGUITools.Destroy(gameObject);
	}

	/// <summary>
	/// Returns the new popup; the caller's callback fires when it closes.
	/// </summary>
	public static ChargeEventPopupUI Show (ClickDelegate closeDelegate = null)
	{
		if (instance != null)
		{
			Close();
		}
		
		UIRoot top = UIRoot.list[0] as UIRoot;
		Camera cam = top.GetComponentInChildren<Camera>();
		Transform camTransform = cam.transform;
		
		GameObject addChild = CommonTools.AddChild(camTransform.gameObject, (GameObject)Resources.Load("Prefabs/UI/Events/ChargeEventPopupUI"), true);
		
		ChargeEventPopupUI details = addChild.GetComponent<ChargeEventPopupUI>();
		
		details.closeDelegate = closeDelegate;
		
		details.UpdateInfo();
		
		return details;
	}
	
	public void UpdateInfo()
	{
		GameDB.MonthlyFixedAmount balanceInfo = GameDB.instance.GetMonthlyFixedAmountInfo(1);
		
		if(balanceInfo == null)
			return;

		// The total assumes a 30-day month: immediate 300, daily 100 and add 50 give 300 + 3000 +
		// 50 = 3350.
		int totalReward = balanceInfo.immediate_reward_crystal + (balanceInfo.daily_reward_crystal * 30) + balanceInfo.add_reward_crystal;
		totalRewardLabel.text = string.Format(Localization.instance.Get("MONTHLY_FIXED_AMOUNT_TOTAL_REWARD_MSG"), totalReward);
		immediateRewardLabel.text = string.Format(Localization.instance.Get("MONTHLY_FIXED_AMOUNT_IMMEDIATE_REWARD_MSG"), balanceInfo.immediate_reward_crystal);
		dailyRewardLabel.text = string.Format(Localization.instance.Get("MONTHLY_FIXED_AMOUNT_DAILY_REWARD_MSG"), balanceInfo.daily_reward_crystal, balanceInfo.daily_reward_crystal * 30, balanceInfo.add_reward_crystal);

		int accumulateCount = 0;

		if(UserDB.instance.IsValidMonthlyFixedAmount() == true)
		{
			accumulateCount = UserDB.instance.monthlyFixedAmountInfo.monthAccumulateCount;
			purchaseButton.SetActive(false);
			rewardButton.SetActive(true);

			// The button is greyed out and disabled when today's reward cannot be claimed.
			if(UserDB.instance.CanGetMonthlyFixedAmountRewardToday() == true)
			{
				rewardButton.transform.GetComponent<UIImageButton>().isEnabled = true;
				rewardButton.transform.FindChild("Background").GetComponent<UISprite>().color = new Color32( 255, 255, 255, 255 );
			}
			else
			{
				rewardButton.transform.GetComponent<UIImageButton>().isEnabled = false;
				rewardButton.transform.FindChild("Background").GetComponent<UISprite>().color = new Color32( 158, 158, 158, 255 );
			}

			DateTime tempNowDate = DateTime.Now;
			// Both dates are cut to midnight so the difference is in whole days. Adding one counts
			// today, so an end date of today shows 1.
			tempNowDate = new DateTime(tempNowDate.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
			DateTime endDate = new DateTime(UserDB.instance.monthlyFixedAmountInfo.endDate.Year, UserDB.instance.monthlyFixedAmountInfo.endDate.Month, UserDB.instance.monthlyFixedAmountInfo.endDate.Day, 0, 0, 0);

			TimeSpan limitTimeSpan = endDate.Subtract(tempNowDate);
			rewardButton.transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("GET_REWARD_REMAIN_DAYS"), (limitTimeSpan.Days + 1 ));
		}
		else
		{
			purchaseButton.SetActive(true);
			rewardButton.SetActive(false);
		}

		// The required count is wrapped in an NGUI colour tag, closed by [-], so only that number
		// is tinted.
		string SpecialCountText = UserDB.instance.monthlyFixedAmountInfo.specialAccumulateCount.ToString() + "/" + "[9B2837]" + balanceInfo.special_accumulate_count.ToString() + "[-]";
		specialRewardLabel.text = string.Format( Localization.instance.Get("ACCUMULATE_GET_REWARD_MSG"), SpecialCountText );

		specialReward.UpdateRewardSlot((GiftType)balanceInfo.special_reward_type, balanceInfo.special_reward_value, 1);
		
		AddRewardLabel.text = "+ " + balanceInfo.add_reward_crystal;
		
		if(UserDB.instance.IsValidMonthlyFixedAmount() == true)
		{
			// Progress leaves out the add reward: 10 claimed days at daily 100 plus immediate 300
			// give 1300/3300, a slider of about 0.39.
			totalAccumulateCountLabel.text = ((accumulateCount * balanceInfo.daily_reward_crystal + balanceInfo.immediate_reward_crystal)).ToString() + "/" + ((balanceInfo.daily_reward_crystal * 30 + balanceInfo.immediate_reward_crystal)).ToString();
			totalSlider.sliderValue = (float)(accumulateCount * balanceInfo.daily_reward_crystal + balanceInfo.immediate_reward_crystal)/(float)(balanceInfo.daily_reward_crystal * 30 + balanceInfo.immediate_reward_crystal);
		}
		else
		{
			totalAccumulateCountLabel.text = "0" + "/" + (balanceInfo.daily_reward_crystal * 30 + balanceInfo.immediate_reward_crystal).ToString();
			totalSlider.sliderValue = 0;
		}
	}

	void OnPurchaseButton()
	{
		// Leads to the crystal shop and closes the popup, but only when no monthly card is active.
		if(UserDB.instance.IsValidMonthlyFixedAmount() == false)
		{
			ItemShopUI.Show(ITEMSHOPCATEGORY.CRYSTAL);
			OnClose();
		}
	}

	void OnRewardButton()
	{
		StartCoroutine(NetworkManager.instance.RequestGetMonthlyFixedAmountReward(OnGetMonthlyFixedAmountRewardResult));
	}

	void OnGetMonthlyFixedAmountRewardResult(Dictionary<string, object> result, string error)
	{
		// On a network error nothing is updated and no message is shown.
		if (string.IsNullOrEmpty(error) == false)
		{
			return;
		}
		
		var responseData = result["MONTHLY_FIXED_AMOUNT"] as Dictionary<string, object>;
		UserDB.instance.LoadMonthlyFixedAmountInfo(responseData);
		int get_crystal = Convert.ToInt32(result["CRYSTAL"]);
		// The crystal balance is raised locally by the amount the server reports.
		UserDB.instance.crystal += get_crystal;
		isSpecial = Convert.ToBoolean (result["IS_SPECIAL"]);
		isAdd = Convert.ToBoolean (result["IS_ADD"]);
		addCrystal = Convert.ToInt32 (result["ADD_CRYSTAL"]);
		// The special type and value are read only when IS_SPECIAL is true; otherwise the old
		// values stay.
		if (isSpecial) 
		{
			specialType = Convert.ToInt32 (result["SPECIAL_TYPE"]);
			specialValue = Convert.ToInt32 (result["SPECIAL_VALUE"]);
		}

		UpdateInfo();
		
		GameObject prize_mail = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;    
		EnterRewardSlot data = prize_mail.GetComponent<EnterRewardSlot> ();
		data.UpdateRewardSlot(GiftType.CRYSTAL, get_crystal,1);
		CommonTools.MessageBox(string.Format(Localization.instance.Get("GET_CRYSTAL_MSG"), get_crystal), UIPopupType.OK, CloseCrystalResult, null, prize_mail); 
	}
	/// <summary>
	/// Each message box close lands here. The add-crystal box passes this method as its callback
	/// again, so the special reward box follows it. The special box has no callback, which ends the
	/// chain. Clearing each flag makes each box appear at most once.
	/// </summary>
	private void CloseCrystalResult(UIPopupState state)
	{
		if (isAdd) 
		{
			GameObject prize_mail = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;    
			EnterRewardSlot data = prize_mail.GetComponent<EnterRewardSlot> ();
			data.UpdateRewardSlot(GiftType.CRYSTAL, addCrystal,1);
			CommonTools.MessageBox(Localization.instance.Get("GIFT_BOX_CONFIRM_MSG"), UIPopupType.OK, CloseCrystalResult, null, prize_mail); 
			isAdd = false;
		} 
		else if (isSpecial) 
		{
			GameObject prize_mail = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;    
			EnterRewardSlot data = prize_mail.GetComponent<EnterRewardSlot> ();
			data.UpdateRewardSlot((GiftType)specialType, specialValue,1);
			CommonTools.MessageBox(Localization.instance.Get("GIFT_BOX_CONFIRM_MSG"), UIPopupType.OK, null, null, prize_mail);
			isSpecial = false;
		} 
	}
}
