/*
 * Shows one shop product as a grid cell: Awake adds a reward-slot child, and SetProduct fills the
 * icon, name, description, price and currency icon from GameDB. SetProduct then applies
 * sale-event, package-event and purchase state from EventRewardMgr and UserDB. SetProduct must run
 * after Awake because it writes into the slot that Awake creates. For package-event products whose
 * names have ten or more characters, LateUpdate scrolls the name as a ticker, using the string and
 * timer fields that SetProduct primes. Sold-out state always goes through SetSoldOut, and
 * UpdateSoldOut re-runs SetProduct before it re-checks guild and arena purchases.
 */
using UnityEngine;
using System;

public class ItemShopGridItem : MonoBehaviour {

	/// <summary>
	/// Mirrors the last value passed to SetSoldOut.
	/// </summary>
	public bool soldout = false;
	public int productID = 0;

	private EnterRewardSlot productSlot = null;
	private UILabel nameLabel = null;

	public GameObject productSlotPrefab;

	private bool isPackageEventItem = false;
	/// <summary>
	/// Holds the product name, rotated left by one character at each ticker step.
	/// </summary>
	private string PackageEventItemStr = string.Empty;
	private string realShowStr = string.Empty;
	/// <summary>
	/// Countdown to the next ticker step; it starts at 10 and is reset to 10 after each step.
	/// </summary>
	private float nextPos = 10f;
	/// <summary>
	/// The two-space gap is added to the rotating string only once.
	/// </summary>
	private bool firstString = true;
	void Awake()
	{
		// Awake runs when the prefab is instantiated, so the slot exists before ItemShopGridView
		// calls SetProduct.
		GameObject obj = CommonTools.AddChild(gameObject,productSlotPrefab,true);
		productSlot = obj.GetComponent<EnterRewardSlot>();
		obj.transform.localPosition = new Vector3(-79f,-17f,-1f);
	}

	void LateUpdate()
	{
		if(nameLabel != null && isPackageEventItem)
		{
			// Only names of ten or more characters scroll; shorter names take the else branch.
			if(PackageEventItemStr.Length >= 10)
			{
				if(nameLabel.pivot != UIWidget.Pivot.Left)
				{
					nameLabel.pivot = UIWidget.Pivot.Left;
				}

				// At 50 units per second, the countdown from 10 drops below zero after about 0.2
				// s, which sets the ticker speed.
				nextPos -= Time.deltaTime * 50;
				if(nextPos < 0)
				{
					// With a left pivot, snapping x to -60 keeps the visible text starting at a
					// fixed left edge.
					if(nameLabel.transform.localPosition.x != -60)
					{
						nameLabel.transform.localPosition = new Vector3(-60
						                                                ,nameLabel.transform.localPosition.y
						                                                ,nameLabel.transform.localPosition.z);
					}

					string a = PackageEventItemStr.Substring(0, 1);
					string b = PackageEventItemStr.Substring(1, PackageEventItemStr.Length - 1);
					string c = string.Empty;
					// Adding two full-width spaces after the first moved character leaves a gap
					// between the end of the name and its restart.
					if(firstString)
					{
						c += "　　";
						firstString = false;
					}

					PackageEventItemStr = b + c + a;
					int load_end_pos = 0;
					// Finds how many characters fit: it takes the first i where i times the
					// label's x scale exceeds 210. With a scale of 20, 10*20=200 does not exceed
					// it and 11*20=220 does, so 11 characters fit. If no i exceeds 210, the value
					// stays 0 and the label shows an empty string.
					for(int i = 0; i < PackageEventItemStr.Length; i ++)
					{
						if((i * nameLabel.transform.localScale.x) > 210)
						{
							load_end_pos = i;
							break;
						}
					}

					// Starts at index 1, so the first character of the rotated string is never
					// shown.
					realShowStr = PackageEventItemStr.Substring(1, load_end_pos);
					nameLabel.text = realShowStr;
					nextPos = 10;
				}
			}
			else
			{

				// Moves short names right by 30 each frame until x reaches at least 30; for
				// example, -60 becomes -30, then 0, then 30 over three frames.
				if(nameLabel.transform.localPosition.x < 30)
				{
					nameLabel.transform.localPosition = new Vector3(nameLabel.transform.localPosition.x + 30
					                                                ,nameLabel.transform.localPosition.y
					                                                ,nameLabel.transform.localPosition.z);
				}
			}
		}
	}

