/*
 * Drives the unit evolution screen: it loads one owned character, shows up to three evolution
 * results (tabs A, B and C), and collects material units into three capped buckets that match the
 * material IDs and counts of the selected type. Awake reads the target and its evolution data and
 * builds the inventory, then Start draws the material slots, the result preview and the tabs.
 * Inventory clicks go through SelectMaterial, and UpdateMaterialCharacter redraws the slots and
 * enables the evolve button only when CanStartEvolution passes. Confirming sends the request. The
 * result handler updates UserDB, slides the side panels out and shows the result popup, and
 * OnCloseResult resets the buckets and returns to the previous scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitEvolutionScene : MonoBehaviour
{
	public UITexture bg;

	public UISprite ClassIcon;

	public UILabel CostLabel;

	public GameObject targetGrade;

	public GameObject targetSprite;

	public UnitInventory unitInventory;

	public UnitDisplaySlot unitDisplaySlot_1;

	public UnitDisplaySlot unitDisplaySlot_2;

	public UnitDisplaySlot unitDisplaySlot_3;

	public GameObject NoEvolution;

	public UILabel HpLabel;

	public UILabel PowerLabel;

	public UILabel DefenseLabel;

	public UILabel SpeedLabel;

	public UILabel MassLabel;

	public UISprite skill_0;

	public UISprite skill_1;

	public UISprite skill_2;

	public UISprite skill_3;

	/// <summary>
	/// Serial of the character being evolved, read in Awake from the key the training scene writes;
	/// it defaults to 0 when the key is absent.
	/// </summary>
	private long targetSerial;

	public GameObject titleCaptionn;

	public GameObject titleMovePos;

	public UILabel need_material_1_count;

	public UILabel need_material_2_count;

	public UILabel need_material_3_count;

	public UILabel current_material_1_count;

	public UILabel current_material_2_count;

	public UILabel current_material_3_count;

	public GameObject removeMaterialButton_1;

	public GameObject removeMaterialButton_2;

	public GameObject removeMaterialButton_3;

	public UIImageButton selectButtonA;

	public UIImageButton selectButtonB;

	public UIImageButton selectButtonC;

	public UILabel NameLabel_A;

	public UILabel NameLabel_B;

	public UILabel NameLabel_C;

	public GameObject TopUI;

	public GameObject LeftUI;

	public GameObject RightUI;

	public UIImageButton evolutionButton;

	private UserDB.UserOwnedCharacter targetCharacter;

	private GameDB.CharacterEvolutionInfo evolutionInfo;

	/// <summary>
	/// Which of the A/B/C recipes is active; it selects the material IDs, counts and result in
	/// every lookup. Until a tab calls UpdateCharacter it holds the enum's default value.
	/// </summary>
	private EvolutionType selectedEvolutionType;

	public GameObject noEvolutionMsg;

	/// <summary>
	/// True while the target is below its max level. In that case the screen is browse-only: the
	/// evolve button stays hidden, the no-evolution message shows and the button's enabled state is
	/// never recomputed.
	/// </summary>
	private bool isFreeView;

	/// <summary>
	/// Serials the server reported as consumed. They are collected in the result handler and
	/// removed from the inventory list only when the result popup closes.
	/// </summary>
	private List<long> materialSerials = new List<long>();

	/// <summary>
	/// Selected units for material slot 1, keyed by serial. The item data is kept so a removal can
	/// also clear the item's selection mark in the inventory. Slots 2 and 3 work the same way with
	/// their own IDs and counts.
	/// </summary>
	private Dictionary<long, UnitInventory.ItemData> material_1 = new Dictionary<long, UnitInventory.ItemData>();

	private Dictionary<long, UnitInventory.ItemData> material_2 = new Dictionary<long, UnitInventory.ItemData>();

	private Dictionary<long, UnitInventory.ItemData> material_3 = new Dictionary<long, UnitInventory.ItemData>();

	private void Awake()
	{
		// Awake runs before Start, so the target and its evolution info are loaded before any UI
		// method reads them.
		targetSerial = MemPlayerPrefs.instance.GetInt64("UnitTrainingScene.TrainingCharacterSrl", 0L);
		targetCharacter = UserDB.instance.GetUserOwnedCharacter(targetSerial);
		evolutionInfo = GameDB.instance.GetCharacterEvolutionInfo(targetCharacter.characterID);
		InitInventory();
	}

	public void InitInventory()
	{
		// Gathers serials to hand to the inventory: the target itself, every unit whose ID matches
		// none of the three material IDs of the selected recipe, and any unit with guild mercenary
		// info.
		List<long> list = new List<long>();
		List<UserDB.UserOwnedCharacter> allUserOwnedCharacters = UserDB.instance.GetAllUserOwnedCharacters();
		foreach (UserDB.UserOwnedCharacter item in allUserOwnedCharacters)
		{
			if (targetSerial == item.characterSerial)
			{
				list.Add(item.characterSerial);
				continue;
			}
			UserDB.UserOwnedCharacter userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(item.characterSerial);
			// The three material IDs are checked for the current selectedEvolutionType only. A
			// non-matching unit that is also a mercenary is added twice.
			if (userOwnedCharacter.characterID != evolutionInfo.material[selectedEvolutionType].material_id[0] && userOwnedCharacter.characterID != evolutionInfo.material[selectedEvolutionType].material_id[1] && userOwnedCharacter.characterID != evolutionInfo.material[selectedEvolutionType].material_id[2])
			{
				list.Add(item.characterSerial);
			}
			if (UserDB.instance.GetGuildMercenaryInfo(item.characterSerial) != null)
			{
				list.Add(item.characterSerial);
			}
		}
		UnitInventory.ActivationOption activatedOption = UnitInventory.ActivationOption.MultiSelect;
		// Besides the serial list, these flags make the inventory drop units that are arranged, in
		// training or consumption-locked.
		UnitInventory.UnitFilter unitFilter = UnitInventory.UnitFilter.ExceptArrangedUnit | UnitInventory.UnitFilter.ExceptTrainingUnit | UnitInventory.UnitFilter.ExceptConsumptionLockUnit;
		unitInventory.RemoveAllItem();
		unitInventory.Initialize(activatedOption, unitFilter, list);
		// Each click on a multi-select item is routed to OnUnitItemClick with its new selected
		// state.
		unitInventory.SetMultiClickDelegate(OnUnitItemClick);
		// Evolution is offered only at max level. For example, a level 29 unit with max_level 30
		// sets isFreeView to true.
		if (targetCharacter.level < targetCharacter.characterInfo.max_level)
		{
			isFreeView = true;
		}
		else
		{
			isFreeView = false;
		}
	}

	private void Start()
	{
		bg.mainTexture = (AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture);
		UpdateMaterialCharacter();
		// An empty inventory after filtering means no usable units are available, so the
		// no-evolution panel is shown.
		if (unitInventory.GetInvenItemCount() == 0)
		{
			NoEvolution.SetActive(true);
		}
		// Coming from the unit manager, the target serial is stored so that scene can reopen it.
		// OnCloseResult resets this key to 0 after it re-runs Start.
		if (CommonTools.LastLevelName == "UnitMgrScene")
		{
			MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", targetSerial);
		}
		UpdateCharacter(selectedEvolutionType);
		UpdateInfo();
		// Tab A is marked selected here whatever type UpdateCharacter just drew.
		// UpdateButtonStatus sets all three tabs again whenever a tab is picked.
		selectButtonA.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(true);
		if (ConditionalTutorialController.IsActive())
		{
			int enableTutorialID = ConditionalTutorialController.inst.GetEnableTutorialID();
			ConditionalTutorialController.inst.StartTutorial(enableTutorialID);
		}
	}

	private void UpdateInfo()
	{
		UpdateEvolutionButton();
		CostLabel.text = evolutionInfo.cost.ToString();
		// UpdateEvolutionButton may have just shown the button; in browse-only mode it is hidden
		// again here and the message is shown instead.
		if (isFreeView)
		{
			evolutionButton.gameObject.SetActive(false);
			noEvolutionMsg.SetActive(true);
		}
	}

	public void UpdateCharacter(EvolutionType type)
	{
		// The type is stored before the null check, so the selection changes even when there is no
		// evolution data to draw.
		selectedEvolutionType = type;
		if (evolutionInfo == null)
		{
			return;
		}
		GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(evolutionInfo.material[type].result_id);
		if (characterInfo != null)
		{
			// The preview sprite reuses the animation library and tint of the result character's
			// loaded prefab and then plays its idle clip.
			tk2dAnimatedSprite component = targetSprite.GetComponent<tk2dAnimatedSprite>();
			GameObject gameObject = AssetBundleManager.instance.LoadCharacterAsset(characterInfo.GetCharacterPrefabName(0));
			component.anim = gameObject.GetComponent<tk2dAnimatedSprite>().anim;
			component.color = gameObject.GetComponent<tk2dAnimatedSprite>().color;
			component.Play("idle");
			ClassIcon.spriteName = characterInfo.GetClassIcon(false);
			ClassGrade component2 = targetGrade.GetComponent<ClassGrade>();
			component2.UpdateGrade(characterInfo.grade);
			// Each stat label shows CharacterHelper.GetStat for the result character ID with the
			// fixed arguments 0 and 1.
			HpLabel.text = CharacterHelper.GetStat(eStatType.HP, characterInfo.characterID, 0, 1).ToString();
			PowerLabel.text = CharacterHelper.GetStat(eStatType.Power, characterInfo.characterID, 0, 1).ToString();
			DefenseLabel.text = CharacterHelper.GetStat(eStatType.Defence, characterInfo.characterID, 0, 1).ToString();
			SpeedLabel.text = CharacterHelper.GetStat(eStatType.Speed, characterInfo.characterID, 0, 1).ToString();
			MassLabel.text = CharacterHelper.GetStat(eStatType.Mass, characterInfo.characterID, 0, 1).ToString();
			// The four skill icons come from the leader skill, the character skill and the first
			// two entries of add_character_skill_id. The array must therefore hold at least two
			// IDs, and each lookup must return an entry.
			GameDB.LeaderSkillInfo leaderSkillInfo = GameDB.instance.GetLeaderSkillInfo(characterInfo.leader_skill_id);
			skill_0.spriteName = leaderSkillInfo.icon;
			GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(characterInfo.character_skill_id);
			skill_1.spriteName = skillInfo.icon;
			GameDB.SkillInfo skillInfo2 = GameDB.instance.GetSkillInfo(characterInfo.add_character_skill_id[0]);
			skill_2.spriteName = skillInfo2.icon;
			GameDB.SkillInfo skillInfo3 = GameDB.instance.GetSkillInfo(characterInfo.add_character_skill_id[1]);
			skill_3.spriteName = skillInfo3.icon;
			// The tab highlight is updated only when the result character exists, so a type with
			// no result leaves the tabs as they were.
			UpdateButtonStatus(type);
		}
	}

	private void UpdateButtonStatus(EvolutionType selectedType)
	{
		if (selectedType == EvolutionType.A)
		{
			// The selected tab gets a near-white label and SelectButton(true); the other two get a
			// dark brown label and SelectButton(false).
			NameLabel_A.color = new Color32(byte.MaxValue, 245, byte.MaxValue, byte.MaxValue);
			NameLabel_B.color = new Color32(58, 41, 34, byte.MaxValue);
			NameLabel_C.color = new Color32(58, 41, 34, byte.MaxValue);
			selectButtonA.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(true);
			selectButtonB.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(false);
			selectButtonC.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(false);
		}
		else if (selectedType == EvolutionType.B)
		{
			NameLabel_A.color = new Color32(58, 41, 34, byte.MaxValue);
			NameLabel_B.color = new Color32(byte.MaxValue, 245, byte.MaxValue, byte.MaxValue);
			NameLabel_C.color = new Color32(58, 41, 34, byte.MaxValue);
			selectButtonA.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(false);
			selectButtonB.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(true);
			selectButtonC.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(false);
		}
		else if (selectedType == EvolutionType.C)
		{
			NameLabel_A.color = new Color32(58, 41, 34, byte.MaxValue);
			NameLabel_B.color = new Color32(58, 41, 34, byte.MaxValue);
			NameLabel_C.color = new Color32(byte.MaxValue, 245, byte.MaxValue, byte.MaxValue);
			selectButtonA.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(false);
			selectButtonB.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(false);
			selectButtonC.transform.GetComponent<EvolutionSelectTabButton>().SelectButton(true);
		}
	}

	public void OnUnitItemClick(UnitInventory.ItemData itemData, bool select)
	{
		// The bucket is updated first so that the redraw below sees the new counts.
		SelectMaterial(itemData.characterSerial, select, itemData);
		UpdateMaterialCharacter();
	}

	private void UpdateEvolutionButton()
	{
		// The button is shown here only outside browse-only mode; whether it is enabled is decided
		// in UpdateMaterialCharacter.
		if (!isFreeView)
		{
			evolutionButton.gameObject.SetActive(true);
		}
		if (evolutionInfo != null)
		{
			GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(evolutionInfo.material[EvolutionType.A].result_id);
			if (characterInfo != null)
			{
				NameLabel_A.text = characterInfo.name;
			}
			else
			{
				// A recipe type whose result character is not in GameDB has its tab hidden, so it
				// cannot be picked.
				selectButtonA.gameObject.SetActive(false);
			}
			GameDB.CharacterInfo characterInfo2 = GameDB.instance.GetCharacterInfo(evolutionInfo.material[EvolutionType.B].result_id);
			if (characterInfo2 != null)
			{
				NameLabel_B.text = characterInfo2.name;
			}
			else
			{
				selectButtonB.gameObject.SetActive(false);
			}
			GameDB.CharacterInfo characterInfo3 = GameDB.instance.GetCharacterInfo(evolutionInfo.material[EvolutionType.C].result_id);
			if (characterInfo3 != null)
			{
				NameLabel_C.text = characterInfo3.name;
			}
			else
			{
				selectButtonC.gameObject.SetActive(false);
			}
		}
	}

	private void SelectMaterial(long characterSrl, bool selected, UnitInventory.ItemData itemData)
	{
		int num = evolutionInfo.material[selectedEvolutionType].material_id[0];
		int num2 = evolutionInfo.material[selectedEvolutionType].material_id[1];
		int num3 = evolutionInfo.material[selectedEvolutionType].material_id[2];
		int num4 = evolutionInfo.material[selectedEvolutionType].material_count[0];
		int num5 = evolutionInfo.material[selectedEvolutionType].material_count[1];
		int num6 = evolutionInfo.material[selectedEvolutionType].material_count[2];
		UserDB.UserOwnedCharacter userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		// The unit goes to the first slot whose material ID equals its character ID; when two
		// slots share an ID, the earlier slot takes every such unit.
		if (userOwnedCharacter.characterID == num)
		{
			if (selected)
			{
				// A slot accepts units until it reaches its required count. For example, with
				// material_count[0] = 2 and two units already held, a third click is rejected and
				// SetSelectedForceWithUi(false) clears the mark just placed on that item.
				if (material_1.Count < num4)
				{
					material_1.Add(characterSrl, itemData);
				}
				else
				{
					itemData.SetSelectedForceWithUi(false);
				}
			}
			else if (material_1.Count > 0)
			{
				// Dictionary.Remove returns false for a serial that was never added, such as one
				// rejected earlier, so deselecting it changes nothing.
				material_1.Remove(characterSrl);
			}
		}
		else if (userOwnedCharacter.characterID == num2)
		{
			if (selected)
			{
				if (material_2.Count < num5)
				{
					material_2.Add(characterSrl, itemData);
				}
				else
				{
					itemData.SetSelectedForceWithUi(false);
				}
			}
			else if (material_2.Count > 0)
			{
				material_2.Remove(characterSrl);
			}
		}
		else if (userOwnedCharacter.characterID == num3)
		{
			if (selected)
			{
				if (material_3.Count < num6)
				{
					material_3.Add(characterSrl, itemData);
				}
				else
				{
					itemData.SetSelectedForceWithUi(false);
				}
			}
			else if (material_3.Count > 0)
			{
				material_3.Remove(characterSrl);
			}
		}
	}

	public void UpdateMaterialCharacter()
	{
		int num = evolutionInfo.material[selectedEvolutionType].material_id[0];
		int num2 = evolutionInfo.material[selectedEvolutionType].material_id[1];
		int num3 = evolutionInfo.material[selectedEvolutionType].material_id[2];
		int num4 = evolutionInfo.material[selectedEvolutionType].material_count[0];
		int num5 = evolutionInfo.material[selectedEvolutionType].material_count[1];
		int num6 = evolutionInfo.material[selectedEvolutionType].material_count[2];
		// The slot icons always show the required material characters, whatever the selection.
		unitDisplaySlot_1.SetCharacterID(num, UnitDisplaySlot.Option.Material);
		unitDisplaySlot_2.SetCharacterID(num2, UnitDisplaySlot.Option.Material);
		unitDisplaySlot_3.SetCharacterID(num3, UnitDisplaySlot.Option.Material);
		// An empty slot is dimmed and its remove button hidden. Once a slot holds a unit it is
		// undimmed, and the select frame appears when the count reaches the required amount (2 of
		// 2 shows it, 1 of 2 does not).
		if (material_1.Count == 0)
		{
			unitDisplaySlot_1.SetBlackAlpha(true);
			removeMaterialButton_1.SetActive(false);
		}
		else
		{
			unitDisplaySlot_1.SetBlackAlpha(false);
			removeMaterialButton_1.SetActive(true);
			if (material_1.Count >= num4)
			{
				unitDisplaySlot_1.SetSelectFrame(true);
			}
			else
			{
				unitDisplaySlot_1.SetSelectFrame(false);
			}
		}
		if (material_2.Count == 0)
		{
			unitDisplaySlot_2.SetBlackAlpha(true);
			removeMaterialButton_2.SetActive(false);
		}
		else
		{
			unitDisplaySlot_2.SetBlackAlpha(false);
			removeMaterialButton_2.SetActive(true);
			if (material_2.Count >= num5)
			{
				unitDisplaySlot_2.SetSelectFrame(true);
			}
			else
			{
				unitDisplaySlot_2.SetSelectFrame(false);
			}
		}
		if (material_3.Count == 0)
		{
			unitDisplaySlot_3.SetBlackAlpha(true);
			removeMaterialButton_3.SetActive(false);
		}
		else
		{
			unitDisplaySlot_3.SetBlackAlpha(false);
			removeMaterialButton_3.SetActive(true);
			if (material_3.Count >= num6)
			{
				unitDisplaySlot_3.SetSelectFrame(true);
			}
			else
			{
				unitDisplaySlot_3.SetSelectFrame(false);
			}
		}
		// The "need" labels show the recipe counts and the "current" labels the bucket sizes, for
		// example 1 / 2.
		need_material_1_count.text = num4.ToString();
		need_material_2_count.text = num5.ToString();
		need_material_3_count.text = num6.ToString();
		current_material_1_count.text = material_1.Count.ToString();
		current_material_2_count.text = material_2.Count.ToString();
		current_material_3_count.text = material_3.Count.ToString();
		if (!isFreeView)
		{
			// This recheck runs after every bucket change, so the button follows the selection;
			// CanStartEvolution also fires the tutorial check when it passes.
			if (CanStartEvolution())
			{
				evolutionButton.isEnabled = true;
			}
			else
			{
				evolutionButton.isEnabled = false;
			}
		}
	}

	private void OnStartEvolution()
	{
		// The silver check comes first; if CheckMoney fails, no dialog opens and the evolution
		// does not start.
		if (!CommonTools.CheckMoney(MoneyType.Silver, evolutionInfo.cost))
		{
			return;
		}
		if (CanStartEvolution())
		{
			// The request is sent only from OnConfirmEvolution after the player answers yes in
			// this dialog.
			CommonTools.MessageBox(Localization.instance.Get("EVOLUTION_READY_MSG"), UIPopupType.YN, OnConfirmEvolution, null, null, false);
			if (ConditionalTutorialController.IsActive())
			{
				ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.ClickStartEvolution);
			}
		}
		else
		{
			CommonTools.MessageBox(Localization.instance.Get("EVOLUTION_CHOOSE_MATERIAL_MSG"), UIPopupType.OK, null, null, null, false);
		}
	}

	public void OnConfirmEvolution(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// Input stays locked until OnCharacterEvolutionResult runs, which unlocks it first on
			// both the error and success paths.
			CommonTools.LockInputForNGUI();
			// The pre-evolution character ID is stored in prefs under a scene-specific key before
			// the target is replaced.
			MemPlayerPrefs.instance.SetInt("EvolutionScene_RequestCharacterEvolution_before_CharacterID", targetCharacter.characterID);
			// Each bucket's serials are copied into new lists so the request holds its own lists,
			// separate from the dictionaries cleared later in OnCloseResult.
			StartCoroutine(NetworkManager.instance.RequestCharacterEvolution(targetSerial, selectedEvolutionType, new List<long>(material_1.Keys), new List<long>(material_2.Keys), new List<long>(material_3.Keys), OnCharacterEvolutionResult));
		}
	}

	private void OnCharacterEvolutionResult(Dictionary<string, object> result, string error)
	{
		CommonTools.UnlockInputForNGUI();
		// On an error nothing in UserDB changes and the screen stays as it was, with input already
		// unlocked.
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}
		// NEWCHAR holds the evolved character, which is added to UserDB as a new owned character
		// with its own serial.
		Dictionary<string, object> data = result["NEWCHAR"] as Dictionary<string, object>;
		UserDB.UserOwnedCharacter userOwnedCharacter = new UserDB.UserOwnedCharacter(data);
		UserDB.instance.AddUserOwnedCharacter(userOwnedCharacter, true);
		List<object> list = result["MAT_CHARACTER"] as List<object>;
		foreach (object item in list)
		{
			long num = Convert.ToInt64(item);
			UserDB.instance.RemoveUserOwnedCharacter(num);
			// Consumed serials are removed from UserDB now, but the inventory list keeps them
			// until OnCloseResult.
			materialSerials.Add(num);
		}
		long num2 = Convert.ToInt64(result["TARGET_CHARACTER"]);
		// Party slots holding the old target are looked up before it is removed and repointed to
		// the new serial. Entries with a negative slot or unit index are skipped.
		List<UserDB.CharacterSlotInfo> slotInfoByCharacterSrl = UserDB.instance.GetSlotInfoByCharacterSrl(num2);
		if (slotInfoByCharacterSrl.Count > 0)
		{
			foreach (UserDB.CharacterSlotInfo item2 in slotInfoByCharacterSrl)
			{
				if (item2.slotIdx > -1 && item2.unitIdx > -1)
				{
					UserDB.instance.SetCharacterSerialInParty(item2.slotIdx, userOwnedCharacter.characterSerial, item2.unitIdx);
				}
			}
		}
		UserDB.instance.RemoveUserOwnedCharacter(num2);
		int num3 = Convert.ToInt32(result["COST"]);
		// Silver is reduced by the COST value the server reports, not by the locally shown
		// evolutionInfo.cost.
		UserDB.instance.silver -= num3;
		if (result.ContainsKey("DAILY_QUEST"))
		{
			Dictionary<string, object> dicDailyQuestData = result["DAILY_QUEST"] as Dictionary<string, object>;
			NetworkCommonHandler.instance.OnDailyQuestComplete(dicDailyQuestData);
		}
		if (result.ContainsKey("RELEASE_WEAPON"))
		{
			List<object> list2 = result["RELEASE_WEAPON"] as List<object>;
			foreach (object item3 in list2)
			{
				Dictionary<string, object> dictionary = item3 as Dictionary<string, object>;
				int weaponID = Convert.ToInt32(dictionary["WEAPON_ID"]);
				UserDB.instance.AddWeaponToInventory(weaponID, 1);
			}
		}
		// An analytics event with grade and character ID is sent only for results of grade 3 or
		// higher.
		if (userOwnedCharacter != null && userOwnedCharacter.grade >= 3)
		{
			List<KeyValuePair<string, string>> list3 = new List<KeyValuePair<string, string>>();
			list3.Add(new KeyValuePair<string, string>("Character_Grade", userOwnedCharacter.grade.ToString()));
			list3.Add(new KeyValuePair<string, string>("Character_ID", userOwnedCharacter.characterID.ToString()));
			MonoSingleton<ExternalSDKManager>.UniqueInstance.sendAppsFlyerEvent("Character Evolve", list3);
		}
		// The panels slide out while the result popup opens. OnCloseResult is registered so that
		// closing the popup triggers the cleanup and return.
		StartCoroutine(MovePosition());
		CharacterResultUINew.SetCloseDelegate(OnCloseResult);
		CharacterResultUINew.ShowEvolutionUI(userOwnedCharacter.characterSerial, userOwnedCharacter.exp);
	}

	private IEnumerator MovePosition()
	{
		// The top info panel tweens forward, and the left and right panels are given a
		// TweenPosition if they lack one.
		TopUI.transform.Find("TopInfoPanel").GetComponent<TweenPosition>().Play(true);
		if (LeftUI.GetComponent<TweenPosition>())
		{
			// The left panel slides from x = -214 to -1300 and the right from 263 to 1300, both at
			// y = -33, which moves them off either side.
			LeftUI.GetComponent<TweenPosition>().from = new Vector3(-214f, -33f, -1f);
		}
		else
		{
			LeftUI.AddComponent<TweenPosition>().from = new Vector3(-214f, -33f, -1f);
		}
		LeftUI.GetComponent<TweenPosition>().to = new Vector3(-1300f, -33f, -1f);
		if (RightUI.GetComponent<TweenPosition>())
		{
			RightUI.GetComponent<TweenPosition>().from = new Vector3(263f, -33f, -1f);
		}
		else
		{
			RightUI.AddComponent<TweenPosition>().from = new Vector3(263f, -33f, -1f);
		}
		RightUI.GetComponent<TweenPosition>().to = new Vector3(1300f, -33f, -1f);
		CommonTools.TweenReplay(LeftUI.GetComponent<TweenPosition>(), true);
		CommonTools.TweenReplay(RightUI.GetComponent<TweenPosition>(), true);
		// All the tween setup runs before this single yield, so the coroutine finishes on the
		// frame after it starts.
		yield return null;
	}

	public void OnCloseResult()
	{
		foreach (long materialSerial in materialSerials)
		{
			// The consumed units are removed from the inventory list before the refresh so they no
			// longer appear.
			unitInventory.RemoveItem(materialSerial);
		}
		unitInventory.Refresh(true);
		materialSerials.Clear();
		material_1.Clear();
		material_2.Clear();
		material_3.Clear();
		// Start is re-run to redraw the slots, preview and tabs with the now-empty buckets before
		// the scene is left.
		Start();
		// The tweens play backwards, returning the panels to their original positions.
		TopUI.transform.Find("TopInfoPanel").GetComponent<TweenPosition>().Play(false);
		CommonTools.TweenReplay(LeftUI.GetComponent<TweenPosition>(), false);
		CommonTools.TweenReplay(RightUI.GetComponent<TweenPosition>(), false);
		// The open-character key set by Start is cleared before going back to the previous scene.
		MemPlayerPrefs.instance.SetInt64("UnitManager.OpenCharacterSrl", 0L);
		CommonTools.BackToLastLevel();
	}

	private bool CanStartEvolution()
	{
		if (targetCharacter == null)
		{
			return false;
		}
		if (evolutionInfo == null)
		{
			return false;
		}
		// Each count must match the recipe exactly. Too few fails, and SelectMaterial's cap keeps
		// a bucket from exceeding its count.
		if (evolutionInfo.material[selectedEvolutionType].material_count[0] != material_1.Count)
		{
			return false;
		}
		if (evolutionInfo.material[selectedEvolutionType].material_count[1] != material_2.Count)
		{
			return false;
		}
		if (evolutionInfo.material[selectedEvolutionType].material_count[2] != material_3.Count)
		{
			return false;
		}
		foreach (KeyValuePair<long, UnitInventory.ItemData> item in material_1)
		{
			// Each held serial is looked up again and must still match its slot's material ID for
			// the selected type. This catches units picked under a different recipe type.
			UserDB.UserOwnedCharacter userOwnedCharacter = UserDB.instance.GetUserOwnedCharacter(item.Key);
			if (evolutionInfo.material[selectedEvolutionType].material_id[0] != userOwnedCharacter.characterID)
			{
				return false;
			}
		}
		foreach (KeyValuePair<long, UnitInventory.ItemData> item2 in material_2)
		{
			UserDB.UserOwnedCharacter userOwnedCharacter2 = UserDB.instance.GetUserOwnedCharacter(item2.Key);
			if (evolutionInfo.material[selectedEvolutionType].material_id[1] != userOwnedCharacter2.characterID)
			{
				return false;
			}
		}
		foreach (KeyValuePair<long, UnitInventory.ItemData> item3 in material_3)
		{
			UserDB.UserOwnedCharacter userOwnedCharacter3 = UserDB.instance.GetUserOwnedCharacter(item3.Key);
			if (evolutionInfo.material[selectedEvolutionType].material_id[2] != userOwnedCharacter3.characterID)
			{
				return false;
			}
		}
		if (ConditionalTutorialController.IsActive())
		{
			// The tutorial check for arranging materials fires every time this passes, including
			// the passes made during UI redraws.
			ConditionalTutorialController.inst.ClearCheck(TutorialData.ClearCheckTiming.ArrangeEvolutionMaterial);
		}
		return true;
	}

	private void OnRemoveMaterialButton_1()
	{
		if (material_1.Count > 0)
		{
			// The key removed is the last one the dictionary enumerates, and its inventory item is
			// also unmarked so the grid stays in sync.
			List<long> list = new List<long>(material_1.Keys);
			long key = list[list.Count - 1];
			material_1[key].SetSelectedForceWithUi(false);
			material_1.Remove(key);
			UpdateMaterialCharacter();
		}
	}

	private void OnRemoveMaterialButton_2()
	{
		if (material_2.Count > 0)
		{
			List<long> list = new List<long>(material_2.Keys);
			long key = list[list.Count - 1];
			material_2[key].SetSelectedForceWithUi(false);
			material_2.Remove(key);
			UpdateMaterialCharacter();
		}
	}

	private void OnRemoveMaterialButton_3()
	{
		if (material_3.Count > 0)
		{
			List<long> list = new List<long>(material_3.Keys);
			long key = list[list.Count - 1];
			material_3[key].SetSelectedForceWithUi(false);
			material_3.Remove(key);
			UpdateMaterialCharacter();
		}
	}

	private void OnTargetDetailButton()
	{
		// A result ID of 0 or below means no result character, so no detail popup opens.
		if (evolutionInfo.material[selectedEvolutionType].result_id > 0)
		{
			CharacterInfoUI.Show(evolutionInfo.material[selectedEvolutionType].result_id, 0, 1, false, null, null, null);
		}
	}

	public void ClearMaterial()
	{
		// Only the buckets are emptied here. The inventory selection marks and the slot display
		// stay unchanged until something calls UpdateMaterialCharacter.
		material_1.Clear();
		material_2.Clear();
		material_3.Clear();
		if (!isFreeView)
		{
			evolutionButton.gameObject.SetActive(true);
		}
	}

	public void OnOpenIllustBookScene()
	{
		CommonTools.LoadLevel("IllustBook", true, false, false);
	}
}
