using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The event dungeons of the PvE map.</summary>
public class EventDungeonTests
{
	const string Camera = "UI Root (2D)/Camera/", Result = Camera + "objGameResultPrefab(Clone)/";

	/// <summary>
	/// The PvE map asks for the open events and shows their button; the once-only event's battle spends its
	/// AP and is readied only after its boss's entrance, its win credits the rewards, records the event and levels
	/// the account up, and back in the list the cleared event is refused on the spot, with nothing sent; home leads out.
	/// </summary>
	[Fact]
	public void OnceOnlyEventPlaysToItsResultAndIsRefusedAfter()
	{
		using var game = new LoggedIn();
		int ap = game.account.ap, crystal = game.account.crystal;
		// One exp short of level 2, so the win levels the account up.
		lock (game.server.sync)
		{
			game.account.exp = GameDB.instance.GetUserLevelTable(2).baseExp - 1;
		}
		UserDB.instance.exp = game.account.exp;
		game.Tap("\"" + Camera + "AnchorBottom/NavigationMenu/MenuPanel/Grid/PvE\"");
		game.Reach(() => game.server.received.Any(p => p.Key == "getPvEEventInfo") && UserDB.instance.eventdungeonList.Count == 2 && LoggedIn.Live("PvEManager/eventRegionButton"), "the event region button");
		game.Tap("PvEManager/eventRegionButton");
		game.Reach(() => LoggedIn.Live("EventDungeon/dungeonGridView/EventDungeonGridItem2"), "the event list");
		game.Tap("EventDungeon/dungeonGridView/EventDungeonGridItem2");
		// The other event ends while the list is open (its end time reached): its row's countdown rebuilds the
		// list without it, and the chosen event stays chosen for the start.
		UserDB.instance.eventdungeonList.First(e => e.event_srl == 1).enddate = System.DateTime.Now;
		game.Reach(() => UserDB.instance.eventdungeonList.Count == 1, "the list rebuilt");
		game.host.Wait(1f);
		game.Tap("EventDungeon/StartButton");

		PveTests.StartFromPicker(game);
		// While the boss makes its entrance the battle is not ready yet: nothing offers to start it.
		game.Reach(() => BattleController.instance != null && BattleController.instance.gameState == BattleController.BattleSceneState.GameFirstDramatic, "the boss's entrance");
		Assert.DoesNotContain("ReadyComplete", game.host.Show());
		Assert.Equal("2", game.server.received.Last(p => p.Key == "startUserEventDungeon").Value["eventsrl"]);
		Assert.Equal(ap - 5, game.account.ap);

		// The engine's rolls are seeded so that the auto battle plays the same, won, way each run.
		Random.seed = 2;
		Assert.Equal("1", PveTests.AutoBattle(game, "userEventDungeonResult")["win"]);
		Assert.Equal(crystal + 20, game.account.crystal);
		Assert.Contains(game.account.eventOnce, e => e[0] == 2 && e[1] == 101);

		// The result, the level-up (its new level shown), the exp and the reward box lead back to the list, where the
		// cleared event is greyed out.
		game.Tap("\"" + Result + "OkButton\"");
		game.Reach(() => LoggedIn.Live(Result + "LevelUp/OkButton"), "the level-up");
		Assert.Contains(Result + "LevelUp/Level/labelLevel: " + GameDB.instance.GetUserLevelByExp(game.account.exp), game.host.Show());
		game.Tap("\"" + Result + "LevelUp/OkButton\"");
		game.Reach(() => LoggedIn.Live(Result + "CharacterExp/OkButton"), "the exp screen");
		game.Tap("\"" + Result + "CharacterExp/OkButton\"");
		game.Reach(() => LoggedIn.Live(Camera + "RandomRewardPanel(Clone)/CloseButton"), "the reward box");
		game.Tap("\"" + Camera + "RandomRewardPanel(Clone)/CloseButton\"");
		game.Reach(() => LoggedIn.Live("EventDungeon/dungeonGridView/EventDungeonGridItemDisable"), "the list again");
		game.Tap("EventDungeon/dungeonGridView/EventDungeonGridItemDisable");
		game.host.Wait(1f);
		Assert.Contains("This event can be cleared only once.", game.host.Show());
		Assert.Single(game.server.received, p => p.Key == "startUserEventDungeon");

		// The message closed, the bottom menu's home button leads out of the list.
		game.Tap("\"" + LoggedIn.Popup + "/submitButton\"", "\"" + Camera + "AnchorBottom/NavigationMenu/MenuPanel/Grid/Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
	}
}
