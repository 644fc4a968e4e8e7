/*
 * Holds the unit-selling filter as four integer lists indexed by Group and persists them as one
 * List<List<int>> under a fixed PlayerPrefsWrapper key. Reset builds the default lists, Load
 * starts from Reset and appends stored values, and Save copies the current lists out. The
 * EXCLUDE_ETC list is never read back from storage; it is rebuilt with both FILTER_ETC_OPTION
 * values instead.
 */
using System;
using System.Collections.Generic;

public class UnitFilterParam
{
	public enum Group
	{
		INCLUDE_GRADE ,
		EXCLUDE_MATERIAL ,
		EXCLUDE_FAIRY ,
		EXCLUDE_ETC ,
		COUNT ,
	}
	
	public enum FILTER_ETC_OPTION
	{
		ETC_OPTION_STRENTHEN ,		// 강화된 유닛
		ETC_OPTION_EQUIPPED ,		// 장비중인 유닛
	}
	
	
	/// <summary>
	/// After Reset or Load this holds Group.COUNT lists. The named getters index into it and throw
	/// if it is null or short.
	/// </summary>
	public List<List<int>> groupS { get; internal set; }
	public List<int> includeGradeS
	{
		get { return groupS[(int)Group.INCLUDE_GRADE]; }
	}
	public List<int> excludeMaterilS
	{
		get { return groupS[(int)Group.EXCLUDE_MATERIAL]; }
	}
	public List<int> excludeFairyS
	{
		get { return groupS[(int)Group.EXCLUDE_FAIRY]; }
	}
	public List<int> excludeEtc
	{
		get { return groupS[(int)Group.EXCLUDE_ETC]; }
	}
	
	
	private const string _PLAYER_PREFS_KEY = "UNIT_SELLING_FILTER_PARAM";
	
	
	public void Load()
	{
		Reset();
		
		// A missing or differently typed stored object leaves the Reset defaults in place.
		var objectList = PlayerPrefsWrapper.GetObject(_PLAYER_PREFS_KEY) as List<List<int>>;	
		if (objectList == null)
			return;
		
		try
		{
			for (int i = 0; i < (int)UnitFilterParam.Group.COUNT; ++i)
			{
				// Reset has already put both options here, so after Load this list holds each of
				// them twice. UnitFilter only sets flags from this list, so the repeats change
				// nothing.
				if (i == (int)Group.EXCLUDE_ETC)
				{
					// load 할 필요가 없음
					var lastGroup = new List<int>();
					lastGroup.Add((int)FILTER_ETC_OPTION.ETC_OPTION_STRENTHEN);
					lastGroup.Add((int)FILTER_ETC_OPTION.ETC_OPTION_EQUIPPED);
					groupS[i].AddRange(lastGroup);
				}
				else
				{
					// A stored object with fewer than three lists, or with a null entry, throws
					// here, and the catch falls back to the defaults.
					var listJson = objectList[i];
					groupS[i].AddRange(listJson);
				}
			
			}		
		}
		catch
		{
			// Reset discards any groups already appended, so a partial load never survives.
			Reset();
		}
	}
	
	public void Save()
	{
		// Fresh lists are built so that the stored object does not share list instances with
		// groupS.
		var rawList = new List<List<int>>();
		for (int i = 0; i < (int)UnitFilterParam.Group.COUNT; ++i)
		{
			rawList.Add(new List<int>());
			rawList[i].AddRange(groupS[i]);
		}
		
		PlayerPrefsWrapper.SetObject(_PLAYER_PREFS_KEY, rawList);
		PlayerPrefsWrapper.Save();
	}
	
	public void Reset()
	{
		groupS = new List<List<int>>();
		for (int i = 0; i < (int)UnitFilterParam.Group.COUNT; ++i)
		{
			if (i == (int)Group.EXCLUDE_ETC)
			{
				var lastGroup = new List<int>();
				lastGroup.Add((int)FILTER_ETC_OPTION.ETC_OPTION_STRENTHEN);
				lastGroup.Add((int)FILTER_ETC_OPTION.ETC_OPTION_EQUIPPED);
				groupS.Add(lastGroup);
			}
			else
			{
				groupS.Add(new List<int>());
			}
		}
	}
	
	// helper function
	static void deserializeJson(object jsonObj, ref List<int> listInt)
	{
		// This throws if jsonObj is not a List<object> or if an element is not a boxed Int64,
		// because unboxing needs the exact type.
		var list = (List<object>)jsonObj;
		
		listInt.Clear();
		for (int i = 0; i < list.Count; ++i)
		{
			listInt.Add((int)((Int64)list[i]));
		}
	}
}
