/*
 * Runs the character fusion screen, where a target character, whose serial is read from
 * MemPlayerPrefs, is combined with material characters picked from a unit inventory. Awake filters
 * the inventory down to characters that fit the target. Start draws the target and picks a layout:
 * the two-character layout when the target's grade is below 4, or the composition_6 panel when it
 * is 4 or higher. Clicking an inventory item fills the material slot and updates the cost and the
 * result preview. Starting a fusion checks weapon space and silver, asks for confirmation and
 * sends the request; the reply updates UserDB and shows the result UI.
 */
using UnityEngine;
using System.Collections.Generic;

public class CompositionScene : MonoBehaviour {
	public UITexture bg;
	public CompositionuUnit[] unitslots;
	public GameObject compositionPanel_1;
	public GameObject compositionPanel_2;
	public CompositionPanel_2 composition_6;

	public UISprite targetClassIcon;
	public UILabel targetName;
	public UILabel targetAwakening;
	public GameObject targetGrade;
	public GameObject targetSprite;
	public UISprite resultClassIcon;
	public UILabel resultName;
	public UILabel resultAwakening;
	public GameObject resultGrade;
	public GameObject resultSprite;
	public GameObject resultBGImage;
	public UnitInventory unitInventory;
	public UILabel CostLabel;
	public GameObject compositionButton;
	public GameObject QuestionMark;
	public GameObject sourceCancelBtn;
	public GameObject gradeMark;
	public UILabel emptyWarningLabel;

	/// <summary>
	/// Serial of the most recently clicked inventory item; it is reset to 0 once that character has
	/// been placed in slot 0.
	/// </summary>
	private long selectSerial;

	/// <summary>
	/// Serial of the character being fused into, read in Awake; 0 means none. Most methods look it
	/// up without checking it first.
	/// </summary>
	private long targetSerial;
	/// <summary>
	/// Serial of the material in slot 0 in the two-character layout; 0 means the slot is empty.
	/// </summary>
	private long sourceSerial;

	/// <summary>
	/// 오브젝트 초기화 함수.
	/// </summary>
	void Awake()
	{
		Texture tex = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;
		bg.mainTexture = tex;

		// Must be read before the loop below, because every candidate is compared against this
		// target's grade and max level.
		targetSerial = MemPlayerPrefs.instance.GetInt64("UnitTrainingScene.TrainingCharacterSrl", 0);
		UserDB.UserOwnedCharacter targetCharacterInfo = UserDB.instance.GetUserOwnedCharacter(targetSerial);

		// Serials collected here are hidden from the inventory.
		List<long> exceptSerial = new List<long>();

		List<UserDB.UserOwnedCharacter> clist = UserDB.instance.GetAllUserOwnedCharacters();
		foreach ( UserDB.UserOwnedCharacter chr in clist)
		{
			// In grade-4 fusion, a mercenary at max strength for its grade skips the test below,
			// so it stays listed whatever its level or grade.
			if (IsFusionGrade6() && chr.characterInfo.characterType == (int)CharacterType.Mercenary && chr.strengthGrade == UserDB.instance.MaxStrength(chr.grade))
				continue;

			// Any other character is hidden unless all three hold: its level equals the target's
			// max_level, its strength is the max for its own grade, and its grade equals the
			// target's. Example: target grade 3, candidate grade 3 at max level but one strength
			// step short, so it is hidden.
			if ( chr.level != targetCharacterInfo.characterInfo.max_level ||
				chr.strengthGrade != UserDB.instance.MaxStrength(chr.grade) ||
				targetCharacterInfo.grade != chr.grade)
				exceptSerial.Add(chr.characterSerial);
		}

		UnitInventory.ActivationOption unitSelection = UnitInventory.ActivationOption.SingleSelect;
		UnitInventory.UnitFilter unitType = (UnitInventory.UnitFilter)0;

		unitInventory.Initialize(unitSelection, unitType, exceptSerial);
		unitInventory.SetItemClickDelegate(OnUnitItemClick);

		compositionButton.SetActive(false);
		sourceCancelBtn.SetActive(false);

		if (unitInventory.GetInvenItemCount() > 0)
			emptyWarningLabel.gameObject.SetActive(false);
	}

