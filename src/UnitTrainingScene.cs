/*
 * Drives the unit training screen. The player picks material characters in a multi-select
 * inventory for a target character stored under a MemPlayerPrefs key, and each pick or release
 * fills or clears a material slot and recomputes the silver cost and projected exp. Starting
 * training re-checks the materials, the level cap and the silver, then sends a request. The result
 * handler updates player data and either shows a level-up result or moves to the training state
 * scene, then rebuilds the inventory and the slots. materialInvenItem keeps inventory selections
 * in step with the slots, so a release from either side clears the other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitTrainingScene : MonoBehaviour {
	/// <summary>
	/// The selection handlers read this many entries of slotItems by index when they build the cost
	/// list, so slotItems needs at least this many elements.
	/// </summary>
	public const int MAX_TRAINING_MATERIAL_COUNT = 10;
	
	public UITexture bg = null;
	
	/// <summary>
	/// Set in Awake so UnitTrainingMaterialUI can call back into the scene; it holds whichever
	/// scene awoke last.
	/// </summary>
	public static UnitTrainingScene instance = null;
	public UnitInventory unitInventory = null;
	public UnitTrainingDestSlot unitTrainingDestSlot = null;
	public UnitTrainingMaterialUI unitTrainingMaterialUI = null;
	public UILabel costLabel = null;
	public GameObject TopUI = null;
	public GameObject LeftUI = null;
	public GameObject RightUI = null;
	public UIImageButton trainingButton = null;
	
	/// <summary>
	/// Serial of the character being trained; Start reads it from MemPlayerPrefs, where the default
	/// of 0 means no target was stored.
	/// </summary>
	private long mTrainingDestSrl = 0;
	
	/// <summary>
	/// Maps each material serial placed in a slot to its inventory item, so a release from the slot
	/// side can deselect the inventory entry too.
	/// </summary>
	private Dictionary<long, UnitInventory.ItemData> materialInvenItem = new Dictionary<long, UnitInventory.ItemData>();	
	/// <summary>
	/// Serials of ordinary characters offered to auto-arrange, kept sorted best material first by
	/// CompareMaterial.
	/// </summary>
	private List<long> listAutoArrange = new List<long>();		
	
	// Use this for initialization
	void Awake() {
		instance = this;
	}
	
	void Start () {
		bg.mainTexture = AssetBundleManager.instance.LoadBackgroundImage("mainmenu_0") as Texture;

		mTrainingDestSrl = MemPlayerPrefs.instance.GetInt64("UnitTrainingScene.TrainingCharacterSrl", 0);
		
		InitInventory();
		
		// 유닛 매니저로 부터 진입시
		if(mTrainingDestSrl > 0 && CommonTools.LastLevelName == "UnitMgrScene") {
			UnitManagerScene.SetOpendCharacterSrl(mTrainingDestSrl);
		} 
		
		// Both panels get the target before Reset empties every slot, so the screen opens with no
		// materials and a cost of zero.
		unitTrainingDestSlot.SetDestCharacter(mTrainingDestSrl);
		unitTrainingMaterialUI.SetDestCharacter(mTrainingDestSrl);
		
		unitTrainingMaterialUI.Reset();
		
		costLabel.text = string.Format("{0:n0}", 0);
		
		if(FETutorial.IsActive())
		{
            int Tuto_id = UserDB.instance.GetCurrentTutorialID();

            // If StartTutorial returns false, the tutorial component is switched off.
            if (!FETutorial.inst.StartTutorial(Tuto_id))
			{
				// 튜토리얼이 끝났기 때문에 컴포넌트 끈다.
				FETutorial.inst.enabled = false;
				CommonTools.LogWarning("enabled >> false");
			}
            CommonTools.LogWarning("IsActive >> true");
        }

        CommonTools.LogWarning("UnitTrainingScene >> start");

        UpdateTrainingButtonStatus();
	}
	
	/// <summary>
	/// Rebuilds the material inventory and the auto-arrange list. It runs in Start and again after
	/// a training result, so consumed characters drop out. The key list gets the target plus
	/// strength material, evolution material and guild mercenary serials, while only the remaining
	/// characters go into listAutoArrange.
	/// </summary>
	public void InitInventory() {
		UnitInventory.ActivationOption replaceItemOption = UnitInventory.ActivationOption.MultiSelect;
		UnitInventory.UnitFilter invenFilterInfo = UnitInventory.UnitFilter.ExceptArrangedUnit | UnitInventory.UnitFilter.ExceptTrainingUnit | UnitInventory.UnitFilter.ExceptConsumptionLockUnit;
		List<long> ableReplaceItemKeyList = new List<long>();
		ableReplaceItemKeyList.Add(mTrainingDestSrl);
		
		listAutoArrange.Clear();
		
		List<UserDB.UserOwnedCharacter> charInfo = UserDB.instance.GetAllUserOwnedCharacters();
		
		foreach(UserDB.UserOwnedCharacter ownedUnit in charInfo) {
			// Each entry is looked up again by serial and skipped if that lookup returns null.
			UserDB.UserOwnedCharacter userData = UserDB.instance.GetUserOwnedCharacter(ownedUnit.characterSerial);
			if(userData == null) { 
				continue; 
			}
			
			// 강화 또는 진화
			if(userData.characterInfo.race == CharacterRace.StrengthMaterial || userData.characterInfo.race == CharacterRace.EvolutionMaterial) {
				// 유닛 슬롯에 넣을수 없음.
				ableReplaceItemKeyList.Add(ownedUnit.characterSerial);				
			} else if(UserDB.instance.GetGuildMercenaryInfo(ownedUnit.characterSerial) != null) {
				// 길드용병
				ableReplaceItemKeyList.Add(ownedUnit.characterSerial);
			} else {
				// 일반캐릭터
				listAutoArrange.Add(ownedUnit.characterSerial);
			}
		}
		
		unitInventory.RemoveAllItem();
		unitInventory.Initialize(replaceItemOption, invenFilterInfo, ableReplaceItemKeyList);
		unitInventory.SetMultiClickDelegate(OnUnitInvenItemClick);

		
		// Sorted here so OnAutoArrange takes the highest-priority materials first.
		listAutoArrange.Sort(CompareMaterial);
	}
	
	// activity delegate
	public void OnUnitInvenItemClick(UnitInventory.ItemData itemData, bool select) {
		long charSrl = itemData.characterSerial;
		
		if(select == false) {				
			materialInvenItem.Remove(charSrl);
			unitTrainingMaterialUI.ReleaseSlot(charSrl);
			
			// 재계산
			List<long> materialList = new List<long>();
			// Reads the first MAX_TRAINING_MATERIAL_COUNT slots whatever their state, empty ones
			// included.
			for(int i=0; i<MAX_TRAINING_MATERIAL_COUNT; i++) {
				materialList.Add(unitTrainingMaterialUI.slotItems[i].characterSrl);
			}
			
			int cost = UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, materialList);
			costLabel.text = string.Format("{0:n0}", cost);
			// 훈련 후 Exp.
			int exp = UnitSlotHelper.GetExpByTraining(mTrainingDestSrl, materialList);
			unitTrainingDestSlot.SetAfterCharacter(exp);
	
			UpdateTrainingButtonStatus();
			return;
		}
		
		UnitTrainingMaterialSlotItem2 emSlot = unitTrainingMaterialUI.GetFirstEmptySlot();
		
		if(emSlot == null) {
			// Undoes the inventory selection so the inventory matches the full slot row.
			itemData.SetSelectedForceWithUi(false);
			CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG03"), UIPopupType.OK, null, null, null, false);
			return;
		}
		
		// select is always true here, since the deselect path returned above.
		if(select == true) {
			emSlot.UpdateMaterialSlot(mTrainingDestSrl, charSrl);
			// Dictionary.Add throws if the serial is already present; the deselect path removes it
			// before it can be added again.
			materialInvenItem.Add(charSrl, itemData);
			
			// 재계산
			List<long> materialList = new List<long>();
			for(int i=0; i<MAX_TRAINING_MATERIAL_COUNT; i++) {
				materialList.Add(unitTrainingMaterialUI.slotItems[i].characterSrl);
			}
			
			int cost = UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, materialList);
			costLabel.text = string.Format("{0:n0}", cost);
			// 훈련 후 Exp.
			int exp = UnitSlotHelper.GetExpByTraining(mTrainingDestSrl, materialList);
			unitTrainingDestSlot.SetAfterCharacter(exp);
			

            //튜토
            FETutorial.ChapterCheck(TutorialData.ClearCheckTiming.ArrangeTutorialMaterial);
        }
		
		UpdateTrainingButtonStatus();
	}

	/// <summary>
	/// Called by UnitTrainingMaterialUI after a slot is cleared by index. It deselects the matching
	/// inventory item, then recomputes cost and exp from occupied slots only, skipping serials of 0
	/// or less.
	/// </summary>
	public void OnMaterialSlotItemRelease(long charSrl) {
		if(materialInvenItem.ContainsKey(charSrl) == true) {
			// Forces the inventory item out of selection so it can be picked again.
			materialInvenItem[charSrl].SetSelectedForceWithUi(false);
			materialInvenItem.Remove(charSrl);
		}
		
		// 재계산
		List<long> materialList = new List<long>();
		for(int i=0; i<MAX_TRAINING_MATERIAL_COUNT; i++) {
			if(unitTrainingMaterialUI.slotItems[i].characterSrl <= 0) continue;
			materialList.Add(unitTrainingMaterialUI.slotItems[i].characterSrl);
		}
		
		int cost = UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, materialList);
		costLabel.text = string.Format("{0:n0}", cost);

		// 훈련 후 Exp.
		int exp = UnitSlotHelper.GetExpByTraining(mTrainingDestSrl, materialList);
		unitTrainingDestSlot.SetAfterCharacter(exp);
		
		UpdateTrainingButtonStatus();
	}
	
	public void OnMaterialSlotITemClick(long charSrl) {
		CharacterInfoUI.Show(UserDB.instance.GetUserOwnedCharacter(charSrl), false);
	}
	
	/// <summary>
	/// Validates before asking for confirmation. It collects serials from the filled slots and
	/// flags any material with a grade above 1 or a strength grade above 2. It stops if no slot is
	/// filled, the target is missing or at max level, or CheckMoney fails for the silver cost.
	/// Otherwise it shows a yes/no cost popup whose answer reaches
	/// OnImmediateTrainingMessageBoxDelegate.
	/// </summary>
	public void OnStartImmediateTraining() {
		List<long> charSrlList = new List<long>();
		
		bool highGrade = false;
		bool highStrGrade = false;
		
		foreach(UnitTrainingMaterialSlotItem2 slot in unitTrainingMaterialUI.slotItems) {
			if(slot.IsEmplty() == false) {
				charSrlList.Add(slot.characterSrl);
				
				UnitInventory.ItemData materialData = unitInventory.GetInvenItemData(slot.characterSrl);
				
				// A filled slot whose serial is not in the inventory aborts the whole start
				// without any popup.
				if(materialData == null) {
					CommonTools.LogError("UnitTrainingScene Inventory Data is NULL!");
					return;
				}
				
				if(materialData.grade > 1) {
					highGrade = true;
				}
				
				if(materialData.strengthGrade > 2) {
					highStrGrade = true;
				}
			}
		}
		
		if(charSrlList.Count <= 0)	{
			CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG05"), UIPopupType.OK, null, null, null, false);
			return;
		}
		
		UserDB.UserOwnedCharacter destUnit = UserDB.instance.GetUserOwnedCharacter(mTrainingDestSrl);
		if(destUnit == null) {
			return;
		}
		if(destUnit.level >= destUnit.characterInfo.max_level) {
			CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG07"), UIPopupType.OK, null, null, null, false);
			return;
		}
		
		bool res = CommonTools.CheckMoney(MoneyType.Silver, UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, charSrlList));
		if(res == false) {
			return;
		}

		// With both flags set, the text is the grade message, then '|', then the strength message,
		// e.g. "A|B".
		System.Text.StringBuilder warningParam = new System.Text.StringBuilder();
		
		if(highGrade)
		{
			warningParam.Append(Localization.Localize("SELL_POPUP_WARNING_GRADE_MESSAGE")); 
			
			if(highStrGrade) {
				warningParam.Append('|');
			}
		}

		if(highStrGrade) {
			warningParam.Append(Localization.Localize("SELL_POPUP_WARNING_STRENGTH_MESSAGE"));
		}
		
		// Without high-grade materials a plain cost popup is shown; otherwise the popup also
		// carries the warning text.
		if(!highGrade && !highStrGrade) {
			CommonTools.CostMessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG04"), ITEMSALETYPE.SILVER, UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, charSrlList), UIPopupType.YN, OnImmediateTrainingMessageBoxDelegate, null);
		} else {
			CommonTools.MessageBoxWarningCost(
				Localization.instance.Get("UNITTRAININGSCENE_MSG04"), 
				warningParam.ToString(), 
				ITEMSALETYPE.SILVER, 
				UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, charSrlList),
				UIPopupType.YN, 
				OnImmediateTrainingMessageBoxDelegate, 
				null);
		}

        //튜토

            if (FETutorial.IsActive())
			{
                // Reached whenever the popup was shown, whether or not the player later confirms.
                FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.ClickLevelUpBtn);
            }
	}
	
	/// <summary>
	/// Only SUBMIT proceeds. The slots, level cap and silver are read again at confirmation time,
	/// and then the request is sent with the immediate flag set to true.
	/// </summary>
	void OnImmediateTrainingMessageBoxDelegate(UIPopupState state) {
		if(state == UIPopupState.SUBMIT) {
			List<long> charSrlList = new List<long>();
			foreach(UnitTrainingMaterialSlotItem2 slot in unitTrainingMaterialUI.slotItems) {
				if(slot.IsEmplty() == false) {
					charSrlList.Add(slot.characterSrl);
				}
			}
			
			if(charSrlList.Count <= 0)	{
				CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG05"), UIPopupType.OK, null, null, null, false);
				return;
			}
			
			UserDB.UserOwnedCharacter destUnit = UserDB.instance.GetUserOwnedCharacter(mTrainingDestSrl);
			if(destUnit.level >= destUnit.characterInfo.max_level) {
				CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG07"), UIPopupType.OK, null, null, null, false);
				return;
			}
			

			bool res = CommonTools.CheckMoney(MoneyType.Silver, UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, charSrlList));
			if(res == false) {
				return;
			}
			
			// The request runs as a coroutine on this component, and OnUnitTrainingResult receives
			// the reply.
			StartCoroutine(NetworkManager.instance.RequestSetTrainingCharacter(mTrainingDestSrl, charSrlList, true, OnUnitTrainingResult));	
		}
	}
	
	public void OnStartTraining() {
		// Timed training asks for confirmation first; every check runs only after the player
		// accepts.
		CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG09"), UIPopupType.YN, OnTrainingMessageBoxDelegate, null, null, false);
	}
	
	/// <summary>
	/// Uses the same checks as the immediate path, but silver is checked before the level cap and
	/// the messages differ. The request is then sent with the immediate flag set to false.
	/// </summary>
	void OnTrainingMessageBoxDelegate(UIPopupState state) {
		
		
		if(state != UIPopupState.SUBMIT) {
			return;
		}
		
		List<long> charSrlList = new List<long>();
		foreach(UnitTrainingMaterialSlotItem2 slot in unitTrainingMaterialUI.slotItems) {
			if(slot.IsEmplty() == false) {
				charSrlList.Add(slot.characterSrl);
			}
		}
		
		if(charSrlList.Count <= 0) {
			CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG10"), UIPopupType.OK, null, null, null, false);
			return;
		}
		
		bool res = CommonTools.CheckMoney(MoneyType.Silver, UnitSlotHelper.GetTrainingCost(mTrainingDestSrl, charSrlList));
		if(res == false) {
			return;
		}
		
		UserDB.UserOwnedCharacter destUnit = UserDB.instance.GetUserOwnedCharacter(mTrainingDestSrl);
		if(destUnit.level >= destUnit.characterInfo.max_level) {
			CommonTools.MessageBox(Localization.instance.Get("UNITTRAININGSCENE_MSG12"), UIPopupType.OK, null, null, null, false);
			return;
		}
		
		StartCoroutine(NetworkManager.instance.RequestSetTrainingCharacter(mTrainingDestSrl, charSrlList, false, OnUnitTrainingResult));	
	}
	
	/// <summary>
	/// Applies a training reply and returns without changes on any error string. Otherwise it
	/// deducts silver and forwards any daily quest data. When IMMEDIATE is 1, it adds exp and shows
	/// the level-up UI. Otherwise it records a timed training, schedules a push and loads
	/// UnitTrainingStateScene. After either path, the consumed characters are removed and the
	/// screen is rebuilt.
	/// </summary>
	void OnUnitTrainingResult(Dictionary<string, object> result, string error) {
		if(string.IsNullOrEmpty(error) == false) {
			// 실패
			return;
		}

		
		Dictionary<string, object> d = result["RESULT"] as Dictionary<string, object>;

		// 결과 처리.
		// 캐릭터 경험치 증가
		// 소모된 캐릭터 제거
		// 은화 감소

		long character_srl 		= System.Convert.ToInt64(d["TARGET_SRL"]);
		string trainingStartTime= d["REG_TIME"].ToString();
		int trainging_period	= System.Convert.ToInt32(d["PERIOD"]);
		int delta_exp			= System.Convert.ToInt32(d["DELTA_EXP"]);
		int cost_silver			= System.Convert.ToInt32(d["COST"]);
		int immediate			= System.Convert.ToInt32(d["IMMEDIATE"]);
		int hasBonusExp			= System.Convert.ToInt32(d["BONUS"]);
		int cost_crystal		= System.Convert.ToInt32(d["COST_CRYSTAL"]);
		// -1 means no level-up event reward unless the reply carries one.
		int lvevent_type		= -1;
		int lvevent_value		= -1;

		if(d.ContainsKey("LEVELUP_EVENT_REWARD_TYPE")) {
			lvevent_type = System.Convert.ToInt32(d["LEVELUP_EVENT_REWARD_TYPE"]);	
		}
		
		if(d.ContainsKey("LEVELUP_EVENT_REWARD_VALUE")) {
			lvevent_value = System.Convert.ToInt32(d["LEVELUP_EVENT_REWARD_VALUE"]);
		}
		
		// Silver is deducted locally from the reply's COST on both paths.
		UserDB.instance.silver -= cost_silver;
		
		if(d.ContainsKey("DAILY_QUEST")) {
			Dictionary<string, object> dailyquest_info = d["DAILY_QUEST"] as Dictionary<string, object>;
			NetworkCommonHandler.instance.OnDailyQuestComplete(dailyquest_info);
		}

        if(immediate == 1) {
			// 즉시 훈련 결과 처리
			UserDB.instance.crystal -= cost_crystal;
			
			UserDB.UserOwnedCharacter targetUnit = UserDB.instance.GetUserOwnedCharacter(character_srl);
			// UserDB 경험치 증가
			targetUnit.exp += delta_exp;
			
			// When NEW_MAX_LEVEL is present, the max-level reward values replace any level-up
			// event values, whether the flag is true or false.
			if(d.ContainsKey("NEW_MAX_LEVEL")) {
				bool newMaxLevel = System.Convert.ToBoolean(d["NEW_MAX_LEVEL"]);
				if(newMaxLevel) {
					UserDB.UserCharacterIllustBook illust = UserDB.instance.GetUserCharacterIllustBook(targetUnit.characterID);
					if(illust != null) {
						illust.isMaxLevel = true;
						UserDB.instance.SetUserCharacterIllustBook(illust);
					}
					UserDB.instance.newGift = true;
				}
				lvevent_type = System.Convert.ToInt32(d["MAX_LEVEL_REWARD_TYPE"]);
				lvevent_value = System.Convert.ToInt32(d["MAX_LEVEL_REWARD_VALUE"]);
			}

            // Moves the side panels away before the result UI appears; OnCloseResult plays the
            // tweens back.
            StartCoroutine(MovePosition());
			CharacterResultUINew.SetCloseDelegate(OnCloseResult);
			CharacterResultUINew.ShowLevelUpUI(character_srl, delta_exp, hasBonusExp != 0, lvevent_type, lvevent_value);
		} else {
			// UserDB 훈련 정보 업데이트 후 UnitTrainingStateScene로 이동
			UserDB.UserCharacterTraining info = new UserDB.UserCharacterTraining();
			info.characterSrl = character_srl;
			info.startTime = trainingStartTime;
			info.trainingPeriod = trainging_period;
			UserDB.instance.AddCharacterTraining(info);
			
			// 훈련 push
			if(trainging_period > 0) {
				SetTrainingLocalPush(character_srl, trainging_period);
			}

            // Execution continues into the cleanup below after this call.
            CommonTools.LoadLevel("UnitTrainingStateScene", false, false, false);
		}

		// 소모된 캐릭터 정보를 제거			
		foreach(UnitTrainingMaterialSlotItem2 slot in unitTrainingMaterialUI.slotItems) {
			if(slot.IsEmplty() == false) {
				UserDB.instance.RemoveUserOwnedCharacter(slot.characterSrl);
				unitInventory.RemoveItem(slot.characterSrl);
			}
		}
		
		// Runs after the removal so the rebuilt lists no longer contain consumed characters.
		InitInventory();
		
		unitTrainingDestSlot.SetDestCharacter(mTrainingDestSrl);
		unitTrainingDestSlot.SetAfterCharacter(0);
		unitTrainingMaterialUI.Reset();

		costLabel.text = string.Format("{0:n0}", 0);
	}
	
	/// <summary>
	/// Plays the top panel's tween and sends LeftUI toward x = -1300 and RightUI toward x = 1300,
	/// adding a TweenPosition where one is missing. It yields once and does nothing after that.
	/// </summary>
	IEnumerator MovePosition()
	{
		
		TopUI.transform.Find("TopInfoPanel").GetComponent<TweenPosition>().Play();
		
		// A missing component tests false in Unity, so a tween is added only the first time.
		if(LeftUI.GetComponent<TweenPosition>())
		{
			LeftUI.GetComponent<TweenPosition>().from = new Vector3 (-214f, -33f, -1f);
			
		}
		else
		{
			LeftUI.AddComponent<TweenPosition>().from = new Vector3 (-214f, -33f, -1f);
		}
		
		LeftUI.GetComponent<TweenPosition>().to = new Vector3 (-1300f, -33f, -1f);
		
		if(RightUI.GetComponent<TweenPosition>())
		{
			RightUI.GetComponent<TweenPosition>().from = new Vector3 (263f, -33f, -1f);
			
		}
		else
		{
			RightUI.AddComponent<TweenPosition>().from = new Vector3 (263f, -33f, -1f);
		}
		
		RightUI.GetComponent<TweenPosition>().to = new Vector3 (1300f, -33f, -1f);
		
		CommonTools.TweenReplay(LeftUI.GetComponent<TweenPosition>(), true); //애니 실행
		CommonTools.TweenReplay(RightUI.GetComponent<TweenPosition>(), true);
		
		yield return null;
	}
		
	/// <summary>
	/// Handles the close of the result UI. Below max level, the panels tween back, the slots empty
	/// and the cost resets so more training can follow. At max level, the scene returns to the
	/// previous level.
	/// </summary>
	public void OnCloseResult()
	{
		// 레벨업 연출 후 체크 체크
		UserDB.UserOwnedCharacter destUnit = UserDB.instance.GetUserOwnedCharacter(mTrainingDestSrl);
		
		if(destUnit.level < destUnit.characterInfo.max_level)
		{

			TopUI.transform.Find("TopInfoPanel").GetComponent<TweenPosition>().Play(false);
			CommonTools.TweenReplay(LeftUI.GetComponent<TweenPosition>(), false);
			CommonTools.TweenReplay(RightUI.GetComponent<TweenPosition>(), false);
			unitTrainingMaterialUI.Reset();
			costLabel.text = string.Format("{0:n0}", 0);

		}
		else
		{

            CommonTools.BackToLastLevel();
        }
	}

	///////////////////////////////////////////////////////////
	// local push
	
	void SetTrainingLocalPush(long srl, int period) {
		int offset = period * 60;
		List<UserDB.UserCharacterTraining> trainingList = UserDB.instance.GetAllUserCharacterTraining();
		
		int index = -1;
		for(int i=0; i<trainingList.Count; i++) {
			if(trainingList[i].characterSrl == srl) {
				index = i;
				break;
			}
		}

		if(index == -1) {
			return;
		}
		
		if(UserDB.instance.pushOption.training == true) {
			FFNotificationController.UniqueInstance.SetLocalPush(index, offset, Localization.instance.Get("UNITTRAININGSCENE_MSG13"));
		}		
	}
		
	////////////////////////////////////////////////
	// button delegate
	/////////////////////////////////////////////////
	void OnRemoveMaterialButton_1() {
		unitTrainingMaterialUI.ReleaseMateiral(0);
	}
	
	void OnRemoveMaterialButton_2() {
		unitTrainingMaterialUI.ReleaseMateiral(1);
	}
	
	void OnRemoveMaterialButton_3() {
		unitTrainingMaterialUI.ReleaseMateiral(2);
	}
	
	void OnTargetDetailButton() {
		// Only a positive target serial that still exists in UserDB opens the info popup.
		if(mTrainingDestSrl > 0) {
			UserDB.UserOwnedCharacter ownedChar = UserDB.instance.GetUserOwnedCharacter(mTrainingDestSrl);

			if(ownedChar != null) {
				CharacterInfoUI.Show(ownedChar, false);
			}
		}
	}
	
	/////////////////////////////////////////////////
	
	void UpdateTrainingButtonStatus() {
		if(unitTrainingMaterialUI.GetFillSlotCount() > 0) { 
			trainingButton.isEnabled = true;
		}
		else {
			trainingButton.isEnabled = false;
		}
	}
	
	/// <summary>
	/// Clicks inventory items from the top of the sorted listAutoArrange, so each pick goes through
	/// OnUnitInvenItemClick like a manual one. The number of picks is min(candidates, slot count)
	/// minus the materials already selected; for example, 15 candidates, 10 slots and 3 selected
	/// give 7. Missing or already selected items are skipped and not counted.
	/// </summary>
	void OnAutoArrange() {
		int count = Mathf.Min(listAutoArrange.Count, unitTrainingMaterialUI.slotItems.Length);
		// When more materials are selected than that minimum, count goes negative and the loop
		// picks nothing.
		count -= materialInvenItem.Count;
		
		int splitIndex = 0;
		
		for(int i=0; i<listAutoArrange.Count; i++) {
			if(splitIndex >= count) break;

			UnitInventory.ItemData data = unitInventory.GetInvenItemData(listAutoArrange[i]);
			
			if(data == null) {
				continue;
			} else if(data.selected == true) {
				continue;
			} else {
				unitInventory.OnUnitItemClicked(data);
				splitIndex++;
			}
		}
	}
	
	/// <summary>
	/// Sort comparison that puts higher CalcPriorityPoint scores first. Characters missing from
	/// UserDB sort after all found ones, and two missing characters compare equal.
	/// </summary>
	int CompareMaterial(long srl_l, long srl_r) {
		UserDB.UserOwnedCharacter l = UserDB.instance.GetUserOwnedCharacter(srl_l);
		UserDB.UserOwnedCharacter r = UserDB.instance.GetUserOwnedCharacter(srl_r);
		
		if(l == null || r == null) {
			if(l == null && r == null) {
				return 0;
			} else if(l == null) {
				return 1;
			} else if(r == null) {
				return -1;
			}
		}
		
		double lScore = 0;
		double rScore = 0;
		
		// Mask passed to CalcPriorityPoint, where it is tested against the low byte of ext_data.
		byte isExpMaterial = 3;
		
		lScore = CalcPriorityPoint(l, isExpMaterial);
		rScore = CalcPriorityPoint(r, isExpMaterial);
		
		if(rScore > lScore) {
			return 1;
		} else if(rScore < lScore) {
			return -1;
		} else {
			return 0;
		}
	}
	
	/// <summary>
	/// Adds inverse terms for grade, level and strength grade, then a flat 256 for ExpMaterial race
	/// and 128 when ext_data shares no bits with isMaterial. For example, grade 0, level 1,
	/// strength grade 0, a normal race and no shared bits give 1 + 1 + 1 + 128 = 131.
	/// </summary>
	double CalcPriorityPoint(UserDB.UserOwnedCharacter character, byte isMaterial) {
		double score = 0;
		
		// [priority influence]
		// 우선도 편차 (낮을수록 우선도 높음)
		// grade : 0.5 ~ 0.2
		// level : 1.0 > 0.5
		// strength grade : 0.333 ~ 0.167
		// ext_data flag (is material) : 128
		// role : EXP material 256
		
		// grade (0 ~ 4) : inverse 0.5 ~ 0.2
		score += 1d / (character.grade + 1);
		
		// level (1 ~ 60) : inverse 1d ~ 1/60d
		score += 1d / character.level;
		
		// strength grade (0 ~ 4) : inverse 0.333d ~ (1d/6d)
		score += 1d / (character.strengthGrade + 1);
		
		// role (normal ~ material) : 라이징포스는 256 이상 100% 우위
		if(character.characterInfo.race == CharacterRace.ExpMaterial) {
			score += 256;
		}
		
		// material : extdata는 128 이상 100% 우위
		if(((byte)(int)character.characterInfo.ext_data & isMaterial) == 0) {
			score += 128;
		}
		
		return score;
	}
	
	public void OnOpenIllustBookScene() {
		CommonTools.LoadLevel("IllustBook", true, false, false);
	}
}
