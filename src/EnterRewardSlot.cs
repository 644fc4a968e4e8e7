/*
 * Shows one reward of any gift kind by building one child slot per kind and showing only the slot
 * that matches. Awake creates the slot prefabs under this object and hides them. UpdateRewardSlot
 * records the gift type and value, turns on the matching slot, passes the data to it and sets the
 * optional ribbon. The background-click handler, HideLabel and ClickComplete all act on the last
 * gift passed to UpdateRewardSlot.
 */
using UnityEngine;

public class EnterRewardSlot : MonoBehaviour
{
	public GameObject moneySlotPrefab = null;
	public GameObject itemSlotPrefab = null;
	public GameObject weaponSlotPrefab = null;
	public GameObject characterSlotPrefab = null;
    public GameObject badgeSlotPrefab = null;
    public GameObject soulstoneSlotPrefab = null;

	public EventRewardRibbon rewardRibbon;
	
	/// <summary>
	/// Handles to the created children. The badge and soul-stone handles stay null when their
	/// prefab is not assigned.
	/// </summary>
	EnterRewardSlotMoney moneySlot;
	EnterRewardSlotItem itemSlot;
	EnterRewardSlotWeapon weaponSlot;
	EnterRewardSlotCharacter characterSlot;
    EnterRewardSlotBadge badgeSlot;
    EnterRewardSlotSoulStone soulStoneSlot;
	public BoxCollider bgBoxCollider;

	/// <summary>
	/// The last gift passed to UpdateRewardSlot. The click, label and tooltip handlers read it.
	/// </summary>
	private GiftType _gifttype;
	private int _giftvalue;
	
	/// <summary>
	/// When false, OnBGClick returns without opening a detail panel. Awake sets it to true.
	/// </summary>
	public bool enableClickDetail { get; set; }
	
	
	/// <summary>
	/// Builds every slot child before any update can run. The money, item, weapon and character
	/// prefabs are used with no null check; the badge and soul-stone prefabs are optional.
	/// </summary>
	public void Awake ()
	{
		moneySlot		= CommonTools.AddChild(this.gameObject, moneySlotPrefab).GetComponent<EnterRewardSlotMoney>();
		itemSlot		= CommonTools.AddChild(this.gameObject, itemSlotPrefab).GetComponent<EnterRewardSlotItem>();
		weaponSlot		= CommonTools.AddChild(this.gameObject, weaponSlotPrefab).GetComponent<EnterRewardSlotWeapon>();
		characterSlot	= CommonTools.AddChild(this.gameObject, characterSlotPrefab).GetComponent<EnterRewardSlotCharacter>();

        if (badgeSlotPrefab != null) badgeSlot = CommonTools.AddChild(this.gameObject, badgeSlotPrefab).GetComponent<EnterRewardSlotBadge>();
        if (soulstoneSlotPrefab != null) soulStoneSlot = CommonTools.AddChild(this.gameObject, soulstoneSlotPrefab).GetComponent<EnterRewardSlotSoulStone>();
		
		// Clicks on the background collider go to OnBGClick for as long as this component lives.
		UIEventListener.Get(this.bgBoxCollider.gameObject).onClick += OnBGClick;
		
		// All slots start hidden, so only the slot chosen by UpdateRewardSlot becomes visible.
		moneySlot.gameObject.SetActive(false);
		itemSlot.gameObject.SetActive(false);
		weaponSlot.gameObject.SetActive(false);
		characterSlot.gameObject.SetActive(false);
        if (badgeSlot != null) badgeSlot.gameObject.SetActive(false);
        if (soulStoneSlot != null) soulStoneSlot.gameObject.SetActive(false);


        if (rewardRibbon != null) rewardRibbon.gameObject.SetActive(false);


        enableClickDetail = true;
	}
	
	
	
