using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The main menu, in-process from a fresh account at the main menu: the hub, the free rewards,
/// the gift box, the daily quests, the coupons, the events and the maintenance notice.
/// </summary>
public class MenuTests
{
	const string Camera = "UI Root (2D)/Camera/";
	const string Nav = Camera + "AnchorBottom/NavigationMenu/MenuPanel/Grid/";
	const string Popup = Camera + "UIPopup(Clone)";

	static int Received(LoggedIn game, string target)
	{
		lock (game.server.sync)
		{
			return game.server.received.Count(r => r.Key == target);
		}
	}

	/// <summary>The text of the open message boxes.</summary>
	static string Messages()
	{
		return string.Join("\n", Object.FindObjectsOfType<UILabel>().Where(l => l.name == "content").Select(l => l.text));
	}

	[Fact]
	public void HubShowsTheAccountAndEveryButtonLeadsAwayAndHome()
	{
		using var game = new LoggedIn("Hub");
		Assert.Equal("Hub", Host.Find(Camera + "MyInfoPanel/InfoPanel/UserNameLabel").GetComponent<UILabel>().text);
		Assert.Equal("1", Host.Find(Camera + "MyInfoPanel/InfoPanel/Lv/LabelLv").GetComponent<UILabel>().text);
		// The summon stones beside the crystals; the badges: an empty team slot and two summons' crystals, no new book entry nor PvP AP;
		// the shop's sale and the free summon (ready on a new account) tagged.
		Assert.Equal("0", Host.Find(Camera + "TopInfo/Stone/LabelStone").GetComponent<UILabel>().text);
		game.host.Wait(1f);
		Assert.Equal(new[] { true, true, false, false }, new[] { "UnitMgr/Alarm", "RandomCharacter/Alarm", "UnitMgr/NewBook", "PvPWar/Alarm" }.Select(b => Host.Find(Nav + b).GetComponent<UISprite>().enabled));
		Assert.Equal(new[] { true, true }, new[] { "ItemShop/EventIcon", "RandomCharacter/EventIcon" }.Select(b => LoggedIn.Live(Nav + b)));

		game.Tap(Nav + "GiftBox");
		game.Reach(() => Application.loadedLevelName == "GiftBox", "the gift box");
		game.Tap(Nav + "Home");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu again");
		game.host.Wait(1f);

		// The screens without a way of their own lead home; the friends' back returns to the menu.
		foreach (string icon in new[] { "BossRaid", "UnitSelling", "SoulStone", "RandomCharacter", "Friend" })
		{
			game.Tap(Nav + icon);
			game.Reach(() => Application.loadedLevelName != "MainMenu" && LoggedIn.Live(Nav + (icon == "Friend" ? "Back" : "Home")), icon);
			game.host.Wait(1f);
			game.Tap(Nav + (icon == "Friend" ? "Back" : "Home"));
			game.Reach(() => Application.loadedLevelName == "MainMenu" && LoggedIn.Live(Nav + icon), "the main menu from " + icon);
		}

		// The links: the cafe from the menu, the support page and the homepage from the options.
		game.Reach(() => LoggedIn.Live(Camera + "TopSlide/Menu/SETTING"), "the top menu");
		game.Tap(Camera + "CafeBtn");
		Assert.Equal("http://community.example/cafe", Application.lastOpenedURL);
		string options = Camera + "Config(Clone)/";
		game.Tap(Camera + "TopSlide/Menu/SETTING");
		game.Reach(() => LoggedIn.Live(options + "CloseBtn"), "the options");
		game.host.Wait(1f);
		game.Tap(options + "CustomerCenterBtn");
		Assert.Equal(GameDB.instance.GetBalanceSettingStrValue("support_link"), Application.lastOpenedURL);
		game.Tap(options + "HomepageBtn");
		Assert.Equal(GameDB.instance.GetBalanceSettingStrValue("homepage"), Application.lastOpenedURL);

		// The payment law's page opens in a web page popup, which closes.
		game.Tap(options + "PaymentLawBtn");
		game.Reach(() => LoggedIn.Live(Camera + "WebViewPopup(Clone)"), "the payment law's page");
		Assert.Equal(GameDB.instance.GetBalanceSettingStrValue("japan_payment_law"), Object.FindObjectOfType<WebViewPopup>().webviewUrl);
		game.Tap(Camera + "WebViewPopup(Clone)/CloseBtn");

		// The music switched off, the second control type and 30 frames a second (45 at first) stay so, ticks and
		// all, when the options open again; the frame rate also after a restart.
		string[] rates = { "FrameRate/frameRate30", "FrameRate/frameRate45", "FrameRate/frameRate60" };
		float[] Ticks(params string[] boxes) => boxes.Select(b => Host.Find(options + b + "/checkSprite").GetComponent<UISprite>().alpha).ToArray();
		Assert.Equal(new[] { 0f, 1f, 0f }, Ticks(rates));
		game.Tap(options + "checkMusicEnable", options + "Control/controlTypeB", options + rates[0], options + "CloseBtn");
		game.Tap(Camera + "TopSlide/Menu/SETTING");
		game.Reach(() => LoggedIn.Live(options + "CloseBtn"), "the options again");
		game.host.Wait(1f);
		Assert.True(Host.Find(options + "Control/controlTypeB").GetComponent<UICheckbox>().isChecked);
		Assert.Equal(new[] { 0f, 1f, 0f, 1f, 1f, 0f, 0f }, Ticks(new[] { "checkMusicEnable", "checkSoundEnable", "Control/controlTypeA", "Control/controlTypeB" }.Concat(rates).ToArray()));
		Assert.Equal(CharacterContolType.Type1_Control, UserDB.instance.characterControlType);
		ShopTests.Restart(game);
		game.Tap(Camera + "TopSlide/Menu/SETTING");
		game.Reach(() => LoggedIn.Live(options + "CloseBtn"), "the options after a restart");
		game.host.Wait(1f);
		Assert.Equal(new[] { 1f, 0f, 0f }, Ticks(rates));
	}

