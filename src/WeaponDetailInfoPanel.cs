/*
 * Shows a single popup with a weapon's details and resizes its frame to fit what is shown. Each
 * static Show overload closes any panel held in instance and picks a parent, which is the first
 * UIRoot's camera when none is given. It then instantiates the prefab from Resources, registers
 * the copy and calls UpdateInfo. UpdateInfo fills the embedded WeaponInfo widget, toggles the
 * exclusive-character and set sections, and calls ReForm with the matching layout. ReForm records
 * formType, which OnDiscover later reads to offset the discovery panel.
 */
using UnityEngine;
using System;

public class WeaponDetailInfoPanel : MonoBehaviour 
{
	public WeaponInfo weaponInfo;
	
	/// <summary>
	/// Holds the panel created by the latest Show. Close clears it, so at most one panel opened
	/// through Show is tracked at a time.
	/// </summary>
	private static WeaponDetailInfoPanel _instance = null;
	public static WeaponDetailInfoPanel instance
	{
		get { return _instance; }
		set { _instance = value; }
	}

	/// <summary>
	/// _itemID and _strengthgrade are copied from the weapon in UpdateInfo and handed to the
	/// discovery panel in OnDiscover.
	/// </summary>
	private int _itemID;
	private int _strengthgrade;

	public GameObject discoverButton;
	public GameObject objExtra;
	public GameObject objCharacterInfo;
	public GameObject objSetInfo;
	public GameObject setInfoMessage;

	/// <summary>
	/// There is one entry per FormType, read as form[(int)type]: index 0 is Big, 1 is Small and 2
	/// is Middle, so the array needs at least three entries. Every value is an absolute y scale or
	/// y position that ReForm applies.
	/// </summary>
	[Serializable]
	public class WeaponWindowForm
	{
		public float bgScale;
		public float bg_0_Scale;
		public float bg_1_Scale;
		public float bgDetailScale;
		public float closeButtonPos;
		public float panelPos;
	}

	enum FormType
	{
		Big,
		Small,
		Middle,
	};

	[SerializeField] Transform bg;
	[SerializeField] Transform bg0;
	[SerializeField] Transform bg1;
	[SerializeField] Transform bgDetail;
	[SerializeField] Transform bgOverlay;
	[SerializeField] Transform closeBtn;
	[SerializeField] private WeaponWindowForm[] form;
	FormType formType;

	public static void Close()
	{
		// Unity's bool check is also false for a destroyed object. instance is cleared either way,
		// so the next Show starts fresh.
		if( instance )
			instance.OnClose();
		
		instance = null;
	}

	void OnClose()
	{
		NGUITools.Destroy(gameObject);
	}

	void OnDiscover()
	{
		GameObject discoverObj = CommonTools.AddChild(gameObject, Resources.Load("Prefabs/UI/DiscoverPanel") as GameObject);
		// Shifts the discovery panel's y by the panelPos of the current form, which is the value
		// ReForm gave this panel, and puts it at z -15. This makes the result depend on a ReForm
		// call having run.
		discoverObj.transform.localPosition = new Vector3(discoverObj.transform.localPosition.x, discoverObj.transform.localPosition.y - form[(int)formType].panelPos, -15f);
		Discover discover = discoverObj.GetComponent<Discover>();
		discover.UpdateInfo(GiftType.WEAPON, _itemID, _strengthgrade);
	}

	public static WeaponDetailInfoPanel Show(int itemID, int strengthgrade, Transform parentUI = null)
	{
		if (instance != null)
			Close();
		if (parentUI == null) {
			UIRoot rootObj = UIRoot.list[0];
			var cameraObj = rootObj.GetComponentInChildren<Camera>();
			parentUI = cameraObj.transform;
		}

		var go = Resources.Load ("Prefabs/UI/Weapon/WeaponDetailInfoPanel") as GameObject;
		go.transform.localPosition = new Vector3 (go.transform.localPosition.x, go.transform.localPosition.y, -10);
		
		WeaponDetailInfoPanel weaponDetailInfoPanel = CommonTools.AddChild(parentUI.gameObject, go).GetComponent<WeaponDetailInfoPanel>();
		instance = weaponDetailInfoPanel;
		weaponDetailInfoPanel.UpdateInfo(itemID, strengthgrade);

		return weaponDetailInfoPanel;
	}

