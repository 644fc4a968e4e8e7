using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The boss raid: one boss a day whose hp every account's damage wears down, raid tickets (bought back with
/// crystals), the fight's damage counted on the server, the ranking, and an ended raid's rewards.
/// </summary>
public class RaidTests
{
	const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";
	const string Arrange = "UI Root (2D)/Camera/UnitArrangeSmallUI(Clone)/StartButton";
	const string Cost = "UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton";
	const string EndPopup = "UI Root (2D)/Camera/BossRaidEndResultUI(Clone)";
	const string Result = "UI Root (2D)/Camera/objGameResultPrefab(Clone)/";
	const string Help = "UI Root (2D)/Camera/TutorialTypeBControlHelp(Clone)";

	static void EnterRaid(LoggedIn game)
	{
		game.Tap(Nav + "BossRaid\"");
		game.Reach(() => Application.loadedLevelName == "BossRaidScene" && game.server.received.Any(r => r.Key == "getRaidBossInfo"), "the raid");
		game.host.Wait(1f);
	}

	/// <summary>OK on the message popup (its buttons are wired a frame after it shows).</summary>
	static void Close(LoggedIn game)
	{
		game.Reach(() => LoggedIn.Live(LoggedIn.Popup + "/submitButton"), "the message");
		game.host.Wait(1f);
		game.Tap(LoggedIn.Popup + "/submitButton");
		game.Reach(() => !LoggedIn.Live(LoggedIn.Popup), "the message closed");
	}

	/// <summary>The raid battle readied, its control help closed, then left to the auto button.</summary>
	static void AutoFight(LoggedIn game)
	{
		game.Tap("\"HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete\"");
		game.Reach(() => LoggedIn.Live(Help), "the control help");
		game.Tap("\"" + Help + "\"");
		game.host.Wait(3f);
		game.Tap("\"HUD/UI Camera/PlayUI/AnchorBottomRight/Panel/UserAiButton\"");
	}

	static int Today()
	{
		return (DateTime.Today - new DateTime(2026, 1, 1)).Days + 1;
	}

	/// <summary>The fight's report as the battle's result code sends it; the handler's answer and error.</summary>
	static (Dictionary<string, object>, string) Report(LoggedIn game, int damage)
	{
		(Dictionary<string, object>, string) answer = (null, null);
		bool done = false;
		NetworkManager.instance.StartCoroutine(NetworkManager.instance.RequestRaidBossResult(true, damage, 100, 3, 0, (r, e) => { answer = (r, e); done = true; }));
		game.Reach(() => done, "the raid result");
		return answer;
	}