	[Fact]
	public void FreeRewardsAreTakenOnceADayAndFullApIsRefused()
	{
		using var game = new LoggedIn();
		int crystal = game.account.crystal;
		string panel = Camera + "MainmenuRewardPenel(Clone)";
		game.Tap(Camera + "TopSlide/Menu/FREE_REWARD");
		game.Reach(() => LoggedIn.Live(panel + "/rcvAllBtn"), "the reward panel");
		game.host.Wait(1.5f);

		// A new account's AP is full: the free AP (first slot) is refused on the spot.
		game.Tap(panel + "/gridView/MainmenuRewardSlot(Clone)/rcvBtn");
		game.Reach(() => Messages().Contains("Your AP is already full."), "the full AP refused");
		Assert.Equal(0, Received(game, "gatherFreeAP"));

		// Receive all: the crystals and the VIP 0 ticket; the resurrection stones need VIP 1.
		game.Tap(panel + "/rcvAllBtn");
		game.Reach(() => UserDB.instance.crystal == crystal + 10 && UserDB.instance.rewardQuickbattleTicket == 1, "the rewards credited");
		Assert.Equal(crystal + 10, game.account.crystal);
		Assert.Equal(1, game.account.items[10000]);
		Assert.Equal(1, Received(game, "gatherVipReward"));

		// The same day again: the buttons are off, nothing is asked; the server refuses it too.
		game.host.Wait(1.5f);
		game.Tap(panel + "/rcvAllBtn");
		game.host.Wait(1f);
		Assert.Equal(1, Received(game, "gatherCrystal"));
		Assert.Equal(crystal + 10, game.account.crystal);
	}

	const string Gift = "GiftBox/List/Grid/GiftBoxGridItem(Clone)";

	[Fact]
	public void GiftBoxCreditsOneGiftThenAllTheRest()
	{
		using var game = new LoggedIn();
		int crystal = game.account.crystal, heroes = game.account.characters.Count;
		lock (game.server.sync)
		{
			game.account.AddGift(2, 30, 1, "Welcome", "GM");
			game.account.AddGift(4, 100, 2, "Potions", "GM");
			game.account.AddGift(6, 103, 1, "A hero", "GM");
		}
		game.Tap(Nav + "GiftBox");
		game.Reach(() => Object.FindObjectsOfType<GiftBoxGridItem>().Length == 3, "three gifts");

		Assert.Equal(2, Host.Find(Gift).GetComponent<GiftBoxGridItem>().giftType);
		game.Tap(Gift + "/getGiftBtn");
		game.Reach(() => UserDB.instance.crystal == crystal + 30, "the crystals credited");
		Assert.Equal(crystal + 30, game.account.crystal);

		game.Tap("GiftBox/GetAllBtn");
		game.Reach(() => game.account.gifts.Count == 0 && Object.FindObjectsOfType<GiftBoxGridItem>().Length == 0, "every gift taken");
		Assert.Equal(2, game.account.items[100]);
		Assert.Equal(heroes + 1, game.account.characters.Count);
		Assert.Equal(heroes + 1, UserDB.instance.userOwnedCharacterCount);
		Assert.Equal(2, UserDB.instance.GetItemCount(100));
	}

