/*
 * Shows one weapon set: its attack, defense and accessory pieces with names, slots and a class
 * icon, the set's stat bonus text and, for sets tied to a character, an extra exclusive skill.
 * UpdateInfo chooses the set ID, fills the set list and then the details. The click handlers open
 * a discovery popup for one piece of the set last shown by UpdateSetInfo.
 */
using UnityEngine;

public class WeaponSetDetailInfoPanel : MonoBehaviour
{
	public UISprite classIcon;
	public UILabel setDescLabel;
	public UILabel exclusiveSetLabel;
	
	public UILabel attackName;
	public UILabel defenseName;
	public UILabel accessoryName;
	
	public WeaponSlot attackSlot;
	public WeaponSlot defenseSlot;
	public WeaponSlot accessorySlot;

	public GameObject objSetEffect;
	public UILabel setStatDescLabel;
	
	public GameObject objExclusiveSetAddSkill;
	public SkillInfoItem exclusiveSetSkill;
	public UILabel exclusiveSetNameLabel;
	
	public WeaponSetListView list;
	
	/// <summary>
	/// The set shown most recently. The click handlers read it, so they need a successful
	/// UpdateSetInfo first.
	/// </summary>
	private GameDB.WeaponSetInfo setInfo;
	
	public void UpdateInfo( string set_id )
	{
		// A null, empty or "0" ID falls back to the first set ID from GameDB.
		if( string.IsNullOrEmpty(set_id) || set_id == "0" )
		{
			set_id = GameDB.instance.GetWeaponSetFirstId();
		}
		list.UpdateWeaponList(set_id, this);
		UpdateSetInfo(set_id);
	}
	
	public void UpdateSetInfo(string set_id)
	{
		GameDB.WeaponSetInfo setInfo = GameDB.instance.GetWeaponSetInfo(set_id);
		// An unknown ID changes nothing: the labels, the slots and the stored setInfo keep showing
		// the previous set.
		if (setInfo != null)
		{
			this.setInfo = setInfo;
			GameDB.WeaponInfo attack_weapon_id = GameDB.instance.GetWeaponInfo(setInfo.attack_weapon_id);
			// The class icon comes from the attack piece's class type.
			classIcon.spriteName = WeaponHelper.GetClassIcon(attack_weapon_id.class_type);
			setDescLabel.text = setInfo.name;
			attackName.text = GameDB.instance.GetWeaponInfo(setInfo.attack_weapon_id).name;
			defenseName.text = GameDB.instance.GetWeaponInfo(setInfo.defense_weapon_id).name;
			accessoryName.text = GameDB.instance.GetWeaponInfo(setInfo.accessory_weapon_id).name;
			
			// Slot widgets are optional: a missing one is skipped, while its name label is still
			// filled.
			if( null != attackSlot )
			{
				attackSlot.UpdateSlot(setInfo.attack_weapon_id, 0);
			}
			if( null != defenseSlot )
			{
				defenseSlot.UpdateSlot(setInfo.defense_weapon_id, 0);
			}
			if( null != accessorySlot )
			{
				accessorySlot.UpdateSlot(setInfo.accessory_weapon_id, 0);
			}
			
			setStatDescLabel.text = SkillHelper.GetWeaponSetStat(setInfo);
			
			// 전용무기 세팅 효과
			if(setInfo.set_character_original_id > 0)
			{
				// A positive set_character_original_id marks an exclusive set. The skill row and
				// label appear, and the title becomes the localised heading followed by the
				// character's name in brackets. Otherwise the skill row is hidden and only the
				// plain heading is shown.
				objExclusiveSetAddSkill.SetActive(true);
				exclusiveSetSkill.SetSkillInfo(GameDB.instance.GetSkillInfo(setInfo.set_character_skill_id), 0, false);
				exclusiveSetLabel.gameObject.SetActive(true);
				
				GameDB.CharacterInfo exclusiveCharacterInfo = GameDB.instance.GetCharacterInfo(setInfo.set_character_id);
				exclusiveSetNameLabel.text = string.Format( "{0} ({1})", Localization.instance.Get("EXCLUSIVE_SET_EFFECT"), exclusiveCharacterInfo.name );
			} 
			else
			{
				objExclusiveSetAddSkill.SetActive(false);
				exclusiveSetLabel.gameObject.SetActive(false);
				exclusiveSetNameLabel.text = Localization.instance.Get("EXCLUSIVE_SET_EFFECT");
			}
		}
	}
	
	private void OnAttackClick()
	{
		// The three click handlers differ only in which piece ID they read from setInfo. Each
		// opens a DiscoverPanel as a child of this panel, moves it to z −15 and fills it for that
		// weapon with gift type WEAPON.
		GameDB.WeaponInfo clickWeaponInfo = GameDB.instance.GetWeaponInfo(setInfo.attack_weapon_id);
		
		GameObject obj = CommonTools.AddChild( this.gameObject, (GameObject)Resources.Load("Prefabs/UI/DiscoverPanel"), true );
		obj.transform.localPosition = new Vector3( obj.transform.localPosition.x, obj.transform.localPosition.y, -15.0f );
		Discover discover					= obj.GetComponent<Discover>();
		discover.UpdateInfo( GiftType.WEAPON, clickWeaponInfo.weapon_id, 0, null );
	}

	private void OnDefenseClick()
	{
		GameDB.WeaponInfo clickWeaponInfo = GameDB.instance.GetWeaponInfo(setInfo.defense_weapon_id);
		
		GameObject obj = CommonTools.AddChild( this.gameObject, (GameObject)Resources.Load("Prefabs/UI/DiscoverPanel"), true );
		obj.transform.localPosition = new Vector3( obj.transform.localPosition.x, obj.transform.localPosition.y, -15.0f );
		Discover discover					= obj.GetComponent<Discover>();
		discover.UpdateInfo( GiftType.WEAPON, clickWeaponInfo.weapon_id, 0, null );
	}
	
	private void OnAccessoryClick()
	{
		GameDB.WeaponInfo clickWeaponInfo = GameDB.instance.GetWeaponInfo(setInfo.accessory_weapon_id);
		
		GameObject obj = CommonTools.AddChild( this.gameObject, (GameObject)Resources.Load("Prefabs/UI/DiscoverPanel"), true );
		obj.transform.localPosition = new Vector3( obj.transform.localPosition.x, obj.transform.localPosition.y, -15.0f );
		Discover discover					= obj.GetComponent<Discover>();
		discover.UpdateInfo( GiftType.WEAPON, clickWeaponInfo.weapon_id, 0, null );
	}
}
