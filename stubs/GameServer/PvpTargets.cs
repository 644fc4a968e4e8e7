// Stands in for the game's server: the arena (record, opponents, the server-simulated fight, ranking,
// battle log, cool time), the PvP war (bases, tax, towers, mercenary, shield, explore, fights, base map),
// the friend battle and the friend actions (summon stone gift, like, delete), the team-power ranking and a
// player's units as others see them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	/// <summary>One arena fight as the battle log shows it, kept by both sides.</summary>
	public class ArenaFight
	{
		public long oppGsn;
		public bool isAttacker;
		public bool isWin;
		public int beforeRank;
		public int afterRank;
		public DateTime date;
	}

	/// <summary>One PvP war fight as the record list shows it (kept by the defender).</summary>
	public class PvpRecord
	{
		public int id;
		public long oppGsn;
		public bool oppWin;
		public int lostSilver;
		public DateTime date;
		/// <summary>The attacker's team power at the attack.</summary>
		public int oppPower;
	}

	public partial class Account
	{
		/// <summary>PvP war: whether the record is made, land (wins climb it), grade, attack AP and its clock, shield.</summary>
		public bool pvpWar;
		public int pvpLand;
		public int pvpGrade = 1;
		public int pvpAttackAp;
		public DateTime pvpApUpdated;
		public DateTime pvpProtect;
		public int pvpShieldCount;
		public DateTime pvpShieldDay;
		public int pvpAttackWin, pvpAttackLost, pvpDefenseWin, pvpDefenseLost, pvpStreak;
		/// <summary>The opponent of the war fight started and not yet reported (0 none), and the server's result of an auto fight.</summary>
		public long pvpOpp;
		public bool pvpAutoWin;
		public List<PvpRecord> pvpRecords = new List<PvpRecord>();
		/// <summary>The base: tax storage level, its silver and clock, mercenary level, towers (-1 unbuilt), base map.</summary>
		public int taxLevel;
		public int taxSilver;
		public DateTime taxUpdated = DateTime.Now;
		public int mercenary = -1;
		public int[] towerLevel = { -1, -1, -1, -1, -1, -1 };
		public int[] towerDurability = new int[6];
		/// <summary>The towers' recovery clock (pvp_building_durability_recovery a full hour).</summary>
		public DateTime towerUpdated = DateTime.Now;
		public int baseMap;

		/// <summary>Arena rank (1 best), 0 before the arena record is made.</summary>
		public int arenaRank;
		public int arenaPrevRank;
		public int arenaMaxRank;
		public DateTime arenaMaxRankTime;
		public DateTime arenaLastBattle;
		public DateTime arenaRewardTime;
		/// <summary>The rank of a reward paid at the payout hour that the arena has not shown yet (0 none).</summary>
		public int arenaRewardRank;
		public int arenaIgnoreCoolTime;
		public int arenaTodayCount;
		public DateTime arenaDay;
		public List<ArenaFight> arenaFights = new List<ArenaFight>();
		public int visitorCount;
		public int likeCount;
		/// <summary>Friend gsn -> when this account last sent a summon stone / liked / fought them (and won).</summary>
		public Dictionary<long, DateTime> stoneSent = new Dictionary<long, DateTime>();
		public Dictionary<long, DateTime> liked = new Dictionary<long, DateTime>();
		public Dictionary<long, DateTime> friendMatchDate = new Dictionary<long, DateTime>();
		public Dictionary<long, bool> friendMatchWin = new Dictionary<long, bool>();
		/// <summary>The friend of the friend battle started and not yet reported, 0 for none.</summary>
		public long friendBattleOpp;
	}

	public partial class GameServer
	{
		/// <summary>ERRORs of the arena: no arena record or opponent; today's fights used up; the cool time still runs.</summary>
		public const int ErrArenaNoRecord = 861, ErrArenaCount = 862, ErrArenaCoolTime = 863;
		/// <summary>Turns of a simulated fight before it is judged by the HP left.</summary>
		const int FightTurns = 30;
		/// <summary>Rows of a ranking page (the team-power ranking's Ranking.Next counts 10 a page, and shows 10 pages at most).</summary>
		const int RankPage = 10;
		/// <summary>Battle log entries kept (arena and war).</summary>
		const int ArenaLogSize = 20;
		/// <summary>ERRORs of the friend actions: not a friend; already done today.</summary>
		public const int ErrNotFriend = 881, ErrFriendToday = 882;
		/// <summary>Durability a lost defence takes from each built tower.</summary>
		const int TowerWear = 50;
		/// <summary>ERRORs of the war: no opponent to find or fight; no attack AP; today's shields used; max level or level too low; nothing to collect.</summary>
		public const int ErrPvpNoOpp = 871, ErrPvpNoAttackAp = 872, ErrPvpShield = 873, ErrPvpLevel = 874, ErrPvpTax = 875;

		/// <summary>Base hp, power and defence of a hero, from CharacterInfo.</summary>
		int[] HeroStats(Character c)
		{
			Dictionary<string, string> row = data.Table("CharacterInfo.txt").FirstOrDefault(x => Cell(x, "character_id") == c.id);
			return row == null ? new[] { 1, 0, 0 } : new[] { Math.Max(1, Cell(row, "hp")), Cell(row, "power"), Cell(row, "defence") };
		}

		/// <summary>The heroes of a team, slot by slot (null for an empty slot).</summary>
		static Character[] Team(Account a, int unit)
		{
			return a.slots[Math.Max(0, Math.Min(2, unit))].Select(s => a.characters.FirstOrDefault(c => c.srl == s)).ToArray();
		}

		/// <summary>
		/// Power of a team as the client's CharacterHelper.GetTeamAndSkillPower counts it: each hero's unit power
		/// (hp x (power + defence) x 0.00015, at its level and strength, with its weapons), its skills' power and
		/// 20 x strength^1.5; a tenth of the sum, rounded.
		/// </summary>
		int TeamPower(Account a, int unit)
		{
			int sum = 0;
			foreach (Character c in Team(a, unit).Where(c => c != null))
			{
				Dictionary<string, string> hero = HeroRow(c.id);
				if (hero == null)
				{
					continue;
				}
				// The level its exp reaches (CharacterExp of its class grade; a level the table lacks needs 100).
				int grade = Cell(hero, "class_grade"), level = Cell(hero, "max_level");
				while (level > 1 && c.exp < (Row("CharacterExp.txt", "level", level) is Dictionary<string, string> e ? Cell(e, "grade_" + grade) : 100))
				{
					level--;
				}
				Dictionary<string, string> cls = Row("CharacterClassInfo.txt", "class_key", hero["class_key_prefix"] + c.strengthGrade);
				int[] weapon = WeaponStats(c, hero);
				int[] stat = new[] { "hp", "power", "defence" }.Select((k, i) => weapon[i] + Cell(hero, k)
					+ (int)(Real(hero, "growth_factor_" + k) * (float)Math.Pow(level - 1, 1.3f) + Cell(cls, "strength_bonus_" + k))).ToArray();
				int skill = Row("LeaderSkillInfo.txt", "leader_skill_id", Cell(hero, "leader_skill_id")) is Dictionary<string, string> leader
					? (int)(float)Math.Pow(Cell(leader, "leader_skill_grade"), 1.3f) * c.leaderSkillLv * 20 : 0;
				int[] skills = { Cell(hero, "character_skill_id"), c.addedSkillId[0], c.addedSkillId[1], c.addedSkillId[2] };
				int[] levels = { c.characterSkillLv, c.addedSkillLv[0], c.addedSkillLv[1], c.addedSkillLv[2] };
				for (int i = 0; i < 4; i++)
				{
					skill += skills[i] > 0 ? (int)(float)Math.Pow(Cell(Row("SkillInfo.txt", "skill_id", skills[i]), "skill_grade"), 1.3f) * levels[i] * 20 : 0;
				}
				sum += (int)((int)(stat[0] * (stat[1] + stat[2]) * 0.00015f) + skill + (float)Math.Pow(c.strengthGrade, 1.5f) * 20);
			}
			return (int)(sum / 10f + 0.5f);
		}

		/// <summary>
		/// What a hero's weapons add to hp, power and defence (StatInfoItem.GetEquipedWeaponStat): the attack weapon
		/// to power, the defence weapon to defence, an hp accessory to hp, each its value + value_added x its
		/// strength; and the set the three make (WeaponSetInfo id "attack_defence_accessory") at their lowest strength.
		/// </summary>
		int[] WeaponStats(Character c, Dictionary<string, string> hero)
		{
			int[] add = new int[3];
			int[][] worn = Enumerable.Range(0, 3).Select(slot => c.equip.TryGetValue(slot, out int[] w) ? w : new[] { -1, 0 }).ToArray();
			for (int slot = 0; slot < 3; slot++)
			{
				Dictionary<string, string> w = WeaponRow(worn[slot][0]);
				if (w != null && (slot < 2 || Cell(w, "stat_type") == 0))
				{
					add[slot == 2 ? 0 : slot + 1] += Cell(w, "value") + (int)(Real(w, "value_added") * worn[slot][1]);
				}
			}
			Dictionary<string, string> set = Row("WeaponSetInfo.txt", "id", string.Join("_", worn.Select(w => w[0])));
			if (set != null && (Cell(set, "set_character_original_id") == 0 || Cell(set, "set_character_original_id") == Cell(hero, "character_original_id")))
			{
				int least = worn.Min(w => w[1]);
				add[0] += Cell(set, "hp") + Cell(set, "hp_add") * least;
				add[1] += Cell(set, "power") + Cell(set, "power_add") * least;
				add[2] += Cell(set, "defense") + Cell(set, "defense_add") * least;
			}
			return add;
		}

		static float Real(Dictionary<string, string> row, string column)
		{
			return row != null && row.TryGetValue(column, out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) ? f : 0f;
		}

		/// <summary>Today's fight count, started again each day.</summary>
		static int ArenaToday(Account a)
		{
			if (a.arenaDay != DateTime.Today)
			{
				a.arenaDay = DateTime.Today;
				a.arenaTodayCount = 0;
			}
			return a.arenaTodayCount;
		}

		Dictionary<string, object> ArenaInfo(Account a)
		{
			Character leader = Team(a, a.arenaDefenseUnit).FirstOrDefault(c => c != null) ?? Leader(a);
			return new Dictionary<string, object>
			{
				{ "GSN", a.gsn }, { "RANK", a.arenaRank }, { "LAST_BATTLE_TIME", Time(a.arenaLastBattle) }, { "IGNORE_COOL_TIME", a.arenaIgnoreCoolTime },
				{ "TODAY_BATTLE_COUNT", ArenaToday(a) }, { "PREV_RANK", a.arenaPrevRank }, { "MAX_RANK", a.arenaMaxRank },
				{ "MAX_RANK_TIME", Time(a.arenaMaxRankTime) }, { "DEFENSE_UNIT", a.arenaDefenseUnit }, { "LEADER_CID", leader == null ? 0 : leader.id },
				{ "POWER", TeamPower(a, a.arenaDefenseUnit) }, { "REWARD_RCV_TIME", Time(a.arenaRewardTime) },
			};
		}

		/// <summary>An arena player as the opponent list and the ranking show it.</summary>
		Dictionary<string, object> ArenaPlayer(Account o)
		{
			Dictionary<string, object> d = ArenaInfo(o);
			Character leader = Team(o, o.arenaDefenseUnit).FirstOrDefault(c => c != null) ?? Leader(o);
			d["NAME"] = o.name;
			d["EXP"] = o.exp;
			d["LEADER_CHARACTER"] = leader == null ? new Dictionary<string, object>() : CharacterInfo(leader);
			return d;
		}

		IEnumerable<Account> ArenaPlayers()
		{
			return accounts.Values.Where(o => o.arenaRank > 0);
		}

		/// <summary>Makes the arena record: the rank after the last one; its first rank reward is the next payout hour's.</summary>
		[Target("createArenaUserInfo")]
		Dictionary<string, object> CreateArenaUserInfo(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			if (a.arenaRank == 0)
			{
				a.arenaRank = ArenaPlayers().Count() + 1;
				a.arenaPrevRank = a.arenaMaxRank = a.arenaRank;
				a.arenaMaxRankTime = a.arenaRewardTime = DateTime.Now;
				a.arenaLastBattle = DateTime.Now.AddDays(-1);
			}
			return new Dictionary<string, object> { { "ARENA_INFO", ArenaInfo(a) } };
		}

		/// <summary>The hour the arena's rank rewards are paid, the one ArenaMainSceneInfoView counts down to.</summary>
		public const int ArenaRewardHour = 21;

		/// <summary>
		/// Pays the rank rewards of the last payout hour (ArenaRewardHour) not yet paid: each arena player's
		/// ArenaReward row goes to its gift box, to be shown at its next arena visit. Every request runs it
		/// first, so the ranks are those of the hour.
		/// </summary>
		void PayArenaRewards()
		{
			DateTime due = DateTime.Today.AddHours(ArenaRewardHour);
			due = DateTime.Now < due ? due.AddDays(-1) : due;
			foreach (Account a in ArenaPlayers().Where(x => x.arenaRewardTime < due))
			{
				Dictionary<string, string> row = data.Table("ArenaReward.txt").FirstOrDefault(x => Cell(x, "rank_value_min") <= a.arenaRank && (Cell(x, "rank_value_max") == -1 || a.arenaRank <= Cell(x, "rank_value_max")));
				for (int i = 0; row != null && i < 3; i++)
				{
					if (Cell(row, "reward_type_" + i) > 0)
					{
						a.AddGift(Cell(row, "reward_type_" + i), Cell(row, "reward_value_" + i), Math.Max(1, Cell(row, "reward_count_" + i)), "Arena rank reward", "Arena");
					}
				}
				a.arenaRewardRank = row == null ? 0 : a.arenaRank;
				a.arenaRewardTime = DateTime.Now;
			}
		}

		/// <summary>
		/// The arena record, and a rank reward paid since the last visit (REWARD_RCV, REWARD_RANK, PRE_REWARD_RANK:
		/// the rank of the reward before).
		/// </summary>
		[Target("enterArenaSceneInfo")]
		Dictionary<string, object> EnterArenaSceneInfo(Request r)
		{
			Account a = r.account;
			if (a == null || a.arenaRank == 0)
			{
				return Error(a == null ? ErrNoAccount : ErrArenaNoRecord);
			}
			Dictionary<string, object> answer = new Dictionary<string, object> { { "REWARD_RCV", a.arenaRewardRank > 0 } };
			if (a.arenaRewardRank > 0)
			{
				answer["REWARD_RANK"] = a.arenaRewardRank;
				answer["PRE_REWARD_RANK"] = a.arenaPrevRank;
				a.arenaPrevRank = a.arenaRewardRank;
				a.arenaRewardRank = 0;
			}
			answer["ARENA_INFO"] = ArenaInfo(a);
			return answer;
		}

		/// <summary>USER_LIST: the three players ranked just above the account.</summary>
		[Target("arenaExplore")]
		Dictionary<string, object> ArenaExplore(Request r)
		{
			Account a = r.account;
			if (a == null || a.arenaRank == 0)
			{
				return Error(a == null ? ErrNoAccount : ErrArenaNoRecord);
			}
			List<object> list = ArenaPlayers().Where(o => o.arenaRank < a.arenaRank).OrderByDescending(o => o.arenaRank).Take(3).Select(o => (object)ArenaPlayer(o)).ToList();
			return new Dictionary<string, object> { { "USER_LIST", list } };
		}

		/// <summary>
		/// Fights the opponent's defence team with the active team on the server: the log is replayed by
		/// AutoBattleScene. A win over a better-ranked player swaps the ranks. Refused once today's fights
		/// (arena_enter_count_default) are used, or while the cool time of the last fight runs.
		/// </summary>
		[Target("arenaPlay")]
		Dictionary<string, object> ArenaPlay(Request r)
		{
			Account a = r.account;
			Account o;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			if (a.arenaRank == 0 || !accounts.TryGetValue(r.Long("oppGsn"), out o) || o.arenaRank == 0 || o == a)
			{
				return Error(ErrArenaNoRecord);
			}
			int today = ArenaToday(a);
			if (today >= data.Balance("arena_enter_count_default"))
			{
				return Error(ErrArenaCount);
			}
			int coolMinutes = today == 0 ? 0 : data.Balance("arena_battle_cooltime_period_min_" + Math.Min(4, today));
			if (a.arenaIgnoreCoolTime == 0 && DateTime.Now < a.arenaLastBattle.AddMinutes(coolMinutes))
			{
				return Error(ErrArenaCoolTime);
			}

			Dictionary<string, object> fight = Fight(Team(a, a.activeUnit), Team(o, o.arenaDefenseUnit));
			bool win = (int)fight["WIN"] == 1;
			int before = a.arenaRank;
			if (win && o.arenaRank < a.arenaRank)
			{
				a.arenaRank = o.arenaRank;
				o.arenaRank = before;
			}
			if (a.arenaMaxRank == 0 || a.arenaRank < a.arenaMaxRank)
			{
				a.arenaMaxRank = a.arenaRank;
				a.arenaMaxRankTime = DateTime.Now;
			}
			a.arenaTodayCount++;
			a.arenaIgnoreCoolTime = 0;
			a.arenaLastBattle = DateTime.Now;
			DateTime now = DateTime.Now;
			a.arenaFights.Insert(0, new ArenaFight { oppGsn = o.gsn, isAttacker = true, isWin = win, beforeRank = before, afterRank = a.arenaRank, date = now });
			o.arenaFights.Insert(0, new ArenaFight { oppGsn = a.gsn, isAttacker = false, isWin = !win, beforeRank = a.arenaRank == before ? o.arenaRank : a.arenaRank, afterRank = o.arenaRank, date = now });
			a.arenaFights = a.arenaFights.Take(ArenaLogSize).ToList();
			o.arenaFights = o.arenaFights.Take(ArenaLogSize).ToList();

			return new Dictionary<string, object>
			{
				{ "AUTO_BATTLE", fight }, { "ARENA_INFO", ArenaInfo(a) },
				{ "OPP_SLOTINFO", o.slots[o.arenaDefenseUnit].Cast<object>().ToList() },
				{ "OPP_CHARACTERS", Team(o, o.arenaDefenseUnit).Where(c => c != null).Select(c => (object)CharacterInfo(c)).ToList() },
				{ "DELTA_ARENA_POINT", 0 }, { "BEFORE_RANK", before }, { "AFTER_RANK", a.arenaRank }, { "MAX_RANK", a.arenaMaxRank },
			};
		}

		/// <summary>
		/// Plays two teams against each other as AutoBattleScene replays it: the user team (slot codes
		/// 1..6) and the com team (-1..-6, and its hired guard -100) take turns, each living hero hitting the
		/// first living enemy for power - defence / 2 (at least 1). The side with heroes left wins; after
		/// FightTurns the side with the larger share of its HP left.
		/// </summary>
		Dictionary<string, object> Fight(Character[] user, Character[] com, Character guard = null)
		{
			int[][] stats = user.Concat(com).Append(guard).Select(c => c == null ? null : HeroStats(c)).ToArray();
			int[] hp = stats.Select(s => s == null ? 0 : s[0]).ToArray();
			int[] beginHp = (int[])hp.Clone();
			Func<int, int> code = i => i < 6 ? i + 1 : i < 12 ? -(i - 5) : -100;
			Func<bool, IEnumerable<int>> side = u => u ? Enumerable.Range(0, 6) : Enumerable.Range(6, 7);
			Func<bool, bool> alive = u => side(u).Any(i => hp[i] > 0);
			List<object> log = new List<object> { new List<object> { 100L } };
			int turn = 0;
			for (; turn < FightTurns && alive(true) && alive(false); turn++)
			{
				bool userSide = turn % 2 == 0;
				log.Add(new List<object> { 101L, (long)turn });
				foreach (int i in side(userSide).Where(i => hp[i] > 0))
				{
					int t = side(!userSide).FirstOrDefault(j => hp[j] > 0, -1);
					if (t < 0)
					{
						break;
					}
					int damage = Math.Max(1, stats[i][1] - stats[t][2] / 2);
					hp[t] = Math.Max(0, hp[t] - damage);
					log.Add(new List<object> { 1L, (long)code(i), 1L });
					log.Add(new List<object> { 2L, (long)code(t), (long)damage, (long)hp[t], new List<object>(), (long)code(i) });
					log.Add(new List<object> { 32L });
				}
				log.Add(new List<object> { 103L, userSide ? 1L : 0L });
			}
			Func<int[], bool, double> share = (h, u) => (double)side(u).Sum(i => h[i]) / Math.Max(1, side(u).Sum(i => beginHp[i]));
			bool win = alive(true) && (!alive(false) || share(hp, true) > share(hp, false));
			// The HP lists follow AutoBattleScene's slot table: com 1..6, the mercenary, four towers, user 1..6.
			Func<int[], List<object>> hpList = h => h.Skip(6).Concat(new int[4]).Concat(h.Take(6)).Select(v => (object)(long)v).ToList();
			return new Dictionary<string, object>
			{
				{ "WIN", win ? 1 : 0 }, { "TRUN", turn }, { "ACTION_LOG", log }, { "BEGIN_HP", hpList(beginHp) }, { "END_HP", hpList(hp) },
			};
		}

		/// <summary>Ends the cool time for arena_cooltime_unlock_crystal crystals.</summary>
		[Target("resetArenaCoolTime")]
		Dictionary<string, object> ResetArenaCoolTime(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			int cost = data.Balance("arena_cooltime_unlock_crystal");
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.arenaIgnoreCoolTime = 1;
			return new Dictionary<string, object> { { "IGNORE_COOL_TIME", 1 }, { "COST_CRYSTAL", cost } };
		}

		/// <summary>The time of the last fight, as the result screen syncs it.</summary>
		[Target("updateLastArenaBattleTime")]
		Dictionary<string, object> UpdateLastArenaBattleTime(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object> { { "LAST_BATTLE_TIME", Time(r.account.arenaLastBattle) }, { "MAX_RANK_TIME", Time(r.account.arenaMaxRankTime) } };
		}

		/// <summary>RANKING_INFO: the arena players ranked begin..end.</summary>
		[Target("getArenaRanking")]
		Dictionary<string, object> GetArenaRanking(Request r)
		{
			int begin = r.Int("begin"), end = r.Int("end");
			List<object> list = ArenaPlayers().Where(o => o.arenaRank >= begin && o.arenaRank <= end).OrderBy(o => o.arenaRank).Select(o => (object)ArenaPlayer(o)).ToList();
			return new Dictionary<string, object> { { "RANKING_INFO", list } };
		}

		/// <summary>USER_ARENA_RECORD: the account's fights, attacks and defences, newest first.</summary>
		[Target("getArenaUserRecord")]
		Dictionary<string, object> GetArenaUserRecord(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			List<object> list = new List<object>();
			foreach (ArenaFight f in a.arenaFights)
			{
				Account o;
				if (!accounts.TryGetValue(f.oppGsn, out o))
				{
					continue;
				}
				Character leader = Team(o, o.arenaDefenseUnit).FirstOrDefault(c => c != null) ?? Leader(o);
				list.Add(new Dictionary<string, object>
				{
					{ "GSN", a.gsn }, { "OPP_GSN", o.gsn }, { "OPP_NAME", o.name }, { "OPP_LEVEL", data.Level(o.exp) },
					{ "OPP_LEADER_CID", leader == null ? 0 : leader.id }, { "OPP_LEADER_EXP", leader == null ? 0 : leader.exp },
					{ "OPP_LEADER_STRENGTH_GRADE", leader == null ? 0 : leader.strengthGrade }, { "OPP_POWER", TeamPower(o, o.arenaDefenseUnit) },
					{ "IS_ATTACKER", f.isAttacker ? 1 : 0 }, { "IS_WIN", f.isWin ? 1 : 0 }, { "BEFORE_RANK", f.beforeRank }, { "AFTER_RANK", f.afterRank },
					{ "RECORD_DATE", Time(f.date) },
				});
			}
			return new Dictionary<string, object> { { "USER_ARENA_RECORD", list } };
		}

		/// <summary>
		/// The team-power ranking, ten a page (RANK from 0): RANKLIST, MYINFO (the account's own row) and
		/// TOTAL_COUNT of players.
		/// </summary>
		[Target("getTeamPowerRank")]
		Dictionary<string, object> GetTeamPowerRank(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			List<Account> ranked = accounts.Values.OrderByDescending(o => TeamPower(o, o.activeUnit)).ThenBy(o => o.gsn).ToList();
			Func<Account, Dictionary<string, object>> row = o =>
			{
				Character leader = Leader(o);
				GuildState g = GuildOf(o);
				return new Dictionary<string, object>
				{
					{ "GSN", o.gsn }, { "RANK", ranked.IndexOf(o) }, { "TEAMPOWER", TeamPower(o, o.activeUnit) }, { "NAME", o.name },
					{ "GUILDNAME", g == null ? string.Empty : g.name }, { "EXP", o.exp }, { "CHARACTER_ID", leader == null ? 0 : leader.id },
				};
			};
			return new Dictionary<string, object>
			{
				{ "TOTAL_COUNT", ranked.Count }, { "RANKLIST", ranked.Skip(Math.Max(0, r.Int("page")) * RankPage).Take(RankPage).Select(o => (object)row(o)).ToList() },
				{ "MYINFO", row(a) },
			};
		}

		/// <summary>A player's heroes and team as a visitor sees them; a visit by another player counts.</summary>
		Dictionary<string, object> UnitInfo(Request r, Func<Account, int> unit)
		{
			Account o;
			if (r.account == null || !accounts.TryGetValue(r.Long("friendGsn"), out o))
			{
				return Error(ErrNoAccount);
			}
			if (o != r.account)
			{
				o.visitorCount++;
			}
			Dictionary<string, object> slots = SlotInfo(o, unit(o));
			return new Dictionary<string, object>
			{
				{ "CHARACTERS", o.characters.Select(c => (object)CharacterInfo(c)).ToList() }, { "SLOTINFO", slots }, { "NAME", o.name },
				{ "EXP", o.exp }, { "TEAM_POWER", TeamPower(o, unit(o)) }, { "VISITOR_COUNT", o.visitorCount }, { "LIKE_COUNT", o.likeCount },
				{ "ACTIVE_UNIT", unit(o) },
			};
		}

		[Target("friendUnitInfo")]
		Dictionary<string, object> FriendUnitInfo(Request r)
		{
			return UnitInfo(r, o => o.activeUnit);
		}

		[Target("friendArenaDefenseUnitInfo")]
		Dictionary<string, object> FriendArenaDefenseUnitInfo(Request r)
		{
			return UnitInfo(r, o => o.arenaDefenseUnit);
		}

		Dictionary<string, string> Row(string table, Func<Dictionary<string, string>, bool> match)
		{
			return data.Table(table).FirstOrDefault(match);
		}

		/// <summary>Attack AP after its recovery: one per pvp_attack_period_min up to pvp_attack_count.</summary>
		void RecoverAttackAp(Account a)
		{
			int max = data.Balance("pvp_attack_count");
			int period = Math.Max(1, data.Balance("pvp_attack_period_min"));
			int gained = (int)((DateTime.Now - a.pvpApUpdated).TotalMinutes / period);
			a.pvpAttackAp = Math.Min(max, a.pvpAttackAp + gained);
			a.pvpApUpdated = a.pvpAttackAp >= max ? DateTime.Now : a.pvpApUpdated.AddMinutes(gained * period);
		}

		/// <summary>The stored tax: tax_recovery of the storage level each full minute, up to its capacity.</summary>
		void CollectTaxTime(Account a)
		{
			Dictionary<string, string> row = Row("PvP_TaxBuilding.txt", x => Cell(x, "building_level") == a.taxLevel);
			int minutes = (int)(DateTime.Now - a.taxUpdated).TotalMinutes;
			if (row != null && minutes > 0)
			{
				a.taxSilver = Math.Min(Cell(row, "capacity"), a.taxSilver + minutes * Cell(row, "tax_recovery"));
				a.taxUpdated = a.taxUpdated.AddMinutes(minutes);
			}
		}

		/// <summary>Built towers recover pvp_building_durability_recovery each full hour, up to 100.</summary>
		void RecoverTowers(Account a)
		{
			int hours = (int)(DateTime.Now - a.towerUpdated).TotalHours;
			a.towerUpdated = a.towerUpdated.AddHours(hours);
			for (int i = 0; i < 6 && hours > 0; i++)
			{
				if (a.towerLevel[i] >= 0)
				{
					a.towerDurability[i] = Math.Min(100, a.towerDurability[i] + hours * data.Balance("pvp_building_durability_recovery"));
				}
			}
		}

		/// <summary>PVP_WAR_BUILDING_INFO as LoadPVPWarBuildingInfo reads it.</summary>
		public Dictionary<string, object> BuildingInfo(Account a)
		{
			CollectTaxTime(a);
			RecoverTowers(a);
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "TAX_STORAGE_LEVEL", a.taxLevel }, { "TAX_STORAGE_SILVER", a.taxSilver }, { "MERCENARY", a.mercenary }, { "MY_BASE_ID", a.baseMap },
				{ "TAX_STORAGE_UPDATED_TIME", Time(a.taxUpdated) }, { "DEFENSE_TOWER_UPDATED_TIME", Time(a.towerUpdated) },
			};
			for (int i = 0; i < 6; i++)
			{
				d["DEFENSE_TOWER_LEVEL_" + i] = a.towerLevel[i];
				d["DEFENSE_TOWER_DURABILITY_" + i] = a.towerDurability[i];
			}
			return d;
		}

		Dictionary<string, object> WarInfo(Account a)
		{
			RecoverAttackAp(a);
			if (a.pvpShieldDay != DateTime.Today)
			{
				a.pvpShieldDay = DateTime.Today;
				a.pvpShieldCount = 0;
			}
			return new Dictionary<string, object>
			{
				{ "RANK_EVENT_SRL", a.rankEventSrl }, { "LAND", a.pvpLand }, { "GRADE", a.pvpGrade }, { "RANK", RankEventRank(a, a.rankEventSrl) }, { "RANK_POINT", a.rankEventSrl > 0 ? a.pvpLand : 0 },
				{ "ATTACK_AP", a.pvpAttackAp }, { "ATTACK_AP_UPDATED_TIME", Time(a.pvpApUpdated) }, { "PROTECT_TIME", a.pvpProtect == default(DateTime) ? string.Empty : Time(a.pvpProtect) },
				{ "ATTACK_WIN_COUNT", a.pvpAttackWin }, { "ATTACK_LOST_COUNT", a.pvpAttackLost }, { "DEFENSE_WIN_COUNT", a.pvpDefenseWin },
				{ "DEFENSE_LOST_COUNT", a.pvpDefenseLost }, { "STREAK_COUNT", a.pvpStreak }, { "DAILY_SHIELD_COUNT", a.pvpShieldCount },
			};
		}

		/// <summary>Makes the war record: land 0, grade 1, full attack AP.</summary>
		[Target("createPvPWarUserInfo")]
		Dictionary<string, object> CreatePvPWarUserInfo(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			if (!a.pvpWar)
			{
				a.pvpWar = true;
				a.pvpAttackAp = data.Balance("pvp_attack_count");
				a.pvpApUpdated = DateTime.Now;
			}
			return new Dictionary<string, object> { { "PVP_WAR_INFO", WarInfo(a) } };
		}

		/// <summary>The war record, the base, the fights against the account and the week's ranking event, joined on entering.</summary>
		[Target("enterPvPWarSceneInfo")]
		Dictionary<string, object> EnterPvPWarSceneInfo(Request r)
		{
			Account a = r.account;
			if (a == null || !a.pvpWar)
			{
				return Error(a == null ? ErrNoAccount : ErrPvpNoOpp);
			}
			JoinRankEvent(a);
			Dictionary<string, object> answer = new Dictionary<string, object> { { "PVP_WAR_INFO", WarInfo(a) }, { "PVP_WAR_BUILDING_INFO", BuildingInfo(a) }, { "PVP_WAR_RECORD", WarRecords(a) } };
			AddRankEvent(a, answer);
			return answer;
		}

		/// <summary>PVP_WAR_RECORD: the fights against the account, as LoadPVPWarRecord reads them (the war screen's list, the main menu's alert).</summary>
		List<object> WarRecords(Account a)
		{
			List<object> records = new List<object>();
			foreach (PvpRecord rec in a.pvpRecords)
			{
				Account o;
				if (accounts.TryGetValue(rec.oppGsn, out o))
				{
					Character leader = Leader(o);
					records.Add(new Dictionary<string, object>
					{
						{ "PVP_RECORD_ID", rec.id }, { "EXP", o.exp }, { "OPP_GSN", o.gsn }, { "OPP_NAME", o.name }, { "OPP_WIN", rec.oppWin ? 1 : 0 },
						{ "OPP_POWER", rec.oppPower }, { "OPP_LEADER_CID", leader == null ? 0 : leader.id }, { "OPP_GRADE", o.pvpGrade },
						{ "REVENGE", 0 }, { "REVENGE_WIN", 0 }, { "REVENGE_MATCH", 0 }, { "RECORD_DATE", Time(rec.date) }, { "LOST_SILVER", rec.lostSilver },
						{ "PROTECT_TIME", Time(o.pvpProtect) }, { "PVP_TYPE", 0 },
					});
				}
			}
			return records;
		}

		/// <summary>EVENT_LIST of the fever (bonus) events: none run on this server.</summary>
		[Target("getFeverEventInfo")]
		Dictionary<string, object> GetFeverEventInfo(Request r)
		{
			return new Dictionary<string, object> { { "EVENT_LIST", new List<object>() } };
		}

		/// <summary>
		/// Spends an attack AP and finds a base to attack: another war player not under a shield, the
		/// nearest land first. Without one the AP is kept and no OPP_GSN is answered.
		/// </summary>
		[Target("pvpWarExplore")]
		Dictionary<string, object> PvpWarExplore(Request r)
		{
			Account a = r.account;
			if (a == null || !a.pvpWar)
			{
				return Error(a == null ? ErrNoAccount : ErrPvpNoOpp);
			}
			RecoverAttackAp(a);
			if (a.pvpAttackAp <= 0)
			{
				return Error(ErrPvpNoAttackAp);
			}
			Account o = accounts.Values.Where(x => x != a && x.pvpWar && x.pvpProtect <= DateTime.Now && x.characters.Count > 0)
				.OrderBy(x => Math.Abs(x.pvpLand - a.pvpLand)).ThenBy(x => x.gsn).FirstOrDefault();
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (o != null)
			{
				if (a.pvpAttackAp-- >= data.Balance("pvp_attack_count"))
				{
					a.pvpApUpdated = DateTime.Now;
				}
				answer["OPP_GSN"] = o.gsn;
				answer["OPP_GRADE"] = o.pvpGrade;
				answer["OPP_LAND"] = o.pvpLand;
			}
			answer["ATTACK_AP"] = a.pvpAttackAp;
			answer["ATTACK_AP_UPDATED_TIME"] = Time(a.pvpApUpdated);
			return answer;
		}

		/// <summary>Half of the stored tax a win over the base takes.</summary>
		int StealableTax(Account o)
		{
			CollectTaxTime(o);
			return o.taxSilver / 2;
		}

		/// <summary>The opponent's base as the attack popup shows it: defence team, towers, mercenary, the tax to win.</summary>
		[Target("pvpWarOppUserInfo")]
		Dictionary<string, object> PvpWarOppUserInfo(Request r)
		{
			Account o;
			if (r.account == null || !accounts.TryGetValue(r.Long("opp_gsn"), out o) || !o.pvpWar)
			{
				return Error(r.account == null ? ErrNoAccount : ErrPvpNoOpp);
			}
			return new Dictionary<string, object>
			{
				{ "USER_INFO", new Dictionary<string, object> { { "NAME", o.name }, { "EXP", o.exp }, { "DEFENSE_TEAM_POWER", TeamPower(o, o.defenseUnit) } } },
				{ "STEALABLE_TAX", StealableTax(o) }, { "OPP_DUMMY", false }, { "PVP_WAR_BUILDING_INFO", BuildingInfo(o) },
				{ "CHARACTERS", Team(o, o.defenseUnit).Where(c => c != null).Select(c => (object)CharacterInfo(c)).ToList() },
				{ "SLOTINFO", o.slots[o.defenseUnit].Cast<object>().ToList() },
			};
		}

		/// <summary>
		/// Starts a war fight: pvp_attack_ap AP is spent and the attacker's shield ends. An auto fight is
		/// played here against the defence team (AUTO_BATTLE) and its result kept for pvpWarResult.
		/// </summary>
		[Target("pvpWarStart")]
		Dictionary<string, object> PvpWarStart(Request r)
		{
			Account a = r.account;
			Account o;
			if (a == null || !accounts.TryGetValue(r.Long("oppGsn"), out o) || !o.pvpWar || o == a)
			{
				return Error(a == null ? ErrNoAccount : ErrPvpNoOpp);
			}
			RecoverAp(a);
			int ap = data.Balance("pvp_attack_ap");
			if (a.ap < ap)
			{
				return Error(ErrApLack);
			}
			if (a.ap >= data.MaxAp(a.exp))
			{
				a.apUpdated = DateTime.Now;
			}
			a.ap -= ap;
			a.pvpOpp = o.gsn;
			a.pvpProtect = DateTime.Now;
			a.battleSrl = r.Long("battleSRL");
			Dictionary<string, object> answer = ApInfo(a);
			if (r.Int("isAuto") == 1)
			{
				// The defender's hired guard (its PvP_Mercenary level) fights beside its team, as in the battle by hand.
				Dictionary<string, string> guard = Row("PvP_Mercenary.txt", x => Cell(x, "level") == o.mercenary);
				Dictionary<string, object> fight = Fight(Team(a, a.activeUnit), Team(o, o.defenseUnit),
					guard == null ? null : new Character { id = Cell(guard, "character_id"), strengthGrade = Cell(guard, "character_strength_grade") });
				a.pvpAutoWin = (int)fight["WIN"] == 1;
				answer["AUTO_BATTLE"] = fight;
			}
			return answer;
		}

		/// <summary>
		/// Ends the war fight started: a win takes the stealable tax, honor (pvp_ranking_event_honorpoint, with
		/// the streak bonus) and a land (the grade follows the land); both sides keep the fight in their
		/// records. An auto fight counts as the server played it.
		/// </summary>
		[Target("pvpWarResult")]
		Dictionary<string, object> PvpWarResult(Request r)
		{
			Account a = r.account;
			Account o;
			if (a == null || a.pvpOpp == 0 || a.pvpOpp != r.Long("oppGsn") || !accounts.TryGetValue(a.pvpOpp, out o))
			{
				return Error(a == null ? ErrNoAccount : ErrNoBattle);
			}
			bool win = r.Int("isAuto") == 1 ? a.pvpAutoWin : r.Int("win") == 1;
			a.pvpOpp = 0;
			int preLand = a.pvpLand, preGrade = a.pvpGrade, stolen = 0, honor = 0;
			if (win)
			{
				stolen = StealableTax(o);
				o.taxSilver -= stolen;
				a.silver += stolen;
				a.pvpStreak++;
				honor = data.Balance("pvp_ranking_event_honorpoint") + (a.pvpStreak >= data.Balance("pvp_winning_streak_count") ? data.Balance("pvp_winning_streak_honorpoint") : 0);
				a.honor += honor;
				a.pvpLand++;
				a.pvpAttackWin++;
				o.pvpDefenseLost++;
				RecoverTowers(o);
				for (int i = 0; i < 6; i++)
				{
					o.towerDurability[i] = Math.Max(0, o.towerDurability[i] - TowerWear);
				}
				Dictionary<string, string> grade = Row("PvP_Grade.txt", x => Cell(x, "condition_land_min") <= a.pvpLand && a.pvpLand <= Cell(x, "condition_land_max"));
				a.pvpGrade = Math.Max(a.pvpGrade, grade == null ? a.pvpGrade : Cell(grade, "id"));
			}
			else
			{
				a.pvpStreak = 0;
				a.pvpAttackLost++;
				o.pvpDefenseWin++;
			}
			// The record list shows defences: only the defender keeps the fight.
			int id = a.pvpRecords.Concat(o.pvpRecords).Select(x => x.id).DefaultIfEmpty(0).Max() + 1;
			o.pvpRecords.Insert(0, new PvpRecord { id = id, oppGsn = a.gsn, oppWin = win, lostSilver = stolen, date = DateTime.Now, oppPower = TeamPower(a, a.activeUnit) });
			o.pvpRecords = o.pvpRecords.Take(ArenaLogSize).ToList();
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "LAND", a.pvpLand }, { "PRE_LAND", preLand }, { "GRADE", a.pvpGrade }, { "PRE_GRADE", preGrade }, { "DELTA_HONOR", honor },
				{ "SILVER", a.silver }, { "ADD_TAX_SILVER", stolen }, { "STEALABLE_TAX_SILVER", stolen }, { "STREAK_COUNT", a.pvpStreak }, { "PVP_RECORD_ID", id },
			};
			if (win)
			{
				CountQuest(a, QuestPvpWar, answer);
			}
			return answer;
		}

		/// <summary>
		/// The war ranking by land, ten a page (RANK from 1): COUNT of war players and RANK_LIST, each row a
		/// JSON text as PVPWarRankListView parses it.
		/// </summary>
		[Target("getPvPRank")]
		Dictionary<string, object> GetPvPRank(Request r)
		{
			List<Account> ranked = accounts.Values.Where(o => o.pvpWar).OrderByDescending(o => o.pvpLand).ThenBy(o => o.gsn).ToList();
			List<object> rows = ranked.Skip(Math.Max(0, r.Int("page")) * RankPage).Take(RankPage).Select(o => (object)JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "RANK", ranked.IndexOf(o) + 1 }, { "NAME", o.name }, { "LAND", o.pvpLand }, { "EXP", o.exp }, { "GRADE", o.pvpGrade }, { "GSN", o.gsn },
			})).ToList();
			return new Dictionary<string, object> { { "COUNT", ranked.Count }, { "RANK_LIST", rows } };
		}

		/// <summary>Refills the attack AP for pvp_attack_count_crystal crystals (only when it is used up).</summary>
		[Target("pvpWarRecoveryAPByCrystal")]
		Dictionary<string, object> PvpWarRecoveryAPByCrystal(Request r)
		{
			Account a = r.account;
			if (a == null || !a.pvpWar)
			{
				return Error(a == null ? ErrNoAccount : ErrPvpNoOpp);
			}
			RecoverAttackAp(a);
			int cost = data.Balance("pvp_attack_count_crystal");
			if (a.pvpAttackAp > 0)
			{
				return Error(ErrPvpNoAttackAp);
			}
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.pvpAttackAp = data.Balance("pvp_attack_count");
			a.pvpApUpdated = DateTime.Now;
			return new Dictionary<string, object> { { "ATTACK_AP", a.pvpAttackAp }, { "ATTACK_AP_UPDATED_TIME", Time(a.pvpApUpdated) }, { "COST_CRYSTAL", cost } };
		}

		/// <summary>A shield of pvp_shield_period minutes for pvp_shield_crystal_N crystals (N: today's shield count + 1), the VIP level's reward_pvp_shield a day.</summary>
		[Target("pvpWarActivateProtection")]
		Dictionary<string, object> PvpWarActivateProtection(Request r)
		{
			Account a = r.account;
			if (a == null || !a.pvpWar)
			{
				return Error(a == null ? ErrNoAccount : ErrPvpNoOpp);
			}
			WarInfo(a);
			int cost = data.Balance("pvp_shield_crystal_" + (a.pvpShieldCount + 1));
			if (cost <= 0 || a.pvpShieldCount >= Cell(VipRow(a), "reward_pvp_shield"))
			{
				return Error(ErrPvpShield);
			}
			if (a.crystal < cost)
			{
				return Error(ErrCrystalLack);
			}
			a.crystal -= cost;
			a.pvpShieldCount++;
			a.pvpProtect = (a.pvpProtect > DateTime.Now ? a.pvpProtect : DateTime.Now).AddMinutes(data.Balance("pvp_shield_period"));
			return new Dictionary<string, object> { { "PROTECT_TIME", Time(a.pvpProtect) }, { "COST_CRYSTAL", cost } };
		}

		/// <summary>Moves the stored tax into silver once the storage is at least half full.</summary>
		[Target("pvpWarCollectTax")]
		Dictionary<string, object> PvpWarCollectTax(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			CollectTaxTime(a);
			Dictionary<string, string> row = Row("PvP_TaxBuilding.txt", x => Cell(x, "building_level") == a.taxLevel);
			bool ok = row != null && a.taxSilver * 2 >= Cell(row, "capacity");
			int silver = ok ? a.taxSilver : 0;
			a.silver += silver;
			a.taxSilver -= silver;
			return new Dictionary<string, object>
			{
				{ "COLLECT_SUCCESS", ok }, { "COLLECT_SILVER", silver }, { "TAX_STORAGE_SILVER", a.taxSilver }, { "TAX_STORAGE_UPDATED_TIME", Time(a.taxUpdated) },
			};
		}

		/// <summary>Pays the next level's upgrade_cost in silver (ERROR 802 when short).</summary>
		Dictionary<string, object> PaySilver(Account a, Dictionary<string, string> next)
		{
			if (next == null)
			{
				return Error(ErrPvpLevel);
			}
			int cost = Cell(next, "upgrade_cost");
			if (a.silver < cost)
			{
				return Error(ErrSilverLack);
			}
			a.silver -= cost;
			return new Dictionary<string, object> { { "SILVER_COST", cost } };
		}

		/// <summary>The tax storage's next level (its unlock_level is the account level it needs).</summary>
		[Target("pvpWarUpgradeTaxStorage")]
		Dictionary<string, object> PvpWarUpgradeTaxStorage(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			CollectTaxTime(a);
			Dictionary<string, string> next = Row("PvP_TaxBuilding.txt", x => Cell(x, "building_level") == a.taxLevel + 1);
			if (next != null && data.Level(a.exp) < Cell(next, "unlock_level"))
			{
				return Error(ErrPvpLevel);
			}
			Dictionary<string, object> answer = PaySilver(a, next);
			if (!answer.ContainsKey("ERROR"))
			{
				a.taxLevel++;
				answer["TAX_STORAGE_LEVEL"] = a.taxLevel;
				answer["TAX_STORAGE_SILVER"] = a.taxSilver;
				answer["TAX_STORAGE_UPDATED_TIME"] = Time(a.taxUpdated);
			}
			return answer;
		}

		/// <summary>The mercenary's next level (its unlock_tax_storage_level is the storage level it needs).</summary>
		[Target("pvpWarUpgradeMercenary")]
		Dictionary<string, object> PvpWarUpgradeMercenary(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			Dictionary<string, string> next = Row("PvP_Mercenary.txt", x => Cell(x, "level") == a.mercenary + 1);
			if (next != null && a.taxLevel < Cell(next, "unlock_tax_storage_level"))
			{
				return Error(ErrPvpLevel);
			}
			Dictionary<string, object> answer = PaySilver(a, next);
			if (!answer.ContainsKey("ERROR"))
			{
				answer["MERCENARY"] = ++a.mercenary;
			}
			return answer;
		}

		/// <summary>Builds (from -1) or raises a defence tower a level (the VIP level's reward_pvp_tower towers); it stands at full durability.</summary>
		[Target("pvpWarUpgradeDefenseTower")]
		Dictionary<string, object> PvpWarUpgradeDefenseTower(Request r)
		{
			Account a = r.account;
			int slot = r.Int("slot_index");
			if (a == null || slot < 0 || slot >= 6)
			{
				return Error(a == null ? ErrNoAccount : ErrUnknownTarget);
			}
			Dictionary<string, string> next = Row("PvP_DefenseBuilding.txt", x => Cell(x, "building_slot_idx") == slot && Cell(x, "level") == a.towerLevel[slot] + 1);
			if (next != null && (a.taxLevel < Cell(next, "unlock_tax_storage_level") || Cell(VipRow(a), "reward_pvp_tower") <= slot))
			{
				return Error(ErrPvpLevel);
			}
			Dictionary<string, object> answer = PaySilver(a, next);
			if (!answer.ContainsKey("ERROR"))
			{
				a.towerLevel[slot]++;
				a.towerDurability[slot] = 100;
				answer["SLOT_INDEX"] = slot;
				answer["DEFENSE_TOWER_LEVEL"] = a.towerLevel[slot];
				answer["DEFENSE_TOWER_DURABILITY"] = 100;
			}
			return answer;
		}

		/// <summary>Repairs a tower to 100 for repair_silver_per_1 silver a point (a lost defence wears each built tower by TowerWear).</summary>
		[Target("pvpWarRepairDefenseTower")]
		Dictionary<string, object> PvpWarRepairDefenseTower(Request r)
		{
			Account a = r.account;
			int slot = r.Int("slot_index");
			if (a == null || slot < 0 || slot >= 6 || a.towerLevel[slot] < 0)
			{
				return Error(a == null ? ErrNoAccount : ErrUnknownTarget);
			}
			RecoverTowers(a);
			Dictionary<string, string> row = Row("PvP_DefenseBuilding.txt", x => Cell(x, "building_slot_idx") == slot && Cell(x, "level") == a.towerLevel[slot]);
			int cost = (row == null ? 0 : Cell(row, "repair_silver_per_1")) * (100 - a.towerDurability[slot]);
			if (a.silver < cost)
			{
				return Error(ErrSilverLack);
			}
			a.silver -= cost;
			a.towerDurability[slot] = 100;
			return new Dictionary<string, object> { { "SILVER_COST", cost }, { "SLOT_INDEX", slot }, { "DEFENSE_TOWER_DURABILITY", 100 } };
		}

		/// <summary>The base map chosen on PVPWarBaseSelectScene (a PvPUserBaseMapInfo id the account's level allows).</summary>
		[Target("setPvPWarUserBaseMap")]
		Dictionary<string, object> SetPvPWarUserBaseMap(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			Dictionary<string, string> row = Row("PvPUserBaseMapInfo.txt", x => Cell(x, "id") == r.Int("base_id"));
			if (row == null || data.Level(a.exp) < Cell(row, "limit_lv"))
			{
				return Error(ErrPvpLevel);
			}
			a.baseMap = Cell(row, "id");
			return new Dictionary<string, object> { { "MY_BASE_ID", a.baseMap } };
		}

		/// <summary>The friend the form names (friendGsn or oppGsn), or null when the two are not friends.</summary>
		Account FriendOf(Request r)
		{
			Account o;
			long gsn = r.Long(r.form.ContainsKey("oppGsn") ? "oppGsn" : "friendGsn");
			return r.account != null && r.account.friends.TryGetValue(gsn, out int state) && state == 2 && accounts.TryGetValue(gsn, out o) ? o : null;
		}

		/// <summary>The friend's active team as the friend battle fights it, and the friend's base map.</summary>
		[Target("friendBattleUserInfo")]
		Dictionary<string, object> FriendBattleUserInfo(Request r)
		{
			Account o = FriendOf(r);
			if (o == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNotFriend);
			}
			return new Dictionary<string, object>
			{
				{ "CHARACTERS", Team(o, o.activeUnit).Where(c => c != null).Select(c => (object)CharacterInfo(c)).ToList() },
				{ "SLOTINFO", SlotInfo(o, o.activeUnit) }, { "BASE_ID", o.baseMap },
			};
		}

		/// <summary>Starts a friend battle for friend_attack_ap AP.</summary>
		[Target("friendBattleStart")]
		Dictionary<string, object> FriendBattleStart(Request r)
		{
			Account a = r.account;
			Account o = FriendOf(r);
			if (o == null)
			{
				return Error(a == null ? ErrNoAccount : ErrNotFriend);
			}
			RecoverAp(a);
			int ap = data.Balance("friend_attack_ap");
			if (a.ap < ap)
			{
				return Error(ErrApLack);
			}
			if (a.ap >= data.MaxAp(a.exp))
			{
				a.apUpdated = DateTime.Now;
			}
			a.ap -= ap;
			a.friendBattleOpp = o.gsn;
			a.battleSrl = r.Long("battleSRL");
			return ApInfo(a);
		}

		/// <summary>Ends the friend battle started: the result and its date are kept for the friend list.</summary>
		[Target("friendBattleResult")]
		Dictionary<string, object> FriendBattleResult(Request r)
		{
			Account a = r.account;
			if (a == null || a.friendBattleOpp == 0 || a.friendBattleOpp != r.Long("oppGsn"))
			{
				return Error(a == null ? ErrNoAccount : ErrNoBattle);
			}
			a.friendMatchWin[a.friendBattleOpp] = r.Int("win") == 1;
			a.friendMatchDate[a.friendBattleOpp] = DateTime.Now;
			a.friendBattleOpp = 0;
			Dictionary<string, object> answer = new Dictionary<string, object> { { "MATCH_RESULT", r.Int("win") == 1 } };
			if (r.Int("win") == 1)
			{
				CountQuest(a, QuestFriend, answer);
			}
			return answer;
		}

		/// <summary>
		/// Once a day a friend: friend_lend_summonstone summon stones go to the friend's gift box and the sender
		/// earns as many (REWARD_STONE, SEND_AP_TIME).
		/// </summary>
		[Target("SendGiftStone")]
		Dictionary<string, object> SendGiftStone(Request r)
		{
			Account a = r.account;
			Account o = FriendOf(r);
			if (o == null)
			{
				return Error(a == null ? ErrNoAccount : ErrNotFriend);
			}
			if (a.stoneSent.TryGetValue(o.gsn, out DateTime sent) && sent.Date == DateTime.Today)
			{
				return Error(ErrFriendToday);
			}
			int stones = Math.Max(1, data.Balance("friend_lend_summonstone"));
			a.stoneSent[o.gsn] = DateTime.Now;
			a.stone += stones;
			o.AddGift(3, stones, 1, "A summon stone from a friend", a.name);
			return new Dictionary<string, object> { { "REWARD_STONE", stones }, { "SEND_AP_TIME", Time(DateTime.Now) } };
		}

		/// <summary>A like for the player whose units are shown, once a day a player.</summary>
		[Target("friendLike")]
		Dictionary<string, object> FriendLike(Request r)
		{
			Account a = r.account;
			Account o;
			if (a == null || !accounts.TryGetValue(r.Long("friendGsn"), out o) || o == a)
			{
				return Error(a == null ? ErrNoAccount : ErrNotFriend);
			}
			if (a.liked.TryGetValue(o.gsn, out DateTime when) && when.Date == DateTime.Today)
			{
				return Error(ErrFriendToday);
			}
			a.liked[o.gsn] = DateTime.Now;
			o.likeCount++;
			return new Dictionary<string, object> { { "LIKE_COUNT", o.likeCount } };
		}

		/// <summary>Ends a friendship on both sides: RESULT OK, or NO_FRIEND when the two were not friends.</summary>
		[Target("deleteFriend")]
		Dictionary<string, object> DeleteFriend(Request r)
		{
			Account o = FriendOf(r);
			if (o == null)
			{
				return r.account == null ? Error(ErrNoAccount) : new Dictionary<string, object> { { "RESULT", "NO_FRIEND" } };
			}
			r.account.friends.Remove(o.gsn);
			o.friends.Remove(r.account.gsn);
			return new Dictionary<string, object> { { "RESULT", "OK" } };
		}
	}
}
