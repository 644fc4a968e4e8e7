using UnityEngine;
using System;
using System.Collections.Generic;

public class FETutorial : TutorialController
{
	public static FETutorial inst;
	GameObject obj;

	void Awake()
	{
		inst = this;
	}

	public static bool IsActive()
	{
		if (inst == null)
			return false;

		if (!inst.enabled)
			return false;

		return true;
	}

	public static bool IsActiveAndPlaying(int tutorial_id)
	{
		if (FETutorial.IsActive() && FETutorial.inst.IsPlaying(tutorial_id))
			return true;

		return false;
	}

	public static void TutorialStart()
	{
		if (IsActive())
		{
			int tutorialId = UserDB.instance.GetCurrentTutorialID();
			if (!inst.StartTutorial(tutorialId))
				inst.enabled = false;
		}
	}

	protected void SetCompleteTutorial(int tutorial_id)
	{
		if (UserDB.instance.current_tutorial < tutorial_id)
		{
			StartCoroutine(NetworkManager.instance.RequestSetTutorial(UserDB.instance.gsn, tutorial_id, OnTutorialResult));
			UserDB.instance.current_tutorial = tutorial_id;
		}
	}

	public static void ChapterCheck(TutorialData.ClearCheckTiming clearCheckTiming)
	{
		if (IsActive())
			inst.ClearCheck(clearCheckTiming);
	}

	protected override Vector3 AnimationPosTag(string posTag)
	{
		Vector3 goalPosition = Vector3.zero;

		return goalPosition;
	}

	public void ShowMainMenuShortCut(string enabled)
	{
		if (Application.loadedLevelName == "MainMenu")
		{
			GameObject shortCutPanel = GameObject.Find("ShortCutPanel");
			bool forward = (enabled == "TRUE") ? true : false;

			if (shortCutPanel)
			{
				TweenPosition tween = shortCutPanel.GetComponent<TweenPosition>();
				if (tween)
					tween.Play(forward);
			}
		}
	}

	public override void ShowLetterBox(bool forward)
	{
		ShowLetterBox(forward, true, true);
	}

	public override void ShowLetterBoxWithFlag(bool forward)
	{
		if (NavigationMenuManager.inst != null)
		{
			NavigationMenuManager.inst.ShowLetterBox(forward, true);
		}

		if (TopInfoAnchor.inst != null)
		{
			TopInfoAnchor.inst.ShowLetterBoxWithFlag(forward);
		}
	}
	
	public void ShowLetterBox(bool forward, bool topInfoActive, bool navigationActive)
	{
		if (NavigationMenuManager.inst != null)
		{
			NavigationMenuManager.inst.ShowLetterBox(forward, navigationActive);
		}

		if (TopInfoAnchor.inst != null)
		{
			TopInfoAnchor.inst.ShowLetterBox(forward);
		}

		if (Application.loadedLevelName == "MainMenu")
		{
			GameObject myInfoPanel = GameObject.Find("MyInfoPanel");
			GameObject shortCutPanel = GameObject.Find("ShortCutPanel");
			GameObject topShortCutPanel = GameObject.Find("TopShortCutPanel");

			if( myInfoPanel )
			{
				TweenPosition tween = myInfoPanel.GetComponent<TweenPosition>();
				if( tween )
					tween.Play(forward);
			}

			if( shortCutPanel )
			{
				TweenPosition tween = shortCutPanel.GetComponent<TweenPosition>();
				if( tween )
					tween.Play(forward);
			}

			if( topShortCutPanel )
			{
				TweenPosition tween = topShortCutPanel.GetComponent<TweenPosition>();
				if( tween )
					tween.Play(!forward);
			}
		}
	}

	protected override bool CanStartTutorial(int tutorial_id)
	{
		if ((tutorialDataSet != null) && (tutorialDataSet[0].tutorialId == tutorial_id))
		{
			if (tutorialDataSet[0].baseId == 0 || UserDB.instance.GetPvECompletionInfo(tutorialDataSet[0].baseId) != null)
			{
				return true;
			}
		}
		return false;
	}

