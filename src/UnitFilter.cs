/*
 * Turns a saved UnitFilterParam into a one-shot filter over owned characters. Each static entry
 * point creates a fresh struct and calls Init, which turns the param's integer option groups into
 * a grade set, an ext-data mask, a race set and two flags. It then runs either Build, which
 * returns character serials, or Select, which marks inventory items as selected. Init must run
 * before Build or Select, because both read only the fields Init fills. When the param restricts
 * nothing beyond five grades, hasNoFilter short-circuits both: Build returns null and Select picks
 * every item.
 */
using System;
using System.Collections.Generic;

public struct UnitFilter
{
	/// <summary>
	/// Grades a character must have to pass. It is filled from the param's include list, so
	/// duplicate grades collapse into one entry.
	/// </summary>
	private HashSet<int> includeGradeS;
	/// <summary>
	/// Bitmask of excluded flags: a character fails if any bit here overlaps its ext_data.
	/// </summary>
	private CharacterExtData excludeExtData;
	private HashSet<CharacterRace> excludeRaceS;
	private bool excludeStrenghenUnit;
	private bool excludeEquippedUnit;
	/// <summary>
	/// True when Init got a null param or one that restricts nothing. Build and Select check it
	/// first, so the other fields may be null while it is set.
	/// </summary>
	private bool hasNoFilter;
	
	/// <summary>
	/// A null param yields null, the same value Build returns when no filter applies or when no
	/// serial is collected.
	/// </summary>
	public static List<long> Run(UnitFilterParam param, List<UserDB.UserOwnedCharacter> characterS)
	{
		if (param == null)
			return null;
		
		return _SafeRun(param, characterS);
	}
	
	public static List<long> RunForUserOwned(UnitFilterParam param)
	{
		if (param == null)
			return null;
		
		return _SafeRun(param, UserDB.instance.GetAllUserOwnedCharacters());
	}
	
	/// <summary>
	/// Select only adds selections: items that are already selected stay selected even if they fail
	/// the tests.
	/// </summary>
	public static void Select(UnitFilterParam param, IEnumerable<UnitInventory.ItemData> itemList)
	{
		if (param == null)
			return;
		
		var self = new UnitFilter();
		self.Init(param);
		
		self.Select(itemList);
	}
	
	
	static List<long> _SafeRun(UnitFilterParam param, List<UserDB.UserOwnedCharacter> characterS)
	{
		var self = new UnitFilter();
		self.Init(param);
		
		return self.Build(characterS);
	}
	
	public void Init(UnitFilterParam param)
	{
		// Every field is reset first, so a reused struct carries nothing over from an earlier
		// Init.
		includeGradeS = null;
		
		excludeExtData = CharacterExtData.Empty;
		excludeRaceS = null;
		excludeStrenghenUnit = false;
		excludeEquippedUnit = false;
		
		hasNoFilter = false;
		
		if (param == null)
		{
			hasNoFilter = true;
			return;
		}
		
		includeGradeS = new HashSet<int>(param.includeGradeS);
		excludeRaceS = new HashSet<CharacterRace>();
		
		Init_ExcludeMaterilS(param.excludeMaterilS);
		Init_ExcludeFairyS(param.excludeFairyS);
		Init_ExcludeEtc(param.excludeEtc);
		
		// Params built by UnitFilterParam.Reset or Load carry both etc options, which set both
		// flags and so keep this false unless their EXCLUDE_ETC list is changed afterwards.
		hasNoFilter =
			(includeGradeS.Count == 5) &&
			(excludeExtData == CharacterExtData.Empty) &&
			(excludeRaceS.Count == 0) &&
			(excludeStrenghenUnit == false) &&
			(excludeEquippedUnit == false);
	}
	
