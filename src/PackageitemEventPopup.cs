/*
 * Shows a package-item event popup and carries a purchase from the button click to the local
 * inventory update. InitPackageItemEventPopup wires the buttons and starts getImage, which shows
 * the event banner from a cached file or downloads it. ClickPurchaseButton stores the chosen
 * product in mSelectedProductID, and ShowBuyItemPopup, OnItemBuyConfirmUIResult and the store or
 * server callbacks all read it later, so it must be set first. The guest-registration and
 * Facebook-binding popups also end back at ShowBuyItemPopup. prevBindCertType is saved in
 * ShowFaceBookLogin and read by OnCertify and OnReLoginOrRevertBind to undo a failed bind.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class PackageItemEventPopup : MonoBehaviour 
{
	/// <summary>
	/// Compared with each TYPE in RANDOM_PACKAGE_ITEMS in ItemBuyResult_RandomPackage to pick out
	/// character rewards, which are the only ones whose NEW_GET flag is read.
	/// </summary>
	private const int REWARD_TYPE_CHARACTER = 6;

	/// <summary>
	/// Used alone when package_type is true and maps to product_id[0]. btn1, btn2 and btn3 are used
	/// otherwise and map to product_id[0], [1] and [2].
	/// </summary>
	public GameObject btnOne;
	public GameObject btn1;
	public GameObject btn2;
	public GameObject btn3;
	public UITexture texture;
	public UITexture bg;
	public GameObject popUp;
	public GameObject notTodayBtn;

	/// <summary>
	/// Stays null until InitPackageItemEventPopup runs. ClickPurchaseButton and
	/// NotTodayOpenCloseBtn check it for null, but ShowBuyItemPopup reads packageEventInfos from it
	/// directly.
	/// </summary>
	private EventRewardMgr.PackageItemEventInfo packageInfo = null;

	/// <summary>
	/// The product from the last purchase click. Confirmation, sale-event text, the buy request and
	/// the cash-result handling all read it, so it must be set before any of those popups open. Its
	/// initial value is 0.
	/// </summary>
	private int mSelectedProductID = 0;

	/// <summary>
	/// Invoked once from CloseBtn, just before the popup object is destroyed.
	/// </summary>
	private CloseEventDelegate _closeEventDelegate = null;

	// cert variables
	private AccountCertificationType prevBindCertType;
	/// <summary>
	/// prevBindCertType keeps the certification type that was active before the Facebook bind, so
	/// it can be restored on failure or cancel. bindCertType chooses the branch taken in OnCertify.
	/// </summary>
	private AccountCertificationType bindCertType;

	/// <summary>
	/// Call this once after the popup is created and before any button is used. The background
	/// loads at once, but the event banner comes in later through the getImage coroutine.
	/// </summary>
	public void InitPackageItemEventPopup(EventRewardMgr.PackageItemEventInfo info, CloseEventDelegate oncloseevent = null)
	{
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

		packageInfo = info;

		// Because the coroutine is started by its string name, it takes the single info argument
		// and can be stopped by that name.
		StartCoroutine("getImage", info);

		_closeEventDelegate = oncloseevent;

		// package_type true shows one purchase button and hides the other three. false shows three
		// buttons, each tied to its own product_id index.
		if ( info.packageEventInfos.package_type == true )
		{
			btnOne.SetActive(true);
			UIEventListener.Get(btnOne).onClick += ClickPurchaseButton;

			btn1.SetActive(false);
			btn2.SetActive(false);
			btn3.SetActive(false);
		}
		else
		{
			btnOne.SetActive(false);

			btn1.SetActive(true);
			UIEventListener.Get(btn1).onClick += ClickPurchaseButton;

			btn2.SetActive(true);
			UIEventListener.Get(btn2).onClick += ClickPurchaseButton;

			btn3.SetActive(true);
			UIEventListener.Get(btn3).onClick += ClickPurchaseButton;
		}

		// "Not today" records a suppression for this event and then closes the popup.
		UIEventListener.Get(notTodayBtn).onClick += NotTodayOpenCloseBtn;
	}

    IEnumerator getImage(EventRewardMgr.PackageItemEventInfo info)
	{
		// 이벤트 : 다운로드 이미지 로드
		{
			string[] filenameArr = info.packageEventInfos.image_url.Split('/');
			string filename = (filenameArr.Length > 0) ? filenameArr[filenameArr.Length - 1] : info.packageEventInfos.image_url;
			string path = "";

			path = Path.Combine(Application.temporaryCachePath, filename);

			if(filename[0] == '/')
			{
				filename = filename.Substring(1);
				path = Path.Combine(Application.temporaryCachePath, filename);
			}

			
			// Because this is false, an existing cached file is always read instead of being
			// downloaded again.
			bool isDownloadFromWeb = false;

			if(File.Exists(path))
			{

				if (isDownloadFromWeb == false)
				{
					WWW loadImage = new WWW(string.Concat("file://", path));

					yield return loadImage;

					// LoadImageIntoTexture replaces the texture's contents and resizes it to the
					// decoded image, so the starting 256x256 size does not limit the result.
					Texture2D downloadImage = new Texture2D(256, 256);

					loadImage.LoadImageIntoTexture(downloadImage);

					texture.mainTexture = downloadImage;
				}
			}
			else
			{
				WWW download = new WWW(info.packageEventInfos.image_url);

				yield return download;

				Texture2D downloadImage = new Texture2D(256, 256);

				download.LoadImageIntoTexture(downloadImage);

				texture.mainTexture = downloadImage;

				// After a download error nothing is written, so no cache file exists and the next
				// open tries the download again.
				if (!string.IsNullOrEmpty(download.error))
				{
					yield break;
				}

				// Exceptions from writing the cache file are logged and dropped. A failed write
				// only means the image is downloaded again next time.
				try {
					byte[] bytes = download.bytes;
					FileStream fs = new FileStream(path, FileMode.Create);
					fs.Write(bytes, 0, bytes.Length);
					fs.Close();
				} catch(Exception e) {
					Debug.Log(e.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Acts only while the popup object is active. It first refreshes the new mark on every
	/// package-item shortcut in the scene, then runs the close callback, then destroys the popup.
	/// </summary>
	private void CloseBtn()
	{
		if(base.gameObject.activeSelf == true)
		{		
			MainMenuShortCutGridItem[] targets = GameObject.FindObjectsOfType<MainMenuShortCutGridItem>();
			foreach (MainMenuShortCutGridItem tmpIterator in targets)
			{	
				if(tmpIterator.ShortCutType == MainMenuShortCutGridItem.Type._6_PackageItem)
				{
					// When the call comes from "not today", the suppression is already saved, so
					// the value returned here is computed after the event has been recorded.
					tmpIterator.SetNewMark( EventRewardMgr.PopupPackageItemEventPanel(false, false, null));
				}
			}

			if(_closeEventDelegate != null)
			{
				_closeEventDelegate();
			}
			GameObject.Destroy(this.gameObject);
		}
	}

	void NotTodayOpenCloseBtn(GameObject sender)
	{
		if(packageInfo != null && packageInfo.packageEventInfos != null)
		{
			// Suppression is keyed by event_srl and saved right away, before the popup closes.
			UserDB.instance.NoMorePackageEventPopup(packageInfo.packageEventInfos.event_srl);
			UserDB.instance.SaveNoMorePackageEventPopup();
		}

		CloseBtn();
	}

	/// <summary>
	/// Finds the clicked button by comparing GameObject names, so the four buttons need distinct
	/// names. If no name matches, the earlier mSelectedProductID is kept. btn3 needs product_id to
	/// hold at least three entries.
	/// </summary>
	void ClickPurchaseButton(GameObject sender)
	{
		if(packageInfo == null)
		{
			return;
		}

		if( sender.name ==  btnOne.name)
		{
			mSelectedProductID = packageInfo.packageEventInfos.product_id[0];
		}
		else if ( sender.name == btn1.name)
		{
			mSelectedProductID = packageInfo.packageEventInfos.product_id[0];
		}
		else if ( sender.name == btn2.name)
		{
			mSelectedProductID = packageInfo.packageEventInfos.product_id[1];
		}
		else if ( sender.name == btn3.name)
		{
			mSelectedProductID = packageInfo.packageEventInfos.product_id[2];
		}

		// Sold-out status is computed here but reported only after the product lookup. A product
		// missing from GameDB shows GAMEERR_509 even if the event marks it sold out.
		bool isSoldOut = EventRewardMgr.CheckPackageItemSoldOut(packageInfo.packageEventInfos.event_srl,mSelectedProductID);

		GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
		if(productInfo == null)
		{
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_509"), UIPopupType.OK, null);
			return;
		}

		if(isSoldOut == true)
		{
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_50046"), UIPopupType.OK, null);
			return;
		}

		// This lookup only blocks the purchase when the item is missing. ShowBuyItemPopup looks
		// the product and item up again itself.
		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(productInfo.item_id);
		if(itemInfo == null)
		{
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_509"), UIPopupType.OK, null);
			return;
		}

		ShowBuyItemPopup();
	}

	/// <summary>
	/// First guest step, with three choices. THIRD buys with the current account, SUBMIT moves on
	/// to registration, and CANCEL does nothing.
	/// </summary>
	void ShowAccountRegisterInfoPopup()
	{
		UIPopup popup = CommonTools.MessageBox(
			Localization.instance.Get("GUEST_ACCOUNT_REGISTER_INFO_MSG"),
			UIPopupType.THIRD,
			OnAccountRegisterInfoPopupResult
			);
		popup.ChangeTitle(Localization.instance.Get("GUEST_BUY_INFO"));
		popup.ChangeButtonName(UIPopupState.THIRD, Localization.instance.Get("GUEST_BUY_AS_CURRENT_STATE"));
		popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("GUEST_BUY_AFTER_REGISTRATION"));
		popup.ScaleThirdPopupButton ();
    }

	void OnAccountRegisterInfoPopupResult(UIPopupState state)
	{
		if (state == UIPopupState.CANCEL)
		{
			return;
		}
		else if (state == UIPopupState.THIRD)
		{
			// 현재 상태에서 바로 구매 처리
			ShowBuyItemPopup();
		}
		else if (state == UIPopupState.SUBMIT)
		{
			ShowAccountRegisterPopup();
		}
	}

	/// <summary>
	/// Second guest step. THIRD opens password registration and SUBMIT starts Facebook login. Both
	/// routes can lead back to ShowBuyItemPopup.
	/// </summary>
	void ShowAccountRegisterPopup()
	{
		UIPopup popup = CommonTools.MessageBox(
			Localization.instance.Get("GUEST_ACCOUNT_REGISTER_MSG"),
			UIPopupType.THIRD,
			OnAccountRegisterPopupResult
			);
		popup.ChangeButtonName(UIPopupState.THIRD, Localization.instance.Get("GUEST_PASSWORD_REGISTRATION"));
		popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("GUEST_FACEBOOK_LOGIN"));
		popup.ScaleThirdPopupButton ();
    }

	void OnAccountRegisterPopupResult(UIPopupState state)
	{
		if (state == UIPopupState.CANCEL)
		{
			return;
		}
		else if (state == UIPopupState.THIRD)
		{
			ShowPasswordRegisterPopup();
		}
		else if (state == UIPopupState.SUBMIT)
		{
			ShowFaceBookLogin();
		}
	}

	/// <summary>
	/// Opens the password popup as a child of the camera under the first UIRoot, so at least one
	/// UIRoot with a child camera must exist. Cancel goes back to ShowAccountRegisterPopup. A
	/// successful change goes on to ShowBuyItemPopup.
	/// </summary>
	void ShowPasswordRegisterPopup()
	{
		UIRoot uiRoot = UIRoot.list[0];
		Camera uiCam = uiRoot.GetComponentInChildren<Camera>();

		GameObject go = CommonTools.AddChild(uiCam.gameObject, Resources.Load("Prefabs/UI/AccountPasswordPopupUI") as GameObject, true);

		// ui setting
		AccountPasswordPopupUI accountPasswordPopup = go.GetComponent<AccountPasswordPopupUI>();
		// Pre-fills the input with the stored password.
		accountPasswordPopup.passwordInput.text = UserDB.instance.password;
		accountPasswordPopup.clickCancelDelegate = ShowAccountRegisterPopup;
		accountPasswordPopup.changePasswordDelegate = ShowBuyItemPopup;

		Vector3 buyItemPopupPos = go.transform.localPosition;
		// Only the z of the local position changes. The x and y set by AddChild are kept.
		buyItemPopupPos.z = -140;
		go.transform.localPosition = buyItemPopupPos;
	}

	/// <summary>
	/// Builds and shows the cost confirmation. The text is ITEMSHOP_BUYITEM01 with the product
	/// name, plus a sale-event note when one applies. A SUBMIT then reaches
	/// OnItemBuyConfirmUIResult. The method returns silently if the product is not in GameDB.
	/// </summary>
	private void ShowBuyItemPopup()
	{
		GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
		if(productInfo == null)
		{
			return;
		}

		string confirm_Message = string.Format(Localization.instance.Get("ITEMSHOP_BUYITEM01"),productInfo.product_name);
		string saleEventAddMsg = string.Empty;

		// For each sale event whose product list has the selected product, that product's name is
		// added for each matching entry with one_plus_one == 1. The names of rewards tied to the
		// product follow. For example, an event listing only the selected product with
		// one_plus_one 1 and one reward gives "ProductName, RewardName".
		if(EventRewardMgr.saleEventList != null && EventRewardMgr.saleEventList.Count > 0)
		{
			foreach(EventRewardMgr.SaleEventInfo info in EventRewardMgr.saleEventList)
			{
				// Set only when this event lists the selected product. Rewards of events that
				// don't list it are never added to the note.
				bool buy_one_plus_one = false;
				for(int i = 0; i < info.saleEventProductInfo.Count; i++)
				{
					if(info.saleEventProductInfo[i] != null && info.saleEventProductInfo[i].product_id == mSelectedProductID)
					{
						buy_one_plus_one = true;
						foreach(EventRewardMgr.SaleEventInfo.product pInfo in info.saleEventProductInfo)
						{
							if(saleEventAddMsg != string.Empty)
							{
								saleEventAddMsg += ", ";
							}
							
							if(pInfo.product_id == mSelectedProductID && pInfo.one_plus_one == 1)
							{
								saleEventAddMsg += productInfo.product_name;
							}
						}
					}
				}

				for(int i = 0; i < info.saleEventRewardInfo.Count; i++)
				{
					if(info.saleEventRewardInfo[i] != null && info.saleEventRewardInfo[i].product_id == mSelectedProductID)
					{
						if(buy_one_plus_one)
						{
							if(saleEventAddMsg != string.Empty)
							{
								saleEventAddMsg += ", ";
							}
							saleEventAddMsg += GameDB.instance.GetGiftName((GiftType)info.saleEventRewardInfo[i].reward_type,info.saleEventRewardInfo[i].reward_value);
						}
					}
				}
			}//foreach close
		}

		if(saleEventAddMsg != string.Empty)
		{
			confirm_Message += string.Format(Localization.instance.Get("ITEMSHOP_SALE_EVENT_MSG"),saleEventAddMsg);
		}

		// 이벤트로 한상품이라도 품절이 되면 품절통보
		bool isSoldOut = EventRewardMgr.CheckPackageItemSoldOut(packageInfo.packageEventInfos.event_srl,mSelectedProductID);

		if(isSoldOut == true)
		{
			CommonTools.MessageBox(Localization.instance.Get("GAMEERR_50046"), UIPopupType.OK, null);
			return;
		}


		// The reward slot is created before the message box, handed to it, and filled afterwards.
		// If the item info is missing, the box still shows with an empty slot.
		GameObject messageObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject);

		CommonTools.CostMessageBox(confirm_Message, (ITEMSALETYPE)productInfo.sale_type, productInfo.price, UIPopupType.YN, OnItemBuyConfirmUIResult, messageObj);

		GameDB.ItemInfo item_info = GameDB.instance.GetItemInfo(productInfo.item_id);
		if (item_info == null)
			return;

		// Weapons and point-bought characters preview their param1 value. Every other item type
		// previews its own item_id.
		if (item_info.item_type == ItemType.WEAPON)
			messageObj.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.WEAPON, item_info.param1, 1, false, 0, false, false, false, 2);
		else if (item_info.item_type == ItemType.CHARACTER_FOR_POINT)
			messageObj.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.CHARACTER, item_info.param1, 1, false, 0, false, false, false, 2);
		else
			messageObj.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.ITEM, item_info.item_id, 1, false, 0, false, false, false, 2);
    }

	/// <summary>
	/// Acts only on SUBMIT and branches on the product's sale_type. A value of 2 goes to the
	/// platform store through PurchaseManager, with the result sent to OnBuyItemByCashResult. A
	/// value of 3 checks the honor balance, then inventory room, then sends the server buy. Any
	/// other value checks inventory room and sends the server buy. Server replies go to
	/// ItemBuyResult.
	/// </summary>
	public void OnItemBuyConfirmUIResult(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
			GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(productInfo.item_id);
			if (itemInfo == null)
				return;

			// A monthly fixed-amount item is refused while one is still valid. This check runs
			// before the sale_type branch, so it applies to every sale type.
			if (itemInfo.item_type == ItemType.MONTHLY_FIXED_AMOUNT)
			{
				if (UserDB.instance.IsValidMonthlyFixedAmount())
				{
					CommonTools.MessageBox(Localization.instance.Get("GAMEERR_516"), UIPopupType.OK, null);
					return;
				}
			}

			if(GameDB.instance.GetItemShopProductInfo(mSelectedProductID).sale_type == 2)
			{
				//결재
				string storeid = GameDB.instance.GetItemShopProductInfo(mSelectedProductID).GetItemShopStoreID();
				// An empty store id starts no purchase and shows no message.
				if(storeid!= string.Empty)
				{
					PurchaseManager.instance.Purchase(storeid, OnBuyItemByCashResult);
				}
			}
			else if(GameDB.instance.GetItemShopProductInfo(mSelectedProductID).sale_type == 3)
			{
				//명예
				GameDB.ItemShopProductInfo shopInfo = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
				// For example, a price of 500 with 300 honor opens the lack-of-honor popup and
				// stops. Its CANCEL button carries the INVASION label.
				if(shopInfo.price > UserDB.instance.honor)
				{
					UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("GAMEERR_512"), UIPopupType.YN, OnLackHonor);
					popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("INVASION"));
					popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("CLOSE"));
					return;
				}
				//무기슬롯 체크
				GameDB.ItemInfo itemInfo2 = GameDB.instance.GetItemInfo(shopInfo.item_id);
				if(itemInfo2 == null)
				{
					CommonTools.LogError("OnItemBuyConfirmUIResult itemInfo null");
					return;
				}
				if(itemInfo2.item_type == ItemType.WEAPON || itemInfo2.item_type == ItemType.DEFENSE_WEAPON)
				{
					// Equal counts mean full. For example, 100 weapons with a maximum of 100
					// blocks the purchase.
					if(UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount())
					{
						CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK, null);
						return;
					}
				}
				else if(itemInfo2.item_type == ItemType.CHARACTER || itemInfo2.item_type == ItemType.CHARACTER_FOR_POINT)
				{
					if(UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount())
					{
						CommonTools.MessageBoxFullCharacter(Localization.instance.Get("HELPERCLASS_MSG17"));
						return;
					}
				}

				// The server's reply is applied in ItemBuyResult.
				StartCoroutine(NetworkManager.instance.RequestItemShopBuy(mSelectedProductID, ItemBuyResult));
			}
			else 
			{
				//재화
				GameDB.ItemShopProductInfo shopInfo2 = GameDB.instance.GetItemShopProductInfo(mSelectedProductID);
				GameDB.ItemInfo itemInfo2 = GameDB.instance.GetItemInfo(shopInfo2.item_id);
				if(itemInfo2 == null)
				{
					CommonTools.LogError("OnItemBuyConfirmUIResult itemInfo null");
					return;
				}
				if(itemInfo2.item_type == ItemType.WEAPON || itemInfo2.item_type == ItemType.DEFENSE_WEAPON)
				{
					if(UserDB.instance.GetTotalWeaponCount() >= UserDB.instance.GetWeaponInvenMaxCount())
					{
						CommonTools.MessageBox(Localization.instance.Get("WEAPON_SLOT_MAX_MSG"), UIPopupType.OK, null);
						return;
					}
				}
				else if(itemInfo2.item_type == ItemType.CHARACTER || itemInfo2.item_type == ItemType.CHARACTER_FOR_POINT)
				{
					if(UserDB.instance.userOwnedCharacterCount >= UserDB.instance.GetCharacterInvenMaxCount())
					{
						CommonTools.MessageBoxFullCharacter(Localization.instance.Get("HELPERCLASS_MSG17"));
						return;
					}
				}

				StartCoroutine(NetworkManager.instance.RequestItemShopBuy(mSelectedProductID, ItemBuyResult));
			}
		}
	}

	/// <summary>
	/// Only CANCEL, the button relabeled INVASION, acts here: it loads the PVP scene. SUBMIT,
	/// relabeled CLOSE, just dismisses the popup.
	/// </summary>
	void OnLackHonor(UIPopupState state)
	{
		if (state == UIPopupState.CANCEL)
		{
			CommonTools.LoadLevel("PVPWarMainScene", true, true, false);
		}
	}

	/// <summary>
	/// Applies a successful buy reply to UserDB. In order, it subtracts costs, sets the gift flag,
	/// reloads sale events, grants the item by type, adds any top-level weapon and AP, shows the
	/// after-use text, updates the shop purchase records and the package events, and sends the
	/// analytics event. A non-empty error changes nothing.
	/// </summary>
	public void ItemBuyResult(Dictionary<string, object> result, string error)
	{


		if(string.IsNullOrEmpty(error) == false)
		{
			return;
		}

		// All five cost keys are read without ContainsKey, so a reply missing any of them throws
		// KeyNotFoundException.
		int cashcost = Convert.ToInt32(result["SILVER_COST"]);
		int crystalcost = Convert.ToInt32(result["CRYSTAL_COST"]);
		int honorcost = Convert.ToInt32(result["HONOR_COST"]);
		int guildcost = Convert.ToInt32(result["GUILD_COST"]);
		int arenacost = Convert.ToInt32(result["ARENA_COST"]);

		if (result.ContainsKey("NEW_GIFT_BOX"))
		{
			int newGiftBox = Convert.ToInt32(result["NEW_GIFT_BOX"]);
			UserDB.instance.newGift = (newGiftBox != 0) ? true : false;
		}
		else
		{
			UserDB.instance.newGift = false;
		}
		
		
		// Costs are subtracted from the cached balances. For example, silver 1000 with SILVER_COST
		// 200 leaves 800.
		UserDB.instance.silver -= cashcost;
		UserDB.instance.crystal -= crystalcost;
		UserDB.instance.honor -= honorcost;
		UserDB.instance.guildPoint -= guildcost;
		UserDB.instance.arenaPoint -= arenacost;

		// The sale events are reloaded from the reply before IsSaleEvent is checked below.
		EventRewardMgr.LoadSaleEvent(result);

		// The granted product comes from the reply's PRODUCT_ID, not from mSelectedProductID.
		int itemid = Convert.ToInt32(result["PRODUCT_ID"]);
		GameDB.ItemShopProductInfo productInfo = GameDB.instance.GetItemShopProductInfo(itemid);
		GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(productInfo.item_id);

		if(result.ContainsKey("ITEM"))
		{
			// Only DEFENSE_WEAPON is granted from ITEM.WEAPON here. Plain WEAPON and other
			// unlisted types reach the final else, which calls AddItemToInventory with the product
			// id.
			if (itemInfo.item_type == ItemType.DEFENSE_WEAPON)
			{
				Dictionary<string, object> item_info = result["ITEM"] as Dictionary<string, object>;
				if (item_info.ContainsKey("WEAPON"))
				{
					Dictionary<string, object> w_info = item_info["WEAPON"] as Dictionary<string, object>;
					int weaponid = Convert.ToInt32(w_info["WEAPON_ID"]);
					UserDB.instance.AddWeaponToInventory(weaponid, 1);

					WeaponResultUI.Show(weaponid, this.transform);
				}
			}
			else if (itemInfo.item_type == ItemType.CHARACTER || itemInfo.item_type == ItemType.CHARACTER_FOR_POINT)
			{
				Dictionary<string, object> item_info = result["ITEM"] as Dictionary<string, object>;
				if (item_info.ContainsKey("NEWCHAR"))
				{
					Dictionary<string, object> char_info = item_info["NEWCHAR"] as Dictionary<string, object>;
					long charsrl = Convert.ToInt64(char_info["CHARACTER_SRL"]);
					int charid = Convert.ToInt32(char_info["CHARACTER_ID"]);
					int grade = Convert.ToInt32(char_info["STRENGTH_GRADE"]);
					int level = Convert.ToInt32(char_info["LEVEL"]);
					bool isUnLocked = Convert.ToBoolean(char_info["IS_UNLOCKED"]);

					GameDB.CharacterInfo _charInfo = GameDB.instance.GetCharacterInfo(charid);
					if (_charInfo == null)
					{
						CommonTools.MessageBox(Localization.instance.Get("GAMEERR_121"), UIPopupType.OK, null);
						return;
					}

					// New characters get the two configured skill slots. The third skill and all
					// three runes start at 0.
					int[] skillIdList = { _charInfo.add_character_skill_id[(int)SKILL_SLOT_TYPE.SLOT_1], _charInfo.add_character_skill_id[(int)SKILL_SLOT_TYPE.SLOT_2], 0 };
					int[] runeIdList = { 0, 0, 0 };

					UserDB.UserOwnedCharacter userOwnedCharacter = new UserDB.UserOwnedCharacter(charsrl, charid, grade, level, skillIdList, runeIdList, isUnLocked);

					UserDB.instance.AddUserOwnedCharacter(userOwnedCharacter);

					// A CHARACTER purchase loads the character result scene. A CHARACTER_FOR_POINT
					// purchase shows a message box with a reward slot instead.
					if (itemInfo.item_type == ItemType.CHARACTER)
					{
						List<long> newCharSrlList = new List<long>();
						newCharSrlList.Add(charsrl);

						OpenCharacterResultScene.SetResultInfo(newCharSrlList, OpenCharacterResultScene.CharacterAcquireType.PvE);
						CommonTools.LoadLevel("OpenCharacterResultOne", true, false, false);
					}
					else if (itemInfo.item_type == ItemType.CHARACTER_FOR_POINT)
					{
						GameObject messageObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject);
						messageObj.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.CHARACTER, itemInfo.param1, 1, false, 0, false, false, false, 0);

						string message = string.Format(Localization.instance.Get("ITEMSHOPBUYUI_MSG02"), itemInfo.name);
						CommonTools.MessageBox(message, UIPopupType.OK, null, null, messageObj);
					}
                }
			}
			else if (itemInfo.item_type == ItemType.MONTHLY_FIXED_AMOUNT)
			{
				Dictionary<string, object> item_info = result["ITEM"] as Dictionary<string, object>;
				if (item_info.ContainsKey("MONTHLY_FIXED_AMOUNT"))
				{
					Dictionary<string, object> d_info = item_info["MONTHLY_FIXED_AMOUNT"] as Dictionary<string, object>;
					// The crystal value from this block replaces the balance outright, overriding
					// the CRYSTAL_COST subtraction made above.
					UserDB.instance.LoadMonthlyFixedAmountInfo(d_info);

					if (d_info.ContainsKey("CRYSTAL"))
					{
						int crystal = Convert.ToInt32(d_info["CRYSTAL"]);
						UserDB.instance.crystal = crystal;
					}
				}
			}
			else if (itemInfo.item_type == ItemType.BATTLE_PIECE)
			{
				Dictionary<string, object> item_info = result["ITEM"] as Dictionary<string, object>;
				if (item_info.ContainsKey("CHARACTER_ID") && item_info.ContainsKey("NUM"))
				{
					int charId = Convert.ToInt32(item_info["CHARACTER_ID"]);
					int num = Convert.ToInt32(item_info["NUM"]);

					// Soul stones are updated only when both the id and the count are positive.
					if (charId > 0 && num > 0)
					{
						UserDB.instance.UpdateSoulStoneInfo(charId, num);
					}
				}

				GameObject messageObj = (GameObject)GameObject.Instantiate(Resources.Load("Prefabs/UI/Events/EnterRewardSlot") as GameObject);
				messageObj.GetComponent<EnterRewardSlot>().UpdateRewardSlot(GiftType.SOULSTONE, itemInfo.param1, 1, false, 0, false, false, false, 0);

				string message = string.Format(Localization.instance.Get("ITEMSHOPBUYUI_MSG03"), itemInfo.name);
				CommonTools.MessageBox(message, UIPopupType.OK, null, null, messageObj);
            }
			else if (itemInfo.item_type == ItemType.RANDOM_PACKAGE)
			{
				// A random package is passed whole to DropBoxOpenUI, which shows its contents.
				DropBoxOpenUI.OpenDropBoxUI_RandomPackage(result["ITEM"] as Dictionary<string, object>, itemInfo);
			}
			else if (itemInfo.item_type == ItemType.CHARACTER_FIX)
			{
				Dictionary<string, object> item_info = result["ITEM"] as Dictionary<string, object>;
				// Missing keys default to 0, and a 0 id or 0 total skips the update. TOTAL is
				// stored in UserDB, while COUNT is only shown in the result UI.
				int charId = item_info.ContainsKey("CHARACTER_ID") ? Convert.ToInt32(item_info["CHARACTER_ID"]) : 0;
				int cnt = item_info.ContainsKey("COUNT") ? Convert.ToInt32(item_info["COUNT"]) : 0;
				int total = item_info.ContainsKey("TOTAL") ? Convert.ToInt32(item_info["TOTAL"]) : 0;
				if (charId > 0 && total > 0)
				{
					UserDB.instance.UpdateSoulStoneInfo(charId, total);
					SoulStoneResultUI.Show(charId, cnt, null);
				}
			}
			else
			{
				UserDB.instance.AddItemToInventory(itemid);
			}
		}

		// A top-level WEAPON is granted separately from the ITEM branch, so both can apply to the
		// same reply.
		if(result.ContainsKey("WEAPON"))
		{
			Dictionary<string, object> resultWeapon = result["WEAPON"] as Dictionary<string,object>;
			int weaponid = Convert.ToInt32(resultWeapon["WEAPON_ID"]);
            UserDB.instance.AddWeaponToInventory(weaponid, 1);
		}

		if(result.ContainsKey("RECOVERY_AP"))
		{
			Dictionary<string, object> apResult = result["RECOVERY_AP"] as Dictionary<string,object>;
			NetworkCommonHandler.instance.OnAPInfoResult(apResult);
		}

		// When the product is in a sale event and SALE_EVENT_REWARD is a non-empty list, the
		// combined message is shown and the method returns at once. The guild and arena records,
		// the package-event reload and the analytics event are then not processed.
		if ( itemInfo != null && !string.IsNullOrEmpty(itemInfo.use_after_text) )
		{
			if(EventRewardMgr.IsSaleEvent(mSelectedProductID))
			{
				if(result.ContainsKey("SALE_EVENT_REWARD"))
				{
					List<object>  obj = result["SALE_EVENT_REWARD"] as List<object>;
					if(obj.Count > 0)
					{
						string msg = string.Format("{0}\n\n{1}", itemInfo.use_after_text, Localization.instance.Get("EVENT_REWARD_DESC"));
						CommonTools.MessageBox(msg,UIPopupType.OK,null);
						return;
					}
				}
			}

			CommonTools.MessageBox(itemInfo.use_after_text, UIPopupType.OK, null);
		}

		// Upsert by product id: an existing record is replaced, otherwise a new one is added. The
		// arena block below works the same way.
		if (result.ContainsKey("GUILD_SHOP_PURCHASE_INFO"))
		{
			Dictionary<string, object> dict = result["GUILD_SHOP_PURCHASE_INFO"] as Dictionary<string, object>;

			if (dict != null)
			{
				int productId = Convert.ToInt32(dict["PRODUCT_ID"]);
				string purchaseDate = dict["PURCHASE_DATE"].ToString();
				Guild.GuildShopPurchaseInfo guildShopPurchaseInfo = new Guild.GuildShopPurchaseInfo(productId, purchaseDate);

				if (UserDB.instance.guildShopPurchaseInfoList.ContainsKey(productId))
				{
					UserDB.instance.guildShopPurchaseInfoList[productId] = guildShopPurchaseInfo;
				}
				else
				{
					UserDB.instance.guildShopPurchaseInfoList.Add(productId, guildShopPurchaseInfo);
				}
			}
		}
		if (result.ContainsKey("ARENA_SHOP_PURCHASE_INFO"))
		{
			Dictionary<string, object> dict = result["ARENA_SHOP_PURCHASE_INFO"] as Dictionary<string, object>;

			if (dict != null)
			{
				int productId = Convert.ToInt32(dict["PRODUCT_ID"]);
				string purchaseDate = dict["PURCHASE_DATE"].ToString();
				UserDB.ShopPurchaseInfo purchaseInfo = new UserDB.ShopPurchaseInfo(productId, purchaseDate);

				if (UserDB.instance.arenaShopPurchaseInfoList.ContainsKey(productId))
				{
					UserDB.instance.arenaShopPurchaseInfoList[productId] = purchaseInfo;
				}
				else
				{
					UserDB.instance.arenaShopPurchaseInfoList.Add(productId, purchaseInfo);
				}
			}
		}

		// Package-event data is refreshed from the reply, so later sold-out checks use the new
		// counts.
		EventRewardMgr.LoadPackageItemEvent(result);

		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendTapjoyEvent("Itemshop", "Buy Item", itemid.ToString(), "Buy Item" , 1);
	}

	/// <summary>
	/// Builds the drop list. The first entry is the purchased package box, followed by one entry
	/// for each RANDOM_PACKAGE_ITEMS entry. For example, four reward entries give five drops and
	/// open the drop-box UI. Three give four drops, which only logs an error.
	/// </summary>
	private void ItemBuyResult_RandomPackage(Dictionary<string, object> result, GameDB.ItemInfo itemInfo)
	{
		List<DropBoxItem.DropBoxInfo> drops = new List<DropBoxItem.DropBoxInfo>();

		// 결제한 상자 보여주기
		DropBoxItem.DropBoxInfo packageInfo = new DropBoxItem.DropBoxInfo();
		packageInfo.boxType = (int)DropBoxItem.DropBoxInfo.eBoxType.Package;
		packageInfo.rewardType = itemInfo.item_type;
		packageInfo.rewardValue = itemInfo.item_id;
		drops.Add(packageInfo);

		List<object> list = result["RANDOM_PACKAGE_ITEMS"] as List<object>;
		for (int i = 0; i < list.Count; i++)
		{
			Dictionary<string, object> item = list[i] as Dictionary<string, object>;
			DropBoxItem.DropBoxInfo dropInfo = new DropBoxItem.DropBoxInfo();
			dropInfo.boxType = (int)DropBoxItem.DropBoxInfo.eBoxType.PackageReward;
			dropInfo.rewardType = Convert.ToInt32(item["TYPE"]);
			dropInfo.rewardValue = Convert.ToInt32(item["VALUE"]);
			dropInfo.rewardNum = Convert.ToInt32(item["COUNT"]);
			drops.Add(dropInfo);

			// The && short-circuits, so NEW_GET is read only for character rewards and other
			// reward types need not carry it.
			if (dropInfo.rewardType == REWARD_TYPE_CHARACTER &&
				Convert.ToBoolean(item["NEW_GET"]) == true)
			{
				// [민감] 클라이언트에서 뽑은 캐릭터를 일러스트북에 추가한다
				dropInfo.newGet = true;
				UserDB.instance.AddUserCharacterIllustBook(dropInfo.rewardValue);
			}
		}

		if (drops.Count == 5)
		{
			// 상자 갯수는 5개로 통일
			UserDB.instance.newGift = true;
			DropBoxOpenUI.OpenDropBoxUI(drops, itemInfo, Localization.instance.Get("RANDOM_PACKAGE_DROPBOX_COMMENT"), true, true);
		}
		else
		{
			CommonTools.LogError("ItemBuyResult, RANDOM_PACKAGE_ITEMS, invalid rewards count");
		}
	}

	/// <summary>
	/// Store purchase callback. A success with isSaleEvent, for a product in a sale event, shows
	/// the event-reward note and refreshes sale events when the box is confirmed. Every other
	/// outcome, success included, shows GetErrorString's text for the result.
	/// </summary>
	void OnBuyItemByCashResult(PurchaseManager.Result _result)
	{
		CommonTools.Log("OnBuyItemByCashResult result : " + _result.error);
		CommonTools.Log("OnBuyItemByCashResult result : " + _result.error);
		CommonTools.Log("OnBuyItemByCashResult isSaleEvent : " + _result.isSaleEvent);
		if(EventRewardMgr.IsSaleEvent(mSelectedProductID))
		{
			if(_result.error == PurchaseManager.Error.None && _result.isSaleEvent)
			{
				string msg = string.Format("{0}\n\n{1}",PurchaseManager.instance.GetErrorString(_result.error), Localization.instance.Get("EVENT_REWARD_DESC"));
				CommonTools.MessageBox(msg,UIPopupType.OK,UpdateSaleEvent);
				return;
			}
		}
		
		CommonTools.MessageBox(PurchaseManager.instance.GetErrorString(_result.error),UIPopupType.OK,null);
	}

	/// <summary>
	/// Only SUBMIT fetches sale-event info again. The reply is loaded in resetSaleEventResult.
	/// </summary>
	void UpdateSaleEvent(UIPopupState state)
	{
		if(state == UIPopupState.SUBMIT)
		{
			StartCoroutine(NetworkManager.instance.RequestGetSaleEventInfo(UserDB.instance.gsn, resetSaleEventResult));
		}
	}

	public void resetSaleEventResult(Dictionary<string, object> result, string error)
	{
		if(string.IsNullOrEmpty(error) == false)
		{
			return;
		}
		EventRewardMgr.LoadSaleEvent(result);
	}

	/// <summary>
	/// Does nothing if the account is already certified through Facebook. Otherwise it locks NGUI
	/// input and remembers the current certification type for restoring later. The lock is released
	/// in OnCertify on failure or in OnBindCertifiaction after the bind request.
	/// </summary>
	void ShowFaceBookLogin()
	{
		if (Singleton<AccountCertifier>.instance.accountCertType == AccountCertificationType.facebook
			&& Singleton<AccountCertifier>.instance.isCertified == true)
		{
			CommonTools.LogError("이미 Facebook에 로그인되어 있습니다.");
			return;
		}

		CommonTools.LockInputForNGUI();

		// save current cert type
		prevBindCertType = Singleton<AccountCertifier>.instance.accountCertType;
		bindCertType = AccountCertificationType.facebook;

		// certify
		Singleton<AccountCertifier>.instance.Run(bindCertType, OnCertify);
	}

	/// <summary>
	/// On failure, input is unlocked and the previous type restored. An error is shown unless the
	/// user declined, then the registration popup reopens. On success, only the facebook type sends
	/// a bind request with the certifier's account id and access token.
	/// </summary>
	void OnCertify()
	{
		if (Singleton<AccountCertifier>.instance.isCertified == false)
		{
			// 인증 실패
			CommonTools.UnlockInputForNGUI();

			// restore certification
			Singleton<AccountCertifier>.instance.Restore(prevBindCertType);

			if (Singleton<AccountCertifier>.instance.lastError != AccountCertifyError.DecliendByUser)
			{
				// show failed popup
				CommonTools.MessageBox(Localization.Localize("CERTIFICATION_ERROR_MSG"), UIPopupType.OK, null, transform);
			}

			ShowAccountRegisterPopup();
			return;
		}

		switch (bindCertType)
		{
		case AccountCertificationType.DeviceId:
			// impossible
			break;
		case AccountCertificationType.facebook:
			// request "RequestBindFacebookId" api
			StartCoroutine(NetworkManager.instance.RequestBindFacebookId(
				Singleton<AccountCertifier>.instance.AccountId,
				Singleton<AccountCertifier>.instance.AccessToken,
				OnBindCertifiaction));
			break;
		}
	}

	/// <summary>
	/// Input is unlocked first, whatever the outcome. On success, the certifier preferences are
	/// saved and the success popup leads back to the purchase confirmation. Errors must be numeric
	/// codes. Only the two codes listed show a message, and any other code shows nothing.
	/// </summary>
	void OnBindCertifiaction(Dictionary<string, object> result, string error)
	{
		// unlock for input already binded or other errors 
		CommonTools.UnlockInputForNGUI();

		if (string.IsNullOrEmpty(error))
		{
			// success
			UIPopup popup = CommonTools.MessageBox(
				Localization.Localize("BIND_CERTIFICATION_SUCCESS"),
				UIPopupType.OK, OnBindSuccessPopupResult, transform);
				Singleton<AccountCertifier>.instance.SavePerference();
		}
		else
		{
			int errIndex;
			if (int.TryParse(error, out errIndex) == false)
			{
				CommonTools.LogError("Error 숫자가 아니라니...");
				return;
			}

			switch ((ERRCODE)errIndex)
			{
			case ERRCODE.USER_HAS_ANOTHER_ACCOUNT:
				CommonTools.MessageBox(
					Localization.Localize("BIND_CERTIFICATION_ERROR_USER_HAS_ANOTHER_COUNT"),
					UIPopupType.OK, null, transform);
				break;

			case ERRCODE.ANOTHER_USER_HAS_ACCOUNT:
				UIPopup popup = CommonTools.MessageBox(
					Localization.Localize("BIND_CERTIFICATION_ERROR_ANOTHER_USER_HAS_ACCOUNT"),
					UIPopupType.YN, OnReLoginOrRevertBind, transform);
				popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.Localize("BIND_CERTIFACATION_RE_LOGIN"));
				popup.ChangeButtonName(UIPopupState.CANCEL, Localization.Localize("BIND_CERTIFACATION_CANCEL"));
				break;
			}
		}
	}

	/// <summary>
	/// SUBMIT relaunches so the user logs in with the other account. CANCEL restores the
	/// certification type saved in ShowFaceBookLogin.
	/// </summary>
	void OnReLoginOrRevertBind(UIPopupState state)
	{
		switch (state)
		{
		case UIPopupState.SUBMIT:
			// relogin 
			RelaunchScene.Go();
			break;

		case UIPopupState.CANCEL:
			Singleton<AccountCertifier>.instance.Restore(prevBindCertType);
			break;
		}
	}

	/// <summary>
	/// Any button on the bind-success popup returns to the purchase confirmation for the
	/// still-selected product.
	/// </summary>
	void OnBindSuccessPopupResult(UIPopupState state)
	{
		ShowBuyItemPopup();
	}


}
