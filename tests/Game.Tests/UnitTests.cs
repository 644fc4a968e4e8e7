using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>
/// The units from the main menu: the teams and the hero inventory, summons and selling heroes.
/// </summary>
public class UnitTests
{
	const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";
	const string Mgr = "UnitManagerScene/";
	const string Ok = "\"UI Root (2D)/Camera/UIPopup(Clone)/submitButton\"";
	const string CostOk = "\"UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton\"";

	static int Sent(LoggedIn game, string target)
	{
		lock (game.server.sync)
		{
			return game.server.received.Count(r => r.Key == target);
		}
	}

	/// <summary>Posts a request as the account's session would, and answers the reply text.</summary>
	static string Post(LoggedIn game, string target, Dictionary<string, string> form)
	{
		form["gsn"] = game.account.gsn.ToString();
		using HttpClient http = new HttpClient();
		return http.PostAsync(game.server.url + target, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
	}

	/// <summary>From the summon screen: the single crystal summon, through the reveal to the hero list.</summary>
	static void SummonOne(LoggedIn game)
	{
		game.Tap("RandomCharacterMgr/openUiByCrystal/Single");
		game.Reach(() => Application.loadedLevelName == "OpenCharacterResultOne", "the summon result");
		game.host.Wait(1f);
		// The buttons wait for the reveal to end; the paid re-roll is not offered here (OpenCharacterResultOne.Init).
		Assert.DoesNotContain("tap OpenCharacterResultOne/", game.host.Show().Replace("tap OpenCharacterResultOne/bgBoxCollider", ""));
		game.Tap("OpenCharacterResultOne/bgBoxCollider");
		game.Reach(() => LoggedIn.Live("OpenCharacterResultOne/unitmgrBtn"), "the result buttons");
		Assert.False(LoggedIn.Live("OpenCharacterResultOne/OneMoreOpenCharacterBtn"));
		game.Tap("OpenCharacterResultOne/unitmgrBtn");
		game.Reach(() => Application.loadedLevelName == "UnitMgrScene" && LoggedIn.Live(Mgr + "unitInventory/listView/" + UserDB.instance.GetAllUserOwnedCharacters().Last().characterSerial), "the hero list");
	}

	/// <summary>Taps a team tab (Unit_0-2) under path and waits for the account's team of that part.</summary>
	static void TeamTab(LoggedIn game, string path, int unit, System.Func<int> part)
	{
		game.Tap("\"" + path + "/unitSelectTab/Unit_" + unit + "\"");
		game.Reach(() => part() == unit, "team " + (unit + 1) + " chosen");
	}

	[Fact]
	public void TeamsArePlacedTakeTheirPartsOnceOpenAndTheInventoryGrowsForCrystals()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		long knight = a.characters.First(c => !a.InParty(c.srl)).srl;
		game.Tap(Nav + "UnitMgr\"");
		game.Reach(() => LoggedIn.Live(Mgr + "unitInventory/listView/" + knight), "the hero list");

		// The hero's card, its arrange button, then team slot 2.
		game.Tap(Mgr + "unitInventory/listView/" + knight, "\"UI Root (2D)/Camera/CharacterInfoUI(Clone)/Buttons/arrange\"", Mgr + "unitArrangeUI/1");
		game.Reach(() => a.slots[0][1] == knight && LoggedIn.Live(Mgr + "unitArrangeUI/1/characterInfoPanel/charNameLabel"), "the hero in slot 2");
		Assert.Equal(knight, UserDB.instance.GetCharacterSlotInfo(0)[1]);
		Assert.Contains("Knight", game.host.Show());

		// The second team is locked until its stage is cleared: the game says so and asks nothing.
		game.Tap(Mgr + "unitArrangeUI/unitSelectTab/Unit_1");
		game.Reach(() => game.host.Show().Contains("Stage 1-3[-] must be cleared first."), "the locked team's message");
		game.Tap(Ok);
		Assert.Equal(0, Sent(game, "setUserActiveUnit"));

		// Five more hero slots for character_slot_expand_crystal.
		int crystal = a.crystal;
		game.Tap(Mgr + "invenExpandUI/expandButton");
		game.Reach(() => LoggedIn.Live(CostOk.Trim('"')), "the price popup");
		game.host.Wait(1f);
		game.Tap(CostOk);
		game.Reach(() => UserDB.instance.characterSlotCount == 105, "the larger inventory");
		Assert.Equal(105, a.characterSlot);
		Assert.Equal(crystal - 10, a.crystal);
		Assert.Equal(a.crystal, UserDB.instance.crystal);
		Assert.Contains("2/105", game.host.Show());

		// A team naming a hero the account does not own is refused whole.
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrNoHero, Post(game, "setUserCharacterSlotInfo", new Dictionary<string, string> { { "unitIdx", "0" }, { "slots", "[" + knight + ",42]" } }));
		Assert.Equal(knight, a.slots[0][1]);