	/// <summary>
	/// Another player has worn the boss down; the raid shows what is left and the ranking, the start takes
	/// the day's ticket and loads the boss battle, which the auto-battle plays against the dragon to its end; the
	/// damage reported counts no more than the boss has left (its slayer takes the rest), and a second report
	/// without a fight is refused.
	/// </summary>
	[Fact]
	public void RaidFightSpendsATicketAndCountsItsDamageToTheSharedBoss()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			GameServer.Account rival = game.server.NewAccount("Rival", "rival-device");
			rival.raids.Add(new GameServer.RaidRecord { srl = Today(), best = 12000, accum = 20000 });
		}
		EnterRaid(game);
		string screen = game.host.Show();
		// The bosses take turns by day: the Red Dragon on even raids, the Stone Golem on odd ones.
		Assert.Contains("bossNameLabel: " + (Today() % 2 == 0 ? "Red Dragon" : "Stone Golem"), screen);
		Assert.Contains("rank0/userNameLabel: Rival", screen);
		Assert.Contains("raidAPLabel: 1/", screen);

		game.Tap("BossRaidScene/StartButton");
		game.Reach(() => LoggedIn.Live(Arrange), "the team check");
		game.Tap("\"" + Arrange + "\"");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		game.host.Wait(3f);
		Assert.Contains("RaidBossHp/raidBossHP: 10000", game.host.Show());
		Assert.Equal(0, game.account.raidAp);
		Assert.Equal(0, UserDB.instance.bossRaidUserInfo.raid_ap);

		game.host.Wait(10f);
		AutoFight(game);
		Assert.True(game.host.WaitFor(() => game.server.received.Any(r => r.Key == "userRaidBossResult"), 600f), "the fight did not end\n" + game.host.Show());
		// The damage the fight dealt is reported; the server counts no more than the boss had left.
		int dealt = int.Parse(game.server.received.Last(r => r.Key == "userRaidBossResult").Value["totaldamage"]);
		Assert.Equal(UserDB.instance.totalRaidDamage, dealt);
		GameServer.RaidRecord mine = game.account.raids.Single();
		Assert.Equal(Math.Min(dealt, 10000), mine.best);
		game.Reach(() => game.host.Show().Contains(string.Format("Value_Attack_score: {0:n0}", mine.best)), "the result screen");
		Assert.Equal(dealt >= 10000, mine.slayer);

		var (_, error) = Report(game, 500);
		Assert.False(string.IsNullOrEmpty(error));
		Assert.Equal(mine.best, game.account.raids.Single().accum);
	}

	/// <summary>
	/// Yesterday's raid ends in a popup whose rewards go to the gift box once; with no ticket left the start
	/// offers tickets for crystals, refused while the crystals are too few and granted once they are enough.
	/// </summary>
	[Fact]
	public void TicketsAreBoughtBackWithCrystalsAndAnEndedRaidPaysItsRewards()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			game.account.raidAp = 0;
			game.account.raidApDay = DateTime.Today;
			game.account.crystal = 5;
			game.account.raids.Add(new GameServer.RaidRecord { srl = Today() - 1, best = 700, accum = 900 });
		}
		int gifts = game.account.gifts.Count;
		EnterRaid(game);
		Assert.Contains("myRankLabel: Rank 1", game.host.Show());
		game.Tap("\"" + EndPopup + "/RewardButton\"");
		game.Reach(() => !LoggedIn.Live(EndPopup), "the rewards taken");
		// Sole player of that raid: the top-3, everyone's and the top-damage rewards.
		Assert.Equal(new[] { 2, 1, 2 }, game.account.gifts.Skip(gifts).Select(g => g.type).ToArray());
		Assert.True(game.account.raids.Single().rewarded);
		Close(game);

		game.Tap("BossRaidScene/StartButton");
		game.Reach(() => LoggedIn.Live(Cost), "the ticket offer");
		game.host.Wait(1f);
		game.Tap("\"" + Cost + "\"");
		game.Reach(() => LoggedIn.Live(LoggedIn.Popup) && game.host.Show().Contains("Not enough crystals."), "the refusal");
		Assert.Equal(0, game.account.raidAp);
		Assert.Equal(5, game.account.crystal);
		Close(game);

		lock (game.server.sync)
		{
			game.account.crystal = 50;
		}
		game.Tap("BossRaidScene/StartButton");
		game.Reach(() => LoggedIn.Live(Cost), "the ticket offer");
		game.host.Wait(1f);
		Assert.Contains("UIPopupCost(Clone)/costPanel/CostLabel: 10", game.host.Show());
		game.Tap("\"" + Cost + "\"");
		game.Reach(() => game.host.Show().Contains("Your raid tickets are back."), "the tickets");
		Assert.Equal(1, game.account.raidAp);
		Assert.Equal(40, game.account.crystal);
		Assert.Contains("raidAPLabel: 1/", game.host.Show());
	}


	/// <summary>From the main menu, the explored base's Ok starts the war battle, left to the auto button to its result.</summary>
	static void WarByHand(LoggedIn game)
	{
		game.Tap(Nav + "PvPWar\"");
		game.Reach(() => Application.loadedLevelName == "PVPWarMainScene" && game.server.received.Any(r => r.Key == "getFeverEventInfo"), "the PvP war");
		game.host.Wait(1f);
		int explored = game.server.received.Count(r => r.Key == "pvpWarOppUserInfo"), fought = game.server.received.Count(r => r.Key == "pvpWarResult");
		game.Tap("PVPWarMainScene/ExploreBtn");
		game.Reach(() => game.server.received.Count(r => r.Key == "pvpWarOppUserInfo") > explored, "the opponent's base");
		game.host.Wait(1f);
		game.Tap("\"UI Root (2D)/Camera/PVPWarExploreResultOppUser(Clone)/ButtonOk\"");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		game.host.Wait(10f);
		game.Tap("\"HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete\"");
		game.host.Wait(3f);
		game.Tap("\"HUD/UI Camera/PlayUI/AnchorBottomRight/Panel/UserAiButton\"");
		Assert.True(game.host.WaitFor(() => game.server.received.Count(r => r.Key == "pvpWarResult") > fought, 600f), "the battle did not end\n" + game.host.Show());
		game.Reach(() => LoggedIn.Live(Result + "OkButton"), "the result screen");
	}

	/// <summary>
	/// The PvP war fight played by hand: the explored base's Ok starts the battle, which plays to its
	/// end; the lost fight is reported and counted, the defender keeps its tax, and the war screen comes back.
	/// With a second hero in the team the next fight is won: the result counts the tax taken up and shows the honour.
	/// </summary>
	[Fact]
	public void WarBattlePlayedByHandIsReportedAndCounted()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account rival;
		lock (game.server.sync)
		{
			rival = game.server.NewAccount("Rival", "rival-device");
			rival.slots[0][0] = rival.AddCharacter(101).srl;
			rival.pvpWar = true;
			rival.taxSilver = 800;
		}
		WarByHand(game);

		// The account's archer loses to the rival's knight.
		Assert.Equal("0", game.server.received.Last(r => r.Key == "pvpWarResult").Value["win"]);
		Assert.Equal(1, game.account.pvpAttackLost);
		Assert.Equal(0, game.account.pvpLand);
		Assert.Equal(800, rival.taxSilver);
		Assert.Equal(1, rival.pvpDefenseWin);
		game.Tap("\"" + Result + "OkButton\"");
		game.Reach(() => LoggedIn.Live(Result + "DefeatAdvice/CloseButton"), "the defeat advice");
		game.Tap("\"" + Result + "DefeatAdvice/CloseButton\"");
		game.Reach(() => Application.loadedLevelName == "PVPWarMainScene", "the PvP war again");

		// The account's first hero, the knight, joins the team and the rival becomes a friend (both read at the next
		// login): the war's AP dots its button, and the archer and the knight win.
		lock (game.server.sync)
		{
			game.account.slots[0][1] = game.account.characters.First(c => c.id == 101).srl;
			game.account.friends[rival.gsn] = rival.friends[game.account.gsn] = 2;
		}
		ShopTests.Restart(game);
		Assert.True(Player.Host.Find(Nav.Trim('"') + "PvPWar/Alarm").GetComponent<UISprite>().enabled);
		WarByHand(game);
		Assert.Equal("1", game.server.received.Last(r => r.Key == "pvpWarResult").Value["win"]);
		game.Reach(() => game.host.Show().Contains(Result + "ResultCommon/GoldInfo/Money: "), "the tax counted");
		Assert.Contains(Result + "VictoryPvP/Reward/HonorLabel: " + game.account.honor, game.host.Show());
		Assert.True(game.account.honor > 0);
	}

	/// <summary>
	/// The boss takes the fight's own damage (bossraid_damage_ratio 1): once the auto-battle's first hits land,
	/// the boss's hp bar has lost what the fight dealt, and the damage counted for the report is that same amount.
	/// </summary>
	[Fact]
	public void TheBossLosesTheDamageTheFightDeals()
	{
		using var game = new LoggedIn();
		EnterRaid(game);
		game.Tap("BossRaidScene/StartButton");
		game.Reach(() => LoggedIn.Live(Arrange), "the team check");
		game.Tap("\"" + Arrange + "\"");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		game.host.Wait(13f);
		AutoFight(game);
		game.Reach(() => UserDB.instance.totalRawRaidDamage > 0, "the first hit");
		int dealt = UserDB.instance.totalRawRaidDamage;
		Assert.Equal(dealt, UserDB.instance.totalRaidDamage);
		Assert.Contains("RaidBossHp/raidBossHP: " + (UserDB.instance.bossRaidInfo.boss_max_hp - dealt), game.host.Show());
	}
}
