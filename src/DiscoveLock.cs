/*
 * Shows or hides a lock overlay for one content shortcut and explains the lock in a popup when
 * clicked. UpdateLockInfo stores a content type and parameter, then CheckLock decides visibility
 * from GameDB unlock rows and UserDB progress: completion records and the current tutorial step.
 * OnClick repeats similar checks to choose a message, and for PvE content hands off to
 * ShowPVELock, which reads the stage and region named by lockParam. Both paths depend on lockType
 * and lockParam being set first through UpdateLockInfo.
 */
using UnityEngine;

public class DiscoveLock : MonoBehaviour
{
	/// <summary>
	/// Compared with ContentsCode.GameMode values cast to int; a value that matches no branch
	/// leaves the lock hidden.
	/// </summary>
	public int lockType;
	public int lockParam;

	void Awake()
	{
		// Until UpdateLockInfo runs, -1 keeps OnClick's PvE branch from running, because that
		// branch needs lockParam above zero.
		lockParam = -1;
	}
	
	/// <summary>
	/// Both fields are set before CheckLock because CheckLock reads both of them.
	/// </summary>
	public void UpdateLockInfo(int type, int param)
	{
		lockType = type;
		lockParam = param;
		
		CheckLock();
	}
	
	void CheckLock()
	{
		// Starts false, so any GameMode without a branch, or a Campaign with no unlock row, ends
		// hidden.
		bool showFlag = false;
		
		if(lockType == (int)ContentsCode.GameMode.PVE)
		{
			if(lockParam >= 100000) // 주간던전, 100000, 200000, ..
			{
				GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("PvEWeekly");

				if(info != null)
				{
					// Locked while the weekly unlock stage is uncompleted or the tutorial step is
					// behind it. Past both checks, or with no row at all, only the entry check for
					// the stage itself decides.
					if((info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null) ||
					   UserDB.instance.current_tutorial < info.tutorial_id)
					{
						showFlag = true;
					}
					else
					{
						showFlag = CheckPveLock();
					}
				}
				else
				{
					showFlag = CheckPveLock();
				}
			}
			else if(lockParam > 0) // 난이도
			{
				// Takes the hundreds digit of lockParam and compares it with the int of
				// DIFFICULT_HARD; for example, 1234 gives (12 % 10) = 2.
				bool prohibit = ((lockParam / 100) % 10) == (int)Difficultlist.GameDifficult.DIFFICULT_HARD;

				GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("PvEDifficulty");
				UserDB.UserPvECompletionInfo userCompletionInfo = info != null ? UserDB.instance.GetPvECompletionInfo(info.pve_base_id) : null;

				// True when a difficulty unlock row exists and either its tutorial step is ahead
				// of the player or its stage is uncompleted. With no row, it is false.
				bool hardmode = info != null && (info.tutorial_id > UserDB.instance.current_tutorial || userCompletionInfo == null); 

				// Shown when the stage itself can't be entered, or when the digit is not the hard
				// value and the difficulty unlock is still pending.
				showFlag = (CheckPveLock() || (prohibit == false && hardmode) );
			}
			else 
			{
				// A PvE parameter of zero or below always shows the lock.
				showFlag = true;
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.CAMPAIGN)
		{
			int dungeonBaseID = 0;
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("Dungeon");
			if(info != null)
			{
				dungeonBaseID = info.pve_base_id;
				// A missing row or a pve_base_id of zero leaves the Campaign lock hidden. The
				// modes below do the opposite when the row is missing.
				if(dungeonBaseID > 0 && UserDB.instance.GetPvECompletionInfo(dungeonBaseID) == null)
				{
					showFlag = true;
				}
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.PVP)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("PvP");
			if(info != null)
			{
				// This and the next three modes share one rule: locked only while a positive
				// unlock stage has no completion record.
				if(info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
					showFlag = true;
				else
					showFlag = false;
			}
			else
			{
				showFlag = true;
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.RANDOM ||
		   lockType == (int)ContentsCode.GameMode.SUMMONSTONE)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("RandomCharacter");
			if(info != null)
			{
				if(info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
					showFlag = true;
				else
					showFlag = false;
			}
			else
			{
				showFlag = true;
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.GUILD_EXPLORE)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("Guild");
			if(info != null)
			{
				if(info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
					showFlag = true;
				else
					showFlag = false;
			}
			else
			{
				showFlag = true;
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.ARENA)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("Arena");
			if(info != null)
			{
				if(info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
					showFlag = true;
				else
					showFlag = false;
			}
			else
			{
				showFlag = true;
			}
		}

		// The lock is this script's own GameObject, so the unlocked case disables it together with
		// this component.
		gameObject.SetActive(showFlag);
	}

	bool CheckPveLock()
	{
		return !UserDB.instance.CanEnterPvE(lockParam);
	}

	void OnClick()
	{
		// Any positive lockParam reaches here, difficulty ids as well as weekly ones, and each is
		// first checked against the weekly unlock row.
		if(lockType == (int)ContentsCode.GameMode.PVE &&
		   lockParam > 0)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("PvEWeekly");

			if(info != null)
			{
				if((info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
				   || UserDB.instance.current_tutorial < info.tutorial_id)
				{
					string msg = Localization.instance.Get("PVEUI_CANNOT_ENTER");
					UIPopup popup = CommonTools.MessageBox(msg, UIPopupType.OK);
					Vector3 pos = popup.gameObject.transform.localPosition;
					// Popups in this class get z = -230, except the PvP one, which is shifted by
					// -130 from its own z.
					pos.z = -230;
					popup.gameObject.transform.localPosition = pos;
				}
				else
				{
					ShowPVELock();
				}
			}
			else
			{
				ShowPVELock();
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.CAMPAIGN)
		{
			int dungeonTutorialID = 0;
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("Dungeon");
			if(info != null)
			{
				dungeonTutorialID = info.tutorial_id;
				// Unlike CheckLock's Campaign test, this popup depends on tutorial progress, not
				// on a completion record.
				if(dungeonTutorialID > UserDB.instance.current_tutorial)
				{
					// Joins CommonTools.redColorStr, the unlock stage's name and the localized
					// text, in that order.
					string msg = CommonTools.redColorStr + GameDB.instance.GetPvEBaseInfo(info.pve_base_id).name + Localization.instance.Get("MENUCOUNTALARM_MSG01");
					UIPopup popup = CommonTools.MessageBox(msg, UIPopupType.OK);
					Vector3 pos = popup.gameObject.transform.localPosition;
					pos.z = -230;
					popup.gameObject.transform.localPosition = pos;
				}
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.PVP)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("PvP");
			if(info != null)
			{
				GameDB.GamePvEBase bInfo = GameDB.instance.GetPvEBaseInfo(info.pve_base_id);
				// The text is built before the completion test and used only when that test
				// passes.
				string msg = CommonTools.redColorStr + bInfo.name + Localization.instance.Get("MENUCOUNTALARM_MSG01");
				if(info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
				{
					UIPopup popup = CommonTools.MessageBox(msg, UIPopupType.OK);
					popup.transform.localPosition = 
						new Vector3(popup.transform.localPosition.x, popup.transform.localPosition.y, popup.transform.localPosition.z - 130);
				}
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.RANDOM ||
		        lockType == (int)ContentsCode.GameMode.SUMMONSTONE)
		{
		}
		else if(lockType == (int)ContentsCode.GameMode.GUILD_EXPLORE)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("Guild");
			if(info != null)
			{
				GameDB.GamePvEBase bInfo = GameDB.instance.GetPvEBaseInfo(info.pve_base_id);
				string msg = CommonTools.redColorStr + bInfo.name + Localization.instance.Get("MENUCOUNTALARM_MSG01");
				if(info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
				{
					// This popup and the Arena one keep their default position.
					CommonTools.MessageBox(msg, UIPopupType.OK);
				}
			}
		}
		else if(lockType == (int)ContentsCode.GameMode.ARENA)
		{
			GameDB.UnlockMenuInfo info = GameDB.instance.GetUnlockInfoByContentsCode("Arena");
			if(info != null)
			{
				GameDB.GamePvEBase bInfo = GameDB.instance.GetPvEBaseInfo(info.pve_base_id);
				string msg = CommonTools.redColorStr + bInfo.name + Localization.instance.Get("MENUCOUNTALARM_MSG01");
				if(info.pve_base_id > 0 && UserDB.instance.GetPvECompletionInfo(info.pve_base_id) == null)
				{
					CommonTools.MessageBox(msg, UIPopupType.OK);
				}
			}
		}
	}

	void ShowPVELock()
	{
		// lockParam must name an existing PvE base whose region exists, since both lookups are
		// dereferenced directly.
		GameDB.GamePvEBase info = GameDB.instance.GetPvEBaseInfo(lockParam);
		GameDB.GamePvERegion PvERegion = GameDB.instance.GetPvERegion(info.pveRegionID);

		// Regions that are neither Week nor Normal produce no popup.
		if(PvERegion.regionType == PVERegionType.Week)
		{
			
			if(UserDB.instance.GetPvECompletionInfo(lockParam) == null)
			{
				string msg = Localization.instance.Get("PVEUI_CANNOT_ENTER");
				UIPopup popup = CommonTools.MessageBox(msg, UIPopupType.OK);
				Vector3 pos = popup.gameObject.transform.localPosition;
				pos.z = -230;
				popup.gameObject.transform.localPosition = pos;
			}
			else
			{
				// Maps the region id to a day by offset; for example, 10003 gives index 3,
				// WEDNESDAY. The result must lie in 0 to 6 to index the array.
				int week = info.pveRegionID - 10000;
				string[] name = new string[] {string.Format(Localization.instance.Get("SUNDAY")), 		//일
				 string.Format(Localization.instance.Get("MONDAY")), 
				 string.Format(Localization.instance.Get("TUESDAY")), 
				 string.Format(Localization.instance.Get("WEDNESDAY")), 
				 string.Format(Localization.instance.Get("THURSDAY")), 
				 string.Format(Localization.instance.Get("FRIDAY")), 
				 string.Format(Localization.instance.Get("SATURDAY"))};
				
				string message = string.Format(Localization.instance.Get("CANT_ENTER_WEEKDUNGEON"), name[week]);
				UIPopup popup = CommonTools.MessageBox(message, UIPopupType.OK);

				Vector3 pos = popup.gameObject.transform.localPosition;
				pos.z = -230;
				popup.gameObject.transform.localPosition = pos;
			}
		}
		else if(PvERegion.regionType == PVERegionType.Normal)
		{
			string msg = Localization.instance.Get("PVEUI_CANNOT_ENTER");
			UIPopup popup = CommonTools.MessageBox(msg, UIPopupType.OK);
			Vector3 pos = popup.gameObject.transform.localPosition;
			pos.z = -230;
			popup.gameObject.transform.localPosition = pos;
		}

	}

}
