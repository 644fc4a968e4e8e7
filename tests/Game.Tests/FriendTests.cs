using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Friends, from the main menu's friend button (Friend scene): requests sent by name and from the
/// recommended players, requests received from other accounts of the server, accepted or turned away.
/// </summary>
public class FriendTests
{
	const string Popup = "UI Root (2D)/Camera/UIPopup(Clone)";
	const string FriendButton = "\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/Friend\"";

	static void Submit(LoggedIn game)
	{
		game.Reach(() => LoggedIn.Live(Popup + "/submitButton"), "a popup");
		// The popup wires its buttons in Start.
		game.host.Wait(0.5f);
		GameObject button = Player.Host.Find(Popup + "/submitButton");
		game.Tap(Popup + "/submitButton");
		game.Reach(() => button == null || !button.activeInHierarchy, "the popup closed");
	}

	/// <summary>Another account of the server, with a hero leading its first team.</summary>
	static GameServer.Account Other(LoggedIn game, string name)
	{
		lock (game.server.sync)
		{
			GameServer.Account a = game.server.NewAccount(name, name + "-device");
			a.slots[0][0] = a.AddCharacter(102).srl;
			return a;
		}
	}

	[Fact]
	public void RequestByNameAndAcceptAReceivedRequest()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account bob = Other(game, "Bob");
		GameServer.Account carol = Other(game, "Carol"), dave = Other(game, "Dave");
		lock (game.server.sync)
		{
			carol.friends[game.account.gsn] = 0;
			dave.friends[game.account.gsn] = 0;
		}

		game.Tap(FriendButton);
		game.Reach(() => Application.loadedLevelName == "Friend" && game.server.received.Any(r => r.Key == "getRecommendEventInfo"), "the friend scene");
		game.host.Wait(1f);
		game.Tap("@FriendScene/Tabs/TabBtn3");
		game.host.Wait(1f);

		// An unknown name is found by no one: no request goes out.
		game.host.Run("type @FriendScene/MakeFriend/AddFriend/NameInput Nobody");
		game.Tap("@FriendScene/MakeFriend/AddFriend/AddBtn");
		game.host.Wait(1f);
		Assert.Contains(game.server.received, r => r.Key == "findFriend");
		Assert.DoesNotContain(game.server.received, r => r.Key == "friendRequest");

		// Bob is found and asked: the request waits on Bob's side until he answers.
		game.host.Run("type @FriendScene/MakeFriend/AddFriend/NameInput Bob");
		game.Tap("@FriendScene/MakeFriend/AddFriend/AddBtn");
		Submit(game);
		Submit(game);
		Assert.Equal(0, game.account.friends[bob.gsn]);
		Assert.False(bob.friends.ContainsKey(game.account.gsn));

