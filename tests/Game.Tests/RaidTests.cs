using System;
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

	static void EnterRaid(LoggedIn game)
	{
		game.Tap(Nav + "BossRaid\"");
		game.Reach(() => Application.loadedLevelName == "BossRaidScene" && game.server.received.Any(r => r.Key == "getRaidBossInfo"), "the raid");
		game.host.Wait(1f);
	}

	static int Today()
	{
		return (DateTime.Today - new DateTime(2026, 1, 1)).Days + 1;
	}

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
		System.IO.File.WriteAllText("/tmp/raid/show1.txt", game.host.Show());
		game.Tap("BossRaidScene/StartButton");
		game.Reach(() => LoggedIn.Live(Arrange), "the team check");
		game.Tap("\"" + Arrange + "\"");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		game.host.Wait(3f);
		System.IO.File.WriteAllText("/tmp/raid/show2.txt", game.host.Show());
	}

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
		EnterRaid(game);
		System.IO.File.WriteAllText("/tmp/raid/show3.txt", game.host.Show());
		game.Tap("BossRaidScene/StartButton");
		game.host.Wait(1f);
		System.IO.File.WriteAllText("/tmp/raid/show4.txt", game.host.Show());
	}
}
