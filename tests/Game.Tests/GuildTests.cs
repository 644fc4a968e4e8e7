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
		// The popup wires its buttons in Start.
		game.host.Wait(0.5f);
		GameObject button = Player.Host.Find(Popup + "/submitButton");
		game.Tap(Popup + "/submitButton");
		game.Reach(() => button == null || !button.activeInHierarchy, "the popup closed");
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
		game.host.Wait(1f);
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
			bob.slots[0][0] = bob.AddCharacter(103).srl;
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
	public void GuildDungeonTeamThenBattleAndResult()
	{
		using var game = new LoggedIn("Alice");
		const string Arrange = "\"UI Root (2D)/Camera/GuildDungeonArrangeUnitPanel(Clone)";
		lock (game.server.sync)
		{
			game.account.foundedGuilds.Add(new GameServer.GuildState { srl = game.account.gsn * 100 + 1, name = "Knights", masterGsn = game.account.gsn });
			game.account.guildSrl = game.account.gsn * 100 + 1;
			game.account.guildJoinStatus = 2;
		}
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildMain", "GuildMain");
		game.Tap("GuildMain/DungeonBtn");
		game.Reach(() => LoggedIn.Live("GuildDungeon/Stages/Stage1/titleLable") && Label("GuildDungeon/GuildName") == "Knights", "the guild dungeon");
		game.Tap("GuildDungeon/Stages/Stage1");
		game.Reach(() => Application.loadedLevelName == "GuildDungeonInfo", "GuildDungeonInfo");
		game.host.Wait(1f);

		// A team without a hero cannot start: the game asks for the team again.
		game.Tap("GuildDungeonInfo/StartBtn");
		game.host.Wait(1f);
		game.host.Run("send " + Arrange + "\" OnSaveSlot");
		Submit(game);
		Assert.DoesNotContain(game.server.received, r => r.Key == "startUserGuildDungeon");

		// One hero placed: the team is stored, the hero starts at full hp and the battle of stage 1 loads.
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/GuildDungeonArrangeUnitPanel(Clone)/Scroll/Grid/gridItemPrefab(Clone)"), "the team panel again");
		game.Tap(Arrange + "/Scroll/Grid/gridItemPrefab(Clone)\"");
		game.host.Run("send " + Arrange + "\" OnSaveSlot");
		game.Reach(() => !LoggedIn.Live("UI Root (2D)/Camera/GuildDungeonArrangeUnitPanel(Clone)"), "the team saved");
		game.Tap("GuildDungeonInfo/StartBtn");
		game.host.Wait(1f);
		game.host.Run("send " + Arrange + "\" OnSaveSlot");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		long hero = game.account.guildDungeonSlots[0];
		Assert.Contains(game.account.characters, c => c.srl == hero);
		Assert.Equal(new long[] { -1, -1, -1, -1, -1 }, game.account.guildDungeonSlots.Skip(1));
		Assert.False(game.account.guildDungeonHeroes[hero].dead);
		Assert.Equal(1, game.account.guildDungeonBattle);

		// The battle, left to the auto button: a win clears stage 1 for the guild, a loss keeps where it stood.
		GameServer.GuildState guild = game.account.foundedGuilds[0];
		game.Reach(() => LoggedIn.Live("HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete"), "the ready panel");
		game.host.Wait(10f);
		game.Tap("\"HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete\"", "\"HUD/UI Camera/PlayUI/AnchorBottomRight/Panel/UserAiButton\"");
		const string Retreat = "HUD/UI Camera/DefeatUI/AnchorCenter/Panel/Retreat";
		Assert.True(game.host.WaitFor(() => game.server.received.Any(r => r.Key == "userGuildDungeonResult") || LoggedIn.Live(Retreat), 600f), "the battle's end\n" + game.host.Show());
		if (LoggedIn.Live(Retreat))
		{
			// Lost: no resurrection stone, so the player retreats (the Retreat button's handler).
			game.host.Wait(1f);
			game.host.Run("send BattleController DefeatRetreat");
			game.Reach(() => game.server.received.Any(r => r.Key == "userGuildDungeonResult"), "the defeat reported");
		}
		System.Collections.Generic.Dictionary<string, string> result;
		lock (game.server.sync)
		{
			// Taken once the server has finished the request.
			result = game.server.received.Last(r => r.Key == "userGuildDungeonResult").Value;
		}
		Assert.Equal(0, game.account.guildDungeonBattle);
		Assert.True(game.account.guildDungeonHeroes[hero].joined);
		Assert.Equal(int.Parse(result["score"]), guild.dungeonScore);
		bool win = result["win"] == "1";
		if (win)
		{
			Assert.Equal((2, 10, 10, 10), (game.account.guildDungeonProgress, guild.huntingPoint, guild.exp, game.account.guildPoint));
		}
		else
		{
			// The enemies stay as the battle left them for the next try; the stage is still open.
			Assert.Equal((1, 0), (game.account.guildDungeonProgress, guild.huntingPoint));
			Assert.NotEmpty(game.account.guildDungeonEnemies);
		}

		// The result screen closes back to the dungeon map (won) or the stage (lost).
		const string ResultScreen = "UI Root (2D)/Camera/objGameResultPrefab(Clone)";
		string back = win ? "GuildDungeon" : "GuildDungeonInfo";
		game.Reach(() => Application.loadedLevelName == back || LoggedIn.Live(ResultScreen), "the result");
		if (LoggedIn.Live(ResultScreen))
		{
			game.host.Wait(5f);
			game.host.Run("send \"" + ResultScreen + "\" OnCloseResult");
			game.host.Wait(3f);
			game.host.Run("send \"" + ResultScreen + "\" OnCloseCharacterEXP");
		}
		game.Reach(() => Application.loadedLevelName == back, back + " again");
	}

	/// <summary>A guild ranked first last season: its member gets the GuildRankingReward row once, in the gift box.</summary>
	[Fact]
	public void LastSeasonsRankRewardOnEnteringTheGuild()
	{
		using var game = new LoggedIn("Alice");
		int season = GameServer.GameServer.Season();
		int gifts = game.account.gifts.Count;
		lock (game.server.sync)
		{
			game.account.foundedGuilds.Add(new GameServer.GuildState { srl = game.account.gsn * 100 + 1, name = "Knights", masterGsn = game.account.gsn, weekExp = 50, weekExpSeason = season - 1 });
			game.account.guildSrl = game.account.gsn * 100 + 1;
			game.account.guildJoinStatus = 2;
			game.account.guildSeasonId = season - 1;
			game.account.guildDungeonSeasonId = season;
		}
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => UserDB.instance.userGuildInfo.seasonId == season, "the season reward");
		Assert.Equal(season, game.account.guildSeasonId);
		Assert.Equal(new[] { (2, 300), (15, 300) }, game.account.gifts.Skip(gifts).Select(g => (g.type, g.value)));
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
		game.host.Wait(1f);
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

	/// <summary>A guild name holding a word of the Curses table (in any case) is refused before the name is asked of the server.</summary>
	[Fact]
	public void AGuildNameHoldingAProhibitedWordIsRefused()
	{
		using var game = new LoggedIn("Alice");
		OpenCreateTab(game);
		game.host.Run("type GuildScene/CreateGuild/NameInput Fuckers");
		game.Tap("GuildScene/CreateGuild/CheckBtn");
		game.Reach(() => game.host.Show().Contains("The guild name contains a word that cannot be used."), "the refusal");
		Submit(game);
		Assert.DoesNotContain(game.server.received, r => r.Key == "checkDuplicateGuild");
	}

	/// <summary>
	/// A new member who never fought shows the power the game counts for its team, as the master's row shows the
	/// master's: a member as strong as the master is praised (a weaker one the game refuses before asking).
	/// </summary>
	[Fact]
	public void ANewMemberShowsItsTeamPowerAndIsPraised()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account bob;
		lock (game.server.sync)
		{
			game.account.foundedGuilds.Add(new GameServer.GuildState { srl = game.account.gsn * 100 + 1, name = "Knights", masterGsn = game.account.gsn });
			game.account.guildSrl = game.account.gsn * 100 + 1;
			game.account.guildJoinStatus = 2;
			bob = game.server.NewAccount("Bob", "bob-device");
			long[] team = game.account.slots[0];
			for (int i = 0; i < 6; i++)
			{
				bob.slots[0][i] = team[i] > 0 ? bob.AddCharacter(game.account.Find(team[i]).id).srl : -1;
			}
			bob.guildSrl = game.account.guildSrl;
			bob.guildJoinStatus = 2;
		}
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildMain" && LoggedIn.Live("GuildMain/MemberBtn"), "GuildMain");
		game.host.Wait(1f);
		game.Tap("GuildMain/MemberBtn");
		game.Reach(() => Object.FindObjectsOfType<GuildMemberPraiseItem>().Count(r => r.name != "myInfo") == 2, "the member rows");
		GuildMemberPraiseItem[] rows = Object.FindObjectsOfType<GuildMemberPraiseItem>().Where(r => r.name != "myInfo").ToArray();
		string power = CharacterHelper.GetMyTeamAndSkillPower().ToString();
		Assert.Equal(new[] { power, power }, rows.Select(r => r.uiTeamPower.text));

		// The panel has no prefab yet, so the row's praise button is not tappable: its handler is called as it would.
		rows.Single(r => r.uiName.text == "Bob").SendMessage("OnPraiseButton");
		game.Reach(() => game.account.praisedToday.Contains(bob.gsn), "Bob praised");
		Assert.Equal(1, bob.contributiveness);
	}
}
