/*
 * Drives one row of the character skill list: a leader skill, the character skill, or an
 * added-skill slot. A caller fills the row through SetSkillInfo_ManagerMode or
 * SetSkillInfo_ViewMode. Each of these sets up the buttons and layout for its mode, then calls
 * SetSkillInfo, which stores the slot type, id, level and slot index in fields that the click
 * handlers read later. Button handlers open cost or confirm popups, and on confirmation they start
 * NetworkManager coroutines. The result callbacks deduct currency in UserDB, update the character
 * found through CharacterSKillMgrUI.instance.characterSrl, and redraw the row in the mode stored
 * in mShowMode. Level 30 is treated as the skill level cap throughout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 캐릭터 리더 스킬 강화창 UI
/// </summary>
public class CharacterSkillListItem : MonoBehaviour
{
	// Set Button
	public GameObject BtnSet_AddedSkill;
	/// <summary>
	/// Both setup methods first hide all four button sets; only the manager mode then turns one of
	/// them back on.
	/// </summary>
	public GameObject BtnSet_AddedSkillEmpty;
	public GameObject BtnSet_CharacterSkill;
	public GameObject BtnSet_LeaderSkill;
	
	/// <summary>
	/// Shown for two seconds by Dramatic_LevelUp while its child tweeners replay.
	/// </summary>
	public GameObject Effect_Levelup;
	
	// Skill Info UI
	private CharacterSkillInfoPrefab SkillInfoUI;	
	/// <summary>
	/// Cloned once in Awake into SkillInfoUI; every method fills the clone, never the template.
	/// </summary>
	public CharacterSkillInfoPrefab SkillInfoTemplate;
	/// <summary>
	/// Shown when the skill cannot be strengthened any further, either at level 30 or when the
	/// skill table disables strengthening.
	/// </summary>
	public GameObject MaxLevelMark;	
	/// <summary>
	/// Set to the localized slot name for leader and character skills; for added skills its parent
	/// object is hidden instead.
	/// </summary>
	public UILabel skillTypeNameLabel;

	// Skill Status
	private SkillSlotType mSkillslotType;
	/// <summary>
	/// Leader and character levels below 1 are raised to 1 before they are stored. On an added slot
	/// that holds a skill, level 0 brings up the OpenButton.
	/// </summary>
	private int mSkillLevel;
	private int mSkillId;
	/// <summary>
	/// Index into the character's added_skill_id and added_skill_lv arrays and into
	/// add_skill_strength_condition. It also picks the unlock cost: index 0 uses the skill2 key, 1
	/// uses skill3, and any other index uses skill4.
	/// </summary>
	private int mSlotIndex;
	/// <summary>
	/// Read from the skill table in SetSkillInfo and used with mSkillLevel to look up the
	/// strengthen cost. An empty added slot leaves it unchanged.
	/// </summary>
	private int mSkillGrade;
	
	/// <summary>
	/// Records which setup method last filled the row, so the network callbacks and Refresh redraw
	/// it the same way.
	/// </summary>
	private CharacterSKillMgrUI.ShowMode mShowMode;
	/// <summary>
	/// Guards the one-time width reduction in view mode, so repeated calls do not shrink the row
	/// again.
	/// </summary>
	private bool mViewLayoutApplied;
	
	private void Awake()
	{
		// Clone SkillInfoPrefab
		SkillInfoUI = CommonTools.AddChild(gameObject, SkillInfoTemplate.gameObject, false).GetComponent<CharacterSkillInfoPrefab>();
		// Places the cloned panel at the manager-mode offset; view mode later moves it to (60, 0,
		// 0).
		SkillInfoUI.transform.localPosition = new Vector3(-234,3,0);
	}

	private void Start()
	{
		// The handler reads the stored fields, so clicks show nothing until a setup method has
		// stored a positive id.
		UIEventListener.Get(gameObject).onClick += OnItemClick;
	}

	// 아이템을 누르면 스킬의 설명을 보여줍니다
	private void OnItemClick(GameObject sender)
	{
		// An empty added slot has an id of 0 or less, so there is no skill to describe.
		if (mSkillId <= 0)
			return;
		// 리더 스킬이면
		if (mSkillslotType == SkillSlotType.LeaderSkill)
		{
			GameDB.LeaderSkillInfo skillInfo = GameDB.instance.GetLeaderSkillInfo(mSkillId);
			SkillInfoUI.SkillDesc.text = LeaderSkillHelper.MakeSkillDesc(mSkillLevel, skillInfo); 
			// When strengthening is disabled, the description is rebuilt at level 30 and wrapped
			// in the CANT_STRENGTH2 text. The player then sees the full-strength effect instead of
			// the current level's.
			if (!skillInfo.enable_skill_strength)
			{
				SkillInfoUI.SkillDesc.text = string.Format(Localization.instance.Get("CANT_STRENGTH2"), LeaderSkillHelper.MakeSkillDesc(30, skillInfo));
			}
		}
		else
		{
			GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(mSkillId);
			SkillInfoUI.SkillDesc.text = SkillHelper.MakeSkillDesc(mSkillLevel, skillInfo);
			// Same rule as the leader branch, using the regular skill table and SkillHelper.
			if (!skillInfo.enable_skill_strength)
			{
				SkillInfoUI.SkillDesc.text = string.Format(Localization.instance.Get("CANT_STRENGTH2"), SkillHelper.MakeSkillDesc(30, skillInfo));
			}
		}
	}

	//캐릭터 리그루팅 매니저를 통해들어왔을때의 모드
	public void SetSkillInfo_ManagerMode(SkillSlotType sst, int id, int level, int slotIdx = 0, bool isOpened = true, bool isLock = false, int RequireStrengthGrade = 0)
	{
		// The button set picked below; the rest of the method finds its child buttons by name.
		GameObject target = null;

		BtnSet_AddedSkill.gameObject.SetActive(false);
		BtnSet_AddedSkillEmpty.gameObject.SetActive(false);
		BtnSet_CharacterSkill.gameObject.SetActive(false);
		BtnSet_LeaderSkill.gameObject.SetActive(false);

		// 리더, 캐릭터 스킬 인데 레벨이 0일 경우 최소 레벨인 1로 보여줌
		if(sst == SkillSlotType.LeaderSkill || sst == SkillSlotType.CharacterSkill) 
			level = level >= 1 ? level : 1;
		
		mSkillLevel = level;

		//각부분을 켬
		if (sst == SkillSlotType.LeaderSkill)
		{
			target = BtnSet_LeaderSkill;
		}
		else if (sst == SkillSlotType.CharacterSkill)
		{
			target = BtnSet_CharacterSkill;
		}
		else if (sst == SkillSlotType.AddedSkill && id > 0)
		{
			// For added slots, the lock flag alone picks the set: a locked slot gets the empty
			// set, otherwise the normal added set is used, whether or not the slot holds a skill.
			if (isLock)
				target = BtnSet_AddedSkillEmpty;
			else
				target = BtnSet_AddedSkill;
		}
		else if (sst == SkillSlotType.AddedSkill && id <= 0)
		{
			if (isLock)
				target = BtnSet_AddedSkillEmpty;
			else
				target = BtnSet_AddedSkill;
		}

		target.SetActive(true);


		// A positive id means the slot holds a skill. The else-if at the end handles an empty
		// added slot; leader or character slots without an id get no further button setup.
		if (id > 0)
		{
			// 첨가된 스킬이면
			if (sst == SkillSlotType.AddedSkill)
			{
				// Starts from a reset state. The add and open buttons and the lock overlays are
				// hidden and the background goes back to the light colour, before the lock and
				// level checks turn on what applies.
				if (target.transform.FindChild("AddButton"))
					target.transform.FindChild("AddButton").gameObject.SetActive(false);

				if (target.transform.FindChild("OpenButton"))
					target.transform.FindChild("OpenButton").gameObject.SetActive(false);

				if (SkillInfoUI.transform.FindChild("Lock"))
					SkillInfoUI.transform.FindChild("Lock").gameObject.SetActive(false);

				if (SkillInfoUI.transform.FindChild("LockBG"))
					SkillInfoUI.transform.FindChild("LockBG").gameObject.SetActive(false);

				if (base.transform.FindChild("BG"))
					base.transform.FindChild("BG").GetComponent<UISprite>().color = new Color32(224, 208, 173, 255);
				
				// A locked slot is darkened, shows the lock overlay, and labels the new-skill
				// button with the strength grade the character needs.
				if (isLock)
				{
					base.transform.FindChild("BG").GetComponent<UISprite>().color = new Color32(129, 94, 82, 255);
					SkillInfoUI.transform.FindChild("SkillName").GetComponent<UILabel>().color = new Color32(200, 110, 65, 255);
					SkillInfoUI.transform.FindChild("LockBG").gameObject.SetActive(true);
					SkillInfoUI.transform.FindChild("Lock").gameObject.SetActive(true);
					SkillInfoUI.transform.FindChild("Lock").GetComponent<UISprite>().color = new Color32(188, 149, 118, 255);
					BtnSet_AddedSkillEmpty.transform.FindChild("NewSKillButton/Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("REQUIRE_CHARACTER_STRENGTH"), RequireStrengthGrade);
				}
				else
				{
					if (target.transform.FindChild("LevelupButton"))
						target.transform.FindChild("LevelupButton").gameObject.SetActive(false);
					
					if (level <= 0)	// 레벨이 0 이면 오픈 중인 스킬이다
					{
						// Brings up the OpenButton handled by OnOpenBtnClick, over a darkened
						// background.
						target.transform.FindChild("OpenButton").gameObject.SetActive(true);
						SkillInfoUI.transform.FindChild("LockBG").gameObject.SetActive(true);
						base.transform.FindChild("BG").GetComponent<UISprite>().color = new Color32(129, 94, 82, 255);
					}
					else			// 스킬이 달려있다면, 스킬 레벨이 30이면 스킬의 레벨을 올릴 수 없다(완전체다)
					{
						// The skill table can forbid strengthening, which is treated the same as
						// reaching the cap.
						if (level >= 30 
							|| !GameDB.instance.GetSkillInfo(id).enable_skill_strength)
						{
							MaxLevelMark.SetActive(true);
							// Only slot index 2 gets the resized mark and has its ChangeButton
							// turned on here.
							if (slotIdx == 2)
							{
								MaxLevelMark.transform.FindChild("Background").localScale         = new Vector3(105, 70, 1);
								MaxLevelMark.transform.FindChild("Background").localPosition      = new Vector3(-55, 0, 0);
								MaxLevelMark.transform.FindChild("MaxLevelMark").localPosition = new Vector3(-56, 0, 0);
								target.transform.FindChild("ChangeButton").gameObject.SetActive(true);
							}
						}
						else
						{
							MaxLevelMark.SetActive(false);
							target.transform.FindChild("LevelupButton").gameObject.SetActive(true);							
							if (slotIdx == 2)
							{
								// For slot 2 the level-up button is shrunk and shifted, with its
								// collider resized to match, and the ChangeButton is shown.
								target.transform.FindChild("LevelupButton/Background").transform.localScale         = new Vector3(112, 74, 1);
								target.transform.FindChild("LevelupButton").transform.localPosition              = new Vector3(-55, 0, 0);
								target.transform.FindChild("LevelupButton").GetComponent<BoxCollider>().size     = new Vector3(112, 74, 1);
								target.transform.FindChild("ChangeButton").gameObject.SetActive(true);
								
								// The character is found through the manager singleton's serial,
								// so CharacterSKillMgrUI.instance must exist when this runs.
								UserDB.UserOwnedCharacter participateCharacter = UserDB.instance.GetUserOwnedCharacter(CharacterSKillMgrUI.instance.characterSrl);

								// Below the required grade the button is disabled and greyed.
								// UILocalize is switched off so it does not put the localized
								// label back over the requirement text written next.
								if (participateCharacter.strengthGrade < RequireStrengthGrade)
								{
									target.transform.FindChild("LevelupButton").GetComponent<UIImageButton>().isEnabled = false;
									target.transform.FindChild("LevelupButton/Label").GetComponent<UILocalize>().enable = false;
									target.transform.FindChild("LevelupButton/Background").GetComponent<UISprite>().color = new Color32(158, 158, 158, 255);
									target.transform.FindChild("LevelupButton/Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("REQUIRE_CHARACTER_STRENGTH"), RequireStrengthGrade);	
								}
							}
						}
					}					
				}
			}
			else
			{
				// Leader and character slots share this branch. Only the leader table is read into
				// skillInfo; the character table is checked in the third condition.
				GameDB.LeaderSkillInfo skillInfo = null;
				if (sst == SkillSlotType.LeaderSkill)
					skillInfo = GameDB.instance.GetLeaderSkillInfo(id);

				// The checks run in order: leader strengthening disabled, level cap, character
				// strengthening disabled, otherwise level-up allowed. For example, a character
				// skill at level 12 whose table allows strengthening passes all three and gets an
				// active LevelupButton.
				if (skillInfo != null && !skillInfo.enable_skill_strength)
				{
					target.transform.FindChild("LevelupButton").gameObject.SetActive(false);
					MaxLevelMark.SetActive(true);
				}
				else if (level >= 30)		// 스킬의 레벨을 올릴 수 없다(완전체다)
				{
					target.transform.FindChild("LevelupButton").gameObject.SetActive(false);
					MaxLevelMark.SetActive(true);
				}
				else if (sst == SkillSlotType.CharacterSkill && !GameDB.instance.GetSkillInfo(id).enable_skill_strength)
				{
					target.transform.FindChild("LevelupButton").gameObject.SetActive(false);
					MaxLevelMark.SetActive(true);
				}
				else
				{					
					target.transform.FindChild("LevelupButton").gameObject.SetActive(true);
					MaxLevelMark.gameObject.SetActive(false);
					
					// Same grade gate as the slot 2 case. RequireStrengthGrade defaults to 0, so
					// by default the button stays enabled for any grade of 0 or more.
					UserDB.UserOwnedCharacter participateCharacter = UserDB.instance.GetUserOwnedCharacter(CharacterSKillMgrUI.instance.characterSrl);

					if (participateCharacter.strengthGrade < RequireStrengthGrade)
					{
						target.transform.FindChild("LevelupButton").GetComponent<UIImageButton>().isEnabled = false;
						target.transform.FindChild("LevelupButton/Label").GetComponent<UILocalize>().enable = false;
						target.transform.FindChild("LevelupButton/Background").GetComponent<UISprite>().color = new Color32(158, 158, 158, 255);
						target.transform.FindChild("LevelupButton/Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("REQUIRE_CHARACTER_STRENGTH"), RequireStrengthGrade);
					}
					
				}
			}
		}
		else if (sst == SkillSlotType.AddedSkill)
		{			
			// Empty added slot: an unlocked slot keeps only the add button, while a locked slot
			// instead shows the required grade on the new-skill button.
			if (target.transform.FindChild("OpenButton"))
				target.transform.FindChild("OpenButton").gameObject.SetActive(false);

			if (target.transform.FindChild("LevelupButton"))
				target.transform.FindChild("LevelupButton").gameObject.SetActive(false);

			if (isLock)
				BtnSet_AddedSkillEmpty.transform.FindChild("NewSKillButton/Label").GetComponent<UILabel>().text = string.Format(Localization.instance.Get("REQUIRE_CHARACTER_STRENGTH"), RequireStrengthGrade);
			else
				target.transform.FindChild("AddButton").gameObject.SetActive(true);
		}
		
		// Stored before SetSkillInfo so that later callbacks redraw this row with the manager
		// layout.
		mShowMode = CharacterSKillMgrUI.ShowMode.Manager;
		SetSkillInfo(sst, id, level, slotIdx);
	}

	/// <summary>
	/// Read-only variant: all button sets stay hidden, so no level-up, open or change buttons
	/// appear.
	/// </summary>
	public void SetSkillInfo_ViewMode(SkillSlotType sst, int id, int level, int slotIdx = 0)
	{
		BtnSet_AddedSkill.gameObject.SetActive(false);
		BtnSet_AddedSkillEmpty.gameObject.SetActive(false);
		BtnSet_CharacterSkill.gameObject.SetActive(false);
		BtnSet_LeaderSkill.gameObject.SetActive(false);

		// 리더, 캐릭터 스킬 인데 레벨이 0일 경우 최소 레벨인 1로 보여줌
		if (sst == SkillSlotType.LeaderSkill || sst == SkillSlotType.CharacterSkill)
			level = level >= 1 ? level : 1;
		
		mSkillLevel = level;
		
		// View mode narrows the row by shrinking the collider and background by 200 units the
		// first time it runs, and moves the skill type label and the info panel into the freed space.
		if (!mViewLayoutApplied)
		{
			GetComponent<BoxCollider>().size -= new Vector3(200, 0, 0);
			(transform.FindChild("BG")).localScale -= new Vector3(200, 0, 0);
			mViewLayoutApplied = true;
		}
		(transform.FindChild("SkillType")).localPosition = new Vector3(-220, 0, 0);
		SkillInfoUI.transform.localPosition = new Vector3(60, 0, 0);

		// Stored so that callbacks and Refresh call this method again instead of the manager one.
		mShowMode = CharacterSKillMgrUI.ShowMode.View;
		SetSkillInfo(sst, id, level, slotIdx);
	}

	/// <summary>
	/// Stores the slot state that the click handlers and network callbacks depend on, and fills the
	/// info panel from the matching table.
	/// </summary>
	private void SetSkillInfo(SkillSlotType sst, int id, int level, int slotIdx = 0)
	{
		mSkillslotType = sst;
		mSkillId = id;
		mSkillLevel = level;
		mSlotIndex = slotIdx;
		if (mSkillslotType == SkillSlotType.LeaderSkill)
		{
			GameDB.LeaderSkillInfo skillInfo = GameDB.instance.GetLeaderSkillInfo(id);
			SkillInfoUI.SetSkillInfo(skillInfo , level);
			
			skillTypeNameLabel.text = Localization.instance.Get("SKILL_SLOT_TYPE_0");
			mSkillGrade = skillInfo.skill_grade;
		}

		//캐릭터 스킬위치에 넣음
		else if (mSkillslotType == SkillSlotType.CharacterSkill)
		{
			GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(id);
			SkillInfoUI.SetSkillInfo(skillInfo, level);

			skillTypeNameLabel.text = Localization.instance.Get("CHARACTER_SKILL");
			mSkillGrade = skillInfo.skill_grade;
		}

		else if (sst == SkillSlotType.AddedSkill)
		{
			// An empty added slot clears the panel and darkens the background; mSkillGrade keeps
			// its previous value.
			if (id > 0)
			{
				GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(id);
				SkillInfoUI.SetSkillInfo(skillInfo, level);

				mSkillGrade = skillInfo.skill_grade;
			}
			else
			{
				SkillInfoUI.Empty();
				base.transform.FindChild("BG").GetComponent<UISprite>().color = new Color32(129, 94, 82, 255);
			}		
			
			// Added slots never show the type name row, whether filled or empty.
			skillTypeNameLabel.transform.parent.gameObject.SetActive(false);
		}
	}

	private void OnNewSkillBtnClick()
	{
		// The balance setting picks the currency. A value of 0 charges silver (get_skill_gold), 1
		// charges crystal (get_skill_crystal), and any other value only logs an error.
		int type = GameDB.instance.GetBalanceSettingValue("get_skill_pay_type");
		if (type == 0)
		{
			int skillCost = GameDB.instance.GetBalanceSettingValue("get_skill_gold");
			string msg = string.Format(Localization.instance.Get("SKILL_NEW_GET_CONFIRM_MSG2"), skillCost);
			CommonTools.CostMessageBox(msg, ITEMSALETYPE.SILVER, skillCost, UIPopupType.YN, OnNewSkillGoldMessageBoxResult);
		}
		else if (type == 1)
		{
			int skillCost = GameDB.instance.GetBalanceSettingValue("get_skill_crystal");
			string msg = string.Format(Localization.instance.Get("SKILL_NEW_GET_CONFIRM_MSG"), skillCost);
			CommonTools.CostMessageBox(msg, ITEMSALETYPE.CRYSTAL, skillCost, UIPopupType.YN, OnNewSkillCrystalMessageBoxResult);
		}
		else
		{
			CommonTools.LogError("unknown skill pay type : " + type);
		}
	}

	private void OnNewSkillGoldMessageBoxResult(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// The cost is read again after confirmation because the popup callback receives only
			// the button state. CheckMoney runs before the request is sent.
			int skillCost = GameDB.instance.GetBalanceSettingValue("get_skill_gold");
			if (CommonTools.CheckMoney(MoneyType.Silver, skillCost))
			{
				StartCoroutine(NetworkManager.instance.RequestGetNewSkill(CharacterSKillMgrUI.instance.characterSrl, mSlotIndex, ITEMSALETYPE.SILVER, OnGetNewSkillNetworkResult));
			}
		}
	}

	private void OnNewSkillCrystalMessageBoxResult(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			int skillCost = GameDB.instance.GetBalanceSettingValue("get_skill_crystal");
			if (CommonTools.CheckMoney(MoneyType.Crystal, skillCost))
			{
				StartCoroutine(NetworkManager.instance.RequestGetNewSkill(CharacterSKillMgrUI.instance.characterSrl, mSlotIndex, ITEMSALETYPE.CRYSTAL, OnGetNewSkillNetworkResult));
			}
		}
	}

	/// <summary>
	/// The reply carries the new skill id and the cost that was charged. Both cost keys are checked
	/// separately, so a reply with both deducts both currencies.
	/// </summary>
	private void OnGetNewSkillNetworkResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			// On a network error nothing local changes and the row keeps its previous content.
			return;
		}

		int newSkillId = Convert.ToInt32(result["ADDED_SKILL_ID"]);
		int cost;
		if (result.ContainsKey("CRYSTAL_COST"))
		{
			cost = Convert.ToInt32(result["CRYSTAL_COST"]);
			UserDB.instance.crystal -= cost;
		}
		if (result.ContainsKey("SILVER_COST"))
		{
			cost = Convert.ToInt32(result["SILVER_COST"]);
			UserDB.instance.silver -= cost;
		}

		long characterSrl = CharacterSKillMgrUI.instance.characterSrl;
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		// The new skill starts at level 1 in this slot of the local character record.
		character.added_skill_id[mSlotIndex] = newSkillId;
		character.added_skill_lv[mSlotIndex] = 1;
		
		// The effect is placed at this row's z minus 10.
		CharacterHelper.PlayTeamPowerUpEffect(transform.localPosition.z - 10);

		// A leader row stops after the record update, with no popup and no redraw.
		if (mSkillslotType == SkillSlotType.LeaderSkill)
			return;
		
		GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(newSkillId);
		CharacterSkillInfoPopupUI.ShowNewSkill(skillInfo);

		// Redraws at level 1 in whichever mode last filled the row.
		if (mShowMode == CharacterSKillMgrUI.ShowMode.Manager)
			SetSkillInfo_ManagerMode(mSkillslotType, newSkillId, 1, mSlotIndex, true);
		else
			SetSkillInfo_ViewMode(mSkillslotType, newSkillId, 1, mSlotIndex);
	}
	private void OnChangeBtnClick()
	{
		// The confirm UI carries out the change; this row only reads the slot back when it reports
		// completion.
		CharacterSkillChangeConfirmUI.Show(mSlotIndex, mSkillId, mSkillLevel, OnChangeComplete);
	}

	private void OnChangeComplete()
	{
		long characterSrl = CharacterSKillMgrUI.instance.characterSrl;
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);

		// The values come from UserDB, not from the popup, so the record must already hold the
		// changed skill when this callback runs.
		mSkillId = character.added_skill_id[mSlotIndex];
		mSkillLevel = character.added_skill_lv[mSlotIndex];				

		if (mShowMode == CharacterSKillMgrUI.ShowMode.Manager)
			SetSkillInfo_ManagerMode(mSkillslotType, mSkillId, mSkillLevel, mSlotIndex, true);
		else
			SetSkillInfo_ViewMode(mSkillslotType, mSkillId, mSkillLevel, mSlotIndex);
	}
	
	// 레벨 업 버튼을 누르면 레벨 업 컨펌 UI 를 표시한다.
	private void OnLevelUpBtnClick()
	{
		// The tutorial step is marked before any checks, so it is recorded even if a message box
		// below stops the flow.
		if (FETutorial.IsActive())
		{
			FETutorial.inst.ClearCheck(TutorialData.ClearCheckTiming.OpenSkillStrengthPopup);
		}
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(CharacterSKillMgrUI.instance.characterSrl);
		
		// The level cap is checked before the grade rule.
		if (mSkillLevel >= 30)
		{
			CommonTools.MessageBox(Localization.instance.Get("SKILL_CANNOT_LEVEL_UP_MORE"), UIPopupType.OK, null);
			return;
		}
		
		// Compares the next level's strength condition with the character's grade.
		if (!IsPossibleLevelUpSkill(character.strengthGrade))
		{
			CommonTools.MessageBox(Localization.instance.Get("SKILL_CANNOT_LEVEL_UP"), UIPopupType.OK, null);
			return;
		}
		
		if (mSkillslotType == SkillSlotType.LeaderSkill)
		{
			GameDB.LeaderSkillInfo skillInfo = GameDB.instance.GetLeaderSkillInfo(mSkillId);			
			
			// The confirm UI receives this row and calls OnLevelUpSkillMessageBoxResult when the
			// player confirms.
			CharacterSkillLevelUpConfirmUI.Show(character.strengthGrade, skillInfo, mSkillLevel, mSkillslotType, mSlotIndex, this, OnLevelUpSkillMessageBoxResult);
		}
		else
		{
			GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(mSkillId);
			
			CharacterSkillLevelUpConfirmUI.Show(character.strengthGrade, skillInfo, mSkillLevel, mSkillslotType, mSlotIndex, this, OnLevelUpSkillMessageBoxResult);
		}
	}

	private void OnLevelUpSkillMessageBoxResult()
	{
		// The cost depends on grade and current level; a negative value is treated as invalid
		// skill data.
		int SkillCost = GameDB.instance.GetSkillStrengthCost(mSkillGrade, mSkillLevel);
		if (SkillCost < 0)
		{
			CommonTools.MessageBox(Localization.instance.Get("SKILL_INVALID_INFO_MSG"), UIPopupType.OK, null);
			return;
		}

		if (CommonTools.CheckMoney(MoneyType.Silver, SkillCost))
		{
			// Both flags are false for an added slot; mSlotIndex is sent in every case.
			StartCoroutine(NetworkManager.instance.RequestSkillLevelUp(CharacterSKillMgrUI.instance.characterSrl, mSkillslotType == SkillSlotType.LeaderSkill, mSkillslotType == SkillSlotType.CharacterSkill, mSlotIndex, OnLevelUpSkillNetworkResult));
		}
	}
	
	private void OnLevelUpSkillNetworkResult(Dictionary<string, object> result, string error)
	{
		if(!string.IsNullOrEmpty(error))
		{
			return;
		}
		long characterSrl = CharacterSKillMgrUI.instance.characterSrl;
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);
		
		// Unlike the new-skill reply, this cost key is read without a ContainsKey check.
		int SkillCost = Convert.ToInt32(result["SILVER_COST"]);
		UserDB.instance.silver -= SkillCost;

		int updatedSkillLv = Convert.ToInt32(result["UPDATED_SKILL_LEVEL"]);


		// Whichever key is present decides which field of the character record gets the new level.
		// The added slot is written at this row's mSlotIndex, not at an index taken from the
		// reply.
		if (result.ContainsKey("LEADER_SKILL_LV"))
		{
			character.leader_skill_lv = updatedSkillLv;		
		}
		
		if (result.ContainsKey("CHARACTER_SKILL_LV"))
		{
			character.character_skill_lv = updatedSkillLv;
		}
		
		if (result.ContainsKey("ADDED_SKILL_SLOT_INDEX"))
		{
			character.added_skill_lv[mSlotIndex] = updatedSkillLv;
		}

		//데일리 퀘스트 완료시 보상
		if (result.ContainsKey("DAILY_QUEST"))
		{
			// Daily quest rewards come in the same reply and are passed to the shared handler.
			Dictionary<string, object> dailyquestCompleteResult = result["DAILY_QUEST"] as Dictionary<string, object>;
			NetworkCommonHandler.instance.OnDailyQuestComplete(dailyquestCompleteResult);
		}


		if (mSkillslotType == SkillSlotType.LeaderSkill)
		{		
			GameDB.LeaderSkillInfo skillInfo = GameDB.instance.GetLeaderSkillInfo(mSkillId);
			// mSkillLevel still holds the old level here, so the popup gets the before and after
			// levels, for example 4 and 5.
			CharacterSkillInfoPopupUI.ShowLevelUpSkill(skillInfo, mSkillLevel, updatedSkillLv);

		}
		else 
		{
			GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(mSkillId);
			CharacterSkillInfoPopupUI.ShowLevelUpSkill(skillInfo, mSkillLevel, updatedSkillLv);
		}

		// The redraw also stores the updated level in mSkillLevel through the setup method.
		if (mShowMode == CharacterSKillMgrUI.ShowMode.Manager)
			SetSkillInfo_ManagerMode(mSkillslotType, mSkillId, updatedSkillLv, mSlotIndex, true);
		else
			SetSkillInfo_ViewMode(mSkillslotType, mSkillId, updatedSkillLv, mSlotIndex);
	}

	/// <summary>
	/// Restarts every tweener under Effect_Levelup, shows the effect for two seconds, then hides
	/// it. It has to be started with StartCoroutine.
	/// </summary>
	private System.Collections.IEnumerator Dramatic_LevelUp()
	{
		UITweener [] tweeners = Effect_Levelup.GetComponentsInChildren<UITweener>();

		foreach( UITweener tw in tweeners)
		{
			tw.Reset();
			tw.Play(true);
		}

		Effect_Levelup.SetActive(true);
		yield return new WaitForSeconds(2.0f);

		Effect_Levelup.SetActive(false);



		yield return null;
	}

	// 스킬 첨가 획득
	private void OnOpenBtnClick()
	{
		// Only added slots can be opened; other slot types ignore the click.
		if (mSkillslotType == SkillSlotType.AddedSkill)
		{
			int skillCost = 0;
			if (mSlotIndex == 0)
			{
				skillCost = GameDB.instance.GetBalanceSettingValue("skill2_unlockcost_silver");
			}
			else if (mSlotIndex == 1)
			{
				skillCost = GameDB.instance.GetBalanceSettingValue("skill3_unlockcost_silver");
			}
			else
			{
				skillCost = GameDB.instance.GetBalanceSettingValue("skill4_unlockcost_silver");
			}

			string msg = string.Format(Localization.instance.Get("SKILL_OPEN_CONFIRM_MSG"),skillCost);
			CommonTools.CostMessageBox(msg, ITEMSALETYPE.SILVER, skillCost, UIPopupType.YN, OnOpenSkillMessageBoxResult);
		}
	}

	private void OnOpenSkillMessageBoxResult(UIPopupState state)
	{
		if (state == UIPopupState.SUBMIT)
		{
			// Same cost lookup as OnOpenBtnClick, repeated because the popup callback receives
			// only the button state.
			int skillCost = 0;
			if (mSlotIndex == 0)
			{
				skillCost = GameDB.instance.GetBalanceSettingValue("skill2_unlockcost_silver");
			}
			else if (mSlotIndex == 1)
			{
				skillCost = GameDB.instance.GetBalanceSettingValue("skill3_unlockcost_silver");
			}
			else
			{
				skillCost = GameDB.instance.GetBalanceSettingValue("skill4_unlockcost_silver");
			}

			if (CommonTools.CheckMoney(MoneyType.Silver, skillCost))
			{
				StartCoroutine(NetworkManager.instance.RequestOpenSkill(CharacterSKillMgrUI.instance.characterSrl, mSlotIndex, OnOpenSkillNetworkResult));
			}
		}
	}

	private void OnOpenSkillNetworkResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
		{
			return;
		}

		long characterSrl = CharacterSKillMgrUI.instance.characterSrl;
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(characterSrl);

		// The opened skill's id is read from the local record, not from the reply; only its level
		// changes here.
		int newSkillId = character.added_skill_id[mSlotIndex];
		
		int skillCost = Convert.ToInt32(result["SILVER_COST"]);
		UserDB.instance.silver -= skillCost;

		if (result.ContainsKey("ADDED_SKILL_SLOT_INDEX"))
		{
			// Level 1 is written only when the reply names the slot, but the redraw below uses
			// level 1 either way.
			character.added_skill_lv[mSlotIndex] = 1;
		}

		GameDB.SkillInfo skillInfo = GameDB.instance.GetSkillInfo(newSkillId);
		CharacterSkillInfoPopupUI.ShowNewSkill(skillInfo);

		if (mShowMode == CharacterSKillMgrUI.ShowMode.Manager)
			SetSkillInfo_ManagerMode(mSkillslotType, newSkillId, 1, mSlotIndex, true);
		else
			SetSkillInfo_ViewMode(mSkillslotType, newSkillId, 1, mSlotIndex);
	}

	public bool IsPossibleLevelUpSkill(int characterStrengthGrade)
	{
		// At or past the cap the grade rule is skipped and true is returned; OnLevelUpBtnClick
		// already refuses level 30. For example, level 29 gives 30, so the method returns true
		// without a table lookup.
		if (mSkillLevel+1 >= 30)
			return true;

		// Conditions are keyed by the target level: level 5 checks the row for level 6. If there
		// is no row, level-up is refused.
		GameDB.SkillStrengthInfo strengthinfo = GameDB.instance.GetSkillStrengthInfo(mSkillLevel + 1);

		if (strengthinfo == null)
		{
			return false;
		}

		if (mSkillslotType == SkillSlotType.LeaderSkill)
		{
			if (strengthinfo.leader_skill_strength_condition <= characterStrengthGrade)
				return true;
		}
		else if (mSkillslotType == SkillSlotType.CharacterSkill)
		{
			if (strengthinfo.character_skill_strength_condition <= characterStrengthGrade)
				return true;
		}
		else if (mSkillslotType == SkillSlotType.AddedSkill)
		{
			// Added slots have one grade condition per slot index.
			if (strengthinfo.add_skill_strength_condition[mSlotIndex] <= characterStrengthGrade)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Redraws in the current mode at the stored level plus one, and the setup method stores that
	/// new level. UserDB is not changed.
	/// </summary>
	public void Refresh()
	{
		if (mShowMode == CharacterSKillMgrUI.ShowMode.Manager)
			SetSkillInfo_ManagerMode(mSkillslotType, mSkillId, mSkillLevel +1, mSlotIndex, true);
		else
			SetSkillInfo_ViewMode(mSkillslotType, mSkillId, mSkillLevel + 1, mSlotIndex);
	}
}
