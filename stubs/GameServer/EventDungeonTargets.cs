// Stands in for the game's server: the event dungeons of the PvE map (the events open now, their start
// and result; a once-only event is recorded when cleared).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class Account
	{
		/// <summary>The once-only event dungeons cleared: { event srl, base id }.</summary>
		public List<long[]> eventOnce = new List<long[]>();
		/// <summary>The event of the event dungeon battle started and not yet reported, 0 for none.</summary>
		public long eventBattle;
	}

	public partial class GameServer
	{
		/// <summary>ERROR: a once-only event dungeon already cleared.</summary>
		public const int ErrEventOnce = 505;

		/// <summary>An event dungeon: a PvE base played against a boss, with its own AP, mission and rewards.</summary>
		class EventDungeonDef
		{
			public long srl;
			public int baseId, ap, boss, bossHp, bossLevel, once, missionValue;
			public string name, mission;
			/// <summary>{ type, value, count }: the main rewards of a win, and the sub rewards of the kill.</summary>
			public int[][] main, sub;
		}

		/// <summary>The event dungeons this server runs (each open until a week from today).</summary>
		static readonly EventDungeonDef[] eventDungeons =
		{
			new EventDungeonDef { srl = 1, baseId = 101, ap = 3, boss = 107, bossHp = 1500, bossLevel = 2, missionValue = 10, name = "Knight Lord's Field",
				mission = "Win within 10 turns.", main = new[] { new[] { 7, 1001, 1 } }, sub = new[] { new[] { 14, 101, 10 } } },
			new EventDungeonDef { srl = 2, baseId = 101, ap = 5, boss = 105, bossHp = 300, bossLevel = 1, once = 1, missionValue = 12, name = "Dark Wizard (once)",
				mission = "Win within 12 turns.", main = new[] { new[] { 2, 20, 1 } }, sub = new[] { new[] { 1, 1000, 1 } } },
		};

		static List<object> EventRewards(int[][] rewards)
		{
			return rewards.Select(x => (object)new Dictionary<string, object> { { "TYPE", x[0] }, { "VALUE", x[1] }, { "COUNT", x[2] } }).ToList();
		}

		/// <summary>INSTANT_STAGE_ONCE: the account's cleared once-only events, as the result screen reads them.</summary>
		static List<object> EventOnce(Account a)
		{
			return a.eventOnce.Select(x => (object)new Dictionary<string, object> { { "EVENT", x[0] }, { "PARAM1", x[1] } }).ToList();
		}

		/// <summary>EVENT_LIST: the event dungeons open now, each row the fields the PvE map reads.</summary>
		[Target("getPvEEventInfo")]
		Dictionary<string, object> GetPvEEventInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<object> list = eventDungeons.Select(e => (object)new Dictionary<string, object>
			{
				{ "EVENT_SRL", e.srl }, { "BASE_ID", e.baseId }, { "END_DATE", Time(DateTime.Today.AddDays(7)) }, { "NAME", e.name }, { "AP", e.ap },
				{ "MAP_FEATURE", 1 }, { "MISSION_TYPE", 1 }, { "MISSION_PARAM", 0 }, { "MISSION_VALUE", e.missionValue }, { "MISSION_DESC", e.mission },
				{ "USER_WIN_KILL_LEADER", true }, { "TURN_LIMIT", 15 }, { "BOSSMONSTER_CHARACTER_ID", e.boss }, { "BOSSMONSTER_HP", e.bossHp },
				{ "BOSSMONSTER_LEVEL", e.bossLevel }, { "BOSSMONSTER_STRENGTH_GRADE", 0 }, { "BOSSMONSTER_SKILL_LEVEL", 1 }, { "BOSSMONSTER_SCALE", 1.2 },
				{ "REWARD_STYLE", 0 }, { "USER_LEVEL", 0 }, { "VIP_LEVEL", 0 }, { "ONCE", e.once },
				{ "MAIN_REWARD", EventRewards(e.main) }, { "SUB_REWARD", EventRewards(e.sub) },
			}).ToList();
			return new Dictionary<string, object> { { "EVENT_LIST", list } };
		}

		/// <summary>
		/// Starts an event dungeon: the event must run on that base and a once-only one not be cleared; its
		/// AP is spent and a friend helper lent as for a PvE base.
		/// </summary>
		[Target("startUserEventDungeon")]
		Dictionary<string, object> StartUserEventDungeon(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			EventDungeonDef e = eventDungeons.FirstOrDefault(x => x.srl == r.Long("eventsrl") && x.baseId == r.Int("baseId"));
			if (e == null)
			{
				return Error(ErrBaseLocked);
			}
			if (a.eventOnce.Any(x => x[0] == e.srl && x[1] == e.baseId))
			{
				return Error(ErrEventOnce);
			}
			Dictionary<string, object> answer = StartBattle(r, e.ap, e.baseId);
			if (!answer.ContainsKey("ERROR"))
			{
				a.eventBattle = e.srl;
			}
			return answer;
		}

		/// <summary>
		/// The result of the started event dungeon: a win gives ten exp a spent AP and the main and sub
		/// rewards, and records a once-only event; INSTANT_STAGE_ONCE lists the cleared ones.
		/// </summary>
		[Target("userEventDungeonResult")]
		Dictionary<string, object> UserEventDungeonResult(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			EventDungeonDef e = eventDungeons.FirstOrDefault(x => x.srl == r.Long("eventsrl"));
			if (e == null || a.eventBattle != e.srl || a.battleBase != r.Int("baseId"))
			{
				return Error(ErrNoBattle);
			}
			bool win = r.Int("win") == 1;
			a.eventBattle = 0;
			if (win && e.once == 1)
			{
				a.eventOnce.Add(new[] { e.srl, e.baseId });
			}
			Dictionary<string, object> answer = BattleResult(a, e.ap * 10, e.main.Concat(e.sub), win);
			answer["INSTANT_STAGE_ONCE"] = EventOnce(a);
			return answer;
		}
	}
}
