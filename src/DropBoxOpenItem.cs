/*
 * Shows one reward card on a box-opening screen. Awake instantiates hidden money, item, weapon and
 * soul-stone slots and hooks the background click. UpdateRewardSlot records the gift and reveals
 * the slot that fits its type, or fills the character view. A background click opens a weapon or
 * character detail popup and moves it in front of the card. ClickComplete shows a name tooltip for
 * the other gift types, and SetBoxOpened hides the closed box image.
 */
using UnityEngine;

public class DropBoxOpenItem : MonoBehaviour 
{   
	public bool enableClickDetail{ get; set; }
	public bool isOpened{ get; set; }
	public DropBoxItem.DropBoxInfo info{ get; set; }
    // 획득한 보상을 등급에 따라 출력
    private EnterRewardSlotMoney moneySlot;
    private EnterRewardSlotItem itemSlot;
    private EnterRewardSlotWeapon weaponSlot;
    private EnterRewardSlotSoulStone soulStoneSlot;

    public GameObject characterSlot;
    public UIAnimationCharacter aniCharacter;
    public HeroRarityName heroRarityName;
    public UISprite getGradeMark;
    public ClassGrade classGrade;
    public UISprite classIcon;
    public GameObject luckyEffect;
    public GameObject characterSet;
    public GameObject remarks;

    private Vector3 gradeMarkScale;

	public DropBoxOpenCharacterEffect effect;
	public BoxCollider bgBoxCollider;

    private GiftType _gifttype;
    private int _giftvalue;
    private long _giftCharacterSrl;
    
    

    /// <summary>
    /// If a slot prefab fails to load, that slot field stays null.
    /// </summary>
    public void Awake()
    {
        GameObject moneySlotPrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot_Money") as GameObject;
        GameObject itemSlotPrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot_Item") as GameObject;
        GameObject weaponSlotPrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot_Weapon") as GameObject;
        GameObject soulStonePrefab = Resources.Load("Prefabs/UI/Events/EnterRewardSlot_SoulStone") as GameObject;

        if(moneySlotPrefab != null)
            moneySlot = CommonTools.AddChild( this.gameObject, moneySlotPrefab, false ).GetComponent<EnterRewardSlotMoney>();
        if(itemSlotPrefab != null)
            itemSlot = CommonTools.AddChild( this.gameObject, itemSlotPrefab, false ).GetComponent<EnterRewardSlotItem>();
        if(weaponSlotPrefab != null)
            weaponSlot = CommonTools.AddChild( this.gameObject, weaponSlotPrefab, false ).GetComponent<EnterRewardSlotWeapon>();
        if(soulStonePrefab != null)
            soulStoneSlot = CommonTools.AddChild( this.gameObject, soulStonePrefab, false ).GetComponent<EnterRewardSlotSoulStone>();
        
		// bgBoxCollider must be assigned in the inspector before Awake runs, because it is
		// dereferenced here without a check.
		UIEventListener.Get(bgBoxCollider.gameObject).onClick += OnBGClick;

        if(moneySlot != null)    moneySlot.gameObject.SetActive(false);
        if(itemSlot != null)    itemSlot.gameObject.SetActive(false);
        if(weaponSlot != null)    weaponSlot.gameObject.SetActive(false);
        if(characterSlot != null)    characterSlot.SetActive(false);
        if(soulStoneSlot != null)    soulStoneSlot.gameObject.SetActive(false);
        

		enableClickDetail = true;
		isOpened = false;
    }
    