		// Stages 1-3 and 2-2 cleared and level 2 reached, as the login tells the game: teams 2 and 3 open,
		// and level 2's fourth team slot brings its SlotOpenReward hero (OPEN_NEW_SLOT).
		lock (game.server.sync)
		{
			a.exp = 100;
			a.pveClears[103] = new[] { 1, 1000, 3 };
			a.pveClears[202] = new[] { 2, 1000, 3 };
		}
		UserDB.instance.LoadPvEInfo(GameServer.GameServer.PveInfo(a));
		UserDB.instance.exp = 100;
		UserDB.instance.openNewSlotIndex = game.server.NewSlot(a);
		Assert.Equal(4, UserDB.instance.openNewSlotIndex);

		// Team 2 becomes the active one; its first slot is empty, which the game says.
		TeamTab(game, Mgr + "unitArrangeUI", 1, () => a.activeUnit);
		game.Reach(() => UserDB.instance.activeUnit == 1 && !LoggedIn.Live(Mgr + "unitArrangeUI/0/characterInfoPanel"), "team 2 shown");
		game.Tap(Mgr + "unitArrangeUI/0");
		Assert.Contains("Arrange your team first.", game.host.Show());

		// The new slot's sign gives the Archer (102) into slot 4; closing its result goes back to the heroes.
		game.Tap("\"UI Root (2D)/Camera/UnitOpenNewSlot(Clone)\"");
		game.Reach(() => Application.loadedLevelName == "OpenCharacterResultOne", "the slot's hero");
		Assert.Equal(102, a.Find(a.slots[1][3]).id);
		Assert.Equal(0, game.server.NewSlot(a));
		game.host.Wait(1f);
		game.Tap("OpenCharacterResultOne/bgBoxCollider", "OpenCharacterResultOne/closeBtn");
		game.Reach(() => Application.loadedLevelName == "UnitMgrScene" && LoggedIn.Live(Mgr + "unitArrangeUI/3/characterInfoPanel"), "the heroes again");
		Assert.Equal(a.slots[1][3], UserDB.instance.GetCharacterSlotInfo(1)[3]);

