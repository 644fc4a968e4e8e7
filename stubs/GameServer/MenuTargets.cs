// Stands in for the game's server: the main menu's targets (free rewards, gift box, daily quests,
// coupons, login reward, custom score and monster-hunting events, maintenance notice).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	/// <summary>One gift waiting in the account's gift box.</summary>
	public class Gift
	{
		public long srl;
		public int type;
		public int value;
		public int count;
		public string message;
		public string from;
		public DateTime expire;
	}

	/// <summary>A coupon event: the codes it takes and the rewards (gift type, value, count) a code brings.</summary>
	public class CouponEventInfo
	{
		public long srl;
		public int type;
		public string name;
		public string desc;
		public List<string> codes = new List<string>();
		public List<int[]> rewards = new List<int[]>();
	}

	public partial class Account
	{
		public List<Gift> gifts = new List<Gift>();
		public DateTime gatherCrystalTime;
		public DateTime freeApTime;
		/// <summary>The day the VIP rewards below were claimed on (they come back each day).</summary>
		public DateTime vipRewardDay;
		public List<string> vipRewards = new List<string>();
		/// <summary>The day the quest counts below belong to (daily quests start over each day).</summary>
		public DateTime questDay;
		/// <summary>quest id -> times done today</summary>
		public Dictionary<int, int> questCounts = new Dictionary<int, int>();
		public List<int> questRewards = new List<int>();
		/// <summary>Coupon codes used, as "event srl:code".</summary>
		public List<string> coupons = new List<string>();
		/// <summary>The days the account came to the main menu during the login reward event.</summary>
		public List<DateTime> loginDays = new List<DateTime>();
		/// <summary>login reward day -> 0 the reward taken, 1 the VIP reward taken too</summary>
		public Dictionary<int, int> loginRewards = new Dictionary<int, int>();
		/// <summary>The custom event score (earned in its mode's battles) and the score rewards taken.</summary>
		public int customEventScore;
		public List<int> customEventRewards = new List<int>();
		/// <summary>monster-hunting group -> monsters of the group hunted; the groups whose reward was taken.</summary>
		public Dictionary<int, int> huntCounts = new Dictionary<int, int>();
		public List<int> huntRewards = new List<int>();

		/// <summary>Puts a gift in the gift box (kept a week).</summary>
		public Gift AddGift(int type, int value, int count, string message, string from)
		{
			Gift g = new Gift { srl = gsn * 10000 + nextSrl++, type = type, value = value, count = count, message = message, from = from, expire = DateTime.Now.AddDays(7) };
			gifts.Add(g);
			giftCount = gifts.Count;
			return g;
		}

		/// <summary>Today's daily quest progress, started over on a new day.</summary>
		public void QuestDay()
		{
			if (questDay != DateTime.Today)
			{
				questDay = DateTime.Today;
				questCounts.Clear();
				questRewards.Clear();
			}
		}

		/// <summary>Counts one more of the daily quest done today.</summary>
		public void AddQuestCount(int questId)
		{
			QuestDay();
			questCounts[questId] = (questCounts.TryGetValue(questId, out int n) ? n : 0) + 1;
		}
	}

	public partial class GameServer
	{
		/// <summary>ERROR answered for a reward already received (today, or this window).</summary>
		public const int ErrAlreadyReceived = 104;
		/// <summary>ERROR answered for a gift not in the box, or a quest not done.</summary>
		public const int ErrNotReady = 105;
		/// <summary>ERROR answered for a coupon code the event does not take.</summary>
		public const int ErrBadCoupon = 201;
		/// <summary>ERROR answered for a coupon code this account already used.</summary>
		public const int ErrCouponUsed = 202;
		public const int ErrCrystalLack = 7, ErrApFull = 514, ErrCharacterSlot = 601, ErrWeaponSlot = 710;

		/// <summary>The maintenance notice getMaintenanceNotice answers (empty: none); operator.json sets it.</summary>
		public string maintenanceNotice = string.Empty;

		/// <summary>The coupon events this server runs: a one-code welcome coupon and a many-code gift coupon.</summary>
		public readonly List<CouponEventInfo> couponEvents = new List<CouponEventInfo>
		{
			new CouponEventInfo { srl = 2, type = 6, name = "Welcome coupon", desc = "Enter your welcome code.", codes = { "WELCOME", "HELLO" }, rewards = { new[] { 2, 100, 1 }, new[] { 1, 5000, 1 } } },
			new CouponEventInfo { srl = 1, type = 9, name = "Gift coupons", desc = "Each gift code once.", codes = { "GIFT1", "GIFT2" }, rewards = { new[] { 4, 10000, 3 } } },
		};

		/// <summary>The MainmenuReward row of the key, null if the table has none.</summary>
		Dictionary<string, string> FreeReward(string key)
		{
			return data.Table("MainmenuReward.txt").FirstOrDefault(row => row["key"] == key);
		}

		/// <summary>The VipInfo row the account's points reach.</summary>
		Dictionary<string, string> VipRow(Account a)
		{
			return data.Table("VipInfo.txt").Where(row => int.Parse(row["vip_point"]) <= a.vipPoint).OrderBy(row => int.Parse(row["vip_point"])).LastOrDefault();
		}

		static int Cell(Dictionary<string, string> row, string column)
		{
			return row != null && row.TryGetValue(column, out string v) && int.TryParse(v, out int n) ? n : 0;
		}

		/// <summary>
		/// Credits one reward (gift type, value, count) to the account and answers it as the game's
		/// reward readers take it: GIFT_TYPE, GIFT_VALUE and ITEM / NEWCHAR / WEAPON / AP as the type needs.
		/// </summary>
		Dictionary<string, object> Grant(Account a, int type, int value, int count)
		{
			Dictionary<string, object> d = new Dictionary<string, object> { { "GIFT_TYPE", type }, { "GIFT_VALUE", value } };
			switch (type)
			{
				case 1: a.silver += value; break;
				case 2: a.crystal += value; break;
				case 3: a.stone += value; break;
				case 5: a.honor += value; break;
				case 8: a.strengthStone += value; break;
				case 11: a.resurrectionStone += value; break;
				case 15: a.guildPoint += value; break;
				case 16: a.arenaPoint += value; break;
				case 4:
					a.items[value] = (a.items.TryGetValue(value, out int had) ? had : 0) + count;
					d["ITEM"] = new Dictionary<string, object> { { "ITEM_ID", value }, { "ITEM_CNT", count } };
					break;
				case 6:
					Character c = a.AddCharacter(value);
					Dictionary<string, object> info = CharacterInfo(c);
					info["LEVEL"] = 0;
					d["NEWCHAR"] = info;
					break;
				case 7:
					a.weapons[value] = (a.weapons.TryGetValue(value, out int w) ? w : 0) + 1;
					d["WEAPON"] = new Dictionary<string, object> { { "WEAPON_ID", value } };
					break;
				case 9:
					a.ap += value;
					d["AP"] = a.ap;
					d["AP_UPDATED_TIME"] = new DateTimeOffset(a.apUpdated).ToUnixTimeMilliseconds();
					break;
				case 14:
					a.soulstones[value] = a.soulstones.GetValueOrDefault(value) + count;
					d["CHARACTER_ID"] = value;
					d["NUM"] = a.soulstones[value];
					break;
			}
			return d;
		}

		/// <summary>Refuses a hero or weapon reward the account has no room for (null when it fits).</summary>
		Dictionary<string, object> NoRoom(Account a, IEnumerable<int> types)
		{
			if (types.Contains(6) && a.characters.Count >= a.characterSlot)
			{
				return Error(ErrCharacterSlot);
			}
			if (types.Contains(7) && a.weapons.Values.Sum() >= a.weaponSlot)
			{
				return Error(ErrWeaponSlot);
			}
			return null;
		}

		/// <summary>The free crystals, once per the freeCrystal row's cooldown (minutes).</summary>
		[Target("gatherCrystal")]
		Dictionary<string, object> GatherCrystal(Request r)
		{
			Dictionary<string, string> row = FreeReward("freeCrystal");
			if (r.account == null || row == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			DateTime now = DateTime.Now;
			if (r.account.gatherCrystalTime.AddMinutes(Cell(row, "time_value")) > now)
			{
				return Error(ErrAlreadyReceived);
			}
			r.account.gatherCrystalTime = now;
			r.account.crystal += Cell(row, "reward_value");
			return new Dictionary<string, object> { { "CRYSTAL", Cell(row, "reward_value") }, { "TIME_STAMP", Time(now) } };
		}

		/// <summary>
		/// The free AP, once in each of the freeAP row's time windows ("begin~end/..."), while AP is below
		/// the level's cap.
		/// </summary>
		[Target("gatherFreeAP")]
		Dictionary<string, object> GatherFreeAP(Request r)
		{
			Dictionary<string, string> row = FreeReward("freeAP");
			if (r.account == null || row == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			DateTime now = DateTime.Now;
			foreach (string window in row["time_value"].Split('/'))
			{
				string[] t = window.Split('~');
				DateTime begin = DateTime.Parse(t[0]), end = DateTime.Parse(t[1]);
				if (begin == end)
				{
					end = end.AddDays(1).AddTicks(-1);
				}
				if (now < begin || now >= end)
				{
					continue;
				}
				if (r.account.freeApTime >= begin && r.account.freeApTime < end)
				{
					return Error(ErrAlreadyReceived);
				}
				if (r.account.ap >= data.MaxAp(r.account.exp))
				{
					return Error(ErrApFull);
				}
				r.account.freeApTime = now;
				r.account.ap += Cell(row, "reward_value");
				return new Dictionary<string, object>
				{
					{ "AP", r.account.ap }, { "AP_UPDATED_TIME", new DateTimeOffset(r.account.apUpdated).ToUnixTimeMilliseconds() }, { "TIME_STAMP", Time(now) },
				};
			}
			return Error(ErrNotReady);
		}

		/// <summary>
		/// A VIP daily reward (rewardName: reward_quickbattle_ticket or reward_resurrection): the count is
		/// the VIP level's column of that name, once a day.
		/// </summary>
		[Target("gatherVipReward")]
		Dictionary<string, object> GatherVipReward(Request r)
		{
			Dictionary<string, string> row = FreeReward(r["rewardName"]);
			if (r.account == null || row == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			int count = Cell(VipRow(r.account), r["rewardName"]);
			if (count <= 0)
			{
				return Error(ErrNotReady);
			}
			if (r.account.vipRewardDay != DateTime.Today)
			{
				r.account.vipRewardDay = DateTime.Today;
				r.account.vipRewards.Clear();
			}
			if (r.account.vipRewards.Contains(r["rewardName"]))
			{
				return Error(ErrAlreadyReceived);
			}
			r.account.vipRewards.Add(r["rewardName"]);
			int type = Cell(row, "reward_type");
			// An item comes as count of the row's item; a currency as that amount.
			Dictionary<string, object> gift = type == 4 ? Grant(r.account, type, Cell(row, "reward_value"), count) : Grant(r.account, type, count, 1);
			return new Dictionary<string, object> { { "INSTANT_REWARDS", new List<object> { gift } } };
		}

		/// <summary>Whether today's VIP reward of that name was claimed (1) or not (0), as login reports it.</summary>
		public static int VipRewardTaken(Account a, string name)
		{
			return a.vipRewardDay == DateTime.Today && a.vipRewards.Contains(name) ? 1 : 0;
		}

		static Dictionary<string, object> GiftInfo(Gift g)
		{
			return new Dictionary<string, object>
			{
				{ "SRL", g.srl }, { "GIFT_TYPE", g.type }, { "GIFT_VALUE", g.value }, { "COUNT", g.count },
				{ "MESSAGE", g.message }, { "FROM_NAME", g.from }, { "EXPIRE_DATE", Time(g.expire) },
			};
		}

		/// <summary>The gifts in the box; expired ones are dropped.</summary>
		[Target("getGiftBoxList")]
		Dictionary<string, object> GetGiftBoxList(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			r.account.gifts.RemoveAll(g => g.expire < DateTime.Now);
			r.account.giftCount = r.account.gifts.Count;
			return new Dictionary<string, object> { { "GIFT_LIST", r.account.gifts.Select(g => (object)GiftInfo(g)).ToList() } };
		}

		/// <summary>Takes one gift (srl) out of the box and credits it.</summary>
		[Target("getGiftItem")]
		Dictionary<string, object> GetGiftItem(Request r)
		{
			Gift g = r.account == null ? null : r.account.gifts.FirstOrDefault(x => x.srl == r.Long("srl"));
			if (g == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrNotReady);
			}
			Dictionary<string, object> answer = NoRoom(r.account, new[] { g.type });
			if (answer != null)
			{
				return answer;
			}
			r.account.gifts.Remove(g);
			r.account.giftCount = r.account.gifts.Count;
			answer = Grant(r.account, g.type, g.value, g.count);
			answer["GIFT_BOX_COUNT"] = r.account.giftCount;
			return answer;
		}

		/// <summary>Takes every gift out of the box and credits them (refused whole when a hero or weapon has no room).</summary>
		[Target("getAllGiftItems")]
		Dictionary<string, object> GetAllGiftItems(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Dictionary<string, object> answer = NoRoom(r.account, r.account.gifts.Select(g => g.type));
			if (answer != null)
			{
				return answer;
			}
			List<object> list = new List<object>();
			foreach (Gift g in r.account.gifts)
			{
				Dictionary<string, object> d = Grant(r.account, g.type, g.value, g.count);
				d["SRL"] = g.srl;
				list.Add(d);
			}
			r.account.gifts.Clear();
			r.account.giftCount = 0;
			return new Dictionary<string, object> { { "GET_GIFT_LIST", list } };
		}

		/// <summary>The daily quests play counts, by id as DailyQuestListItem's shortcuts name them: a PvE or dungeon stage cleared, a PvP war or friend battle won, a summon.</summary>
		public const int QuestPvE = 1, QuestDungeon = 3, QuestPvpWar = 4, QuestFriend = 7, QuestSummon = 8;

		/// <summary>Counts one more of a daily quest the DailyQuest table has, and answers its count (DAILY_QUEST) as the result screens read it.</summary>
		void CountQuest(Account a, int questId, Dictionary<string, object> answer)
		{
			if (data.Table("DailyQuest.txt").Any(q => Cell(q, "quest_id") == questId))
			{
				a.AddQuestCount(questId);
				answer["DAILY_QUEST"] = new Dictionary<string, object> { { "QUEST_ID", questId }, { "QUEST_COUNT", a.questCounts[questId] } };
			}
		}

		/// <summary>Today's daily quest progress as login and the quest answers carry it (DAILY_QUEST).</summary>
		public static List<object> DailyQuests(Account a)
		{
			a.QuestDay();
			return a.questCounts.Keys.Union(a.questRewards).Distinct().Select(id => (object)new Dictionary<string, object>
			{
				{ "QUEST_ID", id }, { "QUEST_COUNT", a.questCounts.TryGetValue(id, out int n) ? n : 0 }, { "QUEST_PARAM", 0 },
				{ "IS_GET_REWARD", a.questRewards.Contains(id) }, { "UDATE_DATE", Time(a.questDay) },
			}).ToList();
		}

		/// <summary>
		/// The reward of a daily quest done today (its condition_count reached); the all-day quest (9)
		/// counts the claimed quests of status 0 instead. Once a day each.
		/// </summary>
		[Target("getDailyQuestReward")]
		Dictionary<string, object> GetDailyQuestReward(Request r)
		{
			int id = r.Int("quest_id");
			Dictionary<string, string> quest = data.Table("DailyQuest.txt").FirstOrDefault(q => Cell(q, "quest_id") == id);
			if (r.account == null || quest == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			Account a = r.account;
			a.QuestDay();
			int done = id == 9
				? data.Table("DailyQuest.txt").Count(q => Cell(q, "quest_status") == 0 && a.questRewards.Contains(Cell(q, "quest_id")))
				: a.questCounts.TryGetValue(id, out int n) ? n : 0;
			if (a.questRewards.Contains(id))
			{
				return Error(ErrAlreadyReceived);
			}
			if (done < Cell(quest, "condition_count"))
			{
				return Error(ErrNotReady);
			}
			Dictionary<string, object> room = NoRoom(a, new[] { Cell(quest, "reward_type") });
			if (room != null)
			{
				return room;
			}
			a.questRewards.Add(id);
			return new Dictionary<string, object>
			{
				{ "INSTANT_REWARDS", new List<object> { Grant(a, Cell(quest, "reward_type"), Cell(quest, "reward_value"), 1) } },
			};
		}

		/// <summary>
		/// Finishes every daily quest of status 0 for balance setting quest_complet_crystal crystals;
		/// answers the new progress (DAILY_QUEST) and the crystals spent (CRYSTAL).
		/// </summary>
		[Target("RequestImmediateCommitDailyQuest")]
		Dictionary<string, object> ImmediateCommitDailyQuest(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int price = data.Balance("quest_complet_crystal");
			if (r.account.crystal < price)
			{
				return Error(ErrCrystalLack);
			}
			r.account.crystal -= price;
			r.account.QuestDay();
			foreach (Dictionary<string, string> q in data.Table("DailyQuest.txt").Where(q => Cell(q, "quest_status") == 0))
			{
				int id = Cell(q, "quest_id");
				r.account.questCounts[id] = Math.Max(r.account.questCounts.TryGetValue(id, out int n) ? n : 0, Cell(q, "condition_count"));
			}
			return new Dictionary<string, object> { { "DAILY_QUEST", DailyQuests(r.account) }, { "CRYSTAL", price } };
		}

		/// <summary>The coupon events as login lists them (COUPON_EVENT).</summary>
		public List<object> CouponEventList()
		{
			return couponEvents.Select(e => (object)new Dictionary<string, object>
			{
				{ "EVENT_SRL", e.srl }, { "EVENT_TYPE", e.type }, { "EVENT_NAME", e.name }, { "EVENT_DESC", e.desc }, { "ICON_URL", url + "bundles/Android/CouponEvent_Icon.png" },
			}).ToList();
		}

		/// <summary>
		/// A typed code for coupon event eventsrl of the given type: an empty or unknown code is refused, a
		/// used one too (a type 9 "overlap" event takes a code once per account, the others once per
		/// event); the rewards go to the gift box.
		/// </summary>
		Dictionary<string, object> Coupon(Request r, int type)
		{
			CouponEventInfo e = couponEvents.FirstOrDefault(x => x.srl == r.Long("eventsrl") && x.type == type);
			if (r.account == null || e == null)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			string code = r["couponkey"].Trim().ToUpperInvariant();
			if (code.Length == 0 || !e.codes.Contains(code))
			{
				return Error(ErrBadCoupon);
			}
			string used = type == 9 ? e.srl + ":" + code : e.srl + ":";
			if (r.account.coupons.Any(c => type == 9 ? c == used : c.StartsWith(used)))
			{
				return Error(ErrCouponUsed);
			}
			r.account.coupons.Add(e.srl + ":" + code);
			Dictionary<string, object> answer = new Dictionary<string, object>();
			for (int i = 0; i < e.rewards.Count; i++)
			{
				r.account.AddGift(e.rewards[i][0], e.rewards[i][1], e.rewards[i][2], e.name, e.name);
				answer["REWARDTYPE" + (i + 1)] = e.rewards[i][0];
				answer["REWARDVALUE" + (i + 1)] = e.rewards[i][1];
				answer["REWARDCOUNT" + (i + 1)] = e.rewards[i][2];
			}
			answer["NEW_GIFT_BOX"] = r.account.gifts.Count > 0 ? 1 : 0;
			return answer;
		}

		/// <summary>The events run from yesterday for a week, all day (EventRewardMgr.EventInfo's keys).</summary>
		static Dictionary<string, object> EventPeriod(string name)
		{
			return new Dictionary<string, object>
			{
				{ "EVENT_NAME", name }, { "START_DATE", Time(DateTime.Today.AddDays(-1)) }, { "END_DATE", Time(DateTime.Today.AddDays(7)) },
				{ "CYCLE", 0 }, { "START_TIME", "00:00:00" }, { "END_TIME", "23:59:59" }, { "GIFT_MSG", name },
			};
		}

		/// <summary>Login reward day d: d x 1000 silver; day 7 also a hero; a VIP bonus of 10 crystals each day.</summary>
		const int LoginRewardDays = 7, LoginRewardHero = 102;

		static Dictionary<string, object> LoginRewardDay(int d)
		{
			Dictionary<string, object> day = new Dictionary<string, object>
			{
				{ "DAY", d }, { "SPECIAL_REWARD_TYPE", d == LoginRewardDays ? 6 : -1 }, { "SPECIAL_REWARD_VALUE", d == LoginRewardDays ? LoginRewardHero : 0 }, { "SPECIAL_REWARD_COUNT", 1 },
				{ "VIP_REWARD_TYPE", 2 }, { "VIP_REWARD_VALUE", 10 }, { "VIP_REWARD_COUNT", 1 },
			};
			for (int i = 1; i <= 3; i++)
			{
				day["NORMAL_REWARD" + i + "_TYPE"] = i == 1 ? 1 : -1;
				day["NORMAL_REWARD" + i + "_VALUE"] = i == 1 ? d * 1000 : 0;
				day["NORMAL_REWARD" + i + "_COUNT"] = 1;
			}
			return day;
		}

		/// <summary>
		/// The login reward event as the account stands (LOGIN_REWARD_EVENT); today counts as a day
		/// attended. Days before CANT_DAY (attended days + 1) can be claimed.
		/// </summary>
		public static Dictionary<string, object> LoginRewardEvent(Account a)
		{
			if (!a.loginDays.Contains(DateTime.Today))
			{
				a.loginDays.Add(DateTime.Today);
			}
			int attended = Math.Min(a.loginDays.Count, LoginRewardDays);
			Dictionary<string, object> e = EventPeriod("Login Bonus");
			e["LOGIN_REWARD_EVENT_INFO"] = Enumerable.Range(1, LoginRewardDays).Select(d => (object)LoginRewardDay(d)).ToList();
			e["ALREADY_GET_REWARD"] = a.loginRewards.Select(k => (object)new Dictionary<string, object> { { "DAY", k.Key }, { "VIP_REWARD_TYPE", 2 }, { "GET_REWARD_TYPE", k.Value } }).ToList();
			e["NEW_REWARD"] = Enumerable.Range(1, attended).Any(d => !a.loginRewards.ContainsKey(d));
			e["SPECIAL_REWARD_INFO"] = new Dictionary<string, object> { { "SPECIAL_REWARD_TYPE", 6 }, { "SPECIAL_REWARD_VALUE", LoginRewardHero }, { "SPECIAL_REWARD_COUNT", 1 }, { "DAY", LoginRewardDays } };
			e["NEXT_REWARD_DAY"] = LoginRewardDays - attended;
			e["CANT_DAY"] = attended + 1;
			return e;
		}

		[Target("getLoginRewardEventListInfo")]
		Dictionary<string, object> GetLoginRewardEventListInfo(Request r)
		{
			return r.account == null ? Error(ErrNoAccount) : new Dictionary<string, object> { { "LOGIN_REWARD_EVENT", LoginRewardEvent(r.account) } };
		}

		/// <summary>The day's rewards (an attended day, once) go to the gift box.</summary>
		[Target("getLoginRewardEventGetReward")]
		Dictionary<string, object> GetLoginRewardEventGetReward(Request r)
		{
			int d = r.Int("day");
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (r.account.loginRewards.ContainsKey(d))
			{
				return Error(ErrAlreadyReceived);
			}
			if (d < 1 || d > Math.Min(r.account.loginDays.Count, LoginRewardDays))
			{
				return Error(ErrNotReady);
			}
			r.account.loginRewards[d] = 0;
			r.account.AddGift(1, d * 1000, 1, "Login Bonus day " + d, "Login Bonus");
			if (d == LoginRewardDays)
			{
				r.account.AddGift(6, LoginRewardHero, 1, "Login Bonus day " + d, "Login Bonus");
			}
			return new Dictionary<string, object> { { "LOGIN_REWARD_EVENT", LoginRewardEvent(r.account) } };
		}

		/// <summary>The day's VIP bonus (VIP level 1 or more, after the day's reward, once) goes to the gift box.</summary>
		[Target("getLoginRewardEventGetVipReward")]
		Dictionary<string, object> GetLoginRewardEventGetVipReward(Request r)
		{
			int d = r.Int("day");
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (!r.account.loginRewards.TryGetValue(d, out int taken) || Cell(VipRow(r.account), "vip_level") < 1)
			{
				return Error(ErrNotReady);
			}
			if (taken == 1)
			{
				return Error(ErrAlreadyReceived);
			}
			r.account.loginRewards[d] = 1;
			r.account.AddGift(2, 10, 1, "Login Bonus VIP day " + d, "Login Bonus");
			return new Dictionary<string, object> { { "LOGIN_REWARD_EVENT", LoginRewardEvent(r.account) } };
		}

		/// <summary>The custom score event: scored in PvE battles (EVENT_TYPE 0), rewards by RankingEvent_Score_Reward.</summary>
		public const long CustomEventSrl = 1;

		/// <summary>The custom event as login lists it (CUSTOM_EVENT).</summary>
		public static List<object> CustomEventList()
		{
			Dictionary<string, object> info = new Dictionary<string, object>
			{
				{ "EVENT_SRL", CustomEventSrl }, { "EVENT_TYPE", 0 }, { "EVENT_NAME", "Score Rush" }, { "PARAM1", string.Empty }, { "PARAM2", string.Empty },
				{ "END_DATE", Time(DateTime.Today.AddDays(7)) }, { "START_TIME", Time(DateTime.Today.AddDays(-1)) }, { "END_TIME", Time(DateTime.Today.AddDays(7)) },
			};
			return new List<object> { new Dictionary<string, object> { { "INFO", info } } };
		}

		/// <summary>The accounts with a score, best first, as rank rows (GSN, NAME, EXP, SCORE).</summary>
		List<Account> CustomEventRanking()
		{
			return accounts.Values.Where(a => a.customEventScore > 0).OrderByDescending(a => a.customEventScore).ThenBy(a => a.gsn).ToList();
		}

		static Dictionary<string, object> RankRow(Account a)
		{
			return new Dictionary<string, object> { { "GSN", a.gsn }, { "NAME", a.name }, { "EXP", a.exp }, { "SCORE", a.customEventScore } };
		}

		/// <summary>The account's score, its rank (from 0), the top three and the score rewards taken.</summary>
		[Target("getCustomEventInfo")]
		Dictionary<string, object> GetCustomEventInfo(Request r)
		{
			if (r.account == null || r.Long("eventsrl") != CustomEventSrl)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			List<Account> ranking = CustomEventRanking();
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "SCORE", r.account.customEventScore }, { "POINT", r.account.customEventScore }, { "TOTAL_COUNT", ranking.Count },
				{ "RANKLIST", ranking.Take(3).Select(a => (object)RankRow(a)).ToList() },
				{ "CUSTOM_EVENT_REWARD", r.account.customEventRewards.Select(s => (object)new Dictionary<string, object> { { "SCORE", s } }).ToList() },
			};
			if (ranking.Contains(r.account))
			{
				answer["RANK"] = ranking.IndexOf(r.account);
			}
			return answer;
		}

		/// <summary>The score reward of a reached score (once) goes to the gift box; answers the score as REWARD.</summary>
		[Target("getCustomEventReward")]
		Dictionary<string, object> GetCustomEventReward(Request r)
		{
			int score = r.Int("score");
			Dictionary<string, string> row = data.Table("RankingEvent_Score_Reward.txt").FirstOrDefault(x => Cell(x, "score") == score);
			if (r.account == null || row == null || r.Long("eventsrl") != CustomEventSrl)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			if (r.account.customEventRewards.Contains(score))
			{
				return Error(ErrAlreadyReceived);
			}
			if (r.account.customEventScore < score)
			{
				return Error(ErrNotReady);
			}
			r.account.customEventRewards.Add(score);
			for (int i = 0; i < 4; i++)
			{
				if (row.ContainsKey("reward_type_" + i) && Cell(row, "reward_type_" + i) > 0)
				{
					r.account.AddGift(Cell(row, "reward_type_" + i), Cell(row, "reward_value_" + i), Cell(row, "reward_count_" + i), row["name"], "Score Rush");
				}
			}
			return new Dictionary<string, object> { { "REWARD", score } };
		}

		/// <summary>Ten rank rows of the page (rankpage, from 0) and the number ranked.</summary>
		[Target("getCustomEventRankPerPage")]
		Dictionary<string, object> GetCustomEventRankPerPage(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<Account> ranking = CustomEventRanking();
			return new Dictionary<string, object>
			{
				{ "TOTAL_COUNT", ranking.Count }, { "RANKLIST", ranking.Skip(r.Int("rankpage") * RankPage).Take(RankPage).Select(a => (object)RankRow(a)).ToList() },
			};
		}

		/// <summary>
		/// The monster-hunting event: three groups (hunt the group's heroes HUNTING_COUNT times), each
		/// with two rewards that go to the gift box.
		/// </summary>
		static readonly int[][] huntGroups = { new[] { 5, 101, 102, 103, 1, 3000, 2, 20 }, new[] { 10, 104, 105, 106, 2, 50, 11, 3 }, new[] { 20, 101, 103, 105, 6, 106, 2, 100 } };

		public static Dictionary<string, object> MonsterHuntingEvent()
		{
			Dictionary<string, object> e = EventPeriod("Monster Hunt");
			e["MONSTER_INFOS"] = huntGroups.Select(g => (object)new Dictionary<string, object>
			{
				{ "HUNTING_COUNT", g[0] }, { "HUNTING_CHARACTER_ID_0", g[1] }, { "HUNTING_CHARACTER_ID_1", g[2] }, { "HUNTING_CHARACTER_ID_2", g[3] },
				{ "REWARD_TYPE_0", g[4] }, { "REWARD_VALUE_0", g[5] }, { "REWARD_COUNT_0", 1 }, { "REWARD_TYPE_1", g[6] }, { "REWARD_VALUE_1", g[7] }, { "REWARD_COUNT_1", 1 },
			}).ToList();
			return e;
		}

		/// <summary>A won battle's enemies (the spawn columns of its base or stage row, CharacterPreset heroes) count for each group that hunts them.</summary>
		void Hunt(Account a, Dictionary<string, string> battle)
		{
			foreach (int ai in Enumerable.Range(0, 6).Select(i => Cell(battle, "spawn" + i + "_object_srl")).Where(ai => ai > 0))
			{
				int hero = Cell(data.Table("CharacterPreset.txt").FirstOrDefault(p => Cell(p, "ai_character_id") == ai), "character_id");
				for (int g = 0; g < huntGroups.Length; g++)
				{
					if (huntGroups[g].Skip(1).Take(3).Contains(hero))
					{
						a.huntCounts[g] = a.huntCounts.GetValueOrDefault(g) + 1;
					}
				}
			}
		}

		[Target("getMonsterHuntingEventUserInfo")]
		Dictionary<string, object> GetMonsterHuntingEventUserInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object>
			{
				{ "USER_MONSTER_HUNTING_EVENT_INFO", Enumerable.Range(0, huntGroups.Length).Select(g => (object)new Dictionary<string, object>
					{
						{ "GROUPIDX", g }, { "EVENTCOUNT", r.account.huntCounts.TryGetValue(g, out int n) ? n : 0 }, { "REWARD", r.account.huntRewards.Contains(g) ? 1 : 0 },
					}).ToList()
				},
			};
		}

		/// <summary>A finished group's rewards (once) go to the gift box.</summary>
		[Target("getMonsterHuntingEventReward")]
		Dictionary<string, object> GetMonsterHuntingEventReward(Request r)
		{
			int g = r.Int("group_idx");
			if (r.account == null || g < 0 || g >= huntGroups.Length)
			{
				return Error(r.account == null ? ErrNoAccount : ErrUnknownTarget);
			}
			if (r.account.huntRewards.Contains(g))
			{
				return Error(ErrAlreadyReceived);
			}
			if ((r.account.huntCounts.TryGetValue(g, out int n) ? n : 0) < huntGroups[g][0])
			{
				return Error(ErrNotReady);
			}
			r.account.huntRewards.Add(g);
			r.account.AddGift(huntGroups[g][4], huntGroups[g][5], 1, "Monster Hunt", "Monster Hunt");
			r.account.AddGift(huntGroups[g][6], huntGroups[g][7], 1, "Monster Hunt", "Monster Hunt");
			return new Dictionary<string, object> { { "NEW_GIFT_BOX", 1 } };
		}

		[Target("getCouponEvent")]
		Dictionary<string, object> GetCouponEvent(Request r)
		{
			return Coupon(r, 6);
		}

		[Target("getOverlapCouponEvent")]
		Dictionary<string, object> GetOverlapCouponEvent(Request r)
		{
			return Coupon(r, 9);
		}

		[Target("getInvitationCouponEvent")]
		Dictionary<string, object> GetInvitationCouponEvent(Request r)
		{
			return Coupon(r, 11);
		}
	}
}