	[Fact]
	public void DailyQuestsAreFinishedForCrystalsAndTheirRewardsTaken()
	{
		using var game = new LoggedIn();
		int crystal = game.account.crystal, silver = game.account.silver;
		game.Tap(Camera + "TopSlide/Menu/MISSION");
		game.Reach(() => Object.FindObjectsOfType<DailyQuestListItem>().Length == 2, "the quests");

		// Not done yet: the reward buttons take no tap.
		Assert.DoesNotContain("reward_button", game.host.Show());

		// Finished at once for the balance setting's crystals; the scene reloads with them done.
		int price = GameDB.instance.GetBalanceSettingValue("quest_complet_crystal");
		game.Tap("Mission/Daily/Entire/CommitBtn");
		game.host.Wait(0.5f);
		game.Tap(Camera + "UIPopupCost(Clone)/submitButton");
		game.Reach(() => Messages().Contains("The quest has been completed."), "the quests done");
		Assert.Equal(crystal - price, game.account.crystal);
		game.Tap(Popup + "/submitButton");
		game.Reach(() => Object.FindObjectsOfType<DailyQuestListItem>().Count(q => q.state == DailyQuestListItem.MissionState.Completed) == 2, "the reloaded quests");

		// The first row's reward each time: a rewarded quest moves to the end of the list.
		foreach (int id in new[] { GameServer.GameServer.QuestPvE, GameServer.GameServer.QuestSummon })
		{
			Assert.Equal(id, Host.Find("Mission/Daily/Grid/001").GetComponent<DailyQuestListItem>().mQuestID);
			game.Tap("Mission/Daily/Grid/001/reward_button");
			game.Reach(() => UserDB.instance.HaveGivenUserQuestReward(id), "quest " + id + " rewarded");
			game.Tap(Popup + "/submitButton");
		}
		game.Tap("Mission/Daily/Entire/RewardBtn");
		game.Reach(() => UserDB.instance.HaveGivenUserQuestReward(9), "the all-day reward");
		Assert.Equal(silver + 500, game.account.silver);
		Assert.Equal(crystal - price + 5 + 20, game.account.crystal);
		Assert.Equal(crystal - price + 5 + 20, UserDB.instance.crystal);
	}

	[Fact]
	public void CouponCodeFillsTheGiftBoxOnceAndAnEmptyCodeIsRefused()
	{
		using var game = new LoggedIn();
		game.Tap(Camera + "CouponBtn");
		game.Reach(() => Object.FindObjectsOfType<CouponEventItem>().Length == 2, "the coupon events");
		// Each event's icon is the server's picture.
		game.Reach(() => Object.FindObjectsOfType<CouponEventItem>().All(e => e.iconTexture.enabled), "the coupon icons");

		// The welcome event (srl 2) is listed first.
		game.Tap("CouponEvent/Panel/Grid/CouponEventItem(Clone)");
		game.Reach(() => LoggedIn.Live("CouponEvent/CouponInput(Clone)/EnterBtn"), "the code input");
		game.host.Run("type \"CouponEvent/CouponInput(Clone)/couponKey\" \"\"");
		game.Tap("CouponEvent/CouponInput(Clone)/EnterBtn");
		game.Reach(() => Messages().Contains("That coupon code is not valid."), "the empty code refused");
		Assert.Empty(game.account.gifts);

		game.host.Run("type \"CouponEvent/CouponInput(Clone)/couponKey\" welcome");
		game.Tap("CouponEvent/CouponInput(Clone)/EnterBtn");
		game.Reach(() => game.account.gifts.Count == 2 && !LoggedIn.Live("CouponEvent/CouponInput(Clone)"), "the coupon rewards");
		Assert.Equal(new[] { 2, 1 }, game.account.gifts.Select(g => g.type));
		Assert.True(UserDB.instance.newGift);

		// The other code of the same one-code event is refused.
		game.Tap("CouponEvent/Panel/Grid/CouponEventItem(Clone)");
		game.Reach(() => LoggedIn.Live("CouponEvent/CouponInput(Clone)/EnterBtn"), "the code input again");
		game.host.Run("type \"CouponEvent/CouponInput(Clone)/couponKey\" HELLO");
		game.Tap("CouponEvent/CouponInput(Clone)/EnterBtn");
		game.Reach(() => Messages().Contains("That coupon has already been used."), "the second code refused");
		Assert.Equal(2, game.account.gifts.Count);
	}

