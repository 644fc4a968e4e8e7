/*
 * Shows one weapon set as a list row: its name, a class icon taken from the attack weapon, its
 * grade, and a tint on each piece sprite that marks whether that piece is available. UpdateInfo
 * stores the set, the panel and the serial, then calls InitWeaponSprite, which checks either
 * inventory counts or the given character's equipped slots. A click through OnSetInfo asks the
 * detail panel to show the set and asks the parent list view to move the selection frame here.
 */
using UnityEngine;

public class WeaponSetInfoItem : MonoBehaviour
{
	public UILabel setName = null;
	public UISprite classIcon = null;
	public ClassGrade classGrade = null;
	public UISprite weaponAttack = null;
	public UISprite weaponDefense = null;
	public UISprite weaponAccessory = null;
	public UISprite weaponRuneStone = null;
	public GameObject selectFrame = null;

	public GameDB.WeaponSetInfo setInfo;
	
	private WeaponSetDetailInfoPanel mainPanel;

	protected long mCharacterSerial = 0;			// 케릭터 시리얼

	public enum WEAPON_SET_INFO_TYPE
	{
		UserInventory = 0,
		CharacterEquip = 1,
	}

	public void UpdateInfo(GameDB.WeaponSetInfo info, WeaponSetDetailInfoPanel mainPanel, WEAPON_SET_INFO_TYPE infoType, long characterSerial = 0 )
	{
		this.setInfo = info;
		this.mainPanel = mainPanel;
		this.mCharacterSerial = characterSerial;

		// Name
		this.setName.text = info.name;

		// icon
		GameDB.WeaponInfo attackWeaponInfo = GameDB.instance.GetWeaponInfo(info.attack_weapon_id);
		
		classIcon.spriteName = WeaponHelper.GetClassIcon(attackWeaponInfo.class_type);
		classGrade.UpdateGrade(info.grade);

		// 셋트 유무 체크
		InitWeaponSprite( infoType, info, characterSerial );
	}

	/// <summary>
	/// Does nothing until UpdateInfo has set a panel; the parent object must carry a
	/// WeaponSetListView, which releases the previous item's frame before selecting this one.
	/// </summary>
	void OnSetInfo()
	{
		if (null != mainPanel)
		{
			mainPanel.UpdateSetInfo(setInfo.id);
			transform.parent.GetComponent<WeaponSetListView>().SetSelectFrame(this);
		}
	}

	public void Select()
	{
		if (null != selectFrame)
		{
			selectFrame.SetActive(true);
		}
	}

	public void Release()
	{
		if (null != selectFrame)
		{
			selectFrame.SetActive(false);
		}
	}

	protected void InitWeaponSprite( WEAPON_SET_INFO_TYPE type, GameDB.WeaponSetInfo info, long characterSerial )
	{
		if (info == null)
		{
			return;
		}

		Color32 AvailableColor	= new Color32( 230, 213, 183, 255 );
		Color32 NotAvailableColor = new Color32( 101, 67, 49, 255);

		if( type == WEAPON_SET_INFO_TYPE.UserInventory )
		{
			// In inventory mode a piece gets the dark color when the user holds zero or fewer of
			// that weapon; the rune stone sprite is not touched in either mode.
			weaponAttack.color		= UserDB.instance.GetWeaponCount( info.attack_weapon_id	  ) <= 0 ? NotAvailableColor : AvailableColor;
			weaponDefense.color		= UserDB.instance.GetWeaponCount( info.defense_weapon_id  ) <= 0 ? NotAvailableColor : AvailableColor;
			weaponAccessory.color	= UserDB.instance.GetWeaponCount( info.accessory_weapon_id) <= 0 ? NotAvailableColor : AvailableColor;
		}
		else if( type == WEAPON_SET_INFO_TYPE.CharacterEquip )
		{
			// With no character serial all three sprites keep whatever colors they had before.
			if( characterSerial == 0 )		return;

			UserDB.WeaponSlot weaponSlot = UserDB.instance.GetUserOwnedCharacter(characterSerial).weaponSlot;

			UserDB.WeaponSlotData attackSlotdata = weaponSlot.GetEquipWeaponData(WeaponSlotType.Attack);
			if (attackSlotdata == null)
			{
				weaponAttack.color = NotAvailableColor;
			}
			else
			{
				int weaponID		= attackSlotdata.weaponInfo.weapon_id;

				// A piece is lit only if its slot holds a nonzero weapon ID equal to the set's,
				// e.g. set attack 1001 with 1002 equipped gives the dark color.
				weaponAttack.color	= ( weaponID == 0 || info.attack_weapon_id != weaponID ) ? NotAvailableColor : AvailableColor;
			}

			
			UserDB.WeaponSlotData defenceSlotdata = weaponSlot.GetEquipWeaponData(WeaponSlotType.Defense);
			if (defenceSlotdata == null)
			{
				weaponDefense.color = NotAvailableColor;
			}
			else
			{
				int weaponID		= defenceSlotdata.weaponInfo.weapon_id;

				weaponDefense.color	= ( weaponID == 0 || info.defense_weapon_id != weaponID ) ? NotAvailableColor : AvailableColor;
			}
			
			UserDB.WeaponSlotData accessorySlotdata = weaponSlot.GetEquipWeaponData(WeaponSlotType.Accessory);
			if (accessorySlotdata == null)
			{
				weaponAccessory.color = NotAvailableColor;
			}
			else
			{
				int weaponID		  = accessorySlotdata.weaponInfo.weapon_id;
				weaponAccessory.color	= ( weaponID == 0 || info.accessory_weapon_id != weaponID ) ? NotAvailableColor : AvailableColor;
			}
		}
	}	
}
