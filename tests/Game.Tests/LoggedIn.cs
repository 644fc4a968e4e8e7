using System;
using System.Collections.Generic;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Where the tests begin: the start walked as a user does (consent, login, a new account, the intro, the
/// starter choice, the main menu's tutorial) up to the main menu, with the server stand-in on a free loopback port and a fresh data folder
/// (one device; NewDevice starts another on the same server, NewAccount makes an account there).
/// </summary>
public sealed class LoggedIn : IDisposable
{
	public readonly Host host;
	public readonly GameServer.GameServer server;
	public readonly GameServer.Account account;
	readonly List<string> data = new List<string>();
	public const string TapLock = "UI Root (2D)/Camera/TapLockObject(Clone)", Popup = "UI Root (2D)/Camera/UIPopup(Clone)";

	/// <summary>A new account made on a fresh device (see NewAccount).</summary>
	public LoggedIn(string name = "Hero", bool finishTutorial = true, bool intro = true)
	{
		host = new Host(Folder(), null, 0);
		server = host.server;
		account = NewAccount(name, finishTutorial, intro);
	}

	/// <summary>
	/// A new account made from the login panel of this device: name (password pass1234), the intro and the starter
	/// choice up to the main menu, through the tutorial unless asked; intro false stops at the intro.
	/// </summary>
	public GameServer.Account NewAccount(string name, bool finishTutorial = true, bool intro = true)
	{
		ToLoginPanel();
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
		return intro ? ToMainMenu(finishTutorial) : server.FindByName(name);
	}

	/// <summary>From the intro of a new account: the starter choice, the main menu, through the tutorial unless asked.</summary>
	public GameServer.Account ToMainMenu(bool finishTutorial = true)
	{
		Tap("Intro/SkipBtn");
		Reach(() => Application.loadedLevelName == "SelectCharacter" && Live("UI Root (2D)/Camera/Anchor/Panel/Character2"), "SelectCharacter");
		host.Wait(1f);
		Tap("\"UI Root (2D)/Camera/Anchor/Panel/Character2\"", "\"UI Root (2D)/Camera/Anchor/Panel/ConfirmBtn\"");
		Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
		host.Wait(2f);
		if (finishTutorial)
		{
			// A new account meets the tutorial here, walked as a user does: a tap on the locked screen, the top menu's
			// button (step 4 reloads the main menu), then two taps.
			Reach(() => Live(TapLock), "the tutorial");
			Tap(TapLock);
			host.Wait(1f);
			Tap("\"UI Root (2D)/Camera/TopSlide/MenuBtn\"");
			Reach(() => FETutorial.IsActiveAndPlaying(4) && Live(TapLock), "tutorial 4");
			host.Wait(0.5f);
			Tap(TapLock);
			host.Wait(0.5f);
			Tap(TapLock);
			Reach(() => !FETutorial.inst.IsPlaying(), "the tutorial's end");
			host.Wait(1f);
		}
		return server.accounts[UserDB.instance.gsn];
	}

	/// <summary>A fresh data folder (one device), the engine reset for a start on it.</summary>
	string Folder()
	{
		data.Add(Path.Combine(Path.GetTempPath(), "device-" + Guid.NewGuid().ToString("N")));
		Engine.Reset();
		return data[data.Count - 1];
	}

	/// <summary>Another device: the game started on an empty data folder of its own with this server, at the login panel.</summary>
	public void NewDevice()
	{
		new Host(Folder(), host.serverUrl);
		ToLoginPanel();
	}

	/// <summary>The login panel, through the consent panel when the prefs hold no consent.</summary>
	public void ToLoginPanel()
	{
		Reach(() => Live("Init/AgreeProvision/Ok") || Live("Init/Login/LoginButton"), "the login panel");
		if (Live("Init/AgreeProvision/Ok"))
		{
			Tap("Init/AgreeProvision/CheckPersonalInfo", "Init/AgreeProvision/CheckUseAgreement", "Init/AgreeProvision/Ok");
			Reach(() => Live("Init/Login/LoginButton"), "the login panel");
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

	/// <summary>Taps each path in turn, as the player's tap command does (a path show does not list fails, with the screen).</summary>
	public void Tap(params string[] paths)
	{
		foreach (string path in paths)
		{
			try
			{
				host.Run("tap " + path);
			}
			catch (ArgumentException e)
			{
				throw new ArgumentException(e.Message + "\n" + host.Show());
			}
		}
	}

	public void Dispose()
	{
		Engine.Reset();
		server.Stop();
		foreach (string d in data)
		{
			try
			{
				Directory.Delete(d, true);
			}
			catch (IOException)
			{
			}
		}
	}
}
