using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The account: settings kept across a restart, the password, withdrawal to a new account with a
/// referrer, moving an account to a second device by name and password (then its unfinished intro and starter choice), and the
/// event notice banners.
/// </summary>
public class AccountTests
{
	const string Popup = "UI Root (2D)/Camera/UIPopup(Clone)";
	const string Config = "UI Root (2D)/Camera/Config(Clone)";
	const string PasswordPopup = "UI Root (2D)/Camera/AccountPasswordPopupUI(Clone)";
	const string SuccessionPopup = "UI Root (2D)/Camera/AccountSuccessionPopupUI(Clone)";

	static void OpenSettings(LoggedIn game)
	{
		game.Tap("UI Root (2D)/Camera/TopSlide/Menu/SETTING");
		game.Reach(() => LoggedIn.Live(Config + "/CloseBtn"), "the settings");
		game.host.Wait(1f);
	}

	static void Type(LoggedIn game, string path, string text)
	{
		game.host.Run("type \"" + path + "\" " + text);
	}

	static void Submit(LoggedIn game, string popup = Popup)
	{
		game.Reach(() => LoggedIn.Live(popup + "/submitButton"), "a popup");
		game.host.Wait(0.5f);
		game.Tap(popup + "/submitButton");
		game.host.Wait(1f);
	}

	/// <summary>The text of the message box once it is up.</summary>
	static string PopupText(LoggedIn game, string popup = Popup)
	{
		game.Reach(() => LoggedIn.Live(popup + "/submitButton"), "a popup");
		game.host.Wait(0.5f);
		return Host.Find(popup + "/_messageBox/content").GetComponent<UILabel>().text;
	}

	/// <summary>Back to Init through the game's relaunch, then the login button of the stored sign-in.</summary>
	static void Relaunch(LoggedIn game)
	{
		RelaunchScene.Go();
		game.Reach(() => Application.loadedLevelName == "Init", "Init");
		game.ToLoginPanel();
	}

	/// <summary>A new start of the program on the same data folder and server.</summary>
	static void Restart(LoggedIn game)
	{
		string data = Application.persistentDataPath;
		Engine.Reset();
		new Host(data, game.host.serverUrl);
		game.ToLoginPanel();
	}

