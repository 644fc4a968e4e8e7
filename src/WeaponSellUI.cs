/*
 * Shows a quantity popup for selling several copies of one weapon, kept as a single static
 * instance. Show replaces any open popup, caches the owned count and fills the labels. The slider
 * and the minus/plus buttons move a zero-based saleCount. OnOk hands the weapon ID and saleCount +
 * 1 to the caller's delegate and then destroys the popup.
 */
using UnityEngine;
using System;

public class WeaponSellUI : MonoBehaviour 
{
	public delegate void OkClickDelegate(params object[] args);
	private OkClickDelegate mOkDelegate;
	
	private static WeaponSellUI _instance;
	public static WeaponSellUI instance
	{
		get { return _instance; }
		set { _instance = value; }
	}
	
	public WeaponSlot weaponInfo;
	
	public UILabel weaponName;
	public UILabel ownCount;
	public UILabel onePrice;
	
	public UILabel totalCount;
	public UISlider slider;
	public UILabel totalPrice;
	
	/// <summary>
	/// Zero-based: 0 means one copy, so the amount sold is always saleCount + 1, and a saleCount of
	/// 2 reports 3 copies.
	/// </summary>
	int saleCount = 0;
	int saleWeaponId = 0;
	int own_count= 0;
	// Use this for initialization
	void Awake () 
	{
		instance = this;
		
		slider.sliderValue = 0;
	}
	
	public static void Close () 
	{
		instance.OnClose();
	}
	
	public void OnClose ()
	{
		instance = null;
		NGUITools.Destroy(gameObject);
	}
	
	public void OnOk ()
	{
		mOkDelegate.Invoke(new object[] {saleWeaponId, (saleCount+1)});
		OnClose();
	}
	
	// 팝업
	public static WeaponSellUI Show(int weaponId, OkClickDelegate onOkClick)
	{ 
		// 판매팝업은 한개만 띄운다
		if (instance != null)
			Close();
		
		UIRoot topRoot = UIRoot.list[0];
		Camera uiCamera = topRoot.gameObject.GetComponentInChildren<Camera>();
		Transform parentUI = uiCamera.transform;
		
		GameObject obj = CommonTools.AddChild(parentUI.gameObject, (GameObject)Resources.Load("Prefabs/UI/Weapon/WeaponSellUI"), true);
		WeaponSellUI ui = obj.GetComponent<WeaponSellUI>();
		
		ui.slider.onValueChange = ui.OnSaleWeaponGaugeChange;
		
		// 콜백 델리게이트 저장
		ui.mOkDelegate = onOkClick;
		// 보유개수를 미리 받아 놓는다.
		ui.own_count = UserDB.instance.GetWeaponCount(weaponId);
		ui.UpdateInfo(weaponId);
		
		return ui;
	}

	private void UpdateInfo(int weaponId)
	{
		GameDB.WeaponInfo wi = GameDB.instance.GetWeaponInfo(weaponId);
		if (wi == null)
			return;
		
		this.saleWeaponId = weaponId;
		
		weaponInfo.UpdateSlot(weaponId, 0);
		weaponName.text = wi.name;
		int weaponSalePrice = WeaponHelper.GetWeaponSalePrice(weaponId, 0);
		
		ownCount.text = string.Format(Localization.instance.Get("OWNED_WEAPON_COUNT"), own_count);
		onePrice.text =  String.Format("{0:n0}", weaponSalePrice);
		totalCount.text = (saleCount+1).ToString() + " / " + own_count.ToString();
		
		slider.numberOfSteps = own_count;
		totalPrice.text =  String.Format("{0:n0}", weaponSalePrice * (saleCount+1));
	}
	
    //판매 수량 변경시 콜백 델리게이트
	public void OnSaleWeaponGaugeChange(float val)
	{
		// The slider has one step per owned copy. With 5 owned and the slider at 0.75, saleCount
		// is (int)(4 × 0.75) = 3, so the labels show "4 / 5" and four times the unit price.
		saleCount = (int)((slider.numberOfSteps - 1) * val); 
		
		UpdateInfo(saleWeaponId);
	}	
	
	// - 버튼 클릭
	void OnBtnMinus()
	{
		// Minus stops at 0 and plus stops at own_count − 1. Each then sets the slider to saleCount
		// / (own_count − 1), so 2 with 5 owned gives 0.5.
		if (saleCount > 0)
		{
			saleCount--;
		}
		slider.sliderValue = (float)saleCount / (own_count-1);
	}
	
	// + 버튼 클릭
	void OnBtnPlus()
	{
		if (saleCount < own_count - 1)
		{
			saleCount++;
		}
		slider.sliderValue = (float)saleCount / (own_count-1);
	}	
}
