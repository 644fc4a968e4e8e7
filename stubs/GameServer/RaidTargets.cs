// Stands in for the game's server: the boss raid. One raid a day (00:00 to 23:59:59) against a boss of
// GiantBossInfo, its hp shared by every account; each account's damage on a raid is kept in its records, so
// the boss's hp, the ranking, the slayer and the end rewards are all computed from the accounts.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	/// <summary>One account's part in one raid.</summary>
	public class RaidRecord
	{
		public int srl;
		public int best;
		public int accum;
		public bool slayer;
		public bool rewarded;
	}

	public partial class Account
	{
		/// <summary>Raid tickets (refilled to the VIP level's reward_bossbattle_count each day), their day, the raid fought now (0 none), the records.</summary>
		public int raidAp = -1;
		public DateTime raidApDay;
		public int raidFight;
		public List<RaidRecord> raids = new List<RaidRecord>();
	}

	public partial class GameServer
	{
		public const int ErrRaidNoBoss = 891, ErrRaidNoAp = 892, ErrRaidApLeft = 893, ErrRaidNoReward = 894;

		/// <summary>The raid's end rewards: name, condition type (0 rank percent, 1 rank, 2 boss died, 3 slayer, 4 best accumulated), min, max, gift type, value.</summary>
		static readonly object[][] raidRewards =
		{
			new object[] { "Top 3", 1, 1, 3, 2, 30 },
			new object[] { "Everyone", 0, 0, 100, 1, 2000 },
			new object[] { "Boss down", 2, 0, 0, 1, 1000 },
			new object[] { "Slayer", 3, 0, 0, 2, 20 },
			new object[] { "Top damage", 4, 0, 0, 2, 20 },
		};

		static readonly DateTime raidEpoch = new DateTime(2026, 1, 1);

		/// <summary>Today's raid serial (1 on the first day).</summary>
		static int RaidSrl()
		{
			return (DateTime.Today - raidEpoch).Days + 1;
		}

		/// <summary>The boss of a raid, taken from GiantBossInfo in turn.</summary>
		Dictionary<string, string> RaidBoss(int srl)
		{
			List<Dictionary<string, string>> t = data.Table("GiantBossInfo.txt");
			return t.Count == 0 ? null : t[srl % t.Count];
		}

		RaidRecord Record(Account a, int srl)
		{
			return a.raids.FirstOrDefault(x => x.srl == srl);
		}

		/// <summary>The records of a raid, best damage first.</summary>
		List<KeyValuePair<Account, RaidRecord>> RaidRanking(int srl)
		{
			return accounts.Values.Select(a => new KeyValuePair<Account, RaidRecord>(a, Record(a, srl))).Where(p => p.Value != null && p.Value.accum > 0)
				.OrderByDescending(p => p.Value.best).ThenBy(p => p.Key.gsn).ToList();
		}

		int RaidHp(int srl)
		{
			Dictionary<string, string> boss = RaidBoss(srl);
			return boss == null ? 0 : Math.Max(0, int.Parse(boss["hp"]) - RaidRanking(srl).Sum(p => p.Value.accum));
		}

		/// <summary>BOSS_RAID_INFO of a raid, as UserDB.LoadBossRaidInfo (and the previous raid's popup) reads it.</summary>
		Dictionary<string, object> RaidInfo(int srl)
		{
			Dictionary<string, string> boss = RaidBoss(srl);
			List<KeyValuePair<Account, RaidRecord>> rank = RaidRanking(srl);
			KeyValuePair<Account, RaidRecord> slayer = rank.FirstOrDefault(p => p.Value.slayer);
			KeyValuePair<Account, RaidRecord> accum = rank.OrderByDescending(p => p.Value.accum).FirstOrDefault();
			return new Dictionary<string, object>
			{
				{ "BOSS_ID", boss == null ? -1 : int.Parse(boss["giant_boss_srl"]) }, { "BOSS_MAX_HP", boss == null ? 0 : int.Parse(boss["hp"]) },
				{ "BOSS_HP", RaidHp(srl) }, { "RAID_SRL", boss == null ? -1 : srl }, { "RAID_USER_COUNT", rank.Count },
				{ "BOSS_SLAYER", slayer.Key == null ? 0 : slayer.Key.gsn }, { "ACCUM_DMG_DEALER", accum.Key == null ? 0 : accum.Key.gsn },
				{ "BEST_DAMAGE_DEALER", rank.Count == 0 ? 0 : rank[0].Key.gsn }, { "END_DATE", Time(raidEpoch.AddDays(srl).AddSeconds(-1)) },
			};
		}

		/// <summary>The raid tickets, refilled on a new day.</summary>
		int RaidAp(Account a)
		{
			if (a.raidApDay != DateTime.Today)
			{
				a.raidApDay = DateTime.Today;
				a.raidAp = Cell(VipRow(a), "reward_bossbattle_count");
			}
			return a.raidAp;
		}

		/// <summary>An earlier raid the account took part in and whose end reward it has not taken, or null.</summary>
		RaidRecord UnrewardedRaid(Account a)
		{
			return a.raids.Where(x => x.srl < RaidSrl() && !x.rewarded && x.accum > 0).OrderBy(x => x.srl).FirstOrDefault();
		}

		/// <summary>BOSS_RAID_USER_INFO: the unrewarded earlier raid while there is one (its end popup shows it), else today's.</summary>
		Dictionary<string, object> RaidUserInfo(Account a)
		{
			RaidRecord rec = UnrewardedRaid(a) ?? Record(a, RaidSrl());
			int srl = rec == null ? RaidSrl() : rec.srl;
			int rank = rec == null ? 0 : RaidRanking(srl).FindIndex(p => p.Key == a) + 1;
			return new Dictionary<string, object>
			{
				{ "RAID_SRL", srl }, { "RAID_AP", RaidAp(a) }, { "BEST_DAMAGE", rec == null ? 0 : rec.best },
				{ "ACCUM_DAMAGE", rec == null ? 0 : rec.accum }, { "RANK", rank },
			};
		}

		/// <summary>The rewards a record earned, as the end popup reads them (CONDITION_TYPE, TYPE, VALUE, COUNT; TITLE for first place).</summary>
		List<object> RaidRewardsEarned(Account a, RaidRecord rec)
		{
			List<KeyValuePair<Account, RaidRecord>> rank = RaidRanking(rec.srl);
			int place = rank.FindIndex(p => p.Key == a) + 1;
			int percent = (int)Math.Round(place * 100.0 / rank.Count);
			bool topAccum = rank.OrderByDescending(p => p.Value.accum).First().Key == a;
			List<object> list = new List<object>();
			foreach (object[] w in raidRewards)
			{
				int cond = (int)w[1];
				bool earned = cond == 0 ? percent >= (int)w[2] && percent <= (int)w[3]
					: cond == 1 ? place >= (int)w[2] && place <= (int)w[3]
					: cond == 2 ? RaidHp(rec.srl) <= 0
					: cond == 3 ? rec.slayer : topAccum;
				if (earned)
				{
					list.Add(new Dictionary<string, object> { { "CONDITION_TYPE", cond }, { "TYPE", w[4] }, { "VALUE", w[5] }, { "COUNT", 1 } });
				}
			}
			if (place == 1)
			{
				list.Add(new Dictionary<string, object> { { "TITLE", 1 } });
			}
			return list;
		}

		List<object> RankList(List<KeyValuePair<Account, RaidRecord>> rank)
		{
			return rank.Select(p => (object)new Dictionary<string, object>
			{
				{ "GSN", p.Key.gsn }, { "NAME", p.Key.name }, { "EXP", p.Key.exp }, { "BEST_DAMAGE", p.Value.best },
			}).ToList();
		}

		/// <summary>The raid screen: today's raid, its schedule, the account's part, the top three, the reward table and an earlier raid's end.</summary>
		[Target("getRaidBossInfo")]
		Dictionary<string, object> GetRaidBossInfo(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int srl = RaidSrl();
			Dictionary<string, object> info = RaidInfo(srl);
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "BOSS_RAID_INFO", info },
				{ "BOSS_RAID_SCHEDULE", new Dictionary<string, object>
					{
						{ "TYPE", RaidBoss(srl) == null ? 0 : 1 }, { "TIME1_START", Time(DateTime.Today) }, { "TIME1_END", Time(DateTime.Today.AddDays(1).AddSeconds(-1)) },
						{ "TIME2_START", null }, { "TIME2_END", null }, { "TIME3_START", null }, { "TIME3_END", null },
						{ "TIME4_START", null }, { "TIME4_END", null }, { "TIME5_START", null }, { "TIME5_END", null },
					}
				},
				{ "BOSS_RAID_USER_INFO", RaidUserInfo(a) },
				{ "RANK_LIST", RankList(RaidRanking(srl).Take(3).ToList()) },
				{ "CURRENT_REWARDLIST", raidRewards.Select((w, i) => (object)new Dictionary<string, object>
					{
						{ "REWARD_BATCH_ID", i + 1 }, { "NAME", w[0] }, { "BOSS_ID", info["BOSS_ID"] }, { "CONDITION_TYPE", w[1] },
						{ "CONDITION_VALUE_MIN", w[2] }, { "CONDITION_VALUE_MAX", w[3] },
						{ "REWARD_TYPE_0", w[4] }, { "REWARD_VALUE_0", w[5] }, { "REWARD_COUNT_0", 1 },
						{ "REWARD_TYPE_1", -1 }, { "REWARD_VALUE_1", 0 }, { "REWARD_COUNT_1", 0 },
						{ "REWARD_TYPE_2", -1 }, { "REWARD_VALUE_2", 0 }, { "REWARD_COUNT_2", 0 },
					}).ToList()
				},
			};
			RaidRecord pre = UnrewardedRaid(a);
			if (pre != null)
			{
				Dictionary<string, object> preInfo = RaidInfo(pre.srl);
				preInfo["REWARDLIST"] = RaidRewardsEarned(a, pre);
				answer["PRE_BOSS_RAID_INFO"] = preInfo;
			}
			return answer;
		}

		/// <summary>Starts a fight with today's boss: it must be alive, and it takes a raid ticket.</summary>
		[Target("startRaidBoss")]
		Dictionary<string, object> StartRaidBoss(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int srl = RaidSrl();
			if (RaidBoss(srl) == null || RaidHp(srl) <= 0)
			{
				return Error(ErrRaidNoBoss);
			}
			if (RaidAp(a) <= 0)
			{
				return Error(ErrRaidNoAp);
			}
			a.raidAp--;
			a.raidFight = srl;
			a.battleSrl = r.Long("battleSRL");
			return new Dictionary<string, object> { { "BOSS_RAID_INFO", RaidInfo(srl) } };
		}

		/// <summary>Buys the day's raid tickets again for raidboss_count_crystal crystals, once they are used up.</summary>
		[Target("recoveryBossRaidAP")]
		Dictionary<string, object> RecoveryBossRaidAp(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int cost = data.Balance("raidboss_count_crystal");
			if (RaidAp(a) > 0)
			{
				return Error(ErrRaidApLeft);
			}
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.raidAp = Cell(VipRow(a), "reward_bossbattle_count");
			return new Dictionary<string, object> { { "RAID_AP", a.raidAp }, { "COST_CRYSTAL", cost } };
		}

		/// <summary>
		/// Ends the fight started: the damage (no more than the boss has left) counts to the account's best and
		/// accumulated damage; the blow that takes the last hp makes it the slayer. A boss another player killed
		/// first answers OTHER_KILL, a raid whose day is over END_BOSS, and neither counts the damage.
		/// </summary>
		[Target("userRaidBossResult")]
		Dictionary<string, object> UserRaidBossResult(Request r)
		{
			Account a = r.account;
			if (a == null || a.raidFight == 0)
			{
				return Error(a == null ? ErrNoAccount : ErrNoBattle);
			}
			int srl = a.raidFight;
			a.raidFight = 0;
			RaidRecord rec = Record(a, srl);
			if (rec == null)
			{
				rec = new RaidRecord { srl = srl };
				a.raids.Add(rec);
			}
			int hp = RaidHp(srl);
			int damage = Math.Min(Math.Max(0, r.Int("totaldamage")), hp);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (srl != RaidSrl())
			{
				answer["END_BOSS"] = 1;
				damage = 0;
			}
			else if (hp <= 0)
			{
				answer["OTHER_KILL"] = 1;
			}
			rec.accum += damage;
			rec.best = Math.Max(rec.best, damage);
			rec.slayer |= damage > 0 && damage == hp;
			a.raids.RemoveAll(x => x.srl < srl - 7);
			answer["SCORE"] = damage;
			answer["BEST_DAMAGE"] = rec.best;
			answer["BOSS_RAID_INFO"] = RaidInfo(srl);
			return answer;
		}

		/// <summary>Today's ranking, ten a page.</summary>
		[Target("getRaidBossRankPerPage")]
		Dictionary<string, object> GetRaidBossRankPerPage(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<KeyValuePair<Account, RaidRecord>> rank = RaidRanking(RaidSrl());
			int page = Math.Max(0, r.Int("rankpage"));
			return new Dictionary<string, object>
			{
				{ "TOTAL_COUNT", rank.Count }, { "START_RANK", page * RankPage }, { "RANK_LIST", RankList(rank.Skip(page * RankPage).Take(RankPage).ToList()) },
			};
		}

		/// <summary>Takes the end rewards of the earlier raid the screen showed: they go to the gift box.</summary>
		[Target("getBossRaidEndReward")]
		Dictionary<string, object> GetBossRaidEndReward(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			RaidRecord pre = UnrewardedRaid(a);
			if (pre == null)
			{
				return Error(ErrRaidNoReward);
			}
			foreach (Dictionary<string, object> w in RaidRewardsEarned(a, pre).Cast<Dictionary<string, object>>().Where(w => w.ContainsKey("TYPE")))
			{
				a.AddGift((int)w["TYPE"], (int)w["VALUE"], 1, "Boss raid reward", "Boss raid");
			}
			pre.rewarded = true;
			return new Dictionary<string, object> { { "BOSS_RAID_USER_INFO", RaidUserInfo(a) } };
		}

		/// <summary>An earlier raid's record: its boss, day, top five, slayer and top accumulated damage (RECORD is JSON text).</summary>
		[Target("getBossRaidRecord")]
		Dictionary<string, object> GetBossRaidRecord(Request r)
		{
			int srl = r.Int("raid_srl");
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (srl < 1 || srl >= RaidSrl())
			{
				return Error(ErrRaidNoBoss);
			}
			List<KeyValuePair<Account, RaidRecord>> rank = RaidRanking(srl);
			Func<KeyValuePair<Account, RaidRecord>, int, Dictionary<string, object>> entry = (p, dmg) => new Dictionary<string, object>
			{
				{ "GSN", p.Key.gsn }, { "NAME", p.Key.name }, { "EXP", p.Key.exp }, { "DAMAGE", dmg },
			};
			Dictionary<string, object> record = new Dictionary<string, object> { { "BEST_DAMAGE", rank.Take(5).Select(p => entry(p, p.Value.best)).ToList() } };
			KeyValuePair<Account, RaidRecord> slayer = rank.FirstOrDefault(p => p.Value.slayer);
			if (slayer.Key != null)
			{
				record["SLYAER"] = entry(slayer, slayer.Value.accum);
			}
			if (rank.Count > 0)
			{
				KeyValuePair<Account, RaidRecord> top = rank.OrderByDescending(p => p.Value.accum).First();
				record["ACCUM_DAMAGE"] = entry(top, top.Value.accum);
			}
			return new Dictionary<string, object>
			{
				{ "BOSS_ID", RaidInfo(srl)["BOSS_ID"] }, { "CREATE_DATE", Time(raidEpoch.AddDays(srl - 1)) }, { "RECORD", JsonSerializer.Serialize(record) },
			};
		}
	}
}
