/*
 * Shows a lock overlay on a menu button until the player meets the unlock rules that GameDB stores
 * for contents_code. Awake loads the required stage and level, then does one of three things: it
 * hides the parent when isSupport says no, shows this overlay when locked, or hides the overlay.
 * WhyLock checks the lock reasons in a fixed order and returns the first that applies. OnClick
 * calls WhyLock again, turns the reason into a localized popup, and its Yes button goes through
 * ClickDelegate to the PvE scene.
 */
using UnityEngine;

public class MenuLock : MonoBehaviour {
	private enum eWhyLock {
		Unlock = 0,
		Level,
		BaseID,
		TutorialID,
		UpdateLock,
		NotClear,
		RecommendEvent,
	}

	/// <summary>
	/// Both requirements stay 0 when GameDB has no entry for contents_code. A 0 stage ID skips the
	/// stage check, and a 0 level passes against any non-negative player level.
	/// </summary>
	private int unlockBaseId;	// 잠금해제를 위해 어떤 BaseID를 클리어 했어야하는지
	private int user_level;	// 잠금해제를 위해 어떤 레벨이여야 하는가
	public bool bHideLockedBtn;
	public string contents_code = string.Empty;	// 무엇의 잠금인가

	/// <summary>
	/// Filled in Awake only when the overlay starts locked. The BaseID message in OnClick reads it.
	/// </summary>
	private string pveBaseName = string.Empty;
	
	// 추천props 관련
	private string recommendEventBaseName = string.Empty;

	public void Awake() {
		// 여기서의 contents_code는 prefab에서 할당해줬음에 Unlock Info로 처리할 정보를 얻어옴
		GameDB.UnlockMenuInfo menu = GameDB.instance.GetUnlockInfoByContentsCode(contents_code);
		if ( menu != null ) {
			unlockBaseId = menu.pve_base_id;
			user_level = menu.user_level;
		}

		if (isSupport()) {
			if ( IsLock() ) {
				gameObject.SetActive(true);

				GameDB.GamePvEBase pveBase = GameDB.instance.GetPvEBaseInfo(unlockBaseId);
				if (pveBase != null) {
					pveBaseName = pveBase.name;
				}

				// With bHideLockedBtn set, the whole parent is hidden instead of showing a locked
				// button.
				HideLockedBtn();
			}
			else {
				gameObject.SetActive(false);
			}
		}
		else {
			transform.parent.gameObject.SetActive(false);
		}
	}

	public bool IsLock() {
		if ( WhyLock() == eWhyLock.Unlock ) {
			return false;
		}

		return true;
	}

