/*
 * Runs a weapon upgrade popup. UpdatePanel stores the chosen slot and owner, then fills in the
 * weapon name, the current and next-grade stat, the silver cost, up to three required materials
 * and, when the owner wears a matching set, the set bonus rows. The upgrade button checks
 * materials and silver and sends a strength request. A successful reply deducts silver, writes the
 * new grade into the stored weapon data, removes the used materials and starts a timed effect
 * coroutine. When the effect ends, the panel redraws from the new grade and refreshes the slot and
 * the selection manager's views, while a static close callback fires on cancel only after an
 * upgrade has succeeded.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class WeaponUpgradePanel : MonoBehaviour
{
	/// <summary>
	/// Pairs a material weapon id with how many are needed; UpdateMaterials builds these only from
	/// strength-table entries whose id is above zero.
	/// </summary>
	public class MaterialInfo
	{
		public int		id;
		public int		count;
		
		public MaterialInfo(int id, int count)
		{
			this.id = id;
			this.count = count;
		}
	}
	
    // close delegate	  
	static CloseWeaponUpgradePanelDelegate	_closeDelegate;
	
	public WeaponSlot		displayWeaponSlot;
	
	public GameObject		objStrengthButton;
	public GameObject		objCancelButton;
	
	public Transform		tfSafetyMovePoint;
	
	public GameObject		objWeaponStrengthInfo;
	public UILabel			uiWeaponName;
	public UILabel			uiStatName;
	public UILabel			uiBeforeStat;
	public UILabel			uiAfterStat;
	public GameObject		weaponSetStrengthInfo;
	
	public UILabel			uiSilver;
	
	public WeaponSlot		materialWeaponSlot_0;
	public WeaponSlot		materialWeaponSlot_1;
	public WeaponSlot		materialWeaponSlot_2;

	public UILabel			materialCount_0;
	public UILabel			materialCount_1;
	public UILabel			materialCount_2;
	
	public UILabel			materialNeedCount_0;
	public UILabel			materialNeedCount_1;
	public UILabel			materialNeedCount_2;
	
	public GameObject		plusIcon_0;
	public GameObject		plusIcon_1;
	
	public GameObject		objMaterialCount_0;
	public GameObject		objMaterialCount_1;
	public GameObject		objMaterialCount_2;
	public GameObject		objMaterials;
	
	public GameObject		effect;
	
	// info
	WeaponSlot			weaponSlot;
	/// <summary>
	/// Set from slot.weapon in UpdatePanel; the result handler writes the new grade here, and
	/// UpdateResultInfo passes it back to weaponSlot.UpdateSlot.
	/// </summary>
	UserDB.WeaponSlotData		weaponData;
	WeaponInfoPanel		weaponInfoPanel		= null;
	
	/// <summary>
	/// Rebuilt on each UpdateMaterials with the entries packed, so if material_id[0] is 0 and
	/// material_id[1] is 5, id 5 lands at index 0 and is shown in materialWeaponSlot_0.
	/// </summary>
	List<MaterialInfo>	materialInfos		= new List<MaterialInfo>(); 
	/// <summary>
	/// Grade returned by the server; used to pick the material recipe that is removed (this grade
	/// minus one) and the next-grade stat shown in UpdateResultInfo.
	/// </summary>
	int					afterStrengthGrade;
	/// <summary>
	/// Becomes true after the first successful reply and is never reset here; OnCancel fires the
	/// close callback only when it is true.
	/// </summary>
	bool				isStrengthResult		= false;
	/// <summary>
	/// Stays -1 until UpdatePanel runs; showWeaponSetStrengthInfo skips all work while it is
	/// negative.
	/// </summary>
	long				characterSrl			= -1;

	// Use this for initialization
	void Start ()
	{
		// Each material slot opens a discover popup for its weapon id on click; the tutorial check
		// for the panel appearing is cleared once here.
		UIEventListener.Get(materialWeaponSlot_0.gameObject).onClick += OnMaterialClick_0;
		UIEventListener.Get(materialWeaponSlot_1.gameObject).onClick += OnMaterialClick_1;
		UIEventListener.Get(materialWeaponSlot_2.gameObject).onClick += OnMaterialClick_2;

		if ( ConditionalTutorialController.IsActive() ) {
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.AppearWeaponStrengthUI);
		}
	}
		
	public void UpdatePanel(long characterSrl, WeaponSlot slot)
	{
		// The slot and owner are stored before the null checks, so they are kept even when the
		// weapon or its info is missing and nothing is drawn.
		weaponSlot = slot;
		this.characterSrl = characterSrl;
		
		if ( slot.weapon == null )
			return;
		
		GameDB.WeaponInfo	weaponInfo	= slot.weapon.weaponInfo;
		if ( weaponInfo == null )
			return;
		
		weaponData	= slot.weapon;
		
		if ( weaponData == null )
			return;
		
		if ( weaponData.strengthGrade != slot.weapon.strengthGrade || weaponData.id != slot.weapon.id )
			return;
		
		// Weapon info is drawn first, which also tries the set rows, then the materials, then the
		// silver cost.
		UpdateWeaponInfo();
		
		UpdateMaterials();
		
		UpdateSafetyInfo();
	}

	public void UpdateMaterials()
	{
		int	weaponId		= weaponSlot.weapon.id;
		int	strengthGrade	= weaponSlot.weapon.strengthGrade;
		GameDB.WeaponStrengthInfo	strengthInfo = GameDB.instance.GetWeaponStrengthInfo(weaponId, strengthGrade);
		// With no strength entry for this weapon and grade, all three slots get id -1 and their
		// labels are cleared and darkened; materialInfos and the row layout are left as they were.
		if ( strengthInfo == null )
		{
			materialWeaponSlot_0.UpdateSlot(-1, 0);
			materialWeaponSlot_1.UpdateSlot(-1, 0);
			materialWeaponSlot_2.UpdateSlot(-1, 0);
			materialCount_0.text	= string.Empty;
			materialCount_1.text	= string.Empty;
			materialCount_2.text	= string.Empty;
			materialNeedCount_0.text	= string.Empty;
			materialNeedCount_1.text	= string.Empty;
			materialNeedCount_2.text	= string.Empty;
			materialWeaponSlot_0.SetBlackAlpha(true);
			materialWeaponSlot_1.SetBlackAlpha(true);
			materialWeaponSlot_2.SetBlackAlpha(true);
			return;
		}
		
		materialInfos.Clear();
		
		if (strengthInfo.material_id[0] > 0)
		{
			materialInfos.Add(new MaterialInfo(strengthInfo.material_id[0], strengthInfo.material_count[0]));
		}
		
		if (strengthInfo.material_id[1] > 0)
		{
			materialInfos.Add(new MaterialInfo(strengthInfo.material_id[1], strengthInfo.material_count[1]));
		}
		
		if (strengthInfo.material_id[2] > 0)
		{
			materialInfos.Add(new MaterialInfo(strengthInfo.material_id[2], strengthInfo.material_count[2]));
		}
		
		// Layout is set before the slots are filled; slots beyond materialInfos.Count are hidden
		// and skipped by the Count checks below.
		DisplayMaterialUI();
		
		if (materialInfos.Count > 0 && materialInfos[0].id > 0)
		{
			materialWeaponSlot_0.UpdateSlot(materialInfos[0].id, 0);
			int	count	= UserDB.instance.GetWeaponCount(materialInfos[0].id);
			// If the owned count is below the requirement, the count is shown in pinkish red,
			// otherwise in yellow; for example, owning 2 of a required 3 shows a red "2" next to
			// "/ 3".
			if ( count < materialInfos[0].count )
				materialCount_0.color	= new Color32(255, 113, 125, 255);
			else
				materialCount_0.color	= new Color32(255, 255, 0, 255);
			materialCount_0.text	= count.ToString();
			materialNeedCount_0.text= "/ " + materialInfos[0].count.ToString();
			
			// A slot is darkened only when none are owned, so owning 1 of 3 shows it undarkened
			// but with its count in red.
			if(count<=0)
			{
				materialWeaponSlot_0.SetBlackAlpha(true);
			}
			else
			{
				materialWeaponSlot_0.SetBlackAlpha(false);
			}
		}
		if(materialInfos.Count > 1 && materialInfos[1].id > 0)
		{
			materialWeaponSlot_1.UpdateSlot(materialInfos[1].id, 0);
			int	count	= UserDB.instance.GetWeaponCount(materialInfos[1].id);
			if ( count < materialInfos[1].count )
				materialCount_1.color	= new Color32(255, 113, 125, 255);
			else
				materialCount_1.color	= new Color32(255, 255, 0, 255);
			materialCount_1.text	= count.ToString();
			materialNeedCount_1.text= "/ " + materialInfos[1].count.ToString();
			
			if(count<=0)
			{
				materialWeaponSlot_1.SetBlackAlpha(true);
			}
			else
			{
				materialWeaponSlot_1.SetBlackAlpha(false);
			}
		}
		if (materialInfos.Count > 2 && materialInfos[2].id > 0)
		{
			materialWeaponSlot_2.UpdateSlot(materialInfos[2].id, 0);
			int	count	= UserDB.instance.GetWeaponCount(materialInfos[2].id);
			if ( count < materialInfos[2].count )
				materialCount_2.color	= new Color32(255, 113, 125, 255);
			else
				materialCount_2.color	= new Color32(255, 255, 0, 255);
			materialCount_2.text	= count.ToString();
			materialNeedCount_2.text= "/ " + materialInfos[2].count.ToString();
			
			if(count<=0)
			{
				materialWeaponSlot_2.SetBlackAlpha(true);
			}
			else
			{
				materialWeaponSlot_2.SetBlackAlpha(false);
			}
		}
	}
	
	private void DisplayMaterialUI()
	{
		int	count	= materialInfos.Count;
		
		// All three materials are shown with objMaterials at x 0. Each missing material hides one
		// slot, its plus icon and its count, and shifts the row right by 80, giving x 80 for two
		// and x 160 for one. A count of 0 matches no branch and leaves the previous layout.
		if ( count == 3 )
		{
			materialWeaponSlot_2.gameObject.SetActive(true);
			plusIcon_1.SetActive(true);
			objMaterialCount_2.SetActive(true);
			
			materialWeaponSlot_1.gameObject.SetActive(true);
			plusIcon_0.SetActive(true);
			objMaterialCount_1.SetActive(true);
			
			materialWeaponSlot_0.gameObject.SetActive(true);
			objMaterialCount_0.SetActive(true);
			
			objMaterials.transform.localPosition	= new Vector3(0f, objMaterials.transform.localPosition.y, objMaterials.transform.localPosition.z);
		}
		else if (count == 2)
		{
			materialWeaponSlot_2.gameObject.SetActive(false);
			plusIcon_1.SetActive(false);
			objMaterialCount_2.SetActive(false);
			
			materialWeaponSlot_1.gameObject.SetActive(true);
			plusIcon_0.SetActive(true);
			objMaterialCount_1.SetActive(true);
			
			materialWeaponSlot_0.gameObject.SetActive(true);
			objMaterialCount_0.SetActive(true);

			objMaterials.transform.localPosition	= new Vector3(80f, objMaterials.transform.localPosition.y, objMaterials.transform.localPosition.z);
		}
		else if (count == 1)
		{
			materialWeaponSlot_2.gameObject.SetActive(false);
			plusIcon_1.SetActive(false);
			objMaterialCount_2.SetActive(false);
			
			materialWeaponSlot_1.gameObject.SetActive(false);
			plusIcon_0.SetActive(false);
			objMaterialCount_1.SetActive(false);
			
			materialWeaponSlot_0.gameObject.SetActive(true);
			objMaterialCount_0.SetActive(true);
			
			objMaterials.transform.localPosition	= new Vector3(160f, objMaterials.transform.localPosition.y, objMaterials.transform.localPosition.z);
		}
	}
	
	public void UpdateWeaponInfo()
	{
		GameDB.WeaponInfo weaponInfo	= weaponSlot.weapon.weaponInfo;

		displayWeaponSlot.UpdateSlot(weaponSlot.weapon);
		// Shows the stat at the current grade and at the next one; for example, grade 4 gives
		// "Name(+4)" with the stats for grades 4 and 5.
		uiWeaponName.text			= weaponInfo.name + "(+" + weaponData.strengthGrade.ToString() + ")";
		uiStatName.text			= CharacterHelper.GetStatString((eStatType)weaponInfo.stat_type);
		uiBeforeStat.text		= "+" + weaponInfo.GetStatValueByStrengthGrade(weaponData.strengthGrade).ToString();
		uiAfterStat.text		= "+" + weaponInfo.GetStatValueByStrengthGrade(weaponData.strengthGrade + 1).ToString();
		
		showWeaponSetStrengthInfo();
	}

	public void UpdateSafetyInfo()
	{
		// The cost is looked up from the weapon's id and current grade, so it must be called again
		// after the grade changes, as UpdateResultInfo does below grade 10.
		uiSilver.text	= WeaponHelper.GetWeaponUpgradeCostSilver(weaponSlot.weapon.id, weaponSlot.weapon.strengthGrade).ToString();
	}

	void OnCancel()
	{
		if ( ConditionalTutorialController.IsActive() ) {
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.ClickCancelButton);
		}
		
		// The static callback runs only if an upgrade succeeded in this panel, and is then
		// cleared. Otherwise it stays in the static field, which all panels share, until
		// SetCloseDelegate replaces it.
		if(_closeDelegate != null && isStrengthResult)
		{
			_closeDelegate();
			_closeDelegate = null;
		}
		
		// NGUITools.Destroy removes the whole panel object.
		NGUITools.Destroy(gameObject);
	}

	/// <summary>
	/// Returns false after one OK popup for the first failed check: a missing weapon or weapon info
	/// (MSG05), or no strength entry or too few of any material (MSG09).
	/// </summary>
	bool CheckWeaponInfo()
	{
		// 강화할 무기가 없음
		if ( weaponSlot.weapon == null )
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONUPGRADE_MSG05"), UIPopupType.OK, null, null, null, false);
			return false;
		}
		
		GameDB.WeaponInfo	weaponInfo	= weaponData.weaponInfo;
		if ( weaponInfo == null )
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONUPGRADE_MSG05"), UIPopupType.OK, null, null, null, false);
			return false;
		}
		
		int	weaponId		= weaponSlot.weapon.id;
		int	strengthGrade	= weaponSlot.weapon.strengthGrade;
		GameDB.WeaponStrengthInfo	strengthInfo = GameDB.instance.GetWeaponStrengthInfo(weaponId, strengthGrade);
		if ( strengthInfo == null )
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONUPGRADE_MSG09"), UIPopupType.OK, null, null, null, false);
			return false;
		}

		// All three table entries are compared here, including ones UpdateMaterials leaves out
		// because their id is not above zero.
		int	ownCountInInventory_0	= UserDB.instance.GetWeaponCount(strengthInfo.material_id[0]);
		int	ownCountInInventory_1	= UserDB.instance.GetWeaponCount(strengthInfo.material_id[1]);
		int	ownCountInInventory_2	= UserDB.instance.GetWeaponCount(strengthInfo.material_id[2]);
		if ( ownCountInInventory_0 < strengthInfo.material_count[0] || ownCountInInventory_1 < strengthInfo.material_count[1] || ownCountInInventory_2 < strengthInfo.material_count[2] )
		{
			CommonTools.MessageBox(Localization.instance.Get("WEAPONUPGRADE_MSG09"), UIPopupType.OK, null, null, null, false);
			return false;
		}

		return true;
	}

	/// <summary>
	/// Upgrade button handler. CheckWeaponInfo runs first, and the &amp;&amp; stops there if it
	/// fails, so the silver check only runs once the weapon and materials pass. The request carries
	/// characterSrl and the weapon id, and its reply goes to OnStrengthWeaponResult.
	/// </summary>
	void OnSafetyStrengthButton()
	{
		// 안전강화에 필요한 은화 부족
		if ( CheckWeaponInfo() && CommonTools.CheckMoney(MoneyType.Silver, WeaponHelper.GetWeaponUpgradeCostSilver(weaponData.id, weaponData.strengthGrade)) )
		{
			StartCoroutine(NetworkManager.instance.RequestStrengthWeapon(characterSrl, weaponData.id, OnStrengthWeaponResult));
		}
	}

	/// <summary>
	/// On a non-empty error string nothing changes and the buttons stay as they were. Otherwise the
	/// reply must hold COST, WEAPON_ID, STRENGTH_GRADE and EQUIP_CHARACTER_SRL.
	/// </summary>
	void OnStrengthWeaponResult(Dictionary<string, System.Object> result, string error)
	{
		if ( !string.IsNullOrEmpty(error) )
			return;
		
		int cost = System.Convert.ToInt32(result["COST"]);
		int weaponId = System.Convert.ToInt32(result["WEAPON_ID"]);
		afterStrengthGrade	= System.Convert.ToInt32(result["STRENGTH_GRADE"]);
		long	ownerCharacterSrl = System.Convert.ToInt64(result["EQUIP_CHARACTER_SRL"]);
		isStrengthResult		= true;
		
		// Local state follows the reply: silver drops by the returned cost, and the stored weapon
		// data takes the returned grade.
		UserDB.instance.silver		-= cost;
		weaponData.strengthGrade	 = afterStrengthGrade;
		
		// Sends an AppsFlyer event with the slot type, weapon id and new grade.
		List<KeyValuePair<string, string>> wsEventMap = new List<KeyValuePair<string, string>>();
		wsEventMap.Add(new KeyValuePair<string, string>("weapon_type", weaponData.weaponInfo.slot_type.ToString()));
		wsEventMap.Add(new KeyValuePair<string, string>("weapon_id", weaponId.ToString()));
		wsEventMap.Add(new KeyValuePair<string, string>("weapon_strength", afterStrengthGrade.ToString()));
		MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("weapon strength", wsEventMap);

		UserDB.UserOwnedCharacter ownerCharacter = UserDB.instance.GetUserOwnedCharacter(ownerCharacterSrl);
		// Silver and weaponData's grade have already changed by this point. An unknown owner only
		// skips the owner's slot update; materials are still removed and the effect still plays.
		if (ownerCharacter == null)
        {
            CommonTools.Log("유효하지 않은 캐릭터 입니다. srl:" + ownerCharacterSrl);
        }
		else
		{
			ownerCharacter.weaponSlot.StrengthUpgrade(weaponId, weaponData.strengthGrade);
		}

		// Materials are removed by the recipe of the grade the upgrade started from; for example,
		// a reply grade of 4 looks up the grade 3 entry. Only entries with an id above zero are
		// removed.
		GameDB.WeaponStrengthInfo strengthInfo = GameDB.instance.GetWeaponStrengthInfo(weaponId, (afterStrengthGrade - 1));	
		for(int i=0; i<3; i++)
		{
			if (strengthInfo.material_id[i] > 0)
			{
				UserDB.instance.RemoveWeaonFromInventory(strengthInfo.material_id[i], strengthInfo.material_count[i]);
			}
		}

		// The coroutine is started by its name string, so renaming StrengthEffect would stop the
		// effect and the result refresh without a compile error.
		StartCoroutine("StrengthEffect");

		if ( ConditionalTutorialController.IsActive() ) {
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.StartDramaticStrengthWeapon);
		}
	}
	
	/// <summary>
	/// Called only at the end of StrengthEffect. The before label here shows the weapon's current
	/// stat without the "+" prefix that UpdateWeaponInfo uses.
	/// </summary>
	void UpdateResultInfo()
	{
		GameDB.WeaponInfo weaponInfo	= weaponSlot.weapon.weaponInfo;

		displayWeaponSlot.UpdateSlot(weaponSlot.weapon);
		uiBeforeStat.text		= weaponSlot.weapon.GetStatValue().ToString();
		uiWeaponName.text		= weaponInfo.name + "(+" + weaponData.strengthGrade.ToString() + ")";
		// At grade 10 or above, the after label shows the completion text and the cost is not
		// refreshed; below that, it shows the stat for afterStrengthGrade + 1.
		if(weaponSlot.weapon.strengthGrade >= 10)
		{
			uiAfterStat.text = Localization.Localize("STRENGTH_COMPLETE");
		}
		else
		{
			uiAfterStat.text		= weaponInfo.GetStatValueByStrengthGrade(afterStrengthGrade + 1).ToString();
			
			UpdateSafetyInfo();
		}
		uiStatName.text				= CharacterHelper.GetStatString((eStatType)weaponInfo.stat_type);
		
		// Pushes the new data to the original slot and to the selection manager's weapon info and
		// equip stat views.
		weaponSlot.UpdateSlot(weaponData);
		weaponSlot.GetSelectManager().weaponInfo.UpdateWeaponInfo(weaponData, null, characterSrl, false);
		weaponSlot.GetSelectManager().equipWeaponMain.UpdateStatInfo(null);

		// The strength button, hidden by StrengthEffect, comes back only below grade 10; at 10 or
		// more the cancel button moves to x 0 and is the only button shown.
		if(weaponSlot.weapon.strengthGrade < 10)
		{
			objStrengthButton.SetActive(true);
		}
		else
		{
			objCancelButton.transform.localPosition = new Vector3(0f, objCancelButton.transform.localPosition.y, objCancelButton.transform.localPosition.z);
		}

		objCancelButton.SetActive(true);
		
		UpdateMaterials();
		showWeaponSetStrengthInfo();
		
		CharacterHelper.PlayTeamPowerUpEffect(-60f);
	}
	
	/// <summary>
	/// Hides both buttons, waits 1.1 s, spawns the effect as a child at a fixed local position,
	/// waits 2 s more and destroys it. It then unlocks NGUI input and redraws the result, so the
	/// labels keep their old values for about 3.1 s.
	/// </summary>
	IEnumerator StrengthEffect()
	{
		objStrengthButton.SetActive(false);
		objCancelButton.SetActive(false);

		yield return new WaitForSeconds(1.1f);

		GameObject	strengthEffect	= null;
		// With no effect prefab set, the coroutine still waits the full 3.1 s before redrawing.
		if ( null != effect )
		{
			strengthEffect	= Instantiate(effect) as GameObject;
			strengthEffect.transform.parent	= transform;
			strengthEffect.transform.localScale	= new Vector3(1f, 1f, 1f);
			strengthEffect.transform.localPosition	= new Vector3(30f, 157f, -5f);
		}

		yield return new WaitForSeconds(2f);

		if ( null != strengthEffect )
		{
			Destroy(strengthEffect);
			strengthEffect	= null;
		}

		CommonTools.UnlockInputForNGUI();
		UpdateResultInfo();

		if ( ConditionalTutorialController.IsActive() ) {
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.EndDramaticStrengthWeapon);
		}
	}
	
	/// <summary>
	/// Loads the discover prefab as a child of this panel and gives it the panel's local z.
	/// </summary>
	void PopupDiscoverUI(int weaponId)
	{
		GameObject go	= CommonTools.AddChild(gameObject, Resources.Load("Prefabs/UI/DiscoverPanel") as GameObject, true);
		go.transform.localPosition	= new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, transform.localPosition.z);
		
		Discover discover	= go.GetComponent<Discover>();
		discover.UpdateInfo(GiftType.WEAPON, weaponId, 0, null);
	}
	
	void OnMaterialClick_0(GameObject sender)
	{
		// Only a slot holding a weapon with an id above zero opens the popup; slots reset to -1 do
		// nothing.
		if ( materialWeaponSlot_0.weapon != null && materialWeaponSlot_0.weapon.id > 0 )
		{
			PopupDiscoverUI(materialWeaponSlot_0.weapon.id);
		}
	}
	
	void OnMaterialClick_1(GameObject sender)
	{
		if ( materialWeaponSlot_1.weapon != null && materialWeaponSlot_1.weapon.id > 0 )
		{
			PopupDiscoverUI(materialWeaponSlot_1.weapon.id);
		}
	}

	void OnMaterialClick_2(GameObject sender)
	{
		if ( materialWeaponSlot_2.weapon != null && materialWeaponSlot_2.weapon.id > 0 )
		{
			PopupDiscoverUI(materialWeaponSlot_2.weapon.id);
		}
	}
	
	/// <summary>
	/// Writes the static field, so the callback applies to whichever panel later cancels after a
	/// success; calling with no argument clears it.
	/// </summary>
	public void SetCloseDelegate(CloseWeaponUpgradePanelDelegate del = null)
    {
        _closeDelegate = del;
    }
	
	/// <summary>
	/// Needs weaponSetStrengthInfo with children StatName1/2, BeforeStat1/2, AfterStat1/2, Arrow1
	/// and Arrow2. If any of them is missing, or characterSrl is negative, it returns before
	/// touching anything.
	/// </summary>
	public void showWeaponSetStrengthInfo()
	{
		if(weaponSetStrengthInfo == null || characterSrl < 0)
		{
			return;
		}

		UILabel strengthInfoStatNameLabel1 = null;
		UILabel strengthInfoBeforeStatLabel1 = null;
		UILabel strengthInfoAfterStatLabel1 = null;
		
		UILabel strengthInfoStatNameLabel2 = null;
		UILabel strengthInfoBeforeStatLabel2 = null;
		UILabel strengthInfoAfterStatLabel2 = null;
		
		if(weaponSetStrengthInfo.transform.FindChild("StatName1"))
		{
			strengthInfoStatNameLabel1 = weaponSetStrengthInfo.transform.FindChild("StatName1").GetComponent<UILabel>();
		}
		
		if(weaponSetStrengthInfo.transform.FindChild("StatName2"))
		{
			strengthInfoStatNameLabel2 = weaponSetStrengthInfo.transform.FindChild("StatName2").GetComponent<UILabel>();
		}
		
		if(weaponSetStrengthInfo.transform.FindChild("BeforeStat1"))
		{
			strengthInfoBeforeStatLabel1 = weaponSetStrengthInfo.transform.FindChild("BeforeStat1").GetComponent<UILabel>();
		}
		
		if(weaponSetStrengthInfo.transform.FindChild("BeforeStat2"))
		{
			strengthInfoBeforeStatLabel2 = weaponSetStrengthInfo.transform.FindChild("BeforeStat2").GetComponent<UILabel>();
		}
		
		if(weaponSetStrengthInfo.transform.FindChild("AfterStat1"))
		{
			strengthInfoAfterStatLabel1 = weaponSetStrengthInfo.transform.FindChild("AfterStat1").GetComponent<UILabel>();
		}
		
		if(weaponSetStrengthInfo.transform.FindChild("AfterStat2"))
		{
			strengthInfoAfterStatLabel2 = weaponSetStrengthInfo.transform.FindChild("AfterStat2").GetComponent<UILabel>();
		}
		
		GameObject arrowIcon1 = null;
		GameObject arrowIcon2 = null;

		if(weaponSetStrengthInfo.transform.FindChild("Arrow1"))
		{
			arrowIcon1 = weaponSetStrengthInfo.transform.FindChild("Arrow1").gameObject;
		}

		if(weaponSetStrengthInfo.transform.FindChild("Arrow2"))
		{
			arrowIcon2 = weaponSetStrengthInfo.transform.FindChild("Arrow2").gameObject;
		}
		
		if(strengthInfoStatNameLabel1 == null || strengthInfoBeforeStatLabel1 == null || strengthInfoAfterStatLabel1 == null ||
		   strengthInfoStatNameLabel2 == null || strengthInfoBeforeStatLabel2 == null || strengthInfoAfterStatLabel2 == null ||
		   arrowIcon1 == null || arrowIcon2 == null)
		{
			return;
		}
		
		// Rows are cleared before the owner lookup, so an unknown owner leaves them blank and the
		// set panel's visibility unchanged.
		strengthInfoStatNameLabel1.text = string.Empty;
		strengthInfoBeforeStatLabel1.text = string.Empty;
		strengthInfoAfterStatLabel1.text = string.Empty;
		
		strengthInfoStatNameLabel2.text = string.Empty;
		strengthInfoBeforeStatLabel2.text = string.Empty;
		strengthInfoAfterStatLabel2.text = string.Empty;
		
		UserDB.UserOwnedCharacter ownerCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		if(ownerCharacter == null)
		{
			return;
		}
		
		// Set rows apply only when the owner wears an exclusive set and
		// isMinStrengthGradeInSetWeapon holds for this slot type; otherwise the stat block returns
		// to x 0 and the set panel is hidden.
		if(ownerCharacter.weaponSlot.IsExclusiveWeaponSet(ownerCharacter.characterID) &&
		   ownerCharacter.weaponSlot.isMinStrengthGradeInSetWeapon(this.weaponSlot.slotType))
		{
			GameDB.WeaponInfo attackWeaponInfo = ownerCharacter.weaponSlot.GetEquipWeaponData(WeaponSlotType.Attack).weaponInfo;
			GameDB.WeaponInfo defenseWeaponInfo = ownerCharacter.weaponSlot.GetEquipWeaponData(WeaponSlotType.Defense).weaponInfo;
			GameDB.WeaponInfo accWeaponInfo = ownerCharacter.weaponSlot.GetEquipWeaponData(WeaponSlotType.Accessory).weaponInfo;
			
			// The set key joins the three equipped ids with underscores; for example, 101, 202 and
			// 303 give "101_202_303".
			string key = "";
			key += attackWeaponInfo.weapon_id;
			key += "_";
			key += defenseWeaponInfo.weapon_id;
			key += "_";
			key += accWeaponInfo.weapon_id;
			
			GameDB.WeaponSetInfo weaponSetInfoData = GameDB.instance.GetWeaponSetInfo(key);
			Dictionary<string, string> setStatInfoDic = ownerCharacter.weaponSlot.GetWeaponStrengthSetStatInfo(weaponSetInfoData);
			
			if(setStatInfoDic != null)
			{
				// Keys are localized stat names, checked in the order health, attack, defence,
				// weight, speed. The first one found fills row 1 and each later one writes row 2,
				// so with three or more, the last found holds row 2. Each value splits on '_' into
				// before and after; for example, "120_150" gives "120" and "150".
				if(setStatInfoDic.ContainsKey(Localization.instance.Get("HELPERCLASS_HEALTH")))
				{
					string statInfo = setStatInfoDic[Localization.instance.Get("HELPERCLASS_HEALTH")];
					string[] splitInfo = statInfo.Split('_');

					if(string.IsNullOrEmpty(strengthInfoStatNameLabel1.text))
					{
						strengthInfoStatNameLabel1.text = Localization.instance.Get("HELPERCLASS_HEALTH");
						strengthInfoBeforeStatLabel1.text = splitInfo[0];
						strengthInfoAfterStatLabel1.text = splitInfo[1];
					}
					else
					{
						strengthInfoStatNameLabel2.text = Localization.instance.Get("HELPERCLASS_HEALTH");
						strengthInfoBeforeStatLabel2.text = splitInfo[0];
						strengthInfoAfterStatLabel2.text = splitInfo[1];
					}
				}
				
				if(setStatInfoDic.ContainsKey(Localization.instance.Get("HELPERCLASS_ATTACK")))
				{
					string statInfo = setStatInfoDic[Localization.instance.Get("HELPERCLASS_ATTACK")];
					string[] splitInfo = statInfo.Split('_');

					if(string.IsNullOrEmpty(strengthInfoStatNameLabel1.text))
					{
						strengthInfoStatNameLabel1.text = Localization.instance.Get("HELPERCLASS_ATTACK");
						strengthInfoBeforeStatLabel1.text = splitInfo[0];
						strengthInfoAfterStatLabel1.text = splitInfo[1];
					}
					else
					{
						strengthInfoStatNameLabel2.text = Localization.instance.Get("HELPERCLASS_ATTACK");
						strengthInfoBeforeStatLabel2.text = splitInfo[0];
						strengthInfoAfterStatLabel2.text = splitInfo[1];
					}
				}
				
				if(setStatInfoDic.ContainsKey(Localization.instance.Get("HELPERCLASS_DEFENCE")))
				{
					string statInfo = setStatInfoDic[Localization.instance.Get("HELPERCLASS_DEFENCE")];
					string[] splitInfo = statInfo.Split('_');
					
					if(string.IsNullOrEmpty(strengthInfoStatNameLabel1.text))
					{
						strengthInfoStatNameLabel1.text = Localization.instance.Get("HELPERCLASS_DEFENCE");
						strengthInfoBeforeStatLabel1.text = splitInfo[0];
						strengthInfoAfterStatLabel1.text = splitInfo[1];
					}
					else
					{
						strengthInfoStatNameLabel2.text = Localization.instance.Get("HELPERCLASS_DEFENCE");
						strengthInfoBeforeStatLabel2.text = splitInfo[0];
						strengthInfoAfterStatLabel2.text = splitInfo[1];
					}
				}
				
				if(setStatInfoDic.ContainsKey(Localization.instance.Get("HELPERCLASS_WEIGHT")))
				{
					string statInfo = setStatInfoDic[Localization.instance.Get("HELPERCLASS_WEIGHT")];
					string[] splitInfo = statInfo.Split('_');
					
					if(string.IsNullOrEmpty(strengthInfoStatNameLabel1.text))
					{
						strengthInfoStatNameLabel1.text = Localization.instance.Get("HELPERCLASS_WEIGHT");
						strengthInfoBeforeStatLabel1.text = splitInfo[0];
						strengthInfoAfterStatLabel1.text = splitInfo[1];
					}
					else
					{
						strengthInfoStatNameLabel2.text = Localization.instance.Get("HELPERCLASS_WEIGHT");
						strengthInfoBeforeStatLabel2.text = splitInfo[0];
						strengthInfoAfterStatLabel2.text = splitInfo[1];
					}
				}
				
				if(setStatInfoDic.ContainsKey(Localization.instance.Get("HELPERCLASS_SPEED")))
				{
					string statInfo = setStatInfoDic[Localization.instance.Get("HELPERCLASS_SPEED")];
					string[] splitInfo = statInfo.Split('_');
					
					if(string.IsNullOrEmpty(strengthInfoStatNameLabel1.text))
					{
						strengthInfoStatNameLabel1.text = Localization.instance.Get("HELPERCLASS_SPEED");
						strengthInfoBeforeStatLabel1.text = splitInfo[0];
						strengthInfoAfterStatLabel1.text = splitInfo[1];
					}
					else
					{
						strengthInfoStatNameLabel2.text = Localization.instance.Get("HELPERCLASS_SPEED");
						strengthInfoBeforeStatLabel2.text = splitInfo[0];
						strengthInfoAfterStatLabel2.text = splitInfo[1];
					}
				}
				
				// If no stat matched, it returns with the set panel and the stat block position
				// left as before.
				if(string.IsNullOrEmpty(strengthInfoStatNameLabel1.text))
				{
					return;
				}
				
				if(string.IsNullOrEmpty(strengthInfoStatNameLabel2.text))
				{
					// Arrow2 is hidden when row 2 is empty; nothing in this method turns it back
					// on.
					arrowIcon2.SetActive(false);
				}
				
				// While set rows are shown, the main stat block shifts to x -140.
				uiBeforeStat.transform.parent.localPosition = new Vector3(-140f, uiBeforeStat.transform.parent.localPosition.y, uiBeforeStat.transform.parent.localPosition.z);
				
				weaponSetStrengthInfo.SetActive(true);
			}
		}
		else
		{
			uiBeforeStat.transform.parent.localPosition = new Vector3(0f, uiBeforeStat.transform.parent.localPosition.y, uiBeforeStat.transform.parent.localPosition.z);
			weaponSetStrengthInfo.SetActive(false);
		}		
	}
}
