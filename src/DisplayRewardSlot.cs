/*
 * Shows one reward in a slot by switching between four child views: money-like gifts, characters,
 * weapons and soulstones. Awake creates all four from prefabs and hides them; UpdateRewardSlot
 * stores the gift and shows the matching view; Reset hides them all again. A click on the
 * background shows a tooltip with the gift name, or opens a detail window for weapons and
 * characters.
 */
using UnityEngine;

public class DisplayRewardSlot : MonoBehaviour 
{
	public GameObject weaponSlotPrefab;
	public GameObject characterSlotPrefab;
	public GameObject moneySlotPrefab;
	public GameObject soulstoneSlotPrefab;

	private EnterRewardSlotWeapon weaponSlot;
	private EnterRewardSlotCharacter characterSlot;	
	private EnterRewardSlotMoney moneySlot;
	private EnterRewardSlotSoulStone soulstoneSlot;
	private GiftType _gifttype;
	private int _giftvalue;

	public void Awake()
	{
		moneySlot = CommonTools.AddChild(this.gameObject, moneySlotPrefab, true).GetComponent<EnterRewardSlotMoney>();
		weaponSlot = CommonTools.AddChild(this.gameObject, weaponSlotPrefab, true).GetComponent<EnterRewardSlotWeapon>();
		characterSlot = CommonTools.AddChild(this.gameObject, characterSlotPrefab, true).GetComponent<EnterRewardSlotCharacter>();
		soulstoneSlot = CommonTools.AddChild(this.gameObject, soulstoneSlotPrefab, true).GetComponent<EnterRewardSlotSoulStone>();
		
		soulstoneSlot.transform.localScale = new Vector3(soulstoneSlot.transform.localScale.x * 0.79f, soulstoneSlot.transform.localScale.y * 0.79f, soulstoneSlot.transform.localScale.z);
		
		// In the PvE scene the soulstone label sits at z -10 instead of -9.
		if (Application.loadedLevelName == "PvE")
        {
			soulstoneSlot.transform.FindChild("Label").localPosition = new Vector3(37, -20, -10);
		}
		else
		{
			soulstoneSlot.transform.FindChild("Label").localPosition = new Vector3(37, -20, -9);			
		}
			
		moneySlot.gameObject.SetActive(false);
		weaponSlot.gameObject.SetActive(false);
		characterSlot.gameObject.SetActive(false);
		soulstoneSlot.gameObject.SetActive(false);
	}
	
	public void UpdateRewardSlot(int type, int giftValue, int count=1)
	{
		_gifttype = (GiftType) type;
		_giftvalue = giftValue;
		
		// Only the matching view is switched on and the others stay as they were, so reusing the
		// slot needs Reset first. Types not listed here show nothing but are still stored for
		// ClickBg.
		switch(type)
		{
		case (int)GiftType.CRYSTAL:
		case (int)GiftType.SILVER:
		case (int)GiftType.HONOR_POINT:
		case (int)GiftType.GUILD_POINT:
		case (int)GiftType.SUMMON_STONE:
			moneySlot.gameObject.SetActive(true);
			moneySlot.UpdateRewardSlot( (GiftType)type, giftValue, false, 0);
			moneySlot.uiLabel.enabled = false;
			break;
		case (int)GiftType.CHARACTER:
			characterSlot.gameObject.SetActive(true);
			characterSlot.UpdateRewardSlot(giftValue, false, 0);
			break;
		case (int)GiftType.WEAPON:
			weaponSlot.gameObject.SetActive(true);
			weaponSlot.UpdateRewardSlot(giftValue, false, 0);
			break;
		case (int)GiftType.SOULSTONE:
			soulstoneSlot.gameObject.SetActive(true);
			// Only soulstones use count.
			soulstoneSlot.UpdateRewardSlot(giftValue, count, 0);
			break;
		}

		return;
	}

	public void Reset()
	{
		moneySlot.gameObject.SetActive(false);
		weaponSlot.gameObject.SetActive(false);
		characterSlot.gameObject.SetActive(false);
		soulstoneSlot.gameObject.SetActive(false);
		// Undoes the 0.8 scale set by ResizeEventDungeonReward.
		weaponSlot.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
	}

	public void ResizeEventDungeonReward()
	{
		weaponSlot.gameObject.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
	}

	public void ClickBg()
	{
		string messageText;
		if (_gifttype != GiftType.CHARACTER && _gifttype != GiftType.WEAPON)
		{
			messageText = GameDB.instance.GetGiftName(_gifttype, _giftvalue);
			// The tooltip width grows with the name: a 10-character name gives a width of 170.
			ToolTipMessage.SetMessage(messageText, transform.position, UIWidget.Pivot.Center, messageText.Length * 17, false);
		}
	
		// The first UI root's camera becomes the parent of the weapon panel.
		UIRoot top = UIRoot.list[0] as UIRoot;
		Camera cam = top.GetComponentInChildren<Camera>();

		GameObject addChild;
		
		if(_gifttype == GiftType.WEAPON)
		{
			addChild = CommonTools.AddChild(cam.gameObject, Resources.Load("Prefabs/UI/Weapon/WeaponDetailInfoPanel") as GameObject, true);
			if(addChild != null)
			{
				// The detail windows are moved to fixed depths: z -105 for weapons and -120 for
				// characters.
				addChild.transform.localPosition = new Vector3(addChild.transform.localPosition.x, addChild.transform.localPosition.y, -105);
				
				addChild.GetComponent<WeaponDetailInfoPanel>().UpdateInfo(_giftvalue, 0);
				
				addChild.GetComponent<UIPanel>().Refresh();
			}
		}
		else if(_gifttype == GiftType.CHARACTER)
		{
			addChild = CharacterInfoUI.Show(_giftvalue, 0, 1);
			addChild.transform.localPosition = new Vector3(addChild.transform.localPosition.x, addChild.transform.localPosition.y, -120);
		}
	}
}
