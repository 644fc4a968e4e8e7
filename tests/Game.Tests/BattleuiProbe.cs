using System;
using System.Linq;
using UnityEngine;
using Xunit;
public class BattleuiProbe
{
	[Fact]
	public void Probe()
	{
		using var game = new LoggedIn();
		game.account.clearedDungeon = 1;
		game.account.vipPoint = 100000;
		game.account.crystal = 10000;
		UserDB.instance.vipPoint = 100000;
		UserDB.instance.crystal = 10000;
		game.Tap("\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/AncientWarZone\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/Anchor/DungeonList/Region_1"), "the war zone");
		game.host.Run("send \"UI Root (2D)/Camera/Anchor/DungeonList/Region_1\" OnOpenDungeon");
		game.Reach(() => Application.loadedLevelName == "DungeonInfo", "the dungeon");
		game.host.Run("send DungeonInfo OnOpenDungeonStage");
		game.host.Wait(2f);
		Console.WriteLine("PROBE1 " + game.host.Show());
		if (LoggedIn.Live("UI Root (2D)/Camera/UIPopup(Clone)/submitButton")) game.Tap("\"UI Root (2D)/Camera/UIPopup(Clone)/submitButton\"");
		UserDB.instance.dungeonInfo.cleared_dungeon = 1;
		game.Reach(() => Application.loadedLevelName == "DungeonStage", "the first stage");
		game.host.Wait(1f);
		game.host.Run("send DungeonStage OnStartAutoDungeon");
		game.host.Wait(2f);
		Console.WriteLine("PROBE2 " + game.host.Show());
		foreach (var p in new[] { "UI Root (2D)/Camera/UIPopupCost(Clone)/submitButton" })
			if (LoggedIn.Live(p)) game.Tap("\"" + p + "\"");
		game.host.Wait(10f);
		Console.WriteLine("PROBE3 " + game.host.Show());
		const string R = "DungeonStage/autoBattleResult/objGameResultPrefab(Clone)/";
		game.Reach(() => LoggedIn.Live(R + "ResultCommon/OkButton"), "ok");
		game.Tap("\"" + R + "ResultCommon/OkButton\"");
		game.host.Wait(3f);
		Console.WriteLine("PROBE4 " + game.host.Show());
		foreach (var p in new[] { R + "LevelUp/OkButton", R + "CharacterExp/OkButton" })
			if (LoggedIn.Live(p)) { game.Tap("\"" + p + "\""); game.host.Wait(3f); }
		Console.WriteLine("PROBE5 " + Application.loadedLevelName + " " + game.host.Show());
	}
}