	public static WeaponDetailInfoPanel Show(UserDB.WeaponSlotData weapon, Transform parentUI = null, long characterSrl = 0)
	{
		if (instance != null)
			Close();
		if (parentUI == null) {
			UIRoot rootObj = UIRoot.list[0];
			var cameraObj = rootObj.GetComponentInChildren<Camera>();
			parentUI = cameraObj.transform;
		}

		var go = Resources.Load ("Prefabs/UI/Weapon/WeaponDetailInfoPanel") as GameObject;
		go.transform.localPosition = new Vector3 (go.transform.localPosition.x, go.transform.localPosition.y, -10);

		WeaponDetailInfoPanel weaponDetailInfoPanel = CommonTools.AddChild(parentUI.gameObject, go).GetComponent<WeaponDetailInfoPanel>();
		instance = weaponDetailInfoPanel;
		weaponDetailInfoPanel.UpdateInfo(weapon, characterSrl);

		return weaponDetailInfoPanel;
	}

	/// <summary>
	/// Builds slot data from the bare id and grade, then uses the slot-data overload with
	/// characterSrl 0.
	/// </summary>
	public void UpdateInfo(int itemID, int strengthgrade)
	{
		var weaponslotdata = new UserDB.WeaponSlotData(itemID, strengthgrade);
		if (weaponslotdata == null)
			return;
		UpdateInfo(weaponslotdata);
	}

	public void UpdateInfo(UserDB.WeaponSlotData weapon, long characterSrl = 0)
	{
		_itemID = weapon.weaponInfo.weapon_id;
		_strengthgrade = weapon.weaponInfo.grade;

		weaponInfo.UpdateWeaponInfo(weapon, null, characterSrl: characterSrl, showWeaponSkill: true);
	
		// With no strength-grade condition text, the stat label is placed at y 130. _ChangeY sets
		// the value rather than adding to it, so repeated calls do not drift.
		if (string.IsNullOrEmpty (weaponInfo.condition.text)) {
			weaponInfo.stat.transform.localPosition = _ChangeY (weaponInfo.stat.transform.localPosition, 130);
		}

		if ( CommonTools.isBattleScene )
		{
			discoverButton.SetActive(false);
		}

		var weaponInfo_ = weapon.weaponInfo;
		// This is filled only in the exclusive branch and reused as the set's skill line. A
		// non-exclusive weapon in a character set therefore leaves that line empty.
		string weaponSkillDesc = string.Empty;
		bool exclusiveFlag = weaponInfo_.IsExclusive ();
		objCharacterInfo.SetActive (exclusiveFlag);
		if (exclusiveFlag) {
			var exclusiveChar = GameDB.instance.GetCharacterInfo (weaponInfo_.character_id);
			objCharacterInfo.transform.FindChild ("Name").GetComponent<UILabel> ().text = string.Format ("[9b2837]{0}[-] {1}", exclusiveChar.name, Localization.instance.Get ("EXCLUSIVE_WEAPON"));

			var skill = GameDB.instance.GetSkillInfo (weaponInfo_.character_skill_id);
			objCharacterInfo.transform.FindChild ("Skill").GetComponent<UILabel> ().text = weaponSkillDesc = string.Format (Localization.instance.Get ("EXCLUSIVE_ADD_SKILL_MSG"),
			                                                                                                               exclusiveChar.name, skill.name);
		}

		bool isSetFlag = weaponInfo_.IsSet ();
		objSetInfo.SetActive (isSetFlag);
		if (isSetFlag) {
			var setName = objSetInfo.transform.FindChild ("SetName").GetComponent<UILabel> ();
			var setDesc = objSetInfo.transform.FindChild ("SetDesc").GetComponent<UILabel> ();
			var setSkill = objSetInfo.transform.FindChild ("SetSkill").GetComponent<UILabel> ();

			var weaponSetInfo = GameDB.instance.GetWeaponSetInfo (weaponInfo_.set_id);
			if (weaponSetInfo.set_character_id == 0) {
				setName.text = weaponSetInfo.name;
			} else {
				var character = GameDB.instance.GetCharacterInfo (weaponSetInfo.set_character_id);
				setName.text = string.Format ("{0} ([9b2837]{1}[-]) {2}", weaponSetInfo.name, character.name, Localization.instance.Get ("WEAPON_CUSTOMSET"));
			}

			// The set stat line comes from the owning character's weapon slot only when
			// characterSrl resolves to an owned character whose slot holds its exclusive set.
			// Otherwise the generic set stats are shown.
			var character_userdata = UserDB.instance.GetUserOwnedCharacter (characterSrl);
			if (character_userdata != null && character_userdata.weaponSlot.IsExclusiveWeaponSet (character_userdata.characterID)) {
				setDesc.text = character_userdata.weaponSlot.GetWeaponSetStat (weaponSetInfo);
			} else {
				setDesc.text = SkillHelper.GetStatString (weaponSetInfo);
			}

			var exSkillFlag = weaponSetInfo.set_character_id != 0;
			setSkill.gameObject.SetActive (exSkillFlag);
			if (exSkillFlag) {
				setSkill.text = weaponSkillDesc;
			} else {
				// Without the skill line, the set name and description are placed at y -30 and
				// -58.
				setName.transform.localPosition = _ChangeY (setName.transform.localPosition, -30);
				setDesc.transform.localPosition = _ChangeY (setDesc.transform.localPosition, -58);
			}
		}

		bool objExtraFlag = exclusiveFlag | isSetFlag;
		objExtra.gameObject.SetActive (objExtraFlag);

		// Neither section gives Small, both give Big, and exactly one gives Middle. For example, a
		// set weapon that is not exclusive takes the last branch, moves objSetInfo to y 100 and
		// uses Middle.
		if (!objExtraFlag) {
			ReForm (FormType.Small);
		} else if (exclusiveFlag && isSetFlag != false) {
			ReForm (FormType.Big);
		} else {
			if (!exclusiveFlag) {
				objSetInfo.transform.localPosition = _ChangeY (objSetInfo.transform.localPosition, 100);
			}
			ReForm (FormType.Middle);
		}
	}

