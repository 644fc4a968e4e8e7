using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, in-process: the engine stand-in, the player's scene table and the server stand-in on a
/// free loopback port, with a fresh persistentDataPath (one device a data folder).
/// </summary>
public class StartTests
{
	static bool Live(string path)
	{
		try
		{
			return Host.Find(path).activeInHierarchy;
		}
		catch (ArgumentException)
		{
			return false;
		}
	}

	static void Reach(Host host, Func<bool> condition, string what)
	{
		Assert.True(host.WaitFor(condition, 120f), "did not reach " + what + "\n" + host.Show());
	}

	/// <summary>
	/// A fresh device's first steps: consent (both boxes ticked, then OK) and the login, which finds no account for
	/// the device and opens CreateUser; returns its name popup (with a password when the balance setting shows one).
	/// </summary>
	static string ToCreateUser(Host host)
	{
		Reach(host, () => Live("Init/AgreeProvision/Ok"), "the consent panel");
		host.Run("tap Init/AgreeProvision/CheckPersonalInfo");
		host.Run("tap Init/AgreeProvision/CheckUseAgreement");
		host.Run("tap Init/AgreeProvision/Ok");
		Reach(host, () => Live("Init/Login/LoginButton"), "the login panel");
		host.Run("tap Init/Login/LoginButton");
		Reach(host, () => Application.loadedLevelName == "CreateUser", "CreateUser");
		host.Wait(1f);
		return Live("CreateUser/PasswordPopup/NameInput") ? "CreateUser/PasswordPopup" : "CreateUser/Popup";
	}

	/// <summary>The name (and password pass1234 where asked) typed into the popup and confirmed.</summary>
	static void Confirm(Host host, string popup, string name)
	{
		host.Run("type " + popup + "/NameInput " + name);
		if (popup.EndsWith("PasswordPopup"))
		{
			host.Run("type " + popup + "/PasswordInput pass1234");
		}
		host.Run("tap " + popup + "/ConfirmBtn");
	}

	[Fact]
	public void NewAccountReachesTheMainMenuAndTheNextStartLogsStraightIn()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		Engine.Reset();
		Host host = new Host(data, null, 0);
		GameServer.GameServer server = host.server;

		// The consent panel's links open the privacy policy and the terms.
		Reach(host, () => Live("Init/AgreeProvision/Ok"), "the consent panel");
		host.Run("tap Init/AgreeProvision/PersonalInfoLabel");
		host.Run("tap Init/AgreeProvision/UseAgreementLabel");
		Assert.Equal(new[] { "join_law", "privacy" }.Select(GameDB.instance.GetBalanceSettingStrValue), UnityEngine.Object.FindObjectsOfType<WebViewPopup>().Select(p => p.webviewUrl).OrderBy(u => u));
		host.Run("tap \"UI Root (2D)/Camera/WebViewPopup(Clone)/CloseBtn\"");
		host.Run("tap \"UI Root (2D)/Camera/WebViewPopup(Clone)/CloseBtn\"");
		Reach(host, () => UnityEngine.Object.FindObjectsOfType<WebViewPopup>().Length == 0, "the pages closed");

		// Consent, then the login with this device: the server has not seen it, so a new account is made.
		string popup = ToCreateUser(host);

		// An empty name is refused on the spot; a name makes the account.
		host.Run("type " + popup + "/NameInput \"\"");
		host.Run("tap " + popup + "/ConfirmBtn");
		host.Wait(1f);
		Assert.DoesNotContain(server.received, r => r.Key == "createUserDeviceId");
		Confirm(host, popup, "Hero");
		Reach(host, () => Application.loadedLevelName == "Intro" || Application.loadedLevelName == "RecommendUserScene", "the intro");
		if (Application.loadedLevelName == "RecommendUserScene")
		{
			host.Run("tap RecommendUser/CancelBtn");
			Reach(host, () => Application.loadedLevelName == "Intro", "the intro");
		}
		host.Run("tap Intro/SkipBtn");

