/*
 * Decides which conditional tutorials may start and drives their steps: Unity components for
 * letterboxing, arrows and tap locks, plus UserDB and GameDB queries. GetEnableTutorialID walks
 * the tutorial list from GameDB, skips any whose bit is already set in the user's
 * tutorial_bit_flag, and in the MainMenu scene calls each tutorial's startFunction by reflection.
 * The condition methods (CheckEvolution, CheckWeaponStrength, CheckSoulStone) record the matching
 * character, slot or class in fields. The later step methods read those fields to find the UI
 * object to point at. When the object is missing they complete the tutorial through
 * data.skipTutorialId.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;
using System.Linq;

public class ConditionalTutorialController : TutorialController
{   
	/// <summary>
	/// Conditional tutorial IDs start at this value; the offset above it selects the bit in
	/// tutorial_bit_flag.
	/// </summary>
	public const int CONDITIONAL_TUTORIAL_HEADER = 100000;
	private const int MAX_MAINMENU_CHARACTER_SLOT = 6;		// 최대 메인메뉴 캐릭터 슬롯 수.
	private const int MAX_CHARACTER_EVOLUTION_MATERIAL_SLOT = 3;		// 캐릭터 승급 필요 최대 재료수.
	private const int MAX_WEAPON_STRENGTH_MATERIAL_SLOT = 3;		// 무기 강화 필요 최대 재료수.

	/// <summary>
	/// Set in Awake; IsActive reports false until an enabled instance has assigned it.
	/// </summary>
	public static ConditionalTutorialController inst;
	
	// Value
	private long _evolutionCharacterSrl = -1;
	/// <summary>
	/// Filled by CheckEvolution and read by FindEvolutionType; it stays unchanged while no match is
	/// found.
	/// </summary>
	private EvolutionType _evolutionType;
	
	/// <summary>
	/// Because this and the fields below are static, values found by a condition check remain set
	/// after the scene changes and the controller is re-created.
	/// </summary>
	private static long _weaponStrengthCharacterSrl = -1;
	private static WeaponSlotType _weaponStrengthSlotType;

	private static CharacterClass _characterClass;

	/// <summary>
	/// Bits of conditional tutorials whose condition passed in MainMenu. Outside MainMenu,
	/// GetEnableTutorialID returns a tutorial only if its bit is set here.
	/// </summary>
	private static int _startedTutorialBitFlag = 0;

	// Variable.
	private Dictionary<int, int> materialCountDic = new Dictionary<int, int>();

	void Awake()
	{
		inst = this;
	}

	static public bool IsActive()
	{
		if ( inst == null ) {
			return false;
		}
		
		if ( inst.enabled == false ) {
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Maps a conditional tutorial ID to its single bit. For example, 100001 gives 2^0 = 1 and
	/// 100003 gives 2^2 = 4. The highest valid ID, 100015, gives 2^14 = 16384. IDs below the header
	/// or with an offset above 15 log an error and return 0. The header itself gives Pow(2, -1) =
	/// 0.5, which truncates to 0.
	/// </summary>
	public int GetBitFlagNum(int tutorialId)
	{
		if (tutorialId < CONDITIONAL_TUTORIAL_HEADER) {
			CommonTools.LogError("tutorialId (" + tutorialId + ") is not conditionalTutorial Member.");
			return 0;
		}

		int bitTutorialId = tutorialId - CONDITIONAL_TUTORIAL_HEADER;
		if (bitTutorialId > 15) {
			CommonTools.LogError("tutorialId (" + tutorialId + ") is invalid.");
			return 0;
		}

		return ( int )Mathf.Pow (2, bitTutorialId - 1);
	}

	/// <summary>
	/// 실행할 튜토리얼이 있는지 체크하고, 있을 시 해당 튜토리얼 ID를 리턴함.
	/// </summary>
	/// <returns>-1:튜토리얼 실행조건에 부합하지 않음. 0이상:실행할 튜토리얼ID</returns>
	public int GetEnableTutorialID()
	{	
		// Bits already set here mark tutorials as done; those are skipped.
		int flag = ( UserDB.instance.tutorial_bit_flag );
		List<int> tutorialIDList = GameDB.instance.GetConditionalTutorialList();
		if (tutorialIDList == null){
			return -1;
		}

		foreach (int tutorialID in tutorialIDList){
			int tutorialFlagNum = GetBitFlagNum(tutorialID);
			if ( ( flag & tutorialFlagNum ) != 0)
				continue;


			string sceneName = Application.loadedLevelName;
			// A tutorial counts only if it has step data for the scene currently loaded.
			List<TutorialData> dataList = GameDB.instance.GetTutorialSet(sceneName, tutorialID);
			
			if(dataList == null || dataList.Count < 1)
				continue;
			
			if (sceneName == "MainMenu") {
				// The first step's startFunction names the condition method; an empty name or "x"
				// means it has no condition.
				string conditionFunctionName = dataList[0].startFunction;
				if(string.IsNullOrEmpty(conditionFunctionName) || conditionFunctionName == "x")
					continue;

				// GetType returns the runtime type, so the name is looked up among its public
				// instance methods. The invoked method must take no arguments and return bool, or
				// the cast fails.
				MethodInfo targetMethod = base.GetType().GetMethod(conditionFunctionName);
				if ( targetMethod == null )
					continue;

				bool result = ( bool )targetMethod.Invoke(this, null);
				if ( result ) {
					// Records the start so that later scenes in the same session keep returning
					// this ID without re-running the condition.
					_startedTutorialBitFlag |= tutorialFlagNum;
					return tutorialID;
				}
			}
			else {
				// 메인메뉴가 아닐 시, 실행 체크하지 않음.
				if ((_startedTutorialBitFlag & tutorialFlagNum) != 0) {
					return tutorialID;
				}
			}
		}

		return -1;
	}

	/// <summary>
	/// Rejects a tutorial when no step data is loaded, when its bit maps to 0, or when the user's
	/// flag already has its bit.
	/// </summary>
	protected override bool CanStartTutorial(int tutorial_id)
	{
		if ( tutorialDataSet == null ) {
			return false;
		}

		int inputFlag = GetBitFlagNum ( tutorial_id );
		if ( inputFlag == 0) {
			return false;
		}
		
		int userFlag = ( UserDB.instance.tutorial_bit_flag );
		if(( userFlag & inputFlag ) != 0 ) {
			return false;
		}
		
		return true;
	}

	public override void ShowLetterBox(bool forward) {
		// Shows both the top info bar and the navigation menu.
		ShowLetterBox ( forward, true, true );
	}
	
	// 레터박스를 씌우는데 tutorial_bit_flag 시스템을 이용한다
	public override void ShowLetterBoxWithFlag( bool forward ) {
		if ( NavigationMenuManager.inst != null ) {
			NavigationMenuManager.inst.ShowLetterBox (forward, true);
		}

		if ( TopInfoAnchor.inst != null ) {
			TopInfoAnchor.inst.ShowLetterBoxWithFlag(forward);
		}
	}
	
	/// <summary>
	/// When the scene is MainMenu, it also plays the TweenPosition on three panels. MyInfoPanel and
	/// ShortCutPanel tween in the given direction; TopShortCutPanel tweens in the opposite one.
	/// Panels or tweens that are not found are skipped.
	/// </summary>
	public void ShowLetterBox(bool forward, bool topInfoActive, bool navigationActive) {
		if ( NavigationMenuManager.inst != null ) {
			NavigationMenuManager.inst.ShowLetterBox (forward, navigationActive);
		}
		
		if ( TopInfoAnchor.inst != null ) {
			TopInfoAnchor.inst.ShowLetterBox(forward);
		}
		
		if (Application.loadedLevelName == "MainMenu") {
			GameObject MyInfoObj = GameObject.Find("MyInfoPanel");
			GameObject ShortCutObj = GameObject.Find("ShortCutPanel");
			GameObject TopShortCutObj = GameObject.Find("TopShortCutPanel");
			
			if(MyInfoObj) {
				TweenPosition Tween = MyInfoObj.GetComponent<TweenPosition>();
				if(Tween)
					Tween.Play (forward);
			}
			
			if(ShortCutObj) {
				TweenPosition Tween = ShortCutObj.GetComponent<TweenPosition>();
				if(Tween)
					Tween.Play (forward);
			}
			
			if(TopShortCutObj) {
				TweenPosition Tween = TopShortCutObj.GetComponent<TweenPosition>();
				if(Tween)
					Tween.Play (!forward);
			}
		}
	}
	
	/// <summary>
	/// The last step's nextTutorialId decides permanence: -1 ends the chain, so the last step's
	/// tutorial ID is recorded through UserDB. Any other value leaves the user flag untouched, but
	/// the letterbox is still restored and input unlocked.
	/// </summary>
	protected override void ClearTutorial()
	{
		if ( tutorialDataSet == null || tutorialDataSet.Count == 0 ) {
			CommonTools.LogError("tutorialDataSet data is null.");
			return;
		}

		int lastNextTutorialId = tutorialDataSet[tutorialDataSet.Count - 1].nextTutorialId;
		if ( lastNextTutorialId == -1 ) {
			// 튜토리얼 영구완료
			UserDB.instance.AddConditionalTutorialByTutorialID( tutorialDataSet[tutorialDataSet.Count - 1].tutorialId );
		}

		// 서버에 저장하지 않음.
		ShowLetterBox( true );

		UserControllUnlock();
	}

	protected override void ClearTutorial(int tutorial_id)
	{
		// 튜토리얼 영구완료
		UserDB.instance.AddConditionalTutorialByTutorialID( tutorial_id );

		// 서버에 저장하지 않음.
		ShowLetterBox( true );

		UserControllUnlock();
	}

	/// <summary>
	/// When serverSend is true, it defers to the single-argument overload. Otherwise it only ORs
	/// the tutorial's bit into the in-memory tutorial_bit_flag.
	/// </summary>
	protected override void ClearTutorial(int tutorial_id, bool serverSend)
	{
		if (serverSend) {
			ClearTutorial(tutorial_id);
		}
		else {
			// 튜토리얼 영구완료
			UserDB.instance.tutorial_bit_flag |= GetBitFlagNum( tutorial_id );

			// 서버에 저장하지 않음.
			ShowLetterBox( true );

			UserControllUnlock();
		}
	}

	/// <summary>
	/// -1 means "the current step's tutorial", taken from data.tutorialId.
	/// </summary>
	protected void SetCompleteTutorial(int tutorial_id)
	{
		if ( tutorial_id == -1 ) {
			ClearTutorial( data.tutorialId );
		}
		else {
			ClearTutorial( tutorial_id );
		}
	}

	/// <summary>
	/// Scans the six main-menu slots in order and stops at the first character that can evolve
	/// right now. That character must be at max level and evolvable, not a guild mercenary, and
	/// have evolution info. The user must hold enough silver for the cost. Among the EvolutionType
	/// values in declaration order, the first one with a result_id other than -1 and enough
	/// materials wins. The character serial and type are stored for the later step methods.
	/// </summary>
	public bool CheckEvolution()
	{
		materialCountDic.Clear();
		// Owned material counts are loaded once here so that IsEnoughEvolutionMaterial can read
		// them for every candidate.
		materialCountDic = UserDB.instance.GetMaterialCountDictionary();

		for ( int index = 0; index < MAX_MAINMENU_CHARACTER_SLOT; ++index ) {
			long srl = UserDB.instance.GetCharacterSrlBySlotID ( index );
			if ( srl == -1 ) {
				continue;
			}

			UserDB.UserOwnedCharacter userOwnedChar = UserDB.instance.GetUserOwnedCharacter( srl );
			GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo( userOwnedChar.characterID );
			if ( ( userOwnedChar.level < charInfo.max_level ) || ( !charInfo.can_evolve ) ) {
				continue;
			}

			if ( UserDB.instance.GetGuildMercenaryInfo( srl ) != null ) {
				continue;
			}

			GameDB.CharacterEvolutionInfo evolutionInfo = GameDB.instance.GetCharacterEvolutionInfo( userOwnedChar.characterID );
			if ( evolutionInfo == null ) {
				continue;
			}

			// 승급에 필요한 실버가 모자르면 패스.
			if ( UserDB.instance.silver < evolutionInfo.cost ) {
				continue;
			}
			
			foreach ( EvolutionType evolutionType in ( EvolutionType[] )Enum.GetValues(typeof(EvolutionType)) ) {
				GameDB.CharacterEvolutionMaterial evolutionMat = evolutionInfo.material[ evolutionType ];
				if ( evolutionMat.result_id == -1 ) {
					continue;
				}

				if ( IsEnoughEvolutionMaterial ( evolutionMat ) == false ) {
					continue;
				}
				
				_evolutionCharacterSrl = srl;
				// Set index.
				_evolutionType = evolutionType;
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// All three material slots must be satisfied. A material ID absent from the owned counts
	/// fails, even when the required count is 0.
	/// </summary>
	private bool IsEnoughEvolutionMaterial( GameDB.CharacterEvolutionMaterial requiredMaterials ) {
		for ( int index = 0; index < MAX_CHARACTER_EVOLUTION_MATERIAL_SLOT; ++index ) {
			int materilaID = requiredMaterials.material_id[index];
			int requireMaterialCount = requiredMaterials.material_count[index];

			if ( materialCountDic.ContainsKey( materilaID ) && materialCountDic[materilaID] >= requireMaterialCount ) {
				continue;
			}
			else {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Points at the main-menu slot holding the character chosen by CheckEvolution. When the MyUnit
	/// object is missing, has no slots, or no slot holds that character, the tutorial is completed
	/// via skipTutorialId.
	/// </summary>
	public void SelectEvolutionCharacter()
	{
		GameObject myUnitObj = GameObject.Find("MyUnit");
		if ( null == myUnitObj ) {
			SetCompleteTutorial( data.skipTutorialId );
			return;
		}
		
		MainMenuCharacterSlot[] charSlots = myUnitObj.transform.GetComponentsInChildren<MainMenuCharacterSlot>();
		if ( charSlots == null || charSlots.Length == 0 ) {
			SetCompleteTutorial( data.skipTutorialId );
			return;
		}
		
		foreach ( MainMenuCharacterSlot charSlot in charSlots ) {
			long charSrl = UserDB.instance.GetCharacterSrlBySlotID ( charSlot.slotIndex );
			if ( charSrl != _evolutionCharacterSrl ) {
				continue;
			}

			TapLockWithoutMainMenuCharacterAndShowArrow(charSlot.gameObject);
			
			return;
		}
		
		SetCompleteTutorial( data.skipTutorialId );
		return;
	}
	
	/// <summary>
	/// Loads the ArrowUp2 prefab under the UI camera and moves it to the target's world position.
	/// It then shifts it locally by (-50, 100, -5) plus the first configured nonNguiObjInfo offset.
	/// A null target completes the tutorial via skipTutorialId.
	/// </summary>
	public void TapLockWithoutObjAndShowArrow(GameObject target) {
		if( target != null ) {
			TapLockWithoutButtonObj(target);
			
			Vector3 tempPos = target.transform.position;
			GameObject obj = Resources.Load( "Prefabs/Etc/ArrowUp2" ) as GameObject;
			
			nonNguiObj[0] = CommonTools.AddChild( UICamera.mainCamera.gameObject, obj, true );
			nonNguiObj[0].transform.position = tempPos;
			
			// Input custom pos value.
			nonNguiObj[0].transform.localPosition += new Vector3(-50.0f, +100.0f, -5.0f) + data.nonNguiObjInfo[0].pos;

			// The tap lock is re-parented under the UI camera.
			tapLock.transform.parent = UICamera.mainCamera.transform;
		}
		else {
			SetCompleteTutorial( data.skipTutorialId );
		}
	}

	/// <summary>
	/// Chooses the button named for the stored evolution type, Button_A, Button_B or Button_C.
	/// </summary>
	public void FindEvolutionType()
	{
		GameObject typeObj = null;
		if ( EvolutionType.A == _evolutionType ) {
			typeObj = GameObject.Find("Button_A");
		}
		else if ( EvolutionType.B == _evolutionType ) {
			typeObj = GameObject.Find("Button_B");
		}
		else if ( EvolutionType.C == _evolutionType ) {
			typeObj = GameObject.Find("Button_C");
		}
		
		if ( null == typeObj ) {
			SetCompleteTutorial( data.skipTutorialId );
		}
		else {
			TapLockWithoutObjAndShowArrow( typeObj );
		}
		
		// Only type A also triggers the clear check with the SelectEvolutionType timing; it runs
		// even if the button was not found.
		if (_evolutionType == EvolutionType.A && IsActive()) {
			inst.ClearCheck(TutorialData.ClearCheckTiming.SelectEvolutionType);
		}
	}

	// 무기 강화 체크.
	public bool CheckWeaponStrength() {
		// Walks the six slots, then each WeaponSlotType in declaration order. It stops at the
		// first equipped weapon that has strength info for its current grade, has enough
		// materials, and whose upgrade cost in silver the user can pay.
		materialCountDic.Clear();
		materialCountDic = UserDB.instance.GetMaterialCountDictionary();

		// 강화 아이템 갯수 체크.
		for ( int charIndex = 0; charIndex < MAX_MAINMENU_CHARACTER_SLOT; ++charIndex ) {
			long charSrl = UserDB.instance.GetCharacterSrlBySlotID ( charIndex );
			if ( charSrl == -1 ) {
				continue;
			}

			UserDB.UserOwnedCharacter userOwnedChar = UserDB.instance.GetUserOwnedCharacter( charSrl );
			foreach ( WeaponSlotType slotType in ( WeaponSlotType[] )Enum.GetValues(typeof(WeaponSlotType)) ) {
				UserDB.WeaponSlotData weaponSlotData = userOwnedChar.weaponSlot.GetEquipWeaponData( ( WeaponSlotType )slotType );
				if ( weaponSlotData == null || weaponSlotData.weaponInfo == null ) {
					continue;
				}

				GameDB.WeaponStrengthInfo nextStrengthInfo = GameDB.instance.GetWeaponStrengthInfo( weaponSlotData.id, weaponSlotData.strengthGrade );
				if ( nextStrengthInfo == null ) {
					continue;
				}

				if ( IsEnoughWeaponStrengthMaterial( nextStrengthInfo ) && ( UserDB.instance.silver >= WeaponHelper.GetWeaponUpgradeCostSilver( weaponSlotData.id, weaponSlotData.strengthGrade ) ) ) {
					_weaponStrengthCharacterSrl = charSrl;
					_weaponStrengthSlotType = slotType;

					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Counts come from UserDB.GetWeaponCount per material ID, not from materialCountDic. The
	/// method returns false at the first slot whose owned count is below the required count.
	/// </summary>
	private bool IsEnoughWeaponStrengthMaterial( GameDB.WeaponStrengthInfo info ) {
		for ( int materialIndex = 0; materialIndex < MAX_WEAPON_STRENGTH_MATERIAL_SLOT; ++materialIndex ) {
			if ( info.material_id[0] <= 0 ) {
				continue;
			}
			
			int requireMaterialCount = info.material_count[materialIndex];
			int materialCount = UserDB.instance.GetWeaponCount(info.material_id [materialIndex]);

			if ( materialCount < requireMaterialCount ) {
				return false;
			}
		}

		return true;
	}
	
	/// <summary>
	/// Same flow as SelectEvolutionCharacter, but it matches the serial stored by
	/// CheckWeaponStrength.
	/// </summary>
	public void SelectWeaponStrengthCharacter()
	{
		GameObject myUnitObj = GameObject.Find("MyUnit");
		if ( null == myUnitObj ) {
			SetCompleteTutorial( data.skipTutorialId );
			return;
		}
		
		MainMenuCharacterSlot[] charSlots = myUnitObj.transform.GetComponentsInChildren<MainMenuCharacterSlot>();
		if ( charSlots == null || charSlots.Length == 0 ) {
			SetCompleteTutorial( data.skipTutorialId );
			return;
		}
		
		foreach ( MainMenuCharacterSlot charSlot in charSlots ) {
			long charSrl = UserDB.instance.GetCharacterSrlBySlotID ( charSlot.slotIndex );
			if ( charSrl != _weaponStrengthCharacterSrl ) {
				continue;
			}

			TapLockWithoutMainMenuCharacterAndShowArrow(charSlot.gameObject);
			
			return;
		}

		SetCompleteTutorial( data.skipTutorialId );
		return;
	}
	
	/// <summary>
	/// Maps the stored slot type to the slot object's scene name. A type without a mapping leaves
	/// the object null and completes via skipTutorialId.
	/// </summary>
	public void FindStrengthWeaponType()
	{
		GameObject weaponSlotTypeObj = null;
		if ( WeaponSlotType.Attack == _weaponStrengthSlotType ) {
			weaponSlotTypeObj = GameObject.Find("0_AttackSlot");
		}
		else if ( WeaponSlotType.Defense == _weaponStrengthSlotType ) {
			weaponSlotTypeObj = GameObject.Find("1_DefenseSlot");
		}
		else if ( WeaponSlotType.Accessory == _weaponStrengthSlotType ) {
			weaponSlotTypeObj = GameObject.Find("2_AccesorySlot");
		}
		
		if ( null == weaponSlotTypeObj ) {
			SetCompleteTutorial( data.skipTutorialId );
		}
		else {
			TapLockWithoutObjAndShowArrow( weaponSlotTypeObj );
		}
	}
	
	/// <summary>
	/// Completion runs before the base skip, and only when step data is present.
	/// </summary>
	protected override void SkipTutorial()
	{
		if ( data != null ) {
			SetCompleteTutorial( data.skipTutorialId );
			
			base.SkipTutorial();
		}
	}

	// 영혼석.
	public bool CheckSoulStone() {
		// The list is copied and sorted by count in descending order, so the character with the
		// most soul stones is checked first.
		List<KeyValuePair<int, int>> listSort = new List<KeyValuePair<int, int>>(UserDB.instance.soulstoneinfo);
		listSort.Sort((a, b) => {return b.Value.CompareTo(a.Value);});
		
		foreach ( KeyValuePair<int, int> soulstoneInfo in listSort ) {
			GameDB.CharacterInfo charInfo = GameDB.instance.GetCharacterInfo( soulstoneInfo.Key );
			if ( charInfo == null ) {
				CommonTools.LogError("[CheckSoulStone] Invalid characterId : " + soulstoneInfo.Key );
				continue;
			}
			
			// A requirement of 0 or less never matches, so characters with no soul-stone
			// requirement are ignored.
			if ( soulstoneInfo.Value >= charInfo.soulstone_count && charInfo.soulstone_count > 0 ) {
				_characterClass = charInfo.classType;
				
				return true;
			}
		}
		
		return false;
	}

	public void FindSoulStoneClass()
	{
		GameObject panel = GameObject.Find( "SoulStone" );
		if (null == panel) {
			SetCompleteTutorial( data.skipTutorialId );
			return;
		}
		
		SoulStone soulStone = panel.GetComponent<SoulStone>();
		if (null == soulStone) {
			SetCompleteTutorial( data.skipTutorialId );
			return;
		}
		
		// The last matching slot found among the panel's class slots becomes the arrow target.
		GameObject typeList = soulStone.GetClassPanelList();
		SoulStoneClassSlot[] soulStoneClassSlotList = typeList.GetComponentsInChildren<SoulStoneClassSlot>();
		
		GameObject typeObj = null;
		foreach ( SoulStoneClassSlot item in soulStoneClassSlotList )
		{
			if ( item.classType == _characterClass ) {
				typeObj = item.gameObject;
			}
		}
		
		if (null == typeObj) {
			SetCompleteTutorial( data.skipTutorialId );
		}
		else {
			TapLockWithoutObjAndShowArrow( typeObj );
		}
	}

	public void FindSoulStone()
	{
		// Targets the first object Unity finds by the instantiated list-item name; a missing item
		// completes via skipTutorialId.
		GameObject soulstoneItem = GameObject.Find ("SoulStoneListItem(Clone)");
		
		if (null == soulstoneItem) {
			SetCompleteTutorial( data.skipTutorialId );
		}
		else {
			TapLockWithoutObjAndShowArrow( soulstoneItem );
		}
	}
}
