using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The infinity tower: asks the server for the account's clear level and each level's ranking stats,
/// shows one sign per level (one more past the last as "coming soon"), shows the selected level in
/// InfinityTowerLevelUi, and enters it with one of the daily tickets.
/// </summary>
public class InfinityTowerScene : MonoBehaviour
{
	/// <summary>Ranking stats of one level, from infinityTower/stats.</summary>
	public class LevelStats
	{
		/// <summary>Players who have cleared the level (level 0: every player of the tower).</summary>
		public int clearUserCountS;
		public int teamPowerMin;
		public int teamPowerAvg;
		public string teamPowerMinName = string.Empty;
	}

	public static InfinityTowerScene instance;

	public int selectedLevel = 1;
	public UIFont lockedFont;
	public UIFont openedFont;
	public Transform signRoot;
	public InfinityTowerLevelUi levelUi;
	public UILabel ticketLabel;

	List<LevelStats> stats = new List<LevelStats>();
	List<InfinityTowerLevelSign> signs = new List<InfinityTowerLevelSign>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	void Start()
	{
		levelUi.Init();
		StartCoroutine(NetworkManager.instance.RequestInfinityTowerStats(OnStatsResult));
	}

	/// <summary>
	/// Reads CLEAR_LEVEL, INFINITY_TOWER_TODAY_BATTLE_COUNT and STATS (per level from 0: CLEAR_USER_COUNT,
	/// TEAM_POWER_MIN, TEAM_POWER_AVG, TEAM_POWER_MIN_NAME), then builds the signs and selects the next
	/// level to clear (or the level just played).
	/// </summary>
	void OnStatsResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;

		UserDB.InfinityTowerUserInfo userInfo = UserDB.instance.infinityTowerUserInfo;
		userInfo.clearLevel = System.Convert.ToInt32(result["CLEAR_LEVEL"]);
		userInfo.usedTicket = System.Convert.ToInt32(result["INFINITY_TOWER_TODAY_BATTLE_COUNT"]);
		SaveTowerPrefs();

		int levelCount = GameDB.instance.infinityTowerInfo.levelCount;
		List<object> statList = result["STATS"] as List<object>;
		stats.Clear();
		for (int level = 0; level < levelCount; ++level)
		{
			LevelStats stat = new LevelStats();
			Dictionary<string, object> dict = level < statList.Count ? statList[level] as Dictionary<string, object> : null;
			if (dict != null)
			{
				stat.clearUserCountS = System.Convert.ToInt32(dict["CLEAR_USER_COUNT"]);
				stat.teamPowerMin = System.Convert.ToInt32(dict["TEAM_POWER_MIN"]);
				stat.teamPowerAvg = System.Convert.ToInt32(dict["TEAM_POWER_AVG"]);
				stat.teamPowerMinName = System.Convert.ToString(dict["TEAM_POWER_MIN_NAME"]);
			}
			stats.Add(stat);
		}

		GameObject signPrefab = Resources.Load("Prefabs/UI/InfinityTower/InfinityTowerLevelSign") as GameObject;
		foreach (InfinityTowerLevelSign sign in signs)
			Destroy(sign.gameObject);
		signs.Clear();
		for (int index = 0; index < levelCount; ++index)
		{
			InfinityTowerLevelSign sign = CommonTools.AddChild(signRoot.gameObject, signPrefab).GetComponent<InfinityTowerLevelSign>();
			sign.Reposition(index);
			signs.Add(sign);
		}

		int lastLevel = levelCount - 1;
		int startLevel = MemPlayerPrefs.instance.GetString("GAME_MODE", string.Empty) == BattleSetupInfo.GameMode.InfinityTower.ToString()
			? MemPlayerPrefs.instance.GetInt("selectedBaseID", 1) : userInfo.clearLevel + 1;
		OnLevelSelected(Mathf.Clamp(startLevel, 1, lastLevel));
	}

	/// <summary>Selects a level: refreshes every sign and shows the level's details.</summary>
	public void OnLevelSelected(int level)
	{
		selectedLevel = level;
		foreach (InfinityTowerLevelSign sign in signs)
			sign.CheckStatus();
		levelUi.Show(level, UserDB.instance.infinityTowerUserInfo, stats);
		ticketLabel.text = string.Format("{0}/{1}", RemainedTicket(), GameDB.instance.infinityTowerInfo.ticketCountPerDay);
	}

	static int RemainedTicket()
	{
		return Mathf.Max(0, GameDB.instance.infinityTowerInfo.ticketCountPerDay - UserDB.instance.infinityTowerUserInfo.usedTicket);
	}

	/// <summary>The battle reads the clear level and the tickets left (for a retry) from these keys.</summary>
	static void SaveTowerPrefs()
	{
		MemPlayerPrefs.instance.SetInt("infinityTower_clearLevel", UserDB.instance.infinityTowerUserInfo.clearLevel);
		MemPlayerPrefs.instance.SetInt("infinityTower_remainedTicket", RemainedTicket());
	}

	/// <summary>Enters the selected level if it is open and a ticket is left.</summary>
	void OnEnterClick()
	{
		if (selectedLevel > UserDB.instance.infinityTowerUserInfo.clearLevel + 1)
			return;
		if (RemainedTicket() <= 0)
		{
			CommonTools.MessageBox(Localization.Localize("INFINITY_TOWER_NO_TICKET_MSG"), UIPopupType.OK, null);
			return;
		}
		StartCoroutine(NetworkManager.instance.RequestInfinityTowerEnter(selectedLevel, OnEnterResult));
	}

	/// <summary>The ticket is spent: the battle of the level loads (its rounds come from the tower table).</summary>
	void OnEnterResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		UserDB.instance.infinityTowerUserInfo.usedTicket = System.Convert.ToInt32(result["INFINITY_TOWER_TODAY_BATTLE_COUNT"]);
		SaveTowerPrefs();
		MemPlayerPrefs.instance.SetInt("selectedBaseID", selectedLevel);
		UserDB.instance.selectGameMode = BattleSetupInfo.GameMode.InfinityTower;
		CommonTools.LoadBattleScene(BattleSetupInfo.GameMode.InfinityTower);
	}

	/// <summary>Asks to buy back today's tickets (infinityTower/resetTicket) at their price, balance infinity_tower_reset_crystal.</summary>
	void OnResetTicketClick()
	{
		CommonTools.CostMessageBox(Localization.Localize("INFINITY_TOWER_RESET_TICKET_MSG"), ITEMSALETYPE.CRYSTAL, GameDB.instance.GetBalanceSettingValue("infinity_tower_reset_crystal"), UIPopupType.YN, delegate(UIPopupState state) {
			if (state == UIPopupState.SUBMIT)
				StartCoroutine(NetworkManager.instance.RequestInfinityTowerResetTicket(OnResetTicketResult));
		});
	}

	void OnResetTicketResult(Dictionary<string, object> result, string error)
	{
		if (!string.IsNullOrEmpty(error))
			return;
		UserDB.instance.infinityTowerUserInfo.usedTicket = System.Convert.ToInt32(result["INFINITY_TOWER_TODAY_BATTLE_COUNT"]);
		UserDB.instance.crystal = System.Convert.ToInt32(result["CRYSTAL"]);
		SaveTowerPrefs();
		OnLevelSelected(selectedLevel);
	}
}