	/// <summary>
	/// Turns on one slot without hiding the others, so reusing this component for a different gift
	/// type leaves the earlier slot visible unless Reset runs first. giftCount reaches only the
	/// item_type 100 path and the SOULSTONE path. slotCount, isGet and effect reach only the
	/// ribbon.
	/// </summary>
	public void UpdateRewardSlot(GiftType giftType, int giftValue, int giftCount = 1, bool displayRibbon = false, int slotCount = 0, bool isGet = false, bool effect = false, bool isDailyQuest = false, int isItemShop = 0)
	{
        _gifttype = giftType;
		_giftvalue = giftValue;
        
        switch (_gifttype)
        {
        // All of these types share the money slot, which receives the type itself and decides what
        // to show.
        case GiftType.SILVER:
			case GiftType.CRYSTAL:
			case GiftType.SUMMON_STONE:
			case GiftType.HONOR_POINT:
        	case GiftType.STRENGTH_STONE:
        	case GiftType.AP_RECOVERY:
        	case GiftType.PVP_AP_RECOVERY:
        	case GiftType.RESURRECTION_STONE:
            case GiftType.SOUL_DUNGEON_TICKET:
			case GiftType.GUILD_POINT:
            case GiftType.ARENA_POINT:
                moneySlot.gameObject.SetActive(true);
                moneySlot.UpdateRewardSlot(giftType, giftValue, isDailyQuest, isItemShop);
                break;

        case GiftType.ITEM:
            {
                // Item gifts branch on the item's item_type: 16 goes to the soul-stone slot, 100
                // goes to the countable item view together with giftCount, and every other value
                // goes to the plain item view.
                GameDB.ItemInfo iteminfo = GameDB.instance.GetItemInfo(giftValue);
                if (iteminfo.item_type == 16)
                {
                    // The soul-stone slot gets the item's param1 and the gauge of the item-shop
                    // product that has the same item id.
                    GameDB.ItemShopProductInfo itemshopProduct = GameDB.instance.GetItemShopProductInfoByItemid(iteminfo.item_id);

                    soulStoneSlot.gameObject.SetActive(true);
                    soulStoneSlot.UpdateRewardSlot(iteminfo.param1, itemshopProduct.guage ,isItemShop);

                }
                else if(iteminfo.item_type == 100)
                {
                    itemSlot.gameObject.SetActive(true);
                    itemSlot.UpdateRewardSlot_CountableItem(iteminfo.item_id, giftCount, isDailyQuest, isItemShop);
                }
                else
                {
                    itemSlot.gameObject.SetActive(true);
                    itemSlot.UpdateRewardSlot(giftValue, isDailyQuest, isItemShop);
                }
                
                break;
            }
        case GiftType.CHARACTER:
                characterSlot.gameObject.SetActive(true);
                characterSlot.UpdateRewardSlot(giftValue, isDailyQuest, isItemShop);
                break;

        case GiftType.WEAPON:
                weaponSlot.gameObject.SetActive(true);
                weaponSlot.UpdateRewardSlot(giftValue, isDailyQuest,isItemShop);
                break;
        
        case GiftType.BADGE:
                badgeSlot.gameObject.SetActive(true);
                badgeSlot.UpdateRewardSlot(giftValue, isDailyQuest);
                break;
                
		        case GiftType.SOULSTONE:
		                soulStoneSlot.gameObject.SetActive(true);
		                soulStoneSlot.UpdateRewardSlot(giftValue, giftCount,isItemShop);
		                break;

        }



        // The ribbon is optional. When it exists, it is shown if displayRibbon is true and hidden
        // otherwise, so the state from an earlier update never carries over.
        if (displayRibbon == true)
        {
            if (rewardRibbon != null)
            {
                rewardRibbon.gameObject.SetActive(true);
                rewardRibbon.UpdateRewardRibbon(slotCount, isGet, effect);
            }
        }
        else
        {
            if (rewardRibbon != null) rewardRibbon.gameObject.SetActive(false);
        }
}
	
	
	