	/// <summary>
	/// 초기화.
	/// </summary>
	void Start()
	{
		// Each slot's GameObject is renamed to its index, so the slots become "0", "1", and so on.
		int index = 0;
		foreach (CompositionuUnit so in unitslots)
		{
			so.name = (index++).ToString();
		}

		if (targetSerial > 0 )
		{
			// Removes the target from the list so it cannot be picked as its own material.
			unitInventory.RemoveItem(targetSerial);
			unitInventory.Refresh();

			// Stores the target under the key that OnCloseResult later resets to 0.
			if ( CommonTools.LastLevelName == "UnitMgrScene"  )
			{
				MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl",targetSerial);
			}
		}

		UserDB.UserOwnedCharacter c = UserDB.instance.GetUserOwnedCharacter(targetSerial);
		// Grade below 4 uses this scene's own slot and preview. Grade 4 or higher hands everything
		// to composition_6.
		if (c.grade < 4)
		{
			compositionPanel_2.SetActive(false);

			tk2dAnimatedSprite charSprite = targetSprite.GetComponent<tk2dAnimatedSprite>();
			GameObject spriteObj = AssetBundleManager.instance.LoadCharacterAsset(c.characterInfo.GetCharacterPrefabName(c.strengthGrade));
			charSprite.anim = spriteObj.GetComponent<tk2dAnimatedSprite>().anim;
			charSprite.color = spriteObj.GetComponent<tk2dAnimatedSprite>().color;
			charSprite.Play("idle");

			targetName.text = c.characterInfo.name;
			ClassGrade classGrade = targetGrade.GetComponent<ClassGrade>();
			classGrade.UpdateGrade(c.characterInfo.grade);
			targetClassIcon.spriteName = "Unit_CharacInfo_ClassIcon_" + ((int)c.characterInfo.classType).ToString();
			targetAwakening.text = string.Format("+{0}", c.strengthGrade);

			// The preview grade is one above the catalog grade, capped at 4. Example: 2 gives 3,
			// and 3 gives 4.
			int resultGrade = (c.characterInfo.grade >= 4) ? 4 : c.characterInfo.grade + 1;
			ClassGrade resultClassGrade = this.resultGrade.GetComponent<ClassGrade>();
			resultClassGrade.UpdateGrade(resultGrade);

			UISprite gradeMark = this.gradeMark.GetComponent<UISprite>();
			gradeMark.spriteName = CharacterHelper.GetGradeMark(resultGrade , false);
			gradeMark.MakePixelPerfect();
		}
		else
		{
			compositionPanel_2.SetActive(true);
			composition_6.SetTargetCharacter(targetSerial);
		}

		// Starts with a silhouette preview, the mixed-class icon and a cost of 0 until a material
		// is picked.
		ShowResultCharacter(0);
		ShowClassIcon(CharacterClass.All);
		CostLabel.text = "0";

	}

	/// <summary>
	/// True only when a target exists and its owned grade is exactly 4. Awake calls this too; that
	/// works because targetSerial is set earlier in Awake.
	/// </summary>
	public bool IsFusionGrade6()
	{
		if (targetSerial <= 0)
			return false;

		UserDB.UserOwnedCharacter c = UserDB.instance.GetUserOwnedCharacter(targetSerial);
		if ( c.grade == 4 )
			return true;

		return false;
	}