	public void SetProduct(int productID)
	{
		// The ID is stored before the lookups, so UpdateSoldOut can retry it even when the product
		// is missing.
		this.productID = productID;
		GameDB.ItemShopProductInfo product = GameDB.instance.GetItemShopProductInfo(productID);
		if (product == null)
		{
			return;
		}

		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(product.item_id);
		if (itemInfo == null)
		{
			return;
		}

		// Types 7 and 15 pass param1 as the weapon or character ID; every other type passes the
		// item's own ID.
		if (itemInfo.item_type == 7)
		{
			productSlot.UpdateRewardSlot( GiftType.WEAPON,itemInfo.param1, 1);
		}
		else if (itemInfo.item_type == 15)
		{
			productSlot.UpdateRewardSlot( GiftType.CHARACTER,itemInfo.param1, 1);
		}
		else
		{
			productSlot.UpdateRewardSlot( GiftType.ITEM,itemInfo.item_id, 1);
		}

		// Each FindChild call depends on the prefab's child names; a missing child gives a null
		// reference here.
		Transform obj = transform.FindChild("product_name");
		nameLabel = obj.GetComponent<UILabel>();
		nameLabel.text = product.product_name;
		// Seeds the ticker string that LateUpdate rotates.
		PackageEventItemStr = nameLabel.text;

		transform.FindChild("product_desc").GetComponent<UILabel>().text = product.desc;


		// Only cash prices get a text suffix; other currencies are shown by the icon set below.
		if (product.sale_type == (int)ITEMSALETYPE.CASH )
		{
			transform.FindChild("button/product_price").GetComponent<UILabel>().text = product.price.ToString() + GetCashType();
		}
		else
		{
			transform.FindChild("button/product_price").GetComponent<UILabel>().text = product.price.ToString();
		}

		UISprite productSaleTypeSprite = transform.FindChild("button/product_saleType").GetComponent<UISprite>();
		if(product.sale_type == (int)ITEMSALETYPE.SILVER)
		{
			productSaleTypeSprite.spriteName = "Info_Coin_Icon";
		}
		else if(product.sale_type == (int)ITEMSALETYPE.CRYSTAL)
		{
			productSaleTypeSprite.spriteName = "Info_Crystal_Icon";
		}
		else if( product.sale_type == (int)ITEMSALETYPE.HONOR )
		{
			productSaleTypeSprite.spriteName = "Info_HonorPoint_Icon";
		}
		else if ( product.sale_type == (int)ITEMSALETYPE.GUILD )
		{
			productSaleTypeSprite.spriteName = "icon_guild_point";
		}
		else if ( product.sale_type == (int)ITEMSALETYPE.ARENA )
		{
			productSaleTypeSprite.spriteName = "arena_point";
		}
		else if ( product.sale_type == (int)ITEMSALETYPE.EVENTPOINT )
		{
			productSaleTypeSprite.spriteName = "rankingevent_point_icon";
		}
		else if(product.sale_type == (int)ITEMSALETYPE.CASH)
		{
			productSaleTypeSprite.gameObject.SetActive(false);
		}

		// The shrink factors below are applied to the size that MakePixelPerfect has just set.
		productSaleTypeSprite.MakePixelPerfect();
		//アイコン画像の大きさを調整
		if(product.sale_type == (int)ITEMSALETYPE.CRYSTAL)
		{
			productSaleTypeSprite.transform.localScale = new Vector3( productSaleTypeSprite.transform.localScale.x*0.8f ,productSaleTypeSprite.transform.localScale.y*0.8f , productSaleTypeSprite.transform.localScale.z);
		}
		else if(product.sale_type == (int)ITEMSALETYPE.HONOR)
		{
			productSaleTypeSprite.transform.localScale = new Vector3( productSaleTypeSprite.transform.localScale.x*0.5f ,productSaleTypeSprite.transform.localScale.y*0.5f , productSaleTypeSprite.transform.localScale.z);
		}
		else if ( product.sale_type == (int)ITEMSALETYPE.GUILD )
		{
			productSaleTypeSprite.transform.localScale = new Vector3( productSaleTypeSprite.transform.localScale.x*0.8f ,productSaleTypeSprite.transform.localScale.y*0.8f , productSaleTypeSprite.transform.localScale.z);
		}
		else if ( product.sale_type == (int)ITEMSALETYPE.ARENA )
		{
			productSaleTypeSprite.transform.localScale = new Vector3( productSaleTypeSprite.transform.localScale.x*0.6f ,productSaleTypeSprite.transform.localScale.y*0.6f , productSaleTypeSprite.transform.localScale.z);
		}

		//		付与イベント
		Transform plusEvent = transform.FindChild("Event");
		// The Event marker, its counters and the default tan name colour are reset before any
		// event can turn them back on.
		Transform buyCountObj = null;
		Transform expireCountObj = null;
		if(plusEvent != null){
			plusEvent.gameObject.SetActive(false);
			if(nameLabel != null){
				nameLabel.color = new Color32((byte)224,(byte)208,(byte)173,(byte)255);
			}

			buyCountObj = plusEvent.FindChild("PackageItemEventCount");
			buyCountObj.gameObject.SetActive(false);
			expireCountObj = plusEvent.FindChild("expire_day");
			expireCountObj.gameObject.SetActive(false);
		}
		// Any sale event that lists this product shows the Event marker and turns the name white.
		if(EventRewardMgr.saleEventList != null && EventRewardMgr.saleEventList.Count > 0){
			foreach(EventRewardMgr.SaleEventInfo saleEvent in EventRewardMgr.saleEventList){
				for(int i = 0 ; i < saleEvent.saleEventProductInfo.Count ; i ++){
					if(saleEvent.saleEventProductInfo[i].product_id == productID){
						// Skipped if the prefab has no "Event" child.
						if(plusEvent != null){
							plusEvent.gameObject.SetActive(true);
						}
						if(nameLabel != null){
							nameLabel.color = new Color32((byte)255,(byte)255,(byte)255,(byte)255);
						}
					}
				}
			}
		}

		// Limited-period products on the package sold-out list are marked sold out; this step
		// never clears the state.
		if(EventRewardMgr.packageItemEventSoldOutList != null && product.is_limited_period){
			for(int i = 0 ; i < EventRewardMgr.packageItemEventSoldOutList.Count ; i ++){
				if(productID == EventRewardMgr.packageItemEventSoldOutList[i]){
					SetSoldOut(true);
				}
			}
		}

		int expireDay = 0;
		// For limited-period products, each package event that lists this product sets sold-out
		// state and, when it is not sold out, the expiry and buy-count labels.
		if(EventRewardMgr.packageItemEventInfo.Count > 0
		   && product.is_limited_period){
			foreach(EventRewardMgr.PackageItemEventInfo packageEvent in EventRewardMgr.packageItemEventInfo){
				
				for(int i = 0 ; i < packageEvent.packageEventInfos.product_id.Length ; i ++){
					
					if(packageEvent.packageEventInfos.product_id[i] == productID)
					{
						//禁止商品
						if(EventRewardMgr.CheckPackageItemSoldOut(packageEvent.packageEventInfos.event_srl,productID))
						{
							SetSoldOut(true);
						}
						else
						{
							SetSoldOut(false);

							//イベント付き商品
							if(plusEvent != null){
								plusEvent.gameObject.SetActive(true);
								if(nameLabel != null){
									isPackageEventItem = true;
									// DateTime.Parse throws on a malformed endDate. TimeSpan.Days
									// truncates toward zero, so 23 hours left gives 0 and shows
									// END_TODAY, while 1 day and 5 hours gives 1.
									DateTime endTime = DateTime.Parse(packageEvent.endDate);
									expireDay = (endTime - DateTime.Now ).Days;
									nameLabel.color = new Color32((byte)255,(byte)255,(byte)255,(byte)255);
									if(expireCountObj != null){
										expireCountObj.gameObject.SetActive(true);

										if(expireDay == 0){
											expireCountObj.GetComponent<UILabel>().text = Localization.instance.Get("END_TODAY");
										} else if (expireDay >= 90 || expireDay < 0) {
											//90日以上もしくは-なら非表示
											expireCountObj.gameObject.SetActive(false);
										} else {
											expireCountObj.GetComponent<UILabel>().text = string.Format(Localization.instance.Get("HOWLONG_DAY"),expireDay);
										}
									}
									if(buyCountObj != null){
										buyCountObj.gameObject.SetActive(true);
										// The max count is taken from the same index i that
										// matched the product ID.
										buyCountObj.GetComponentInChildren<UILabel>().text = string.Format(Localization.instance.Get("CAN_BUY"),getPackageItemUserBuyCount(packageEvent.packageEventInfos.event_srl,productID),packageEvent.packageEventInfos.max_buy_count[i]);
									}
								}
							}
						}
					}
				}
			}
		}
		else if(product.is_limited_period)
		{
			// A limited-period product with no package events loaded removes its own cell, and the
			// return skips the bonus and purchase checks. Unity's Destroy takes effect at the end
			// of the frame.
			Destroy(gameObject);
			return;
		}

		GameObject BonusObj = transform.FindChild("BonusObj").gameObject;
		if(product.bonus_display > 0){
			BonusObj.SetActive(true);
			BonusObj.GetComponentInChildren<UILabel>().text = product.bonus_display.ToString();
		}else{
			BonusObj.SetActive(false);
		}

		// Category 6 checks guild purchases and category 8 checks arena purchases; here the checks
		// only set sold-out state, and UpdateSoldOut also clears it.
		if(product.category_id == 6){
			if(UserDB.instance.guildShopPurchaseInfoList.ContainsKey(productID)){
				SetSoldOut(true);
			}
		}else if(product.category_id == 8){
			if(UserDB.instance.arenaShopPurchaseInfoList.ContainsKey(productID)){
				SetSoldOut(true);
			}
		}
	}

