// Stands in for the game's server: the unit targets (teams, inventory slots, selling,
// summons, skills, training, strengthen, fusion, evolution, soul stones, the illustrated book).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace GameServer
{
	public partial class Character
	{
		/// <summary>Equipped weapon id and its strength grade by slot type (0 attack, 1 defense, 2 accessory, 3 rune stone).</summary>
		public Dictionary<int, int[]> equip = new Dictionary<int, int[]>();
		public int leaderSkillLv = 1;
		public int characterSkillLv = 1;
		public int[] addedSkillId = new int[3];
		public int[] addedSkillLv = new int[3];
		/// <summary>When a timed training ends (null when not training), its minutes and the exp it gives.</summary>
		public DateTime? trainingEnd;
		public int trainingPeriod;
		public int trainingExp;

		static readonly string[] weaponKeys = { "ATTACK", "DEFENSE", "ACCESSORY", "RUNESTONE" };

		/// <summary>The hero's weapons, skills and training in the keys UserOwnedCharacter.Deserialize reads.</summary>
		public void AddUnitInfo(Dictionary<string, object> d)
		{
			foreach (KeyValuePair<int, int[]> w in equip)
			{
				d[weaponKeys[w.Key] + "_WEAPON_ID"] = w.Value[0];
				d[weaponKeys[w.Key] + "_WEAPON_GRADE"] = w.Value[1];
			}
			d["LEADER_SKILL_LV"] = leaderSkillLv;
			d["CHARACTER_SKILL_LV"] = characterSkillLv;
			for (int i = 0; i < 3; i++)
			{
				if (addedSkillId[i] != 0)
				{
					d["ADDED_SKILL_ID_" + i] = addedSkillId[i];
				}
				d["ADDED_SKILL_LV_" + i] = addedSkillLv[i];
			}
		}
	}

	public partial class Account
	{
		public int arenaDefenseUnit;
		/// <summary>Team slots (one-based) whose SlotOpenReward hero openNewSlot has given.</summary>
		public HashSet<int> openedSlots = new HashSet<int>();
		/// <summary>When the free crystal summon is ready again.</summary>
		public DateTime freeCrystalSummon;
		/// <summary>A rolled skill changeSkillSlot offers and changeSkillSlotDecide applies: hero serial, slot, skill id.</summary>
		public long[] skillOffer;
		/// <summary>hero id -> soul stones held</summary>
		public Dictionary<int, int> soulstones = new Dictionary<int, int>();
		/// <summary>Every hero id the account has ever owned (the illustrated book).</summary>
		public HashSet<int> collected = new HashSet<int>();
		/// <summary>Collection event milestones already rewarded.</summary>
		public HashSet<int> bookRewards = new HashSet<int>();

		public Character Find(long srl)
		{
			return characters.FirstOrDefault(c => c.srl == srl);
		}

		/// <summary>Whether the hero stands in any team.</summary>
		public bool InParty(long srl)
		{
			return slots.Any(team => team.Contains(srl));
		}
	}

	public partial class GameServer
	{
		/// <summary>ERROR codes of the unit targets, with the game's GAMEERR_ texts.</summary>
		public const int ErrCrystal = 7, ErrNoHero = 121, ErrMaxStrength = 122, ErrInParty = 123, ErrSilver = 124,
			ErrStone = 125, ErrInventoryFull = 126, ErrMaterial = 127;

		readonly Random random = new Random();

		static List<long> SrlList(string json)
		{
			try
			{
				return JsonSerializer.Deserialize<List<long>>(string.IsNullOrEmpty(json) ? "[]" : json);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>The row of a table whose column holds the value, or null.</summary>
		Dictionary<string, string> Row(string table, string column, object value)
		{
			return data.Table(table).FirstOrDefault(r => r.TryGetValue(column, out string v) && v == value.ToString());
		}

		/// <summary>CharacterInfo row of a hero id.</summary>
		Dictionary<string, string> HeroRow(int id)
		{
			return Row("CharacterInfo.txt", "character_id", id);
		}

		List<object> AllSlotInfo(Account a)
		{
			return Enumerable.Range(0, 3).Select(u => (object)SlotInfo(a, u)).ToList();
		}

		/// <summary>Stores a team of six serials (empty is -1); each must be a hero of the account.</summary>
		bool SetTeam(Account a, int unit, string json)
		{
			List<long> team = SrlList(json);
			if (unit < 0 || unit > 2 || team == null || team.Count > 6 || team.Any(s => s > 0 && a.Find(s) == null))
			{
				return false;
			}
			for (int i = 0; i < 6; i++)
			{
				a.slots[unit][i] = i < team.Count && team[i] > 0 ? team[i] : -1;
			}
			return true;
		}

		/// <summary>Whether the account has owned a hero of this id.</summary>
		static bool KnownHero(Account a, int id)
		{
			return a.collected.Contains(id) || a.characters.Any(c => c.id == id);
		}

		/// <summary>A new hero for the account, entered in the illustrated book.</summary>
		Character GiveHero(Account a, int id)
		{
			a.collected.Add(id);
			return a.AddCharacter(id);
		}

		[Target("setUserCharacterSlotInfo")]
		Dictionary<string, object> SetUserCharacterSlotInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			if (!SetTeam(r.account, r.Int("unitIdx"), r["slots"]))
			{
				return Error(ErrNoHero);
			}
			return new Dictionary<string, object> { { "SLOT_INFO", AllSlotInfo(r.account) } };
		}

		[Target("setUserAllCharacterSlotInfo")]
		Dictionary<string, object> SetUserAllCharacterSlotInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			long[][] before = r.account.slots.Select(t => (long[])t.Clone()).ToArray();
			for (int u = 0; u < 3; u++)
			{
				if (!SetTeam(r.account, u, r["unit" + u]))
				{
					r.account.slots = before;
					return Error(ErrNoHero);
				}
			}
			return new Dictionary<string, object> { { "SLOT_INFO", AllSlotInfo(r.account) } };
		}

		/// <summary>setUserActiveUnit, setUserDefenseUnit, setArenaDefenseUnit: which team (0-2) plays that part.</summary>
		Dictionary<string, object> SetTeamRole(Request r, Action<Account, int> set)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int unit = r.Int("unitIdx");
			if (unit < 0 || unit > 2)
			{
				return Error(ErrUnknownTarget);
			}
			set(r.account, unit);
			return new Dictionary<string, object> { { "ACTIVE_UNIT", r.account.activeUnit }, { "SLOT_INFO", AllSlotInfo(r.account) } };
		}

		[Target("setUserActiveUnit")]
		Dictionary<string, object> SetUserActiveUnit(Request r)
		{
			return SetTeamRole(r, (a, u) => a.activeUnit = u);
		}

		[Target("setUserDefenseUnit")]
		Dictionary<string, object> SetUserDefenseUnit(Request r)
		{
			return SetTeamRole(r, (a, u) => a.defenseUnit = u);
		}

		[Target("setArenaDefenseUnit")]
		Dictionary<string, object> SetArenaDefenseUnit(Request r)
		{
			return SetTeamRole(r, (a, u) => a.arenaDefenseUnit = u);
		}

		/// <summary>Five more hero slots (up to 400) for character_slot_expand_crystal crystals.</summary>
		[Target("setCharacterSlotExpand")]
		Dictionary<string, object> SetCharacterSlotExpand(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int cost = data.Balance("character_slot_expand_crystal");
			if (r.account.characterSlot >= 400)
			{
				return Error(ErrInventoryFull);
			}
			if (r.account.crystal < cost)
			{
				return Error(ErrCrystal);
			}
			r.account.crystal -= cost;
			r.account.characterSlot = Math.Min(400, r.account.characterSlot + 5);
			return new Dictionary<string, object> { { "COST", cost }, { "SLOT_COUNT", r.account.characterSlot } };
		}

		/// <summary>
		/// OPEN_NEW_SLOT: the first team slot (one-based) with a SlotOpenReward hero that the account's level
		/// opens (UserLevelTable max_team_character) and whose hero it has not had yet; 0 for none.
		/// </summary>
		public int NewSlot(Account a)
		{
			int open = Cell(data.Table("UserLevelTable.txt").ElementAtOrDefault(data.Level(a.exp) - 1), "max_team_character");
			return data.Table("SlotOpenReward.txt").Select(row => Cell(row, "Slot No")).Where(s => s <= open && !a.openedSlots.Contains(s)).DefaultIfEmpty(0).Min();
		}

		/// <summary>The hero SlotOpenReward gives for the team slot that has just opened; it takes that slot of the active team.</summary>
		[Target("openNewSlot")]
		Dictionary<string, object> OpenNewSlot(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int slot = NewSlot(r.account);
			int id = Cell(Row("SlotOpenReward.txt", "Slot No", slot), "charID");
			if (id == 0)
			{
				return new Dictionary<string, object>();
			}
			r.account.openedSlots.Add(slot);
			bool isNew = !KnownHero(r.account, id);
			Character c = GiveHero(r.account, id);
			r.account.slots[r.account.activeUnit][slot - 1] = c.srl;
			Dictionary<string, object> d = new Dictionary<string, object> { { "CHARACTER", CharacterInfo(c) }, { "SLOT", slot } };
			if (isNew)
			{
				d["NEW_GET"] = 1;
			}
			return d;
		}

		/// <summary>
		/// Sells the listed heroes for CharacterSell's silver (and honor for heroes) by strength and class
		/// grade. A hero in a team or in training is refused, and then nothing is sold.
		/// </summary>
		[Target("sellCharacter")]
		Dictionary<string, object> SellCharacter(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<long> srls = SrlList(r["characterSrlList"]);
			if (srls == null || srls.Count == 0 || srls.Distinct().Count() != srls.Count)
			{
				return Error(ErrUnknownTarget);
			}
			List<Character> sold = srls.Select(s => r.account.Find(s)).ToList();
			if (sold.Any(c => c == null))
			{
				return Error(ErrNoHero);
			}
			if (sold.Any(c => r.account.InParty(c.srl) || c.trainingEnd != null))
			{
				return Error(ErrInParty);
			}
			int silver = 0, honor = 0;
			foreach (Character c in sold)
			{
				Dictionary<string, string> hero = HeroRow(c.id);
				Dictionary<string, string> price = Row("CharacterSell.txt", "strength_grade", c.strengthGrade);
				string grade = "grade_" + Cell(hero, "class_grade");
				bool gold = hero != null && hero["race"] == "GoldMaterial";
				silver += Cell(price, (gold ? "goldfairy_" : string.Empty) + grade);
				if (Cell(hero, "character_type") != 1)
				{
					honor += Cell(price, grade + "_honorpoint");
				}
				r.account.characters.Remove(c);
			}
			r.account.silver += silver;
			r.account.honor += honor;
			return new Dictionary<string, object>
			{
				{ "RESULT", new Dictionary<string, object>
					{
						{ "TOTAL_SALE_PRICE", silver }, { "TOTAL_SALE_HONROR_POINT", honor }, { "CHARACTER_LIST", srls.Cast<object>().ToList() },
					}
				},
			};
		}

		/// <summary>The heroes a summon can give: released, summonable, not fusion material.</summary>
		List<Dictionary<string, string>> SummonPool()
		{
			return data.Table("CharacterInfo.txt").Where(h => h["appear"] == "True" && h["is_release"] == "True" && h["character_type"] == "0").ToList();
		}

		/// <summary>One summon panel's costs, counts, grade range and (crystal) free summon.</summary>
		Dictionary<string, object> SummonInfo(Account a, string kind)
		{
			List<int> grades = SummonPool().Select(h => Cell(h, "class_grade")).DefaultIfEmpty(1).ToList();
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "desc", string.Empty },
				{ "singleCost", data.Balance("randomcharacter_" + kind + "_1") },
				{ "multiCost", data.Balance("randomcharacter_" + kind + "_multi") },
				{ "multiCount", data.Balance("randomcharacter_" + kind + "_multi_count") + 1 },
				{ "gradeBegin", grades.Min() },
				{ "gradeEnd", grades.Max() },
			};
			if (kind == "crystal")
			{
				bool ready = a.freeCrystalSummon <= DateTime.Now;
				d["available"] = new Dictionary<string, object>
				{
					{ "availableCount", ready ? 1 : 0 }, { "dailyCapacity", 1 }, { "ready", ready }, { "availableTime", Time(a.freeCrystalSummon) },
				};
			}
			return d;
		}

		[Target("getNewCharacterInfo")]
		Dictionary<string, object> GetNewCharacterInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object>
			{
				{ "RANDOMCHARACTER_EVENT", new List<object>() },
				{ "summonstone", SummonInfo(r.account, "summonstone") },
				{ "crystal", SummonInfo(r.account, "crystal") },
			};
		}

		/// <summary>
		/// A summon for crystals or summon stones (summonType Crystal / SummonStone), one hero or the multi
		/// count plus one; the single crystal summon is free once a day. Too little currency or too few
		/// free hero slots is refused.
		/// </summary>
		[Target("getNewCharacter")]
		Dictionary<string, object> GetNewCharacter(Request r)
		{
			Account a = r.account;
			if (a == null)
			{
				return Error(ErrNoAccount);
			}
			bool crystal = r["summonType"] == "Crystal";
			if (!crystal && r["summonType"] != "SummonStone")
			{
				return Error(ErrUnknownTarget);
			}
			bool multi = r["isMulti"] == "true", free = r["isFree"] == "true";
			string kind = crystal ? "crystal" : "summonstone";
			int cost = free ? 0 : data.Balance("randomcharacter_" + kind + (multi ? "_multi" : "_1"));
			int count = multi ? data.Balance("randomcharacter_" + kind + "_multi_count") + 1 : 1;
			if (free && (multi || !crystal || a.freeCrystalSummon > DateTime.Now))
			{
				return Error(ErrUnknownTarget);
			}
			if ((crystal ? a.crystal : a.stone) < cost)
			{
				return Error(crystal ? ErrCrystal : ErrStone);
			}
			if (a.characters.Count + count > a.characterSlot)
			{
				return Error(ErrInventoryFull);
			}
			List<Dictionary<string, string>> pool = SummonPool();
			if (pool.Count == 0)
			{
				return Error(ErrNoHero);
			}
			if (free)
			{
				a.freeCrystalSummon = DateTime.Now.AddDays(1);
			}
			if (crystal)
			{
				a.crystal -= cost;
			}
			else
			{
				a.stone -= cost;
			}
			List<object> heroes = new List<object>(), firsts = new List<object>();
			for (int i = 0; i < count; i++)
			{
				int id = Cell(pool[random.Next(pool.Count)], "character_id");
				bool first = !KnownHero(a, id);
				Character c = GiveHero(a, id);
				heroes.Add(CharacterInfo(c));
				if (first)
				{
					firsts.Add(c.srl);
				}
			}
			Dictionary<string, object> answer = new Dictionary<string, object>
			{
				{ "SUMMON_TYPE", r["summonType"] }, { "REMAIN_SUMMON_POINT", crystal ? a.crystal : a.stone },
				{ "CHARACTERS", heroes }, { "NEW_GET_CHARACTER_SRLS", firsts },
			};
			CountQuest(a, QuestSummon, answer);
			return answer;
		}

		/// <summary>Skill id a hero's added-skill slot holds: its own, or the hero's preset (character_skill_id_2/_3).</summary>
		int AddedSkill(Character c, int slot)
		{
			return c.addedSkillId[slot] != 0 || slot > 1 ? c.addedSkillId[slot] : Cell(HeroRow(c.id), "character_skill_id_" + (slot + 2));
		}

		/// <summary>A skill of SkillInfo (not the empty row 0) other than the one given.</summary>
		int RollSkill(int other)
		{
			List<int> ids = data.Table("SkillInfo.txt").Select(x => Cell(x, "skill_id")).Where(id => id > 0 && id != other).ToList();
			return ids.Count == 0 ? other : ids[random.Next(ids.Count)];
		}

		/// <summary>The hero of the form's character_srl and its added-skill slot (0-2), or null.</summary>
		Character SkillHero(Request r, out int slot)
		{
			slot = r.Int("skill_slot_idx");
			return r.account == null || slot < 0 || slot > 2 ? null : r.account.Find(r.Long("character_srl"));
		}

		/// <summary>A new skill in an added-skill slot for get_skill_gold silver or get_skill_crystal crystals.</summary>
		[Target("getNewSkill")]
		Dictionary<string, object> GetNewSkill(Request r)
		{
			Character c = SkillHero(r, out int slot);
			if (c == null)
			{
				return Error(ErrNoHero);
			}
			bool crystal = r.Int("item_sale_type") == 1;
			int cost = data.Balance(crystal ? "get_skill_crystal" : "get_skill_gold");
			if ((crystal ? r.account.crystal : r.account.silver) < cost)
			{
				return Error(crystal ? ErrCrystal : ErrSilver);
			}
			if (crystal)
			{
				r.account.crystal -= cost;
			}
			else
			{
				r.account.silver -= cost;
			}
			c.addedSkillId[slot] = RollSkill(AddedSkill(c, slot));
			c.addedSkillLv[slot] = 1;
			return new Dictionary<string, object> { { "ADDED_SKILL_ID", c.addedSkillId[slot] }, { crystal ? "CRYSTAL_COST" : "SILVER_COST", cost } };
		}

		/// <summary>Opens a locked added-skill slot (level 0 to 1) for skill2/3/4_unlockcost_silver.</summary>
		[Target("openSkill")]
		Dictionary<string, object> OpenSkill(Request r)
		{
			Character c = SkillHero(r, out int slot);
			if (c == null || c.addedSkillLv[slot] > 0)
			{
				return Error(ErrNoHero);
			}
			int cost = data.Balance("skill" + (slot + 2) + "_unlockcost_silver");
			if (r.account.silver < cost)
			{
				return Error(ErrSilver);
			}
			r.account.silver -= cost;
			c.addedSkillId[slot] = AddedSkill(c, slot);
			c.addedSkillLv[slot] = 1;
			return new Dictionary<string, object> { { "SILVER_COST", cost }, { "ADDED_SKILL_SLOT_INDEX", slot } };
		}

		/// <summary>
		/// One level more (up to 30) for the leader skill, the hero's skill or an added skill, for the
		/// SkillStrength silver of the skill's grade at its level.
		/// </summary>
		[Target("skillLevelUp")]
		Dictionary<string, object> SkillLevelUp(Request r)
		{
			Character c = r.account == null ? null : r.account.Find(r.Long("character_srl"));
			int slot = r.Int("added_skill_slot_idx");
			bool leader = r.Int("leader_skill") == 1, own = r.Int("character_skill") == 1;
			if (c == null || (!leader && !own && (slot < 0 || slot > 2 || c.addedSkillLv[slot] == 0)))
			{
				return Error(ErrNoHero);
			}
			int level = leader ? c.leaderSkillLv : own ? c.characterSkillLv : c.addedSkillLv[slot];
			int grade = leader ? Cell(Row("LeaderSkillInfo.txt", "leader_skill_id", Cell(HeroRow(c.id), "leader_skill_id")), "leader_skill_grade")
				: Cell(Row("SkillInfo.txt", "skill_id", own ? Cell(HeroRow(c.id), "character_skill_id") : AddedSkill(c, slot)), "skill_grade");
			Dictionary<string, string> row = Row("SkillStrength.txt", "skill_lv", level);
			if (level >= 30 || row == null || grade < 0 || grade > 5)
			{
				return Error(ErrMaxStrength);
			}
			int cost = Cell(row, "skill_" + "edcbas"[grade] + "_material_cost");
			if (r.account.silver < cost)
			{
				return Error(ErrSilver);
			}
			r.account.silver -= cost;
			level++;
			Dictionary<string, object> d = new Dictionary<string, object> { { "SILVER_COST", cost }, { "UPDATED_SKILL_LEVEL", level } };
			if (leader)
			{
				c.leaderSkillLv = level;
				d["LEADER_SKILL_LV"] = level;
			}
			else if (own)
			{
				c.characterSkillLv = level;
				d["CHARACTER_SKILL_LV"] = level;
			}
			else
			{
				c.addedSkillLv[slot] = level;
				d["ADDED_SKILL_SLOT_INDEX"] = slot;
			}
			return d;
		}

		/// <summary>Rolls another skill for an open added-skill slot for change_skill_crystal; changeSkillSlotDecide takes it.</summary>
		[Target("changeSkillSlot")]
		Dictionary<string, object> ChangeSkillSlot(Request r)
		{
			Character c = SkillHero(r, out int slot);
			if (c == null || c.addedSkillLv[slot] == 0)
			{
				return Error(ErrNoHero);
			}
			int cost = data.Balance("change_skill_crystal");
			if (r.account.crystal < cost)
			{
				return Error(ErrCrystal);
			}
			r.account.crystal -= cost;
			int id = RollSkill(AddedSkill(c, slot));
			r.account.skillOffer = new long[] { c.srl, slot, id };
			return new Dictionary<string, object> { { "ADDED_SKILL_ID", id }, { "CRYSTAL_COST", cost } };
		}

		[Target("changeSkillSlotDecide")]
		Dictionary<string, object> ChangeSkillSlotDecide(Request r)
		{
			long[] offer = r.account == null ? null : r.account.skillOffer;
			Character c = offer == null ? null : r.account.Find(offer[0]);
			if (c == null)
			{
				return Error(ErrNoHero);
			}
			c.addedSkillId[offer[1]] = (int)offer[2];
			c.addedSkillLv[offer[1]] = 1;
			r.account.skillOffer = null;
			return new Dictionary<string, object> { { "ADDED_SKILL_ID", offer[2] } };
		}

		/// <summary>Exp the materials give the target (TrainingMaterialExp by strength grade, times exp_multiple for the same original hero).</summary>
		int TrainingExp(Character target, List<Character> materials)
		{
			Dictionary<string, string> hero = HeroRow(target.id);
			int exp = 0;
			foreach (Character m in materials)
			{
				Dictionary<string, string> mHero = HeroRow(m.id);
				Dictionary<string, string> table = Row("TrainingMaterialExp.txt", "id", Cell(mHero, "material_exp_id"));
				int e = Cell(table, "strength_grade_" + Math.Min(5, m.strengthGrade / 10));
				exp += Cell(hero, "character_original_id") == Cell(mHero, "character_original_id") ? e * Cell(table, "exp_multiple") : e;
			}
			return exp;
		}

		/// <summary>
		/// Feeds heroes to a hero for TrainingSetting's silver: immediate gives the exp now, otherwise the
		/// hero trains for the training_period minutes of its grade and trainingComplete gives it.
		/// </summary>
		[Target("setUserTrainingCharacter")]
		Dictionary<string, object> SetUserTrainingCharacter(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Character target = r.account.Find(r.Long("targetSrl"));
			List<long> srls = SrlList(r["materials"]) ?? new List<long>();
			List<Character> materials = srls.Select(s => r.account.Find(s)).ToList();
			if (target == null || target.trainingEnd != null || srls.Count == 0 || materials.Any(m => m == null || m == target) || srls.Distinct().Count() != srls.Count)
			{
				return Error(ErrNoHero);
			}
			if (materials.Any(m => r.account.InParty(m.srl) || m.trainingEnd != null))
			{
				return Error(ErrInParty);
			}
			Dictionary<string, string> setting = Row("TrainingSetting.txt", "grade", Cell(HeroRow(target.id), "class_grade"));
			int cost = Cell(setting, "target_cost") + materials.Sum(m => Cell(Row("TrainingSetting.txt", "grade", Cell(HeroRow(m.id), "class_grade")), "material_cost"));
			if (r.account.silver < cost)
			{
				return Error(ErrSilver);
			}
			bool immediate = r.Int("immediate") == 1;
			int exp = TrainingExp(target, materials);
			int period = immediate ? 0 : Cell(setting, "training_period");
			r.account.silver -= cost;
			r.account.characters.RemoveAll(materials.Contains);
			DateTime now = DateTime.Now;
			if (immediate)
			{
				target.exp += exp;
			}
			else
			{
				target.trainingEnd = now.AddMinutes(period);
				target.trainingPeriod = period;
				target.trainingExp = exp;
			}
			return new Dictionary<string, object>
			{
				{ "RESULT", new Dictionary<string, object>
					{
						{ "TARGET_SRL", target.srl }, { "REG_TIME", Time(now) }, { "PERIOD", period }, { "DELTA_EXP", exp },
						{ "COST", cost }, { "IMMEDIATE", immediate ? 1 : 0 }, { "BONUS", 0 }, { "COST_CRYSTAL", 0 },
					}
				},
			};
		}

		/// <summary>Every timed training the account holds, its time up or not, until trainingComplete ends it.</summary>
		[Target("getUserTrainingCharacterInfo")]
		Dictionary<string, object> GetUserTrainingCharacterInfo(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			return new Dictionary<string, object>
			{
				{ "TRAINING_CHARACTER_INFO", r.account.characters.Where(c => c.trainingEnd != null).Select(c => (object)new Dictionary<string, object>
					{
						{ "TARGET_SRL", c.srl }, { "REG_TIME", Time(c.trainingEnd.Value.AddMinutes(-c.trainingPeriod)) }, { "PERIOD", c.trainingPeriod }, { "IS_SPECIAL", 0 },
					}).ToList()
				},
			};
		}

		/// <summary>Ends a timed training: when its time is up, or at once (immediate 1) for a crystal per training_complete_crystal minutes left.</summary>
		[Target("trainingComplete")]
		Dictionary<string, object> TrainingComplete(Request r)
		{
			Character c = r.account == null ? null : r.account.Find(r.Long("characterSrl"));
			if (c == null || c.trainingEnd == null)
			{
				return Error(ErrNoHero);
			}
			double left = (c.trainingEnd.Value - DateTime.Now).TotalMinutes;
			int crystal = 0;
			if (r.Int("immediate") == 1)
			{
				crystal = Math.Max(1, (int)Math.Ceiling(left / Math.Max(1, data.Balance("training_complete_crystal"))));
				if (r.account.crystal < crystal)
				{
					return Error(ErrCrystal);
				}
			}
			else if (left > 0)
			{
				return Error(ErrUnknownTarget);
			}
			r.account.crystal -= crystal;
			c.exp += c.trainingExp;
			Dictionary<string, object> d = new Dictionary<string, object>
			{
				{ "CHARACTER_SRL", c.srl }, { "DELTA_EXP", c.trainingExp }, { "BONUS", 0 }, { "COST_CRYSTAL", crystal },
			};
			c.trainingEnd = null;
			c.trainingExp = 0;
			return new Dictionary<string, object> { { "RESULT", d } };
		}

		/// <summary>Removes the heroes (their weapons go with them) and answers their serials.</summary>
		static List<object> Consume(Account a, IEnumerable<Character> heroes)
		{
			List<object> srls = new List<object>();
			foreach (Character m in heroes.ToList())
			{
				a.characters.Remove(m);
				srls.Add(m.srl);
			}
			return srls;
		}

		/// <summary>
		/// One strength grade more for CharacterStrength's silver, consuming the material heroes its row
		/// names for the target's class (material_N_&lt;class&gt;_id, material_N_count).
		/// </summary>
		[Target("characterStrength")]
		Dictionary<string, object> CharacterStrength(Request r)
		{
			Character target = r.account == null ? null : r.account.Find(r.Long("dest_csn"));
			if (target == null)
			{
				return Error(ErrNoHero);
			}
			Dictionary<string, string> rule = Row("CharacterStrength.txt", "strength_grade", target.strengthGrade);
			if (rule == null)
			{
				return Error(ErrMaxStrength);
			}
			string cls = HeroRow(target.id)["class_key_prefix"];
			List<Character> materials = new List<Character>();
			for (int n = 1; n <= 3; n++)
			{
				List<long> srls = SrlList(r["material_" + n]) ?? new List<long>();
				List<Character> ms = srls.Select(s => r.account.Find(s)).Distinct().ToList();
				if (ms.Count != srls.Count || ms.Count != Cell(rule, "material_" + n + "_count")
					|| ms.Any(m => m == null || m == target || m.id != Cell(rule, "material_" + n + "_" + cls + "_id")))
				{
					return Error(ErrMaterial);
				}
				materials.AddRange(ms);
			}
			if (materials.Any(m => r.account.InParty(m.srl) || m.trainingEnd != null))
			{
				return Error(ErrInParty);
			}
			int cost = Cell(rule, "cost");
			if (r.account.silver < cost)
			{
				return Error(ErrSilver);
			}
			r.account.silver -= cost;
			target.strengthGrade++;
			return new Dictionary<string, object>
			{
				{ "SUCCESS", true }, { "DEST_CHARACTER", CharacterInfo(target) }, { "MAT_CHARACTER", Consume(r.account, materials) }, { "COST", cost },
			};
		}

		/// <summary>A summonable hero of the class grade, or of the nearest lower grade there is.</summary>
		int HeroOfGrade(int grade)
		{
			List<Dictionary<string, string>> pool = SummonPool();
			for (; grade > 0; grade--)
			{
				List<Dictionary<string, string>> of = pool.Where(h => Cell(h, "class_grade") == grade).ToList();
				if (of.Count > 0)
				{
					return Cell(of[random.Next(of.Count)], "character_id");
				}
			}
			return 0;
		}

		/// <summary>Whether the hero has the exp of its max_level (CharacterExp of its class grade).</summary>
		bool MaxLevel(Character c)
		{
			Dictionary<string, string> hero = HeroRow(c.id);
			Dictionary<string, string> need = Row("CharacterExp.txt", "level", Cell(hero, "max_level"));
			return need != null && c.exp >= Cell(need, "grade_" + Cell(hero, "class_grade"));
		}

		/// <summary>Whether the hero is at its max level and strength grade 10 (class grade + 1).</summary>
		bool Maxed(Character c)
		{
			return MaxLevel(c) && c.strengthGrade == (Cell(HeroRow(c.id), "class_grade") + 1) * 10;
		}

		/// <summary>
		/// Fuses the heroes (the first is the target) into a new hero one class grade higher: all of one
		/// class grade, each at max level and strength. The materials and the weapons they wore are gone.
		/// </summary>
		[Target("getCharacterFusion")]
		Dictionary<string, object> GetCharacterFusion(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			List<long> srls = SrlList(r["materials"]) ?? new List<long>();
			List<Character> materials = srls.Select(s => r.account.Find(s)).ToList();
			if (materials.Count < 2 || materials.Any(m => m == null) || materials.Distinct().Count() != materials.Count)
			{
				return Error(ErrMaterial);
			}
			if (materials.Any(m => m.trainingEnd != null) || materials.Skip(1).Any(m => r.account.InParty(m.srl)))
			{
				return Error(ErrInParty);
			}
			if (materials.Any(m => !Maxed(m) || Cell(HeroRow(m.id), "class_grade") != Cell(HeroRow(materials[0].id), "class_grade")))
			{
				return Error(ErrMaterial);
			}
			int id = HeroOfGrade(Math.Min(4, Cell(HeroRow(materials[0].id), "class_grade") + 1));
			if (id == 0)
			{
				return Error(ErrNoHero);
			}
			List<object> weapons = materials.SelectMany(m => m.equip.Values.Select(w => (object)w[0])).ToList();
			Character made = GiveHero(r.account, id);
			for (int u = 0; u < 3; u++)
			{
				int i = Array.IndexOf(r.account.slots[u], materials[0].srl);
				if (i >= 0)
				{
					r.account.slots[u][i] = made.srl;
				}
			}
			return new Dictionary<string, object>
			{
				{ "NEWCHAR", CharacterInfo(made) }, { "DEL_CHAR_LIST", Consume(r.account, materials) }, { "COST", 0 }, { "EQUIP_WEAPONS", weapons },
			};
		}

		/// <summary>
		/// Evolves a hero at max level along CharacterEvolve's path a, b or c (evolutionType 0-2) into the
		/// path's result hero, for the row's silver and material heroes; its weapons go back to the inventory.
		/// </summary>
		[Target("characterEvolution")]
		Dictionary<string, object> CharacterEvolution(Request r)
		{
			Character target = r.account == null ? null : r.account.Find(r.Long("characterSrl"));
			Dictionary<string, string> rule = target == null ? null : Row("CharacterEvolve.txt", "character_id", target.id);
			int type = r.Int("evolutionType");
			if (rule == null || type < 0 || type > 2 || Cell(rule, "abc"[type] + "_result_id") == 0)
			{
				return Error(ErrNoHero);
			}
			if (!MaxLevel(target))
			{
				return Error(ErrMaterial);
			}
			string p = "abc"[type] + "_material_";
			List<Character> materials = new List<Character>();
			for (int n = 1; n <= 3; n++)
			{
				List<long> srls = SrlList(r["material_" + n]) ?? new List<long>();
				List<Character> ms = srls.Select(s => r.account.Find(s)).Distinct().ToList();
				if (ms.Count != srls.Count || ms.Count != Cell(rule, p + "count_" + n) || ms.Any(m => m == null || m == target || m.id != Cell(rule, p + "id_" + n)))
				{
					return Error(ErrMaterial);
				}
				materials.AddRange(ms);
			}
			if (materials.Any(m => r.account.InParty(m.srl) || m.trainingEnd != null))
			{
				return Error(ErrInParty);
			}
			int cost = Cell(rule, "cost");
			if (r.account.silver < cost)
			{
				return Error(ErrSilver);
			}
			r.account.silver -= cost;
			Character made = GiveHero(r.account, Cell(rule, "abc"[type] + "_result_id"));
			made.exp = target.exp;
			List<object> released = target.equip.Values.Select(w => (object)new Dictionary<string, object> { { "WEAPON_ID", w[0] } }).ToList();
			foreach (int[] w in target.equip.Values)
			{
				AddWeapon(r.account.weapons, w[0], 1);
			}
			for (int u = 0; u < 3; u++)
			{
				int i = Array.IndexOf(r.account.slots[u], target.srl);
				if (i >= 0)
				{
					r.account.slots[u][i] = made.srl;
				}
			}
			r.account.characters.Remove(target);
			return new Dictionary<string, object>
			{
				{ "NEWCHAR", CharacterInfo(made) }, { "MAT_CHARACTER", Consume(r.account, materials) }, { "TARGET_CHARACTER", target.srl },
				{ "COST", cost }, { "RELEASE_WEAPON", released },
			};
		}

		/// <summary>Re-rolls a hero just obtained into another of its class grade for 6randomcharacter_crystal crystals.</summary>
		[Target("getCharacterRefusion")]
		Dictionary<string, object> GetCharacterRefusion(Request r)
		{
			Character old = r.account == null ? null : r.account.Find(r.Long("characterSrl"));
			if (old == null)
			{
				return Error(ErrNoHero);
			}
			int cost = data.Balance("6randomcharacter_crystal");
			if (r.account.crystal < cost)
			{
				return Error(ErrCrystal);
			}
			r.account.crystal -= cost;
			Character made = GiveHero(r.account, HeroOfGrade(Cell(HeroRow(old.id), "class_grade")));
			for (int u = 0; u < 3; u++)
			{
				int i = Array.IndexOf(r.account.slots[u], old.srl);
				if (i >= 0)
				{
					r.account.slots[u][i] = made.srl;
				}
			}
			r.account.characters.Remove(old);
			return new Dictionary<string, object> { { "NEWCHAR", CharacterInfo(made) }, { "DEL_CHAR", old.srl }, { "COST", cost } };
		}

		/// <summary>A hero for its soulstone_count soul stones.</summary>
		[Target("soulstonesummon")]
		Dictionary<string, object> SoulStoneSummon(Request r)
		{
			int id = r.Int("characterid");
			int need = Cell(HeroRow(id), "soulstone_count");
			if (r.account == null || need <= 0)
			{
				return Error(ErrNoHero);
			}
			if (r.account.soulstones.GetValueOrDefault(id) < need)
			{
				return Error(ErrMaterial);
			}
			if (r.account.characters.Count >= r.account.characterSlot)
			{
				return Error(ErrInventoryFull);
			}
			r.account.soulstones[id] -= need;
			Character made = GiveHero(r.account, id);
			Dictionary<string, object> hero = CharacterInfo(made);
			hero["LEVEL"] = 1;
			return new Dictionary<string, object> { { "NEWCHAR", hero }, { "SOULSTONE_NUM", r.account.soulstones[id] } };
		}

		/// <summary>The illustrated book: every hero the account has owned, and whether it has one at max level.</summary>
		[Target("getCharacterIllustBook")]
		Dictionary<string, object> GetCharacterIllustBook(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			IEnumerable<int> ids = r.account.collected.Union(r.account.characters.Select(c => c.id));
			return new Dictionary<string, object>
			{
				{ "ILLUST_BOOK", ids.Select(id => (object)new Dictionary<string, object> { { "CHARACTER_ID", id }, { "IS_MAX_LEVEL", r.account.characters.Any(c => c.id == id && MaxLevel(c)) } }).ToList() },
			};
		}

		/// <summary>
		/// The collection event: milestones of { event serial, purpose (1 heroes owned, 2 heroes at max level),
		/// count, gift type, value }. It runs to the end of each month.
		/// </summary>
		static readonly int[][] bookEvent =
		{
			new[] { 1, 1, 2, 1, 5000 }, new[] { 2, 1, 4, 2, 10 }, new[] { 3, 1, 6, 3, 5 },
			new[] { 4, 2, 1, 2, 20 }, new[] { 5, 2, 3, 3, 10 },
		};

		/// <summary>
		/// The collection event as the book's counts stand; each milestone reached is sent once to the gift box.
		/// </summary>
		[Target("getIllustBookEvent")]
		Dictionary<string, object> GetIllustBookEvent(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int[] counts =
			{
				0, r.account.collected.Union(r.account.characters.Select(c => c.id)).Count(),
				r.account.characters.Where(MaxLevel).Select(c => c.id).Distinct().Count(),
			};
			foreach (int[] m in bookEvent.Where(m => counts[m[1]] >= m[2] && r.account.bookRewards.Add(m[0])))
			{
				r.account.AddGift(m[3], m[4], 1, "Collection event " + m[2], "Illust Book");
			}
			DateTime today = DateTime.Today;
			return new Dictionary<string, object>
			{
				{ "IS_EVENT", "YES" }, { "GET_COUNT", counts[1] }, { "MAX_LEVEL_COUNT", counts[2] },
				{ "REMAINDATE", DateTime.DaysInMonth(today.Year, today.Month) - today.Day },
				{ "REWARD_LIST", bookEvent.Select(m => (object)new Dictionary<string, object>
					{ { "EVENT_SRL", m[0] }, { "PURPOSE_TYPE", m[1] }, { "ACHIEVE_COUNT", m[2] }, { "REWARD_TYPE", m[3] }, { "REWARD_VALUE", m[4] } }).ToList() },
			};
		}
	}
}