	/// <summary>
	/// Inspector context-menu entries that force a layout for preview, independent of any weapon
	/// data.
	/// </summary>
	[ContextMenu("Form Big")]
	void FormBig(){
		objExtra.SetActive (true);
		objSetInfo.SetActive (true);
		ReForm (FormType.Big);
	}

	[ContextMenu("Form Small")]
	void FormSmall(){
		objExtra.SetActive (false);
		objSetInfo.SetActive (true);
		ReForm (FormType.Small);
	}

	[ContextMenu("Form Middle")]
	void FormMiddle(){
		objExtra.SetActive (true);
		objSetInfo.SetActive (false);
		ReForm (FormType.Middle);
	}

	/// <summary>
	/// Applies form[type] as absolute values: y scales for the four background pieces and y
	/// positions for the close button and this panel. bgOverlay gets the negated panelPos, so a
	/// panelPos of 40 puts the panel at y 40 and the overlay at y -40.
	/// </summary>
	void ReForm(FormType type)
	{
		formType = type;
		var f = form [(int)type];
		bg.transform.localScale = _ChangeY (bg.transform.localScale, f.bgScale);
		bg0.transform.localScale = _ChangeY (bg0.transform.localScale, f.bg_0_Scale);
		bg1.transform.localScale = _ChangeY (bg1.transform.localScale, f.bg_1_Scale);
		bgDetail.transform.localScale = _ChangeY (bgDetail.transform.localScale, f.bgDetailScale);
		bgOverlay.transform.localPosition = _ChangeY (bgOverlay.transform.localPosition, f.panelPos*-1);
		closeBtn.transform.localPosition = _ChangeY (closeBtn.transform.localPosition, f.closeButtonPos);
		transform.localPosition = _ChangeY (transform.localPosition, f.panelPos);
	}

	/// <summary>
	/// Vector3 is a struct, so only the local copy changes and the result must be assigned back.
	/// </summary>
	Vector3 _ChangeY(Vector3 vec, float y)
	{
		vec.y = y;
		return vec;
	}
}
