/*
 * Renders one weapon's slot, name, stat line, strength condition, exclusive character and set
 * mark, and opens related popups from it. Both UpdateWeaponInfo overloads store the weapon for the
 * later OnDetail, OnDiscover and OnSetButton handlers. The id overload also stores the parent that
 * OnSetButton passes on. Awake calls Clear, so the widget stays hidden until an UpdateWeaponInfo
 * call activates it, and Clear hides it again when weapon data is missing.
 */
using UnityEngine;

public class WeaponInfo : MonoBehaviour
{
	// Child nodes
	public WeaponSlot weaponSlot;
	public UILabel name;
	public UILabel stat;
	public UILabel condition;
	public UnitDisplaySlot exclusiveCharacter;
	public GameObject setMark;
	public SkillInfoItem skillInfoItem;
	private Transform parent;

	// Window data
	private UserDB.WeaponSlotData weapon;

	/// <summary>
	/// Set by the slot-data overload and forwarded to the detail panel so it can look up the owning
	/// character.
	/// </summary>
	private long _characterSrl;

	private void Awake()
	{
		Clear();
	}

	public void UpdateWeaponInfo(int itemID, int strengthgrade, Transform parent = null)
	{
		gameObject.SetActive(true);

		// Stored before the lookup, so it is set even when the id is unknown and the widget is
		// cleared.
		weapon = new UserDB.WeaponSlotData(itemID, strengthgrade);

		var weaponInfo = GameDB.instance.GetWeaponInfo(itemID);
		if (weaponInfo == null)
		{
			Clear();
			return;
		}

		weaponSlot.UpdateSlot(itemID, strengthgrade);
		name.text = weaponInfo.name;

		// The condition line appears only for a positive character_strength_grade, which is filled
		// into the localized format.
		if (weaponInfo.character_strength_grade > 0) {
			condition.text = string.Format(Localization.instance.Get ("WEAPONINFO_MSG09"), weaponInfo.character_strength_grade);
		} else {
			condition.text = string.Empty;
		}

		// set strength
		int statValue = weaponInfo.GetStatValueByStrengthGrade(strengthgrade);
		string statValueString = string.Empty;
		// Positive values get an explicit sign: 12 shows as +12, while 0 and -3 show as 0 and -3.
		if (statValue > 0) {
			statValueString = "+" + statValue.ToString();
		} else {
			statValueString = statValue.ToString();
		}
		stat.text = CharacterHelper.GetStatString((eStatType) weaponInfo.stat_type) + " " + statValueString;

		// set character
		if (weaponInfo.IsExclusive ()) {
			exclusiveCharacter.gameObject.SetActive(true);
			exclusiveCharacter.SetCharacterID (weaponInfo.character_id, UnitDisplaySlot.Option.Init);
		} else {
			exclusiveCharacter.gameObject.SetActive(false);
		}
		

		if(setMark)
		{
			if(weaponInfo.IsSet ())
			{
				setMark.gameObject.SetActive (true);
			}
			else
			{
				setMark.gameObject.SetActive (false);				
			}
		}

		this.parent = parent;
	}

