using System.Linq;
using Xunit;

/// <summary>
/// The illustrated book's collection event (43): each milestone of the heroes owned is sent once to the gift box.
/// </summary>
public class BookTests
{
	const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";

	static int Sent(LoggedIn game, string target)
	{
		lock (game.server.sync)
		{
			return game.server.received.Count(r => r.Key == target);
		}
	}

	static GameServer.Gift[] BookGifts(LoggedIn game)
	{
		lock (game.server.sync)
		{
			return game.account.gifts.Where(g => g.from == "Illust Book").ToArray();
		}
	}

	[Fact]
	public void EachCollectionMilestoneReachedSendsItsRewardToTheGiftBoxOnce()
	{
		using var game = new LoggedIn();
		game.Tap(Nav + "UnitMgr\"");
		game.Reach(() => LoggedIn.Live("UnitManagerScene/IllustBookBtn"), "the hero list");
		game.Tap("UnitManagerScene/IllustBookBtn");
		game.Reach(() => Sent(game, "getIllustBookEvent") == 1 && BookGifts(game).Length == 1, "the first milestone");
		Assert.Equal(new[] { 1, 5000 }, new[] { BookGifts(game)[0].type, BookGifts(game)[0].value });
		// The game's own Start hides the event tab whatever the answer.
		Assert.False(LoggedIn.Live("IllustBookScene/Tabs/ILLUST_BOOK_EVENT"));

		// Two more heroes once owned reach the second milestone; the first is not sent again.
		lock (game.server.sync)
		{
			game.account.collected.UnionWith(new[] { 103, 104 });
		}
		game.Tap("IllustBookScene/BackBtn");
		game.Reach(() => LoggedIn.Live(Nav.Trim('"') + "UnitMgr"), "the main menu");
		game.Tap(Nav + "UnitMgr\"");
		game.Reach(() => LoggedIn.Live("UnitManagerScene/IllustBookBtn"), "the hero list");
		game.Tap("UnitManagerScene/IllustBookBtn");
		game.Reach(() => Sent(game, "getIllustBookEvent") == 2, "the book again");
		game.host.Wait(1f);
		Assert.Equal(new[] { "1:5000", "2:10" }, BookGifts(game).Select(g => g.type + ":" + g.value));
	}
}