	/// <summary>
	/// Items whose serial is 0 or less are ignored. Otherwise the click is handled by the layout
	/// that matches the target's grade.
	/// </summary>
	public void OnUnitItemClick(UnitInventory.ItemData itemData)
	{
		selectSerial = itemData.characterSerial;

		if (selectSerial > 0)
		{
			UserDB.UserOwnedCharacter targetChr = UserDB.instance.GetUserOwnedCharacter(targetSerial);
			GameDB.CharacterInfo targetCharacterInfo = GameDB.instance.GetCharacterInfo(targetChr.characterID);

			if (targetChr.grade < 4)
			{
				// The previous material goes back to the inventory before the new one is taken
				// out, so only one material is out of the list at a time.
				if (sourceSerial > 0)
					unitInventory.AddItem(sourceSerial);

				unitInventory.RemoveItem(selectSerial);
				unitInventory.Refresh();

				// 결과 슬롯에 같은 캐릭이 있다면 해당 슬롯을 삭제함.
				foreach (CompositionuUnit so in unitslots)
				{
					if (so.objectserial == selectSerial)
					{
						so.RemoveItem();
					}
				}

				// 합성 재료 슬롯에 선택한 캐릭 넣기.
				unitslots[0].SetItem(selectSerial);
				// sourceSerial is then read back from the slot rather than from the click.
				selectSerial = 0;

				// 합성재료 캐릭터.
				sourceSerial = unitslots[0].objectserial;

				if (sourceSerial != 0)
				{
					// The pair is always ordered target first, then source, matching the lists
					// built in OnStartComposition and OnConfirmComposition.
					List<long> exper = new List<long>();
					exper.Add(targetSerial);
					exper.Add(sourceSerial);

					CostLabel.text = UnitSlotHelper.GetFusionCost(exper).ToString();

					compositionButton.SetActive(true);
					sourceCancelBtn.SetActive(true);

					// A result of 0 means no chart entry matched, and the preview stays a
					// silhouette.
					int resultId = SearchCompositionResult();

					if (resultId > 0)
					{
						ShowResultCharacter(resultId);
					}
					else
					{
						ShowResultCharacter(0);
					}

					UserDB.UserOwnedCharacter sourceChr = UserDB.instance.GetUserOwnedCharacter(sourceSerial);
					GameDB.CharacterInfo sourceCharacterInfo = GameDB.instance.GetCharacterInfo(sourceChr.characterID);

					// The result icon shows a class only when target and material share it;
					// otherwise it shows the mixed icon.
					if (targetCharacterInfo.classType == sourceCharacterInfo.classType)
						ShowClassIcon(targetCharacterInfo.classType);
					else
						ShowClassIcon(CharacterClass.All);
				}
				else
				{
					OffCompositionStart();
				}
			}
			else
			{
				// composition_6 updates its own slots and the inventory for this click.
				composition_6.OnUnitItemClick(targetChr , itemData , unitInventory);

				// The list is indexed up to [3] here. This branch only switches the button on; it
				// is switched off through OffCompositionStart when the entry at [1] is negative.
				List<long> exper = composition_6.GetFusionCharacterList() ;
				CostLabel.text = UnitSlotHelper.GetFusionCost(exper).ToString();

				if (exper[0] > 0 && exper[1] > 0 && exper[2] > 0 && exper[3] > 0)
				{
					compositionButton.SetActive(true);
				}

				if(exper[1] < 0)
				{
					OffCompositionStart();
				}
			}
		}
	}

	/// <summary>
	/// Puts the material back into the inventory, empties slot 0 and resets the cost, the preview
	/// and the button.
	/// </summary>
	public void OnSourceCancel()
	{
		// 인벤토리에 return
		if (sourceSerial > 0)
		{
			unitslots[0].RemoveItem();
			unitInventory.AddItem(sourceSerial);
			unitInventory.Refresh();
			sourceSerial = 0;
		}

		sourceCancelBtn.SetActive(false);

		OffCompositionStart();
	}

	/// <summary>
	/// Resets only the display. The slots and sourceSerial are left as they are.
	/// </summary>
	private void OffCompositionStart()
	{
		CostLabel.text = "0";
		ShowResultCharacter(0);
		compositionButton.SetActive(false);
	}

	/// <summary>
	/// Builds the same serial list that OnConfirmComposition sends, then checks weapon space and
	/// silver before asking for confirmation.
	/// </summary>
	public void OnStartComposition()
	{
		List<long> exper = new List<long>();
		if (IsFusionGrade6())
		{
			exper = composition_6.GetFusionCharacterList();
		}
		else
		{
			exper.Add(targetSerial);
			exper.Add(sourceSerial);
		}

		int equippedWeaponCount = 0;

		// Adds up the weapons equipped on every listed character; entries of 0 or less are
		// skipped.
		foreach (long v in exper)
		{
			if (v > 0)
			{
				UserDB.UserOwnedCharacter chr = UserDB.instance.GetUserOwnedCharacter(v);
				equippedWeaponCount += chr.weaponSlot.GetWeaponCount();
			}
		}

		int maxSpace = UserDB.instance.GetWeaponInvenMaxCount();
		int currSpace = UserDB.instance.GetTotalWeaponCount();
		// Example: max 100, currently held 95 and 6 equipped gives 101 > 100, so a popup offers to
		// open the weapon screen instead.
		if( (currSpace + equippedWeaponCount) > maxSpace )
		{
			UIPopup popup = CommonTools.MessageBox(Localization.instance.Get("FUSION_WEAPON_SPACE_MSG"),
					UIPopupType.YN, OnOpenWeapon);

			popup.ChangeTitle(Localization.instance.Get("COMMONTOOLS_MSG01"));
			popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("WEAPON"));
			popup.ChangeButtonName(UIPopupState.CANCEL, Localization.instance.Get("CANCEL_BUTTON"));
			return;
		}
		

