using UnityEngine;
using System.Collections.Generic;

public class ArenaExplorePopup : MonoBehaviour
{
	List<UserDB.ArenaOppUserInfo> oppUserList = new List<UserDB.ArenaOppUserInfo>();
	public static ArenaExplorePopup _instance;
	public ArenaUserInfoItem arenaUserInfo;
	public UIGrid oppUserListGrid;
	public GameObject arenaUserInfoItem;
	public long oppUserGsn;
	public UILabel battleCount;
	public UIImageButton battleStartBtn;

	public static ArenaExplorePopup instance
	{
		set {
			_instance = value;
		}
		get {
			return _instance;
		}
	}

	/// <summary>
	/// Finds the cached opponent whose gsn matches the selected one; null if the list was refreshed
	/// without that opponent.
	/// </summary>
	UserDB.ArenaOppUserInfo oppUserinfo
	{
		get {
			foreach (UserDB.ArenaOppUserInfo info in oppUserList) {
				if (info.gsn == oppUserGsn) {
					return info;
				}
			}
			return null;
		}
	}

	void Awake()
	{
		instance = this;
	}
		
	void Start()
	{
		// All three buttons share OnClick, which branches on the clicked object's name, so
		// renaming them in the prefab breaks the handling.
		UIEventListener.Get(transform.FindChild("ArenaOppUserSelectUI/ButtonCancel").gameObject).onClick += OnClick;
		UIEventListener.Get(transform.FindChild("ArenaOppUserSelectUI/ButtonRefresh").gameObject).onClick += OnClick;
		UIEventListener.Get(transform.FindChild("ArenaOppUserSelectUI/ButtonBattleStart").gameObject).onClick += OnClick;

		arenaUserInfo.InitMyInfo();

		StartCoroutine(NetworkManager.instance.RequestArenaExplore(OnArenaExploreResult));

		int max = GameDB.instance.GetBalanceSettingValue("arena_enter_count_default");
		int remain = max - UserDB.instance.arenaUserInfo.todayBattleCount;
		battleCount.text = string.Format("{0}/{1}", remain, max);
		// Stays disabled until an opponent row is clicked, so a fight cannot start with no
		// opponent.
		battleStartBtn.isEnabled = false;
	}
	