	public void UpdateWeaponInfo(UserDB.WeaponSlotData weapon, Transform parent = null, long characterSrl = 0, bool showWeaponSkill = false)
	{
		// Assigned before the null checks, so a null weapon is remembered and the detail and
		// discover handlers return early.
		this.weapon = weapon;
		_characterSrl = characterSrl;

		gameObject.SetActive(true);

		if (weapon == null)
		{
			Clear();
			return;
		}

		
		var weaponInfo = weapon.weaponInfo;
		if (weaponInfo == null)
		{
			Clear();
			return;
		}

		weaponSlot.UpdateSlot(weapon);
		name.text = weaponInfo.name;

		
		if (weapon.weaponInfo.character_strength_grade > 0) {
			condition.text = string.Format(Localization.instance.Get ("WEAPONINFO_MSG09"), weapon.weaponInfo.character_strength_grade);
		} else {
			condition.text = string.Empty;
		}


		// set strength
		int statValue = weapon.GetStatValue();
		string statValueString = string.Empty;
		if (statValue > 0) {
			statValueString = "+" + statValue.ToString();
		} else {
			statValueString = statValue.ToString();
		}
		// With showWeaponSkill and a nonzero skill id, the stat line is replaced by a localized
		// label and the skill item is shown instead.
		if (showWeaponSkill && weaponInfo.character_skill_id != 0) {
			stat.text = Localization.instance.Get ("ADDITIONAL_HERO_SKILL");
		} else {
			stat.text = CharacterHelper.GetStatString((eStatType) weaponInfo.stat_type) + " " + statValueString; 
		}

		// set character
		if (weaponInfo.IsExclusive ()) {
			exclusiveCharacter.gameObject.SetActive(true);
			exclusiveCharacter.SetCharacterID (weaponInfo.character_id, UnitDisplaySlot.Option.Init);
		} else {
			exclusiveCharacter.gameObject.SetActive(false);
		}

		//set weapon skill info
		if (showWeaponSkill && weaponInfo.character_skill_id != 0) {
			var setMarkOff = false;
			if (skillInfoItem) {
				if (weaponInfo.character_skill_id == 0) {
					skillInfoItem.gameObject.SetActive(false);
				} else {
					skillInfoItem.gameObject.SetActive(true);
					var skillInfo = GameDB.instance.GetSkillInfo (weaponInfo.character_skill_id);
					// The skill is shown at level 1, and its level widgets are hidden right after.
					skillInfoItem.SetSkillInfo (skillInfo, 1, false);
					skillInfoItem.transform.FindChild("SkillLevel").gameObject.SetActive(false);
					skillInfoItem.transform.FindChild("SkillLevelBG").gameObject.SetActive(false);
					// setMarkOff is raised only when a skill item was filled, so without a
					// skillInfoItem the set mark still follows IsSet.
					setMarkOff = true;
				}
			}
			if (setMark) {
				setMark.SetActive(weaponInfo.IsSet() && !setMarkOff);
			}
		} else {
			if (skillInfoItem) {
				skillInfoItem.gameObject.SetActive (false);
			}
			if(setMark)
				setMark.SetActive(weaponInfo.IsSet ());
		}
	}

	private void Clear()
	{
		gameObject.SetActive(false);
		name.text = string.Empty;
		condition.text = string.Empty;
		stat.text = string.Empty;
	}

	private void OnDetail()
	{
		if (weapon == null)
			return;

		PopupDetailInfo();
	}

	private void PopupDetailInfo(Transform parentUI = null)
	{
		if (parentUI == null) {
			UIRoot rootObj = UIRoot.list[0];
			var cameraObj = rootObj.GetComponentInChildren<Camera>();
			parentUI = cameraObj.transform;
		}
		
		// Unlike WeaponDetailInfoPanel.Show, this neither closes nor registers the static
		// instance, so WeaponDetailInfoPanel.Close does not reach this panel.
		var weaponDetailInfoPanelObj = CommonTools.AddChild(parentUI.gameObject, Resources.Load ("Prefabs/UI/Weapon/WeaponDetailInfoPanel") as GameObject, true);

		if (weaponDetailInfoPanelObj != null)
		{
			weaponDetailInfoPanelObj.transform.localPosition = new Vector3(weaponDetailInfoPanelObj.transform.localPosition.x, 
			                                                               weaponDetailInfoPanelObj.transform.localPosition.y, -50);

			WeaponDetailInfoPanel weaponDetailInfoPanel = weaponDetailInfoPanelObj.GetComponent<WeaponDetailInfoPanel>();
			weaponDetailInfoPanel.UpdateInfo(weapon, _characterSrl);

			// flash fix
			weaponDetailInfoPanelObj.GetComponent<UIPanel>().Refresh();
		}

		

	}

	private void OnDiscover()
	{
		if (weapon == null)
			return;

		UIRoot rootObj = UIRoot.list[0];
		var cameraObj = rootObj.GetComponentInChildren<Camera>();
		var parentUI = cameraObj.transform;

		GameObject discoverObj = CommonTools.AddChild(parentUI.gameObject, Resources.Load("Prefabs/UI/DiscoverPanel") as GameObject);
		// The discovery panel goes under the first UIRoot's camera at z -100.
		discoverObj.transform.localPosition = new Vector3(discoverObj.transform.localPosition.x, 
		                                                  discoverObj.transform.localPosition.y, -100);
		
		Discover discover = discoverObj.GetComponent<Discover>();
		discover.UpdateInfo(GiftType.WEAPON, weapon.weaponInfo.weapon_id, weapon.weaponInfo.grade);

	}

	private void OnSetButton()
	{
		if (!weapon.weaponInfo.IsSet ())
			return;

		// An empty set_id falls back to the id "0".
		if (weapon.weaponInfo.set_id != string.Empty) {
			WeaponSetAndExclusivePanel.Show(weapon.weaponInfo.set_id, parent);
		} else {
			WeaponSetAndExclusivePanel.Show("0", parent);
		}
	}
}