	// parent 오브젝트를 비활성화 해야할지 체크하는 용도
	private bool isSupport() {
		// Returns false only when all of these hold: the scene is a battle, the balance setting is
		// nonzero, contents_code is Battle_Auto or Battle_SpeedUp, and the game mode is non-empty
		// and not PvE, Dungeon or InfinityTower. An empty game mode keeps the button.
		if (CommonTools.isBattleScene && GameDB.instance.GetBalanceSettingValue("battle_auto_menu_lock_until_clear") != 0) {
			if (contents_code == "Battle_Auto" || contents_code == "Battle_SpeedUp") {
				string gameMode = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty);

				if (!string.IsNullOrEmpty(gameMode)
					&& gameMode != BattleSetupInfo.GameMode.PvE.ToString()
					&& gameMode != BattleSetupInfo.GameMode.Dungeon.ToString()
					&& gameMode != BattleSetupInfo.GameMode.InfinityTower.ToString()) {

					// PvE가 아니면 버튼 안보이게
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// The Friend-scene RecommendBtn branch always returns on its own, so the stage, level and
	/// battle checks below never apply to it. BossRaid returns UpdateLock only while raidboss_open
	/// is 0 and otherwise falls through.
	/// </summary>
	private eWhyLock WhyLock() {
		// 배치 다르지만, 같은 버튼(특별 추가 세팅)
		// 추천유저배틀 터치시, 이벤트 스테이지를 열지 않았을 때
		if (Application.loadedLevelName == "Friend" && contents_code == "RecommendBtn") {
			int eventStage = GameDB.instance.GetBalanceSettingValue("recommend_user_event_stage");

			// 0 이면 무조건 언락
			if (eventStage > 0) {
				GameDB.GamePvEBase pveBase = GameDB.instance.GetPvEBaseInfo(eventStage);
				if (pveBase != null) {
					// Cached here as a side effect, so every call refreshes the name the
					// RecommendEvent message uses.
					recommendEventBaseName = pveBase.name;
				}

				int currentStage = UserDB.instance.GetCurrentPlayPvEBaseId();
				string strEventStage = eventStage.ToString();
				string strCurrentStage = currentStage.ToString();
				// Takes the third digit from the right of each stage ID, which is compared as the
				// chapter. Example: event 10205 gives "2" and current 10312 gives "3"; since 2 <=
				// 3, the button unlocks.
				strEventStage = strEventStage.Substring(strEventStage.Length - 3, 1);
				if (currentStage > 0) {
					strCurrentStage = strCurrentStage.Substring(strCurrentStage.Length - 3, 1);
				}
				
				// 챕터가 다를때는 단순 장/챕터만 확인
				bool isNextChapter = false;
				if (currentStage == 0) {
					// 튜토리얼 보는 중인경우...
					isNextChapter = true;
				}
				else if (int.Parse(strEventStage) <= int.Parse(strCurrentStage)) {
					isNextChapter = true;
				}
				
				//다른 챕터라면... 해당 챕터라면 진행해보고 클리어시 체크하는 걸로 처리.
				if (isNextChapter) {
					return eWhyLock.Unlock;
				}
				else {
					// Reached when the event digit is larger, for example event 10305 against
					// current 10212. Since 10305 is not below 10212, the result is RecommendEvent.
					if (currentStage == 0 || eventStage < currentStage) {
						return eWhyLock.Unlock;
					}
					return eWhyLock.RecommendEvent;
				}
			}
			else {
				// 이벤트 스테이지가 0이면 언락
				return eWhyLock.Unlock;
			}
		}
		else if (contents_code == "BossRaid" && GameDB.instance.GetBalanceSettingValue("raidboss_open") == 0) {
			return eWhyLock.UpdateLock;
		}

		// A required stage counts as cleared only when UserDB has completion info for it.
		if ( unlockBaseId > 0 && UserDB.instance.GetPvECompletionInfo(unlockBaseId) == null ) {
			return eWhyLock.BaseID;
		}
		
		if ( user_level > UserDB.instance.level ) {
			return eWhyLock.Level;
		}

		// 전투중일 경우
		if (CommonTools.isBattleScene) {
			// 자동전투
			if (GameDB.instance.GetBalanceSettingValue("battle_auto_menu_lock_until_clear") != 0 && contents_code == "Battle_Auto" && !CheckClaerBattle()) {
				return eWhyLock.NotClear;
			}

			// 배속
			if (GameDB.instance.GetBalanceSettingValue("battle_speed_up_menu_lock_until_clear") != 0 && contents_code == "Battle_SpeedUp" && !CheckClaerBattle()) {
				return eWhyLock.NotClear;
			}
		}

		return eWhyLock.Unlock;
	}

	private void OnClick() {
		BGMPlayer.PlayOneShot("Click");

		string strMessage = string.Empty;
		// WhyLock runs again at click time, so the message matches the current state and
		// recommendEventBaseName is fresh before its case uses it.
		eWhyLock whvLocked = WhyLock();
		switch(whvLocked) {
		case eWhyLock.BaseID:
			strMessage = CommonTools.redColorStr + pveBaseName + Localization.instance.Get("MENUCOUNTALARM_MSG01");
			break;
		case eWhyLock.Level:
			strMessage = string.Format(Localization.instance.Get("MENULOCK_BY_USERLEVEL"), user_level);
			break;
		case eWhyLock.UpdateLock:
			strMessage = string.Format(Localization.instance.Get("UPDATE_COMING_SOON"), user_level);
			break;
		case eWhyLock.NotClear:
			strMessage = Localization.Localize("MENULOCK_BY_NOT_CLEAR");
			break;
		case eWhyLock.RecommendEvent:
			strMessage = CommonTools.redColorStr + recommendEventBaseName + Localization.instance.Get("MENUCOUNTALARM_MSG01");
			break;
		}

		// 전투중에는 바로 이동하지 않게
		if (CommonTools.isBattleScene) {
			// In battle, and for UpdateLock, only an OK popup shows, so these cases offer no jump
			// to the PvE scene.
			CommonTools.MessageBox(strMessage, UIPopupType.OK);
			return;
		}
		else if (whvLocked == eWhyLock.UpdateLock) {
			CommonTools.MessageBox(strMessage, UIPopupType.OK);
			return;
		}

		UIPopup popup = CommonTools.MessageBox(strMessage, UIPopupType.YN, new ClickDelegate(this.ClickDelegate));
		popup.ChangeButtonName(UIPopupState.SUBMIT, Localization.instance.Get("MENUCOUNTALARM_MSG02"));
	}

	public void ClickDelegate( UIPopupState state ) {
		switch (state) {
		case UIPopupState.SUBMIT:
			CommonTools.LoadLevel("PvE", false);
			break;
		case UIPopupState.CANCEL:
			break;
		}
	}

	public void HideLockedBtn(){
		if ( IsLock() == true && bHideLockedBtn == true ){
			transform.parent.gameObject.SetActive(false);
		}

	}
	
	/// <summary>
	/// Reports by game mode whether the current battle's target was already cleared; unknown modes
	/// and missing keys give false. For PvE the selected stage must have completion info. For
	/// InfinityTower the selected ID must be at or below the saved clear level.
	/// </summary>
	private bool CheckClaerBattle() {
		string gameMode = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty);
		if (string.IsNullOrEmpty(gameMode)) {
			return false;
		}

		if (gameMode == BattleSetupInfo.GameMode.PvE.ToString()) {
			int selectedBaseID = MemPlayerPrefs.instance.GetInt("selectedBaseID", -1);
			if (selectedBaseID == -1) {
				return false;
			}

			return (UserDB.instance.GetPvECompletionInfo(selectedBaseID) != null);
		}
		else if (gameMode == BattleSetupInfo.GameMode.Dungeon.ToString()) {
			// Regions map to bits starting at 1: region 3 masks bit 2 (value 4) of each flag field
			// and shifts it back to 0 or 1. The region counts as cleared if either the cleared bit
			// or today's bit is set.
			int regionID = MemPlayerPrefs.instance.GetInt("selectedRegionID", int.MinValue);
			if (regionID == int.MinValue) {
				return false;
			}

			// 오늘 무제한 완료하지 않았다면...
			// 현재 보유한 기록이 없고, 오늘 무제한도 완료하지 않음
			uint cleared = (UserDB.instance.dungeonInfo.cleared_dungeon & (1u << (regionID - 1))) >> (regionID - 1);
            uint todayCleared = (UserDB.instance.dungeonInfo.today_clear_dungeon & (1u << (regionID - 1))) >> (regionID - 1);
			return (cleared == 1) || (todayCleared == 1);
		}
		else if (gameMode == BattleSetupInfo.GameMode.InfinityTower.ToString()) {
			int selectedBaseID = MemPlayerPrefs.instance.GetInt("selectedBaseID", -1);
			int clearLevel = MemPlayerPrefs.instance.GetInt("infinityTower_clearLevel", -1);			
			if (selectedBaseID == -1 || clearLevel == -1) {
				return false;
			}

			return (selectedBaseID <= clearLevel);
		}

		return false;
	}
}
