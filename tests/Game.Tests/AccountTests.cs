using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The account's jobs: settings, the password, withdrawal, moving the account to this device, the
/// referrer, the intro and starter choice for an unfinished tutorial, and the event notices.
/// </summary>
public class AccountTests
{
	const string Config = "UI Root (2D)/Camera/Config(Clone)";
	const string PasswordPopup = "UI Root (2D)/Camera/AccountPasswordPopupUI(Clone)";

	static void Tap(LoggedIn game, string path)
	{
		game.Tap("\"" + path + "\"");
	}

	[Fact]
	public void SettingsAreSavedAndPushChangesReachTheServer()
	{
		using var game = new LoggedIn();
		Tap(game, "UI Root (2D)/Camera/TopSlide/Menu/SETTING");
		game.Reach(() => LoggedIn.Live(Config + "/CloseBtn"), "the settings");
		Tap(game, Config + "/checkMusicEnable");
		Tap(game, Config + "/checkPush");
		Tap(game, Config + "/Control/controlTypeB");
		Tap(game, Config + "/CloseBtn");
		game.Reach(() => game.server.received.Any(r => r.Key == "setReceivePush"), "setReceivePush");
		game.host.Wait(1f);

		Assert.Equal(0, PlayerPrefsWrapper.GetInt(global::Config.Config_musicEnable.ToString(), 1));
		Assert.Equal((int)CharacterContolType.Type1_Control, PlayerPrefsWrapper.GetInt(global::Config.Config_characterControlType.ToString(), -1));
		Assert.Equal(UserDB.instance.GetOnlinePushValue(), game.account.receivePush);
		Assert.Equal(0, game.account.receivePush & 1);
	}
}
