using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The PvE world map and its battle, the ancient war zone dungeons and the infinity tower.</summary>
public class PveTests
{
	const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";
	const string Start = "\"UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)/RentalUI/MenuPanel/StartButton\"";
	const string Result = "UI Root (2D)/Camera/objGameResultPrefab(Clone)/";
	const string GiveUp = "\"HUD/UI Camera/MenuUI/Panel/GiveUpButton\"", Cost = "UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton";
	const string Adventurer = "UI Root (2D)/Camera/AdventurerUi(Clone)/";
	const string Zone = "\"UI Root (2D)/Camera/Anchor/DungeonList/Region_1\"", Stage = "\"UI Root (2D)/Camera/Anchor/Dungeon";
	const string Reset = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/AnchorBottomRight/ResetCount\"";

	/// <summary>
	/// Starts from the helper picker: a new account's team has an empty slot, so the picker first offers to
	/// fill it (both heroes go in), then the start loads the battle; a filled team starts at once.
	/// </summary>
	internal static void StartFromPicker(LoggedIn game)
	{
		const string Prompt = "UI Root (2D)/Camera/UIPopupXBtn(Clone)/submitButton";
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)"), "the helper picker");
		game.Tap(Start);
		game.Reach(() => LoggedIn.Live(Prompt) || Application.loadedLevelName == "BattleTestScene", "the empty slot prompt");
		if (LoggedIn.Live(Prompt))
		{
			game.host.Wait(1f);
			game.Tap("\"" + Prompt + "\"");
			game.Reach(() => game.account.slots[0].Count(s => s > 0) == 2, "the filled team");
			game.Tap(Start);
		}
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
	}

	/// <summary>Bob, with a hero leading his team, made a friend on the server; the login reads him into the friend list.</summary>
	static GameServer.Account Befriend(LoggedIn game)
	{
		GameServer.Account bob;
		lock (game.server.sync)
		{
			bob = game.server.NewAccount("Bob", "bob-device");
			bob.slots[0][0] = bob.AddCharacter(102).srl;
			bob.friends[game.account.gsn] = game.account.friends[bob.gsn] = 2;
		}
		ShopTests.Restart(game);
		return bob;
	}

	/// <summary>
	/// In the helper picker the guild tab shows the mercenaries' panel and the friend tab the friends' again; the
	/// friend picked there starts the battle (the Start button's effect ends it) and is lent on the server.
	/// </summary>
	static void StartWithFriend(LoggedIn game, GameServer.Account friend)
	{
		const string Panel = "UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)/RentalUI/ContentsPanel/", Tab = "\"UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)/RentalUI/Tab/tab_";
		game.Reach(() => LoggedIn.Live(Panel + "friendLeaderPanel/Grid/enabled"), "the friend in the picker");
		game.Tap(Tab + "1\"");
		Assert.True(LoggedIn.Live(Panel + "guildMercenaryPanel") && !LoggedIn.Live(Panel + "friendLeaderPanel"));
		game.Tap(Tab + "0\"");
		Assert.All(new[] { "tab_0/labelTab0: Friends\n", "tab_1/labelTab1: Guild Mercenaries\n" }, c => Assert.Contains("RentalUI/Tab/" + c, game.host.Show()));
		Assert.Contains(Panel + "friendLeaderPanel/Grid/enabled/friendName: Bob", game.host.Show());
		int stone = game.account.stone;
		game.Tap("\"" + Panel + "friendLeaderPanel/Grid/enabled\"");
		StartFromPicker(game);
		Assert.Equal(friend.gsn.ToString(), game.server.received.Last(p => p.Key == "startUserPvE").Value["friendGsn"]);
		Assert.Equal(stone + 1, game.account.stone); // friend_lend_summonstone for a friend's help
	}

	/// <summary>From the world map's base list: the base played to a win (the rolls seeded) and the map again.</summary>
	internal static void WinStage(LoggedIn game, int baseId)
	{
		game.Reach(() => LoggedIn.Live("PvEManager/baseGrid/Base" + baseId), "the base list");
		game.Tap("PvEManager/baseGrid/Base" + baseId);
		StartFromPicker(game);
		Random.seed = 2;
		Assert.Equal("1", AutoBattle(game, "userPvEResult")["win"]);
		LeaveResult(game, "PvE");
	}

	/// <summary>From the main menu to the world map's first stage (Region1, Base101), its battle loaded and readied (unless not asked).</summary>
	internal static void StartFirstStage(LoggedIn game, bool ready = true)
	{
		game.Tap(Nav + "PvE\"");
		game.Reach(() => LoggedIn.Live("PvEManager/regionRoot/Region1"), "the world map");
		game.Tap("PvEManager/regionRoot/Region1");
		game.Reach(() => LoggedIn.Live("PvEManager/baseGrid/Base101"), "the base list");
		game.Tap("PvEManager/baseGrid/Base101");
		StartFromPicker(game);
		if (ready)
		{
			Ready(game);
		}
	}

	/// <summary>Readies the loaded battle and closes the helps a new account's first battle shows.</summary>
	static void Ready(LoggedIn game)
	{
		game.host.Wait(10f);
		game.Tap("\"HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete\"");
		game.host.Wait(3f);
		// A new account's first battle tells when auto battle unlocks, explains its classes (a page a tap), then the controls (a tap closes it).
		foreach (string help in new[] { "UIPopup(Clone)/submitButton", "TutorialClassHelp(Clone)/CloseBtn", "TutorialClassHelp(Clone)/CloseBtn", "TutorialTypeBControlHelp(Clone)" })
		{
			if (LoggedIn.Live("UI Root (2D)/Camera/" + help))
			{
				game.Tap("\"UI Root (2D)/Camera/" + help + "\"");
				game.host.Wait(0.5f);
			}
		}
	}

	/// <summary>
	/// Plays the battle with the auto button until its result is sent and shown (a lost battle is retreated from).
	/// </summary>
	internal static System.Collections.Generic.Dictionary<string, string> AutoBattle(LoggedIn game, string target)
	{
		Ready(game);
		game.Tap("\"HUD/UI Camera/PlayUI/AnchorBottomRight/Panel/UserAiButton\"");
		int before = game.server.received.Count(p => p.Key == target);
		bool sent() => game.server.received.Count(p => p.Key == target) > before;
		Assert.True(game.host.WaitFor(() => sent() || LoggedIn.Live("HUD/UI Camera/DefeatUI/AnchorCenter/Panel/Retreat"), 600f), "the battle did not end\n" + game.host.Show());
		if (!sent())
		{
			game.Tap("\"HUD/UI Camera/DefeatUI/AnchorCenter/Panel/Retreat\"");
		}
		game.Reach(sent, "the result request");
		game.Reach(() => LoggedIn.Live(Result + "OkButton"), "the result screen");
		return game.server.received.Last(p => p.Key == target).Value;
	}

	/// <summary>
	/// Closes the result screen as its buttons do (and the box of the rewards won, when there are any); the game
	/// goes back to the scene the battle came from.
	/// </summary>
	internal static void LeaveResult(LoggedIn game, string scene)
	{
		const string Box = "UI Root (2D)/Camera/RandomRewardPanel(Clone)/CloseButton";
		game.Tap("\"" + Result + "OkButton\"");
		game.Reach(() => new[] { "LevelUp/OkButton", "CharacterExp/OkButton", "DefeatAdvice/CloseButton" }.Any(b => LoggedIn.Live(Result + b)), "the next step");
		if (LoggedIn.Live(Result + "LevelUp/OkButton"))
		{
			game.Tap("\"" + Result + "LevelUp/OkButton\"");
			game.Reach(() => LoggedIn.Live(Result + "CharacterExp/OkButton"), "the exp screen");
		}
		game.Tap("\"" + Result + (LoggedIn.Live(Result + "DefeatAdvice") ? "DefeatAdvice/CloseButton" : "CharacterExp/OkButton") + "\"");
		game.Reach(() => Application.loadedLevelName == scene || LoggedIn.Live(Box), scene + " again");
		if (LoggedIn.Live(Box))
		{
			game.Tap("\"" + Box + "\"");
			game.Reach(() => Application.loadedLevelName == scene, scene + " again");
		}
	}

	/// <summary>
	/// The map lists the region's bases; a base whose previous one is not cleared only warns; the first
	/// base, started with a friend as helper, spends its AP on the server, its battle plays to the result, which
	/// credits a win, and the map comes back.
	/// </summary>
	[Fact]
	public void StagePlaysFromTheWorldMapToItsResult()
	{
		using var game = new LoggedIn();
		GameServer.Account bob = Befriend(game);
		int ap = game.account.ap;
		game.Tap(Nav + "PvE\"");
		game.Reach(() => LoggedIn.Live("PvEManager/regionRoot/Region1"), "the world map");
		game.Tap("PvEManager/regionRoot/Region1");
		game.Reach(() => LoggedIn.Live("PvEManager/baseGrid/Base103"), "the base list");

		// A stage not yet open takes no tap (its collider is off).
		Assert.DoesNotContain("tap PvEManager/baseGrid/Base102\n", game.host.Show());

		game.Tap("PvEManager/baseGrid/Base101");
		StartWithFriend(game, bob);
		Assert.Equal("101", game.server.received.Last(p => p.Key == "startUserPvE").Value["baseId"]);
		Assert.Equal(ap - 5, game.account.ap);
		Assert.Equal(ap - 5, UserDB.instance.ap);

		int silver = game.account.silver;
		var result = AutoBattle(game, "userPvEResult");
		Assert.Equal(0, game.account.battleBase);
		if (result["win"] == "1")
		{
			Assert.Equal(5 * 10, game.account.exp);
			Assert.Equal(silver + 200, game.account.silver);
			Assert.True(game.account.pveClears.ContainsKey(101));
		}
		else
		{
			Assert.Empty(game.account.pveClears);
		}
		LeaveResult(game, "PvE");
		game.Reach(() => LoggedIn.Live("PvEManager/baseGrid/Base101"), "the base list again");
		HireGuildMercenary(game, bob);
	}

	/// <summary>
	/// Today's weekly region is on the map, locked until Stage 1-2 is cleared; then its base is fought, counts a
	/// weekly battle and the map reopens its bases. The week's battles used up, a start is refused and the reset
	/// prompt buys them back for crystals; on a day with a limited base (not Sunday), its fourth entry of the day
	/// offers a charge for crystals, which lets the start go on. Each limited base the code names is the sixth of
	/// its weekly region.
	/// </summary>
	[Fact]
	public void WeeklyRegionOfTodayIsFoughtAndItsCountsBoughtBack()
	{
		using var game = new LoggedIn();
		// Whatever today is, each of the six limited bases is in its weekly region's base list.
		Assert.All(Enumerable.Range(10001, 6), r => Assert.Contains(r * 100 + 6, GameDB.instance.GetPvERegion(r).GetBaseIds().Where(CommonHelper.IsEnterLimitBaseId)));
		int region = 10000 + (int)System.DateTime.Now.DayOfWeek, first = region * 100 + 1, limited = region * 100 + 6;
		string week = "PvEManager/regionRoot/WeekRegion" + region, bases = "PvEManager/baseGrid/Base";
		void Week()
		{
			game.Tap(Nav + "PvE\"");
			game.Reach(() => LoggedIn.Live(week), "the weekly region");
			game.Tap(week);
		}
		Week();
		Assert.Contains("Clear the previous stage first.", game.host.Show());
		Assert.False(LoggedIn.Live(bases + first));

		lock (game.server.sync)
		{
			// Stages 1-1 and 1-2 cleared, and the weekly region's fifth base; 50 crystals.
			foreach (int cleared in new[] { 101, 102, limited - 1 })
			{
				game.account.pveClears[cleared] = new[] { cleared / 100, 1000, 3 };
			}
			game.account.crystal = 50;
		}
		ShopTests.Restart(game);
		Week();
		game.Reach(() => LoggedIn.Live(bases + limited), "the weekly bases");
		game.Tap(bases + first);
		StartFromPicker(game);
		Assert.Equal((1, 1), (game.account.weekPveCount, UserDB.instance.week_pve_count));
		AutoBattle(game, "userPvEResult");
		LeaveResult(game, "PvE");
		game.Reach(() => LoggedIn.Live(bases + first), "the weekly bases again");

		// The week's battles used up: the start is refused (421) and the prompt resets them for 10 crystals.
		lock (game.server.sync)
		{
			game.account.weekPveCount = GameServer.GameServer.WeekPveLimit;
		}
		game.Tap(bases + first);
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)"), "the helper picker");
		game.Tap(Start);
		game.Reach(() => LoggedIn.Live(Cost), "the weekly reset's price");
		Assert.Equal(GameServer.GameServer.WeekPveLimit, game.account.weekPveCount);
		game.host.Wait(0.5f);
		game.Tap("\"" + Cost + "\"");
		game.Reach(() => UserDB.instance.week_pve_count == 0 && game.account.weekPveCount == 0, "the weekly reset");
		Assert.Equal((40, 40), (game.account.crystal, UserDB.instance.crystal));
		if (!CommonHelper.IsEnterLimitBaseId(limited))
		{
			return;
		}

		// Today's three entries of the limited base used: the fourth asks 20 crystals for more, and the start goes on.
		lock (game.server.sync)
		{
			(game.account.pveEnterCount, game.account.pveEnterDay) = (GameServer.GameServer.PveEnterLimit, System.DateTime.Today);
		}
		game.Tap(bases + limited);
		game.Reach(() => LoggedIn.Live(Cost), "the entry charge's price");
		game.host.Wait(0.5f);
		game.Tap("\"" + Cost + "\"");
		StartFromPicker(game);
		Assert.Equal(limited.ToString(), game.server.received.Last(p => p.Key == "startUserPvE").Value["baseId"]);
		Assert.Equal((20, 1, 1), (game.account.crystal, game.account.pveEnterCount, game.account.weekPveCount));
	}

	/// <summary>
	/// A guild member's lent hero, listed in the picker's guild tab after a restart, hired from there: refused
	/// while another member's hire keeps it unrentable (the battle goes without it); its period passed, it fights
	/// beside the team for mercenaryrentals_costs silver, the lender's rental count rises and the picker shows
	/// it unrentable.
	/// </summary>
	static void HireGuildMercenary(LoggedIn game, GameServer.Account bob)
	{
		const string Picker = "\"UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)/RentalUI/";
		const string Grid = "UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)/RentalUI/ContentsPanel/guildMercenaryPanel/Grid/";
		const string Friends = "UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)/RentalUI/ContentsPanel/friendLeaderPanel/Grid/";
		GameServer.GuildMercenary lent;
		lock (game.server.sync)
		{
			GameServer.GuildState guild = new GameServer.GuildState { srl = bob.gsn * 100 + 1, name = "Knights", masterGsn = bob.gsn };
			bob.foundedGuilds.Add(guild);
			foreach (GameServer.Account a in new[] { bob, game.account })
			{
				(a.guildSrl, a.guildJoinStatus) = (guild.srl, 2);
			}
			lent = new GameServer.GuildMercenary { srl = bob.AddCharacter(103).srl, regDate = System.DateTime.Now };
			bob.guildMercenaries.Add(lent);
		}
		ShopTests.Restart(game);
		game.Tap(Nav + "PvE\"");
		game.Reach(() => LoggedIn.Live("PvEManager/regionRoot/Region1"), "the world map");
		game.Tap("PvEManager/regionRoot/Region1");
		game.Reach(() => LoggedIn.Live("PvEManager/baseGrid/Base101"), "the base list");
		void GuildTab()
		{
			game.Tap("PvEManager/baseGrid/Base101");
			// Bob, lent before the restart, is greyed in the friend tab until friend_borrow_period hours pass.
			game.Reach(() => LoggedIn.Live(Friends + "disabled/FriendInfoPanel/RemainTime"), "the friend lent unrentable");
			game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)"), "the helper picker");
			game.Tap(Picker + "Tab/tab_1\"");
		}
		foreach (int hours in new[] { 0, 60 })
		{
			// Another member hired it after the hirer's list came; then friend_borrow_period hours pass.
			lock (game.server.sync)
			{
				lent.rentalDate = System.DateTime.Now.AddHours(-hours);
			}
			int silver = game.account.silver;
			GuildTab();
			game.Reach(() => LoggedIn.Live(Grid + "enabled"), "the guild mercenary");
			game.Tap("\"" + Grid + "enabled\"");
			StartFromPicker(game);
			Assert.Equal(lent.srl.ToString(), game.server.received.Last(p => p.Key == "startUserPvE").Value["mercenarySrl"]);
			bool hired = hours > 0;
			Assert.Equal((hired ? silver - 100 : silver, hired ? 1 : 0), (game.account.silver, lent.rentalCount));
			Assert.Equal(game.account.silver, UserDB.instance.silver);
			Ready(game);
			Assert.Equal(hired, BattleController.instance.userTeam.friendCharacter != null);
			game.Tap("\"HUD/UI Camera/PlayUI/AnchorBottomLeft/Panel/MenuButton\"", GiveUp);
			game.Reach(() => LoggedIn.Live(LoggedIn.Popup + "/submitButton"), "the give-up prompt");
			game.Tap("\"" + LoggedIn.Popup + "/submitButton\"");
			game.Reach(() => LoggedIn.Live("PvEManager/baseGrid/Base101"), "the map again");
		}
		GuildTab();
		game.Reach(() => LoggedIn.Live(Grid + "disabled"), "the hired mercenary unrentable");
	}

	/// <summary>
	/// The war zone lists the first dungeon; entering it moves the frontier to its first stage, whose
	/// battle result moves the run on (a win) and comes back to the stage screen.
	/// </summary>
	[Fact]
	public void DungeonStagePlaysFromTheWarZone()
	{
		using var game = new LoggedIn();
		game.Tap(Nav + "AncientWarZone\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/Anchor/DungeonList/Region_1"), "the war zone");
		// The records' month-end reset: the time left, and a tap explains it.
		Assert.Contains("ResetInfo/Label: Resets at the end of the month", game.host.Show());
		game.Tap("\"UI Root (2D)/Camera/Anchor/ResetInfo\"");
		game.Reach(() => game.host.Show().Contains("Dungeon records reset at the end of each month."), "the reset's explanation");
		game.Tap("\"UI Root (2D)/Camera/Anchor/UIPopup(Clone)/submitButton\"");
		game.Tap(Zone);
		game.Reach(() => Application.loadedLevelName == "DungeonInfo", "the dungeon");
		game.Tap(Stage + "Info/StartBtn\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/UIPopup(Clone)/submitButton"), "the entry prompt");
		game.host.Wait(1f);
		game.Tap("\"UI Root (2D)/Camera/UIPopup(Clone)/submitButton\"");
		game.Reach(() => Application.loadedLevelName == "DungeonStage", "the first stage");
		Assert.Equal(101, game.account.dungeonProgress);

		game.Tap(Stage + "Stage/StartDungeon\"");
		StartFromPicker(game);
		Assert.Equal(101, game.account.battleBase);
		int silver = game.account.silver;
		var result = AutoBattle(game, "userDungeonResult");
		Assert.Equal(result["win"] == "1" ? 102 : 101, game.account.dungeonProgress);
		Assert.Equal(result["win"] == "1" ? silver + 400 : silver, game.account.silver);
		LeaveResult(game, "DungeonStage");
	}

	/// <summary>
	/// A dungeon's first clear pays its DungeonFirstReward (10 crystals), shown on the result. A cleared dungeon
	/// rests (the clear's COOLTIME_COUNT and LAST_DATE): the war zone offers an early entry for
	/// dungeon_count_crystal crystals, the replay's stage screen a give-up for dungeon_giveup_crystal, and with
	/// too few crystals the give-up is refused before any request; the war zone's reset then takes today's clear for crystals,
	/// and after a restart the list still shows none left.
	/// </summary>
	[Fact]
	public void ClearedDungeonIsReplayedForCrystalsAndGivenUp()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			// The frontier at the first dungeon's last stage, and 50 crystals on both sides.
			game.account.dungeonProgress = 103;
			game.account.crystal = 50;
		}
		UserDB.instance.crystal = 50;
		game.Tap(Nav + "AncientWarZone\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/Anchor/DungeonList/Region_1"), "the war zone");
		game.Tap(Zone);
		game.Reach(() => Application.loadedLevelName == "DungeonStage", "the last stage");
		game.Tap(Stage + "Stage/StartDungeon\"");
		StartFromPicker(game);
		Assert.Equal("1", AutoBattle(game, "userDungeonResult")["win"]);
		Assert.True(LoggedIn.Live(Result + "VictoryClearDungeon/EnterRewardSlot_Clear"));
		Assert.Equal((60, 60), (game.account.crystal, UserDB.instance.crystal));
		LeaveResult(game, "DungeonList");
		Assert.Equal(1, game.account.todayClearDungeon);

		int crystal = game.account.crystal;
		for (int round = 1; round <= 2; round++)
		{
			game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/Anchor/DungeonList/Region_1"), "the war zone");
			game.Tap(Zone);
			game.Reach(() => LoggedIn.Live(Cost), "the early entry prompt");
			game.host.Wait(0.5f);
			game.Tap("\"" + Cost + "\"");
			game.Reach(() => Application.loadedLevelName == "DungeonStage" && LoggedIn.Live("DungeonStage/GiveupDungeon"), "the replay");
			Assert.Equal(101, game.account.clrDungeonProgress);
			game.Tap("DungeonStage/GiveupDungeon");
			game.Reach(() => LoggedIn.Live(Cost), "the give-up prompt");
			game.host.Wait(0.5f);
			game.Tap("\"" + Cost + "\"");
			if (round == 1)
			{
				game.Reach(() => Application.loadedLevelName == "DungeonList", "the war zone again");
				Assert.Equal(0, game.account.clrDungeonProgress);
				Assert.Equal(crystal - 35, game.account.crystal);
			}
		}
		// 60 - 35 - 10 leaves 15 of the 25 a give-up costs.
		game.Reach(() => game.host.Show().Contains("Not enough crystals."), "the refusal");
		Assert.Single(game.server.received, p => p.Key == "giveupDungeon");
		Assert.Equal(101, game.account.clrDungeonProgress);
		Assert.Equal(crystal - 45, game.account.crystal);

		// Back in the war zone, the day's one reset (VIP 0) is bought for 10 crystals: today's clear counts as an earlier one.
		game.Tap("\"" + LoggedIn.Popup + "/submitButton\"", Stage + "Stage/BackBtn\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/Anchor/DungeonList/Region_1"), "the war zone");
		Assert.Contains("ResetCount/Label: Resets left: 1", game.host.Show());
		game.Tap(Reset);
		game.Reach(() => LoggedIn.Live(Cost), "the reset's price");
		game.host.Wait(0.5f);
		game.Tap("\"" + Cost + "\"");
		game.Reach(() => game.host.Show().Contains("ResetCount/Label: Resets left: 0"), "the reset");
		Assert.Equal(crystal - 55, game.account.crystal);
		Assert.Equal(0, game.account.todayClearDungeon);
		Assert.Equal(1, game.account.resetDungeon);
		ShopTests.Restart(game);
		game.Tap(Nav + "AncientWarZone\"");
		game.Reach(() => game.host.Show().Contains("ResetCount/Label: Resets left: 0"), "no reset left after the restart");
	}

	/// <summary>
	/// The battle menu's give-up asks first (no keeps the battle going), then ends the started battle on the
	/// server and goes back to the map. A won tower level then brings another player's team as an adventurer
	/// (infinityTower/enterAdventurer), whose battle's result (clearAdventurer) earns honor on a win.
	/// </summary>
	[Fact]
	public void GiveUpLeavesTheBattleAndATowerWinBringsAnAdventurer()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			GameServer.Account rival = game.server.NewAccount("Rival", "rival-device");
			rival.slots[0][0] = rival.AddCharacter(101).srl;
		}
		StartFirstStage(game);
		game.Tap("\"HUD/UI Camera/PlayUI/AnchorBottomLeft/Panel/MenuButton\"");
		foreach (string answer in new[] { "cancelButton", "submitButton" })
		{
			game.Reach(() => LoggedIn.Live("HUD/UI Camera/MenuUI/Panel/GiveUpButton"), "the battle menu");
			game.Tap(GiveUp);
			game.Reach(() => LoggedIn.Live(LoggedIn.Popup + "/" + answer), "the give-up prompt");
			game.host.Wait(0.5f);
			Assert.DoesNotContain(game.server.received, p => p.Key == "userBattleGiveup");
			game.Tap("\"" + LoggedIn.Popup + "/" + answer + "\"");
		}
		game.Reach(() => Application.loadedLevelName == "PvE", "the map again");
		Assert.Equal("101", game.server.received.Last(p => p.Key == "userBattleGiveup").Value["baseId"]);
		Assert.Equal(0, game.account.battleBase);

		game.Tap("\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		game.Tap(Nav + "InfinityTower\"");
		game.Reach(() => LoggedIn.Live("InfinityTowerScene/ticketLabel"), "the tower");
		game.Tap("InfinityTowerScene/EnterBtn");
		WonToTheAdventurer();
		Assert.Contains("Enemy/Name: Rival", game.host.Show());
		game.Tap("\"" + Adventurer + "GoBtn\"");
		var result = AutoBattle(game, "infinityTower/clearAdventurer");
		Assert.Contains(game.server.received, p => p.Key == "infinityTower/enterAdventurer");
		Assert.Equal(result["win"] == "1" ? GameServer.GameServer.TowerAdventurerHonor : 0, game.account.honor);
		LeaveResult(game, "InfinityTower");
		// The adventurer's battle took no ticket.
		Assert.Equal(1, game.account.towerUsed);

		// Another win brings the adventurer again; when the server no longer has it to offer (enterAdventurer
		// answers an error), the splash closes and the tower comes back.
		game.Reach(() => LoggedIn.Live("InfinityTowerScene/signRoot/1"), "the tower's levels");
		game.Tap("InfinityTowerScene/signRoot/1", "InfinityTowerScene/EnterBtn");
		WonToTheAdventurer();
		lock (game.server.sync)
		{
			game.account.towerAdventurer = 0;
		}
		game.Tap("\"" + Adventurer + "GoBtn\"");
		game.Reach(() => Application.loadedLevelName == "InfinityTower" && !LoggedIn.Live(Adventurer + "GoBtn"), "the tower again");

		// A tower battle won on auto, through its result and exp screens, to the adventurer it brings. The engine's
		// rolls are seeded so that the battle plays the same, won, way each run.
		void WonToTheAdventurer()
		{
			game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
			Random.seed = 2;
			Assert.Equal("1", AutoBattle(game, "infinityTower/clear")["win"]);
			game.Tap("\"" + Result + "OkButton\"");
			game.Reach(() => LoggedIn.Live(Result + "CharacterExp/OkButton"), "the exp screen");
			game.Tap("\"" + Result + "CharacterExp/OkButton\"");
			game.Reach(() => LoggedIn.Live(Adventurer + "GoBtn"), "the adventurer");
		}
	}

	/// <summary>
	/// The tower shows the daily tickets and offers their reset at its price; a level not yet open is not entered;
	/// entering level 1 spends one, and its result (a lost battle is retreated from) comes back to the tower with one ticket fewer.
	/// </summary>
	[Fact]
	public void TowerLevelSpendsADailyTicket()
	{
		using var game = new LoggedIn();
		game.Tap(Nav + "InfinityTower\"");
		game.Reach(() => LoggedIn.Live("InfinityTowerScene/ticketLabel") && game.host.Show().Contains("ticketLabel: 3/3"), "the tower");
		// Level 1 shows its count of challengers (none yet), not the text for a crowd of them.
		Assert.Contains("levelChallengerCount: 0 people\n", game.host.Show());
		game.Tap("InfinityTowerScene/ResetTicketBtn");
		game.Reach(() => LoggedIn.Live(Cost), "the reset's price");
		Assert.Contains("costPanel/CostLabel: 10\n", game.host.Show());
		Assert.Contains("ownPanel/OwnLabel: " + game.account.crystal + "\n", game.host.Show());
		game.host.Wait(0.5f);
		game.Tap("\"" + Cost.Replace("submit", "cancel") + "\"");
		// Level 2 is shut until level 1 is cleared: entering it asks nothing.
		game.Tap("InfinityTowerScene/signRoot/2", "InfinityTowerScene/EnterBtn");
		game.host.Wait(1f);
		Assert.Contains("levelLabel: 2", game.host.Show());
		Assert.DoesNotContain(game.server.received, p => p.Key == "infinityTower/enter");
		game.Tap("InfinityTowerScene/signRoot/1", "InfinityTowerScene/EnterBtn");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		Assert.Equal(1, game.account.towerUsed);

		var result = AutoBattle(game, "infinityTower/clear");
		Assert.Equal(result["win"] == "1" ? 1 : 0, game.account.towerClearLevel);
		LeaveResult(game, "InfinityTower");
		game.Reach(() => game.host.Show().Contains("ticketLabel: 2/3"), "one ticket fewer");
	}
}
