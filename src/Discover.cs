/*
 * Fills a popup that describes a gift and the places it can be found. UpdateInfo fills the header
 * only for weapons, has discoverview build the source list, and toggles the weapon or character
 * slot by type. List entries receive CloseDiscover, which runs the caller's delegate and then
 * destroys the popup.
 */
using UnityEngine;

public class Discover : MonoBehaviour
{
	public UILabel infoLabel;
	public UISprite gradeStar;
	public DiscoverItemView discoverview;
	public WeaponSlot weaponSlot;
	public UnitDisplaySlot unitDisplaySlot;
	public GameObject whereList;

	/// <summary>
	/// Replaced on every UpdateInfo call and may stay null.
	/// </summary>
	protected CloseDelegate closeDelegate = null;

	public delegate void CloseDelegate();

	void Start ()
	{
	
	}

	virtual public void UpdateInfo(GiftType type, int value, int grade, CloseDelegate _closedel = null)
	{
		closeDelegate = _closedel;

		switch(type)
		{
		case GiftType.ITEM:
			break;

		case GiftType.SILVER:
		case GiftType.CRYSTAL:
		case GiftType.SUMMON_STONE:
		case GiftType.HONOR_POINT:
		case GiftType.STRENGTH_STONE:
		case GiftType.ARENA_POINT:
			break;
		
		case GiftType.WEAPON:
			GameDB.WeaponInfo weaponInfo = GameDB.instance.GetWeaponInfo(value);
			if(weaponSlot != null)
				weaponSlot.UpdateSlot(weaponInfo.weapon_id, weaponInfo.slot_weapon_strength_condition);
			infoLabel.text = GetInfoText(weaponInfo.name, GetWeaponInfo(weaponInfo));
			gradeStar.spriteName = "Icon_Star_" + grade.ToString();
			gradeStar.MakePixelPerfect();
			// Scaling after MakePixelPerfect keeps 60 percent of the native size. Grade 3, for
			// example, selects "Icon_Star_3".
			gradeStar.transform.localScale *= 0.6f;
			break;

        case GiftType.AP_RECOVERY:
            break;
			
		case GiftType.CHARACTER:
			break;
		}
		
		int count = discoverview.UpdateDiscoverItemList((int)type, value);
		
		UIDraggablePanel drag = whereList.GetComponent<UIDraggablePanel>();
		// Dragging stays on with three or more entries. With two or fewer, disableDragIfFits is
		// set true.
		drag.disableDragIfFits = count > 2 ? false : true;

		discoverview.SetCloseDelegate(CloseDiscover);

		// Weapon UI일 경우는 무기슬롯을 설정
		if(type == GiftType.WEAPON)
		{
			weaponSlot.gameObject.SetActive(true);
			unitDisplaySlot.gameObject.SetActive(false);
		}
		else if(type == GiftType.CHARACTER)
		{
			weaponSlot.gameObject.SetActive(false);
			unitDisplaySlot.gameObject.SetActive(true);
			unitDisplaySlot.SetCharacterID(value, UnitDisplaySlot.Option.Init);
		}
		else
		{
			weaponSlot.gameObject.SetActive(false);
			unitDisplaySlot.gameObject.SetActive(false);
		}
	}

	protected string GetInfoText(string name, string desc)
	{
		// NGUI colour tags wrap the name and the description, with a blank line between them.
		return string.Format("[5A3E2F]{0}[-]\n\n[C86E41]{1}[-]", name, desc);
	}

	/// <summary>
	/// Positive values get a plus sign: 5 gives "+5", while -3 gives "-3" and 0 gives "0". With a
	/// description, a zero stat is replaced by the description alone; otherwise the description
	/// goes on a new line after the stat text.
	/// </summary>
	protected string GetWeaponInfo(GameDB.WeaponInfo info)
	{
		int value = info.stat_value;
		string str = string.Empty;
		if(value > 0)
			str = "+" + value.ToString();
		else
			str = value.ToString();

		string add = string.Format("{0} {1}", CharacterHelper.GetStatString((eStatType)info.stat_type), str);

		if(!string.IsNullOrEmpty(info.desc))
		{
			if(value == 0)
				add = info.desc;
			else
				add = string.Format("{0}\n{1}", add, info.desc);
		}

		return add;
	}

	protected void CloseDiscover()
	{
		// The caller's callback runs first, then Destroy removes the whole popup object.
		if(closeDelegate != null)
			closeDelegate();
		Destroy(gameObject);
	}
}