		// Team 2 also defends the PvP war base and the arena.
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		game.Tap(Nav + "PvPWar\"");
		game.Reach(() => LoggedIn.Live("PVPWarMainScene/BaseMapBtn") && Sent(game, "getFeverEventInfo") == 1, "the PvP war");
		game.host.Wait(1f);
		game.Tap("PVPWarMainScene/BaseMapBtn");
		game.Reach(() => LoggedIn.Live("PVPWarBaseSelectScene/unitSelectTab/Unit_1"), "the base maps");
		TeamTab(game, "PVPWarBaseSelectScene", 1, () => a.defenseUnit);
		game.Reach(() => UserDB.instance.defenseUnit == 1, "the defence team");
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		game.Tap(Nav + "Arena\"");
		game.Reach(() => Sent(game, "enterArenaSceneInfo") == 1 && LoggedIn.Live("@ArenaMainScene/DefenseUnitBtn"), "the arena");
		game.host.Wait(1f);
		game.Tap("@ArenaMainScene/DefenseUnitBtn");
		string popup = "UI Root (2D)/Camera/ArenaUnitArrangeSmallUI(Clone)";
		game.Reach(() => LoggedIn.Live(popup + "/UnitArrangeUI/unitSelectTab/Unit_1"), "the arena defence popup");
		TeamTab(game, popup + "/UnitArrangeUI", 1, () => a.arenaDefenseUnit);
		game.Reach(() => UserDB.instance.arenaUserInfo.defenseUnit == 1 && LoggedIn.Live(popup + "/UnitArrangeUI/3/characterInfoPanel"), "the arena defence team");
		game.Tap("\"" + popup + "/CloseButton\"");
		game.Reach(() => !LoggedIn.Live(popup), "the popup closed");
		Assert.Equal(new[] { 1, 1, 1 }, new[] { a.activeUnit, a.defenseUnit, a.arenaDefenseUnit });
	}

	[Fact]
	public void SummonGivesTheDailyFreeHeroThenAPaidOneAndRefusesWhatCrystalsCannotPay()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		int crystal = a.crystal, heroes = a.characters.Count;
		game.Tap(Nav + "RandomCharacter\"");
		game.Reach(() => Sent(game, "getNewCharacterInfo") == 1 && LoggedIn.Live("RandomCharacterMgr/openUiByCrystal/Single"), "the summon screen");
		game.host.Wait(1f);

		// The first single crystal summon of the day is free.
		SummonOne(game);
		Assert.Equal(crystal, a.crystal);
		Assert.Equal(heroes + 1, a.characters.Count);
		Assert.True(UserDB.instance.GetUserOwnedCharacter(a.characters.Last().srl) != null);
		Assert.Contains(a.characters.Last().id, a.collected);

		// The next one costs randomcharacter_crystal_1.
		game.Tap(Nav + "RandomCharacter\"");
		game.Reach(() => Sent(game, "getNewCharacterInfo") == 2, "the summon screen");
		game.host.Wait(1f);
		SummonOne(game);
		Assert.Equal(crystal - 30, a.crystal);
		Assert.Equal(a.crystal, UserDB.instance.crystal);
		Assert.Equal(heroes + 2, a.characters.Count);

		// Eleven heroes for 270 crystals are more than the account has, and summon stones it has none of:
		// the game refuses both before asking the server.
		game.Tap(Nav + "RandomCharacter\"");
		game.Reach(() => Sent(game, "getNewCharacterInfo") == 3, "the summon screen");
		game.host.Wait(1f);
		game.Tap("RandomCharacterMgr/openUiByCrystal/Multi");
		game.Reach(() => game.host.Show().Contains("Not enough crystals"), "the crystal shortage");
		game.Tap("\"UI Root (2D)/Camera/UIPopup(Clone)/cancelButton\"");
		game.Tap("RandomCharacterMgr/openUiBySummonstone/Single");
		game.Reach(() => game.host.Show().Contains("Not enough summon stones"), "the stone shortage");
		Assert.Equal(2, Sent(game, "getNewCharacter"));

		// The server holds the same line, and a second free summon the same day is refused.
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrCrystal, Post(game, "getNewCharacter", new Dictionary<string, string> { { "summonType", "Crystal" }, { "isMulti", "true" }, { "isFree", "false" } }));
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrUnknownTarget, Post(game, "getNewCharacter", new Dictionary<string, string> { { "summonType", "Crystal" }, { "isMulti", "false" }, { "isFree", "true" } }));
		Assert.Equal(heroes + 2, a.characters.Count);
	}

	[Fact]
	public void SellingSeveralHeroesCreditsTheirSilverAndHonorButNotATeamMember()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		game.Tap(Nav + "RandomCharacter\"");
		game.Reach(() => LoggedIn.Live("RandomCharacterMgr/openUiByCrystal/Single") && Sent(game, "getNewCharacterInfo") == 1, "the summon screen");
		game.host.Wait(1f);
		SummonOne(game);
		GameServer.Character high = a.AddCharacter(103);
		UserDB.instance.AddUserOwnedCharacter(new UserDB.UserOwnedCharacter(high.srl, high.id, 0, 0), false);
		List<GameServer.Character> sold = a.characters.Where(c => !a.InParty(c.srl)).ToList();
		long leader = a.slots[0][0];
		Assert.Equal(3, sold.Count);

		game.Tap(Mgr + "invenExpandUI/sellButton");
		game.Reach(() => Application.loadedLevelName == "UnitSellingScene", "the selling screen");
		game.host.Wait(1f);
		// The team's hero is not offered; nothing chosen sells nothing.
		Assert.False(LoggedIn.Live("UnitSellingScene/unitInventory/listView/" + leader));
		game.Tap("UnitSellingScene/SellBtn");
		Assert.Equal(0, Sent(game, "sellCharacter"));

		// The filter picks the heroes of a ticked grade; reopened, it keeps the tick; unticked, it picks none.
		const string Filter = "UnitSellingScene/filterPopup/", Count = "UnitSellingScene/selectedCountLabel: ";
		int grade = GameDB.instance.GetCharacterInfo(sold[0].id).grade;
		string box = Filter + "Contents/Inclusion/Grade/List/Check" + grade;
		int ofGrade = sold.Count(c => GameDB.instance.GetCharacterInfo(c.id).grade == grade);
		game.Tap("UnitSellingScene/FilterBtn", box, Filter + "OkBtn");
		Assert.Contains(Count + ofGrade + " selected", game.host.Show());
		game.Tap("UnitSellingScene/FilterBtn", Filter + "OkBtn");
		Assert.Contains(Count + ofGrade + " selected", game.host.Show());
		game.Tap("UnitSellingScene/FilterBtn", box, Filter + "OkBtn");
		Assert.Contains(Count + "0 selected", game.host.Show());

		int silver = a.silver, honor = a.honor;
		foreach (GameServer.Character c in sold)
		{
			game.Tap("UnitSellingScene/unitInventory/listView/" + c.srl);
		}
		Assert.Contains("3 selected", game.host.Show());
		// CharacterSell at strength 0: grade_N is 100 (N + 1) silver and 10 (N + 1) honor for class grade N;
		// the grade 3 hero is warned of beside the price.
		int grades = sold.Sum(c => GameDB.instance.GetCharacterInfo(c.id).grade + 1);
		const string Warn = "UI Root (2D)/Camera/UIPopupWarning(Clone)/";
		game.Tap("UnitSellingScene/SellBtn");
		game.Reach(() => LoggedIn.Live(Warn + "submitButton"), "the sale's popup");
		game.host.Wait(1f);
		string prompt = game.host.Show();
		Assert.Contains("Sell the heroes for " + 100 * grades + " silver and " + 10 * grades + " honor?", prompt);
		Assert.Contains(Warn + "warningPanel/LabelWarningSingle: High-grade heroes are included.", prompt);
		game.Tap("\"" + Warn + "submitButton\"");
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(sold[0].srl) == null, "the sale");

		Assert.Equal(silver + 100 * grades, a.silver);
		Assert.Equal(honor + 10 * grades, a.honor);
		Assert.Equal(a.silver, UserDB.instance.silver);
		Assert.Single(a.characters);
		Assert.Null(UserDB.instance.GetUserOwnedCharacter(sold[0].srl));

		// Asked directly, the server refuses the team's hero and sells nothing.
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrInParty, Post(game, "sellCharacter", new Dictionary<string, string> { { "characterSrlList", "[" + leader + "]" } }));
		Assert.Single(a.characters);
	}

	/// <summary>Opens the team leader's card from the hero list and taps one of its buttons.</summary>
	static void LeaderCard(LoggedIn game, string button)
	{
		HeroCard(game, game.account.slots[0][0], button);
	}

	/// <summary>Opens a hero's card from the hero list and taps one of its buttons.</summary>
	static void HeroCard(LoggedIn game, long hero, string button)
	{
		game.Tap(Nav + "UnitMgr\"");
		game.Reach(() => LoggedIn.Live(Mgr + "unitInventory/listView/" + hero), "the hero list");
		game.Tap(Mgr + "unitInventory/listView/" + hero, "\"UI Root (2D)/Camera/CharacterInfoUI(Clone)/Buttons/" + button + "\"");
	}

	[Fact]
	public void TrainingFeedsAHeroToTheLeaderForSilver()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		GameServer.Character leader = a.Find(a.slots[0][0]);
		GameServer.Character other = a.characters.First(c => c != leader);
		GameServer.Character food = a.AddCharacter(102);
		UserDB.instance.AddUserOwnedCharacter(new UserDB.UserOwnedCharacter(food.srl, food.id, 0, 0), false);
		int silver = a.silver;
		LeaderCard(game, "training");
		game.Reach(() => LoggedIn.Live("UnitTrainingScene/unitInventory/listView/" + food.srl), "the training screen");

		// Nothing to feed: the game says so.
		game.Tap("UnitTrainingScene/ImmediateBtn");
		game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the nothing-to-feed message");
		game.host.Wait(1f);
		game.Tap(Ok);
		Assert.Equal(0, Sent(game, "setUserTrainingCharacter"));

		// TrainingSetting: 200 silver for a grade 2 target and 100 for a grade 2 material, which gives 100 exp;
		// the material's grade is warned of beside the price and the balance.
		const string Warn = "UI Root (2D)/Camera/UIPopupWarningCost(Clone)/";
		game.Tap("UnitTrainingScene/unitInventory/listView/" + food.srl, "UnitTrainingScene/ImmediateBtn");
		game.Reach(() => LoggedIn.Live(Warn + "submitButton"), "the price popup");
		game.host.Wait(1f);
		string prompt = game.host.Show();
		Assert.Contains(Warn + "costPanel/CostLabel: 300", prompt);
		Assert.Contains(Warn + "ownPanel/OwnLabel: " + silver.ToString("n0"), prompt);
		Assert.Contains(Warn + "warningPanel/LabelWarningSingle: High-grade heroes are included.", prompt);
		game.Tap("\"" + Warn + "submitButton\"");
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(food.srl) == null, "the training");
		Assert.Equal(silver - 300, a.silver);
		Assert.Equal(100, leader.exp);
		Assert.Equal(2, a.characters.Count);
		Assert.Equal(a.silver, UserDB.instance.silver);
		Assert.Equal(100, UserDB.instance.GetUserOwnedCharacter(leader.srl).exp);

		// A hero in the team cannot be fed.
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrInParty, Post(game, "setUserTrainingCharacter", new Dictionary<string, string> { { "targetSrl", other.srl.ToString() }, { "materials", "[" + leader.srl + "]" }, { "immediate", "0" } }));

		// Timed: the leader trains for the 120 minutes of grade 2, then is finished early for a crystal a
		// training_complete_crystal (10) minutes left.
		game.host.Wait(2f);
		game.Tap("\"UI Root (2D)/Camera/CharacterResultUINew(Clone)/bgBoxCollider\"");
		game.Tap("\"UI Root (2D)/Camera/CharacterResultUINew(Clone)/closeBtn\"");
		game.Reach(() => !LoggedIn.Live("UI Root (2D)/Camera/CharacterResultUINew(Clone)"), "the result closed");
		game.Reach(() => LoggedIn.Live("UnitTrainingScene/unitInventory/listView/" + other.srl), "the training screen");
		game.host.Wait(1f);
		game.Tap("UnitTrainingScene/unitInventory/listView/" + other.srl, "UnitTrainingScene/TrainingBtn");
		game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the confirmation");
		game.host.Wait(1f);
		game.Tap(Ok);
		game.Reach(() => LoggedIn.Live("UnitTrainingStateScene/slot0/remainTimePanel/ImmCompleteButton"), "the training state");
		// Left for home and the game started again, the main menu's training shortcut leads back to it.
		const string Shortcut = "UI Root (2D)/Camera/EventGrid/MainMenuShortCutGridItem(Clone)";
		game.Tap(Nav + "Home\"");
		game.Reach(() => LoggedIn.Live(Shortcut), "the training shortcut");
		// A second hero trains too, its time up (the server's end moved back): it takes the second slot.
		GameServer.Character second = a.AddCharacter(101), secondFood = a.AddCharacter(101);
		Post(game, "setUserTrainingCharacter", new Dictionary<string, string> { { "targetSrl", second.srl.ToString() }, { "materials", "[" + secondFood.srl + "]" }, { "immediate", "0" } });
		second.trainingEnd = System.DateTime.Now.AddMinutes(-1);
		ShopTests.Restart(game);
		game.Tap("\"" + Shortcut + "\"");
		game.Reach(() => LoggedIn.Live("UnitTrainingStateScene/slot0/remainTimePanel/ImmCompleteButton"), "the training state");
		game.host.Wait(1f);
		// Running: the time left and the early finish are shown, the complete button waits for the end.
		string state = game.host.Show();
		Assert.Contains("UnitTrainingStateScene/slot0/remainTimePanel/TimeLabel: 119:", state);
		Assert.DoesNotContain("slot0/completeButton", state);
		// The second slot completes its own training; its result closes.
		const string Result = "UI Root (2D)/Camera/CharacterResultUI(Clone)";
		void CloseResult()
		{
			game.Reach(() => LoggedIn.Live(Result + "/bgBoxCollider"), "the training's result");
			game.Tap("\"" + Result + "/bgBoxCollider\"");
			game.Reach(() => LoggedIn.Live(Result + "/closeBtn"), "the result's close");
			game.Tap("\"" + Result + "/closeBtn\"");
			game.Reach(() => !LoggedIn.Live(Result), "the result closed");
		}
		game.Tap("UnitTrainingStateScene/slot1/completeButton");
		game.Reach(() => second.trainingEnd == null, "the second training completed");
		CloseResult();
		Assert.NotNull(leader.trainingEnd);
		Assert.Equal(100, leader.exp);
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrUnknownTarget, Post(game, "trainingComplete", new Dictionary<string, string> { { "characterSrl", leader.srl.ToString() }, { "immediate", "0" } }));
		int crystal = a.crystal;
		game.host.Wait(1f);
		game.Tap("UnitTrainingStateScene/slot0/remainTimePanel/ImmCompleteButton");
		game.Reach(() => LoggedIn.Live(CostOk.Trim('"')), "the price popup");
		game.host.Wait(1f);
		game.Tap(CostOk);
		game.Reach(() => leader.trainingEnd == null && UserDB.instance.GetUserOwnedCharacter(leader.srl).exp == 200, "the finished training");
		Assert.Equal(crystal - 12, a.crystal);
		Assert.Equal(a.crystal, UserDB.instance.crystal);

		// Its result closes, the emptied slot offers no early finish, and the bottom menu leads home.
		CloseResult();
		Assert.DoesNotContain("ImmCompleteButton", game.host.Show());
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
		game.host.Wait(1f);
		Assert.False(LoggedIn.Live(Shortcut));
	}

	[Fact]
	public void StrengthenConsumesTheMaterialHeroAndRaisesTheGrade()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		GameServer.Character leader = a.Find(a.slots[0][0]);
		// A second hero of the leader's kind: CharacterStrength grade 0 asks for one and 1000 silver.
		GameServer.Character twin = a.AddCharacter(leader.id);
		UserDB.instance.AddUserOwnedCharacter(new UserDB.UserOwnedCharacter(twin.srl, twin.id, 0, 0), false);
		a.silver = 1500;
		UserDB.instance.silver = 1500;
		LeaderCard(game, "strength");
		game.Reach(() => LoggedIn.Live("UnitStrengthScene/unitInventory/listView/" + twin.srl), "the strengthen screen");
		game.Tap("UnitStrengthScene/unitInventory/listView/" + twin.srl, "UnitStrengthScene/StartBtn");
		game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the confirmation");
		game.host.Wait(1f);
		game.Tap(Ok);
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(twin.srl) == null, "the strengthening");
		Assert.Equal(1, leader.strengthGrade);
		Assert.Equal(500, a.silver);
		Assert.Null(a.Find(twin.srl));
		Assert.Equal(1, UserDB.instance.GetUserOwnedCharacter(leader.srl).strengthGrade);
		// Closed, the result leaves the screen for the next grade, where the leader is no material of its own.
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/CharacterResultUINew(Clone)/closeBtn"), "the result");
		game.Tap("\"UI Root (2D)/Camera/CharacterResultUINew(Clone)/closeBtn\"");
		game.Reach(() => !LoggedIn.Live("UI Root (2D)/Camera/CharacterResultUINew(Clone)"), "the next grade");
		Assert.False(LoggedIn.Live("UnitStrengthScene/unitInventory/listView/" + leader.srl));
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");

		// The next grade costs 2000, more than is left, and no grade comes without its material.
		GameServer.Character nextTwin = a.AddCharacter(leader.id);
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrSilver, Post(game, "characterStrength", new Dictionary<string, string> { { "dest_csn", leader.srl.ToString() }, { "material_1", "[" + nextTwin.srl + "]" }, { "material_2", "[]" }, { "material_3", "[]" } }));
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrMaterial, Post(game, "characterStrength", new Dictionary<string, string> { { "dest_csn", leader.srl.ToString() }, { "material_1", "[]" }, { "material_2", "[]" }, { "material_3", "[]" } }));
		Assert.Equal(1, leader.strengthGrade);
	}

	[Fact]
	public void SoulStonesSummonTheirHeroAndTheBookListsEveryHeroOwned()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		// Ten soul stones of the knight (its soulstone_count) and three of the wizard.
		a.soulstones[101] = 10;
		a.soulstones[104] = 3;
		UserDB.instance.UpdateSoulStoneInfo(101, 10);
		UserDB.instance.UpdateSoulStoneInfo(104, 3);
		int heroes = a.characters.Count;
		game.Tap(Nav + "SoulStone\"");
		game.Reach(() => Application.loadedLevelName == "SoulStone", "the soul stone screen");
		game.Reach(() => LoggedIn.Live("SoulStone/itemListview/SoulStoneItem(Clone)"), "the knights' stones");
		game.Tap("\"SoulStone/itemListview/SoulStoneItem(Clone)\"");
		game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the summon question");
		game.host.Wait(1f);
		game.Tap(Ok);
		game.Reach(() => Application.loadedLevelName == "OpenCharacterResultOne", "the new hero");
		Assert.Equal(heroes + 1, a.characters.Count);
		Assert.Equal(101, a.characters.Last().id);
		Assert.Equal(0, a.soulstones[101]);
		Assert.Equal(0, UserDB.instance.soulstoneinfo[101]);
		Assert.NotNull(UserDB.instance.GetUserOwnedCharacter(a.characters.Last().srl));

		// Three wizard stones are not ten.
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrMaterial, Post(game, "soulstonesummon", new Dictionary<string, string> { { "characterid", "104" } }));

		// The book: every hero the account has had; the collection event tab shows.
		game.Tap("OpenCharacterResultOne/bgBoxCollider");
		game.Reach(() => LoggedIn.Live("OpenCharacterResultOne/unitmgrBtn"), "the result buttons");
		game.Tap("OpenCharacterResultOne/unitmgrBtn");
		game.Reach(() => LoggedIn.Live(Mgr + "IllustBookBtn"), "the hero list");
		game.Tap(Mgr + "IllustBookBtn");
		game.Reach(() => Sent(game, "getCharacterIllustBook") == 1 && UserDB.instance.GetUserCharacterIllustBook(101) != null, "the book");
		Assert.Equal(2, a.characters.Select(c => c.id).Distinct().Count(id => UserDB.instance.GetUserCharacterIllustBook(id) != null));
		Assert.Null(UserDB.instance.GetUserCharacterIllustBook(105));
		Assert.Equal(1, Sent(game, "getIllustBookEvent"));
		Assert.True(LoggedIn.Live("IllustBookScene/Tabs/ILLUST_BOOK_EVENT"));
	}

	[Fact]
	public void SkillsLevelUpAndANewOneIsBoughtForSilverOnlyWhenPaidThenChangedForCrystals()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		GameServer.Character leader = a.Find(a.slots[0][0]);
		int silver = a.silver, crystal = a.crystal;
		LeaderCard(game, "skill");
		const string Skills = "UI Root (2D)/Camera/CharacterSkillMgrUI(Clone)/";
		const string Row = Skills + "SkillListView_noAddType/SkillListItemTemplate(Clone)";
		const string Confirm = "UI Root (2D)/Camera/CharacterSkillLevelUpConfirmUI(Clone)/";
		game.Reach(() => LoggedIn.Live(Skills + "SkillListView_addType/SkillListItemTemplate(Clone)/BtnSet_LeaderSkill/LevelupButton"), "the skill list");

		// The leader skill from level 1 to 2 for SkillStrength's 100 silver, confirmed in its popup.
		game.Tap("\"" + Skills + "SkillListView_addType/SkillListItemTemplate(Clone)/BtnSet_LeaderSkill/LevelupButton\"");
		game.Reach(() => LoggedIn.Live(Confirm + "OkButton"), "the level-up popup");
		game.Tap("\"" + Confirm + "OkButton\"");
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(leader.srl).leader_skill_lv == 2, "the level-up");
		Assert.Equal(2, leader.leaderSkillLv);
		Assert.Equal(silver - 100, a.silver);
		Assert.Equal(a.silver, UserDB.instance.silver);
		game.Reach(() => LoggedIn.Live(Confirm + "CancelButton"), "the level-up shown");
		game.Tap("\"" + Confirm + "CancelButton\"");

		// A new skill in the third slot costs get_skill_gold (1000): more than is left, so nothing is asked.
		game.Tap("\"" + Row + "#3/BtnSet_AddedSkill/AddButton\"");
		game.Reach(() => LoggedIn.Live(CostOk.Trim('"')), "the price popup");
		game.host.Wait(1f);
		game.Tap(CostOk);
		game.Reach(() => game.host.Show().Contains("Not enough silver"), "the silver shortage");
		game.Tap("\"UI Root (2D)/Camera/UIPopup(Clone)/cancelButton\"");
		Assert.Equal(0, Sent(game, "getNewSkill"));

		// With the silver it is taken; it can then be changed for crystals, taken on the decision.
		a.silver += 2000;
		UserDB.instance.silver += 2000;
		game.Tap("\"" + Row + "#3/BtnSet_AddedSkill/AddButton\"");
		game.Reach(() => LoggedIn.Live(CostOk.Trim('"')), "the price popup");
		game.host.Wait(1f);
		game.Tap(CostOk);
		game.Reach(() => LoggedIn.Live(Row + "#3/BtnSet_AddedSkill/ChangeButton"), "the new skill");
		Assert.Equal(1, leader.addedSkillLv[2]);
		Assert.Equal(silver + 900, a.silver);
		int before = leader.addedSkillId[2];
		// Its OK shows once the new skill is revealed.
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/CharacterSkillInfoPopupUI(Clone)/OkButton"), "the new skill's OK");
		game.Tap("\"UI Root (2D)/Camera/CharacterSkillInfoPopupUI(Clone)/OkButton\"", "\"" + Row + "#3/BtnSet_AddedSkill/ChangeButton\"");
		const string Change = "UI Root (2D)/Camera/CharacterSkillChangeConfirmUI(Clone)/";
		game.Reach(() => LoggedIn.Live(Change + "BtnSet_BeforeChagne/BtnChange"), "the change popup");
		game.Tap("\"" + Change + "BtnSet_BeforeChagne/BtnChange\"");
		game.Reach(() => LoggedIn.Live(Change + "BtnSet_AfterChagne/BtnDecide"), "the rolled skill");
		Assert.Equal((crystal - 50, before), (a.crystal, leader.addedSkillId[2]));
		// A decision the server refuses (the roll lost there) shows the error, and the decision is offered again.
		long[] offer = a.skillOffer;
		lock (game.server.sync)
		{
			a.skillOffer = null;
		}
		game.Tap("\"" + Change + "BtnSet_AfterChagne/BtnDecide\"");
		game.Reach(() => LoggedIn.Live(LoggedIn.Popup + "/submitButton"), "the error");
		game.Tap("\"" + LoggedIn.Popup + "/submitButton\"");
		game.Reach(() => LoggedIn.Live(Change + "BtnSet_AfterChagne/BtnDecide"), "the decision offered again");
		lock (game.server.sync)
		{
			a.skillOffer = offer;
		}
		game.Tap("\"" + Change + "BtnSet_AfterChagne/BtnDecide\"");
		game.Reach(() => Sent(game, "changeSkillSlotDecide") == 2 && !LoggedIn.Live(Change.TrimEnd('/')), "the decision");
		Assert.Equal(leader.addedSkillId[2], UserDB.instance.GetUserOwnedCharacter(leader.srl).added_skill_id[2]);
	}

	[Fact]
	public void FusionMakesAHeroOfTheNextGradeFromTwo()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		GameServer.Character leader = a.Find(a.slots[0][0]);
		// Fusion takes heroes of one class grade at max level (30) and strength (30 for grade 2).
		GameServer.Character other = a.AddCharacter(105);
		UserDB.instance.AddUserOwnedCharacter(new UserDB.UserOwnedCharacter(other.srl, other.id, 0, 0), false);
		foreach (GameServer.Character c in new[] { leader, other })
		{
			c.exp = 130500;
			c.strengthGrade = 30;
			UserDB.UserOwnedCharacter own = UserDB.instance.GetUserOwnedCharacter(c.srl);
			own.exp = c.exp;
			own.strengthGrade = c.strengthGrade;
		}
		// The target comes from the hero card, as its strengthen button leaves it; the bottom menu goes on to fusion.
		LeaderCard(game, "strength");
		game.Reach(() => Application.loadedLevelName == "UnitStrengthScene" && LoggedIn.Live(Nav.Trim('"') + "CharacterFusion"), "the strengthen screen");
		game.Tap(Nav + "CharacterFusion\"");
		game.Reach(() => LoggedIn.Live("CompositionScene/unitInventory/listView/" + other.srl), "the fusion screen");
		game.host.Wait(1f);
		// The button shows once a material is chosen.
		Assert.False(LoggedIn.Live("CompositionScene/compositionButton"));
		game.Tap("CompositionScene/unitInventory/listView/" + other.srl, "CompositionScene/compositionButton");
		game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the confirmation");
		game.host.Wait(1f);
		game.Tap(Ok);
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(leader.srl) == null, "the fused hero");

		// Both gone, one hero of class grade 3 in the leader's team slot.
		GameServer.Character made = a.characters.Last();
		Assert.Equal(2, a.characters.Count);
		Assert.Equal(3, GameDB.instance.GetCharacterInfo(made.id).grade);
		Assert.Equal(made.srl, a.slots[0][0]);
		Assert.Equal(made.srl, UserDB.instance.GetCharacterSlotInfo(0)[0]);
		Assert.NotNull(UserDB.instance.GetUserOwnedCharacter(made.srl));

		// One hero alone fuses into nothing.
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrMaterial, Post(game, "getCharacterFusion", new Dictionary<string, string> { { "materials", "[" + made.srl + "]" } }));
	}

	/// <summary>
	/// CharacterExp: three trainings of one wizard each (100 exp) take the knight to its max level, 30, and a
	/// knight at max level evolves (CharacterEvolve: one wizard and 500 silver make a Knight Lord, 107). The
	/// training screen leads home, the hero list on to evolution, and evolution home again.
	/// </summary>
	[Fact]
	public void AKnightTrainedThreeTimesReachesMaxLevelAndEvolvesIntoAKnightLord()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		GameServer.Character knight = a.characters.First(c => c.id == 101);
		List<GameServer.Character> wizards = Enumerable.Range(0, 4).Select(i => a.AddCharacter(104)).ToList();
		foreach (GameServer.Character w in wizards)
		{
			UserDB.instance.AddUserOwnedCharacter(new UserDB.UserOwnedCharacter(w.srl, w.id, 0, 0), false);
		}
		GameServer.Character wizard = wizards[3];
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrMaterial, Post(game, "characterEvolution", new Dictionary<string, string> { { "characterSrl", knight.srl.ToString() }, { "evolutionType", "0" }, { "material_1", "[" + wizard.srl + "]" }, { "material_2", "[]" }, { "material_3", "[]" } }));
		int silver = a.silver;

		HeroCard(game, knight.srl, "training");
		foreach (GameServer.Character food in wizards.Take(3))
		{
			game.Reach(() => LoggedIn.Live("UnitTrainingScene/unitInventory/listView/" + food.srl), "the training screen");
			game.Tap("UnitTrainingScene/unitInventory/listView/" + food.srl, "UnitTrainingScene/ImmediateBtn");
			game.Reach(() => LoggedIn.Live(CostOk.Trim('"')), "the price popup");
			game.host.Wait(1f);
			game.Tap(CostOk);
			game.Reach(() => UserDB.instance.GetUserOwnedCharacter(food.srl) == null, "the training");
		}
		Assert.Equal(300, knight.exp);
		Assert.Equal(30, UserDB.instance.GetUserOwnedCharacter(knight.srl).level);
		Assert.Contains("unitTrainingDestSlot/levelLabel: Lv 30", game.host.Show());

		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
		HeroCard(game, knight.srl, "evolution");
		game.Reach(() => LoggedIn.Live("UnitEvolutionScene/unitInventory/listView/" + wizard.srl), "the evolution screen");
		game.host.Wait(1f);
		game.Tap("UnitEvolutionScene/unitInventory/listView/" + wizard.srl, "UnitEvolutionScene/evolutionButton");
		game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the confirmation");
		game.host.Wait(1f);
		game.Tap(Ok);
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(knight.srl) == null, "the evolved hero");
		GameServer.Character lord = a.characters.Last();
		Assert.Equal(107, lord.id);
		Assert.Equal(300, lord.exp);
		Assert.Null(a.Find(wizard.srl));
		// TrainingSetting: 100 silver a training of the grade 1 knight and 50 its grade 1 material.
		Assert.Equal(silver - 3 * 150 - 500, a.silver);
		Assert.Equal(a.silver, UserDB.instance.silver);
		Assert.Equal(107, UserDB.instance.GetUserOwnedCharacter(lord.srl).characterID);
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
	}

	/// <summary>
	/// The repeatable event dungeon (Knight Lord's Field) pays a win in ten knight soul stones (gift type 14) and an
	/// Iron Sword: both credited on the server and in the game, and shown in the reward box.
	/// </summary>
	[Fact]
	public void AnEventDungeonWinBringsSoulStonesAndAWeapon()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		const string Result = "UI Root (2D)/Camera/objGameResultPrefab(Clone)/";
		game.Tap(Nav + "PvE\"");
		game.Reach(() => UserDB.instance.eventdungeonList.Count == 2 && LoggedIn.Live("PvEManager/eventRegionButton"), "the event region button");
		game.Tap("PvEManager/eventRegionButton");
		game.Reach(() => LoggedIn.Live("EventDungeon/dungeonGridView/EventDungeonGridItem1"), "the event list");
		game.Tap("EventDungeon/dungeonGridView/EventDungeonGridItem1", "EventDungeon/StartButton");
		PveTests.StartFromPicker(game);
		// The engine's rolls are seeded so that the auto battle plays the same, won, way each run.
		Random.seed = 2;
		Assert.Equal("1", PveTests.AutoBattle(game, "userEventDungeonResult")["win"]);
		Assert.Equal(10, a.soulstones[101]);
		Assert.Equal(1, a.weapons[1001]);
		Assert.Equal(10, UserDB.instance.soulstoneinfo[101]);
		Assert.Equal(1, UserDB.instance.GetWeaponCount(1001));

		game.Tap("\"" + Result + "OkButton\"");
		game.Reach(() => LoggedIn.Live(Result + "CharacterExp/OkButton"), "the exp screen");
		game.Tap("\"" + Result + "CharacterExp/OkButton\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/RandomRewardPanel(Clone)/CloseButton"), "the reward box");
		Assert.Contains("Iron Sword", game.host.Show());
	}
}
