// Stands in for the game's server: the guild targets (browse, create, join, the guild home and its
// management, members, mercenaries, rank and season rewards).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	/// <summary>A guild. It is kept by the account that founded it (srl = founder gsn * 100 + number).</summary>
	public class GuildState
	{
		public long srl;
		public string name;
		public int joinType;
		public int joinCondition;
		public int emblemIndex;
		public string notice = string.Empty;
		public string intro = string.Empty;
		public int level = 1;
		/// <summary>Exp toward the next level.</summary>
		public int exp;
		/// <summary>Exp gained this season: what the guild rank is counted on.</summary>
		public int weekExp;
		public int weekExpSeason;
		/// <summary>Exp of the season before weekExpSeason.</summary>
		public int prevExp;
		public long masterGsn;
		/// <summary>Guild dungeon hunting points and score of this season.</summary>
		public int huntingPoint;
		public int dungeonScore;
		public int dungeonSeason;
	}

	/// <summary>A hero's state in the guild dungeon: hp and death carry over between battles.</summary>
	public class GuildDungeonHero
	{
		public int hp;
		public bool dead;
		public DateTime deadTime;
		public bool joined;
	}

	/// <summary>A hero the account lends to its guild.</summary>
	public class GuildMercenary
	{
		public long srl;
		public DateTime regDate;
		public int rentalCount;
		/// <summary>When it was last hired (it is again after friend_borrow_period hours).</summary>
		public DateTime rentalDate;
	}

	public partial class Account
	{
		/// <summary>The guilds this account founded (released ones are removed).</summary>
		public List<GuildState> foundedGuilds = new List<GuildState>();
		public int guildsFounded;
		public long guildSrl;
		/// <summary>GuildJoinStatus as the game numbers it: 0 none, 1 request, 2 joined.</summary>
		public int guildJoinStatus;
		public DateTime guildRequestDate;
		public int guildSeasonId;
		public int guildDungeonSeasonId;
		/// <summary>The guild level this member was last shown (a higher one shows the level-up popup).</summary>
		public int guildLevelSeen;
		public int contributiveness;
		public int weekContributiveness;
		/// <summary>The day praisedToday belongs to.</summary>
		public DateTime praiseDay;
		public List<long> praisedToday = new List<long>();
		public List<GuildMercenary> guildMercenaries = new List<GuildMercenary>();
		/// <summary>The guild dungeon stage to play next (1 first), the season it belongs to, the score and the team.</summary>
		public int guildDungeonProgress = 1;
		public int guildDungeonSeason;
		public int guildDungeonScore;
		public DateTime guildDungeonLastDate;
		public long[] guildDungeonSlots = { -1, -1, -1, -1, -1, -1 };
		public Dictionary<long, GuildDungeonHero> guildDungeonHeroes = new Dictionary<long, GuildDungeonHero>();
		/// <summary>The stage of the battle started, 0 for none.</summary>
		public int guildDungeonBattle;
		/// <summary>The current stage's enemies as a lost battle left them: team index -> hp (0 dead).</summary>
		public Dictionary<int, int> guildDungeonEnemies = new Dictionary<int, int>();
	}

	public partial class GameServer
	{
		/// <summary>ERRORs of the guild targets.</summary>
		public const int ErrGuildNameTaken = 801, ErrGuildSilver = 802, ErrInGuild = 803, ErrNoGuild = 804, ErrNotMaster = 805,
			ErrGuildFull = 806, ErrGuildCondition = 807, ErrGuildClosed = 808, ErrMasterCannotLeave = 809, ErrGuildMember = 810,
			ErrPraised = 811, ErrMercenary = 812;
		/// <summary>Guilds a page of the guild list and rank list holds (GuildListPanel counts 4).</summary>
		const int GuildPage = 4;
		/// <summary>Heroes one member may lend to the guild (the panel has two slots).</summary>
		const int MercenarySlots = 2;
		/// <summary>ERRORs of the guild dungeon: not the stage to play, no living hero placed, no battle started.</summary>
		public const int ErrGuildDungeonStage = 821, ErrGuildDungeonTeam = 822, ErrGuildDungeonBattle = 823;
		/// <summary>Thursday 03:00 (local time, as GuildRankPanel counts down to it) the first guild season began; each season is a week.</summary>
		static readonly DateTime seasonStart = new DateTime(2026, 1, 8, 3, 0, 0);

		IEnumerable<GuildState> Guilds()
		{
			return accounts.Values.SelectMany(a => a.foundedGuilds).OrderBy(g => g.srl);
		}

		GuildState FindGuild(long srl)
		{
			return Guilds().FirstOrDefault(g => g.srl == srl);
		}

		/// <summary>The guild the account has joined, or null.</summary>
		GuildState GuildOf(Account a)
		{
			return a == null || a.guildJoinStatus != 2 ? null : FindGuild(a.guildSrl);
		}

		IEnumerable<Account> Members(GuildState g)
		{
			return accounts.Values.Where(a => a.guildSrl == g.srl && a.guildJoinStatus == 2);
		}

		public static int Season()
		{
			return (int)((DateTime.Now - seasonStart).TotalDays / 7) + 1;
		}

		static Dictionary<string, object> SeasonInfo()
		{
			DateTime start = seasonStart.AddDays((Season() - 1) * 7);
			return new Dictionary<string, object> { { "SEASON_ID", Season() }, { "START_DATE", Time(start) }, { "END_DATE", Time(start.AddDays(7)) } };
		}

		/// <summary>The season's exp, started over when a new season begins.</summary>
		static int WeekExp(GuildState g)
		{
			if (g.weekExpSeason != Season())
			{
				g.prevExp = g.weekExpSeason == Season() - 1 ? g.weekExp : 0;
				g.weekExpSeason = Season();
				g.weekExp = 0;
			}
			return g.weekExp;
		}

		/// <summary>Members the guild level allows (GuildLV usernumber).</summary>
		int MaxMembers(GuildState g)
		{
			Dictionary<string, string> row = data.Table("GuildLV.txt").FirstOrDefault(r => r["level"] == g.level.ToString());
			return row == null ? 0 : int.Parse(row["usernumber"]);
		}

		/// <summary>Adds exp to the guild; the levelupexp of the next GuildLV row raises the level (none: the top level).</summary>
		public void AddGuildExp(GuildState g, int exp)
		{
			WeekExp(g);
			g.weekExp += exp;
			g.exp += exp;
			while (true)
			{
				Dictionary<string, string> row = data.Table("GuildLV.txt").FirstOrDefault(r => r["level"] == (g.level + 1).ToString());
				int need = row == null ? 0 : int.Parse(row["levelupexp"]);
				if (need <= 0 || g.exp < need)
				{
					return;
				}
				g.exp -= need;
				g.level++;
			}
		}

		/// <summary>Rank by this season's exp, 1 the highest; 0 for a guild with no exp this season.</summary>
		int GuildRank(GuildState g)
		{
			return WeekExp(g) <= 0 ? 0 : Guilds().Count(o => WeekExp(o) > g.weekExp) + 1;
		}

		List<GuildState> RankOrder()
		{
			return Guilds().OrderByDescending(WeekExp).ThenBy(g => g.srl).ToList();
		}

		Dictionary<string, object> GuildInfo(GuildState g)
		{
			Account master;
			accounts.TryGetValue(g.masterGsn, out master);
			return new Dictionary<string, object>
			{
				{ "SRL", g.srl }, { "NAME", g.name }, { "LEVEL", g.level }, { "JOIN_TYPE", g.joinType },
				{ "MASTER_GSN", g.masterGsn }, { "MASTER_NAME", master == null ? string.Empty : master.name },
				{ "EMBLEM_INDEX", g.emblemIndex }, { "JOIN_CONDITION", g.joinCondition },
				{ "MEMBER_COUNT", Members(g).Count() }, { "MAX_MEMBER_COUNT", MaxMembers(g) },
				{ "INTRO_MSG", g.intro }, { "NOTICE", g.notice }, { "EXP", g.exp }, { "RANK", GuildRank(g) },
			};
		}

		Dictionary<string, object> GuildRankInfo(GuildState g)
		{
			return new Dictionary<string, object>
			{
				{ "SRL", g.srl }, { "RANK", GuildRank(g) }, { "PREV_RANK", 0 }, { "NAME", g.name }, { "LEVEL", g.level },
				{ "MEMBER_COUNT", Members(g).Count() }, { "MAX_MEMBER_COUNT", MaxMembers(g) }, { "NOTICE", g.notice },
				{ "TEMP_EXP", WeekExp(g) }, { "EMBLEM_INDEX", g.emblemIndex },
			};
		}

		/// <summary>The hero leading the account's first team, or null.</summary>
		static Character Leader(Account a)
		{
			return a.characters.FirstOrDefault(c => c.srl == a.slots[a.activeUnit][0]) ?? a.characters.FirstOrDefault();
		}

		Dictionary<string, object> MemberInfo(Account a)
		{
			Character leader = Leader(a);
			return new Dictionary<string, object>
			{
				{ "GSN", a.gsn }, { "NAME", a.name }, { "LEADER_CHARACTER_ID", leader == null ? 0 : leader.id }, { "LEVEL", data.Level(a.exp) },
				{ "CONTRIBUTIVENESS", a.contributiveness }, { "WEEK_CONTRIBUTIVENESS", a.weekContributiveness }, { "TEAM_POWER", TeamPower(a, a.activeUnit) },
			};
		}

		/// <summary>The account's guild as its master, or the ERROR to answer.</summary>
		Dictionary<string, object> AsMaster(Request r, out GuildState g)
		{
			g = GuildOf(r.account);
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (g == null)
			{
				return Error(ErrNoGuild);
			}
			return g.masterGsn == r.account.gsn ? null : Error(ErrNotMaster);
		}

		/// <summary>Leaves the guild (or a join request): the lent heroes come back.</summary>
		static void LeaveGuild(Account a)
		{
			a.guildSrl = 0;
			a.guildJoinStatus = 0;
			a.guildMercenaries.Clear();
		}

		void JoinGuild(Account a, GuildState g)
		{
			a.guildSrl = g.srl;
			a.guildJoinStatus = 2;
			a.guildSeasonId = Season();
			a.guildDungeonSeasonId = Season();
			a.guildLevelSeen = g.level;
		}

		[Target("checkJoinGuild")]
		Dictionary<string, object> CheckJoinGuild(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			GuildState g = FindGuild(r.account.guildSrl);
			if (g == null)
			{
				LeaveGuild(r.account);
			}
			return new Dictionary<string, object>
			{
				{ "GUILD_SRL", r.account.guildSrl }, { "JOIN_STATUS", r.account.guildJoinStatus }, { "MASTER_GSN", g == null ? 0 : g.masterGsn },
				{ "SEASON_ID", r.account.guildSeasonId }, { "DUNGEON_SEASON_ID", r.account.guildDungeonSeasonId },
			};
		}

		[Target("getguildTotalCount")]
		Dictionary<string, object> GetGuildTotalCount(Request r)
		{
			return new Dictionary<string, object> { { "TOTAL_COUNT", Guilds().Count() } };
		}

		[Target("getGuildList")]
		Dictionary<string, object> GetGuildList(Request r)
		{
			int page = Math.Max(1, r.Int("page"));
			return new Dictionary<string, object> { { "GUILD_LIST", Guilds().Skip((page - 1) * GuildPage).Take(GuildPage).Select(g => (object)GuildInfo(g)).ToList() } };
		}

		/// <summary>The guild of that exact name as GUILD_INFO; no key when there is none.</summary>
		[Target("searchGuild")]
		Dictionary<string, object> SearchGuild(Request r)
		{
			GuildState g = Guilds().FirstOrDefault(o => o.name == r["guildName"]);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			if (g != null)
			{
				answer["GUILD_INFO"] = GuildInfo(g);
			}
			return answer;
		}

		[Target("checkDuplicateGuild")]
		Dictionary<string, object> CheckDuplicateGuild(Request r)
		{
			if (r["guildName"].Length == 0)
			{
				return Error(ErrUnknownTarget);
			}
			return Guilds().Any(g => g.name == r["guildName"]) ? Error(ErrGuildNameTaken) : new Dictionary<string, object>();
		}

		/// <summary>A new guild with the account as its master, for guildgenerate_costs silver.</summary>
		[Target("createGuild")]
		Dictionary<string, object> CreateGuild(Request r)
		{
			string name = r["guildName"];
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (name.Length == 0)
			{
				return Error(ErrUnknownTarget);
			}
			if (GuildOf(r.account) != null)
			{
				return Error(ErrInGuild);
			}
			if (Guilds().Any(g => g.name == name))
			{
				return Error(ErrGuildNameTaken);
			}
			int cost = data.Balance("guildgenerate_costs");
			if (r.account.silver < cost)
			{
				return Error(ErrGuildSilver);
			}
			r.account.silver -= cost;
			GuildState guild = new GuildState
			{
				srl = r.account.gsn * 100 + ++r.account.guildsFounded,
				name = name, joinType = r.Int("guildType"), emblemIndex = r.Int("emblemIndex"), masterGsn = r.account.gsn, weekExpSeason = Season(),
			};
			r.account.foundedGuilds.Add(guild);
			JoinGuild(r.account, guild);
			return new Dictionary<string, object> { { "GUILD_SRL", guild.srl }, { "COST", cost } };
		}

		/// <summary>Joins at once (join type 0) or asks to join (type 1); type 2 takes no one.</summary>
		[Target("joinGuild")]
		Dictionary<string, object> JoinGuildTarget(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			GuildState g = FindGuild(r.Long("guildSrl"));
			if (g == null)
			{
				return Error(ErrNoGuild);
			}
			if (GuildOf(r.account) != null)
			{
				return Error(ErrInGuild);
			}
			if (g.joinType == 2)
			{
				return Error(ErrGuildClosed);
			}
			if (data.Level(r.account.exp) < g.joinCondition)
			{
				return Error(ErrGuildCondition);
			}
			if (Members(g).Count() >= MaxMembers(g))
			{
				return Error(ErrGuildFull);
			}
			if (g.joinType == 0)
			{
				JoinGuild(r.account, g);
			}
			else
			{
				r.account.guildSrl = g.srl;
				r.account.guildJoinStatus = 1;
				r.account.guildRequestDate = DateTime.Now;
			}
			return new Dictionary<string, object> { { "JOIN_STATUS", r.account.guildJoinStatus }, { "GUILD_MASTER_GSN", g.masterGsn } };
		}

		[Target("getGuildMainInfo")]
		Dictionary<string, object> GetGuildMainInfo(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "GUILD_INFO", GuildInfo(g) },
				{ "GUILD_SEASON_INFO", SeasonInfo() },
				{ "GUILD_DUNGEON_SEASON_INFO", SeasonInfo() },
				{ "GUILD_MERCENARY_LIST", GuildMercenaryList(g) },
			};
			if (r.account.guildLevelSeen > 0 && r.account.guildLevelSeen < g.level)
			{
				answer["LEVEL_UP"] = new Dictionary<string, object> { { "BEFORE_LEVEL", r.account.guildLevelSeen }, { "AFTER_LEVEL", g.level } };
			}
			r.account.guildLevelSeen = g.level;
			foreach (KeyValuePair<string, object> shop in ShopInfo(r, true))
			{
				answer[shop.Key] = shop.Value;
			}
			return answer;
		}

		/// <summary>
		/// The last season's rank reward (GuildRankingReward: 1st, then 2nd-10th) into the gift box, once a
		/// season; SEASON_ID is the current season.
		/// </summary>
		[Target("guildRankSeasonEndReward")]
		Dictionary<string, object> GuildRankSeasonEndReward(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			Dictionary<string, object> answer = new Dictionary<string, object> { { "SEASON_ID", Season() } };
			if (r.account.guildSeasonId < Season())
			{
				// Ranked on the season just ended.
				List<GuildState> all = Guilds().ToList();
				all.ForEach(o => WeekExp(o));
				int exp = g.prevExp;
				int rank = exp <= 0 ? 0 : all.Count(o => o.prevExp > exp) + 1;
				List<Dictionary<string, string>> rewards = data.Table("GuildRankingReward.txt");
				Dictionary<string, string> row = rank == 1 ? rewards.ElementAtOrDefault(0) : rank >= 2 && rank <= 10 ? rewards.ElementAtOrDefault(1) : null;
				if (row != null)
				{
					int crystal = int.Parse(row["crystal"]), point = int.Parse(row["guildpoint"]);
					r.account.AddGift(2, crystal, 1, "Guild rank reward", g.name);
					r.account.AddGift(15, point, 1, "Guild rank reward", g.name);
					answer["RANK"] = rank;
					answer["EXP"] = exp;
					answer["REWARD_GIFT_TYPE_0"] = 2;
					answer["REWARD_GIFT_VALUE_0"] = crystal;
					answer["REWARD_GIFT_TYPE_1"] = 15;
					answer["REWARD_GIFT_VALUE_1"] = point;
				}
				r.account.guildSeasonId = Season();
			}
			return answer;
		}

		/// <summary>
		/// The last guild dungeon season's reward into the gift box, once a season: the guild points (GuildDungeon
		/// guild_point) of the furthest stage the member cleared in it; SEASON_ID is the current season.
		/// </summary>
		[Target("guildDungeonSeasonEndReward")]
		Dictionary<string, object> GuildDungeonSeasonEndReward(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			Dictionary<string, object> answer = new Dictionary<string, object> { { "SEASON_ID", Season() } };
			int point = Cell(GuildDungeonRow(r.account.guildDungeonProgress - 1), "guild_point");
			if (r.account.guildDungeonSeasonId < Season() && r.account.guildDungeonSeason == Season() - 1 && point > 0)
			{
				r.account.AddGift(15, point, 1, "Guild dungeon season reward", g.name);
				answer["REWARD_GIFT_TYPE"] = 15;
				answer["REWARD_GIFT_VALUE"] = point;
			}
			r.account.guildDungeonSeasonId = Season();
			return answer;
		}

		/// <summary>The account leaves its guild; the master must entrust or release it first.</summary>
		[Target("withdrawGuildMember")]
		Dictionary<string, object> WithdrawGuildMember(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null || r.Long("withdrawGsn") != r.account.gsn)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			if (g.masterGsn == r.account.gsn)
			{
				return Error(ErrMasterCannotLeave);
			}
			LeaveGuild(r.account);
			return new Dictionary<string, object>();
		}

		[Target("getGuildJoinRequestList")]
		Dictionary<string, object> GetGuildJoinRequestList(Request r)
		{
			GuildState g;
			Dictionary<string, object> err = AsMaster(r, out g);
			if (err != null)
			{
				return err;
			}
			return new Dictionary<string, object>
			{
				{ "GUILD_JOIN_REQUEST_LIST", accounts.Values.Where(a => a.guildSrl == g.srl && a.guildJoinStatus == 1).Select(a =>
					{
						Character leader = Leader(a);
						return (object)new Dictionary<string, object>
						{
							{ "GSN", a.gsn }, { "NAME", a.name }, { "LEADER_CHARACTER_ID", leader == null ? 0 : leader.id }, { "LEVEL", data.Level(a.exp) },
							{ "TEAM_POWER", TeamPower(a, a.activeUnit) }, { "LAST_LOGIN_TIME", Time(a.guildRequestDate) },
						};
					}).ToList() },
			};
		}

		/// <summary>The master takes (isAccept 1) or turns away (0) a join request: RESULT_JOIN 1 when the player joined.</summary>
		[Target("acceptJoinGuild")]
		Dictionary<string, object> AcceptJoinGuild(Request r)
		{
			GuildState g;
			Dictionary<string, object> err = AsMaster(r, out g);
			if (err != null)
			{
				return err;
			}
			Account a;
			if (!accounts.TryGetValue(r.Long("requestGsn"), out a) || a.guildSrl != g.srl || a.guildJoinStatus != 1)
			{
				return Error(ErrGuildMember);
			}
			if (r.Int("isAccept") == 1)
			{
				if (Members(g).Count() >= MaxMembers(g))
				{
					return Error(ErrGuildFull);
				}
				JoinGuild(a, g);
				return new Dictionary<string, object> { { "RESULT_JOIN", 1 } };
			}
			LeaveGuild(a);
			return new Dictionary<string, object> { { "RESULT_JOIN", 0 } };
		}

		[Target("getGuildConifg")]
		Dictionary<string, object> GetGuildConfig(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			return new Dictionary<string, object>
			{
				{ "GUILD_CONFIG", new Dictionary<string, object> { { "JOIN_CONDITION", g.joinCondition }, { "NOTICE", g.notice }, { "INTRO_MSG", g.intro }, { "JOIN_TYPE", g.joinType } } },
			};
		}

		[Target("configGuild")]
		Dictionary<string, object> ConfigGuild(Request r)
		{
			GuildState g;
			Dictionary<string, object> err = AsMaster(r, out g);
			if (err != null)
			{
				return err;
			}
			g.joinType = r.Int("joinType");
			g.joinCondition = r.Int("joinCondition");
			g.notice = r["notice"];
			g.intro = r["intro"];
			return new Dictionary<string, object>();
		}

		/// <summary>MASTER_INFO, the other members, and whom the account praised today.</summary>
		[Target("getGuildMemberList")]
		Dictionary<string, object> GetGuildMemberList(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			PraiseDay(r.account);
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "GUILD_MEMBER_LIST", Members(g).Where(a => a.gsn != g.masterGsn).Select(a => (object)MemberInfo(a)).ToList() },
				{ "PRAISE_LIST", r.account.praisedToday.Select(p => (object)new Dictionary<string, object> { { "PRAISE_GSN", p } }).ToList() },
			};
			Account master;
			if (accounts.TryGetValue(g.masterGsn, out master))
			{
				answer["MASTER_INFO"] = MemberInfo(master);
			}
			return answer;
		}

		/// <summary>The member found by the form field, in the master's guild and not the master.</summary>
		Dictionary<string, object> OtherMember(Request r, string field, out GuildState g, out Account member)
		{
			member = null;
			Dictionary<string, object> err = AsMaster(r, out g);
			if (err != null)
			{
				return err;
			}
			if (!accounts.TryGetValue(r.Long(field), out member) || member == r.account || GuildOf(member) != g)
			{
				return Error(ErrGuildMember);
			}
			return null;
		}

		[Target("entrustGuildMaster")]
		Dictionary<string, object> EntrustGuildMaster(Request r)
		{
			GuildState g;
			Account member;
			Dictionary<string, object> err = OtherMember(r, "newMasterGsn", out g, out member);
			if (err != null)
			{
				return err;
			}
			g.masterGsn = member.gsn;
			return new Dictionary<string, object>();
		}

		[Target("deportGuildMember")]
		Dictionary<string, object> DeportGuildMember(Request r)
		{
			Account member;
			Dictionary<string, object> err = OtherMember(r, "deportGsn", out _, out member);
			if (err != null)
			{
				return err;
			}
			LeaveGuild(member);
			return new Dictionary<string, object>();
		}

		static void PraiseDay(Account a)
		{
			if (a.praiseDay != DateTime.Today)
			{
				a.praiseDay = DateTime.Today;
				a.praisedToday.Clear();
			}
		}

		/// <summary>Praises another member once a day: a point of contribution for them. Free (no cost setting is served).</summary>
		[Target("praiseGuildMember")]
		Dictionary<string, object> PraiseGuildMember(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			Account member;
			if (!accounts.TryGetValue(r.Long("praiseGsn"), out member) || member == r.account || GuildOf(member) != g)
			{
				return Error(ErrGuildMember);
			}
			PraiseDay(r.account);
			if (r.account.praisedToday.Contains(member.gsn))
			{
				return Error(ErrPraised);
			}
			r.account.praisedToday.Add(member.gsn);
			member.contributiveness++;
			member.weekContributiveness++;
			return new Dictionary<string, object> { { "COST", 0 }, { "PRAISE_COUNT", r.account.praisedToday.Count } };
		}

		/// <summary>The master ends the guild: every member and request is let go.</summary>
		[Target("releaseGuild")]
		Dictionary<string, object> ReleaseGuild(Request r)
		{
			GuildState g;
			Dictionary<string, object> err = AsMaster(r, out g);
			if (err != null)
			{
				return err;
			}
			foreach (Account a in accounts.Values.Where(a => a.guildSrl == g.srl).ToList())
			{
				LeaveGuild(a);
			}
			foreach (Account a in accounts.Values)
			{
				a.foundedGuilds.Remove(g);
			}
			return new Dictionary<string, object>();
		}

		[Target("getArrangeGuildMercenary")]
		Dictionary<string, object> GetArrangeGuildMercenary(Request r)
		{
			if (GuildOf(r.account) == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			return new Dictionary<string, object> { { "ARRANGE_GUILD_MERCENARY_INFO", ArrangedMercenaries(r.account) } };
		}

		/// <summary>The heroes the account lent to its guild (none outside a guild), as ARRANGE_GUILD_MERCENARY_INFO lists them.</summary>
		static List<object> ArrangedMercenaries(Account a)
		{
			return a.guildMercenaries.Select(m => (object)new Dictionary<string, object>
				{ { "CHARACTER_SRL", m.srl }, { "REG_DATE", Time(m.regDate) }, { "RENTAL_COUNT", m.rentalCount } }).ToList();
		}

		List<object> GuildMercenaryList(GuildState g)
		{
			List<object> list = new List<object>();
			foreach (Account a in Members(g))
			{
				foreach (GuildMercenary m in a.guildMercenaries)
				{
					Character c = a.characters.FirstOrDefault(x => x.srl == m.srl);
					if (c != null)
					{
						Dictionary<string, object> d = CharacterInfo(c);
						d["GSN"] = a.gsn;
						d["NAME"] = a.name;
						d["LEVEL"] = data.Level(a.exp);
						d["CHAR_EXP"] = c.exp;
						d["RENTAL_DATE"] = Time(m.rentalDate);
						list.Add(d);
					}
				}
			}
			return list;
		}

		[Target("getGuildMercenaryList")]
		Dictionary<string, object> GetGuildMercenaryList(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			return new Dictionary<string, object> { { "GUILD_MERCENARY_LIST", GuildMercenaryList(g) } };
		}

		/// <summary>Lends one of the account's heroes to the guild (two at most).</summary>
		[Target("setGuildMercenary")]
		Dictionary<string, object> SetGuildMercenary(Request r)
		{
			if (GuildOf(r.account) == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			long srl = r.Long("characterSrl");
			if (!r.account.characters.Any(c => c.srl == srl) || r.account.guildMercenaries.Any(m => m.srl == srl) || r.account.guildMercenaries.Count >= MercenarySlots)
			{
				return Error(ErrMercenary);
			}
			GuildMercenary lent = new GuildMercenary { srl = srl, regDate = DateTime.Now };
			r.account.guildMercenaries.Add(lent);
			return new Dictionary<string, object> { { "GUILD_MERCENARY_SRL", srl }, { "REG_DATE", Time(lent.regDate) } };
		}

		/// <summary>
		/// Takes a lent hero back with its earnings, as the panel counts them: hours lent (up to
		/// mercenaryrentals_max_time minutes) * 100 * (hero class_grade + 1) + rentals * 500 silver.
		/// </summary>
		[Target("recoveryGuildMercenary")]
		Dictionary<string, object> RecoveryGuildMercenary(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			long srl = r.Long("characterSrl");
			GuildMercenary m = r.account.guildMercenaries.FirstOrDefault(x => x.srl == srl);
			Character c = r.account.characters.FirstOrDefault(x => x.srl == srl);
			if (m == null || c == null)
			{
				return Error(ErrMercenary);
			}
			int hours = (int)Math.Min((DateTime.Now - m.regDate).TotalHours, data.Balance("mercenaryrentals_max_time") / 60);
			int grade = Cell(HeroRow(c.id), "class_grade");
			int cost = hours * 100 * (grade + 1) + m.rentalCount * 500;
			r.account.silver += cost;
			r.account.guildMercenaries.Remove(m);
			return new Dictionary<string, object> { { "GUILD_MERCENARY_SRL", srl }, { "COST", cost } };
		}

		[Target("getGuildRankList")]
		Dictionary<string, object> GetGuildRankList(Request r)
		{
			int page = Math.Max(1, r.Int("page"));
			GuildState mine = GuildOf(r.account);
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "GUILD_RANK_LIST", RankOrder().Skip((page - 1) * GuildPage).Take(GuildPage).Select(g => (object)GuildRankInfo(g)).ToList() },
			};
			if (mine != null)
			{
				answer["GUILD_WEEK_EXP"] = WeekExp(mine);
			}
			return answer;
		}

		[Target("getguildRankTotalCount")]
		Dictionary<string, object> GetGuildRankTotalCount(Request r)
		{
			return new Dictionary<string, object> { { "TOTAL_COUNT", Guilds().Count() } };
		}

		/// <summary>The page holding the account's guild; a guild without exp this season is unranked (RANK 0, GUILD_INFO).</summary>
		[Target("getMyGuildRank")]
		Dictionary<string, object> GetMyGuildRank(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			int rank = GuildRank(g);
			if (rank <= 0)
			{
				return new Dictionary<string, object> { { "RANK", 0 }, { "GUILD_INFO", GuildRankInfo(g) } };
			}
			List<GuildState> order = RankOrder();
			int page = order.IndexOf(g) / GuildPage + 1;
			return new Dictionary<string, object>
			{
				{ "RANK", rank }, { "PAGE", page },
				{ "GUILD_RANK_LIST", order.Skip((page - 1) * GuildPage).Take(GuildPage).Select(o => (object)GuildRankInfo(o)).ToList() },
			};
		}

		/// <summary>The row of GuildDungeon.txt, or null.</summary>
		Dictionary<string, string> GuildDungeonRow(int id)
		{
			return data.Table("GuildDungeon.txt").FirstOrDefault(x => x["dungeon_id"] == id.ToString());
		}

		/// <summary>Starts the account's and its guild's dungeon over when a new season begins.</summary>
		static void GuildDungeonSeason(Account a, GuildState g)
		{
			if (a.guildDungeonSeason != Season())
			{
				a.guildDungeonSeason = Season();
				a.guildDungeonProgress = 1;
				a.guildDungeonScore = 0;
				a.guildDungeonHeroes.Clear();
				a.guildDungeonEnemies.Clear();
			}
			if (g.dungeonSeason != Season())
			{
				g.dungeonSeason = Season();
				g.huntingPoint = 0;
				g.dungeonScore = 0;
			}
		}

		Dictionary<string, object> GuildDungeonMember(Account a)
		{
			Character leader = Leader(a);
			return new Dictionary<string, object>
			{
				{ "GSN", a.gsn }, { "NAME", a.name }, { "LEADER_CHARACTER_ID", leader == null ? 0 : leader.id }, { "LEVEL", data.Level(a.exp) },
				{ "SCORE", a.guildDungeonSeason == Season() ? a.guildDungeonScore : 0 }, { "PROGRESS_DUNGEON_ID", a.guildDungeonSeason == Season() ? a.guildDungeonProgress : 1 },
			};
		}

		/// <summary>The heroes placed or fought with, as CHARACTER_LIST, and the six slots as SLOT_INFO.</summary>
		void GuildDungeonTeam(Account a, Dictionary<string, object> answer)
		{
			answer["CHARACTER_LIST"] = a.guildDungeonHeroes.Select(h => (object)new Dictionary<string, object>
			{
				{ "CHARACTER_SRL", h.Key }, { "CURRENT_HP", h.Value.hp }, { "IS_DEAD", h.Value.dead },
				{ "DEAD_TIME", h.Value.dead ? Time(h.Value.deadTime) : null }, { "IS_JOINED_BATTLE", h.Value.joined },
			}).ToList();
			Dictionary<string, object> slots = new Dictionary<string, object>();
			for (int i = 0; i < 6; i++)
			{
				slots["SLOT_" + i] = a.guildDungeonSlots[i];
			}
			answer["SLOT_INFO"] = slots;
		}

		/// <summary>
		/// The guild dungeon: the guild's hunting points and score, the account's stage, team and heroes, and
		/// the members' progress. Enemies start whole each battle (the result reports no enemy state).
		/// </summary>
		[Target("enterGuildDungeon")]
		Dictionary<string, object> EnterGuildDungeon(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			GuildDungeonSeason(r.account, g);
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "GUILD_INFO", new Dictionary<string, object> { { "GUILD_SRL", g.srl }, { "NAME", g.name }, { "HUNTING_POINT", g.huntingPoint }, { "SCORE", g.dungeonScore } } },
				{ "GUILD_DUNGEON_PROGRESS_INFO", new Dictionary<string, object> { { "PROGRESS_DUNGEON_ID", r.account.guildDungeonProgress }, { "LAST_DATE", Time(r.account.guildDungeonLastDate) } } },
				{ "CLEAR_LIST", Members(g).Select(m => (object)GuildDungeonMember(m)).ToList() },
				{ "ENEMY_CHARACTER_LIST", r.account.guildDungeonEnemies.Select(e => (object)new Dictionary<string, object>
					{ { "DUNGEON_ID", r.account.guildDungeonProgress }, { "CHARACTER_INDEX", e.Key }, { "HP", e.Value }, { "IS_DEAD", e.Value <= 0 } }).ToList() },
			};
			GuildDungeonTeam(r.account, answer);
			return answer;
		}

		/// <summary>
		/// The team for the guild dungeon: six hero serials (-1 empty), the account's own. A hero new to the
		/// dungeon starts at its table hp.
		/// </summary>
		[Target("setGuildDungeonCharacterSlot")]
		Dictionary<string, object> SetGuildDungeonCharacterSlot(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			long[] slots;
			try
			{
				slots = JsonSerializer.Deserialize<long[]>(r["slots"]);
			}
			catch (JsonException)
			{
				return Error(ErrUnknownTarget);
			}
			if (slots == null || slots.Length != 6 || slots.Any(s => s != -1 && !r.account.characters.Any(c => c.srl == s)))
			{
				return Error(ErrUnknownTarget);
			}
			GuildDungeonSeason(r.account, g);
			// A season's team counts every hero placed in it (mercenarydungeon_max_char at most).
			if (r.account.guildDungeonHeroes.Keys.Union(slots.Where(s => s != -1)).Count() > data.Balance("mercenarydungeon_max_char"))
			{
				return Error(ErrGuildDungeonTeam);
			}
			r.account.guildDungeonSlots = slots;
			foreach (long srl in slots.Where(s => s != -1 && !r.account.guildDungeonHeroes.ContainsKey(s)))
			{
				int id = r.account.characters.First(c => c.srl == srl).id;
				r.account.guildDungeonHeroes[srl] = new GuildDungeonHero { hp = Cell(data.Table("CharacterInfo.txt").FirstOrDefault(x => x["character_id"] == id.ToString()), "hp") };
			}
			Dictionary<string, object> answer = new Dictionary<string, object>();
			GuildDungeonTeam(r.account, answer);
			return answer;
		}

		/// <summary>Starts the battle of the account's current stage, with at least one living hero placed.</summary>
		[Target("startUserGuildDungeon")]
		Dictionary<string, object> StartUserGuildDungeon(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			GuildDungeonSeason(r.account, g);
			int id = r.Int("dungeonId");
			if (id != r.account.guildDungeonProgress || GuildDungeonRow(id) == null)
			{
				return Error(ErrGuildDungeonStage);
			}
			if (!r.account.guildDungeonSlots.Any(s => s != -1 && r.account.guildDungeonHeroes.TryGetValue(s, out GuildDungeonHero h) && !h.dead))
			{
				return Error(ErrGuildDungeonTeam);
			}
			r.account.guildDungeonBattle = id;
			r.account.guildDungeonLastDate = DateTime.Now;
			return new Dictionary<string, object>();
		}

		/// <summary>
		/// The end of a guild dungeon battle: the heroes keep the hp and deaths reported, and a lost battle's
		/// enemies theirs (enemyindex/enemyhp/enemydead) for the next try; the score counts for the account and
		/// the guild; a win clears the stage, for its hunting_point, guild_exp and guild_point (GUILD_POINT,
		/// added to the account).
		/// </summary>
		[Target("userGuildDungeonResult")]
		Dictionary<string, object> UserGuildDungeonResult(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			Account a = r.account;
			Dictionary<string, string> row = GuildDungeonRow(a.guildDungeonBattle);
			if (row == null)
			{
				return Error(ErrGuildDungeonBattle);
			}
			a.guildDungeonBattle = 0;
			long[] srls;
			int[] hps, dead, enemies, enemyHps, enemyDead;
			try
			{
				srls = JsonSerializer.Deserialize<long[]>(r["srl"]) ?? new long[0];
				hps = JsonSerializer.Deserialize<int[]>(r["hp"]) ?? new int[0];
				dead = JsonSerializer.Deserialize<int[]>(r["dead"]) ?? new int[0];
				enemies = JsonSerializer.Deserialize<int[]>(r["enemyindex"]) ?? new int[0];
				enemyHps = JsonSerializer.Deserialize<int[]>(r["enemyhp"]) ?? new int[0];
				enemyDead = JsonSerializer.Deserialize<int[]>(r["enemydead"]) ?? new int[0];
			}
			catch (JsonException)
			{
				return Error(ErrUnknownTarget);
			}
			for (int i = 0; i < srls.Length && i < hps.Length && i < dead.Length; i++)
			{
				GuildDungeonHero h;
				if (a.guildDungeonHeroes.TryGetValue(srls[i], out h))
				{
					h.hp = hps[i];
					h.joined = true;
					if (dead[i] == 1 && !h.dead)
					{
						h.dead = true;
						h.deadTime = DateTime.Now;
					}
				}
			}
			int score = Math.Max(0, r.Int("score"));
			a.guildDungeonScore += score;
			g.dungeonScore += score;
			Dictionary<string, object> answer = new Dictionary<string, object>();
			a.guildDungeonEnemies.Clear();
			for (int i = 0; i < enemies.Length && i < enemyHps.Length && i < enemyDead.Length; i++)
			{
				a.guildDungeonEnemies[enemies[i]] = enemyDead[i] == 1 ? 0 : enemyHps[i];
			}
			if (r.Int("win") == 1)
			{
				a.guildDungeonEnemies.Clear();
				a.guildDungeonProgress++;
				g.huntingPoint += Cell(row, "hunting_point");
				AddGuildExp(g, Cell(row, "guild_exp"));
				a.contributiveness += Cell(row, "guild_exp");
				a.weekContributiveness += Cell(row, "guild_exp");
				a.guildPoint += Cell(row, "guild_point");
				answer["GUILD_POINT"] = Cell(row, "guild_point");
			}
			return answer;
		}

		/// <summary>The guild's members by this season's guild dungeon score.</summary>
		[Target("getGuildDungeonUserList")]
		Dictionary<string, object> GetGuildDungeonUserList(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			return new Dictionary<string, object>
			{
				{ "USER_LIST", Members(g).Select(m => GuildDungeonMember(m)).OrderByDescending(m => (int)m["SCORE"]).Select(m => (object)m).ToList() },
			};
		}

		/// <summary>The guilds by this season's guild dungeon score.</summary>
		[Target("getGuildDungeonGuildList")]
		Dictionary<string, object> GetGuildDungeonGuildList(Request r)
		{
			return new Dictionary<string, object>
			{
				{ "GUILD_LIST", Guilds().Select(o => new Dictionary<string, object> { { "SRL", o.srl }, { "NAME", o.name }, { "SCORE", o.dungeonSeason == Season() ? o.dungeonScore : 0 } })
					.OrderByDescending(o => (int)o["SCORE"]).Select(o => (object)o).ToList() },
			};
		}

		/// <summary>The members who cleared the stage (their progress is past it).</summary>
		[Target("getGuildDungeonClearUserList")]
		Dictionary<string, object> GetGuildDungeonClearUserList(Request r)
		{
			GuildState g = GuildOf(r.account);
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNoGuild);
			}
			int id = r.Int("dungeonId");
			return new Dictionary<string, object>
			{
				{ "CLEAR_LIST", Members(g).Where(m => m.guildDungeonSeason == Season() && m.guildDungeonProgress > id).Select(m => (object)GuildDungeonMember(m)).ToList() },
			};
		}
	}
}
