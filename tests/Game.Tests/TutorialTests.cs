using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The main-menu tutorial of a new account (FETutorial over the TutorialTable rows), saved step by step, and its skip.</summary>
public class TutorialTests
{
	const string Secretary = "UI Root (2D)/Camera/Secretary(Clone)/content";

	/// <summary>A tap on the locked screen (the finger pressed and lifted), which a Click chapter waits for.</summary>
	static void TapScreen(LoggedIn game)
	{
		game.Tap(LoggedIn.TapLock);
		game.host.Wait(0.5f);
	}

	/// <summary>Away to the gift box and home again: the main menu starts anew.</summary>
	static void BackToMainMenu(LoggedIn game)
	{
		const string Nav = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/";
		game.Tap(Nav + "GiftBox\"");
		game.Reach(() => Application.loadedLevelName == "GiftBox" && LoggedIn.Live(Nav.Trim('"') + "Home"), "the gift box");
		game.Tap(Nav + "Home\"");
	}

	static string Says()
	{
		return Host.Find(Secretary).GetComponent<UILabel>().text;
	}

	static int[] SavedSteps(LoggedIn game)
	{
		return game.server.received.Where(p => p.Key.EndsWith("setTutorial")).Select(p => int.Parse(p.Value["tutorial"])).ToArray();
	}

	[Fact]
	public void NewAccountWalksTheTutorialAndEachStepIsSaved()
	{
		using var game = new LoggedIn(finishTutorial: false);
		Assert.Equal(3, game.account.tutorial);
		game.Reach(() => FETutorial.inst.IsPlaying(3) && LoggedIn.Live(Secretary), "tutorial 3");
		Assert.StartsWith("Welcome, commander!", Says());

		// The first chapter waits for a tap; the locked screen takes it, and the tap that moves it on offers no skip.
		game.Tap(LoggedIn.TapLock);
		// The second chapter waits for the top menu to slide open.
		game.Reach(() => Says().StartsWith("Open the top menu"), "the second chapter");
		game.host.Wait(1f);
		Assert.False(LoggedIn.Live(LoggedIn.Popup));
		Assert.Equal(3, game.account.tutorial);
		game.Tap("UI Root (2D)/Camera/TopSlide/MenuBtn");

		// Step 3 ends: saved as 4, and its last chapter reloads the main menu, where step 4 begins.
		game.Reach(() => game.account.tutorial == 4, "step 4 saved");
		game.Reach(() => Application.loadedLevelName == "MainMenu" && FETutorial.inst.IsPlaying(4) && LoggedIn.Live(Secretary) && Says().StartsWith("Your team"), "tutorial 4");
		TapScreen(game);
		game.Reach(() => Says().StartsWith("That is all"), "the last chapter");
		TapScreen(game);
		game.Reach(() => game.account.tutorial == 5, "step 5 saved");
		Assert.False(FETutorial.inst.IsPlaying());
		Assert.Equal(new[] { 4, 5 }, SavedSteps(game).SkipWhile(s => s < 4).ToArray());

		// Past the last step the main menu starts no tutorial.
		BackToMainMenu(game);
		game.Reach(() => Application.loadedLevelName == "MainMenu" && GameObject.Find("MainMenu") != null, "the main menu again");
		game.host.Wait(2f);
		Assert.False(FETutorial.IsActive());
		Assert.Equal(5, UserDB.instance.GetCurrentTutorialID());
	}

	/// <summary>
	/// A chapter that points at a control (its row's lockhole columns hold the top menu button's rect and the screen
	/// stays locked): a tap on the locked screen beside it offers the skip, and Yes saves step 3's skip step, not its next.
	/// </summary>
	[Fact]
	public void ATapBesideThePointedControlOffersTheSkipThatSavesTheRowsSkipStep()
	{
		using var game = new LoggedIn(finishTutorial: false);
		game.Reach(() => FETutorial.inst.IsPlaying(3) && LoggedIn.Live(Secretary), "tutorial 3");
		game.Tap(LoggedIn.TapLock);
		game.Reach(() => Says().StartsWith("Open the top menu"), "the chapter pointing at the top menu's button");
		game.host.Wait(1f);
		Assert.False(LoggedIn.Live(LoggedIn.Popup));

		game.Tap(LoggedIn.TapLock);
		game.Reach(() => LoggedIn.Live(LoggedIn.Popup + "/submitButton"), "the skip popup");
		game.host.Wait(1f);
		Assert.Equal("Skip the tutorial?", Host.Find(LoggedIn.Popup + "/_messageBox/content").GetComponent<UILabel>().text);
		game.Tap(LoggedIn.Popup + "/submitButton");
		game.Reach(() => game.account.tutorial == 5, "the skip step saved");
		Assert.Equal(new[] { 5 }, SavedSteps(game).SkipWhile(s => s < 3).ToArray());
		Assert.False(FETutorial.inst.IsPlaying());
	}

	[Fact]
	public void ConditionalTutorialRunsOnceItsConditionHoldsAndSavesItsBit()
	{
		using var game = new LoggedIn();

		// Nine archer stones are one short of a summon: the soul stone tutorial (100003) does not start.
		game.account.soulstones[102] = 9;
		UserDB.instance.UpdateSoulStoneInfo(102, 9);
		BackToMainMenu(game);
		game.Reach(() => Application.loadedLevelName == "MainMenu" && GameObject.Find("MainMenu") != null, "the main menu");
		game.host.Wait(2f);
		Assert.False(ConditionalTutorialController.inst.IsPlaying());

		// Ten: it starts at the main menu, and its last chapter saves bit 4 (100003 - 100000 = 3, 2^(3-1)).
		game.account.soulstones[102] = 10;
		UserDB.instance.UpdateSoulStoneInfo(102, 10);
		BackToMainMenu(game);
		game.Reach(() => ConditionalTutorialController.IsActive() && ConditionalTutorialController.inst.IsPlaying(100003) && LoggedIn.Live(Secretary), "the soul stone tutorial");
		Assert.StartsWith("You have enough soul stones", Says());
		// Its screen is not locked: a tap on what it shows (the top menu's button) moves it on.
		game.Tap("\"UI Root (2D)/Camera/TopSlide/MenuBtn\"");
		game.Reach(() => game.account.tutorialBitFlag == 4, "bit 4 saved");
		Assert.Equal("4", game.server.received.Last(p => p.Key.EndsWith("addTutorialBitFlag")).Value["tutorial_bit_flag"]);
		Assert.Equal(5, game.account.tutorial);

		// Its bit set, it does not come back.
		BackToMainMenu(game);
		game.Reach(() => Application.loadedLevelName == "MainMenu" && GameObject.Find("MainMenu") != null, "the main menu again");
		game.host.Wait(2f);
		Assert.False(ConditionalTutorialController.inst.IsPlaying());
	}
}
