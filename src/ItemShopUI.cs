/*
 * Runs the item shop screen. Show places one shop under the UI camera. Start builds the row of
 * category tabs. Each tab selection fills either the product grid or the VIP benefit list.
 * Clicking a product opens a confirmation popup with its cost and any sale-event text. Confirming
 * checks inventory limits, then either starts a store purchase for cash products or sends a server
 * buy request. The buy reply is applied locally to currencies, inventory and the guild or arena
 * purchase lists. Guild and arena tabs also offer shop resets, whose popup depends on free-reset
 * counts and VIP settings. The asynchronous popup and network callbacks read the shared
 * selectedCategory and mSelectedProductID fields, so those fields must be set before the callbacks
 * run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ItemShopUI : MonoBehaviour {
	/// <summary>
	/// Receives the main-menu background loaded from the asset bundle in Start.
	/// </summary>
	public UITexture bg;


	/// <summary>
	/// Set in Awake and cleared by Close. The static Show and Close work only through this
	/// reference, so only the most recently awakened shop is reachable from them.
	/// </summary>
	private static ItemShopUI _instance;

	/// <summary>
	/// The setter is public. Close uses it to null the reference after destroying the shop, so a
	/// later Show does not try to close an object that is already gone.
	/// </summary>
	public static ItemShopUI instance
	{
		get { return _instance; }
		set { _instance = value; }
	}

	/// <summary>
	/// The grid's parent object is shown for product categories and hidden for the VIP benefit tab.
	/// vipBenefitView is toggled the opposite way.
	/// </summary>
	public ItemShopGridView gridView;
	public VipBenefitListView vipBenefitView;
	
	/// <summary>
	/// When enabled, each tab button is renamed to its ITEMSHOPCATEGORY name. The click handler and
	/// the highlight loop parse that name back into a category.
	/// </summary>
	public GameObject menuBtn_Crystal;
	public GameObject menuBtn_Silver;
	public GameObject menuBtn_Item;
	public GameObject menuBtn_AP;
	public GameObject menuBtn_HonorShop;
	public GameObject menuBtn_VipBenefit;
	public GameObject menuBtn_Guild;
	public GameObject menuBtn_Arena;
	public GameObject menuBtn_EventPointItem;
	public GameObject menuBtn_EventPointAp;
	public GameObject menuBtn_EventPointGrow;
	/// <summary>
	/// SelectCategoryMenu shows each of these panels only for its matching category.
	/// </summary>
	public GameObject honorPanel;
	public GameObject vipPointPanel;
	public GameObject guildPanel;
	public GameObject arenaPanel;
	public GameObject eventPointPanel;

	/// <summary>
	/// When left unset, Back falls back to the current instance's GameObject and sends
	/// backButtonClickFunction to it.
	/// </summary>
	public GameObject backButtonClickListener;
	public string backButtonClickFunction = "Close";
	
	/// <summary>
	/// Filled by _EnableButton in the order buttons are enabled. That order sets the left-to-right
	/// layout in ResetButtonPosX and the set of tabs that SelectCategoryMenu highlights and badges.
	/// </summary>
	private List<UIImageButton> menuBtnList = new List<UIImageButton>();

	/// <summary>
	/// Holds the enum's default value until the first SelectCategoryMenu call. InitUI reads it to
	/// decide which group of tabs to show, and the reset and refresh callbacks read it to know
	/// which shop to act on.
	/// </summary>
	private ITEMSHOPCATEGORY selectedCategory;
	
	/// <summary>
	/// Product clicked in the grid. The buy popup, the confirm handler and the cash-result handler
	/// all look this product up again, rather than receiving it as a parameter.
	/// </summary>
	private int mSelectedProductID;

	/// <summary>
	/// Certification type in use before a Facebook bind starts. It is restored when certification
	/// fails or when the player cancels the rebind popup.
	/// </summary>
	AccountCertificationType prevBindCertType;
	AccountCertificationType bindCertType;

	void Awake()
	{
		_instance = this;
	}

	public static void Show(ITEMSHOPCATEGORY selectedCategory = ITEMSHOPCATEGORY.CRYSTAL)
	{
		// Closing the old shop must come before instantiating the new one. The new object's Awake
		// replaces _instance, so a Close called afterwards would destroy the new shop instead.
		if (instance != null)
		{
			Close();
		}
		// Requires at least one UIRoot in the scene and a Camera somewhere under the first one.
		// The shop prefab is parented to that camera's object.
		UIRoot root = UIRoot.list[0];
		Camera uiRootCam = root.GetComponentInChildren<Camera>();		// ui항목을 넣어주기위해서.
		Transform tr = uiRootCam.transform;							// 부모의 transform을 받아서.
		GameObject itemShopUIGo = CommonTools.AddChild(tr.gameObject, Resources.Load("Prefabs/UI/@ItemShop/ItemShopUI") as GameObject);

		// This runs right after instantiation, before Start. It stores the category, toggles
		// panels and builds the list while menuBtnList is still empty. Start then uses the stored
		// category to choose the tab set and selects it again to highlight the tabs.
		itemShopUIGo.GetComponent<ItemShopUI>().SelectCategoryMenu(selectedCategory);
	}

	public static void Close()
	{
		// Requires a live instance; with _instance null this line throws a NullReferenceException.
		// OnClose destroys the object, and the next line clears the static reference.
		instance.OnClose();
		instance = null;
	}

	public void OnClose()
	{
		// Pairs with the OnAddPopup call in Start, so the tracker stops counting this shop as an
		// open popup.
		UIPopupTracker.OnExitPopup(gameObject);

		// If a UnitStrengthScene is present, it is asked to rebuild its inventory, which purchases
		// made here may have changed. DontRequireReceiver keeps the call silent when no
		// InitInventory method exists.
		UnitStrengthScene unitStrengthScene = FindObjectOfType(typeof(UnitStrengthScene)) as UnitStrengthScene;
		if (unitStrengthScene != null)
		{
			unitStrengthScene.SendMessage("InitInventory", SendMessageOptions.DontRequireReceiver);
		}
		Destroy(gameObject);
	}

	public ITEMSHOPCATEGORY getSelectedCategory()
	{
		return selectedCategory;
	}
	// Use this for initialization
	void Start () {
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		// InitUI runs before the DefaultOpen override below, so the tab set is chosen from the
		// category that Show set, not from the override.
		InitUI();
		// A stored DefaultOpen value of "OpenHonor" switches the selection to ITEM. The key is
		// deleted so the override applies only to this one opening. Any other value, or no value,
		// keeps the category from Show.
		string defaultOpen = MemPlayerPrefs.instance.GetString("DefaultOpen", string.Empty);
		if (defaultOpen == "OpenHonor")
		{
			selectedCategory = ITEMSHOPCATEGORY.ITEM;
			MemPlayerPrefs.instance.DeleteKey ("DefaultOpen");
		}
		// This is the second selection. Now that menuBtnList is filled, it highlights the chosen
		// tab, updates the sale badges and rebuilds the product list.
		SelectCategoryMenu(selectedCategory);

		// Runs each time the shop opens, after the tabs and list exist.
		PurchaseManager.instance.CheckAllDelayedPurchaseS();	// 미지급건 지급처리
		
		UIPopupTracker.OnAddPopup(gameObject);
	}

	public void Back()
	{
		if (backButtonClickListener == null)
		{
			// Once assigned here, the field keeps pointing at this shop for later Back calls.
			backButtonClickListener = instance.gameObject;
		}

		backButtonClickListener.SendMessage(backButtonClickFunction, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Picks one of four exclusive tab sets from selectedCategory. GUILD and ARENA each show only
	/// their own tab. EVENTPOINT_ITEM shows the three event-point tabs. Every other category,
	/// including EVENTPOINT_AP and EVENTPOINT_GROW when passed in directly, gets the general tabs.
	/// </summary>
	void InitUI()
	{
		transform.Find("Anchor/ItemShopPanel/ShopPanel/Label").GetComponent<UILabel>().text = Localization.instance.Get("MAINMENU_ITEMSHOP");

		if (selectedCategory == ITEMSHOPCATEGORY.GUILD)
		{
			_EnableButton(menuBtn_Guild, true, ITEMSHOPCATEGORY.GUILD, "GUILD_SHOP");

			menuBtn_Crystal.SetActive(false);
			menuBtn_Silver.SetActive(false);
			menuBtn_AP.SetActive(false);
			menuBtn_Item.SetActive(false);
			menuBtn_VipBenefit.SetActive(false);
			menuBtn_HonorShop.SetActive(false);
			menuBtn_Arena.SetActive(false);
			menuBtn_EventPointItem.SetActive(false);
			menuBtn_EventPointAp.SetActive(false);
			menuBtn_EventPointGrow.SetActive(false);
		}
		else if (selectedCategory == ITEMSHOPCATEGORY.ARENA)
		{
			_EnableButton(menuBtn_Arena, true, ITEMSHOPCATEGORY.ARENA, "ARENA_SHOP");

			menuBtn_Crystal.SetActive(false);
			menuBtn_Silver.SetActive(false);
			menuBtn_AP.SetActive(false);
			menuBtn_Item.SetActive(false);
			menuBtn_VipBenefit.SetActive(false);
			menuBtn_HonorShop.SetActive(false);
			menuBtn_Guild.SetActive(false);
			menuBtn_EventPointItem.SetActive(false);
			menuBtn_EventPointAp.SetActive(false);
			menuBtn_EventPointGrow.SetActive(false);
		}
		else if (selectedCategory == ITEMSHOPCATEGORY.EVENTPOINT_ITEM)
		{
			_EnableButton(menuBtn_EventPointItem, true, ITEMSHOPCATEGORY.EVENTPOINT_ITEM, "EVENTPOINT_SHOP_ITEM");
			_EnableButton(menuBtn_EventPointAp, true, ITEMSHOPCATEGORY.EVENTPOINT_AP, "EVENTPOINT_SHOP_AP");
			_EnableButton(menuBtn_EventPointGrow, true, ITEMSHOPCATEGORY.EVENTPOINT_GROW, "EVENTPOINT_SHOP_GROW");

			menuBtn_Crystal.SetActive(false);
			menuBtn_Silver.SetActive(false);
			menuBtn_AP.SetActive(false);
			menuBtn_Item.SetActive(false);
			menuBtn_VipBenefit.SetActive(false);
			menuBtn_HonorShop.SetActive(false);
			menuBtn_Guild.SetActive(false);
			menuBtn_Arena.SetActive(false);
		}
		else
		{
			menuBtn_Guild.SetActive(false);
			menuBtn_Arena.SetActive(false);
			menuBtn_EventPointItem.SetActive(false);
			menuBtn_EventPointAp.SetActive(false);
			menuBtn_EventPointGrow.SetActive(false);

			// A balance setting of 0 hides its tab, and any other value shows it. Crystal and
			// Honor tabs are always shown in this mode, and the VIP tab follows GameDB.vipEnabled.
			bool vipEnabled = GameDB.instance.vipEnabled;
			bool silverEnabled = GameDB.instance.GetBalanceSettingValue("itemshop_category_silver") != 0;
			bool apEnabled = GameDB.instance.GetBalanceSettingValue("itemshop_category_ap") != 0;
			bool itemEnabled = GameDB.instance.GetBalanceSettingValue("itemshop_category_item") != 0;

			_EnableButton(menuBtn_Crystal, true, ITEMSHOPCATEGORY.CRYSTAL, "MAGICCIRCLESLOT_CRISTAL");
			_EnableButton(menuBtn_Silver, silverEnabled, ITEMSHOPCATEGORY.SILVER, "SILVER_SHOP");
			_EnableButton(menuBtn_AP, apEnabled, ITEMSHOPCATEGORY.AP, "AP_SHOP");
			_EnableButton(menuBtn_Item, itemEnabled, ITEMSHOPCATEGORY.ITEM, "ITEM_SHOP");
			_EnableButton(menuBtn_VipBenefit, vipEnabled, ITEMSHOPCATEGORY.VIP_BENEFIT, "VIP_BENEFIT_LIST");
			_EnableButton(menuBtn_HonorShop, true, ITEMSHOPCATEGORY.HONOR_SHOP, "HONOR_SHOP_TAB");
		}
		// Layout must run after every _EnableButton call, because it spaces only the buttons that
		// were added to menuBtnList.
		ResetButtonPosX(menuBtnList);
	}

	/// <summary>
	/// A disabled button is hidden and not added to menuBtnList, so it takes no place in the layout
	/// and no part in highlighting. An enabled button is renamed, captioned from the localisation
	/// key and given the click handler, and each call adds one more onClick subscription.
	/// </summary>
	void _EnableButton(GameObject _button, bool enable, ITEMSHOPCATEGORY category, string localizeKey)
	{
		if(!enable) 
		{
			_button.SetActive(false);
			return;
		}
		_button.SetActive(true);
		_button.name= category.ToString();
		_button.transform.FindChild("Caption").GetComponent<UILabel>().text = Localization.Localize(localizeKey);
		UIEventListener.Get(_button).onClick += OnCategoryMenuUIClick;
		menuBtnList.Add(_button.GetComponent<UIImageButton>());
	}

	/// <summary>
	/// Leaves the first button where the prefab put it and chains each later one to the right,
	/// using BoxCollider widths with a 2-unit gap. For example, with the first button at x=0 and
	/// width 100 and the next two 80 wide, the second lands at 0+50+2+40=92 and the third at
	/// 92+40+2+40=174.
	/// </summary>
	private void ResetButtonPosX(List<UIImageButton> btnList)
	{
		// Nothing to place when no tab is enabled. A single button keeps its prefab position.
		if(btnList==null || btnList.Count==0) return;
		float margin=2;

		float prevPosX = btnList[0].transform.localPosition.x;
		float prevSizeX = btnList[0].GetComponent<BoxCollider>().size.x;
		float newPosX;
		for(int i = 1; i<btnList.Count; i++)
		{
			float sizeX = btnList[i].GetComponent<BoxCollider>().size.x;
			newPosX = prevPosX + (prevSizeX/2) + (margin) + (sizeX/2);
			btnList[i].transform.localPosition = new Vector3(newPosX, btnList[i].transform.localPosition.y, btnList[i].transform.localPosition.z);
			// The width and position of the button just placed become the anchor for the next one.
			prevSizeX = btnList[i].GetComponent<BoxCollider>().size.x;
			prevPosX = newPosX;
		}
	}

	private void OnCategoryMenuUIClick(GameObject sender)
	{
		// Clicking the tab that is already selected does nothing.
		if (selectedCategory.ToString() == sender.name) return;
		// Depends on _EnableButton having renamed the button to an enum member name. A name that
		// is not an ITEMSHOPCATEGORY member makes Enum.Parse throw.
		SelectCategoryMenu((ITEMSHOPCATEGORY)Enum.Parse(typeof(ITEMSHOPCATEGORY), sender.name));
	}

	/// <summary>
	/// The selected tab is disabled so it cannot be clicked again, and its caption turns white. The
	/// other tabs are enabled with a tan caption. Each tab's "saleEvent" badge is first hidden,
	/// then shown if any product in that tab's category appears in a sale event or in a package
	/// event that is not sold out. Finally the panels are switched and the list or VIP view is
	/// rebuilt.
	/// </summary>
	public void SelectCategoryMenu(ITEMSHOPCATEGORY category)
	{
		selectedCategory = category;

		foreach (UIImageButton imageButton in menuBtnList)
		{
			if(category.ToString() != imageButton.name)
			{
				imageButton.isEnabled = true;
				imageButton.GetComponentInChildren<UILabel>().color = new Color32(194, 149, 124, 255);
			}
			else
			{
				imageButton.isEnabled = false;
				imageButton.GetComponentInChildren<UILabel>().color = Color.white;
			}
			
			// Called for every tab, selected or not, after its enabled state changes.
			imageButton.target.MakePixelPerfect();

			// Badges are reset each time, so a tab whose event has ended loses its badge on the
			// next selection.
			Transform e = imageButton.transform.FindChild("saleEvent");
			if (e != null)
				e.gameObject.SetActive(false);

			// 할인 이벤트
			if (EventRewardMgr.saleEventList.Count > 0)
			{
				// Each tab's own category is recovered from its renamed GameObject name, not from
				// the selected category.
				List<int> categoryProducts = GameDB.instance.GetItemShopProductCategoryProducts((ITEMSHOPCATEGORY)Enum.Parse (typeof(ITEMSHOPCATEGORY), imageButton.name));
				// This continue moves on to the next tab and skips the package-event check below
				// for this tab. A category with no product list therefore never gets a badge.
				if(categoryProducts == null) continue;

				foreach (int productID in categoryProducts) 
				{
					foreach (EventRewardMgr.SaleEventInfo eventInfo in EventRewardMgr.saleEventList)
					{
						for (int i = 0; i < eventInfo.saleEventProductInfo.Count; i++) 
						{
							// One match is enough to show the badge. The loops still run to the
							// end without stopping early.
							if (eventInfo.saleEventProductInfo [i].product_id == productID && e != null)
								e.gameObject.SetActive (true);
						}
					}
				}
			}

			// 선물하기(소포) 이벤트
			if (EventRewardMgr.packageItemEventInfo.Count > 0) 
			{
				List<int> categoryProducts = GameDB.instance.GetItemShopProductCategoryProducts((ITEMSHOPCATEGORY)Enum.Parse (typeof(ITEMSHOPCATEGORY), imageButton.name));
				if(categoryProducts == null) continue;
				foreach (int productID in categoryProducts) 
				{
					foreach (EventRewardMgr.PackageItemEventInfo eventInfo in EventRewardMgr.packageItemEventInfo)
					{
						for (int i = 0; i < eventInfo.packageEventInfos.product_id.Length; i++)
						{
							// A package product lights the badge only while
							// CheckPackageItemSoldOut reports it as still available for that
							// event.
							if (eventInfo.packageEventInfos.product_id [i] == productID && EventRewardMgr.CheckPackageItemSoldOut(eventInfo.packageEventInfos.event_srl, productID) == false) 
							{
								if (e != null)
									e.gameObject.SetActive (true);
							}
						}
					}
				}
			}
		}

		// SafeSetActive is used for every panel, since some panels may be unassigned in a given
		// prefab.
		CommonTools.SafeSetActive(honorPanel, category == ITEMSHOPCATEGORY.HONOR_SHOP);

		// vip를 사용하고 있는 경우는 캐시탭일 때, vip탭일때 보여준다.
		bool openVipPointPanel = GameDB.instance.vipEnabled && (category == ITEMSHOPCATEGORY.VIP_BENEFIT || category == ITEMSHOPCATEGORY.CRYSTAL);
		CommonTools.SafeSetActive(guildPanel, category == ITEMSHOPCATEGORY.GUILD);
		CommonTools.SafeSetActive(vipPointPanel, openVipPointPanel);
		CommonTools.SafeSetActive(arenaPanel, category == ITEMSHOPCATEGORY.ARENA);
		// Any of the three event-point categories shows the shared event-point panel.
		CommonTools.SafeSetActive(eventPointPanel, (category == ITEMSHOPCATEGORY.EVENTPOINT_ITEM || category == ITEMSHOPCATEGORY.EVENTPOINT_AP || category == ITEMSHOPCATEGORY.EVENTPOINT_GROW));

		if (category == ITEMSHOPCATEGORY.VIP_BENEFIT)
		{
			_ShowVipBenefitList();
		}
		else
		{
			_ShowItemList(category);
		}
	}

	/// <summary>
	/// Shows the grid, hides the VIP view, then clears and rebuilds the grid from the category's
	/// product IDs. A product appears only when both is_show and is_show_client are true. A
	/// limited-period product appears only if its ID is in some package event's product_id array.
	/// For example, limited product 42 is shown only while some package event lists 42.
	/// </summary>
	private void _ShowItemList(ITEMSHOPCATEGORY category)
	{
		CommonTools.SafeSetActive(gridView.transform.parent.gameObject, true);
		CommonTools.SafeSetActive(vipBenefitView.gameObject, false);

		if( gridView.transform.parent.GetComponent<UIDraggablePanel>())
		{
			// Setting repositionClipping on the draggable panel resets its scroll clipping for the
			// new contents.
			gridView.transform.parent.GetComponent<UIDraggablePanel>().repositionClipping = true;
		}

		gridView.Clear();

		List<int> itemShopProductCategory = GameDB.instance.GetItemShopProductCategoryProducts(category);
		if(itemShopProductCategory != null) 
		{
			foreach(int productID in itemShopProductCategory)
			{

				// The product info is read without a null check. Every ID returned for the
				// category is expected to have an entry.
				GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfo(productID);

				if (productInfo.is_show && productInfo.is_show_client)
				{
					if (productInfo.is_limited_period) 
					{
						// 선물하기(소포) 이벤트 판매 상품인 경우 이벤트 기간에만 표시됨
						if (EventRewardMgr.packageItemEventInfo.Count < 1) 
							continue;

						bool result = false;
						foreach (EventRewardMgr.PackageItemEventInfo eventInfo in EventRewardMgr.packageItemEventInfo)
						{
							for (int i = 0; i < eventInfo.packageEventInfos.product_id.Length; i++)
							{
								if (eventInfo.packageEventInfos.product_id [i] == productID)
								{
									result = true;
									// This break leaves only the inner loop. The outer loop keeps
									// scanning the remaining events, but the result is already
									// true.
									break;
								}
							}
						}

						if (result == false) 
							continue;
					}

					ItemShopGridItem gridItem = gridView.addGridItem(productID);
					// Each new grid item gets its own click subscription. gridView.Clear at the
					// top of this method runs before any items are added.
					UIEventListener.Get(gridItem.gameObject).onClick += OnGridItemUIClick;
				}
			}
		}

		// The UIGrid is repositioned once after all items are added.
		gridView.GetComponent<UIGrid>().Reposition();

	}

	/// <summary>
	/// The VIP list replaces the product grid in the same area.
	/// </summary>
	private void _ShowVipBenefitList()
	{
		CommonTools.SafeSetActive(gridView.transform.parent.gameObject, false);
		CommonTools.SafeSetActive(vipBenefitView.gameObject, true);
		
		vipBenefitView.Show();
	}

	private void OnGridItemUIClick(GameObject sender)
	{
		// The ID is stored before the sold-out and info checks. Even a rejected click changes
		// mSelectedProductID for the later popups.
		mSelectedProductID = sender.GetComponent<ItemShopGridItem>().productID;

		bool soldout = sender.GetComponent<ItemShopGridItem>().soldout;

		GameDB.ItemShopProductInfo info = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
		if (info == null || soldout)
			return;


		ShowBuyItemPopup();
	}

	/// <summary>
	/// Three-button guest notice. THIRD continues to the buy popup, SUBMIT leads to the
	/// account-register popup and CANCEL stops, as handled in OnAccountRegisterInfoPopupResult.
	/// </summary>
	void ShowAccountRegisterInfoPopup()
	{
		UIPopup popup = CommonTools.MessageBox( Localization.instance.Get("GUEST_ACCOUNT_REGISTER_INFO_MSG"), UIPopupType.THIRD, OnAccountRegisterInfoPopupResult);
		popup.ChangeTitle(Localization.instance.Get("GUEST_BUY_INFO"));
		popup.ChangeButtonName(UIPopupState.THIRD, Localization.instance.Get("GUEST_BUY_AS_CURRENT_STATE"));
		popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("GUEST_BUY_AFTER_REGISTRATION"));
		popup.ScaleThirdPopupButton();
	}

	/// <summary>
	/// THIRD opens password registration and SUBMIT starts the Facebook bind, as handled in
	/// OnAccountRegisterPopupResult.
	/// </summary>
	void ShowAccountRegisterPopup()
	{
		UIPopup popup = CommonTools.MessageBox( Localization.instance.Get("GUEST_ACCOUNT_REGISTER_MSG"), UIPopupType.THIRD, OnAccountRegisterPopupResult);
		popup.ChangeButtonName(UIPopupState.THIRD, Localization.instance.Get("GUEST_PASSWORD_REGISTRATION"));
		popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("GUEST_FACEBOOK_LOGIN"));
		popup.ScaleThirdPopupButton();
	}
	
	/// <summary>
	/// Parents the password popup under the UI camera the same way Show does. Cancel returns to the
	/// register popup, and a completed password change continues to the buy popup for the same
	/// mSelectedProductID.
	/// </summary>
	void ShowPasswordRegisterPopup()
	{
		UIRoot root = UIRoot.list[0];
		Camera uiRootCam = root.GetComponentInChildren<Camera>();		// ui항목을 넣어주기위해서.
		Transform tr = uiRootCam.transform;							// 부모의 transform을 받아서.
		GameObject go = CommonTools.AddChild(tr.gameObject, Resources.Load("Prefabs/UI/AccountPasswordPopupUI") as GameObject);
		AccountPasswordPopupUI popup = go.GetComponent<AccountPasswordPopupUI>();
		popup.passwordInput.text = UserDB.instance.password;
		popup.clickCancelDelegate = ShowAccountRegisterPopup;
		popup.changePasswordDelegate = ShowBuyItemPopup;
		
		Vector3 position = go.transform.localPosition;
		// Only the local z is changed to -140. The x and y set by AddChild are kept.
		position.z = -140f;
		go.transform.localPosition = position;
	}
	
	/// <summary>
	/// Builds the confirmation text from the product name. Then, for each sale event listing this
	/// product, it appends the product name for entries with one_plus_one equal to 1 and the gift
	/// names of that event's rewards for this product. For example, one matching one-plus-one entry
	/// and one matching reward produce the product name, a comma, then the reward's gift name.
	/// </summary>
	void ShowBuyItemPopup()
	{
		GameDB.ItemShopProductInfo info = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
		if (info == null)
			return;

		string msg = string.Format(Localization.instance.Get("ITEMSHOP_BUYITEM01"), info.product_name);

		string eventMsg = string.Empty;

		if (EventRewardMgr.saleEventList != null && EventRewardMgr.saleEventList.Count > 0) 
		{
			foreach (EventRewardMgr.SaleEventInfo eventInfo in EventRewardMgr.saleEventList) 
			{
				bool haveProduct = false;
				for (int i = 0; i < eventInfo.saleEventProductInfo.Count; i++) 
				{
					if (eventInfo.saleEventProductInfo [i] != null) 
					{
						if (eventInfo.saleEventProductInfo [i].product_id == mSelectedProductID) 
						{
							haveProduct = true;
							// This inner loop rescans the whole product list for each matching
							// index i, so the same name can be appended more than once.
							foreach (EventRewardMgr.SaleEventInfo.product productInfo in eventInfo.saleEventProductInfo) 
							{
								if (productInfo.product_id == mSelectedProductID && productInfo.one_plus_one == 1) 
								{
									if (eventMsg != string.Empty)
										eventMsg += ", ";
									eventMsg += info.product_name;
								}
							}
						}
					}
				}
				for (int i = 0; i < eventInfo.saleEventRewardInfo.Count; i++) 
				{
					if (eventInfo.saleEventRewardInfo [i] != null) 
					{
						if (eventInfo.saleEventRewardInfo [i].product_id == mSelectedProductID) 
						{
							// Rewards count only for an event whose own product list contained
							// this product. haveProduct is reset to false for each event.
							if (haveProduct) 
							{
								if (eventMsg != string.Empty)
									eventMsg += ", ";
								eventMsg += GameDB.instance.GetGiftName ((GiftType)eventInfo.saleEventRewardInfo [i].reward_type, eventInfo.saleEventRewardInfo [i].reward_value);
							}
						}
					}
				}
			}
		}

		// The sale-event sentence is added only when at least one name was collected.
		if (eventMsg != string.Empty) 
		{
			msg += string.Format (Localization.instance.Get ("ITEMSHOP_SALE_EVENT_MSG"), eventMsg);
		}
		
		// The reward slot is created and handed to the cost popup before its contents are set. If
		// the item info lookup below returns null, the slot is left as instantiated.
		GameObject go = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
		CommonTools.CostMessageBox( msg, (ITEMSALETYPE)info.sale_type, info.price, UIPopupType.YN, OnItemBuyConfirmUIResult, go );
		
		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(info.item_id);
		if (itemInfo == null)
			return;

		// Item types 7 and 15 show param1 as a weapon or character reward. Every other type shows
		// the item's own item_id as an ITEM reward.
		if (itemInfo.item_type == 7)
		{
			go.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)GiftType.WEAPON, itemInfo.param1, 1, false, 0, false, false, false, 2);
		}
		else
		{
			if (itemInfo.item_type == 15)
			{
				go.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)GiftType.CHARACTER, itemInfo.param1, 1, false, 0, false, false, false, 2);
			}
			else
			{
				go.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)GiftType.ITEM, itemInfo.item_id, 1, false, 0, false, false, false, 2);
			}
		}
	}

	void OnAccountRegisterInfoPopupResult(UIPopupState state)
	{
		// CANCEL closes the popup without any further step.
		if (state == UIPopupState.CANCEL)
		{
			return;
		}

		// 현재 상태로 구매 진행
		if (state == UIPopupState.THIRD)
		{
			ShowBuyItemPopup();
			return;
		}
		
		// 계정등록 팝업 노출
		if (state == UIPopupState.SUBMIT)
		{
			ShowAccountRegisterPopup();
			return;
		}
	}

	void OnAccountRegisterPopupResult(UIPopupState state)
	{
		if (state == UIPopupState.CANCEL)
		{
			return;
		}

		// 패스워드 등록
		if (state == UIPopupState.THIRD)
		{
			ShowPasswordRegisterPopup();
			return;
		}

		// 페이스북 로그인
		if (state == UIPopupState.SUBMIT)
		{
			ShowFaceBookLogin();
			return;
		}
	}

	/// <summary>
	/// Acts only on SUBMIT. A monthly-fixed-amount product is refused while the user already holds
	/// a valid one. Cash products then go to the platform store through PurchaseManager. Honor
	/// products first check the honor balance. All other sale types check inventory room and send a
	/// server buy request. Both server paths finish in ItemBuyResult, and the store path finishes
	/// in OnBuyItemByCashResult.
	/// </summary>
	public void OnItemBuyConfirmUIResult(UIPopupState state)
	{
		// Yes
		if (state == UIPopupState.SUBMIT)
		{
			// 월정액 가격제외 다른 상품을 구매시 체크
			GameDB.ItemShopProductInfo itemShopInfo = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
			GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(itemShopInfo.item_id);
			if (itemInfo.item_type == (int)ITEMTYPE.MONTHLY_FIXED_AMOUNT && UserDB.instance.IsValidMonthlyFixedAmount() == true)
			{
				CommonTools.MessageBox(Localization.instance.Get("GAMEERR_516"), UIPopupType.OK);
				return;
			}

			// 달러
			if ( GameDB.instance.GetItemShopProductInfo(mSelectedProductID).sale_type == (int)ITEMSALETYPE.CASH )
			{
				string storeID = GameDB.instance.GetItemShopProductInfo(mSelectedProductID).GetItemShopStoreID();
				// An empty store ID skips the purchase and shows nothing.
				if (storeID != string.Empty)
				{	
					PurchaseManager.instance.Purchase(storeID, OnBuyItemByCashResult);
				}
			}
			// 명예
			else if ( GameDB.instance.GetItemShopProductInfo(mSelectedProductID).sale_type == (int)ITEMSALETYPE.HONOR )
			{
				GameDB.ItemShopProductInfo honorItemInfo = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
				// The check is a strict greater-than, so a price equal to the balance is allowed.
				// For example, price 300 with 300 honor proceeds.
				if (honorItemInfo.price > UserDB.instance.honor)
				{
					UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("GAMEERR_512"), UIPopupType.YN, this.OnLackHonor);
					// The CANCEL button carries the "INVASION" label, and OnLackHonor sends CANCEL
					// to the PVP scene. SUBMIT carries "CLOSE" and does nothing.
					popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("INVASION"));
					popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("CLOSE"));
				}
				else
				{
					GameDB.ItemInfo honorItem = GameDB.instance.GetItemInfo(honorItemInfo.item_id);
					if (honorItem == null)
					{
						CommonTools.LogError("OnItemBuyConfirmUIResult itemInfo null");
						return;
					}

					if (honorItem.item_type == (int)ITEMTYPE.WEAPON || honorItem.item_type == (int)ITEMTYPE.WEAPON_TICKET)
					{
						// The buy is blocked once the weapon count has reached the inventory
						// maximum. For example, 50 weapons with a maximum of 50 is refused.
						if ( UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount() )
						{
							CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK);
							return;
						}
					}
					else if (honorItem.item_type == (int)ITEMTYPE.CHARACTER_TICKET || honorItem.item_type == (int)ITEMTYPE.CHARACTER)
					{
						// The same limit applies to characters: an owned count at or above the
						// character inventory maximum is refused.
						if ( UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount() )
						{
							CommonTools.MessageBoxFullCharacter( Localization.instance.Get("HELPERCLASS_MSG17") );
							return;
						}
					}


					// The server request is sent only after all the checks above have passed.
					StartCoroutine ( NetworkManager.instance.RequestItemShopBuy(	mSelectedProductID, 
					                                                            new NetworkManager.ResultHandler (ItemBuyResult)) );
				}
				
			}
			// 나머지 아이템 재화들 무료
			else
			{
				GameDB.ItemShopProductInfo shopInfo = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
				GameDB.ItemInfo item = GameDB.instance.GetItemInfo(shopInfo.item_id);
				if (item == null)
				{
					CommonTools.LogError("OnItemBuyConfirmUIResult itemInfo null");
					return;
				}

				if (item.item_type == (int)ITEMTYPE.WEAPON || item.item_type == (int)ITEMTYPE.WEAPON_TICKET)
				{
					if ( UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount() )
					{
						CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK);
						return;
					}
				}
				else if (item.item_type == (int)ITEMTYPE.CHARACTER_TICKET || item.item_type == (int)ITEMTYPE.CHARACTER)
				{
					if ( UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount() )
					{
						CommonTools.MessageBoxFullCharacter( Localization.instance.Get("HELPERCLASS_MSG17") );
						return;
					}
				}

				StartCoroutine ( NetworkManager.instance.RequestItemShopBuy(	mSelectedProductID, 
				                                                            new NetworkManager.ResultHandler (ItemBuyResult)) );
			}
		}
	}

	/// <summary>
	/// Only CANCEL, which carries the "INVASION" label, leaves the shop for the PVP scene. Other
	/// states just close the popup.
	/// </summary>
	void OnLackHonor(UIPopupState state)
	{
		if (state == UIPopupState.CANCEL)
		{
			CommonTools.LoadLevel("PVPWarMainScene", true, true, false);
			return;
		}
	}
	

	
	/// <summary>
	/// A result message is always shown. When the product is on a sale event, the purchase reported
	/// Error.None and the result is flagged as a sale event, the event-reward line is appended.
	/// Closing that popup with SUBMIT then reloads the sale-event data.
	/// </summary>
	void OnBuyItemByCashResult(PurchaseManager.Result _result)
	{
		CommonTools.Log("OnBuyItemByCashResult result : " + _result.error.ToString());
		CommonTools.Log("OnBuyItemByCashResult result : " + _result.error);
		CommonTools.Log("OnBuyItemByCashResult isSaleEvent : " + _result.isSaleEvent.ToString());
		if (EventRewardMgr.IsSaleEvent(mSelectedProductID) && _result.error == PurchaseManager.Error.None && _result.isSaleEvent)
		{
			string errorMsg = string.Format("{0}\n\n{1}", PurchaseManager.instance.GetErrorString(_result.error), Localization.instance.Get("EVENT_REWARD_DESC"));
			CommonTools.MessageBox(errorMsg, UIPopupType.OK, UpdateSaleEvent);
		}
		else
		{
			CommonTools.MessageBox(PurchaseManager.instance.GetErrorString(_result.error), UIPopupType.OK);
		}
	}
	
	void UpdateSaleEvent(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// Fetches fresh sale-event info for this user. resetSaleEventResult applies it.
			StartCoroutine(NetworkManager.instance.RequestGetSaleEventInfo(UserDB.instance.gsn, resetSaleEventResult));
		}
	}
	
	/// <summary>
	/// On success, the sale events are reloaded and the current category is redrawn, so badges,
	/// listed products and their sale state match the new data. On error, nothing changes.
	/// </summary>
	public void resetSaleEventResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;

		EventRewardMgr.LoadSaleEvent(result);
		SelectCategoryMenu(selectedCategory);
	}

	/// <summary>
	/// The category is stored before the request, because OnGetGuildShopInfoResult redraws whatever
	/// selectedCategory holds when the reply arrives.
	/// </summary>
	public void GetGuildShopInfoToServer(ITEMSHOPCATEGORY selectedCategory)
	{
		this.selectedCategory = selectedCategory;
		
		StartCoroutine(NetworkManager.instance.RequestGetGuildShopInfo(OnGetGuildShopInfoResult));
	}

	/// <summary>
	/// On success, the local guild purchase list is replaced with the server's PURCHASE_LIST, keyed
	/// by product ID. Dictionary.Add throws if the list repeats a product ID. Reset info is
	/// replaced only when present, and the selected category is then redrawn.
	/// </summary>
	public void OnGetGuildShopInfoResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		
		if (result.ContainsKey( "PURCHASE_LIST" ))
		{
			UserDB.instance.guildShopPurchaseInfoList.Clear();
			List<object> infoList = result[ "PURCHASE_LIST" ] as List<object>;
			foreach (var info in infoList)
			{
				Dictionary<string, object> infoDictionary = info as Dictionary<string, object>;
				
				Guild.GuildShopPurchaseInfo purchaseInfo = new Guild.GuildShopPurchaseInfo( infoDictionary );
				UserDB.instance.guildShopPurchaseInfoList.Add(purchaseInfo.productID, purchaseInfo );
			}
		}

		if(result.ContainsKey( "RESET_INFO" )){
			UserDB.instance.guildShopResetInfo = new Guild.GuildShopResetInfo(result[ "RESET_INFO" ] as Dictionary<string, object> );
		}

		SelectCategoryMenu(selectedCategory);
	}

	/// <summary>
	/// With no guild purchases there is nothing to reset. When vip_enabled is nonzero, a Free type
	/// with resets left offers a free reset and shows the remaining count: an allowance of 3 with 1
	/// used shows 2. A Free type with the allowance used up shows the VIP notice. A Crystal type
	/// shows the crystal cost popup. When vip_enabled is 0, the crystal cost popup is always shown.
	/// </summary>
	void OnGuildShopResetButton()
	{
		if (UserDB.instance.guildShopPurchaseInfoList.Count <= 0)
		{
			CommonTools.MessageBox(Localization.instance.Get("GUILD_SHOP_RESET_MSG_0"), UIPopupType.OK);
			return;
		}
		
		int balanceValue = GameDB.instance.GetBalanceSettingValue("vip_enabled");
		if (balanceValue != 0)
		{
			if(UserDB.instance.guildShopResetInfo.type == GuildShopResetType.Free 
			   && UserDB.instance.vipLevelInfo.guild_shop_free_reset > UserDB.instance.guildShopResetInfo.count)
			{
				// OnResetFreePopup sends the reset request only on SUBMIT.
				CommonTools.MessageBox(string.Format(Localization.instance.Get("GUILD_SHOP_RESET_MSG_1"), UserDB.instance.vipLevelInfo.guild_shop_free_reset - UserDB.instance.guildShopResetInfo.count), UIPopupType.YN, OnResetFreePopup);
				return;
			}
			if(UserDB.instance.guildShopResetInfo.type == GuildShopResetType.Free 
			   && UserDB.instance.vipLevelInfo.guild_shop_free_reset == UserDB.instance.guildShopResetInfo.count){
				// Closing this notice runs OnResetVipPopup, which goes on to offer the crystal
				// reset.
				CommonTools.MessageBox(string.Format(Localization.instance.Get("GUILD_SHOP_RESET_MSG_2"),UserDB.instance.vipLevel), UIPopupType.OK, OnResetVipPopup );
				return;
			}

			// 유료 만료시 or 무료 횟수 다썻을 때
			if(UserDB.instance.guildShopResetInfo.type == GuildShopResetType.Crystal || UserDB.instance.vipLevelInfo.guild_shop_free_reset == UserDB.instance.guildShopResetInfo.count)
			{
				// Both the guild and arena resets take their fee from the
				// "mercenary_shop_reset_fee" balance setting.
				CommonTools.CostMessageBox(Localization.instance.Get("GUILD_SHOP_RESET_MSG_3"), ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("mercenary_shop_reset_fee"), UIPopupType.YN, OnResetCrystalPopup);
				return;
			}
		}else{
			CommonTools.CostMessageBox(Localization.instance.Get("GUILD_SHOP_RESET_MSG_3"), ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("mercenary_shop_reset_fee"), UIPopupType.YN, OnResetCrystalPopup);
			return;
		}

		// Reached only when no branch above returns. For example, a Free type whose count already
		// exceeds the allowance sends the reset request straight away, with no popup.
		StartCoroutine ( NetworkManager.instance.RequestResetGuildShop( 
		                                                               OnResetGuildShopResult) 
		                );
	}
	 
	/// <summary>
	/// Follows the same decision order as the guild reset, using the arena reset info and the arena
	/// allowance, with no vip_enabled check.
	/// </summary>
	void OnArenaShopResetButton()
	{
		if (UserDB.instance.arenaShopPurchaseInfoList.Count <= 0)
		{
			CommonTools.MessageBox(Localization.instance.Get("GUILD_SHOP_RESET_MSG_0"), UIPopupType.OK);
			return;
		}

		if(UserDB.instance.arenaShopResetInfo.type == GuildShopResetType.Free 
		   && UserDB.instance.vipLevelInfo.arena_shop_free_reset > UserDB.instance.arenaShopResetInfo.count)
		{
			CommonTools.MessageBox(string.Format(Localization.instance.Get("GUILD_SHOP_RESET_MSG_1"), UserDB.instance.vipLevelInfo.arena_shop_free_reset - UserDB.instance.arenaShopResetInfo.count), UIPopupType.YN, OnResetFreePopup);
			return;
		}
		if(UserDB.instance.arenaShopResetInfo.type == GuildShopResetType.Free 
		   && UserDB.instance.vipLevelInfo.arena_shop_free_reset == UserDB.instance.arenaShopResetInfo.count){
			CommonTools.MessageBox(string.Format(Localization.instance.Get("GUILD_SHOP_RESET_MSG_2"),UserDB.instance.vipLevel), UIPopupType.OK, OnResetVipPopup );
			return;
		}
		
		// 유료 만료시 or 무료 횟수 다썻을 때
		if(UserDB.instance.arenaShopResetInfo.type == GuildShopResetType.Crystal || UserDB.instance.vipLevelInfo.arena_shop_free_reset == UserDB.instance.arenaShopResetInfo.count)
		{
			CommonTools.CostMessageBox(Localization.instance.Get("GUILD_SHOP_RESET_MSG_3"), ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("mercenary_shop_reset_fee"), UIPopupType.YN, OnResetCrystalPopup);
			return;
		}

		StartCoroutine ( NetworkManager.instance.RequestResetArenaShop( 
		                                                                OnResetArenaShopResult) 
		                );
	}

	/// <summary>
	/// Runs on any button state. It re-checks the reset info for the shop named by selectedCategory
	/// and, when the free allowance is used up or the type is Crystal, offers the paid reset.
	/// </summary>
	void OnResetVipPopup(UIPopupState state){
		if (selectedCategory == ITEMSHOPCATEGORY.GUILD)
		{
			if(UserDB.instance.guildShopResetInfo.type == GuildShopResetType.Crystal 
			   || UserDB.instance.vipLevelInfo.guild_shop_free_reset == UserDB.instance.guildShopResetInfo.count)
			{
				CommonTools.CostMessageBox(Localization.instance.Get("GUILD_SHOP_RESET_MSG_3"), ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("mercenary_shop_reset_fee"), UIPopupType.YN, OnResetCrystalPopup);
				return;
			}
			
		}
		else if (selectedCategory == ITEMSHOPCATEGORY.ARENA)
		{
			if(UserDB.instance.arenaShopResetInfo.type == GuildShopResetType.Crystal 
			   || UserDB.instance.vipLevelInfo.arena_shop_free_reset == UserDB.instance.arenaShopResetInfo.count)
			{
				CommonTools.CostMessageBox(Localization.instance.Get("GUILD_SHOP_RESET_MSG_3"), ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("mercenary_shop_reset_fee"), UIPopupType.YN, OnResetCrystalPopup);
				return;
			}
		}
	}

	/// <summary>
	/// The free and crystal confirmations send the same request. The server's reply decides whether
	/// a COST is applied.
	/// </summary>
	void OnResetFreePopup(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			if (selectedCategory == ITEMSHOPCATEGORY.GUILD)
			{
				StartCoroutine (NetworkManager.instance.RequestResetGuildShop (
					OnResetGuildShopResult));
			}
			else if (selectedCategory == ITEMSHOPCATEGORY.ARENA)
			{
				StartCoroutine (NetworkManager.instance.RequestResetArenaShop (
					OnResetArenaShopResult));
			}
		}
	}

	void OnResetCrystalPopup(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			if (selectedCategory == ITEMSHOPCATEGORY.GUILD)
			{
				StartCoroutine (NetworkManager.instance.RequestResetGuildShop (
					OnResetGuildShopResult));
			}
			else if (selectedCategory == ITEMSHOPCATEGORY.ARENA)
			{
				StartCoroutine (NetworkManager.instance.RequestResetArenaShop (
					OnResetArenaShopResult));
			}
		}
	}

	/// <summary>
	/// On success, the stored reset type and count are updated, any COST is taken from crystals,
	/// and the purchase list is cleared. The grid's sold-out markers are then refreshed, so every
	/// guild item shows as buyable again.
	/// </summary>
	public void OnResetGuildShopResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		
		UserDB.instance.guildShopResetInfo.type = (GuildShopResetType)Convert.ToInt32(result["RESET_TYPE"]);
		UserDB.instance.guildShopResetInfo.count = Convert.ToInt32(result["RESET_COUNT"]);

		if (result.ContainsKey("COST"))
		{
			int silverCost = Convert.ToInt32(result["COST"]);
			UserDB.instance.crystal -= silverCost;
		}

		UserDB.instance.guildShopPurchaseInfoList.Clear();
		
		UpdateItemSoldOut();
	}

	/// <summary>
	/// The arena counterpart of OnResetGuildShopResult, updating the arena reset info and the arena
	/// purchase list.
	/// </summary>
	public void OnResetArenaShopResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		
		UserDB.instance.arenaShopResetInfo.type = (GuildShopResetType)Convert.ToInt32(result["RESET_TYPE"]);
		UserDB.instance.arenaShopResetInfo.count = Convert.ToInt32(result["RESET_COUNT"]);

		if (result.ContainsKey("COST"))
		{
			int silverCost = Convert.ToInt32(result["COST"]);
			UserDB.instance.crystal -= silverCost;
		}

		UserDB.instance.arenaShopPurchaseInfoList.Clear();
		
		UpdateItemSoldOut();
	}

	/// <summary>
	/// On success, the reply must carry all six cost keys, since the indexer throws on a missing
	/// key. Each cost is subtracted from its currency, and the sale-event data is reloaded. The
	/// bought item is then handled according to its type, and the guild or arena purchase lists are
	/// updated. Package events and sold-out markers are refreshed, and analytics events are sent.
	/// </summary>
	public void ItemBuyResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;

		int silverCost = Convert.ToInt32(result["SILVER_COST"]);
		int crystalCost = Convert.ToInt32 (result["CRYSTAL_COST"]);
		int honorCost = Convert.ToInt32 (result["HONOR_COST"]);
		int guildPointCost = Convert.ToInt32 (result["GUILD_COST"]);
		int arenaPointCost = Convert.ToInt32 (result["ARENA_COST"]);
		int eventPointCost = Convert.ToInt32 (result ["EVENT_POINT_COST"]);

		// 2014.12.05 신규 선물함 판매에 대한 로컬 처리
		if (result.ContainsKey("NEW_GIFT_BOX")) 
		{
			int newGiftBox = Convert.ToInt32 (result["NEW_GIFT_BOX"]);
			// Any nonzero NEW_GIFT_BOX marks a new gift. A missing key clears the flag.
			UserDB.instance.newGift = (newGiftBox == 0) ? false : true;
		}
		else
		{
			UserDB.instance.newGift = false;
		}

		// 보유 재화 갱신
		UserDB.instance.silver -= silverCost;
		UserDB.instance.crystal -= crystalCost;
		UserDB.instance.honor -= honorCost;
		UserDB.instance.guildPoint -= guildPointCost;
		UserDB.instance.arenaPoint -= arenaPointCost;
		UserDB.instance.userCustomEventPoint -= eventPointCost;

		EventRewardMgr.LoadSaleEvent(result);

		// The item handling below uses the PRODUCT_ID from the reply. The sale-event check further
		// down uses mSelectedProductID instead.
		int productID = Convert.ToInt32(result["PRODUCT_ID"]);
		GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfo (productID);
		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo (productInfo.item_id);

		// The ITEM payload is read according to the bought item's type. Types without a branch of
		// their own are added to the inventory by product ID.
		if (result.ContainsKey("ITEM"))
		{
			if (itemInfo.item_type == (int)ITEMTYPE.WEAPON_TICKET)
			{
				Dictionary<string, object> itemDic = result["ITEM"] as Dictionary<string, object>;
				if (itemDic.ContainsKey("WEAPON"))
				{
					Dictionary<string, object> weaponObject = (itemDic["WEAPON"] as Dictionary<string, object>);
					int weaponId = Convert.ToInt32(weaponObject["WEAPON_ID"]);
					UserDB.instance.AddWeaponToInventory(weaponId, 1);		// 희석된 무기 시리얼 없이 무조건 1로 넣어준다.
					WeaponResultUI.Show(weaponId, transform);
				}
			}
			else if (itemInfo.item_type == (int)ITEMTYPE.CHARACTER_TICKET || itemInfo.item_type == (int)ITEMTYPE.CHARACTER)
			{
				Dictionary<string, object> itemDic = result["ITEM"] as Dictionary<string, object>;
				if (itemDic.ContainsKey("NEWCHAR"))
				{
					Dictionary<string, object> charObject = (itemDic["NEWCHAR"] as Dictionary<string, object>);
					long uid = Convert.ToInt64(charObject["CHARACTER_SRL"]);
					int cid = Convert.ToInt32(charObject["CHARACTER_ID"]);
					int gra = Convert.ToInt32(charObject["STRENGTH_GRADE"]);
					int lv = Convert.ToInt32(charObject["LEVEL"]);
					bool isUnlocked = Convert.ToBoolean(charObject["IS_UNLOCKED"]);
					GameDB.CharacterInfo cInfo = GameDB.instance.GetCharacterInfo(cid);
					if(cInfo == null)
					{
						CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"), UIPopupType.OK);
						return;
					}
					// The new character gets the first two skills from its character info and 0 in
					// the third slot. Its extra skill array is left all zero.
					int[] skills = new int[3] {cInfo.add_character_skill_id[0], cInfo.add_character_skill_id[1], 0};
					int[] exSkls = new int[3];
					UserDB.UserOwnedCharacter ch = new UserDB.UserOwnedCharacter(uid, cid, gra, lv, skills, exSkls, isUnlocked, 0, false);
					UserDB.instance.AddUserOwnedCharacter(ch, true);		//true : 타입체인지를 체크함.
					// A character ticket opens the single-character result scene. A direct
					// character purchase shows a popup with a reward slot instead.
					if (itemInfo.item_type == (int)ITEMTYPE.CHARACTER_TICKET)
					{
						List<long> receiveCharacter = new List<long>();
						receiveCharacter.Add(uid);
						OpenCharacterResultScene.SetResultInfo(receiveCharacter, OpenCharacterResultScene.CharacterAcquireType.PvE);
						CommonTools.LoadLevel("OpenCharacterResultOne", true, false, false);
					}
					else if (itemInfo.item_type == (int)ITEMTYPE.CHARACTER)
					{
						GameObject go = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
						go.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)GiftType.CHARACTER, itemInfo.param1, 1, false, 0, false, false, false, 0);
						string popMsg = string.Format(Localization.instance.Get("ITEMSHOPBUYUI_MSG02"), itemInfo.name);
						CommonTools.MessageBox(popMsg, UIPopupType.OK, null, null, go);
					}
				}
			}
			else if (itemInfo.item_type == (int)ITEMTYPE.MONTHLY_FIXED_AMOUNT)
			{
				Dictionary<string, object> itemDic = result["ITEM"] as Dictionary<string, object>;
				if (itemDic.ContainsKey("MONTHLY_FIXED_AMOUNT"))
				{
					Dictionary<string, object> monthlyFixedAmountObject = (itemDic["MONTHLY_FIXED_AMOUNT"] as Dictionary<string, object>);
					UserDB.instance.LoadMonthlyFixedAmountInfo(monthlyFixedAmountObject);
					if (monthlyFixedAmountObject.ContainsKey("CRYSTAL"))
					{
						int crystal = Convert.ToInt32(monthlyFixedAmountObject["CRYSTAL"]);
						UserDB.instance.crystal = crystal;	//# 충전 완료시 변경된 보유 크리스탈 수량, 월정액은 이 채널을 통해서 크리스탈이 지급됨
					}
				}
			}
			else if (itemInfo.item_type == (int)ITEMTYPE.SOULSTONE)
			{
				Dictionary<string, object> itemDic = result["ITEM"] as Dictionary<string, object>;
				if (itemDic.ContainsKey("CHARACTER_ID") && itemDic.ContainsKey("NUM"))
				{
					int cid = Convert.ToInt32(itemDic["CHARACTER_ID"]);
					int num = Convert.ToInt32(itemDic["NUM"]);

					// Soul-stone info is updated only when both the character ID and the number
					// are positive. The reward popup is shown either way.
					if (cid > 0 && num > 0)
					{
						UserDB.instance.UpdateSoulStoneInfo(cid, num);
					}
				}

				GameObject go = Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot")) as GameObject;
				go.GetComponent<EnterRewardSlot>().UpdateRewardSlot((GiftType)GiftType.SOULSTONE, itemInfo.param1, 1, false, 0, false, false, false, 0);
				string popMsg = string.Format(Localization.instance.Get("ITEMSHOPBUYUI_MSG03"), itemInfo.name);
				CommonTools.MessageBox(popMsg, UIPopupType.OK, null, null, go);
			}
			else if (itemInfo.item_type == (int)ITEMTYPE.RANDOM_PACKAGE)
			{
				Dictionary<string, object> itemDic = result["ITEM"] as Dictionary<string, object>;
				if (itemDic.ContainsKey("RANDOM_PACKAGE_ITEMS"))
				{
					DropBoxOpenUI.OpenDropBoxUI_RandomPackage(itemDic, itemInfo);
				}
			}
			else if (itemInfo.item_type == (int)ITEMTYPE.SOULSTONE_TICKET)
			{
				Dictionary<string, object> itemDic = result["ITEM"] as Dictionary<string, object>;
				// Missing keys default to 0, which skips the update. TOTAL is stored as the new
				// soul-stone amount, while COUNT is only passed to the result display.
				int cid = itemDic.ContainsKey("CHARACTER_ID") ? Convert.ToInt32(itemDic["CHARACTER_ID"]) : 0;
				int c = itemDic.ContainsKey("COUNT") ? Convert.ToInt32(itemDic["COUNT"]) : 0;
				int t = itemDic.ContainsKey("TOTAL") ? Convert.ToInt32(itemDic["TOTAL"]) : 0;
				
				if (cid > 0 && t > 0)
				{
					UserDB.instance.UpdateSoulStoneInfo(cid, t);
					SoulStoneResultUI.Show(cid, c);
				}
			}
			else
			{
				UserDB.instance.AddItemToInventory(productID);
			}
		}

		// A top-level WEAPON entry is added even when no ITEM entry is present, and it also counts
		// as one weapon.
		if (result.ContainsKey("WEAPON"))
		{
			Dictionary<string, object> weaponObject = (result["WEAPON"] as Dictionary<string, object>);			
			int weaponId = Convert.ToInt32(weaponObject["WEAPON_ID"]);
			UserDB.instance.AddWeaponToInventory(weaponId, 1);		// 희석된 무기 시리얼 없이 무조건 1로 넣어준다.
		}

		// AP
		if (result.ContainsKey ("RECOVERY_AP")) 
		{
			Dictionary<string, object> rv = result ["RECOVERY_AP"] as Dictionary<string, object>;
			// The recovered AP info is applied through the common handler, which keeps the AP
			// display in sync.
			NetworkCommonHandler.instance.OnAPInfoResult (rv);
			
			ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent("BUY_AP", "COUNT", 1);
		}

		if (itemInfo != null && !string.IsNullOrEmpty (itemInfo.use_after_text))
		{
			// With a sale reward in the reply, the combined message is shown and the method
			// returns at once. That skips the guild and arena purchase-list updates, the
			// package-event reload, the sold-out refresh and the analytics below.
			if (EventRewardMgr.IsSaleEvent(mSelectedProductID) && result.ContainsKey("SALE_EVENT_REWARD"))
			{
				List<object> saleEventRewardList = result["SALE_EVENT_REWARD"] as List<object>;
				if(saleEventRewardList.Count > 0)
				{
					string popMsg = string.Format("{0}\n\n{1}", itemInfo.use_after_text, Localization.instance.Get("EVENT_REWARD_DESC"));
					CommonTools.MessageBox(popMsg, UIPopupType.OK);
					return;
				}
			}
			CommonTools.MessageBox ( itemInfo.use_after_text, UIPopupType.OK );
		}

		// Upsert: an existing entry for the product is replaced, otherwise one is added. The arena
		// block below works the same way.
		if (result.ContainsKey("GUILD_SHOP_PURCHASE_INFO"))
		{
			Dictionary<string, object> resInfo = result["GUILD_SHOP_PURCHASE_INFO"] as Dictionary<string, object>;
			if (resInfo != null)
			{
				int productId = Convert.ToInt32(resInfo["PRODUCT_ID"]);
				string purchaseDate = resInfo["PURCHASE_DATE"].ToString();
				Guild.GuildShopPurchaseInfo quote = new Guild.GuildShopPurchaseInfo(productId, purchaseDate);
				
				if (UserDB.instance.guildShopPurchaseInfoList.ContainsKey(productId))
				{
					UserDB.instance.guildShopPurchaseInfoList[productId] = quote;
				}
				else
				{
					UserDB.instance.guildShopPurchaseInfoList.Add(productId, quote);
				}
			}
		}
		
		if (result.ContainsKey("ARENA_SHOP_PURCHASE_INFO"))
		{
			Dictionary<string, object> resInfo = result["ARENA_SHOP_PURCHASE_INFO"] as Dictionary<string, object>;
			if (resInfo != null)
			{
				int productId = Convert.ToInt32(resInfo["PRODUCT_ID"]);
				string purchaseDate = resInfo["PURCHASE_DATE"].ToString();
				UserDB.ShopPurchaseInfo quote = new UserDB.ShopPurchaseInfo(productId, purchaseDate);
				
				if (UserDB.instance.arenaShopPurchaseInfoList.ContainsKey(productId))
				{
					UserDB.instance.arenaShopPurchaseInfoList[productId] = quote;
				}
				else
				{
					UserDB.instance.arenaShopPurchaseInfoList.Add(productId, quote);
				}
			}
		}

		// Package events are reloaded before the refresh, so the sold-out markers reflect both the
		// new purchase lists and the package data.
		EventRewardMgr.LoadPackageItemEvent(result);
		UpdateItemSoldOut();

		ExternalSDKManager.UniqueInstance.sendTapjoyEvent("Itemshop", "Buy Item", productID.ToString(), "Buy Item", 1);

		// The crystal analytics event is sent only when crystals were actually charged.
		if (crystalCost > 0) 
		{
			List<KeyValuePair<string, string>> parameter = new List<KeyValuePair<string, string>>();
			parameter.Add (new KeyValuePair<string, string> ("ITEM_TYPE", ((ITEMTYPE)itemInfo.item_type).ToString()));
			parameter.Add (new KeyValuePair<string, string> ("PRODUCT_ID", productID.ToString()));
			parameter.Add (new KeyValuePair<string, string> ("COUNT", "1"));
			
			ExternalSDKManager.UniqueInstance.sendAppsFlyerEvent ("USE_CRYSTAL_ITEM", parameter);
		}
	}
	
	private void UpdateItemSoldOut()
	{
		// The true argument includes inactive grid items, so hidden entries are refreshed too.
		ItemShopGridItem[] grids = gridView.gameObject.GetComponentsInChildren<ItemShopGridItem>(true);
		foreach (ItemShopGridItem grid in grids)
		{
			grid.UpdateSoldOut();
		}
	}

	// FaceBook
	void ShowFaceBookLogin()
	{
		// Already signed in with Facebook: the method only logs and returns, leaving the player at
		// the popup that led here.
		if ( Singleton<AccountCertifier>.instance.accountCertType == AccountCertificationType.facebook &&
		    Singleton<AccountCertifier>.instance.isCertified )
		{
			CommonTools.LogError("이미 Facebook에 로그인되어 있습니다.");
			return;
		}
		
		// Input stays locked until OnCertify fails or OnBindCertifiaction runs. The previous
		// certification type is saved so a failure can restore it.
		CommonTools.LockInputForNGUI();
		prevBindCertType = Singleton<AccountCertifier>.instance.accountCertType;
		bindCertType = AccountCertificationType.facebook;
		Singleton<AccountCertifier>.instance.Run(bindCertType, OnCertify);
	}

	void OnCertify()
	{
		// On failure, input is unlocked and the old certification type is restored. An error popup
		// is shown unless lastError is DecliendByUser. The player is then returned to the register
		// popup.
		if (!Singleton<AccountCertifier>.instance.isCertified)
		{
			CommonTools.UnlockInputForNGUI();
			Singleton<AccountCertifier>.instance.Restore(prevBindCertType);
			// 유저가 취소한 경우
			if (Singleton<AccountCertifier>.instance.lastError != AccountCertifyError.DecliendByUser)
			{
				CommonTools.MessageBox(Localization.Localize("CERTIFICATION_ERROR_MSG"), UIPopupType.OK, null, transform);
			}
			ShowAccountRegisterPopup();
			return;
		}

		// Only the facebook case sends a bind request. Any other type leaves input locked.
		AccountCertificationType certType = bindCertType;
		switch(certType)
		{
		case AccountCertificationType.facebook:
			StartCoroutine( NetworkManager.instance.RequestBindFacebookId(Singleton<AccountCertifier>.instance.AccountId,
			                                                              Singleton<AccountCertifier>.instance.AccessToken,
			                                                              OnBindCertifiaction) );
			break;
		}
	}

	void OnBindCertifiaction(Dictionary<string, object> result, string error)
	{
		// Input is unlocked first, whatever the outcome.
		CommonTools.UnlockInputForNGUI();
		if (string.IsNullOrEmpty(error))
		{
			// On success, closing the message resumes the buy popup through
			// OnBindSuccessPopupResult. The certifier's preference is saved immediately.
			CommonTools.MessageBox(Localization.Localize("BIND_CERTIFICATION_SUCCESS"), UIPopupType.OK, OnBindSuccessPopupResult, transform);
			Singleton<AccountCertifier>.instance.SavePerference();
			return;
		}
		else
		{
			int errCode = 0;
			// A non-numeric error is only logged, with no popup shown.
			if (!int.TryParse(error, out errCode))
			{
				CommonTools.LogError("Error 숫자가 아니라니...");
				return;
			}
			
			switch((ERRCODE)errCode)
			{
			case ERRCODE.USER_HAS_ANOTHER_ACCOUNT:
				CommonTools.MessageBox(Localization.Localize("BIND_CERTIFICATION_ERROR_USER_HAS_ANOTHER_COUNT"), UIPopupType.OK, null, transform);
				break;
			// SUBMIT relaunches the app so the player can log in again. CANCEL restores the
			// earlier certification type, as handled in OnReLoginOrRevertBind.
			case ERRCODE.ANOTHER_USER_HAS_ACCOUNT:
				UIPopup popup = CommonTools.MessageBox(Localization.Localize("BIND_CERTIFICATION_ERROR_ANOTHER_USER_HAS_ACCOUNT"),
				                                       UIPopupType.YN, OnReLoginOrRevertBind, transform);
				popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.Localize("BIND_CERTIFACATION_RE_LOGIN"));
				popup.ChangeButtonName(UIPopupState.CANCEL, Localization.Localize("BIND_CERTIFACATION_CANCEL"));
				break;
			// Any other error code closes the flow silently.
			default:
				break;
			}
		}
	}
	void OnReLoginOrRevertBind(UIPopupState state)
	{
		switch(state)
		{
		case UIPopupState.SUBMIT:
			// Relaunching leaves this scene, so no buy popup follows.
			RelaunchScene.Go();
			break;
		case UIPopupState.CANCEL:
			Singleton<AccountCertifier>.instance.Restore(prevBindCertType);
			break;
		default:
			break;
		}
	}
	
	void OnBindSuccessPopupResult(UIPopupState state)
	{
		// Any button returns the player to the buy confirmation for the same mSelectedProductID.
		ShowBuyItemPopup();
	}


}
