using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The PvE world map: from the main menu to a base's battle.</summary>
public class PveTests
{
	const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";

	/// <summary>
	/// The map lists the region's bases; a base whose previous one is not cleared only warns; the first
	/// base, started from the helper picker, spends its AP on the server and loads the battle.
	/// </summary>
	[Fact]
	public void StageStartsFromTheWorldMap()
	{
		using var game = new LoggedIn();
		int ap = game.account.ap;
		game.Tap(Nav + "PvE\"");
		game.Reach(() => LoggedIn.Live("PvEManager/regionRoot/Region1"), "the world map");
		game.Tap("PvEManager/regionRoot/Region1");
		game.Reach(() => LoggedIn.Live("PvEManager/baseGrid/Base103"), "the base list");

		game.Tap("PvEManager/baseGrid/Base102");
		game.host.Wait(1f);
		Assert.Contains("Clear the previous stage first.", game.host.Show());
		Assert.DoesNotContain(game.server.received, p => p.Key == "startUserPvE");

		game.Tap("PvEManager/baseGrid/Base101");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)"), "the helper picker");
		game.host.Run("send \"UI Root (2D)/Camera/RentalFriendCharacterUI(Clone)\" OnStartClick");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");

		var start = game.server.received.Last(p => p.Key == "startUserPvE").Value;
		Assert.Equal("101", start["baseId"]);
		Assert.Equal(101, game.account.battleBase);
		Assert.Equal(ap - 5, game.account.ap);
		Assert.Equal(ap - 5, UserDB.instance.ap);

		// The battle, left to the auto button, plays to its result and back to the map.
		int silver = game.account.silver;
		game.Reach(() => LoggedIn.Live("HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete"), "the ready panel");
		game.Tap("\"HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete\"", "\"HUD/UI Camera/PlayUI/AnchorBottomRight/Panel/UserAiButton\"");
		game.Reach(() => game.server.received.Any(p => p.Key == "userPvEResult"), "the battle's end");
		var result = game.server.received.Last(p => p.Key == "userPvEResult").Value;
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
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/objGameResultPrefab(Clone)"), "the result screen");
		game.host.Wait(5f);
		game.host.Run("send \"UI Root (2D)/Camera/objGameResultPrefab(Clone)\" OnCloseResult");
		game.host.Wait(3f);
		game.host.Run("send \"UI Root (2D)/Camera/objGameResultPrefab(Clone)\" OnCloseCharacterEXP");
		game.Reach(() => Application.loadedLevelName == "PvE" && LoggedIn.Live("PvEManager/baseGrid/Base101"), "the map again");
	}
}