	public List<long> Build(List<UserDB.UserOwnedCharacter> characterS)
	{
		if (hasNoFilter == true)
			return null;
		
		List<long> resultList = new List<long>();
		
		// A character that passes every test is skipped, so only serials of characters failing at
		// least one test reach resultList. Example: with grades {3,4}, a grade-2 character is
		// collected, while a grade-3 one with no excluded bits, race or flags is not.
		for (int i = 0; i < characterS.Count; ++i)
		{
			UserDB.UserOwnedCharacter c = characterS[i];
			
			if (includeGradeS.Contains(c.characterInfo.grade) == true &&
				(excludeExtData & c.characterInfo.ext_data) == CharacterExtData.Empty &&
				excludeRaceS.Contains(c.characterInfo.race) == false &&
				(excludeStrenghenUnit == false || c.strengthGrade <= 0) &&
				(excludeEquippedUnit == false || c.weaponSlot.GetWeaponCount() <= 0))
				continue;
		
			resultList.Add(c.characterSerial);
		}
		
		// An empty result is reported as null, not as an empty list.
		return (resultList.Count > 0) ? resultList : null;
	}
	
	public void Select(IEnumerable<UnitInventory.ItemData> list)
	{
		if (hasNoFilter == true)
		{
			// 모든 유닛을 선택하려는 경우
			foreach (var item in list)
			{
				if (item.selected == true)
					continue;
				
				item.SetSelectedForceWithUi(true);
			}
			
			return;
		}
		
		// These are the same five tests as in Build with the opposite outcome: an item is selected
		// only when it passes all of them.
		foreach (var item in list)
		{
			UserDB.UserOwnedCharacter c = item.character;
			
			if (includeGradeS.Contains(c.characterInfo.grade) == false)
				continue;
			
			if ((excludeExtData & c.characterInfo.ext_data) != CharacterExtData.Empty)
				continue;
			
			if (excludeRaceS.Contains(c.characterInfo.race) == true)
				continue;
			
			if (excludeStrenghenUnit == true && c.strengthGrade > 0)
				continue;
			
			if (excludeEquippedUnit == true && c.weaponSlot.GetWeaponCount() > 0)
				continue;
			
			if (item.selected == true)
				continue;
			
			item.SetSelectedForceWithUi(true);
		}	
	}		
		
	/// <summary>
	/// Values 0 and 1 are the FILTER_ETC_OPTION values reused as codes. Each sets one
	/// CharacterExtData bit, and any other value is ignored.
	/// </summary>
	void Init_ExcludeMaterilS(List<int> group)
	{
		for (int i = 0; i < group.Count; ++i)
		{
			switch (group[i])
			{
			case (int)UnitFilterParam.FILTER_ETC_OPTION.ETC_OPTION_STRENTHEN:
				excludeExtData |= CharacterExtData.StrengthenMaterial;
				break;
				
			case (int)UnitFilterParam.FILTER_ETC_OPTION.ETC_OPTION_EQUIPPED:
				excludeExtData |= CharacterExtData.EvolutionMaterial;
				break;
			}
		}
	}
	
	/// <summary>
	/// The same 0 and 1 values plus a literal 2 each add one race to the exclusion set. Repeats are
	/// absorbed by the HashSet.
	/// </summary>
	void Init_ExcludeFairyS(List<int> group)
	{
		for (int i = 0; i < group.Count; ++i)
		{
			switch (group[i])
			{
			case (int)UnitFilterParam.FILTER_ETC_OPTION.ETC_OPTION_STRENTHEN:
				excludeRaceS.Add(CharacterRace.ExpMaterial);
				break;
				
			case (int)UnitFilterParam.FILTER_ETC_OPTION.ETC_OPTION_EQUIPPED:
				excludeRaceS.Add(CharacterRace.StrengthMaterial);
				break;
				
			case 2:
				excludeRaceS.Add(CharacterRace.EvolutionMaterial);
				break;
			}
		}
	}
	
	/// <summary>
	/// Both cases only set a flag to true, so repeated entries change nothing.
	/// </summary>
	void Init_ExcludeEtc(List<int> group)
	{
		for (int i = 0; i < group.Count; ++i)
		{
			switch (group[i])
			{
			case (int)UnitFilterParam.FILTER_ETC_OPTION.ETC_OPTION_STRENTHEN:
				excludeStrenghenUnit = true;
				break;
				
			case (int)UnitFilterParam.FILTER_ETC_OPTION.ETC_OPTION_EQUIPPED:
				excludeEquippedUnit = true;
				break;
			}
		}
	}
}
