// Stands in for the game's server: the targets of the start (device sign-in, new account, tutorial
// steps, starter hero, login with the whole account, main menu).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>Data versions of the tables the game may cache (GAME_SETUP gamedb_*_version).</summary>
		static readonly string[] gameDbVersionKeys = { "gamedb_character_info_version", "gamedb_weapon_info_version", "gamedb_character_weapon_discover_info_version" };

		[Target("requestXignCookieEncSeed")]
		Dictionary<string, object> RequestXignCookieEncSeed(Request r)
		{
			return new Dictionary<string, object> { { "SEED", Guid.NewGuid().ToString("N") } };
		}

		[Target("alive")]
		Dictionary<string, object> Alive(Request r)
		{
			return new Dictionary<string, object>();
		}

		[Target("logout")]
		Dictionary<string, object> Logout(Request r)
		{
			if (r.sessionId != null)
			{
				sessions.Remove(r.sessionId);
			}
			r.account = null;
			return new Dictionary<string, object>();
		}

		/// <summary>GSN of the device's account, 0 for a device this server has not seen.</summary>
		[Target("getGsnByDeviceId")]
		Dictionary<string, object> GetGsnByDeviceId(Request r)
		{
			r.account = FindByDevice(r["deviceId"]);
			return new Dictionary<string, object> { { "GSN", r.account == null ? 0L : r.account.gsn } };
		}

		/// <summary>A new account for the device under the typed name; a name already taken is refused.</summary>
		[Target("createUserDeviceId")]
		Dictionary<string, object> CreateUserDeviceId(Request r)
		{
			string name = r["name"];
			if (name.Length == 0 || r["deviceId"].Length == 0)
			{
				return Error(ErrUnknownTarget);
			}
			if (FindByName(name) != null)
			{
				return Error(ErrNameTaken);
			}
			// The device moves to the new account.
			Account old = FindByDevice(r["deviceId"]);
			if (old != null)
			{
				old.deviceId = null;
			}
			r.account = NewAccount(name, r["deviceId"]);
			int firstUnit = data.Balance("created_user_first_unit");
			if (firstUnit != 0)
			{
				r.account.AddCharacter(firstUnit);
			}
			return new Dictionary<string, object> { { "GSN", r.account.gsn } };
		}

		/// <summary>The account's password (for moving it to another device).</summary>
		[Target("setPassword")]
		Dictionary<string, object> SetPassword(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			r.account.password = r["password"];
			RewardPassword(r.account);
			return new Dictionary<string, object>();
		}

		/// <summary>The referrer the new player names: another account of this server, once (a second is refused, 104).</summary>
		[Target("recommenduser")]
		Dictionary<string, object> RecommendUser(Request r)
		{
			if (r.account != null && r.account.recommender != 0)
			{
				return Error(ErrAlreadyReceived);
			}
			// The referrer's name, or the invite code (INVITE_CODE) the invitation carried.
			Account referrer = FindByName(r["name"]) ?? accounts.Values.FirstOrDefault(a => a.gsn.ToString("X") == r["name"]);
			if (r.account == null || referrer == null || referrer == r.account)
			{
				return Error(ErrNoAccount);
			}
			r.account.recommender = referrer.gsn;
			RewardReferral(r.account, referrer);
			return new Dictionary<string, object>();
		}

		[Target("getTutorial")]
		Dictionary<string, object> GetTutorial(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object> { { "TUTORIAL", r.account.tutorial } };
		}

		[Target("setTutorial")]
		Dictionary<string, object> SetTutorial(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			r.account.tutorial = r.Int("tutorial");
			return new Dictionary<string, object> { { "RESULT", r.account.tutorial } };
		}

		[Target("addTutorialBitFlag")]
		Dictionary<string, object> AddTutorialBitFlag(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			r.account.tutorialBitFlag |= r.Int("tutorial_bit_flag");
			return new Dictionary<string, object> { { "RESULT", r.account.tutorialBitFlag } };
		}

		/// <summary>
		/// The starter hero: choice 1-4 is balance setting select_character_N. It leads the first team,
		/// and the tutorial moves past the starter choice.
		/// </summary>
		[Target("selectCreateCharacter")]
		Dictionary<string, object> SelectCreateCharacter(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int choice = r.Int("character");
			int id = choice >= 1 && choice <= 4 ? data.Balance("select_character_" + choice) : 0;
			if (id == 0)
			{
				return Error(ErrUnknownTarget);
			}
			Character c = r.account.AddCharacter(id);
			r.account.slots[0][0] = c.srl;
			r.account.tutorial = 3;
			return new Dictionary<string, object> { { "CHARACTER_SRL", c.srl } };
		}

		[Target("loginByDeviceId")]
		Dictionary<string, object> LoginByDeviceId(Request r)
		{
			Account a;
			if (!accounts.TryGetValue(r.Long("gsn"), out a) || a.deviceId != r["deviceId"])
			{
				return Error(ErrNoAccount);
			}
			r.account = a;
			return ShopLogin(a, LoginAnswer(a));
		}

		/// <summary>Everything Login.OnLoginResult and UserDB's loaders read, from the account's state.</summary>
		Dictionary<string, object> LoginAnswer(Account a)
		{
			// First: it rolls the war zone's day over, so USER_INFO's RESET_DUNGEON below is today's.
			Dictionary<string, object> dungeon = DungeonInfo(a);
			Dictionary<string, object> user = new Dictionary<string, object>
			{
				{ "GSN", a.gsn }, { "NAME", a.name }, { "EXP", a.exp },
				{ "CRYSTAL", a.crystal }, { "CRYSTAL_PAID", a.crystalPaid }, { "SILVER", a.silver }, { "HONOR", a.honor },
				{ "STONE", a.stone }, { "STRENGTH_STONE", a.strengthStone }, { "RESURRECTION_STONE", a.resurrectionStone }, { "MAZE", 0 },
				{ "TUTORIAL", a.tutorial }, { "TUTORIAL_BIT_FLAG", a.tutorialBitFlag },
				{ "VIP_POINT", a.vipPoint }, { "BUY_AP_COUNT", a.buyApCount },
				{ "AP", a.ap }, { "AP_UPDATED_TIME", new DateTimeOffset(a.apUpdated).ToUnixTimeMilliseconds() },
				{ "UUID", a.gsn.ToString() }, { "INVITE_CODE", a.gsn.ToString("X") },
				{ "GATHER_CRYSTAL_TIME", Time(a.gatherCrystalTime) }, { "GATHER_STONE_TIME", string.Empty }, { "FREE_AP_RECOVERY_TIME", Time(a.freeApTime) },
				{ "REWARD_QUICKBATTLE_TICKET", VipRewardTaken(a, "reward_quickbattle_ticket") }, { "REWARD_RESURRECTION", VipRewardTaken(a, "reward_resurrection") },
				{ "CHARACTER_SLOT", a.characterSlot }, { "WEAPON_SLOT", a.weaponSlot },
				{ "IS_RECEIVE_KAKAO", false }, { "IS_RECEIVE_PUSH", a.receivePush },
				{ "BOSS_RAID_TITLE", 0 }, { "BOSS_RAID_TITLE_EXPIRE_DATE", string.Empty },
				{ "ACTIVE_UNIT", a.activeUnit }, { "DEFENSE_UNIT", a.defenseUnit },
				{ "GUILD_POINT", a.guildPoint }, { "ARENA_POINT", a.arenaPoint }, { "RESET_DUNGEON", a.resetDungeon },
			};
			Dictionary<string, object> building = BuildingInfo(a);
			GuildState guild = GuildOf(a);
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "GRS_KEY", Guid.NewGuid().ToString("N") },
				{ "USER_INFO", user },
				{ "EVER_IAP", a.crystalPaid > 0 ? 1 : 0 },
				{ "PASSWORD", a.password },
				{ "PASSWORD_REGISTRATION_REWARD", !a.passwordRewarded },
				{ "EVENT_NOTICE", EventNoticeList() },
				{ "CROSS_PROMOTION", CrossPromotionList() },
				{ "WEAPON_LIST", a.weapons.Select(w => (object)new Dictionary<string, object> { { "WEAPON_ID", w.Key }, { "WEAPON_COUNT", w.Value } }).ToList() },
				{ "CHARACTERS", a.characters.Select(c => (object)CharacterInfo(c)).ToList() },
				{ "SLOT_INFO", Enumerable.Range(0, 3).Select(u => (object)SlotInfo(a, u)).ToList() },
				{ "PVE_INFO", PveInfo(a) },
				{ "PVP_WAR_BUILDING_INFO", building },
				{ "ITEM_INVENTORY", a.items.Select(i => (object)new Dictionary<string, object> { { "ITEM_ID", i.Key }, { "ITEM_COUNT", i.Value } }).ToList() },
				{ "GIFT_BOX_COUNT", a.giftCount },
				{ "DAILY_QUEST", DailyQuests(a) },
				{ "COUPON_EVENT", CouponEventList() },
				{ "LOGIN_REWARD_EVENT", LoginRewardEvent(a) }, { "CUSTOM_EVENT", CustomEventList() }, { "MONSTER_HUNTING_EVENT", MonsterHuntingEvent() },
				{ "DUNGEON_INFO", dungeon },
				{ "GAME_SETUP", gameDbVersionKeys.Select(k => (object)new Dictionary<string, object> { { "NAME", k }, { "VALUE_1", "1" }, { "VALUE_2", string.Empty } }).ToList() },
				{ "BATTLESRL", a.battleSrl }, { "OPEN_NEW_SLOT", NewSlot(a) },
				{ "BOSS_RAID_INFO", RaidInfo(RaidSrl()) }, { "BOSS_RAID_USER_INFO", RaidUserInfo(a) },
				{ "SOULSTONE_INFO", a.soulstones.Select(s => (object)new Dictionary<string, object> { { "CHARACTER_ID", s.Key }, { "NUM", s.Value } }).ToList() },
				{ "FREE_CHARACTER_AVAILABLE_TIME", Time(a.freeCrystalSummon) }, { "ARRANGE_GUILD_MERCENARY_INFO", ArrangedMercenaries(a) },
				{ "GUILD_MERCENARY_LIST", guild == null ? new List<object>() : GuildMercenaryList(guild) }, { "GUILD_OFF", false },
			};
			// A war record is made on the war screen's first visit (createPvPWarUserInfo); till then the game has none.
			if (a.pvpWar)
			{
				answer["PVP_WAR_INFO"] = WarInfo(a);
				answer["PVP_WAR_RECORD"] = WarRecords(a);
			}
			answer["PRE_SEASON_RANKERS"] = PreSeasonRankers();
			return answer;
		}

		public static Dictionary<string, object> CharacterInfo(Character c)
		{
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "CHARACTER_SRL", c.srl }, { "CHARACTER_ID", c.id }, { "STRENGTH_GRADE", c.strengthGrade }, { "EXP", c.exp }, { "IS_UNLOCKED", true },
			};
			c.AddUnitInfo(d);
			return d;
		}

		static Dictionary<string, object> SlotInfo(Account a, int unit)
		{
			Dictionary<string, object> d = new Dictionary<string, object> { { "UNIT_INDEX", unit } };
			for (int i = 0; i < 6; i++)
			{
				d["SLOT_" + i] = a.slots[unit][i];
			}
			return d;
		}

		[Target("getLoginFriendList")]
		Dictionary<string, object> GetLoginFriendList(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<object> list = new List<object>();
			foreach (KeyValuePair<long, int> f in r.account.friends)
			{
				Account friend;
				if (accounts.TryGetValue(f.Key, out friend))
				{
					list.Add(FriendInfo(r.account, friend, f.Value));
				}
			}
			return new Dictionary<string, object>
			{
				{ "FRIEND_LIST", list },
				{ "FRIEND_REQUESTED", accounts.Values.Count(o => o.friends.ContainsKey(r.account.gsn) && !r.account.friends.ContainsKey(o.gsn)) },
				{ "RECOMMEND_FRIENDS", new List<object>() },
				{ "RECOMMEND_FRIENDS_SCAN_CODE", 0 },
			};
		}

		/// <summary>This server alters none of the tables: each asked-for section comes back empty.</summary>
		[Target("getGameDBAlterInfos")]
		Dictionary<string, object> GetGameDBAlterInfos(Request r)
		{
			int bits = r.Int("bitArr");
			Dictionary<string, object> result = new Dictionary<string, object>();
			if ((bits & 1) != 0)
			{
				result["CHARACTER_ALTER_INFO"] = new Dictionary<string, object>();
			}
			if ((bits & 2) != 0)
			{
				result["WEAPON_ALTER_INFO"] = new Dictionary<string, object>();
			}
			if ((bits & 4) != 0)
			{
				result["CHARACTER_WEAPON_DISCOVER_ALTER_INFO"] = new List<object>();
			}
			return new Dictionary<string, object> { { "RESULT", result } };
		}

		/// <summary>No fever event runs on this server; the login reward, monster-hunting and package events do (the main menu reloads its packages from PACKAGEITEM).</summary>
		[Target("resetMainMenuEvent")]
		Dictionary<string, object> ResetMainMenuEvent(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object>
			{
				{ "EVENT_LIST", new List<object>() }, { "COMPLETE_COUNT", r.account.huntRewards.Count },
				{ "LOGIN_REWARD_EVENT", LoginRewardEvent(r.account) }, { "MONSTER_HUNTING_EVENT", MonsterHuntingEvent() },
				{ "PACKAGEITEM", PackageEventList(r.account) },
			};
		}

		/// <summary>The notice set on the server (maintenanceNotice); empty: no maintenance is announced.</summary>
		[Target("getMaintenanceNotice")]
		Dictionary<string, object> GetMaintenanceNotice(Request r)
		{
			return new Dictionary<string, object> { { "NOTICE_TEXT", maintenanceNotice } };
		}
	}
}
