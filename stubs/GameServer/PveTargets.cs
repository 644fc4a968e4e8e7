// Stands in for the game's server: the targets of the PvE world map and its battles (start, result,
// give-up, revival), the ancient war zone dungeons, the event dungeons, the infinity tower and the maze.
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
		/// <summary>Battles played on the weekly regions since the last reset.</summary>
		public int weekPveCount;
		/// <summary>Entries of the limited bases today, and the day they count for.</summary>
		public int pveEnterCount;
		public DateTime pveEnterDay;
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

		/// <summary>Spends the AP of a battle and marks it started; the friend helper the form names is lent.</summary>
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
			a.battleSrl++;
			long friend = r.Long("friendGsn");
			bool lent = friend != 0 && a.friends.ContainsKey(friend);
			Dictionary<string, object> answer = new Dictionary<string, object> { { "USER_AP_INFO", ApInfo(a) }, { "RENTAL_SUCCESS", lent } };
			if (lent)
			{
				answer["RENTAL_FRIEND_GSN"] = friend;
				answer["RENTAL_TIME"] = Time(DateTime.Now);
				a.stone += data.Balance("friend_lend_summonstone");
			}
			return answer;
		}

		/// <summary>
		/// The result of a started battle: a win credits user exp and each team hero's exp (ten a spent AP),
		/// grants the rewards (silver into SILVER, the others as RANDOM_REWARD) and keeps the best score and
		/// grade; a loss only ends the battle.
		/// </summary>
		Dictionary<string, object> BattleResult(Account a, int ap, IEnumerable<int[]> rewards, bool win)
		{
			a.battleBase = 0;
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (win)
			{
				int gain = ap * 10;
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
				return Error(ErrNoBattle);
			}
			bool win = r.Int("win") == 1;
			if (win)
			{
				int[] had;
				a.pveClears[baseId] = a.pveClears.TryGetValue(baseId, out had)
					? new[] { had[0], Math.Max(had[1], r.Int("score")), Math.Max(had[2], r.Int("resultgrade")) }
					: new[] { Cell(pveBase, "pve_region_id"), r.Int("score"), r.Int("resultgrade") };
			}
			IEnumerable<int[]> rewards = new[] { "display_reward", "display_reward1", "display_reward2", "display_reward3" }
				.Select(k => new[] { Cell(pveBase, k + "_type"), Cell(pveBase, k + "_value"), 1 });
			return BattleResult(a, Cell(pveBase, "ap"), rewards, win);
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
