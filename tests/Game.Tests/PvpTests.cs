using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Player versus player: the arena (opponents above the account's rank, a server-simulated fight
/// replayed in AutoBattleScene, ranks swapped on a win), the team-power ranking and a player's units seen
/// from it.
/// </summary>
public class PvpTests
{
	const string Popup = "UI Root (2D)/Camera/UIPopup(Clone)";
	const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";
	const string FriendRow = "@FriendScene/Friends/Grid/FriendGridItem(Clone)";

	/// <summary>Alice and Bob friends on the server; Alice's friend list open with Bob's row.</summary>
	static GameServer.Account FriendListWithBob(LoggedIn game)
	{
		GameServer.Account bob = Other(game, "Bob");
		lock (game.server.sync)
		{
			bob.friends[game.account.gsn] = 2;
			game.account.friends[bob.gsn] = 2;
		}
		game.Tap(Nav + "Friend\"");
		game.Reach(() => Application.loadedLevelName == "Friend" && game.server.received.Any(r => r.Key == "getRecommendEventInfo"), "the friend scene");
		game.host.Wait(1f);
		game.Reach(() => LoggedIn.Live("@FriendScene/Friends/Grid/FriendGridItem(Clone)"), "the friend list");
		return bob;
	}

	/// <summary>Another account of the server with heroes filling the first slots of its first team.</summary>
	static GameServer.Account Other(LoggedIn game, string name, int heroes = 1)
	{
		lock (game.server.sync)
		{
			GameServer.Account a = game.server.NewAccount(name, name + "-device");
			for (int i = 0; i < heroes; i++)
			{
				a.slots[0][i] = a.AddCharacter(101).srl;
			}
			return a;
		}
	}

	const string Opp = "@ArenaMainScene/OppUsers/Grid/ArenaOppUserItem(Clone)", Ready = "UI Root (2D)/Camera/ArenaReadyPopup(Clone)";

	/// <summary>Closes a replay's result and its exp screen as their OK buttons do: back to the scene the fight came from.</summary>
	static void CloseReplayResult(LoggedIn game, string scene)
	{
		game.Reach(() => LoggedIn.Live("AutoBattleScene/resultUi/OkButton"), "the result's OK");
		game.Tap("AutoBattleScene/resultUi/OkButton");
		game.Reach(() => LoggedIn.Live("AutoBattleScene/resultUi/CharacterExp/OkButton"), "the exp screen");
		game.Tap("AutoBattleScene/resultUi/CharacterExp/OkButton");
		game.Reach(() => Application.loadedLevelName == scene, scene + " again");
	}

	/// <summary>Taps the popup's CloseBtn and waits until the popup (its path, with or without a trailing slash) is gone.</summary>
	static void ClosePopup(LoggedIn game, string popup)
	{
		popup = popup.TrimEnd('/');
		game.Tap("\"" + popup + "/CloseBtn\"");
		game.Reach(() => !LoggedIn.Live(popup), popup + " closed");
	}

	static void EnterArena(LoggedIn game)
	{
		game.Tap(Nav + "Arena\"");
		game.Reach(() => Application.loadedLevelName == "ArenaMainScene" && game.server.received.Any(r => r.Key == "getArenaShopInfo"), "the arena");
		game.host.Wait(1f);
	}

	/// <summary>
	/// The two players above are listed best first; the second row's player is challenged, the server's fight
	/// is replayed and its result closed back to the arena. Its log lists the fight, the ranking pages by ten and
	/// the reward table lists its tiers, the help its rules, each popup closed by its button.
	/// </summary>
	[Fact]
	public void ArenaFightReplayedAndTheWinnerTakesTheRank()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account rival = Other(game, "Rival"), second = Other(game, "Second");
		lock (game.server.sync)
		{
			rival.arenaRank = rival.arenaMaxRank = 1;
			second.arenaRank = second.arenaMaxRank = 2;
		}
		EnterArena(game);
		// The best rank reads "3 place": the string table keeps the space that leads ARENAMAIN_RANK.
		Assert.Contains("InfoView/myTopRank: 3 place", game.host.Show());
		Assert.Equal(3, game.account.arenaRank);
		Assert.Contains(Opp + "/userName: Rival", game.host.Show());
		Assert.Contains(Opp + "#1/userName: Second", game.host.Show());

		game.Tap("\"" + Opp + "#1/ChallengeBtn\"");
		game.Reach(() => LoggedIn.Live(Ready), "the ready popup");
		game.Tap("\"" + Ready + "/StartBtn\"");
		game.Reach(() => Application.loadedLevelName == "AutoBattleScene", "the replay");
		game.host.Wait(5f);
		game.Tap("AutoBattleScene/skipUi");
		game.Reach(() => LoggedIn.Live("AutoBattleScene/resultUi/OkButton"), "the result");

		// Mirror teams: the attacker strikes first and wins; the ranks are swapped and both sides keep the fight.
		Assert.Equal(2, game.account.arenaRank);
		Assert.Equal(3, second.arenaRank);
		Assert.Equal(1, rival.arenaRank);
		Assert.Equal(1, game.account.arenaTodayCount);
		Assert.True(game.account.arenaFights.Single().isWin);
		Assert.False(second.arenaFights.Single().isWin);
		Assert.Equal(2, UserDB.instance.arenaUserInfo.rank);

		// The rank reward is paid at 21:00, the hour the arena counts down to: nothing since the last one,
		// then (the last paid before it) the reward of rank 2 to the gift box, shown on the next visit.
		System.DateTime payout = System.DateTime.Today.AddHours(GameServer.GameServer.ArenaRewardHour);
		payout = System.DateTime.Now < payout ? payout.AddDays(-1) : payout;
		lock (game.server.sync)
		{
			game.account.arenaRewardTime = payout.AddMinutes(1);
		}
		CloseReplayResult(game, "ArenaMainScene");
		game.host.Wait(1f);
		Assert.Empty(game.account.gifts);
		Assert.Null(Object.FindObjectOfType<ArenaRewardReceivePopup>());

		const string Log = "UI Root (2D)/Camera/ArenaBattleLogPopup(Clone)/", Rows = "UI Root (2D)/Camera/ArenaRankingPopup(Clone)/";
		const string Rewards = "UI Root (2D)/Camera/ArenaRewardTablePopup(Clone)/", Rules = "UI Root (2D)/Camera/ArenaRulePopup(Clone)/";
		game.Reach(() => LoggedIn.Live("@ArenaMainScene/InfoView/BattleLogBtn"), "the arena's buttons");
		game.Tap("@ArenaMainScene/InfoView/BattleLogBtn");
		game.Reach(() => LoggedIn.Live(Log + "gridView/gridItemPrefab(Clone)"), "the battle log");
		Assert.Contains(Log + "gridView/gridItemPrefab(Clone)/oppName: Second", game.host.Show());
		ClosePopup(game, Log);

		lock (game.server.sync)
		{
			for (int rank = 4; rank <= 13; rank++)
			{
				Other(game, "Player" + rank).arenaRank = rank;
			}
		}
		game.Tap("@ArenaMainScene/InfoView/RankBtn");
		game.Reach(() => LoggedIn.Live(Rows + "gridView/10"), "the ranking's first page");
		Assert.Contains(Rows + "gridView/1/userName: Rival", game.host.Show());
		game.Tap("\"" + Rows + "Next10Btn\"");
		game.Reach(() => LoggedIn.Live(Rows + "gridView/13") && !LoggedIn.Live(Rows + "gridView/1"), "the ranking's second page");
		Assert.Contains(Rows + "gridView/11/userName: Player11", game.host.Show());
		game.Tap("\"" + Rows + "Prev10Btn\"");
		game.Reach(() => LoggedIn.Live(Rows + "gridView/1") && !LoggedIn.Live(Rows + "gridView/11"), "the ranking's first page again");
		ClosePopup(game, Rows);

		game.Tap("@ArenaMainScene/InfoView/RewardBtn");
		game.Reach(() => LoggedIn.Live(Rewards + "CloseBtn"), "the reward table");
		string table = game.host.Show();
		Assert.Contains(Rewards + "gridView/ArenaRewardInfoItem(Clone)/label: 1st", table);
		// The first tier's row holds its two rewards and nothing else.
		Assert.Equal(2, table.Split('\n').Count(l => l.Contains(Rewards + "gridView/ArenaRewardInfoItem(Clone)/") && l.EndsWith("/bgBoxCollider")));
		ClosePopup(game, Rewards);
		game.Tap("@ArenaMainScene/InfoView/HelpBtn");
		game.Reach(() => LoggedIn.Live(Rules + "CloseBtn"), "the rules");
		Assert.Contains(Rules + "Scroll/Grid/ARENA_RULE_DESC_1/label: Challenge one of the players ranked just above you.", game.host.Show());
		ClosePopup(game, Rules);

		lock (game.server.sync)
		{
			game.account.arenaRewardTime = payout.AddMinutes(-1);
		}
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu" && game.account.gifts.Count > 0, "the main menu and the reward");
		Assert.Equal(new[] { (2, 10), (16, 10) }, game.account.gifts.Select(g => (g.type, g.value)));
		EnterArena(game);
		Assert.Equal("2", Object.FindObjectOfType<ArenaRewardReceivePopup>().myRank.text);
		// Its slots are the rank's rewards (the table's third is none), and it closes.
		Assert.Equal(2, game.host.Show().Split('\n').Count(l => l.Contains("RewardPanel/EnterRewardSlot(Clone)") && l.EndsWith("/bgBoxCollider")));
		game.Tap("\"UI Root (2D)/Camera/ArenaRewardReceivePopup(Clone)/CloseBtn\"");
		game.Reach(() => Object.FindObjectOfType<ArenaRewardReceivePopup>() == null, "the reward popup closed");
	}

	[Fact]
	public void ArenaRefusesPastTheDailyFightsAndTheCoolTimeResetNeedsCrystals()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account rival = Other(game, "Rival");
		lock (game.server.sync)
		{
			rival.arenaRank = 1;
			game.account.arenaRank = 2;
			game.account.arenaTodayCount = 4;
			game.account.arenaDay = System.DateTime.Today;
			game.account.arenaLastBattle = System.DateTime.Now;
		}
		UserDB.instance.crystal = 0;
		EnterArena(game);
		// After the fourth fight the opponent waits out the data's fourth cool time (15 minutes) and offers only
		// the cool-time reset, which the client refuses before asking the server when the crystals are too few.
		string screen = game.host.Show();
		Assert.Contains(Opp + "/CoolTimeBtn/coolTimeLabel: 14:", screen);
		Assert.Contains(Opp + "/CoolTimeBtn", screen);
		Assert.DoesNotContain(Opp + "/ChallengeBtn", screen);
		game.Tap("\"" + Opp + "/CoolTimeBtn\"");
		game.host.Wait(1f);
		Assert.DoesNotContain(game.server.received, r => r.Key == "resetArenaCoolTime");
		Assert.Equal(0, game.account.arenaIgnoreCoolTime);

		// Reset for crystals, the cool time no longer holds the start button.
		lock (game.server.sync)
		{
			UserDB.instance.crystal = game.account.crystal = 10;
		}
		game.Tap("\"" + Opp + "/CoolTimeBtn\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton"), "the reset's price");
		game.host.Wait(0.5f);
		game.Tap("\"UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton\"");
		game.Reach(() => LoggedIn.Live(Opp + "/ChallengeBtn"), "the challenge again");
		Assert.DoesNotContain("coolTimeLabel", game.host.Show());
		game.Tap("\"" + Opp + "/ChallengeBtn\"");
		game.Reach(() => LoggedIn.Live(Ready), "the ready popup");
		game.host.Wait(1f);
		Assert.Contains("tap " + Ready + "/StartBtn\n", game.host.Show());
		Assert.Contains(Ready + "/StartBtn/BattleCount: 1/5", game.host.Show());

		// Past the day's fights the server refuses the start.
		lock (game.server.sync)
		{
			game.account.arenaTodayCount = GameDB.instance.GetBalanceSettingValue("arena_enter_count_default");
		}
		game.Tap("\"" + Ready + "/StartBtn\"");
		game.Reach(() => LoggedIn.Live(Popup), "the error popup");
		Assert.Equal("ArenaMainScene", Application.loadedLevelName);
		Assert.Equal(2, game.account.arenaRank);
	}

	/// <summary>
	/// The ranking lists the strongest first; its row's visit shows that player's units, which take one like
	/// (the button is spent after it), and the panel closes.
	/// </summary>
	[Fact]
	public void TeamPowerRankingListsTheStrongestFirstAndARowShowsThatPlayersUnits()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account strong = Other(game, "Strong", 6);
		game.Tap("\"UI Root (2D)/Camera/Menu/RankingBtn\"");
		game.Reach(() => Application.loadedLevelName == "Ranking", "the ranking");
		game.host.Wait(1f);

		const string Row = "Ranking/List/Grid/RankingGridItem(Clone)", Info = "UI Root (2D)/Camera/FriendInfoPanel(Clone)";
		string screen = game.host.Show();
		Assert.Contains(Row + "/nameLabel: Strong", screen);
		Assert.Contains(Row + "#1/nameLabel: Alice", screen);
		Assert.Equal("icon_score_rank_0", Player.Host.Find(Row).GetComponent<RankingGridItem>().rankspr.spriteName);
		Ranking ranking = Object.FindObjectOfType<Ranking>();
		Assert.Equal(string.Format(Localization.instance.Get("RANK"), 2), ranking.myrankLabel.text);

		game.Tap("\"" + Row + "/VisitBtn\"");
		game.Reach(() => LoggedIn.Live(Info), "the player's units");
		Assert.Contains(Info + "/friendName: Strong", game.host.Show());
		Assert.Equal(1, strong.visitorCount);
		game.Tap("\"" + Info + "/LikeBtn\"");
		game.Reach(() => strong.likeCount == 1, "the like");
		Assert.DoesNotContain(Info + "/LikeBtn", game.host.Show());
		ClosePopup(game, Info);
	}

	/// <summary>The defender's device started again on its data folder and logged in, up to the main menu.</summary>
	static void DefenderLogsIn(LoggedIn game, string device)
	{
		Engine.Reset();
		new Player.Host(device, game.host.serverUrl);
		game.ToLoginPanel();
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the defender's main menu");
	}

	static void EnterWar(LoggedIn game)
	{
		game.Tap(Nav + "PvPWar\"");
		game.Reach(() => Application.loadedLevelName == "PVPWarMainScene" && game.server.received.Any(r => r.Key == "getFeverEventInfo"), "the PvP war");
		game.host.Wait(1f);
	}

	[Fact]
	public void WarAutoAttackTakesTheTaxAndALand()
	{
		// The defender's device first, then Alice's.
		using var game = new LoggedIn("Rival");
		GameServer.Account rival = game.account;
		string rivalDevice = Application.persistentDataPath;
		lock (game.server.sync)
		{
			rival.pvpWar = true;
			rival.taxSilver = 800;
			rival.towerLevel[0] = 0;
			rival.towerDurability[0] = 100;
		}
		game.NewDevice();
		GameServer.Account alice = game.NewAccount("Alice");
		EnterWar(game);
		Assert.True(alice.pvpWar);
		int silver = alice.silver;

		game.Tap("PVPWarMainScene/ExploreBtn");
		game.Reach(() => game.server.received.Any(r => r.Key == "pvpWarOppUserInfo"), "the opponent's base");
		game.host.Wait(1f);
		Assert.Equal(rival.gsn, MemPlayerPrefs.instance.GetInt64("PvPOppUserGsn"));
		Assert.Equal(4, alice.pvpAttackAp);
		game.Tap("\"UI Root (2D)/Camera/PVPWarExploreResultOppUser(Clone)/ButtonAutoOk\"");
		game.Reach(() => Application.loadedLevelName == "AutoBattleScene", "the replay");
		game.host.Wait(5f);
		game.Tap("AutoBattleScene/skipUi");
		game.Reach(() => game.server.received.Any(r => r.Key == "pvpWarResult"), "the result");
		game.host.Wait(1f);

		// The server played the fight (the attacker strikes first in a mirror): half the stored tax, a land, honor.
		Assert.Equal(1, alice.pvpLand);
		Assert.Equal(silver + 400, alice.silver);
		Assert.Equal(400, rival.taxSilver);
		Assert.Equal(GameDB.instance.GetBalanceSettingValue("pvp_ranking_event_honorpoint"), alice.honor);
		Assert.Equal(1, rival.pvpDefenseLost);
		Assert.True(rival.pvpRecords.Single().oppWin);
		// The lost defence wears the rival's tower.
		Assert.Equal(50, rival.towerDurability[0]);
		Assert.Equal(silver + 400, UserDB.instance.silver);
		// The replay's result counts the tax taken up to its sum and shows the honour earned.
		game.Reach(() => game.host.Show().Contains("resultUi/ResultCommon/GoldInfo/Money: 400\n"), "the tax counted");
		Assert.Contains("resultUi/VictoryPvP/Reward/HonorLabel: " + alice.honor, game.host.Show());
		CloseReplayResult(game, "PVPWarMainScene");

		// The defender's device logs in: its first main menu tells of the lost base.
		DefenderLogsIn(game, rivalDevice);
		game.Reach(() => game.host.Show().Contains("UI Root (2D)/Camera/TopShortcutPanel/Label: Your base fell to Alice.\n"), "the lost base's alert");
	}

	[Fact]
	public void WarRefillOfAttackApNeedsVipAndTheBaseMapNeedsItsLevel()
	{
		using var game = new LoggedIn("Alice");
		EnterWar(game);
		lock (game.server.sync)
		{
			game.account.pvpAttackAp = 0;
			game.account.pvpApUpdated = System.DateTime.Now;
		}
		UserDB.instance.pvpWarUserInfo.attack_ap = 0;

		// Out of attack AP, a VIP 0 player is told the refill needs VIP: nothing is asked of the server.
		game.Tap("PVPWarMainScene/ExploreBtn");
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "the VIP notice");
		game.Tap(Popup + "/submitButton");
		Assert.DoesNotContain(game.server.received, r => r.Key == "pvpWarExplore" || r.Key == "pvpWarRecoveryAPByCrystal");
		Assert.Equal(0, game.account.pvpAttackAp);

		// The second base map needs level 5: a level-1 player's choice is refused and the first stays.
		game.Tap("PVPWarMainScene/BaseMapBtn");
		game.Reach(() => Application.loadedLevelName == "PVPWarBaseSelectScene", "the base maps");
		game.host.Wait(1f);
		PVPWarBaseSelectMapItem[] maps = Object.FindObjectsOfType<PVPWarBaseSelectMapItem>();
		Assert.Equal(2, maps.Length);
		Assert.True(maps.Single(m => m.mMapID == 1).LockPanel.activeSelf);
		game.Tap("\"" + Player.Host.Path(maps.Single(m => m.mMapID == 1).transform) + "\"");
		Assert.Equal(0, Object.FindObjectOfType<PVPWarBaseSelectScene>().mSelectedBaseIndex);

		// Five won stages (50 exp each) make level 5, passing level 2, whose fourth team slot is announced.
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		game.Tap(Nav + "PvE\"");
		game.Reach(() => LoggedIn.Live("PvEManager/regionRoot/Region1"), "the world map");
		game.Tap("PvEManager/regionRoot/Region1");
		for (int i = 0; i < 5; i++)
		{
			PveTests.WinStage(game, 101);
		}
		Assert.Equal((250, 5), (game.account.exp, UserDB.instance.level));
		Assert.Equal(4, UserDB.instance.openNewSlotIndex);

		// At level 5 it is chosen; leaving the scene stores it on the server.
		game.Tap(Nav + "Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		game.Tap(Nav + "PvPWar\"", "PVPWarMainScene/BaseMapBtn");
		game.Reach(() => Application.loadedLevelName == "PVPWarBaseSelectScene", "the base maps");
		game.host.Wait(1f);
		game.Tap("\"" + Player.Host.Path(Object.FindObjectsOfType<PVPWarBaseSelectMapItem>().Single(m => m.mMapID == 1).transform) + "\"");
		game.Tap(Nav + "Home\"");
		game.Reach(() => game.account.baseMap == 1, "the base map stored");
		Assert.Equal(1, UserDB.instance.pvpWarBuildingInfo.myBaseID);

		// Level 5 also opens the tax storage's next level: its 1000 silver are paid from what the wins brought.
		int silver = game.account.silver;
		EnterWar(game);
		game.Tap("PVPWarMainScene/taxStorage/UpgradeBtn");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/PVPWarUpgradeConfirmUI(Clone)/OkBtn"), "the upgrade question");
		game.Tap("\"UI Root (2D)/Camera/PVPWarUpgradeConfirmUI(Clone)/OkBtn\"");
		game.Reach(() => game.host.Show().Contains("The tax storage has been upgraded."), "the upgrade");
		Assert.Equal((1, silver - 1000), (game.account.taxLevel, game.account.silver));
		Assert.Equal(silver - 1000, UserDB.instance.silver);
	}
	[Fact]
	public void FriendGetsAStoneOnceADayAndIsFoughtThenDeleted()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account bob = FriendListWithBob(game);
		int stone = game.account.stone;

		// A summon stone: into Bob's gift box, one for Alice; the button is spent for the day.
		game.Tap(FriendRow + "/StoneBtn");
		game.Reach(() => bob.gifts.Count == 1 && !game.host.Show().Contains(FriendRow + "/StoneBtn"), "Bob's gift, the button spent");
		Assert.Equal(3, bob.gifts.Single().type);
		Assert.Equal(stone + 1, game.account.stone);

		// After a restart (Alice's team filled by two more heroes) the list still has it spent.
		lock (game.server.sync)
		{
			game.account.slots[0][1] = game.account.AddCharacter(101).srl;
			game.account.slots[0][2] = game.account.AddCharacter(101).srl;
		}
		ShopTests.Restart(game);
		game.Tap(Nav + "Friend\"");
		game.Reach(() => LoggedIn.Live(FriendRow + "/BattleBtn"), "the friend list again");
		Assert.DoesNotContain(FriendRow + "/StoneBtn", game.host.Show());

		// The battle against Bob's team spends the friend-battle AP and loads the battle.
		int ap = game.account.ap;
		game.Tap(FriendRow + "/BattleBtn");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		Assert.Equal(bob.gsn, game.account.friendBattleOpp);
		Assert.Equal(ap - GameDB.instance.GetBalanceSettingValue("friend_attack_ap"), game.account.ap);

		// Left to the auto button, the battle plays to its end and the result is kept for the friend list.
		game.Reach(() => LoggedIn.Live("HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete"), "the ready panel");
		game.host.Wait(3f);
		game.Tap("\"HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete\"", "\"HUD/UI Camera/PlayUI/AnchorBottomRight/Panel/UserAiButton\"");
		game.Reach(() => game.server.received.Any(r => r.Key == "friendBattleResult"), "the battle's end");
		// The request is listed as it arrives; the lock waits for its answer to be made.
		lock (game.server.sync)
		{
			Assert.Equal(0, game.account.friendBattleOpp);
			Assert.Equal("1", game.server.received.Last(r => r.Key == "friendBattleResult").Value["win"]);
			Assert.True(game.account.friendMatchWin[bob.gsn]);
		}

		// Bob, logged in on a device of his own, finds the battle he lost: his main menu's alert, LOSE and the date in his friend list.
		game.NewDevice();
		lock (game.server.sync)
		{
			(bob.deviceId, bob.tutorial, bob.tutorialBitFlag) = (SystemInfo.deviceUniqueIdentifier, game.account.tutorial, game.account.tutorialBitFlag);
		}
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "Bob's main menu");
		// His main menu tells of it, and its tap leads to the friend list.
		game.Reach(() => game.host.Show().Contains("UI Root (2D)/Camera/TopShortcutPanel/Label: You lost a battle against Alice.\n"), "the lost friend battle's alert");
		game.Tap("\"UI Root (2D)/Camera/TopShortcutPanel\"");
		game.Reach(() => LoggedIn.Live(FriendRow + "/BattleBtn"), "Bob's friend list");
		Assert.Contains(FriendRow + "/uiMatchResultLabel: LOSE", game.host.Show());
		Assert.Contains(FriendRow + "/uiMatchDate: " + System.DateTime.Today.ToString("yyyy.MM.") + System.DateTime.Today.Day, game.host.Show());
	}

	[Fact]
	public void DeletingAFriendEndsItOnBothSides()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account bob = FriendListWithBob(game);
		game.Tap(FriendRow + "/DeleteBtn");
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "the question");
		game.host.Wait(1f);
		game.Tap(Popup + "/submitButton");
		game.Reach(() => !UserDB.instance.friendList.ContainsKey(bob.gsn), "the friendship ended");
		Assert.False(bob.friends.ContainsKey(game.account.gsn));
		Assert.False(game.account.friends.ContainsKey(bob.gsn));
	}
	/// <summary>
	/// A VIP 1 base: a worn tower repaired for silver a point, the mercenary hired, a shield bought once the crystals
	/// are enough (too few: the client refuses before asking), and the day's one shield refused after.
	/// </summary>
	[Fact]
	public void WarTowerRepairMercenaryAndShieldArePaidFor()
	{
		using var game = new LoggedIn("Alice");
		lock (game.server.sync)
		{
			game.account.vipPoint = 1000;
			game.account.silver = 2000;
			game.account.crystal = 10;
			game.account.towerLevel[0] = 0;
			game.account.towerDurability[0] = 40;
		}
		UserDB.instance.vipPoint = 1000;
		UserDB.instance.silver = 2000;
		UserDB.instance.crystal = 10;
		EnterWar(game);
		const string Manager = "UI Root (2D)/Camera/PVPWarDefenseTowerManagerPopupUI(Clone)";

		game.Tap("PVPWarMainScene/Towers/Tower0/Building");
		game.Reach(() => LoggedIn.Live(Manager), "the tower popup");
		game.Tap("\"" + Manager + "/btnRepair\"");
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "the repair question");
		game.host.Wait(1f);
		game.Tap(Popup + "/submitButton");
		game.Reach(() => game.account.towerDurability[0] == 100 && UserDB.instance.silver == 2000 - 60, "the repair");
		Assert.Equal(2000 - 60, game.account.silver);
		game.Tap("\"" + Manager + "/btnClose\"");

		game.Tap("PVPWarMainScene/mercenaryUI/BuildBtn");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/PVPWarArrangeConfirmUI(Clone)"), "the hire question");
		game.Tap("\"UI Root (2D)/Camera/PVPWarArrangeConfirmUI(Clone)/OkBtn\"");
		game.Reach(() => game.account.mercenary == 0 && UserDB.instance.silver == 2000 - 60 - 1000, "the mercenary hired");
		Assert.Equal(2000 - 60 - 1000, game.account.silver);
		Assert.Equal(game.account.silver, UserDB.instance.silver);

		// 10 crystals of the 20 the first shield costs: refused before the server is asked.
		game.Tap("PVPWarMainScene/protectPanel/ProtectBtn");
		game.host.Wait(1f);
		Assert.False(LoggedIn.Live("UI Root (2D)/Camera/UIPopupCost(Clone)"));
		Assert.DoesNotContain(game.server.received, r => r.Key == "pvpWarActivateProtection");
		lock (game.server.sync)
		{
			game.account.crystal = 30;
		}
		UserDB.instance.crystal = 30;
		game.Tap("PVPWarMainScene/protectPanel/ProtectBtn");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton"), "the shield's price");
		game.host.Wait(1f);
		game.Tap("UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton");
		game.Reach(() => game.account.pvpShieldCount == 1, "the shield");
		Assert.Equal(10, game.account.crystal);
		Assert.True(game.account.pvpProtect > System.DateTime.Now.AddHours(7));
		game.Reach(() => UserDB.instance.pvpWarUserInfo.protect_time > System.DateTime.Now, "the shield shown");

		// VIP 1 allows one shield a day: the server refuses a second one.
		string error = null;
		bool done = false;
		NetworkManager.instance.StartCoroutine(NetworkManager.instance.RequestPVPWarActivateProtection((r, e) => { error = e; done = true; }));
		game.Reach(() => done, "the second shield's answer");
		Assert.False(string.IsNullOrEmpty(error));
		Assert.Equal(10, game.account.crystal);
	}

	[Fact]
	public void WarTaxIsCollectedOnlyFromAHalfFullStorage()
	{
		using var game = new LoggedIn("Alice");
		lock (game.server.sync)
		{
			game.account.taxSilver = 300;
		}
		EnterWar(game);
		int silver = game.account.silver;

		// 300 of 1000: below half, the client only shows a tip.
		game.Tap("PVPWarMainScene/taxStorage/CollectBtn");
		game.host.Wait(1f);
		Assert.DoesNotContain(game.server.received, r => r.Key == "pvpWarCollectTax");

		lock (game.server.sync)
		{
			game.account.taxSilver = 700;
		}
		UserDB.instance.pvpWarBuildingInfo.tax_storage_silver = 700;
		game.Tap("PVPWarMainScene/taxStorage/CollectBtn");
		game.Reach(() => game.server.received.Any(r => r.Key == "pvpWarCollectTax"), "the collection");
		game.host.Wait(1f);
		Assert.True(game.account.silver >= silver + 700);
		Assert.True(game.account.taxSilver < 100);
		Assert.Equal(game.account.silver, UserDB.instance.silver);
	}

	/// <summary>
	/// The defender's hired guard fights in the auto attack, as in the battle by hand: against a team like the
	/// attacker's and its guard the attack is lost. The fight is the defender's record only, so the attacker's war
	/// screen lists no defence for it. The defender's first main menu after its login shows the defence on its alert
	/// bar, whose tap opens the war, which lists it with the attacker's power of the attack.
	/// </summary>
	[Fact]
	public void WarAutoAttackMeetsTheGuardAndIsNoDefenceOfTheAttacker()
	{
		// The defender's device first, then Alice's.
		using var game = new LoggedIn("Rival");
		GameServer.Account rival = game.account;
		string rivalDevice = Application.persistentDataPath;
		lock (game.server.sync)
		{
			rival.pvpWar = true;
			rival.mercenary = 0;
		}
		game.NewDevice();
		GameServer.Account alice = game.NewAccount("Alice");
		EnterWar(game);
		game.Tap("PVPWarMainScene/ExploreBtn");
		game.Reach(() => game.server.received.Any(r => r.Key == "pvpWarOppUserInfo"), "the opponent's base");
		game.host.Wait(1f);
		game.Tap("\"UI Root (2D)/Camera/PVPWarExploreResultOppUser(Clone)/ButtonAutoOk\"");
		game.Reach(() => Application.loadedLevelName == "AutoBattleScene", "the replay");
		game.host.Wait(5f);
		game.Tap("AutoBattleScene/skipUi");
		game.Reach(() => rival.pvpRecords.Count > 0, "the defender's record");
		Assert.Equal(0, alice.pvpLand);
		Assert.Equal(1, rival.pvpDefenseWin);
		Assert.False(rival.pvpRecords.Single().oppWin);
		// The record list the war screen reads (enterPvPWarSceneInfo) has no entry for the attacker.
		Assert.Empty(alice.pvpRecords);

		// Alice's heroes grow after the attack; the defender's device logs in and opens the war.
		int power = CharacterHelper.GetMyTeamAndSkillPower();
		lock (game.server.sync)
		{
			alice.characters.ForEach(c => c.exp += 1000);
		}
		DefenderLogsIn(game, rivalDevice);
		// Its first main menu's alert bar tells of the defence, and its tap leads to the war.
		game.Reach(() => game.host.Show().Contains("/TopShortcutPanel/Label: Your base held against Alice.\n"), "the defence's alert");
		game.Tap("\"UI Root (2D)/Camera/TopShortcutPanel\"");
		game.Reach(() => Application.loadedLevelName == "PVPWarMainScene", "the PvP war from the alert");
		game.host.Wait(1f);
		Assert.Equal(("Alice", power), UserDB.instance.pvpWarRecords.Select(x => (x.opp_name, x.opp_power)).Single());
	}
}
