// Stands in for the game server's PvP ranking event: a week-long event (Monday to Sunday) that every war
// player joins by entering the war; the score is the player's land, the rank its place among the joined.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The ranking event joined last, and the frozen result of the one before it.</summary>
		public int rankEventSrl;
		public int rankPrevSrl, rankPrevRank, rankPrevScore, rankPrevGrade;
		public bool rankRewardDue;
	}

	public partial class GameServer
	{
		public const int ErrRankEventNoReward = 896;
		static readonly DateTime RankEventEpoch = new DateTime(2026, 1, 5);

		/// <summary>The serial of the week's event holding the given day (1 from the epoch's week).</summary>
		public static int RankEventSrl(DateTime t)
		{
			return (int)((t.Date - RankEventEpoch).TotalDays / 7) + 1;
		}

		/// <summary>The joined players of an event, best first, with their score: land while it runs, the frozen score after.</summary>
		List<KeyValuePair<Account, int>> RankEventBoard(int srl)
		{
			return accounts.Values.Where(o => srl > 0 && (o.rankEventSrl == srl || o.rankPrevSrl == srl))
				.Select(o => new KeyValuePair<Account, int>(o, o.rankEventSrl == srl ? o.pvpLand : o.rankPrevScore))
				.OrderByDescending(x => x.Value).ThenBy(x => x.Key.gsn).ToList();
		}

		int RankEventRank(Account a, int srl)
		{
			return RankEventBoard(srl).FindIndex(x => x.Key == a) + 1;
		}

		/// <summary>PRE_SEASON_RANKERS: the players of the last ended week's event placed in its rank-range tiers (condition 1), each a JSON text {GSN, NAME}.</summary>
		List<object> PreSeasonRankers()
		{
			List<Dictionary<string, string>> tiers = data.Table("RankingEvent_Ranking_Reward.txt").Where(x => Cell(x, "condition_type") == 1).ToList();
			return RankEventBoard(RankEventSrl(DateTime.Now) - 1).Select((x, i) => new { x.Key, rank = i + 1 })
				.Where(x => tiers.Any(t => Cell(t, "condition_value_min") <= x.rank && x.rank <= Cell(t, "condition_value_max")))
				.Select(x => (object)JsonSerializer.Serialize(new Dictionary<string, object> { { "GSN", x.Key.gsn }, { "NAME", x.Key.name } })).ToList();
		}

		/// <summary>On entering the war: an older event joined is frozen as the previous record (its reward then due), the current one joined.</summary>
		void JoinRankEvent(Account a)
		{
			int cur = RankEventSrl(DateTime.Now);
			if (a.rankEventSrl > 0 && a.rankEventSrl < cur)
			{
				a.rankPrevRank = RankEventRank(a, a.rankEventSrl);
				a.rankPrevSrl = a.rankEventSrl;
				a.rankPrevScore = a.pvpLand;
				a.rankPrevGrade = a.pvpGrade;
				a.rankRewardDue = true;
			}
			a.rankEventSrl = cur;
		}

		/// <summary>The reward tiers (RankingEvent_Ranking_Reward): condition 1 a rank range, any other a percent range (0 to the client); GRADE_ID the tier's PvP grade (ranking_grade_id, PvP_Grade's id).</summary>
		List<object> RankEventRewards()
		{
			List<Dictionary<string, string>> rows = data.Table("RankingEvent_Ranking_Reward.txt");
			return rows.Select(x =>
			{
				Dictionary<string, object> d = new Dictionary<string, object>
				{
					{ "GRADE_ID", Cell(x, "ranking_grade_id") }, { "CONDITION_TYPE", Cell(x, "condition_type") == 1 ? 1 : 0 }, { "NAME", x["name"] },
					{ "CONDITION_VALUE_MIN", Cell(x, "condition_value_min") }, { "CONDITION_VALUE_MAX", Cell(x, "condition_value_max") },
				};
				for (int n = 0; n < 4; n++)
				{
					d["REWARD_TYPE_" + n] = Cell(x, "reward_type_" + n);
					d["REWARD_VALUE_" + n] = Cell(x, "reward_value_" + n);
					d["REWARD_COUNT_" + n] = Cell(x, "reward_count_" + n);
				}
				return (object)d;
			}).ToList();
		}

		/// <summary>Adds the event keys of enterPvPWarSceneInfo: the running event, the previous record and GET_REWARD.</summary>
		void AddRankEvent(Account a, Dictionary<string, object> answer)
		{
			int cur = RankEventSrl(DateTime.Now);
			DateTime start = RankEventEpoch.AddDays(7 * (cur - 1)), end = start.AddDays(7).AddSeconds(-1);
			Dictionary<string, string> map = data.Table("PvPUserBaseMapInfo.txt").FirstOrDefault();
			answer["PVP_RANK_EVENT"] = new Dictionary<string, object>
			{
				{ "EVENT_SRL", cur }, { "TOTAL_USER_COUNT", RankEventBoard(cur).Count }, { "REWARDS", RankEventRewards() },
				{ "EVENT_INFO", new Dictionary<string, object> { { "EVENT_NAME", "Weekly ranking event " + cur }, { "START_DATE", Time(start) }, { "END_DATE", Time(end) }, { "START_TIME", Time(start) }, { "END_TIME", Time(end) } } },
				{ "MAP_INFO", new Dictionary<string, object> { { "MAP_ID", map == null ? 0 : Cell(map, "map_id") }, { "TIP_TEXT_BEFORE", "Win land to rank." }, { "TIP_TEXT_ING", "Every land won is a point." } } },
			};
			if (a.rankPrevRank > 0)
			{
				answer["PREV_RANK_RECORD"] = new Dictionary<string, object>
				{
					{ "EVENT_SRL", a.rankPrevSrl }, { "RANK", a.rankPrevRank }, { "GRADE", a.rankPrevGrade }, { "SCORE", a.rankPrevScore }, { "REWARDS", RankEventRewards() },
				};
			}
			if (a.rankRewardDue)
			{
				answer["GET_REWARD"] = 1;
			}
		}

		/// <summary>A page (10 rows) of an event's board, with the caller's rank when it joined.</summary>
		Dictionary<string, object> RankEventPage(Request r, int page, bool pageOfMine)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<KeyValuePair<Account, int>> board = RankEventBoard(r.Int("eventsrl"));
			int mine = board.FindIndex(x => x.Key == r.account) + 1;
			Dictionary<string, object> answer = new Dictionary<string, object> { { "TOTAL_COUNT", board.Count } };
			if (mine > 0)
			{
				answer["MY_RANK"] = mine;
				if (pageOfMine)
				{
					page = (mine - 1) / RankPage;
					answer["PAGE"] = page;
				}
			}
			else if (pageOfMine)
			{
				return answer;
			}
			answer["RANKLIST"] = board.Skip(Math.Max(0, page) * RankPage).Take(RankPage).Select(x => (object)new Dictionary<string, object>
			{
				{ "GSN", x.Key.gsn }, { "NAME", x.Key.name }, { "EXP", x.Key.exp }, { "RANK_POINT", x.Value }, { "GRADE", x.Key.pvpGrade },
			}).ToList();
			return answer;
		}

		[Target("getPvpRankingEventMyRank")]
		Dictionary<string, object> GetPvpRankingEventMyRank(Request r)
		{
			return RankEventPage(r, 0, true);
		}

		[Target("getPvpRankingEventRankPerPage")]
		Dictionary<string, object> GetPvpRankingEventRankPerPage(Request r)
		{
			return RankEventPage(r, r.Int("rankpage"), false);
		}

		[Target("getPvpPrevRankingEventMyRank")]
		Dictionary<string, object> GetPvpPrevRankingEventMyRank(Request r)
		{
			return RankEventPage(r, 0, true);
		}

		[Target("getPvpPrevRankingEventRankPerPage")]
		Dictionary<string, object> GetPvpPrevRankingEventRankPerPage(Request r)
		{
			return RankEventPage(r, r.Int("rankpage"), false);
		}

		/// <summary>The reward of the previous event's tier (first match of rank, then percent) into the gift box, once.</summary>
		[Target("pvpRankingEventEndReward")]
		Dictionary<string, object> PvpRankingEventEndReward(Request r)
		{
			Account a = r.account;
			if (a == null || !a.rankRewardDue)
			{
				return Error(a == null ? ErrNoAccount : ErrRankEventNoReward);
			}
			a.rankRewardDue = false;
			int total = Math.Max(1, RankEventBoard(a.rankPrevSrl).Count), percent = a.rankPrevRank * 100 / total;
			Dictionary<string, string> tier = data.Table("RankingEvent_Ranking_Reward.txt").FirstOrDefault(x =>
			{
				int v = Cell(x, "condition_type") == 1 ? a.rankPrevRank : percent;
				return Cell(x, "condition_value_min") <= v && v <= Cell(x, "condition_value_max");
			});
			List<object> list = new List<object>();
			for (int n = 0; tier != null && n < 4; n++)
			{
				int type = Cell(tier, "reward_type_" + n);
				if (type > 0)
				{
					int value = Cell(tier, "reward_value_" + n), count = Cell(tier, "reward_count_" + n);
					a.AddGift(type, value, count, "PvP ranking event reward", tier["name"]);
					list.Add(new Dictionary<string, object> { { "type", type }, { "value", value }, { "count", count } });
				}
			}
			return new Dictionary<string, object>
			{
				{ "RANK", a.rankPrevRank }, { "GRADE", a.rankPrevGrade }, { "SCORE", a.rankPrevScore }, { "WIN", a.pvpAttackWin }, { "LOSE", a.pvpAttackLost }, { "REWARD_LIST", list },
			};
		}
	}
}