	const string Events = Camera + "EventGrid/EventBtn(Clone)/";

	[Fact]
	public void LoginRewardsOfTheDaysAttendedGoToTheGiftBoxAndTheVipBonusNeedsVip()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			game.account.loginDays.Add(System.DateTime.Today.AddDays(-1));
		}
		game.Tap(Events + "btnPos2/LoginRewardEventBtn(Clone)");
		game.Reach(() => Object.FindObjectsOfType<LoginRewardEventItem>().Length == 7, "the seven days");
		string panel = "UI Root (2D)/LoginRewardEventPanel(Clone)", days = panel + "/itemGrid/";
		// Day 3 is not reached yet: it has no button.
		Assert.False(LoggedIn.Live(days + "003/normalBtn"));

		game.Tap(days + "001/normalBtn");
		game.Reach(() => Messages().Contains("The day 1 reward has been sent to your gift box."), "day 1 taken");
		game.Tap(Popup + "/submitButton");
		game.Reach(() => !LoggedIn.Live(Popup), "the message closed");

		// Day 1 now offers its VIP bonus, refused on the spot at VIP 0.
		game.Reach(() => LoggedIn.Live(days + "001/vipBtn"), "the VIP bonus");
		game.Tap(days + "001/vipBtn");
		game.Reach(() => Messages().Contains("The VIP bonus is for VIP 1 and above."), "the VIP bonus refused");
		Assert.Equal(0, Received(game, "getLoginRewardEventGetVipReward"));
		game.Tap(Popup + "/cancelButton");

		game.Tap(days + "002/normalBtn");
		game.Reach(() => Messages().Contains("The day 2 reward has been sent to your gift box."), "day 2 taken");
		game.Tap(Popup + "/submitButton");
		game.Reach(() => LoggedIn.Live(panel + "/CloseBtn"), "the panel");
		// The special day's hero, after two days taken: one window of its class, the class's description and a row a
		// strength step, then closed.
		game.Tap(panel + "/BtnClassInfo");
		string info = Camera + "CharacterStrengthInfo(Clone)";
		game.Reach(() => LoggedIn.Live(info + "/CloseBtn"), "the class info");
		Assert.Single(Object.FindObjectsOfType<CharacterStrengthInfo>());
		string shown = game.host.Show();
		Assert.Contains(info + "/classname: Archer", shown);
		Assert.Contains(info + "/classdesc: Each strength step raises an archer's", shown);
		Assert.Contains(info + "/Scroll/Grid/CharacterStrengthInfoItem(Clone)1/grade: (+1)", shown);
		game.Tap(info + "/CloseBtn");
		game.Reach(() => !LoggedIn.Live(info), "the class info closed");

		game.Tap(panel + "/CloseBtn");
		game.Reach(() => !LoggedIn.Live(panel), "the panel closed");
		Assert.Equal(new[] { 1000, 2000 }, game.account.gifts.Select(g => g.value));
		Assert.Equal(new[] { 1, 2 }, game.account.loginRewards.Keys.OrderBy(d => d));
		Assert.True(EventRewardMgr.loginRewardEventInfo.getInfos.ContainsKey(2));
	}

	[Fact]
	public void CustomEventScoreRewardsAreTakenOnceReachedAndTheRankingTurnsItsPages()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			game.account.customEventScore = 150;
			for (int i = 1; i <= 11; i++)
			{
				game.server.NewAccount("Scorer" + i, "scorer-" + i).customEventScore = 1000 + i;
			}
		}
		game.Tap(Events + "btnPos3/CustomEventBtn(Clone)");
		game.Reach(() => Application.loadedLevelName == "CustomEventScene" && Host.Find("CustomEventScene/Score").GetComponent<UILabel>().text == "150", "the event with the score");
		Assert.Equal("Top 100%", Host.Find("CustomEventScene/Rank").GetComponent<UILabel>().text);

		// 300 points are not reached: that button takes no tap; 100 points are, once.
		string rewards = Camera + "CustomEventRewardList(Clone)", row = rewards + "/Grid/CustomEventRewardListItem(Clone)";
		game.Tap("CustomEventScene/ScoreRewardBtn");
		game.Reach(() => LoggedIn.Live(row + "/rewardBtn"), "the score rewards");
		Assert.Equal("300 points", Host.Find(row + "#1/label").GetComponent<UILabel>().text);
		Assert.DoesNotContain(row + "#1/rewardBtn", game.host.Show());
		game.Tap(row + "/rewardBtn");
		game.Reach(() => UserDB.instance.isCustomEventRewardReceived(100) && !LoggedIn.Live(row + "/rewardBtn"), "100 points taken");
		Assert.Equal(new[] { 100 }, game.account.customEventRewards);
		Assert.Equal(1000, game.account.gifts.Single().value);
		game.Tap(Popup + "/submitButton", rewards + "/CloseBtn");
		game.Reach(() => !LoggedIn.Live(rewards), "the rewards closed");

		// Twelve scores: ten on the first page, two on the next, and no page past them.
		string ranking = Camera + "CustomEventRankingList(Clone)";
		game.Tap("CustomEventScene/TotalRankBtn");
		game.Reach(() => Object.FindObjectsOfType<CustomEventRankingListItem>().Length == 10, "the first page");
		game.Tap(ranking + "/NextBtn");
		game.Reach(() => Object.FindObjectsOfType<CustomEventRankingListItem>().Length == 2, "the second page");
		Assert.Equal("Hero", Host.Find(ranking + "/Scroll/Grid/CustomEventRankingListItem(Clone)#1/userNameLabel").GetComponent<UILabel>().text);
		game.Tap(ranking + "/NextBtn");
		game.host.Wait(1f);
		Assert.Equal(2, Received(game, "getCustomEventRankPerPage"));
		game.Tap(ranking + "/PrevBtn");
		game.Reach(() => Object.FindObjectsOfType<CustomEventRankingListItem>().Length == 10, "the first page again");
		game.Tap(ranking + "/CloseBtn");
		game.Reach(() => !LoggedIn.Live(ranking), "the ranking closed");
	}

	[Fact]
	public void HuntedGroupRewardGoesToTheGiftBoxAndAnUnfinishedOneIsRefused()
	{
		using var game = new LoggedIn();
		lock (game.server.sync)
		{
			game.account.huntCounts[0] = 5;
		}
		game.Tap(Events + "btnPos0/MonsterHuntEvent(Clone)");
		game.Reach(() => Application.loadedLevelName == "EventScene" && Host.Find("EventScene/Group0/huntingCount").GetComponent<UILabel>().text == "5 / 5", "the hunting groups");

		game.Tap("EventScene/Group1/RewardBtn");
		game.Reach(() => Messages().Contains("This reward cannot be received yet."), "group 1 refused");
		Assert.Equal(0, Received(game, "getMonsterHuntingEventReward"));

		game.Tap("EventScene/Group0/RewardBtn");
		game.Reach(() => Messages().Contains("The reward has been sent to your gift box."), "group 0 taken");
		Assert.Equal(new[] { 0 }, game.account.huntRewards);
		Assert.Equal(new[] { 1, 2 }, game.account.gifts.Select(g => g.type));
		Assert.True(UserDB.instance.newGift);
	}

	[Fact]
	public void MaintenanceNoticeSetOnTheServerScrollsWithinAMinute()
	{
		using var game = new LoggedIn();
		game.server.maintenanceNotice = "Maintenance tonight at 03:00.";
		game.Reach(() => Object.FindObjectOfType<MaintenanceNotice>()?.GetComponentInChildren<UILabel>().text == "Maintenance tonight at 03:00.", "the notice");
		UILabel label = Object.FindObjectOfType<MaintenanceNotice>().GetComponentInChildren<UILabel>();
		// It moves left from the mask's right edge.
		game.Reach(() => label.transform.localPosition.x < 0f, "the notice scrolling");
	}

	/// <summary>
	/// Play moves the daily quests and the events: a won first stage counts its quest, adds its score to the custom
	/// event and its two enemies (a knight and an archer) to the hunting groups that hunt them; a summon counts its
	/// quest; both rewards are then taken, and with them the all-day reward.
	/// </summary>
	[Fact]
	public void AStageClearAndASummonMoveTheQuestsTheScoreAndTheHunt()
	{
		using var game = new LoggedIn();
		PveTests.StartFirstStage(game, ready: false);
		// The engine's rolls are seeded so that the auto battle plays the same, won, way each run.
		Random.seed = 2;
		var result = PveTests.AutoBattle(game, "userPvEResult");
		Assert.Equal("1", result["win"]);
		Assert.Equal(int.Parse(result["score"]), game.account.customEventScore);
		Assert.True(game.account.customEventScore > 0);
		Assert.Equal(2, game.account.huntCounts[0]);
		Assert.Equal(1, game.account.huntCounts[2]);
		Assert.Equal(1, UserDB.instance.GetUserQuestCompleteCount(GameServer.GameServer.QuestPvE));
		int silver = game.account.silver;

		// Home through the result screens and the map, then a free summon, then the quests.
		game.Tap("\"" + Camera + "objGameResultPrefab(Clone)/OkButton\"");
		game.Reach(() => LoggedIn.Live(Camera + "objGameResultPrefab(Clone)/CharacterExp/OkButton"), "the exp screen");
		game.Tap("\"" + Camera + "objGameResultPrefab(Clone)/CharacterExp/OkButton\"");
		game.Reach(() => Application.loadedLevelName == "PvE", "the map");
		game.Tap("\"" + Nav + "Home\"", "\"" + Nav + "RandomCharacter\"");
		game.Reach(() => LoggedIn.Live("RandomCharacterMgr/openUiByCrystal/Single"), "the summon screen");
		game.host.Wait(1f);
		game.Tap("RandomCharacterMgr/openUiByCrystal/Single");
		game.Reach(() => Application.loadedLevelName == "OpenCharacterResultOne", "the summon result");
		Assert.Equal(1, game.account.questCounts[GameServer.GameServer.QuestSummon]);
		game.host.Wait(1f);
		game.Tap("OpenCharacterResultOne/bgBoxCollider");
		game.Reach(() => LoggedIn.Live("OpenCharacterResultOne/unitmgrBtn"), "the result buttons");
		game.Tap("OpenCharacterResultOne/unitmgrBtn");
		game.Reach(() => LoggedIn.Live(Nav + "Home"), "the hero list");
		game.Tap("\"" + Nav + "Home\"");
		game.Reach(() => LoggedIn.Live(Camera + "TopSlide/Menu/MISSION"), "the main menu");
		game.Tap(Camera + "TopSlide/Menu/MISSION");
		game.Reach(() => Object.FindObjectsOfType<DailyQuestListItem>().Count(q => q.state == DailyQuestListItem.MissionState.Completed) == 2, "both quests done");
		game.Tap("Mission/Daily/Grid/001/reward_button");
		game.Reach(() => UserDB.instance.HaveGivenUserQuestReward(GameServer.GameServer.QuestPvE), "the stage quest rewarded");
		Assert.Equal(silver + 500, game.account.silver);
	}

	/// <summary>
	/// operator.json beside the server's accounts sets a run: started on it, the server scrolls its maintenance
	/// notice, runs the package event (its popup on the main menu) and sends the promotion's four products.
	/// </summary>
	[Fact]
	public void OperatorFileSetsTheTickerAndThePackageOffersOfARun()
	{
		using var game = new LoggedIn();
		string data = Application.persistentDataPath;
		System.IO.File.WriteAllText(System.IO.Path.Combine(data, "operator.json"),
			"{\"maintenanceNotice\": \"Maintenance at 03:00.\", \"packageEventOpen\": true, \"packagePromotion\": [91, 92, 93, 1]}");
		Engine.Reset();
		Host host = new Host(data, null, 0);
		try
		{
			game.ToLoginPanel();
			game.Tap("Init/Login/LoginButton");
			game.Reach(() => LoggedIn.Live(Camera + "PackageItemEventPopup(Clone)/Btn2"), "the package offers");
			Assert.Equal(new[] { 91, 92, 93, 1 }, PackageItemShopUI.packageProductIds);
			game.Reach(() => Object.FindObjectOfType<MaintenanceNotice>()?.GetComponentInChildren<UILabel>().text == "Maintenance at 03:00.", "the ticker");
		}
		finally
		{
			host.server.Stop();
			PlayerPrefsWrapper.DeleteAll();
		}
	}
}
