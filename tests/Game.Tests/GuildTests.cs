using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The guild, from the main menu's guild button: browse, create and join (GuildScene), then the
/// guild home and its management (GuildMain).
/// </summary>
public class GuildTests
{
	const string Popup = "UI Root (2D)/Camera/UIPopup(Clone)";
	const string Row = "GuildScene/SearchGuild/GuildListItem(Clone)";
	const string Manage = "UI Root (2D)/Camera/GuildManagePopupPanel(Clone)";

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

	/// <summary>The path quoted for a command (it has spaces).</summary>
	static string Quoted(string path)
	{
		return "\"" + path + "\"";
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

		// Two players ask to join; the master turns Carol away and takes Bob from the management popup.
		GameServer.Account bob, carol;
		lock (game.server.sync)
		{
			bob = game.server.NewAccount("Bob", "bob-device");
			carol = game.server.NewAccount("Carol", "carol-device");
			foreach (GameServer.Account a in new[] { bob, carol })
			{
				a.slots[0][0] = a.AddCharacter(103).srl;
				a.guildSrl = guild.srl;
				a.guildJoinStatus = 1;
			}
		}
		game.Tap("GuildMain/ManageBtn");
		game.Reach(() => LoggedIn.Live(Manage + "/JoinRequestBtn"), "the management popup");
		game.Tap(Quoted(Manage + "/JoinRequestBtn"));
		const string Request = Manage + "/GuildJoinRequestManagePanel(Clone)/Scroll/Grid/GuildJoinRequestItem(Clone)";
		game.Reach(() => LoggedIn.Live(Request + "#1/RejectBtn") && Label(Request + "#1/uiName") == "Carol", "the join request rows");
		game.Tap(Quoted(Request + "#1/RejectBtn"));
		game.Reach(() => carol.guildJoinStatus == 0 && !LoggedIn.Live(Request + "#1"), "Carol turned away");
		game.Tap(Quoted(Request + "/AcceptBtn"));
		game.Reach(() => bob.guildJoinStatus == 2 && Label("GuildMain/Info/Members") == "2/20", "Bob in the guild");
		Assert.Equal(0L, carol.guildSrl);

		// The settings: a join level that is no number is refused; then the level, notice and join type are saved.
		const string Setting = Manage + "/GuildSettingPopupPanel(Clone)";
		game.Tap(Quoted(Manage + "/ConfigBtn"));
		game.Reach(() => LoggedIn.Live(Setting + "/joinTypeCombo/Label"), "the settings");
		// The saved settings arrive after the popup opens and fill its fields.
		game.host.Wait(1f);
		game.host.Run("type " + Quoted(Setting + "/conditionInput") + " ten");
		game.Tap(Quoted(Setting + "/SaveBtn"));
		Submit(game);
		Assert.DoesNotContain(game.server.received, r => r.Key == "configGuild");
		game.host.Run("type " + Quoted(Setting + "/conditionInput") + " 5");
		game.host.Run("type " + Quoted(Setting + "/noticeInput") + " Welcome");
		game.Tap(Quoted(Setting + "/joinTypeCombo"));
		game.Tap(Quoted(Setting + "/joinTypeCombo/RECRUIT_STATUS_ITEM_2"), Quoted(Setting + "/SaveBtn"));
		Submit(game);
		Assert.Equal((5, "Welcome", 2), (guild.joinCondition, guild.notice, guild.joinType));
		game.Reach(() => Label("GuildMain/Info/Notice") == "Welcome", "the new notice");
		game.Tap(Quoted(Setting + "/CloseBtn"), Quoted(Manage + "/CloseBtn"));

		// The master cannot leave the guild (only hand it over or disband it); disbanding lets every member go.
		game.Tap("GuildMain/WithdrawBtn");
		Submit(game);
		Submit(game);
		Assert.Equal((guild.srl, 2), (game.account.guildSrl, game.account.guildJoinStatus));
		game.Tap("GuildMain/ManageBtn");
		game.Reach(() => LoggedIn.Live(Manage + "/ReleaseBtn"), "the management popup");
		game.Tap(Quoted(Manage + "/ReleaseBtn"));
		Submit(game);
		Submit(game);
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		Assert.Empty(game.account.foundedGuilds);
		Assert.Equal((0L, 0L), (game.account.guildSrl, bob.guildSrl));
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
		bool Map() => LoggedIn.Live("GuildDungeon/Stages/Stage1/titleLable") && Label("GuildDungeon/GuildName") == "Knights";
		void OpenDungeon()
		{
			game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
			game.Reach(() => Application.loadedLevelName == "GuildMain", "GuildMain");
			game.Tap("GuildMain/DungeonBtn");
			game.Reach(Map, "the guild dungeon");
		}
		OpenDungeon();

		// The ranking opens on its players' tab; the guild tab lists the guild.
		const string Rank = "UI Root (2D)/Camera/GuildDungeonRankPanel(Clone)/";
		game.Tap("GuildDungeon/RankBtn");
		game.Reach(() => LoggedIn.Live(Rank + "UserRank/Scroll/Grid/gridItemPrefab(Clone)"), "the ranking");
		game.Tap(Quoted(Rank + "tab_1"));
		Assert.Equal("Knights", Label(Rank + "GuildRank/Scroll/Grid/gridItemPrefab(Clone)/nameLabel"));
		Assert.False(LoggedIn.Live(Rank + "UserRank"));
		game.Tap(Quoted(Rank + "CloseBtn"));
		game.Reach(() => !LoggedIn.Live(Rank.TrimEnd('/')), "the ranking closed");

		// From a stage the bottom menu goes back to the map, and home.
		foreach ((string nav, string scene) in new[] { ("Back", "GuildDungeon"), ("Home", "MainMenu") })
		{
			game.Reach(Map, "the guild dungeon");
			game.Tap("GuildDungeon/Stages/Stage1");
			game.Reach(() => Application.loadedLevelName == "GuildDungeonInfo", "GuildDungeonInfo");
			game.Tap(Quoted("UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/" + nav));
			game.Reach(() => Application.loadedLevelName == scene, scene);
		}
		OpenDungeon();
		game.Tap("GuildDungeon/Stages/Stage1");
		game.Reach(() => Application.loadedLevelName == "GuildDungeonInfo", "GuildDungeonInfo");
		game.host.Wait(1f);

		// A team without a hero cannot start: the game asks for the team again.
		game.Tap("GuildDungeonInfo/StartBtn");
		game.host.Wait(1f);
		game.Tap(Arrange + "/SaveBtn\"");
		Submit(game);
		Assert.DoesNotContain(game.server.received, r => r.Key == "startUserGuildDungeon");

		// One hero placed: the team is stored, the hero starts at full hp and the battle of stage 1 loads.
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/GuildDungeonArrangeUnitPanel(Clone)/Scroll/Grid/gridItemPrefab(Clone)"), "the team panel again");
		game.Tap(Arrange + "/Scroll/Grid/gridItemPrefab(Clone)\"");
		game.Tap(Arrange + "/SaveBtn\"");
		game.Reach(() => !LoggedIn.Live("UI Root (2D)/Camera/GuildDungeonArrangeUnitPanel(Clone)"), "the team saved");
		game.Tap("GuildDungeonInfo/StartBtn");
		game.host.Wait(1f);
		game.Tap(Arrange + "/SaveBtn\"");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle");
		long hero = game.account.guildDungeonSlots[0];
		Assert.Contains(game.account.characters, c => c.srl == hero);
		Assert.Equal(new long[] { -1, -1, -1, -1, -1 }, game.account.guildDungeonSlots.Skip(1));
		Assert.False(game.account.guildDungeonHeroes[hero].dead);
		Assert.Equal(1, game.account.guildDungeonBattle);

		// The battle, left to the auto button: a win clears stage 1 for the guild, a loss keeps where it stood.
		GameServer.GuildState guild = game.account.foundedGuilds[0];
		void Fight(System.Func<bool> ended)
		{
			game.Reach(() => LoggedIn.Live("HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete"), "the ready panel");
			game.host.Wait(10f);
			game.Tap("\"HUD/UI Camera/ReadyUI/AnchorBottomCenter/Panel/ReadyComplete\"", "\"HUD/UI Camera/PlayUI/AnchorBottomRight/Panel/UserAiButton\"");
			const string Retreat = "HUD/UI Camera/DefeatUI/AnchorCenter/Panel/Retreat";
			Assert.True(game.host.WaitFor(() => ended() || LoggedIn.Live(Retreat), 600f), "the battle's end\n" + game.host.Show());
			if (LoggedIn.Live(Retreat))
			{
				// Lost: no resurrection stone, so the player retreats.
				game.host.Wait(1f);
				game.Tap("\"" + Retreat + "\"");
				game.Reach(ended, "the defeat reported");
			}
		}
		Fight(() => game.server.received.Any(r => r.Key == "userGuildDungeonResult"));
		Dictionary<string, string> result;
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
			game.Reach(() => LoggedIn.Live(ResultScreen + "/OkButton"), "the result's OK");
			PveTests.LeaveResult(game, back);
		}
		game.Reach(() => Application.loadedLevelName == back, back + " again");

