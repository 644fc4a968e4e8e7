using System;
using System.Collections.Generic;

/// <summary>
/// The infinity tower's levels and their rounds. isEnabled and ticketCountPerDay are set on the GameDB
/// prefab; the levels come from InfinityTowerInfo.txt and the rounds from InfinityTowerRoundInfo.txt.
/// Levels are indexed by their number, from 0.
/// </summary>
[Serializable]
public class GameInfinityTowerInfoList
{
	/// <summary>
	/// One tower level: its map, turn rules, rewards and rounds.
	/// </summary>
	public class LevelInfo
	{
		public int level;
		public int map_id;
		public int turn_limit;
		public int enemy_turn_point;
		public int revival_turn_limit;
		public List<RandomRewardMgr.RandomRewardBox> reward_list = new List<RandomRewardMgr.RandomRewardBox>();
		public List<RandomRewardMgr.RandomRewardBox> reward_list_first = new List<RandomRewardMgr.RandomRewardBox>();
		public GameDB.GameInfinityTowerRoundInfo[] round_list = new GameDB.GameInfinityTowerRoundInfo[0];

		/// <summary>
		/// The last round, or null when the level has none.
		/// </summary>
		public GameDB.GameInfinityTowerRoundInfo last_round
		{
			get { return round_list.Length == 0 ? null : round_list[round_list.Length - 1]; }
		}
	}

	public bool isEnabled;
	public int ticketCountPerDay;

	[NonSerialized]
	List<LevelInfo> _levels = new List<LevelInfo>();

	/// <summary>
	/// The number of level slots, level 0 included.
	/// </summary>
	public int levelCount
	{
		get { return _levels.Count; }
	}

	/// <summary>
	/// The level of that number, or null when the table has none.
	/// </summary>
	public LevelInfo this[int level]
	{
		get { return (level >= 0 && level < _levels.Count) ? _levels[level] : null; }
	}

	/// <summary>
	/// Reads the levels: level, map_id, turn_limit, enemy_turn_point, revival_turn_limit, and the rewards
	/// reward{N}_type/_value/_count and first_reward{N}_type/_value/_count from N = 1 (type 0 = none).
	/// </summary>
	public void LoadLevels(CSVObject csv)
	{
		_levels = new List<LevelInfo>();
		foreach (CSVRow row in csv)
		{
			LevelInfo info = new LevelInfo();
			info.level = Convert.ToInt32(row["level"]);
			info.map_id = Convert.ToInt32(row["map_id"]);
			info.turn_limit = Convert.ToInt32(row["turn_limit"]);
			info.enemy_turn_point = Convert.ToInt32(row["enemy_turn_point"]);
			info.revival_turn_limit = Convert.ToInt32(row["revival_turn_limit"]);
			_ReadRewards(row, "reward", info.reward_list);
			_ReadRewards(row, "first_reward", info.reward_list_first);

			while (_levels.Count <= info.level)
			{
				_levels.Add(null);
			}
			_levels[info.level] = info;
		}
	}

	/// <summary>
	/// Reads the rounds: level, round, the win flags, leader_index, ai_aggression, ai_power and
	/// spawn{N}_object_srl from N = 0. A level's rounds are kept in round order.
	/// </summary>
	public void LoadRounds(CSVObject csv)
	{
		Dictionary<int, List<GameDB.GameInfinityTowerRoundInfo>> rounds = new Dictionary<int, List<GameDB.GameInfinityTowerRoundInfo>>();
		foreach (CSVRow row in csv)
		{
			GameDB.GameInfinityTowerRoundInfo info = new GameDB.GameInfinityTowerRoundInfo();
			info.level = Convert.ToInt32(row["level"]);
			info.round = Convert.ToInt32(row["round"]);
			info.userWinAllkill = Convert.ToBoolean(row["user_win_allkill"]);
			info.userWinLeaderkill = Convert.ToBoolean(row["user_win_kill_leader"]);
			info.userWinDestoryBase = Convert.ToBoolean(row["user_win_destroy_base"]);
			info.comWinAllkill = Convert.ToBoolean(row["com_win_allkill"]);
			info.comWinKillLeader = Convert.ToBoolean(row["com_win_kill_leader"]);
			info.comWinDestroyBase = Convert.ToBoolean(row["com_win_destroy_base"]);
			info.leader_index = Convert.ToInt32(row["leader_index"]);
			info.aiAggression = (AIAggression)Enum.Parse(typeof(AIAggression), row["ai_aggression"]);
			info.ai_power = Convert.ToInt32(row["ai_power"]);
			for (int n = 0; row.ContainsKey("spawn" + n + "_object_srl"); ++n)
			{
				info.spawnObjectSerials.Add(Convert.ToInt32(row["spawn" + n + "_object_srl"]));
			}

			if (!rounds.ContainsKey(info.level))
			{
				rounds.Add(info.level, new List<GameDB.GameInfinityTowerRoundInfo>());
			}
			rounds[info.level].Add(info);
		}

		foreach (KeyValuePair<int, List<GameDB.GameInfinityTowerRoundInfo>> pair in rounds)
		{
			LevelInfo level = this[pair.Key];
			if (level == null)
			{
				CommonTools.LogError("InfinityTowerRoundInfo: no level " + pair.Key);
				continue;
			}
			pair.Value.Sort((a, b) => a.round.CompareTo(b.round));
			level.round_list = pair.Value.ToArray();
		}
	}

	static void _ReadRewards(CSVRow row, string prefix, List<RandomRewardMgr.RandomRewardBox> list)
	{
		for (int n = 1; row.ContainsKey(prefix + n + "_type"); ++n)
		{
			int type = Convert.ToInt32(row[prefix + n + "_type"]);
			if (type == 0)
			{
				continue;
			}
			list.Add(new RandomRewardMgr.RandomRewardBox(type, Convert.ToInt32(row[prefix + n + "_value"]), Convert.ToInt32(row[prefix + n + "_count"])));
		}
	}
}