	[Fact]
	public void SettingsAreKeptAcrossARestartAndPushGoesToTheServer()
	{
		using var game = new LoggedIn();
		OpenSettings(game);
		game.Tap(Config + "/checkMusicEnable", Config + "/checkPush", Config + "/Control/controlTypeB", Config + "/CloseBtn");
		game.Reach(() => game.server.received.Any(r => r.Key == "setReceivePush"), "setReceivePush");
		game.host.Wait(1f);
		Assert.Equal(UserDB.instance.GetOnlinePushValue(), game.account.receivePush);
		Assert.Equal(0, game.account.receivePush & 1);

		Restart(game);
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
		game.host.Wait(2f);
		Assert.False(UserDB.instance.musicEnable);
		Assert.True(UserDB.instance.soundEnable);
		Assert.Equal(CharacterContolType.Type1_Control, UserDB.instance.characterControlType);
		Assert.False(UserDB.instance.pushEnable);

		// Closing without a change sends nothing.
		game.server.received.Clear();
		OpenSettings(game);
		game.Tap(Config + "/CloseBtn");
		game.host.Wait(1f);
		Assert.DoesNotContain(game.server.received, r => r.Key == "setReceivePush");

		// A device whose older config.xml is cut short starts as one with none: the defaults, then the login panel.
		string device = Path.Combine(Path.GetTempPath(), "device-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(device);
		File.WriteAllText(Path.Combine(device, "config.xml"), "<root><sound>0.5</sound><music>0.");
		Engine.Reset();
		new Host(device, game.host.serverUrl);
		game.ToLoginPanel();
		Assert.True(UserDB.instance.musicEnable);
		Directory.Delete(device, true);
	}

	[Fact]
	public void PasswordIsCheckedForLengthAndTheRewardIsPaidOnce()
	{
		using var game = new LoggedIn();
		// The password typed at creation earned the reward; the flag is off from then on.
		Assert.Equal("pass1234", game.account.password);
		Assert.Equal(GameServer.GameServer.StartCrystal + 10, game.account.crystal);
		Assert.False(UserDB.instance.canGetPasswordRegistrationReward);

		OpenSettings(game);
		game.Tap(Config + "/PasswordBtn");
		game.Reach(() => LoggedIn.Live(PasswordPopup + "/ChangeBtn"), "the password popup");
		game.host.Wait(1f);
		Type(game, PasswordPopup + "/passwordInput", "abc");
		game.Tap(PasswordPopup + "/ChangeBtn");
		game.host.Wait(1f);
		Assert.Equal("A password must be at least 4 characters long.", PopupText(game));
		Submit(game);
		Assert.DoesNotContain(game.server.received, r => r.Key == "setPassword" && r.Value["password"] == "abc");

		Type(game, PasswordPopup + "/passwordInput", "newpass9");
		game.Tap(PasswordPopup + "/ChangeBtn");
		Submit(game, PasswordPopup + "/UIPopup(Clone)");
		Assert.False(LoggedIn.Live(PasswordPopup));
		Assert.Equal("newpass9", game.account.password);
		Assert.Equal("newpass9", UserDB.instance.password);
		Assert.Equal(GameServer.GameServer.StartCrystal + 10, game.account.crystal);
	}

	[Fact]
	public void WithdrawalStartsANewAccountThatNamesAReferrer()
	{
		// The referrer's account on one device; the account withdrawn on a second.
		using var game = new LoggedIn("Mentor", intro: false);
		GameServer.Account referrer = game.account;
		game.NewDevice();
		long gsn = game.NewAccount("Hero").gsn;
		OpenSettings(game);
		game.Tap(Config + "/WithdrawBtn");
		Assert.Equal("Delete your account? This cannot be undone.", PopupText(game, Config + "/UIPopup(Clone)"));
		// The settings panel, counted as a popup, goes with the main menu: nothing calls into the menu torn down.
		var errors = new StringWriter();
		TextWriter stderr = System.Console.Error;
		System.Console.SetError(errors);
		try
		{
			Submit(game, Config + "/UIPopup(Clone)");
			game.Reach(() => Application.loadedLevelName == "Init", "Init");
		}
		finally
		{
			System.Console.SetError(stderr);
		}
		Assert.DoesNotContain("Exception", errors.ToString());
		game.ToLoginPanel();
		Assert.False(game.server.accounts.ContainsKey(gsn));
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "CreateUser", "CreateUser");
		game.host.Wait(1f);
		Type(game, "CreateUser/PasswordPopup/NameInput", "Newbie");
		Type(game, "CreateUser/PasswordPopup/PasswordInput", "pass1234");
		game.Tap("CreateUser/PasswordPopup/ConfirmBtn");
		game.Reach(() => Application.loadedLevelName == "RecommendUserScene", "the referrer entry");
		GameServer.Account newbie = game.server.FindByName("Newbie");
		int crystal = newbie.crystal;

		// An empty name is refused on the spot; a name nobody has by the server.
		game.Tap("RecommendUser/ConfirmBtn");
		game.host.Wait(1f);
		Assert.Equal("No player has that name.", PopupText(game));
		Submit(game);
		Assert.DoesNotContain(game.server.received, r => r.Key == "recommenduser");
		Type(game, "RecommendUser/NameInput", "Nobody");
		game.Tap("RecommendUser/ConfirmBtn");
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "the error");
		Submit(game);
		Assert.Equal(0, newbie.recommender);