		// Stage 1 cleared (set on the server when the battle was lost) and the hero back at full hp: after a restart the cleared
		// stage, the locked one and stage 2's clear list answer their messages, and stage 2 opens by a tap and is fought.
		lock (game.server.sync)
		{
			(game.account.guildDungeonProgress, game.account.guildDungeonHeroes[hero]) = (2, new GameServer.GuildDungeonHero { hp = 1000 });
			game.account.guildDungeonEnemies.Clear();
		}
		ShopTests.Restart(game);
		OpenDungeon();
		foreach ((string stage, string message) in new[] { ("Stage1", "You have already cleared this stage."), ("Stage3", "Clear the previous stage first."), ("Stage2/ClearUsers", "No one has cleared this stage yet.") })
		{
			game.Tap("GuildDungeon/Stages/" + stage);
			game.Reach(() => LoggedIn.Live(Popup + "/_messageBox/content") && Label(Popup + "/_messageBox/content") == message, stage + ": " + message);
			Submit(game);
		}

		// Stage 1's clear list names Alice and closes by its button.
		const string Clear = "UI Root (2D)/Camera/GuildDungeonClearPanel(Clone)";
		game.Tap("GuildDungeon/Stages/Stage1/ClearUsers");
		game.Reach(() => LoggedIn.Live(Clear + "/Scroll/Grid/gridItemPrefab(Clone)") && Label(Clear + "/Scroll/Grid/gridItemPrefab(Clone)/uiName") == "Alice", "the clear list");
		game.Tap(Quoted(Clear + "/CloseBtn"));
		game.Reach(() => !LoggedIn.Live(Clear), "the clear list closed");
		game.Tap("GuildDungeon/Stages/Stage2");
		game.Reach(() => Application.loadedLevelName == "GuildDungeonInfo", "GuildDungeonInfo of stage 2");
		game.host.Wait(1f);
		game.Tap("GuildDungeonInfo/StartBtn");
		game.host.Wait(1f);
		game.Tap(Arrange + "/SaveBtn\"");
		game.Reach(() => Application.loadedLevelName == "BattleTestScene", "the battle of stage 2");
		Assert.Equal(2, game.account.guildDungeonBattle);
		Fight(() => game.account.guildDungeonBattle == 0);
	}

	/// <summary>
	/// A guild ranked first last season: its member gets the GuildRankingReward row once, in the gift box, and a popup
	/// with the rank, exp and rewards; closing it brings the guild dungeon's season reward (stage 2 cleared: its guild points).
	/// </summary>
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
			game.account.guildDungeonSeasonId = season - 1;
			game.account.guildDungeonSeason = season - 1;
			game.account.guildDungeonProgress = 3;
		}
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => UserDB.instance.userGuildInfo.seasonId == season, "the season reward");
		Assert.Equal(season, game.account.guildSeasonId);
		// The season ends where GuildRankPanel counts down to: the next Thursday, 03:00 local time.
		System.DateTime end = UserDB.instance.guildRankSeasonInfo.end_time;
		Assert.Equal((System.DayOfWeek.Thursday, 3, 0), (end.DayOfWeek, end.Hour, end.Minute));
		Assert.InRange((end - System.DateTime.Now).TotalDays, 0, 7);
		Assert.Equal(new[] { (2, 300), (15, 300) }, game.account.gifts.Skip(gifts).Select(g => (g.type, g.value)));

		const string Reward = "UI Root (2D)/Camera/GuildRankingRewardPopupUI(Clone)/";
		game.Reach(() => LoggedIn.Live(Reward + "CloseBtn"), "the rank reward popup");
		Assert.Equal(("Knights finished the season in rank 1.", "50"), (Label(Reward + "rankLabel"), Label(Reward + "expLabel")));
		Assert.Equal(("300", "300"), (Label(Reward + "reward_0/EnterRewardSlotMoney(Clone)/uiLabel"), Label(Reward + "reward_1/EnterRewardSlotMoney(Clone)/uiLabel")));
		// The dungeon's season reward waits for the popup to close.
		Assert.DoesNotContain(game.server.received, r => r.Key == "guildDungeonSeasonEndReward");
		game.Tap(Quoted(Reward + "CloseBtn"));
		game.Reach(() => Object.FindObjectOfType<GuildDungeonRewardPopupUI>() != null, "the dungeon season reward");
		Assert.False(LoggedIn.Live(Reward + "CloseBtn"));
		string[] shown = game.host.Show().Split('\n');
		Assert.Single(shown, l => l.Contains("GuildDungeonRewardPopupUI(Clone)/") && l.Contains(": "));
		Assert.Contains(shown, l => l.Contains("GuildDungeonRewardPopupUI(Clone)/rewardSlot/") && l.EndsWith("uiLabel: 20"));
		Assert.Equal((15, 20), game.account.gifts.Skip(gifts + 2).Select(g => (g.type, g.value)).Single());
		game.Tap("\"UI Root (2D)/Camera/GuildDungeonRewardPopupUI(Clone)/CloseBtn\"");
		game.Reach(() => Object.FindObjectOfType<GuildDungeonRewardPopupUI>() == null, "the dungeon season reward closed");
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

		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildScene", "GuildScene");
		game.host.Wait(1f);

		// A name no guild has: the search says so. A guild that asks for approval: the request is pending.
		game.Tap("GuildScene/Tabs/Search");
		game.host.Run("type GuildScene/SearchGuild/NameInput Nobody");
		game.Tap("GuildScene/SearchGuild/SearchBtn");
		game.Reach(() => LoggedIn.Live("GuildScene/SearchGuild/NoSearch"), "no search result");
		game.host.Run("type GuildScene/SearchGuild/NameInput Asked");
		game.Tap("GuildScene/SearchGuild/SearchBtn");
		game.Reach(() => LoggedIn.Live(Row + "/joinAdmissionButton"), "the search result");
		Assert.False(LoggedIn.Live(Row + "/immediatelyJoinButton") || LoggedIn.Live("GuildScene/SearchGuild/NoSearch"));
		game.Tap(Row + "/joinAdmissionButton");
		Submit(game);
		game.Reach(() => Label(Row + "/statusButton/Label") == "Requested", "the pending request");
		Assert.Equal((master.gsn * 100 + 2, 1), (game.account.guildSrl, game.account.guildJoinStatus));

		// An open guild takes the player at once (moving the pending request there, asked first) and shows its home.
		game.host.Run("type GuildScene/SearchGuild/NameInput Open");
		game.Tap("GuildScene/SearchGuild/SearchBtn");
		game.Reach(() => LoggedIn.Live(Row + "/immediatelyJoinButton"), "the open guild");
		game.Tap(Row + "/immediatelyJoinButton");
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
	/// The guild home with two members: praise (not a weaker member), a hero lent to the guild and taken back,
	/// a member expelled and the guild handed over.
	/// </summary>
	[Fact]
	public void MembersArePraisedExpelledLentHeroesAndTheGuildHandedOver()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account bob, carol;
		GameServer.GuildState guild = new GameServer.GuildState { srl = game.account.gsn * 100 + 1, name = "Knights", masterGsn = game.account.gsn };
		lock (game.server.sync)
		{
			game.account.foundedGuilds.Add(guild);
			game.account.guildSrl = guild.srl;
			game.account.guildJoinStatus = 2;
			bob = game.server.NewAccount("Bob", "bob-device");
			carol = game.server.NewAccount("Carol", "carol-device");
			// Carol's one hero is in no team; Bob's team, never fought with, is far stronger than Alice's: three top heroes at full level and strength.
			foreach (GameServer.Account a in new[] { bob, carol })
			{
				a.AddCharacter(101);
				a.guildSrl = guild.srl;
				a.guildJoinStatus = 2;
			}
			for (int i = 0; i < 3; i++)
			{
				GameServer.Character c = bob.AddCharacter(106);
				(c.exp, c.strengthGrade) = (130500, 30);
				bob.slots[0][i] = c.srl;
			}
		}
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildMain" && Label("GuildMain/Info/Members") == "3/20", "GuildMain");

		// Carol's team is weaker than Alice's: the game refuses to praise her; Bob gets a point.
		const string Praise = "UI Root (2D)/Camera/GuildMemberPraisePanel(Clone)";
		const string Member = Praise + "/Scroll/Grid/GuildMemberPraiseItem(Clone)";
		game.Tap("GuildMain/MemberBtn");
		game.Reach(() => LoggedIn.Live(Member + "#2/praiseButton"), "the member list");
		Assert.Equal(new[] { "Alice", "Bob", "Carol" }, new[] { Label(Member + "/masterInfo/uiMasterName"), Label(Member + "#1/uiName"), Label(Member + "#2/uiName") });
		Assert.False(LoggedIn.Live(Member + "/praiseButton"));
		// The server counts a team's power as the game does (Bob never fought and has no power reported).
		Assert.Equal(CharacterHelper.GetMyTeamAndSkillPower().ToString(), Label(Member + "/uiTeamPower"));
		game.Tap(Quoted(Member + "#2/praiseButton"));
		Submit(game);
		game.Tap(Quoted(Member + "#1/praiseButton"));
		Submit(game);
		Assert.Equal((1, 0), (bob.contributiveness, carol.contributiveness));
		Assert.False(LoggedIn.Live(Member + "#1/praiseButton"));
		game.Tap(Quoted(Praise + "/CloseBtn"));

		// A hero lent to the guild (the button's badge: a slot is free), then taken back.
		const string Mercenary = "UI Root (2D)/Camera/GuildMercenaryPanel(Clone)";
		game.Reach(() => LoggedIn.Live("GuildMain/MercenaryBtn/Alarm/Icon"), "the mercenary badge");
		game.Tap("GuildMain/MercenaryBtn");
		game.Reach(() => LoggedIn.Live(Mercenary + "/Slot0/arrangeButton"), "the mercenary panel");
		game.Tap(Quoted(Mercenary + "/Slot0/arrangeButton"));
		string hero = Mercenary + "/GuildArrangeMercenaryPanel(Clone)/Panel/gridView/gridItemPrefab(Clone)";
		game.Reach(() => LoggedIn.Live(hero), "the heroes to lend");
		// Arranging with no hero chosen (one chosen, then unchosen) only closes the list.
		game.Tap(Quoted(hero), Quoted(hero), Quoted(Mercenary + "/GuildArrangeMercenaryPanel(Clone)/ArrangeBtn"));
		game.Reach(() => !LoggedIn.Live(Mercenary + "/GuildArrangeMercenaryPanel(Clone)"), "the list closed");
		Assert.DoesNotContain(game.server.received, r => r.Key == "setGuildMercenary");
		game.Tap(Quoted(Mercenary + "/Slot0/arrangeButton"));
		game.Reach(() => LoggedIn.Live(hero), "the heroes to lend");
		game.Tap(Quoted(hero), Quoted(Mercenary + "/GuildArrangeMercenaryPanel(Clone)/ArrangeBtn"));
		game.Reach(() => LoggedIn.Live(Mercenary + "/Slot0/recoveryButton"), "the lent hero");
		Assert.Equal(UserDB.instance.GetAllUserOwnedCharacters()[0].characterSerial, Assert.Single(game.account.guildMercenaries).srl);
		// Lent an hour: the earnings taken are the panel's (hours * 100 * (class grade + 1)).
		lock (game.server.sync)
		{
			game.account.guildMercenaries[0].regDate = System.DateTime.Now.AddHours(-1);
		}
		game.Tap(Quoted(Mercenary + "/CloseBtn"));
		game.Reach(() => !LoggedIn.Live(Mercenary), "the mercenary panel closed");
		game.Tap("GuildMain/MercenaryBtn");
		game.Reach(() => LoggedIn.Live(Mercenary + "/Slot0/recoveryButton") && Label(Mercenary + "/Slot0/slot/collectMoney") == "200", "an hour's earnings");
		int silver = game.account.silver;
		game.Tap(Quoted(Mercenary + "/Slot0/recoveryButton"));
		Submit(game);
		game.Reach(() => LoggedIn.Live(Mercenary + "/Slot0/arrangeButton"), "the hero back");
		Assert.Empty(game.account.guildMercenaries);
		Assert.Equal(silver + 200, game.account.silver);
		game.Tap(Quoted(Mercenary + "/CloseBtn"));

		// Carol is expelled; Bob becomes the master.
		const string Row = Manage + "/GuildMemberManagePanel(Clone)/Scroll/Grid/GuildMemberManageItem(Clone)";
		game.Tap("GuildMain/ManageBtn");
		game.Reach(() => LoggedIn.Live(Manage + "/MemberBtn"), "the management popup");
		game.Tap(Quoted(Manage + "/MemberBtn"));
		game.Reach(() => LoggedIn.Live(Row + "#1/deportationButton") && Label(Row + "#1/uiName") == "Carol", "the members to manage");
		game.Tap(Quoted(Row + "#1/deportationButton"));
		Submit(game);
		game.Reach(() => carol.guildSrl == 0 && Label("GuildMain/Info/Members") == "2/20", "Carol expelled");
		Submit(game);
		game.Tap(Quoted(Row + "/entrustButton"));
		Submit(game);
		Submit(game);
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		Assert.Equal(bob.gsn, guild.masterGsn);

		// Both slots lent (read at the next login): no slot is free, GuildMain's mercenary badge is off.
		lock (game.server.sync)
		{
			game.account.guildMercenaries.AddRange(game.account.characters.Take(2).Select(c => new GameServer.GuildMercenary { srl = c.srl, regDate = System.DateTime.Now }));
		}
		ShopTests.Restart(game);
		game.Tap("\"UI Root (2D)/Camera/Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildMain" && LoggedIn.Live("GuildMain/MercenaryBtn"), "GuildMain");
		game.host.Wait(2f);
		Assert.False(LoggedIn.Live("GuildMain/MercenaryBtn/Alarm/Icon"));
	}
}