	protected override void ClearTutorial()
	{
		StartCoroutine(NetworkManager.instance.RequestSetTutorial(UserDB.instance.gsn, tutorialDataSet[tutorialDataSet.Count - 1].nextTutorialId, OnTutorialResult));
		UserDB.instance.current_tutorial = tutorialDataSet[tutorialDataSet.Count - 1].nextTutorialId;

		#if UNITY_ANDROID
		int adjustEventId = 5570;
		#else
		int adjustEventId = 5570;
		#endif

		if (UserDB.instance.current_tutorial == 90)
            FoxPlugin.sendLtv(adjustEventId);

		ShowLetterBox(true);
		UserControllUnlock();
	}

	protected override void ClearTutorial(int tutorial_id)
	{
		if (UserDB.instance.current_tutorial < tutorial_id)
		{
			StartCoroutine(NetworkManager.instance.RequestSetTutorial(UserDB.instance.gsn, tutorial_id, OnTutorialResult));
			UserDB.instance.current_tutorial = tutorial_id;
		}

		ShowLetterBox(true);
		UserControllUnlock();
	}

	protected override void ClearTutorial(int tutorial_id, bool serverSend)
	{
		if( serverSend )
		{
			ClearTutorial( tutorial_id );
		}else
		{
			UserDB.instance.current_tutorial = tutorial_id;
			
			ShowLetterBox(true);
			UserControllUnlock();
		}
	}

    protected override void SkipTutorial()
	{
		if( data != null )
	    {
	        ClearTutorial( data.skipTutorialId );
	        base.SkipTutorial();
	    }
	}

	void OnTutorialResult(Dictionary<string, object> result, string error)
	{
		if (!String.IsNullOrEmpty(error))
			return;

		if (!result.ContainsKey("RESULT"))
			return;

	}

	void MenuLock()
	{
		NavigationMenuManager.inst.LockMenu(true);
	}
	
	void MenuUnlock()
	{
		NavigationMenuManager.inst.LockMenu(false);
	}
	
	void MenuLockExceptRightButton()
	{
		NavigationMenuManager.inst.LockMenuExceptRightButton();
	}
	
