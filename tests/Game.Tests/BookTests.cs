using System.Linq;
using Xunit;

/// <summary>
/// The illustrated book: the heroes owned by class, and the collection event whose milestones are each sent once to the gift box.
/// </summary>
public class BookTests
{
	const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";

	const string Book = "IllustBookScene/illustBookPanel/";

	static string Label(string path)
	{
		return Player.Host.Find(path).GetComponent<UILabel>().text;
	}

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

		// The book counts the heroes owned by class; a knight owned opens its card, its skills' values filled in. The event tab shows the milestones.
		game.Reach(() => Label(Book + "classSlotList/Class0/countLabel") == "[FF2D2D]1[-]/1" && Label(Book + "classSlotList/Class2/countLabel") == "[FF2D2D]0[-]/1", "the counts");
		game.Tap(Book + "illustList/IllustBookItem(Clone)");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/CharacterInfoUI(Clone)/nameLabel") && Label("UI Root (2D)/Camera/CharacterInfoUI(Clone)/nameLabel") == "Knight", "the knight's card");
		Assert.Equal("Heals the team by 10.0%. Damage +5.0%.", Label("UI Root (2D)/Camera/CharacterInfoUI(Clone)/leaderSkillDescLabel") + " " + Label("UI Root (2D)/Camera/CharacterInfoUI(Clone)/skillDescLabel"));
		game.Tap("\"UI Root (2D)/Camera/CharacterInfoUI(Clone)/CloseButton\"", "IllustBookScene/Tabs/ILLUST_BOOK_EVENT");
		game.Reach(() => LoggedIn.Live("IllustBookScene/illustBookEventPanel/uiTotalGetCount") && Label("IllustBookScene/illustBookEventPanel/uiTotalGetCount") == "/ 6", "the milestones");
		Assert.Equal("/ 3", Label("IllustBookScene/illustBookEventPanel/uiTotalMaxLevelCount"));

		// Two more heroes once owned reach the second milestone, the knight at its max level (30, grade 1) the
		// first max-level one; the first is not sent again. The book marks the knight.
		Assert.False(Player.Host.Find(Book + "illustList/IllustBookItem(Clone)").GetComponent<IllustBookItem>().maxLevel.gameObject.activeSelf);
		lock (game.server.sync)
		{
			game.account.collected.UnionWith(new[] { 103, 104 });
			game.account.characters.First(c => c.id == 101).exp = 290;
		}
		game.Tap("IllustBookScene/BackBtn");
		game.Reach(() => LoggedIn.Live(Nav.Trim('"') + "UnitMgr"), "the main menu");
		game.Tap(Nav + "UnitMgr\"");
		game.Reach(() => LoggedIn.Live("UnitManagerScene/IllustBookBtn"), "the hero list");
		game.Tap("UnitManagerScene/IllustBookBtn");
		game.Reach(() => Sent(game, "getIllustBookEvent") == 2, "the book again");
		game.host.Wait(1f);
		Assert.Equal(new[] { "1:5000", "2:10", "2:20" }, BookGifts(game).Select(g => g.type + ":" + g.value));
		Assert.True(Player.Host.Find(Book + "illustList/IllustBookItem(Clone)").GetComponent<IllustBookItem>().maxLevel.gameObject.activeSelf);
	}
}
