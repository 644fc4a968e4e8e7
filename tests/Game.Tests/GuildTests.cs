using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The guild jobs, from the main menu's guild button: browse, create and join (GuildScene), then the
/// guild home and its management (GuildMain).
/// </summary>
public class GuildTests
{
	const string Popup = "UI Root (2D)/Camera/UIPopup(Clone)";

	/// <summary>Taps OK / Yes on the popup on screen.</summary>
	static void Submit(LoggedIn game)
	{
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "a popup");
		game.Tap(Popup + "/submitButton");
		game.host.Wait(1f);
	}

	static string Label(string path)
	{
		return Player.Host.Find(path).GetComponent<UILabel>().text;
	}

	/// <summary>Opens the guild scene from the main menu (the account has no guild) and its create tab.</summary>
	static void OpenCreateTab(LoggedIn game)
	{
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildScene", "GuildScene");
		game.Tap("GuildScene/Tabs/Create");
		game.host.Wait(1f);
	}

	[Fact]
	public void CreateAGuildThenTakeAJoinRequest()
	{
		using var game = new LoggedIn("Alice");
		OpenCreateTab(game);

		// An empty name is refused before any request; with too little silver the server refuses it.
		game.Tap("GuildScene/CreateGuild/CheckBtn");
		Submit(game);
		Assert.DoesNotContain(game.server.received, r => r.Key == "checkDuplicateGuild");
		game.host.Run("type GuildScene/CreateGuild/NameInput Knights");
		game.Tap("GuildScene/CreateGuild/CheckBtn");
		Submit(game);
		game.Tap("GuildScene/CreateGuild/Emblem/Emblem2", "GuildScene/CreateGuild/JoinType/JoinType1", "GuildScene/CreateGuild/CreateBtn");
		Submit(game);
		Submit(game);
		Assert.Empty(game.account.foundedGuilds);
		Assert.Equal("GuildScene", Application.loadedLevelName);

		// With enough silver the guild is made: the account is its master, the cost is taken.
		lock (game.server.sync)
		{
			game.account.silver = 15000;
		}
		game.Tap("GuildScene/CreateGuild/CreateBtn");
		Submit(game);
		Submit(game);
		game.Reach(() => Application.loadedLevelName == "GuildMain" && Label("GuildMain/Info/Name") == "Knights", "GuildMain");
		GameServer.GuildState guild = Assert.Single(game.account.foundedGuilds);
		Assert.Equal(5000, game.account.silver);
		Assert.Equal((2, 1, game.account.gsn), (guild.emblemIndex, guild.joinType, guild.masterGsn));
		Assert.Equal("1/20", Label("GuildMain/Info/Members"));

		// Another player asks to join; the master takes the request from the management popup.
		GameServer.Account bob;
		lock (game.server.sync)
		{
			bob = game.server.NewAccount("Bob", "bob-device");
			bob.guildSrl = guild.srl;
			bob.guildJoinStatus = 1;
		}
		game.Tap("GuildMain/ManageBtn");
		game.host.Wait(1f);
		game.host.Run("send \"UI Root (2D)/Camera/GuildManagePopupPanel(Clone)\" OnJoinRequestManage");
		game.Reach(() => Object.FindObjectsOfType<GuildJoinRequestItem>().Length == 1, "the join request row");
		Object.FindObjectsOfType<GuildJoinRequestItem>()[0].SendMessage("OnAcceptButton");
		game.Reach(() => bob.guildJoinStatus == 2 && Label("GuildMain/Info/Members") == "2/20", "Bob in the guild");

		// The master cannot leave the guild (only hand it over or disband it).
		game.Tap("GuildMain/WithdrawBtn");
		Submit(game);
		Submit(game);
		Assert.Equal((guild.srl, 2), (game.account.guildSrl, game.account.guildJoinStatus));
		Assert.Equal("GuildMain", Application.loadedLevelName);
	}

	[Fact]
	public void JoinByTypeThenLeave()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account master;
		lock (game.server.sync)
		{
			master = game.server.NewAccount("Master", "master-device");
			master.silver = 20000;
			master.foundedGuilds.Add(new GameServer.GuildState { srl = master.gsn * 100 + 1, name = "Open", masterGsn = master.gsn, joinType = 0 });
			master.foundedGuilds.Add(new GameServer.GuildState { srl = master.gsn * 100 + 2, name = "Asked", masterGsn = master.gsn, joinType = 1 });
			master.guildSrl = master.gsn * 100 + 1;
			master.guildJoinStatus = 2;
		}

		// A guild that asks for approval: the request is pending; the search shows a single row.
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildScene", "GuildScene");
		game.Tap("GuildScene/Tabs/Search");
		game.host.Run("type GuildScene/SearchGuild/NameInput Asked");
		game.Tap("GuildScene/SearchGuild/SearchBtn");
		game.Reach(() => Object.FindObjectsOfType<GuildListItem>().Length == 1, "the search result");
		Object.FindObjectsOfType<GuildListItem>()[0].SendMessage("OnJoinGuild");
		Submit(game);
		Assert.Equal((master.gsn * 100 + 2, 1), (game.account.guildSrl, game.account.guildJoinStatus));

		// An open guild takes the player at once (moving the pending request there) and shows its home.
		game.host.Run("type GuildScene/SearchGuild/NameInput Open");
		game.Tap("GuildScene/SearchGuild/SearchBtn");
		game.host.Wait(1f);
		Object.FindObjectsOfType<GuildListItem>()[0].SendMessage("OnJoinGuild");
		Submit(game);
		game.Reach(() => Application.loadedLevelName == "GuildMain" && Label("GuildMain/Info/Name") == "Open", "GuildMain of Open");
		Assert.Equal(2, game.account.guildJoinStatus);
		Assert.False(LoggedIn.Live("GuildMain/ManageBtn"));

		// A member leaves; that takes the player back to the guild list.
		game.Tap("GuildMain/WithdrawBtn");
		Submit(game);
		Submit(game);
		game.Reach(() => Application.loadedLevelName == "GuildScene", "GuildScene after leaving");
		Assert.Equal((0L, 0), (game.account.guildSrl, game.account.guildJoinStatus));
	}
}