	private void OnArenaExploreResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) {
			CommonTools.LogError("error : " + error);
			return;
		}
		
		if (result == null || !result.ContainsKey("USER_LIST")) {
			CommonTools.LogError("Invalid Result.");
			return;
		}
		
		List<object> dataList = result["USER_LIST"] as List<object>;
		if (dataList == null) {
			CommonTools.LogError("user_list is null.");
			return;
		}
		
		// The old list is dropped only after the response checks pass, so a failed refresh keeps
		// the previous opponents.
		oppUserList.Clear();
		
		foreach (object objData in dataList) {
			Dictionary<string, object> data = objData as Dictionary<string, object>;
			UserDB.ArenaOppUserInfo userInfo = new UserDB.ArenaOppUserInfo();
			userInfo.gsn = System.Convert.ToInt64(data["GSN"]);
			userInfo.rank = System.Convert.ToInt32(data["RANK"]);
			userInfo.lastBattleTime = System.Convert.ToDateTime(data["LAST_BATTLE_TIME"]);
			userInfo.todayBattleCount = System.Convert.ToInt32(data["TODAY_BATTLE_COUNT"]);
			userInfo.prevRank = System.Convert.ToInt32(data["PREV_RANK"]);
			userInfo.maxRank = System.Convert.ToInt32(data["MAX_RANK"]);
			userInfo.defenseUnit = System.Convert.ToInt32(data["DEFENSE_UNIT"]);
			userInfo.leaderCharacterID = System.Convert.ToInt32(data["LEADER_CID"]);
			userInfo.teamPower = System.Convert.ToInt32(data["POWER"]);
			userInfo.name = System.Convert.ToString(data["NAME"]);
			userInfo.level = GameDB.instance.GetUserLevelByExp(System.Convert.ToInt32(data["EXP"]));

			// Each entry must carry LEADER_CHARACTER; its level is worked out from the character's
			// grade, EXP and max level in GameDB.
			Dictionary<string, object> characterData = data["LEADER_CHARACTER"] as Dictionary<string, object>;
			GameDB.CharacterInfo characterInfo = GameDB.instance.GetCharacterInfo(System.Convert.ToInt32(characterData["CHARACTER_ID"]));
			int level = CharacterHelper.CharacterLevelByExp(characterInfo.grade, System.Convert.ToInt32(characterData["EXP"]), characterInfo.max_level);
			userInfo.leaderCharacterLevel = level;
			userInfo.leaderCharacterStrength = System.Convert.ToInt32(characterData["STRENGTH_GRADE"]);
			oppUserList.Add(userInfo);
		}

		RefreshOppUserList(oppUserList);
	}

	public void RefreshOppUserList(List<UserDB.ArenaOppUserInfo> list)
	{
		ClearOppUserList();
		arenaUserInfo.InitMyInfo();
		battleStartBtn.isEnabled = false;

		if (list == null || list.Count == 0) {
			return;
		}

		// Sorted by rank ascending, so the best-ranked opponents come first and at most three are
		// shown.
		list.Sort(CompareRank);

		// Each row also gets OnClick, where it is matched by the default clone name that
		// instantiating the prefab gives.
		for (int i=0; i < list.Count && i < 3; ++i) {
			GameObject objOppUserInfo = CommonTools.AddChild(oppUserListGrid.gameObject, arenaUserInfoItem, true);
			ArenaUserInfoItem itemScript = objOppUserInfo.GetComponent<ArenaUserInfoItem>();
			itemScript.InitOppUserInfo(list[i]);
			UIEventListener.Get(objOppUserInfo).onClick += OnClick;
		}
		
		oppUserListGrid.Reposition();
	}

	int CompareRank(UserDB.ArenaOppUserInfo a, UserDB.ArenaOppUserInfo b)
	{
		if (a.rank > b.rank) {
			return 1;
		}
		else if (a.rank < b.rank) {
			return -1;
		}
		else {
			return 0;
		}
	}

	public void ClearOppUserList()
	{
		ArenaUserInfoItem[] list = oppUserListGrid.transform.GetComponentsInChildren<ArenaUserInfoItem>(true);
		foreach (ArenaUserInfoItem itemScript in list) {
			NGUITools.Destroy(itemScript.gameObject);
		}
	}

	private void OnClick(GameObject sender)
	{
		if (sender.name == "ButtonCancel") {
			Destroy(gameObject);
		}
		else if (sender.name == "ButtonRefresh") {
			StartCoroutine(NetworkManager.instance.RequestArenaExplore(OnArenaExploreResult));
		}
		else if (sender.name == "ButtonBattleStart") {
			StartCoroutine(NetworkManager.instance.RequestArenaPlay(OnArenaPlayResult, oppUserGsn));
		}
		else if (sender.name == "ArenaUserInfoItem(Clone)") {
			ArenaUserInfoItem[] list = oppUserListGrid.GetComponentsInChildren<ArenaUserInfoItem>(true);
			foreach (ArenaUserInfoItem itemScript in list) {
				itemScript.SendMessage("SetSelectionMark", false);
			}
			sender.SendMessage("SetSelectionMark", true);

			// Selecting a row enables the start button; a refresh disables it again.
			oppUserGsn = sender.GetComponent<ArenaUserInfoItem>().gsn;
			battleStartBtn.isEnabled = true;
		}
	}
	
	public static void Show()
	{
		// Closing first keeps only one explore popup open.
		if (instance != null) {
			Close();
		}

		// The popup is placed under the camera of the first UIRoot.
		UIRoot uiRoot = UIRoot.list[0];
		Camera cam = uiRoot.GetComponentInChildren<Camera>();
		CommonTools.AddChild(cam.gameObject, (GameObject)Resources.Load("Prefabs/ArenaExplorePopup"), true);
	}

	public static void Close()
	{
		instance.OnClose();
		instance = null;
	}

	void OnClose()
	{
		Destroy(gameObject);
	}

	private void OnArenaPlayResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error)) {
			CommonTools.LogError("error : " + error);
			return;
		}
		
		// Only when both AUTO_BATTLE and ARENA_INFO are present is the battle data saved and the
		// battle scene loaded; otherwise nothing changes.
		if (result.ContainsKey("AUTO_BATTLE") && result.ContainsKey("ARENA_INFO")) {
			MemPlayerPrefs.instance.SetObject("ArenaAutoBattleResult", result["AUTO_BATTLE"] as Dictionary<string, object>);
			// oppUserinfo is looked up by the selected gsn in the current list.
			MemPlayerPrefs.instance.SetInt("ArenaOppUserTeamPower", oppUserinfo.teamPower);
			MemPlayerPrefs.instance.SetString("ArenaOppUserName", oppUserinfo.name);
			MemPlayerPrefs.instance.SetInt("ArenaOppUserLevel", oppUserinfo.level);

			List<long> slotInfo = new List<long>();
			// OPP_SLOTINFO must hold at least six entries, stored in order as the opponent's team
			// slots.
			List<object> playerSlotInfoList = result["OPP_SLOTINFO"] as List<object>;
			slotInfo.Add(System.Convert.ToInt64(playerSlotInfoList[0]));
			slotInfo.Add(System.Convert.ToInt64(playerSlotInfoList[1]));
			slotInfo.Add(System.Convert.ToInt64(playerSlotInfoList[2]));
			slotInfo.Add(System.Convert.ToInt64(playerSlotInfoList[3]));
			slotInfo.Add(System.Convert.ToInt64(playerSlotInfoList[4]));
			slotInfo.Add(System.Convert.ToInt64(playerSlotInfoList[5]));
			MemPlayerPrefs.instance.SetObject("ArenaOppUserSlotInfo", slotInfo);

			Dictionary<long, UserDB.UserOwnedCharacter> characters = new Dictionary<long, UserDB.UserOwnedCharacter>();
			List<object> opponentCharacterList = result["OPP_CHARACTERS"] as List<object>;
			foreach (object objData in opponentCharacterList) {
				UserDB.UserOwnedCharacter characterInfo = new UserDB.UserOwnedCharacter(objData as Dictionary<string, object>);
				// Keyed by characterSerial; a repeated serial makes Dictionary.Add throw.
				characters.Add(characterInfo.characterSerial, characterInfo);
			}

			MemPlayerPrefs.instance.SetObject("ArenaOppUserCharacterInfo", characters);
			MemPlayerPrefs.instance.SetInt("autoBattleType", (int)BattleSetupInfo.GameMode.Arena);
			MemPlayerPrefs.instance.SetObject("ArenaRewardResult", result);
			// Local arena info is updated from the result before switching to the battle scene.
			UserDB.instance.LoadArenaInfo(result["ARENA_INFO"] as Dictionary<string, object>);
		}
		else {
			CommonTools.LogError("result data is invalid.");
			return;
		}

		CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.Arena, true);
	}
}