		// Carol's and Dave's requests are on the list; accepting the second makes the two friends both ways.
		const string Row = "@FriendScene/MakeFriend/Requests/Grid/FriendRequestGridItem(Clone)";
		Assert.Contains(Row + "/uiName: Carol", game.host.Show());
		Assert.Contains(Row + "#1/uiName: Dave", game.host.Show());
		game.Tap(Row + "#1/AcceptBtn");
		game.Reach(() => UserDB.instance.friendList.ContainsKey(dave.gsn), "Dave a friend");
		Assert.Equal(2, dave.friends[game.account.gsn]);
		Assert.Equal(2, game.account.friends[dave.gsn]);
		Assert.Equal(0, carol.friends[game.account.gsn]);
	}

	/// <summary>
	/// Invitations: the invite code goes out through the SNS stand-in; a code or name that is nobody's is
	/// refused, and the inviter's code names the referrer.
	/// </summary>
	[Fact]
	public void InviteBySnsThenNameTheReferrerByCode()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account bob = Other(game, "Bob");
		game.Tap(FriendButton);
		game.Reach(() => Application.loadedLevelName == "Friend" && game.server.received.Any(r => r.Key == "getRecommendEventInfo"), "the friend scene");
		game.host.Wait(1f);
		game.Tap("@FriendScene/Tabs/TabBtn4", "@FriendScene/Recommend/Invite/InviteBtn");
		game.Reach(() => LoggedIn.Live("@FriendScene/Recommend/InvitePopup/Grid/LINE"), "the invite popup");
		var shared = new System.IO.StringWriter();
		System.IO.TextWriter stdout = System.Console.Out;
		System.Console.SetOut(shared);
		try
		{
			game.Tap("@FriendScene/Recommend/InvitePopup/Grid/LINE");
		}
		finally
		{
			System.Console.SetOut(stdout);
		}
		Assert.Contains("[Share LINE]", shared.ToString());
		Assert.Contains(game.account.gsn.ToString("X"), shared.ToString());

		game.Tap("@FriendScene/Recommend/EventOff/RecommendBtn");
		game.host.Run("type @FriendScene/Recommend/RecommendPopup/NameInput Nobody");
		game.Tap("@FriendScene/Recommend/RecommendPopup/ConfirmBtn");
		Submit(game);
		Assert.Equal(0, game.account.recommender);
		game.Tap("@FriendScene/Recommend/EventOff/RecommendBtn");
		game.host.Run("type @FriendScene/Recommend/RecommendPopup/NameInput " + bob.gsn.ToString("X"));
		game.Tap("@FriendScene/Recommend/RecommendPopup/ConfirmBtn");
		Submit(game);
		Assert.Equal(bob.gsn, game.account.recommender);
		// A referrer is named once: the button no longer takes a tap, and a hand-made second one is refused unpaid.
		Assert.DoesNotContain("tap @FriendScene/Recommend/EventOff/RecommendBtn", game.host.Show());
		Assert.Throws<System.ArgumentException>(() => game.Tap("@FriendScene/Recommend/EventOff/RecommendBtn"));
		Assert.False(LoggedIn.Live("@FriendScene/Recommend/RecommendPopup/ConfirmBtn"));
		int crystal = game.account.crystal;
		using System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
		var second = new System.Net.Http.FormUrlEncodedContent(new System.Collections.Generic.Dictionary<string, string> { { "gsn", game.account.gsn.ToString() }, { "name", Other(game, "Carol").name } });
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrAlreadyReceived, http.PostAsync(game.server.url + "recommenduser", second).Result.Content.ReadAsStringAsync().Result);
		Assert.Equal((bob.gsn, crystal), (game.account.recommender, game.account.crystal));
	}

	[Fact]
	public void RequestFromTheRecommendedAndTurnAwayARequest()
	{
		using var game = new LoggedIn("Alice");
		GameServer.Account bob = Other(game, "Bob");
		GameServer.Account dave = Other(game, "Dave");
		lock (game.server.sync)
		{
			dave.friends[game.account.gsn] = 0;
		}

		game.Tap(FriendButton);
		game.Reach(() => Application.loadedLevelName == "Friend" && game.server.received.Any(r => r.Key == "getRecommendEventInfo"), "the friend scene");
		game.host.Wait(1f);
		game.Tap("@FriendScene/Tabs/TabBtn3");
		game.host.Wait(1f);

		// Only Bob is recommended: Dave has already asked.
		Assert.Equal("Bob", Assert.Single(Object.FindObjectsOfType<RecommendFriendItem>()).uiName.text);
		game.Tap("@FriendScene/MakeFriend/Recommend/Grid/RecommendFriendItem(Clone)/RequestBtn");
		Submit(game);
		Assert.Equal(0, game.account.friends[bob.gsn]);

		// Dave's request is turned away: gone from both sides.
		Assert.Single(Object.FindObjectsOfType<FriendRequestGridItem>());
		game.Tap("@FriendScene/MakeFriend/Requests/Grid/FriendRequestGridItem(Clone)/RejectBtn");
		game.Reach(() => Object.FindObjectsOfType<FriendRequestGridItem>().Length == 0, "Dave's request dropped");
		Assert.False(dave.friends.ContainsKey(game.account.gsn));
		Assert.False(game.account.friends.ContainsKey(dave.gsn));
	}
}