	/// <summary>
	/// Hides every slot and the ribbon, returning the component to its state after Awake. The
	/// stored gift type and value are left unchanged.
	/// </summary>
	public void Reset()
	{
		moneySlot.gameObject.SetActive(false);
		itemSlot.gameObject.SetActive(false);
		weaponSlot.gameObject.SetActive(false);
		characterSlot.gameObject.SetActive(false);

		if (rewardRibbon != null) rewardRibbon.gameObject.SetActive(false);
        
        if (badgeSlot != null) badgeSlot.gameObject.SetActive(false);
        if (soulStoneSlot != null) soulStoneSlot.gameObject.SetActive(false);
	}
	
	
	
	/// <summary>
	/// Only weapon and character gifts open a detail view; every other type returns with no effect.
	/// </summary>
	public void OnBGClick(GameObject sender)
	{
		if (enableClickDetail == false) return;
		
		// The detail panel is parented to the camera under the first registered UIRoot.
		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();
		
		if (_gifttype == GiftType.WEAPON)
		{
			GameObject detailInfoPanel = CommonTools.AddChild(cam.gameObject, Resources.Load("Prefabs/UI/Weapon/WeaponDetailInfoPanel") as GameObject);
			if (detailInfoPanel != null)
			{
	            detailInfoPanel.transform.localPosition = new Vector3(detailInfoPanel.transform.localPosition.x, detailInfoPanel.transform.localPosition.y, -204);
				detailInfoPanel.GetComponent<WeaponDetailInfoPanel>().UpdateInfo(_giftvalue, 0);
				detailInfoPanel.GetComponent<UIPanel>().Refresh();
			}
                
		}
		else if (_gifttype == GiftType.CHARACTER)
		{
			GameObject panel = CharacterInfoUI.Show(_giftvalue, 0, 1, false);
            panel.transform.localPosition = new Vector3(panel.transform.localPosition.x, panel.transform.localPosition.y, -120);
                 
		}
		else
		{
			return;
		}
		

	}

	/// <summary>
	/// Hides the children named Label and LabelBG on the item, character or weapon slot. Currency
	/// gifts and any unlisted type leave everything unchanged.
	/// </summary>
	public void HideLabel()
	{
		switch (_gifttype)
		{
			case GiftType.SILVER:
			case GiftType.CRYSTAL:
			case GiftType.SUMMON_STONE:
			case GiftType.HONOR_POINT:
			case GiftType.STRENGTH_STONE:
			case GiftType.AP_RECOVERY:
			case GiftType.PVP_AP_RECOVERY:
			case GiftType.RESURRECTION_STONE:
			case GiftType.SOUL_DUNGEON_TICKET:
			case GiftType.GUILD_POINT:
            case GiftType.ARENA_POINT:
				break;
				
			case GiftType.ITEM:
				itemSlot.transform.FindChild("Label").gameObject.SetActive(false);
                itemSlot.transform.FindChild("LabelBG").gameObject.SetActive(false);
				break;
				
				
			case GiftType.CHARACTER:
				characterSlot.transform.FindChild("Label").gameObject.SetActive(false);
                characterSlot.transform.FindChild("LabelBG").gameObject.SetActive(false);
				break;
				
			case GiftType.WEAPON:
                weaponSlot.transform.FindChild("Label").gameObject.SetActive(false);
                weaponSlot.transform.FindChild("LabelBG").gameObject.SetActive(false);
				break;		
		}
	}

	/// <summary>
	/// Shows a tooltip with the gift name at the ribbon's position. This happens only when both the
	/// ribbon and the background collider exist and the gift is neither a character nor a weapon;
	/// OnBGClick handles those two types instead.
	/// </summary>
	public void ClickComplete()
	{
		if( rewardRibbon && bgBoxCollider != null )
		{
			if( _gifttype != GiftType.CHARACTER && _gifttype != GiftType.WEAPON )
			{
				string giftname = GameDB.instance.GetGiftName(_gifttype, _giftvalue );
				// The tooltip width grows with the name length: a 10-character name gives 10 * 17
				// = 170.
				ToolTipMessage.SetMessage(giftname, rewardRibbon.transform.position,  UIWidget.Pivot.Center, giftname.Length* 17 ); 
			}
		}
	}
}