		// Uses the same cost function as the cost label.
		if (UserDB.instance.silver < UnitSlotHelper.GetFusionCost(exper))
		{
			CommonTools.MessageBox(Localization.instance.Get("COMPOSITION_NOMONEY")
				, UIPopupType.OK);
			return;
		}

		CommonTools.MessageBox(Localization.instance.Get("COMPOSITION_START")
				, UIPopupType.YN, OnConfirmComposition);
	}

	public void OnOpenWeapon( UIPopupState state )
	{
		// Only the submit button leaves for the Weapon level; cancel just closes the popup.
		if( state == UIPopupState.SUBMIT )
		{
			CommonTools.LoadLevel("Weapon");
		}
	}

	private void OnConfirmComposition(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// The list is rebuilt here, so it reflects the slots as they are at the moment of
			// confirmation.
			List<long> exper = new List<long>();

			if (IsFusionGrade6())
			{
				exper = composition_6.GetFusionCharacterList();
			}
			else
			{
				exper.Add(targetSerial);
				exper.Add(sourceSerial);
			}

			// Input stays locked until OnCompositionResult unlocks it, which it does first,
			// whether or not there was an error.
			CommonTools.LockInputForNGUI();
			StartCoroutine(NetworkManager.instance.RequestCharacterFusion(exper, OnCompositionResult));
		}
	}

	private void OnCompositionResult(Dictionary<string, object> result, string error)
	{
		CommonTools.UnlockInputForNGUI();

		// On error nothing local changes, so the slots and the inventory stay as they were.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		// 새로 생성된 캐릭 정보.
		Dictionary<string, object> newChrDic = result["NEWCHAR"] as Dictionary<string, object>;
		UserDB.UserOwnedCharacter newChr = new UserDB.UserOwnedCharacter(newChrDic);

		// The new character is added before the deleted ones are removed.
		UserDB.instance.AddUserOwnedCharacter(newChr , true);

		// 소멸된 캐릭터 리스트
		List<object> delCharacters = result["DEL_CHAR_LIST"] as List<object>;

		// 편성캐릭이 삭제되는 가를 체크
		int slotId = UserDB.instance.GetSlotIDByCharacterSrl(System.Convert.ToInt64( delCharacters[0] ));
		if( slotId != -1 )
		{
			UserDB.instance.SetCharacterSerialInParty(slotId, newChr.characterSerial, -1);

			NetworkCommonHandler.instance.StartCoroutine(NetworkManager.instance.RequestSetUserCharacterSlotInfo(
				UserDB.instance.activeUnit, UserDB.instance.GetCharacterSlotInfo(),
				new NetworkManager.ResultHandler(UserDB.instance.OnSetUserCharacterSlotInfoResult)));
		}

		foreach (object chr in delCharacters)
	 	{
			UserDB.instance.RemoveUserOwnedCharacter(System.Convert.ToInt64(chr));
		}


		int cost = System.Convert.ToInt32(result["COST"]);
		// Silver is reduced by the server's COST value, not the local estimate.
		UserDB.instance.silver -= cost;


		// 장착됐던 무기 인벤에서 필터한다.
		List<object> equippedWeapons = result["EQUIP_WEAPONS"] as List<object>;

		// Each entry in EQUIP_WEAPONS removes one of that weapon ID from the inventory.
		foreach (object weapon in equippedWeapons)
		{
			int weaponId = System.Convert.ToInt32(weapon);

			UserDB.instance.RemoveWeaonFromInventory(weaponId, 1);
		}


		// The close delegate is registered before the UI opens, so closing the result returns
		// through OnCloseResult.
		CharacterResultUI.SetCloseDelegate(OnCloseResult);
		CharacterResultUI.ShowCompositionUI( newChr.characterSerial, newChr.exp );
	}

	public void OnCloseResult()
	{
		// Clears the key set in Start before going back to the previous level.
		MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl" , 0);

		CommonTools.BackToLastLevel();
	}

	/// <summary>
	/// 결가창 직업 아이콘 보여주는 함수.
	/// </summary>
	private void ShowClassIcon(CharacterClass classType)
	{
		resultClassIcon.gameObject.SetActive(true);

		// The mixed icon reuses the sprite name numbered by CharacterClass.Num.
		if (classType == CharacterClass.All)
			resultClassIcon.spriteName = "Unit_CharacInfo_ClassIcon_" + ((int)CharacterClass.Num).ToString();
		else
			resultClassIcon.spriteName = "Unit_CharacInfo_ClassIcon_" + ((int)classType).ToString();
	}

	/// <summary>
	/// 결가창 캐릭터 보여주는 함수.
	/// </summary>
	private void ShowResultCharacter(int id)
	{
		// 합성이 안되는 재료.
		if (id == 0)
		{
			UserDB.UserOwnedCharacter c = UserDB.instance.GetUserOwnedCharacter(targetSerial);
			
			GameObject spriteObj = AssetBundleManager.instance.LoadCharacterAsset(c.characterInfo.GetCharacterPrefabName(c.strengthGrade));
			tk2dAnimatedSprite charSprite = resultSprite.GetComponent<tk2dAnimatedSprite>();
			charSprite.anim = spriteObj.GetComponent<tk2dAnimatedSprite>().anim;
			charSprite.color = new Color32(0, 0, 0, 200);
			charSprite.Play("idle");

			resultName.gameObject.SetActive(false);
			resultAwakening.gameObject.SetActive(false);
			resultBGImage.SetActive(false);
			QuestionMark.SetActive(true);
		}
		else
		{
			GameDB.CharacterInfo resultCharacter = GameDB.instance.GetCharacterInfo(id);

			int strength = 0;

			GameObject spriteObj = AssetBundleManager.instance.LoadCharacterAsset(resultCharacter.GetCharacterPrefabName(strength));
			tk2dAnimatedSprite charSprite = resultSprite.GetComponent<tk2dAnimatedSprite>();
			charSprite.anim = spriteObj.GetComponent<tk2dAnimatedSprite>().anim;
			charSprite.color = spriteObj.GetComponent<tk2dAnimatedSprite>().color;
			charSprite.Play("idle");

			resultName.gameObject.SetActive(true);
			resultGrade.SetActive(true);
			resultAwakening.gameObject.SetActive(true);
			resultBGImage.SetActive(true);
			resultName.text = resultCharacter.name;
			ClassGrade classGrade = resultGrade.GetComponent<ClassGrade>();
			classGrade.UpdateGrade(resultCharacter.grade);
			resultAwakening.text = "+" + strength.ToString();
			QuestionMark.SetActive(false);
		}
	}

	/// <summary>
	/// 캐릭터의 합성 결과를 검색한다.
	/// </summary>
	/// <returns>The composition result.</returns>
	private int SearchCompositionResult()
	{
		int result = 0;
		int[] requier = new int[2];
		requier[0] = UserDB.instance.GetUserOwnedCharacter(targetSerial).characterID;
		requier[1] = UserDB.instance.GetUserOwnedCharacter(sourceSerial).characterID;

		List<GameDB.FusionChartInfo> chartList = GameDB.instance.GetFusionChartList();

		foreach (GameDB.FusionChartInfo info in chartList)
		{
			if (info.material_id[0] == requier[0] && info.material_id[1] == requier[1])
			{
				result = info.result_id;
				break;
			}
		}

		return result;
	}

	private void OnClickTarget()
	{
		// Opens the character info popup with the equip button hidden; does nothing when no target
		// is set.
		if (targetSerial > 0)
		{
			UserDB.UserOwnedCharacter pu = UserDB.instance.GetUserOwnedCharacter(targetSerial);			
			CharacterInfoUI.Show(pu);
			CharacterInfoUI.ShowButton("equip",false);
		}
	}

	private void OnClickSource()
	{
		// Same as OnClickTarget, but for the material in slot 0.
		if (sourceSerial > 0)
		{
			UserDB.UserOwnedCharacter pu = UserDB.instance.GetUserOwnedCharacter(sourceSerial);
			CharacterInfoUI.Show(pu);
			CharacterInfoUI.ShowButton("equip",false);
		}
	}

}