		// The starter choice, then the login and the main menu.
		Reach(host, () => Application.loadedLevelName == "SelectCharacter" && Live("UI Root (2D)/Camera/Anchor/Panel/Character1"), "SelectCharacter");
		host.Wait(1f);
		host.Run("tap \"UI Root (2D)/Camera/Anchor/Panel/Character1\"");
		host.Run("tap \"UI Root (2D)/Camera/Anchor/Panel/ConfirmBtn\"");
		Reach(host, () => Application.loadedLevelName == "MainMenu", "MainMenu");
		host.Wait(2f);

		GameServer.Account account = server.accounts.Values.Single();
		Assert.Equal("Hero", account.name);
		Assert.Equal(3, account.tutorial);
		Assert.Equal(account.characters.Last().srl, account.slots[0][0]);
		Assert.Equal(account.gsn, UserDB.instance.gsn);
		Assert.Equal("Hero", UserDB.instance.nick);
		Assert.Equal(account.crystal, UserDB.instance.crystal);
		Assert.Equal(account.silver, UserDB.instance.silver);
		Assert.Contains("Hero", host.Show());
		// The back key asks whether to quit; No goes on.
		host.Run("key Escape");
		Reach(host, () => host.Show().Contains("Quit the game?"), "the quit question");
		host.Run("tap \"UI Root (2D)/Camera/UIPopup(Clone)/cancelButton\"");
		Reach(host, () => !Live("UI Root (2D)/Camera/UIPopup(Clone)"), "the question closed");
		Assert.False(Engine.QuitRequested);
		Assert.Contains(server.received, r => r.Key == "loginByDeviceId");

		// The second start on the same device and data folder logs straight into the main menu.
		Engine.Reset();
		server.received.Clear();
		// (CreateUser wiped the saved consent with the other settings, so it is asked once more.)
		host = new Host(data, host.serverUrl);
		Reach(host, () => Live("Init/Login/LoginButton") || Live("Init/AgreeProvision/Ok"), "the login panel");
		if (Live("Init/AgreeProvision/Ok"))
		{
			host.Run("tap Init/AgreeProvision/CheckPersonalInfo");
			host.Run("tap Init/AgreeProvision/CheckUseAgreement");
			host.Run("tap Init/AgreeProvision/Ok");
			Reach(host, () => Live("Init/Login/LoginButton"), "the login panel");
		}
		host.Run("tap Init/Login/LoginButton");
		Reach(host, () => Application.loadedLevelName == "MainMenu", "MainMenu");
		Assert.DoesNotContain(server.received, r => r.Key == "createUserDeviceId" || r.Key == "selectCreateCharacter");
		Assert.Equal(account.gsn, UserDB.instance.gsn);

		// A second, empty data folder on the same server is another device: its login makes a second account.
		string other = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		Engine.Reset();
		host = new Host(other, host.serverUrl);
		popup = ToCreateUser(host);
		Confirm(host, popup, "Second");
		Reach(host, () => server.accounts.Count == 2, "the second account");
		Assert.NotEqual(account.deviceId, server.FindByName("Second").deviceId);

		Engine.Reset();
		server.Stop();
		Directory.Delete(data, true);
		Directory.Delete(other, true);
	}

	/// <summary>A name holding a word of the Curses table (in any case) is refused at account creation: no account is asked for.</summary>
	[Fact]
	public void ANameHoldingAProhibitedWordIsRefused()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
		Engine.Reset();
		Host host = new Host(data, null, 0);
		string popup = ToCreateUser(host);
		Confirm(host, popup, "BadShit");
		Reach(host, () => host.Show().Contains("The name contains a prohibited word."), "the refusal");
		Assert.DoesNotContain(host.server.received, r => r.Key == "createUserDeviceId");
		Assert.Equal("CreateUser", Application.loadedLevelName);

		Engine.Reset();
		host.server.Stop();
		Directory.Delete(data, true);
	}
}