	public string GetCashType()
	{
		// Adds a leading space so the suffix is separated from the number.
		return " 円";
	}

	public void UpdateSoldOut()
	{
		// SetProduct redraws the whole cell first; then the category checks below can clear
		// sold-out state as well as set it.
		SetProduct(productID);
		GameDB.ItemShopProductInfo product = GameDB.instance.GetItemShopProductInfo(productID);
		if (product == null)
		{
			return;
		}

		if(product.category_id == 6){
			if(UserDB.instance.guildShopPurchaseInfoList.ContainsKey(productID)){
				SetSoldOut(true);
			}else{
				SetSoldOut(false);
			}
		}else if(product.category_id == 8){
			if(UserDB.instance.arenaShopPurchaseInfoList.ContainsKey(productID)){
				SetSoldOut(true);
			}else{
				SetSoldOut(false);
			}
		}
	}

	private void SetSoldOut(bool _soldout)
	{
		// Shows the overlay and turns off the button's scale feedback while the product is sold
		// out.
		transform.FindChild("SoldOut").gameObject.SetActive(_soldout);

		UIButtonScale script = gameObject.GetComponent<UIButtonScale>();
		script.enabled = !_soldout;

		soldout = _soldout;
	}

	public int getPackageItemUserBuyCount(long event_srl , int product_id)
	{
		// Returns the buy_count of the first user record that matches the event and product and is
		// within max_buy_count, or 0 if no record matches.
		foreach(EventRewardMgr.PackageItemEventInfo packageInfo in EventRewardMgr.packageItemEventInfo){
			foreach (EventRewardMgr.PackageItemEventInfo.UserPackageItemInfo userPackageInfo in packageInfo.userPackageInfos){
				// Checks only the first three product slots of each event, so product_id and
				// max_buy_count need at least three entries each.
				for(int i = 0 ; i < 3 ; i ++){
					if(userPackageInfo.event_srl == event_srl
					   && product_id == packageInfo.packageEventInfos.product_id[i]
					   && product_id == userPackageInfo.product_id
					   && userPackageInfo.buy_count <= packageInfo.packageEventInfos.max_buy_count[i])
					{
						return userPackageInfo.buy_count;
					}
				}
			}
		}
		return 0;
	}
}