    // giftType, giftValue, giftCount<number or grade>
    public void UpdateRewardSlot(GiftType giftType, int giftValue, int giftCount = 1,long characterSrl=-1)
    {
        // The stored values are read later by OnBGClick and ClickComplete.
        _gifttype = giftType;
        _giftvalue = giftValue;
        _giftCharacterSrl = characterSrl;
            
        switch(_gifttype)
        {
        // All currency-like gifts use the money slot with the value only. giftCount is ignored for
        // these types.
        case GiftType.SILVER:
        case GiftType.CRYSTAL:
        case GiftType.SUMMON_STONE:
        case GiftType.HONOR_POINT:
        case GiftType.STRENGTH_STONE:
        case GiftType.AP_RECOVERY:
        case GiftType.PVP_AP_RECOVERY:
        case GiftType.RESURRECTION_STONE:
        case GiftType.SOUL_DUNGEON_TICKET:
        case GiftType.ARENA_POINT:
            moneySlot.gameObject.SetActive(true);
            moneySlot.UpdateRewardSlot(giftType, giftValue);
            break;
        case GiftType.ITEM:
            GameDB.ItemInfo itemInfo = GameDB.instance.GetItemInfo(giftValue);
            // Soul-stone items show the soul-stone slot, using param1 and the shop product's
            // gauge. Countable items pass giftCount. Every other item is shown by its id alone.
            if (itemInfo.item_type == (int)ITEMTYPE.SOULSTONE)
            {
                GameDB.ItemShopProductInfo shopInfo = GameDB.instance.GetItemShopProductInfoByItemid(itemInfo.item_id);
                soulStoneSlot.gameObject.SetActive(true);
                soulStoneSlot.UpdateRewardSlot(itemInfo.param1, shopInfo.guage);
            }
            else if(itemInfo.item_type == ItemType.COUNTABLE_ITEM)
            {
                itemSlot.gameObject.SetActive(true);
                itemSlot.UpdateRewardSlot_CountableItem(itemInfo.item_id, giftCount);
            }
            else
            {
				itemSlot.gameObject.SetActive(true);
                itemSlot.UpdateRewardSlot(giftValue);
            }
            break;
        case GiftType.CHARACTER:
            characterSlot.SetActive(true);
            this.characterSlotSet(giftValue);
            break;
        case GiftType.WEAPON:
            weaponSlot.gameObject.SetActive(true);
            weaponSlot.UpdateRewardSlot(giftValue);
            break;
        // Gift types not listed here reveal no slot but are still recorded.
        case GiftType.SOULSTONE:
            soulStoneSlot.gameObject.SetActive(true);
            soulStoneSlot.UpdateRewardSlot(giftValue, giftCount );
            break;
        }        
    }
    public void OnBGClick(GameObject sender)
    {
        // Clicks are ignored while enableClickDetail is false.
        if(!enableClickDetail)
            return;

        // The popup is parented under the camera of the first registered UIRoot.
        UIRoot root = UIRoot.list[0];
        Camera cam = root.GetComponentInChildren<Camera>();

        if(_gifttype == GiftType.WEAPON)
        {
            GameObject infoWindow = CommonTools.AddChild(cam.gameObject, Resources.Load("Prefabs/UI/Weapon/WeaponDetailInfoPanel") as GameObject, true);
            if (infoWindow != null)
            {
                // The popup is set to z -110 before FixPopupPos, so it only needs adjusting when
                // that still leaves it behind this card.
                infoWindow.transform.localPosition = new Vector3(infoWindow.transform.localPosition.x, infoWindow.transform.localPosition.y, -110f);
				FixPopupPos(infoWindow.transform);
                infoWindow.GetComponent<WeaponDetailInfoPanel>().UpdateInfo(_giftvalue, 0);
                infoWindow.GetComponent<UIPanel>().Refresh();
            }
        }
        else if (_gifttype == GiftType.CHARACTER)
        {
            // Show Character Profile
            if(_giftCharacterSrl > 0 )
            {
                CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(_giftCharacterSrl),false );
                CharacterInfoUI infoUI = FindObjectOfType<CharacterInfoUI>() as CharacterInfoUI;
                if(infoUI != null)
                {
                    infoUI.transform.localPosition = new Vector3( infoUI.transform.localPosition.x, infoUI.transform.localPosition.y, -120f);
                    FixPopupPos(infoUI.transform);
                }
            }
            else
            {
				GameObject obj = CharacterInfoUI.Show(_giftvalue, 0);
				obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, -120f);
				FixPopupPos(obj.transform);
            }
        }
    }

	/// <summary>
	/// Runs only when the popup's world z is greater than this card's. The popup is first moved to
	/// the card's world z, then lowered 20 more units in local z. For example, a card at z 0 and a
	/// popup at z 5 leaves the popup at world z 0, then 20 local units lower.
	/// </summary>
	private void FixPopupPos(Transform popup){
		Vector3 popupPos = popup.transform.position;
		if(popupPos.z > this.transform.position.z){
			Vector3 fixedPos = popup.transform.position;
			fixedPos.z = this.transform.position.z;
			popup.transform.position = fixedPos;
			
			Vector3 fixedLocalPos = popup.transform.localPosition;
			fixedLocalPos.z -= 20;
			popup.transform.localPosition = fixedLocalPos;
		}
	}

    /// <summary>
    /// Skipped for characters and weapons, which already open a popup. The tooltip sits at the
    /// lowest z among this object and its descendants. Its width is 17 per character, so a
    /// 10-character name gets a width of 170.
    /// </summary>
    public void ClickComplete()
    {
        if(bgBoxCollider != null)
        {
            if(_gifttype != GiftType.CHARACTER && _gifttype != GiftType.WEAPON)
            {
                string message = GameDB.instance.GetGiftName(_gifttype, _giftvalue);

                Vector3 pos = transform.position;
                foreach(Transform child in transform.GetComponentsInChildren<Transform>())
                {
                    if(pos.z > child.position.z)
                        pos.z = child.position.z;
                }

                ToolTipMessage.SetMessage( message, pos, UIWidget.Pivot.Center, message.Length * 17, false );
            }            
        }        
    }
    #region Character Set
    public void characterSlotSet(int characterId)
    {
        GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(characterId);
        characterSet.SetActive(true);
        remarks.SetActive(true);
        if(characterInfo != null)
        {
            heroRarityName.SetHeroRarityUI(characterInfo.characterID);
            aniCharacter.SetCharacter(characterInfo.characterID, 0, 0.55f);
            classGrade.UpdateGrade( characterInfo.grade );
            // The scale is read right after MakePixelPerfect, so the tween below ends at the
            // pixel-perfect size.
            getGradeMark.spriteName = CharacterHelper.GetGradeMark( characterInfo.grade, false );
            getGradeMark.MakePixelPerfect();
            gradeMarkScale = getGradeMark.transform.localScale;
            classIcon.spriteName = characterInfo.GetClassIcon( false );
            effect.visible = true;
            effect.InitWithGrade( characterInfo.grade );
            // At grade 2 and above the mark shrinks from 5 times to normal size. For lower grades,
            // the mark keeps whatever active state it already had.
            if( characterInfo.grade >= 2 ) {
                TweenScale ts = getGradeMark.GetComponent<TweenScale>();
                ts.from = gradeMarkScale*5f;
                ts.to = gradeMarkScale;
                getGradeMark.gameObject.SetActive( true );
                ts.Reset();
                ts.Play( true );
            }
        }
        else
        {
            // With no character info found, the visuals are hidden, but characterSet and remarks
            // stay active.
            heroRarityName.SetHeroRarityUI((GameDB.CharacterInfo)null);
            getGradeMark.gameObject.SetActive(false);
            classGrade.gameObject.SetActive(false);
            aniCharacter.gameObject.SetActive(false);
            effect.visible = false;
        }
    }
    #endregion    
    
    /// <summary>
    /// Requires a direct child named BoxImage. It hides that child and marks the card as opened.
    /// </summary>
    public void SetBoxOpened()
    {
		transform.Find("BoxImage").gameObject.SetActive(false);
		isOpened = true;
		effect.CloseNormalEffect();
    } 
}