	void AttachArrowToRightButton()
	{
		GameObject buttonObj = NavigationMenuManager.inst.GetRightMenuButton(0);
		if(buttonObj != null)
		{
			GameObject arrowPrefab = Resources.Load("Prefabs/Etc/ArrowUp") as GameObject;
			if(arrowPrefab != null)
			{
				GameObject arrowObj = CommonTools.AddChild(buttonObj, arrowPrefab);
				arrowObj.transform.localPosition += new Vector3(0f, 30f, 0f);
				arrowObj.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.back);
			}
		}
	}
	
	void AttachArrowToLeftButton()
	{
		GameObject buttonObj = NavigationMenuManager.inst.GetLeftMenuButton(0);
		if(buttonObj != null)
		{
			GameObject arrowPrefab = Resources.Load("Prefabs/Etc/ArrowUp") as GameObject;
			if(arrowPrefab != null)
			{
				GameObject arrowObj = CommonTools.AddChild(buttonObj, arrowPrefab);
				arrowObj.transform.localPosition += new Vector3(0f, 30f, 0f);
				arrowObj.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.back);
			}
		}
	}
	
	public bool IsValidTutorialId(int curId)
	{
		List<int> tutorialIdList = GameDB.instance.GetTutorialIdList();
		foreach(int id in tutorialIdList)
		{
			if(id == curId)
			{
				return true;
			}
		}
		return false;
	}

	public void SetNextValidTutorialId(int curId)
	{
		const int max_val = 32767;

		if(curId >= 100000)
		{
			return;
		}

		int nextId = max_val;
		List<int> tutorialIdList = GameDB.instance.GetTutorialIdList();
		foreach(int id in tutorialIdList)
		{
			if(curId == id)
			{
				return;
			}
			if(curId < id)
			{
				if(id < nextId)
				{
					nextId = id;
				}
			}
		}
		if(nextId != max_val)
		{
			ClearTutorial(nextId);
		}
	}

	// MainMenu Tutorial
	void StartMainMenuTutorial()
	{
		UserControllLock();
	}
	
	void EndMainMenuTutorial()
	{
		UserControllUnlock();
	}
	
	void StartPvPTutorialInMainMenu()
	{
		MainMenu mainMenu = GetComponent<MainMenu>();
		if(mainMenu != null)
		{
			mainMenu.StartDramaticInvade();
			UserControllLock();
		}
	}

	// Select Character Tutorial
	void StartSelectCharacter()
	{
		SelectCharacter selCharacter = GetComponent<SelectCharacter>();
		selCharacter.StartSelectCharacter();
	}
	
	void StartPvETutorial()
	{
		secretary.gameObject.transform.localPosition = new Vector3(secretary.gameObject.transform.localPosition.x, secretary.gameObject.transform.localPosition.y, -50f);
		UserControllLock();
	}
		
	void StartTrainingTutorial()
	{
		UserControllLock();
	}

	void CheckSelectUnitAndSlot()
	{
	}

	public bool IsSlime(UnitInventory.ItemData itemData)
	{
		if(itemData == null)
			return false;
		
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(itemData.characterSerial);
		if(character == null)
			return false;
		int firstUnit = GameDB.instance.GetBalanceSettingValue("created_user_first_unit");
		if(firstUnit == 0)
			return false;
		return (character.characterID == firstUnit);
	}

	public bool IsOneStarCharacter(UnitInventory.ItemData itemData)
	{
		if(itemData == null)
			return false;
		
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(itemData.characterSerial);
		if(character == null)
			return false;
		return (character.grade == 0);
	}
	
	public bool EnableTraining(UnitInventory.ItemData itemData)
	{
		if(itemData == null)
			return false;
		
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(itemData.characterSerial);
		if(character == null)
			return false;
		return (character.grade == 0 && character.level < character.characterInfo.max_level);	// 최대 레벨 안됨.
	}
	
	public bool IsMaterial(UnitInventory.ItemData itemData)
	{
		if(itemData == null)
			return false;
		
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(itemData.characterSerial);
		if(character == null)
			return false;
		return (itemData.isArranged == false && character.grade == 0 && character.level < character.characterInfo.max_level);	// 배치된 놈이 아닐 것. 1성 급. 최대 레벨 안됨.
	}
	
	public bool IsExperienceFairy(UnitInventory.ItemData itemData)
	{
		if(itemData == null)
			return false;
		
		UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(itemData.characterSerial);
		if(character == null)
			return false;
		return (itemData.isArranged == false && character.characterID == 15720);	// 경험치 요정
	}
	
	public void SelectTargetCallBack(UnitInvenItem targetUnit)
	{
		if (null!=targetUnit)
		{
			TapLockWithoutButtonObj(targetUnit.gameObject);
			Vector3 targetPos = targetUnit.transform.position;
			
			GameObject arrowPrefab = Resources.Load("Prefabs/Etc/ArrowUp2") as GameObject;
			nonNguiObj[0] = CommonTools.AddChild(UICamera.mainCamera.gameObject, arrowPrefab);
			nonNguiObj[0].transform.position = targetPos;
			nonNguiObj[0].transform.localPosition += new Vector3(-50f, 100f, -5f) + data.nonNguiObjInfo[0].pos;
			tapLock.transform.parent = UICamera.mainCamera.transform;
		}		
	}
	
	void SlimeArrangeTutorialStep1()
	{
		UnitManagerScene scene = GetComponent<UnitManagerScene>();
		UnitInventory.ItemData itemData = scene.unitInventory.FocusOnTargetItem(IsSlime, SelectTargetCallBack, false);
		if(itemData == null)	// 슬라임 없음
		{
			SetCompleteTutorial(data.skipTutorialId);
		}
	}

	void SlimeStrengthTutorialStep1()
	{
		UnitManagerScene scene = GetComponent<UnitManagerScene>();
		scene.unitInventory.FocusOnTargetItem(IsOneStarCharacter, SelectTargetCallBack, true);
	}
	
	void SlimeTrainingTutorialStep0()
	{
		UnitManagerScene scene = GetComponent<UnitManagerScene>();
		UnitInventory.ItemData itemData = scene.unitInventory.FocusOnTargetItem(EnableTraining, SelectTargetCallBack, true);
		if(itemData == null)	// 슬라임 없음
		{
			EndTutorial(true);
			return;
		}
	}
	
	void SlimeTrainingTutorialStep1()
	{
		UnitTrainingScene scene = GetComponent<UnitTrainingScene>();
		UnitInventory.ItemData itemData = scene.unitInventory.FocusOnTargetItem(IsMaterial, SelectTargetCallBack, true);
		if(itemData == null)	// 슬라임 없음
		{
			EndTutorial(true);
			return;
		}
	}

	void TrainingTutorialStep1()
	{
		UnitTrainingScene scene = GetComponent<UnitTrainingScene>();
		UnitInventory.ItemData itemData = scene.unitInventory.FocusOnTargetItem(IsExperienceFairy, SelectTargetCallBack, false);
		if(itemData == null)
		{
			itemData = scene.unitInventory.FocusOnTargetItem(IsMaterial, SelectTargetCallBack, false);
		}
		if(itemData == null)	// 슬라임 없음
		{
			EndTutorial(true);
			return;
		}
	}

	void CheckHaveValidWeapon()
	{
		UserDB.UserOwnedCharacter usrChar = UserDB.instance.GetFirstCharacterInSlots(-1);

		int userClass = (int)usrChar.characterInfo.classType;
		bool isWeaponExsit = false;
		foreach( KeyValuePair<int, int> cur in UserDB.instance.GetWeaponInventory() )
		{
			GameDB.WeaponInfo wp = GameDB.instance.GetWeaponInfo( cur.Key );
			if(wp.class_type == userClass)
			{
				isWeaponExsit = true;
				break;
			}
		}

		if( isWeaponExsit == false )
		{
			EndTutorial(true);
		}
	}

	public void ClearAndUserControllLock()
	{
		UserControllLock();
		SetCompleteTutorial(data.skipTutorialId);
	}

	public void DisableSelectCursor()
	{
		UnitArrangeUI arrange_UI = uiCamera.transform.Find("Anchor/UnitArrangeUI").GetComponent<UnitArrangeUI>();
		if( arrange_UI )
		{
			arrange_UI.slots[0].selectCursor.SetActive(false);
			arrange_UI.slots[1].selectCursor.SetActive(true);	// 1번쨰에 있는 캐릭터만 보여줘야 함
			arrange_UI.slots[2].selectCursor.SetActive(false);
			arrange_UI.slots[3].selectCursor.SetActive(false);
			arrange_UI.slots[4].selectCursor.SetActive(false);
			arrange_UI.slots[5].selectCursor.SetActive(false);	
		}
	}

	public List<UnitInventory.ItemData> GetUnitInvenItemDataList()
	{
		List<UnitInventory.ItemData> itemDataList = null;

		if( Application.loadedLevelName == "UnitMgrScene" )
		{
			itemDataList = GetComponent<UnitManagerScene>().unitInventory.GetUnitInvenItemList();
		}
		else if ( Application.loadedLevelName == "UnitSellingScene" )
		{
			itemDataList = GetComponent<UnitSellingScene>().unitInventory.GetUnitInvenItemList();
		}
		else if ( Application.loadedLevelName == "UnitTrainingScene" )
		{
			itemDataList = GetComponent<UnitTrainingScene>().unitInventory.GetUnitInvenItemList();
		}
		else if ( Application.loadedLevelName == "UnitStrengthScene" )
		{
			itemDataList = GetComponent<UnitStrengthScene>().unitInventory.GetUnitInvenItemList();
		}
		else if ( Application.loadedLevelName == "UnitEvolutionScene" )
		{
			itemDataList = GetComponent<UnitEvolutionScene>().unitInventory.GetUnitInvenItemList();
		}

		return itemDataList;
	}

	public void isEnoughOneStarUnit( string enoughCnt )
	{
		List<UnitInventory.ItemData> itemDataList = GetUnitInvenItemDataList();

		if( itemDataList == null )
		{
			CommonTools.LogError( "unitInventory list is null." );
			return;
		}

		int arrangedCnt = 0;
		int notArrangedCnt = 0;

		foreach ( UnitInventory.ItemData cur in itemDataList )
		{
			UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(cur.characterSerial);

			if( character.grade == 0 )
			{
				if( cur.isArranged == true )
				{
					arrangedCnt++;
				}
				else
				{
					notArrangedCnt++;
				}
			}
		}

		int limit_of_arraged_Cnt;
		
		if( arrangedCnt == 0 )
			limit_of_arraged_Cnt = 0;
		else
			limit_of_arraged_Cnt = 1;

		int total_enough_cnt = limit_of_arraged_Cnt + notArrangedCnt;

		int needEnoughValue = int.Parse(enoughCnt);

		skipClearFunction = ( needEnoughValue <= total_enough_cnt );

	}

	public void isEnoughOneStarLowLevelUnit( string enoughCnt )
	{
		List<UnitInventory.ItemData> itemDataList = GetUnitInvenItemDataList();

		if( itemDataList == null )
		{
			CommonTools.LogError( "unitInventory list is null." );
			return;
		}

		int arrangedCnt = 0;
		int notArrangedCnt = 0;
		
		foreach ( UnitInventory.ItemData cur in itemDataList )
		{
			UserDB.UserOwnedCharacter character = UserDB.instance.GetUserOwnedCharacter(cur.characterSerial);
			
			if( character.grade == 0 && character.level < character.characterInfo.max_level)
			{
				if( cur.isArranged == true )
				{
					arrangedCnt++;
				}
				else
				{
					notArrangedCnt++;
				}
			}
		}
		
		int limit_of_arraged_Cnt;
		
		if( arrangedCnt == 0 )
			limit_of_arraged_Cnt = 0;
		else
			limit_of_arraged_Cnt = 1;
		
		int total_enough_cnt = limit_of_arraged_Cnt + notArrangedCnt;
		
		int needEnoughValue = int.Parse(enoughCnt);
		
		skipClearFunction = ( needEnoughValue <= total_enough_cnt );
	}

	public void LoadNextTutorial(string tutorialId)
	{
		int nextTut = System.Int32.Parse( tutorialId );
		UserDB.instance.current_tutorial = nextTut;
		RestartTutorial( nextTut );
	}

	public void FindLevelUpCharacter()
	{
		GameObject obj = GameObject.Find("MyUnit");

		if(null == obj)
		{
			SetCompleteTutorial(data.skipTutorialId);			
			return;
		}
		
		MainMenuCharacterSlot[] list = obj.transform.GetComponentsInChildren<MainMenuCharacterSlot>();
		
		if(null == list || list.Length==0)
		{
			SetCompleteTutorial(data.skipTutorialId);
			return;
		}
		
		GameObject tabbedObj = null;
		
		foreach (MainMenuCharacterSlot cur in list)
		{
			UserDB.UserOwnedCharacter curChar = UserDB.instance.GetUserOwnedCharacter( UserDB.instance.GetCharacterSrlBySlotID( cur.slotIndex ) );
			
			if ( curChar == null )
				continue;
			
			bool isLevelIsFull = (curChar.level >= curChar.characterInfo.max_level);
			
			if( isLevelIsFull == false )
			{
				if( null != tabbedObj )
				{
					if (tabbedObj.transform.localPosition.x > cur.transform.localPosition.x)
						tabbedObj = cur.gameObject;
				}
				else
				{
					tabbedObj = cur.gameObject;
				}
			}
		}
		
		if(null != tabbedObj)
		{
			TapLockWithoutMainMenuCharacterAndShowArrow(tabbedObj);
		}
		else
		{
			SetCompleteTutorial(data.skipTutorialId);
		}
		
	}
	
	public void FindHyperSkillBtn()
	{
		GameObject button = GameObject.Find("List/CharacterSkillListItem(Clone)/BtnSet_LeaderSkill/LevelupButton");
		
		TapLockWithoutButtonObj(button);
		Vector3 targetPos = button.transform.position;
		
		GameObject arrowPrefab = Resources.Load("Prefabs/Etc/ArrowUp2") as GameObject;
		nonNguiObj[0] = CommonTools.AddChild(UICamera.mainCamera.gameObject, arrowPrefab);
		nonNguiObj[0].transform.position = targetPos;
		nonNguiObj[0].transform.localPosition += new Vector3(-50f, 100f, -5f) + data.nonNguiObjInfo[0].pos;
		tapLock.transform.parent = UICamera.mainCamera.transform;
			
	}
	
	public void ArrangeTutorialStep1()
	{
		long gsn = 0;
		List<UserDB.UserOwnedCharacter> ownedCharacters = UserDB.instance.GetAllUserOwnedCharacters();
		
		gsn = MemPlayerPrefs.instance.GetInt64("Last Open Character Srl", 0);
		if(gsn == 0 || UserDB.instance.IsUnitArrangedCharcterSrl(gsn) == true)
		{
			gsn = 0;
			
			int prevGrade = -1;
			foreach(UserDB.UserOwnedCharacter curChar in ownedCharacters)
			{
				if(UserDB.instance.IsUnitArrangedCharcterSrl(curChar.characterSerial) == true)
					continue;
				
				if(prevGrade < curChar.grade)
				{
					prevGrade = curChar.grade;
					gsn = curChar.characterSerial;
				}
			}
		}
		
		if(gsn == 0)
		{
			SetCompleteTutorial(data.skipTutorialId);
			return;
		}
		
		UnitManagerScene unitMgrScene = GetComponent<UnitManagerScene>();
		unitMgrScene.unitInventory.FocusOnTargetCharacter(gsn, SelectTargetCallBack);
	}
	
	public void FindEquipWeapon()
	{
		WeaponListView weaponListView = GameObject.Find("WeaponManagerPanel/OwnWeaponList/WeaponListPanel/List").GetComponent<WeaponListView>();

		int curClassType = (int)weaponListView.equipWeaponMain.character.characterInfo.classType;

		Dictionary<int, int> weaponInventory = UserDB.instance.GetWeaponInventory();
		
		int reqWeaponId = -1;

		foreach(KeyValuePair<int, int> cur in weaponInventory)
		{
			if( cur.Value <= 0 )
				continue;

			GameDB.WeaponInfo weaponInfo_cur = GameDB.instance.GetWeaponInfo(cur.Key);

			if( weaponInfo_cur == null )
				continue;

			if( (curClassType == weaponInfo_cur.class_type) )
			{
				reqWeaponId = cur.Key;
				break;
			}
		}
		
		WeaponSlot[] list = weaponListView.GetComponentsInChildren<WeaponSlot>();
	
		foreach(WeaponSlot cur in list)
		{
			if(cur.weapon.id ==  reqWeaponId)
			
			{
				TapLockWithoutButtonObj(cur.gameObject);
				Vector3 targetPos = cur.transform.position;

				GameObject arrowPrefab = Resources.Load("Prefabs/Etc/ArrowUp2") as GameObject;
				nonNguiObj[0] = CommonTools.AddChild(UICamera.mainCamera.gameObject, arrowPrefab);
				nonNguiObj[0].transform.position = targetPos;
				nonNguiObj[0].transform.localPosition += new Vector3(-50f, 100f, -5f) + data.nonNguiObjInfo[0].pos;
				tapLock.transform.parent = UICamera.mainCamera.transform;
					
				return;
			}
		}
		
		SetCompleteTutorial(data.skipTutorialId);
		
		return;
	}

	public void EndIntroTutorial()
	{
		SendMessage( "IntroEnd" );
	}

	public void CheckSummonStone()
	{
		DateTime gatherTime = UserDB.instance.gather_stone_time;
		int summonMin = GameDB.instance.GetBalanceSettingValue("pve_tax_period");
		
		gatherTime = gatherTime.AddHours(summonMin);	
		if(DateTime.Now <= gatherTime)
		{	
			ClearTutorial();
			if (IsActive())
				inst.ClearCheck(TutorialData.ClearCheckTiming.GetSummonStone);
		}
		else
		{
			GameObject obj = GameObject.Find("GatherStoneButton");
			if(null != obj)
			{
				TapLockWithoutButtonObj(obj);
			}
		}
	}
	
	public void TutorialMissionScroll(string strQuestID)
	{
	}

	public void DailyTutorialCheck (string strQuestID)
	{
		List<GameDB.DailyQuestInfo> info = GameDB.instance.GetDailyQuestList();

		foreach ( GameDB.DailyQuestInfo info_cur in info )
		{
			int complete = UserDB.instance.GetUserQuestCompleteCount(info_cur.quest_id);
			int cnt = info_cur.condition_count;
			bool isquestRewardGiven = UserDB.instance.HaveGivenUserQuestReward( info_cur.quest_id );

			if( complete >= cnt && isquestRewardGiven == false )
			{
				return;
			}
		}

		EndTutorial( true );
	}

	void CheckDifficultHard()
	{
		bool isEnableSkip = true;
		if((PvEManager.instance != null))
		{
			int isSaveMode = MemPlayerPrefs.instance.GetInt("world_difficult", 0);
			
			//not current hard mode.
			if( isSaveMode != 0)
				isEnableSkip = false;

		}

		if( isEnableSkip == true )
		{
			SkipTutorial();
		}
	}

	public void SkipTutorialCountry( string country )
	{
		if( country == "jp" )
		{
			SkipTutorial();
		}
	}
}
