using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Where the jobs' tests begin: the start walked as a user does (consent, login, a new account, the intro, the
/// starter choice) up to the main menu, with the server stand-in on a free loopback port and a fresh data folder.
/// </summary>
public sealed class LoggedIn : IDisposable
{
	public readonly Host host;
	public readonly GameServer.GameServer server;
	public readonly GameServer.Account account;
	readonly string data;
	public const string TapLock = "UI Root (2D)/Camera/TapLockObject(Clone)", Popup = "UI Root (2D)/Camera/UIPopup(Clone)";

	public LoggedIn(string name = "Hero", bool skipTutorial = true)
	{
		data = Path.Combine(Path.GetTempPath(), "job-" + Guid.NewGuid().ToString("N"));
		Engine.Reset();
		host = new Host(data, null, 0);
		server = host.server;
		Reach(() => Live("Init/AgreeProvision/Ok"), "the consent panel");
		Tap("Init/AgreeProvision/CheckPersonalInfo", "Init/AgreeProvision/CheckUseAgreement", "Init/AgreeProvision/Ok");
		Reach(() => Live("Init/Login/LoginButton"), "the login panel");
		Tap("Init/Login/LoginButton");
		Reach(() => Application.loadedLevelName == "CreateUser", "CreateUser");
		host.Wait(1f);
		string popup = Live("CreateUser/PasswordPopup/NameInput") ? "CreateUser/PasswordPopup" : "CreateUser/Popup";
		host.Run("type " + popup + "/NameInput " + name);
		if (popup.EndsWith("PasswordPopup"))
		{
			host.Run("type " + popup + "/PasswordInput pass1234");
		}
		Tap(popup + "/ConfirmBtn");
		Reach(() => Application.loadedLevelName == "Intro" || Application.loadedLevelName == "RecommendUserScene", "the intro");
		if (Application.loadedLevelName == "RecommendUserScene")
		{
			Tap("RecommendUser/CancelBtn");
			Reach(() => Application.loadedLevelName == "Intro", "the intro");
		}
		Tap("Intro/SkipBtn");
		Reach(() => Application.loadedLevelName == "SelectCharacter" && Live("UI Root (2D)/Camera/Anchor/Panel/Character2"), "SelectCharacter");
		host.Wait(1f);
		Tap("\"UI Root (2D)/Camera/Anchor/Panel/Character2\"", "\"UI Root (2D)/Camera/Anchor/Panel/ConfirmBtn\"");
		Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
		host.Wait(2f);
		account = server.accounts[UserDB.instance.gsn];
		if (skipTutorial)
		{
			// A new account meets the tutorial here: skipped as a user does, a tap on the locked screen, then OK.
			Reach(() => Live(TapLock), "the tutorial");
			Tap(TapLock);
			Reach(() => Live(Popup + "/submitButton"), "the skip popup");
			host.Wait(0.5f);
			// The popup wires its buttons in Start, a frame after it shows.
			host.Wait(0.5f);
			Tap(Popup + "/submitButton");
			Reach(() => !FETutorial.inst.IsPlaying(), "the tutorial's end");
			host.Wait(1f);
		}
	}

	/// <summary>Whether the object at the path is live in the scene.</summary>
	public static bool Live(string path)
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

	/// <summary>Runs frames until the condition holds (a minute of game time at most), else fails with the screen.</summary>
	public void Reach(Func<bool> condition, string what)
	{
		Assert.True(host.WaitFor(condition, 60f), "did not reach " + what + "\n" + host.Show());
	}

	/// <summary>Taps each path in turn, as the player's tap command does.</summary>
	public void Tap(params string[] paths)
	{
		foreach (string path in paths)
		{
			host.Run("tap " + path);
		}
	}

	public void Dispose()
	{
		Engine.Reset();
		server.Stop();
		try
		{
			Directory.Delete(data, true);
		}
		catch (IOException)
		{
		}
	}
}
