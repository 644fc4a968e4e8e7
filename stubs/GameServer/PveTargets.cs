// Stands in for the game's server: the targets of the PvE world map and its battles (start, result,
// give-up, revival), the ancient war zone dungeons and the infinity tower.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>Cleared PvE bases: base id -> { region id, best score, best grade }.</summary>
		public Dictionary<int, int[]> pveClears = new Dictionary<int, int[]>();
		/// <summary>The base (or dungeon stage, tower level) of the battle started and not yet reported, 0 for none.</summary>
		public int battleBase;
		/// <summary>The base of the last PvE result and its answer, answered again to a repeat of it (a retreat after a retry refused for AP) until another battle starts.</summary>
		public int pveResultBase;
		public Dictionary<string, object> pveResult;
		/// <summary>Battles played on the weekly regions since the last reset.</summary>
		public int weekPveCount;
		/// <summary>Entries of the limited bases today, and the day they count for.</summary>
		public int pveEnterCount;
		public DateTime pveEnterDay;
		/// <summary>Friend gsn -> when this account last had that friend's leader lent as helper.</summary>
		public Dictionary<long, DateTime> friendLoans = new Dictionary<long, DateTime>();
		/// <summary>Ancient war zone: the frontier (dungeon id * 100 + stage entered, 0 before its first stage), a replay of a cleared dungeon (the same, 0 for none), the cleared dungeons and today's as bits (dungeon id - 1), the resets bought today.</summary>
		public int dungeonProgress = 100;
		public int clrDungeonProgress;
		public int clearedDungeon;
		public int todayClearDungeon;
		public int resetDungeon;
		public DateTime dungeonDay;
		/// <summary>Dungeons cleared today (the client waits dungeon_cooltime_period_min_N after the last before another, or pays to reenter) and when the last was.</summary>
		public int dungeonClears;
		public DateTime dungeonLastClear;
		/// <summary>Infinity tower: the highest level cleared, the team power of each clear, today's battles and ticket resets.</summary>
		public int towerClearLevel;
		public Dictionary<int, int> towerClearPower = new Dictionary<int, int>();
		public int towerUsed;
		public int towerResets;
		public DateTime towerDay;
		/// <summary>The adventurer offered after the last tower win (its gsn, 0 for none) and the level it was won at.</summary>
		public long towerAdventurer;
		public int towerAdventurerLevel;
	}

	public partial class GameServer
	{
		/// <summary>ERROR: too little AP for the base; a base not open yet; no battle of that base was started.</summary>
		public const int ErrApLack = 501, ErrBaseLocked = 502, ErrNoBattle = 503;
		/// <summary>ERROR answered for a weekly base once the week's battles are used up (the client offers a reset).</summary>
		public const int ErrWeekPveCount = 421;
		/// <summary>Entries a day of the limited bases; battles a week of the weekly regions and the crystals of a reset (the client's price while the login sends none).</summary>
		public const int PveEnterLimit = 3, WeekPveLimit = 5, WeekPveResetCrystal = 10;
		/// <summary>The bases with a daily entry limit (the client's CommonHelper.IsEnterLimitBaseId).</summary>
		static readonly int[] enterLimitBases = { 1000106, 1000206, 1000306, 1000406, 1000506, 1000606 };

		/// <summary>The account's AP after the recovery since it was last spent (one per recovery_ap_period_min, up to the level's cap).</summary>
		void RecoverAp(Account a)
		{
			int period = Math.Max(1, data.Balance("recovery_ap_period_min"));
			int max = data.MaxAp(a.exp);
			int gained = (int)((DateTime.Now - a.apUpdated).TotalMinutes / period);
			if (a.ap >= max)
			{
				a.apUpdated = DateTime.Now;
				return;
			}
			a.ap = Math.Min(max, a.ap + gained);
			a.apUpdated = a.ap >= max ? DateTime.Now : a.apUpdated.AddMinutes(gained * period);
		}

		Dictionary<string, object> ApInfo(Account a)
		{
			return new Dictionary<string, object> { { "AP", a.ap }, { "AP_UPDATED_TIME", new DateTimeOffset(a.apUpdated).ToUnixTimeMilliseconds() } };
		}

		Dictionary<string, string> PveBase(int baseId)
		{
			return data.Table("PvEBaseInfo.txt").FirstOrDefault(row => Cell(row, "pve_base_id") == baseId);
		}

		/// <summary>The PVE_INFO list of the login answer: each cleared base with its score and grade.</summary>
		public static List<object> PveInfo(Account a)
		{
			return a.pveClears.Select(c => (object)new Dictionary<string, object>
			{
				{ "BASE_ID", c.Key }, { "REGION_ID", c.Value[0] }, { "SCORE", c.Value[1] }, { "GRADE", c.Value[2] },
			}).ToList();
		}

		/// <summary>
		/// Starts the battle of a PvE base: the base must exist and its previous base be cleared, the AP is
		/// spent; a friend helper is lent (RENTAL_SUCCESS) when the form names a friend of the account.
		/// </summary>
		[Target("startUserPvE")]
		Dictionary<string, object> StartUserPvE(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			Dictionary<string, string> pveBase = PveBase(r.Int("baseId"));
			if (pveBase == null)
			{
				return Error(ErrUnknownTarget);
			}
			int pre = Cell(pveBase, "pre_pve_base_id");
			if (pre != 0 && !a.pveClears.ContainsKey(pre))
			{
				return Error(ErrBaseLocked);
			}
			bool weekly = Cell(pveBase, "pve_region_id") >= 10000;
			bool limited = enterLimitBases.Contains(Cell(pveBase, "pve_base_id"));
			if (limited && (a.pveEnterDay == DateTime.Today ? a.pveEnterCount : 0) >= PveEnterLimit)
			{
				return Error(ErrBaseLocked);
			}
			if (weekly && a.weekPveCount >= WeekPveLimit)
			{
				return Error(ErrWeekPveCount);
			}
			Dictionary<string, object> answer = StartBattle(r, Cell(pveBase, "ap"), Cell(pveBase, "pve_base_id"));
			if (limited && !answer.ContainsKey("ERROR"))
			{
				a.pveEnterCount = a.pveEnterDay == DateTime.Today ? a.pveEnterCount + 1 : 1;
				a.pveEnterDay = DateTime.Today;
			}
			if (weekly && !answer.ContainsKey("ERROR"))
			{
				a.weekPveCount++;
				answer["WEEK_PVE_COUNT"] = a.weekPveCount;
			}
			return answer;
		}

		/// <summary>Whether friend_borrow_period hours have passed since a helper's last loan (never lent: yes).</summary>
		bool BorrowPeriodPassed(DateTime last)
		{
			return last.AddHours(data.Balance("friend_borrow_period")) <= DateTime.Now;
		}

		/// <summary>Spends the AP of a battle and marks it started; the friend helper or guild mercenary the form names is lent.</summary>
		Dictionary<string, object> StartBattle(Request r, int ap, int battleBase)
		{
			Account a = r.account;
			RecoverAp(a);
			if (a.ap < ap)
			{
				return Error(ErrApLack);
			}
			if (a.ap >= data.MaxAp(a.exp))
			{
				a.apUpdated = DateTime.Now;
			}
			a.ap -= ap;
			a.battleBase = battleBase;
			a.pveResultBase = 0;
			a.battleSrl++;
			// A friend is lent once in friend_borrow_period hours.
			long friend = r.Long("friendGsn");
			bool lent = friend != 0 && a.friends.ContainsKey(friend) && BorrowPeriodPassed(a.friendLoans.GetValueOrDefault(friend));
			Dictionary<string, object> answer = new Dictionary<string, object> { { "USER_AP_INFO", ApInfo(a) }, { "RENTAL_SUCCESS", lent } };
			if (lent)
			{
				a.friendLoans[friend] = DateTime.Now;
				answer["RENTAL_FRIEND_GSN"] = friend;
				answer["RENTAL_TIME"] = Time(a.friendLoans[friend]);
				a.stone += data.Balance("friend_lend_summonstone");
			}
			// A guild member's lent hero is hired for mercenaryrentals_costs silver, once in friend_borrow_period hours.
			long srl = r.Long("mercenarySrl");
			GuildState guild = GuildOf(a);
			GuildMercenary hired = guild == null ? null : Members(guild).SelectMany(m => m.guildMercenaries).FirstOrDefault(m => m.srl == srl);
			int cost = data.Balance("mercenaryrentals_costs");
			bool hire = hired != null && BorrowPeriodPassed(hired.rentalDate) && a.silver >= cost;
			answer["RENTAL_MERCENARY_SUCCESS"] = hire;
			if (hire)
			{
				a.silver -= cost;
				hired.rentalDate = DateTime.Now;
				hired.rentalCount++;
				answer["RENTAL_MERCENARY_SRL"] = srl;
				answer["RENTAL_MERCENARY_TIME"] = Time(hired.rentalDate);
				answer["RENTAL_MERCENARY_COST"] = cost;
			}
			return answer;
		}

		/// <summary>
		/// The result of a started battle: a win credits the exp to the user and each team hero and grants
		/// the rewards (silver into SILVER, the others as RANDOM_REWARD); a loss only ends the battle. OPEN_NEW_SLOT
		/// announces a team slot the level has opened.
		/// </summary>
		Dictionary<string, object> BattleResult(Account a, int gain, IEnumerable<int[]> rewards, bool win)
		{
			a.battleBase = 0;
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (win)
			{
				a.exp += gain;
				List<object> exps = new List<object>();
				foreach (long srl in a.slots[a.activeUnit].Where(s => s > 0))
				{
					Character c = a.characters.FirstOrDefault(x => x.srl == srl);
					if (c != null)
					{
						c.exp += gain;
						exps.Add(new Dictionary<string, object> { { "CHARACTER_SRL", c.srl }, { "EXP", c.exp } });
					}
				}
				answer["EXP_RESULT"] = exps;
				List<object> instant = new List<object>();
				foreach (int[] reward in rewards.Where(x => x[0] > 0 && x[1] > 0))
				{
					Dictionary<string, object> granted = Grant(a, reward[0], reward[1], Math.Max(1, reward[2]));
					granted["GIFT_COUNT"] = Math.Max(1, reward[2]);
					if (reward[0] != 1)
					{
						instant.Add(granted);
					}
				}
				answer["RANDOM_REWARD"] = new Dictionary<string, object> { { "INSTANT_REWARDS", instant } };
			}
			answer["EXP"] = a.exp;
			answer["SILVER"] = a.silver;
			answer["OPEN_NEW_SLOT"] = NewSlot(a);
			return answer;
		}

		[Target("userPvEResult")]
		Dictionary<string, object> UserPvEResult(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int baseId = r.Int("baseId");
			Dictionary<string, string> pveBase = PveBase(baseId);
			if (pveBase == null || a.battleBase != baseId)
			{
				return pveBase != null && a.battleBase == 0 && a.pveResultBase == baseId ? a.pveResult : Error(ErrNoBattle);
			}
			bool win = r.Int("win") == 1;
			if (win)
			{
				int[] had;
				a.pveClears[baseId] = a.pveClears.TryGetValue(baseId, out had)
					? new[] { had[0], Math.Max(had[1], r.Int("score")), Math.Max(had[2], r.Int("resultgrade")) }
					: new[] { Cell(pveBase, "pve_region_id"), r.Int("score"), r.Int("resultgrade") };
				// The custom event scores PvE battles (its EVENT_TYPE 0).
				a.customEventScore += Math.Max(0, r.Int("score"));
				Hunt(a, pveBase);
			}
			IEnumerable<int[]> rewards = new[] { "display_reward", "display_reward1", "display_reward2", "display_reward3" }
				.Select(k => new[] { Cell(pveBase, k + "_type"), Cell(pveBase, k + "_value"), 1 });
			// Ten exp a spent AP.
			Dictionary<string, object> answer = BattleResult(a, Cell(pveBase, "ap") * 10, rewards, win);
			if (win)
			{
				CountQuest(a, QuestPvE, answer);
			}
			a.pveResultBase = baseId;
			a.pveResult = answer;
			return answer;
		}

		/// <summary>Giving up ends the started battle with nothing credited.</summary>
		[Target("userBattleGiveup")]
		Dictionary<string, object> UserBattleGiveup(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (r.account.battleBase == 0)
			{
				return Error(ErrNoBattle);
			}
			r.account.battleBase = 0;
			return new Dictionary<string, object>();
		}

		/// <summary>Revives the team in battle for a resurrection stone (method 1) or resurrection_crystal crystals (2).</summary>
		[Target("RevivalByCrystal")]
		Dictionary<string, object> RevivalByCrystal(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			if (r.Int("method") == 1)
			{
				if (a.resurrectionStone < 1)
				{
					return Error(ErrUnknownTarget);
				}
				a.resurrectionStone--;
				return new Dictionary<string, object> { { "RESURRECTION_STONE", a.resurrectionStone } };
			}
			int cost = data.Balance("resurrection_crystal");
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			return new Dictionary<string, object> { { "CRYSTAL", a.crystal } };
		}

		Dictionary<string, string> DungeonStage(int dungeonId, int stage)
		{
			return data.Table("DungeonStageInfo.txt").FirstOrDefault(row => Cell(row, "dungeon_id") == dungeonId && Cell(row, "stage_index") == stage);
		}

		/// <summary>The dungeon's DungeonFirstReward row in the set of this month (balance dungeon_first_clear_reward_set_N), null if none.</summary>
		Dictionary<string, string> DungeonFirstReward(int dungeonId)
		{
			int set = data.Balance("dungeon_first_clear_reward_set_" + DateTime.Now.Month);
			return data.Table("DungeonFirstReward.txt").FirstOrDefault(row => Cell(row, "set_id") == set && Cell(row, "dungeon_id") == dungeonId);
		}

		/// <summary>The dungeon progress as the login's DUNGEON_INFO and getDungeonInfo give it; today's clears and resets start over each day.</summary>
		public Dictionary<string, object> DungeonInfo(Account a)
		{
			if (a.dungeonDay != DateTime.Today)
			{
				a.dungeonDay = DateTime.Today;
				a.clearedDungeon |= a.todayClearDungeon;
				a.todayClearDungeon = 0;
				a.resetDungeon = 0;
				a.dungeonClears = 0;
			}
			return new Dictionary<string, object>
			{
				{ "DUNGEON_PROGRESS", a.dungeonProgress }, { "CLR_DUNGEON_PROGRESS", a.clrDungeonProgress }, { "CLEARED_DUNGEON", a.clearedDungeon },
				{ "TODAY_CLEAR_DUNGEON", a.todayClearDungeon }, { "COOLTIME_COUNT", a.dungeonClears }, { "LAST_DATE", Time(a.dungeonClears > 0 ? a.dungeonLastClear : a.dungeonDay) },
			};
		}

		[Target("getDungeonInfo")]
		Dictionary<string, object> GetDungeonInfo(Request r)
		{
			return r.account == null ? Error(ErrNoAccount) : DungeonInfo(r.account);
		}

		/// <summary>
		/// Enters a dungeon at its first stage: the frontier dungeon (DUNGEON_PROGRESS), or a replay of one
		/// cleared before today (CLR_DUNGEON_PROGRESS); a dungeon cleared today waits for a reset.
		/// </summary>
		[Target("enterUserDungeon")]
		Dictionary<string, object> EnterUserDungeon(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			DungeonInfo(a);
			int id = r.Int("dungeonId");
			if (DungeonStage(id, 1) == null)
			{
				return Error(ErrUnknownTarget);
			}
			if (id == a.dungeonProgress / 100)
			{
				a.dungeonProgress = Math.Max(a.dungeonProgress, id * 100 + 1);
				return new Dictionary<string, object> { { "DUNGEON_PROGRESS", a.dungeonProgress } };
			}
			int bit = 1 << (id - 1);
			if ((a.clearedDungeon & bit) == 0 || (a.todayClearDungeon & bit) != 0 || a.clrDungeonProgress / 100 != 0 && a.clrDungeonProgress / 100 != id)
			{
				return Error(ErrBaseLocked);
			}
			a.clrDungeonProgress = Math.Max(a.clrDungeonProgress, id * 100 + 1);
			return new Dictionary<string, object> { { "CLR_DUNGEON_PROGRESS", a.clrDungeonProgress } };
		}

		/// <summary>Replays a cleared dungeon at once (cleared today, or in the cool time after a clear) for dungeon_count_crystal crystals.</summary>
		[Target("reenterUserDungeonByCrystal")]
		Dictionary<string, object> ReenterUserDungeonByCrystal(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int id = r.Int("dungeonId");
			int cost = data.Balance("dungeon_count_crystal");
			if (DungeonStage(id, 1) == null || ((a.clearedDungeon | a.todayClearDungeon) & (1 << (id - 1))) == 0 || a.clrDungeonProgress != 0)
			{
				return Error(ErrBaseLocked);
			}
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.clrDungeonProgress = id * 100 + 1;
			return new Dictionary<string, object> { { "CRYSTAL_COUNT", a.crystal }, { "CLR_DUNGEON_PROGRESS", a.clrDungeonProgress } };
		}

		/// <summary>Gives up the replay in progress for dungeon_giveup_crystal crystals.</summary>
		[Target("giveupDungeon")]
		Dictionary<string, object> GiveupDungeon(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int cost = data.Balance("dungeon_giveup_crystal");
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.clrDungeonProgress = 0;
			return new Dictionary<string, object> { { "CRYSTAL_COUNT", a.crystal } };
		}

		/// <summary>Today's clears count as before today again, for dungeon_count_reset_crystal_N (N the reset bought, 10 past the fifth); the VIP row's reward_dungeon_reset caps them.</summary>
		[Target("dungeonResetByCrystal")]
		Dictionary<string, object> DungeonResetByCrystal(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			DungeonInfo(a);
			int next = a.resetDungeon + 1 <= 5 ? a.resetDungeon + 1 : 10;
			int cost = data.Balance("dungeon_count_reset_crystal_" + next);
			if (a.resetDungeon >= Cell(VipRow(a), "reward_dungeon_reset"))
			{
				return Error(ErrBaseLocked);
			}
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.resetDungeon++;
			a.clearedDungeon |= a.todayClearDungeon;
			a.todayClearDungeon = 0;
			return new Dictionary<string, object> { { "RESET_DUNGEON", a.resetDungeon }, { "CRYSTAL", a.crystal } };
		}

		/// <summary>
		/// Starts the stage the dungeon run stands at; a dungeon cleared before costs no AP. A quick battle
		/// (isAuto) is paid with the VIP row's reward_quickbattle_crystal crystals.
		/// </summary>
		[Target("startUserDungeon")]
		Dictionary<string, object> StartUserDungeon(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int id = r.Int("dungeonId"), stage = r.Int("dungeonStage");
			Dictionary<string, string> row = DungeonStage(id, stage);
			int at = a.dungeonProgress / 100 == id ? a.dungeonProgress : a.clrDungeonProgress / 100 == id ? a.clrDungeonProgress : 0;
			if (row == null || at != id * 100 + stage)
			{
				return Error(ErrBaseLocked);
			}
			int crystal = r.Int("isAuto") == 1 ? Cell(VipRow(a), "reward_quickbattle_crystal") : 0;
			if (r.Int("isAuto") == 1 && r.Int("byCrystal") != 1)
			{
				return Error(ErrUnknownTarget);
			}
			if (a.crystal < crystal)
			{
				return Error(ErrCrystalLack);
			}
			bool cleared = ((a.clearedDungeon | a.todayClearDungeon) & (1 << (id - 1))) != 0;
			Dictionary<string, object> answer = StartBattle(r, cleared ? 0 : Cell(row, "ap"), at);
			if (!answer.ContainsKey("ERROR") && crystal > 0)
			{
				a.crystal -= crystal;
				answer["CRYSTAL"] = a.crystal;
			}
			return answer;
		}

		/// <summary>
		/// The result of the started stage (a quick battle sends no win and is won): a win grants the stage's
		/// silver, exp and rewards and moves the run on; the last stage clears the dungeon (today's bit, and
		/// the frontier moves to the next dungeon) and ends the run. DUNGEON_REWARD_RESULT lists the rewards.
		/// </summary>
		[Target("userDungeonResult")]
		Dictionary<string, object> UserDungeonResult(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			DungeonInfo(a);
			int id = r.Int("dungeonId"), stage = r.Int("dungeonStage");
			Dictionary<string, string> row = DungeonStage(id, stage);
			if (row == null || a.battleBase != id * 100 + stage)
			{
				return Error(ErrNoBattle);
			}
			bool win = !r.form.ContainsKey("win") || r.Int("win") == 1;
			bool frontier = a.dungeonProgress == id * 100 + stage;
			List<int[]> rewards = Enumerable.Range(1, 4).Select(i => new[] { Cell(row, "reward" + i + "_type"), Cell(row, "reward" + i + "_value"), 1 }).ToList();
			rewards.Add(new[] { 1, Cell(row, "reward_money"), 1 });
			// The frontier's last stage won clears the dungeon the first time (the frontier moves past it, so
			// once): DungeonFirstReward of the month's set, as the stage screen shows it, is paid with the stage's.
			Dictionary<string, string> first = win && frontier && DungeonStage(id, stage + 1) == null ? DungeonFirstReward(id) : null;
			if (first != null)
			{
				rewards.Add(new[] { Cell(first, "first_reward_type"), Cell(first, "first_reward_value"), 1 });
			}
			Dictionary<string, object> answer = BattleResult(a, Cell(row, "reward_exp"), rewards, win);
			if (first != null)
			{
				answer["CLEAR_DUNGEON_REWARD_TYPE"] = Cell(first, "first_reward_type");
				answer["CLEAR_DUNGEON_REWARD_VALUE"] = Cell(first, "first_reward_value");
			}
			bool clear = false;
			if (win)
			{
				Hunt(a, row);
				CountQuest(a, QuestDungeon, answer);
				clear = DungeonStage(id, stage + 1) == null;
				if (clear)
				{
					a.todayClearDungeon |= 1 << (id - 1);
					a.dungeonClears++;
					a.dungeonLastClear = DateTime.Now;
					answer["COOLTIME_COUNT"] = a.dungeonClears;
					answer["LAST_DATE"] = Time(a.dungeonLastClear);
					if (frontier)
					{
						a.dungeonProgress = (id + 1) * 100;
					}
					else
					{
						a.clrDungeonProgress = 0;
					}
				}
				else if (frontier)
				{
					a.dungeonProgress++;
				}
				else
				{
					a.clrDungeonProgress++;
				}
			}
			answer[frontier ? "DUNGEON_PROGRESS" : "CLR_DUNGEON_PROGRESS"] = frontier ? a.dungeonProgress : a.clrDungeonProgress;
			answer["TODAY_CLEAR_DUNGEON"] = a.todayClearDungeon;
			answer["CLEAR_DUNGEON"] = clear;
			answer["TRYCLEAR"] = clear;
			answer["DUNGEON_REWARD_RESULT"] = new Dictionary<string, object>
			{
				{ "DUNGEON_REWARD", win ? rewards.Where(x => x[0] > 0 && x[1] > 0).Select(x => (object)new Dictionary<string, object> { { "TYPE", x[0] }, { "VALUE", x[1] } }).ToList() : new List<object>() },
			};
			return answer;
		}

		/// <summary>The battle mark of a tower level (the started battle is its level plus this).</summary>
		const int TowerBattle = 900000;
		/// <summary>Crystals of a tower ticket reset, balance infinity_tower_reset_crystal as the client shows it (the VIP row's reward_InfinityTower_reset counts the resets a day).</summary>
		int TowerResetCrystal => data.Balance("infinity_tower_reset_crystal");
		/// <summary>ERROR: no reset left today at the account's VIP level.</summary>
		public const int ErrNoReset = 504;

		/// <summary>The tower's daily tickets (infinityTowerInfo.ticketCountPerDay of the game's asset).</summary>
		const int TowerTicketsPerDay = 3;

		Dictionary<string, string> TowerLevel(int level)
		{
			return data.Table("InfinityTowerInfo.txt").FirstOrDefault(row => Cell(row, "level") == level);
		}

		/// <summary>Today's tower battles (they start over each day).</summary>
		static int TowerUsed(Account a)
		{
			if (a.towerDay != DateTime.Today)
			{
				a.towerDay = DateTime.Today;
				a.towerUsed = 0;
				a.towerResets = 0;
			}
			return a.towerUsed;
		}

		/// <summary>
		/// The account's clear level and battles today, and per level (from 0, the tower as a whole) the
		/// players who cleared it with the lowest and mean team power of their clears.
		/// </summary>
		[Target("infinityTower/stats")]
		Dictionary<string, object> InfinityTowerStats(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<object> stats = new List<object>();
			foreach (Dictionary<string, string> row in data.Table("InfinityTowerInfo.txt"))
			{
				int level = Cell(row, "level");
				List<Account> clear = accounts.Values.Where(o => level == 0 ? o.towerClearLevel > 0 : o.towerClearPower.ContainsKey(level)).ToList();
				Account min = clear.OrderBy(o => level == 0 ? 0 : o.towerClearPower[level]).FirstOrDefault();
				stats.Add(new Dictionary<string, object>
				{
					{ "CLEAR_USER_COUNT", clear.Count },
					{ "TEAM_POWER_MIN", min == null || level == 0 ? 0 : min.towerClearPower[level] },
					{ "TEAM_POWER_AVG", clear.Count == 0 || level == 0 ? 0 : (int)clear.Average(o => o.towerClearPower[level]) },
					{ "TEAM_POWER_MIN_NAME", min == null || level == 0 ? string.Empty : min.name },
				});
			}
			return new Dictionary<string, object>
			{
				{ "CLEAR_LEVEL", r.account.towerClearLevel }, { "INFINITY_TOWER_TODAY_BATTLE_COUNT", TowerUsed(r.account) }, { "STATS", stats },
			};
		}

		/// <summary>Spends a daily ticket on a level open to the account (cleared, or the next one) and starts its battle.</summary>
		[Target("infinityTower/enter")]
		Dictionary<string, object> InfinityTowerEnter(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int level = r.Int("level");
			if (level < 1 || TowerLevel(level) == null || level > a.towerClearLevel + 1)
			{
				return Error(ErrBaseLocked);
			}
			if (TowerUsed(a) >= TowerTicketsPerDay)
			{
				return Error(ErrNoReset);
			}
			a.towerUsed++;
			a.battleBase = TowerBattle + level;
			return new Dictionary<string, object> { { "INFINITY_TOWER_TODAY_BATTLE_COUNT", a.towerUsed } };
		}

		/// <summary>
		/// The result of a tower level: a win grants the level's reward (and its first-clear reward the first
		/// time), and a first clear raises the clear level and keeps the team power for the stats.
		/// </summary>
		[Target("infinityTower/clear")]
		Dictionary<string, object> InfinityTowerClear(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			// The form names no level: it is the one entered.
			int level = a.battleBase - TowerBattle;
			Dictionary<string, string> row = a.battleBase > TowerBattle ? TowerLevel(level) : null;
			if (row == null)
			{
				return Error(ErrNoBattle);
			}
			bool win = r.Int("win") == 1;
			List<int[]> rewards = new List<int[]> { new[] { Cell(row, "reward1_type"), Cell(row, "reward1_value"), Cell(row, "reward1_count") } };
			if (win && level > a.towerClearLevel)
			{
				rewards.Add(new[] { Cell(row, "first_reward1_type"), Cell(row, "first_reward1_value"), Cell(row, "first_reward1_count") });
				a.towerClearLevel = level;
				a.towerClearPower[level] = r.Int("myteampower");
			}
			Dictionary<string, object> answer = BattleResult(a, 0, rewards, win);
			// A win brings an adventurer: the other player whose first team is nearest the account's in power.
			Account o = win ? accounts.Values.Where(x => x != a && Team(x, x.activeUnit)[0] != null)
				.OrderBy(x => Math.Abs(TeamPower(x, x.activeUnit) - TeamPower(a, a.activeUnit))).ThenBy(x => x.gsn).FirstOrDefault() : null;
			a.towerAdventurer = o == null ? 0 : o.gsn;
			a.towerAdventurerLevel = level;
			if (o != null)
			{
				answer["ADVENTURER"] = new Dictionary<string, object>
				{
					{ "GSN", o.gsn }, { "NAME", o.name }, { "EXP", o.exp }, { "TEAM_POWER", TeamPower(o, o.activeUnit) },
					{ "LEADER_INFO", CharacterInfo(Team(o, o.activeUnit)[0]) },
				};
			}
			return answer;
		}

		/// <summary>The battle mark of an adventurer battle (its tower level plus this).</summary>
		const int TowerAdventurerBattle = 950000;
		/// <summary>Honor a won adventurer battle earns per tower level (no table names it).</summary>
		public const int TowerAdventurerHonor = 10;

		/// <summary>Takes up the adventurer offered after the last tower win: its first team (CHARACTERS, SLOTINFO serials) to fight, no ticket spent.</summary>
		[Target("infinityTower/enterAdventurer")]
		Dictionary<string, object> InfinityTowerEnterAdventurer(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			Account o;
			if (!accounts.TryGetValue(a.towerAdventurer, out o))
			{
				return Error(ErrNoBattle);
			}
			a.battleBase = TowerAdventurerBattle + a.towerAdventurerLevel;
			a.towerAdventurer = 0;
			return new Dictionary<string, object>
			{
				{ "CHARACTERS", Team(o, o.activeUnit).Where(c => c != null).Select(c => (object)CharacterInfo(c)).ToList() },
				{ "SLOTINFO", o.slots[o.activeUnit].Cast<object>().ToList() },
			};
		}

		/// <summary>The result of an adventurer battle: a win earns TowerAdventurerHonor honor a tower level (DELTA_HONOR).</summary>
		[Target("infinityTower/clearAdventurer")]
		Dictionary<string, object> InfinityTowerClearAdventurer(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			if (a.battleBase <= TowerAdventurerBattle)
			{
				return Error(ErrNoBattle);
			}
			bool win = r.Int("win") == 1;
			int honor = win ? (a.battleBase - TowerAdventurerBattle) * TowerAdventurerHonor : 0;
			a.honor += honor;
			Dictionary<string, object> answer = BattleResult(a, 0, new int[0][], win);
			answer["DELTA_HONOR"] = honor;
			return answer;
		}

		/// <summary>Buys back today's tickets for TowerResetCrystal crystals, as many times a day as the VIP row's reward_InfinityTower_reset.</summary>
		[Target("infinityTower/resetTicket")]
		Dictionary<string, object> InfinityTowerResetTicket(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			TowerUsed(a);
			if (a.towerResets >= Cell(VipRow(a), "reward_InfinityTower_reset"))
			{
				return Error(ErrNoReset);
			}
			if (a.crystal < TowerResetCrystal)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= TowerResetCrystal;
			a.towerResets++;
			a.towerUsed = 0;
			return new Dictionary<string, object> { { "INFINITY_TOWER_TODAY_BATTLE_COUNT", a.towerUsed }, { "CRYSTAL", a.crystal } };
		}

		/// <summary>Entries of the limited bases left today.</summary>
		[Target("getPveEnterLimitInfo")]
		Dictionary<string, object> GetPveEnterLimitInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (r.account.pveEnterDay != DateTime.Today)
			{
				r.account.pveEnterDay = DateTime.Today;
				r.account.pveEnterCount = 0;
			}
			return new Dictionary<string, object> { { "REMAIN_COUNT", Math.Max(0, PveEnterLimit - r.account.pveEnterCount) } };
		}

		/// <summary>Buys back today's entries of the limited bases for pve_enter_limit_charge_crystal crystals.</summary>
		[Target("chargePveEnterLimitCount")]
		Dictionary<string, object> ChargePveEnterLimitCount(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int cost = data.Balance("pve_enter_limit_charge_crystal");
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.pveEnterCount = 0;
			a.pveEnterDay = DateTime.Today;
			return new Dictionary<string, object> { { "CRYSTAL", a.crystal } };
		}

		/// <summary>Resets the week's weekly-region battles for crystals.</summary>
		[Target("rewardPveWeeklyResetByCrystal")]
		Dictionary<string, object> RewardPveWeeklyResetByCrystal(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int cost = WeekPveResetCrystal;
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.weekPveCount = 0;
			return new Dictionary<string, object> { { "CRYSTAL", a.crystal }, { "WEEK_PVE_COUNT", a.weekPveCount } };
		}
	}
}