		Type(game, "RecommendUser/NameInput", "Mentor");
		game.Tap("RecommendUser/ConfirmBtn");
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "the confirmation");
		Assert.Equal("Mentor has been registered as your referrer.", PopupText(game));
		Submit(game);
		game.Reach(() => Application.loadedLevelName == "Intro", "the intro");
		Assert.Equal(referrer.gsn, newbie.recommender);

		// The reward waits in the gift box, from the referrer, and is credited when taken there.
		Assert.Equal(crystal, newbie.crystal);
		game.ToMainMenu();
		game.Tap("UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/GiftBox");
		game.Reach(() => LoggedIn.Live("GiftBox/List/Grid/GiftBoxGridItem(Clone)/getGiftBtn"), "the referral gift");
		Assert.Equal(("Mentor", 2, 20), newbie.gifts.Select(g => (g.from, g.type, g.value)).Single());
		game.Tap("GiftBox/List/Grid/GiftBoxGridItem(Clone)/getGiftBtn");
		game.Reach(() => UserDB.instance.crystal == crystal + 20, "the crystals credited");
		Assert.Equal(crystal + 20, newbie.crystal);
	}

	[Fact]
	public void SuccessionMovesAnAccountToASecondDeviceAndFinishesItsIntro()
	{
		// The first device makes an account and stops at the intro; a second, empty device takes it over.
		using var game = new LoggedIn("Oldie", intro: false);
		GameServer.Account old = game.account;
		string first = old.deviceId;
		game.NewDevice();
		game.Tap("Init/Login/SuccessionButton");
		game.Reach(() => LoggedIn.Live(SuccessionPopup + "/OkBtn"), "the succession popup");

		// A wrong password is refused by the server and nothing moves.
		Type(game, SuccessionPopup + "/idInput", "Oldie");
		Type(game, SuccessionPopup + "/passwordInput", "secret2");
		game.Tap(SuccessionPopup + "/OkBtn");
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "the error");
		Submit(game);
		Assert.Equal(first, old.deviceId);

		Type(game, SuccessionPopup + "/passwordInput", "pass1234");
		game.Tap(SuccessionPopup + "/OkBtn");
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "the confirmation");
		Assert.Equal("The account has been transferred.", PopupText(game));
		Submit(game);
		Assert.NotEqual(first, old.deviceId);
		Assert.Single(game.server.accounts);

		// The prefs were wiped: consent again, then the login reaches the moved account, whose tutorial is at the intro.
		game.ToLoginPanel();
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "Intro", "the intro");
		game.Reach(() => Application.loadedLevelName == "SelectCharacter" && LoggedIn.Live("UI Root (2D)/Camera/Anchor/Panel/Character3"), "SelectCharacter");
		Assert.Equal(2, old.tutorial);
		game.host.Wait(1f);
		game.Tap("UI Root (2D)/Camera/Anchor/Panel/Character3", "UI Root (2D)/Camera/Anchor/Panel/ConfirmBtn");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
		Assert.Equal(old.gsn, UserDB.instance.gsn);
		Assert.Equal("Oldie", UserDB.instance.nick);
		Assert.Equal(3, old.tutorial);
		Assert.Equal(old.characters.Last().srl, old.slots[0][0]);
	}

	/// <summary>The banner image shown, once one is.</summary>
	static Texture2D Banner()
	{
		return LoggedIn.Live("EventNotice/Banner") ? Host.Find("EventNotice/Banner").GetComponent<UITexture>().mainTexture as Texture2D : null;
	}

	[Fact]
	public void EventNoticesShowFetchedBannersAndHideTheOnesDismissedToday()
	{
		using var game = new LoggedIn();
		game.server.notices = new System.Collections.Generic.List<GameServer.Notice>
		{
			new GameServer.Notice { srl = 1, name = "Summer", image = "summer_event.png", text = "The summer event has begun.", priority = 1 },
			new GameServer.Notice { srl = 2, name = "Other game", image = "other_game.png", webUrl = "market://details?id=other.game", priority = 2, type = 2, tgameId = 7 },
		};
		Relaunch(game);
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "EventNotice" && Banner() != null, "the first banner");
		Assert.Equal(16, Banner().width);
		Assert.Equal("The summer event has begun.", Host.Find("EventNotice/Text/Label").GetComponent<UILabel>().text);
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "event_2.png")));

		// "Don't show today" on the first, then the second (a cross promotion): its click is counted.
		game.Tap("EventNotice/noMoreCheckBox", "EventNotice/CloseBtn");
		Assert.False(LoggedIn.Live("EventNotice/Text"));
		game.Tap("EventNotice/Banner");
		game.Reach(() => game.account.promotionClicks.Count == 1 && Application.lastOpenedURL != null, "the banner click");
		Assert.Equal(7, game.account.promotionClicks[0]);
		Assert.Equal("market://details?id=other.game", Application.lastOpenedURL);
		game.Tap("EventNotice/CloseBtn");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");

		// The next start shows only the banner not dismissed today.
		Restart(game);
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "EventNotice" && Banner() != null, "the notices");
		Assert.Equal(8, Banner().width);
		game.Tap("EventNotice/CloseBtn");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
	}
}
