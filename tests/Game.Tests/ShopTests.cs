using System.Linq;
using Player;
using UnityEngine;
using Xunit;

/// <summary>
/// The shops from the main menu: the item shop, packages, the monthly pass, the crystal to silver
/// exchange, purchases restored at login and the coupon events.
/// </summary>
public class ShopTests
{
	const string Camera = "\"UI Root (2D)/Camera/";
	const string Shop = Camera + "ItemShopUI(Clone)/Anchor/";
	const string Cell = Shop + "ItemShopPanel/ShopPanel/Scroll/Grid/ItemShopGridItem(Clone)\"";
	const string CostOk = Camera + "UIPopupCost(Clone)/submitButton\"";
	const string Ok = Camera + "UIPopup(Clone)/submitButton\"";

	static int Sent(LoggedIn game, string target)
	{
		lock (game.server.sync)
		{
			return game.server.received.Count(r => r.Key == target);
		}
	}

	/// <summary>Opens the tab and buys its first product, answering the price popup; returns the price it showed.</summary>
	static string Buy(LoggedIn game, string tab)
	{
		game.Tap(Shop + "Tabs/" + tab + "\"");
		game.host.Wait(0.5f);
		return BuyCell(game);
	}

	/// <summary>Taps the first product and answers its price popup; returns the price it showed.</summary>
	static string BuyCell(LoggedIn game)
	{
		game.Tap(Cell);
		game.Reach(() => LoggedIn.Live(CostOk.Trim('"')), "the price popup");
		game.host.Wait(0.5f);
		string price = Host.Find(Camera.Trim('"') + "UIPopupCost(Clone)/costPanel/CostLabel").GetComponent<UILabel>().text;
		game.Tap(CostOk);
		game.host.Wait(2f);
		return price;
	}

	[Fact]
	public void ItemShopBuysWithEachCurrencyAndACashProductOnlyWhenPaid()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		Assert.Equal(0, Sent(game, "buyItemIAB"));
		game.Tap(Camera + "AnchorBottom/NavigationMenu/MenuPanel/Grid/ItemShop\"");
		game.Reach(() => LoggedIn.Live(Shop.Trim('"') + "Tabs/SILVER"), "the item shop");
		game.host.Wait(1f);
		int crystal = a.crystal, silver = a.silver;

		// A silver pouch for 10 crystals, a resurrection stone for 500 silver, an AP potion (on sale:
		// its bonus goes to the gift box) for 5 crystals.
		Assert.Equal("10", Buy(game, "SILVER"));
		Assert.Equal("500", Buy(game, "ITEM"));
		Buy(game, "AP");
		Assert.Contains("The event bonus has been sent to your gift box.", game.host.Show());
		game.Tap(Ok);
		Assert.Equal(crystal - 15, a.crystal);
		Assert.Equal(silver + 1000 - 500, a.silver);
		Assert.Equal(1, a.resurrectionStone);
		Assert.Single(a.gifts);
		Assert.Equal(a.crystal, UserDB.instance.crystal);
		Assert.Equal(a.silver, UserDB.instance.silver);
		Assert.Equal(a.ap, UserDB.instance.ap);

		// Honor is short: the game refuses before asking the server.
		Buy(game, "HONOR_SHOP");
		Assert.Contains("Not enough honor", game.host.Show());
		Assert.Contains("Anchor/HonorPanel/LabelHonor: 0", game.host.Show());
		Assert.Equal(3, Sent(game, "buyItem"));
		game.Tap(Ok);

		// A cash product: the store answers cancelled, nothing is credited.
		crystal = a.crystal;
		Buy(game, "CRYSTAL");
		game.Tap(Ok);
		game.host.Wait(1f);
		Assert.True(game.host.Show().Contains("The purchase was cancelled."), game.host.Show());
		Assert.Equal(0, Sent(game, "buyItemIAB"));
		Assert.Equal(crystal, a.crystal);
		game.Tap(Ok);

		// Paid (the test's own call): buyItemIAB credits the crystals once.
		AndroidPlugins.Billing.SetPaidForTest("crystal_10");
		game.server.SetPaidForTest("crystal_10");
		BuyCell(game);
		game.Tap(Ok);
		game.host.Wait(2f);
		Assert.Equal(1, Sent(game, "buyItemIAB"));
		Assert.Equal(crystal + 10, a.crystal);
		Assert.Equal(10, a.crystalPaid);
		Assert.Equal(a.crystal, UserDB.instance.crystal);
		Assert.Contains("Anchor/VipPointPanel/Point: 10/1000", game.host.Show());

		// The back button closes the shop.
		game.Tap(Ok, Shop + "BackBtn\"");
		game.host.Wait(1f);
		Assert.False(LoggedIn.Live("UI Root (2D)/Camera/ItemShopUI(Clone)"));

		// The top bar's crystal opens it on the crystal tab (the chosen tab is switched off); its AP "+" asks
		// first at VIP 0, then opens it on the AP tab.
		game.Tap(Camera + "TopInfo/Crystal\"");
		game.Reach(() => LoggedIn.Live(Shop.Trim('"') + "Tabs/CRYSTAL"), "the crystal shop");
		game.host.Wait(0.5f);
		Assert.False(Host.Find(Shop.Trim('"') + "Tabs/CRYSTAL").GetComponent<UIImageButton>().isEnabled);
		game.Tap(Shop + "BackBtn\"", Camera + "TopInfo/AP/PlusBtn\"");
		game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the AP prompt");
		game.host.Wait(0.5f);
		Assert.Contains("Not enough AP. Buy AP in the shop?", game.host.Show());
		game.Tap(Ok);
		game.Reach(() => LoggedIn.Live(Shop.Trim('"') + "Tabs/AP"), "the AP shop");
		game.host.Wait(0.5f);
		Assert.False(Host.Find(Shop.Trim('"') + "Tabs/AP").GetComponent<UIImageButton>().isEnabled);
	}

	[Fact]
	public void GuildShopSellsOnceUntilReset()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		a.guildPoint = UserDB.instance.guildPoint = 150;
		a.crystal = 100;
		lock (game.server.sync)
		{
			a.foundedGuilds.Add(new GameServer.GuildState { srl = a.gsn * 100 + 1, name = "Shoppers", masterGsn = a.gsn });
			a.guildSrl = a.gsn * 100 + 1;
			a.guildJoinStatus = 2;
		}
		game.Tap(Camera + "Menu/GuildBtn\"");
		game.Reach(() => Application.loadedLevelName == "GuildMain", "the guild");
		game.host.Wait(1f);
		game.Tap(Camera + "AnchorBottom/NavigationMenu/MenuPanel/Grid/GuildShop\"");
		game.Reach(() => LoggedIn.Live(Shop.Trim('"') + "Tabs/GUILD"), "the guild shop");
		game.host.Wait(1f);
		BuyCell(game);
		Assert.Equal(50, a.guildPoint);
		Assert.True(UserDB.instance.guildShopPurchaseInfoList.ContainsKey(61));
		// The panel shows the points left and the time to the shop's reset at midnight.
		Assert.Contains("Anchor/GuildPanel/LabelGuild: 50", game.host.Show());
		Assert.Matches(@"Anchor/GuildPanel/ResetTime: \d\d:\d\d:\d\d", game.host.Show());

		// Bought: the cell shows its sold-out mark and opens no popup.
		Assert.Contains("Grid/ItemShopGridItem(Clone)/SoldOut: ", game.host.Show(true));
		game.Tap(Cell);
		Assert.False(LoggedIn.Live(CostOk.Trim('"')));

		// The reset (no free ones at VIP 0: it costs crystals) makes it buyable again.
		game.Tap(Shop + "GuildPanel/ResetBtn\"");
		game.host.Wait(0.5f);
		game.Tap(CostOk);
		game.host.Wait(2f);
		Assert.Empty(a.guildShopBought);
		Assert.Equal(90, a.crystal);
		Assert.Empty(UserDB.instance.guildShopPurchaseInfoList);

		// Now short of guild points: the server refuses (517) and the game shows it.
		BuyCell(game);
		Assert.Equal(50, a.guildPoint);
		Assert.Equal(2, Sent(game, "buyItem"));
		Assert.Contains("Not enough guild points.", game.host.Show());
	}

	[Fact]
	public void PackageEventOffersEachPackOnceOnTheMainMenu()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		game.server.packageEventOpen = true;
		Restart(game);
		const string Popup = Camera + "PackageItemEventPopup(Clone)/";
		Assert.True(LoggedIn.Live(Popup.Trim('"') + "Btn2"), game.host.Show());
		// The event's picture (1 x 1) is the server's.
		game.Reach(() => Object.FindObjectOfType<PackageItemEventPopup>().texture.mainTexture?.width == 1, "the package picture");
		int crystal = a.crystal;

		// The stone pack for 30 crystals, once; a second tap is refused by the game (sold out).
		game.Tap(Popup + "Btn2\"");
		game.host.Wait(0.5f);
		game.Tap(CostOk);
		game.Reach(() => UserDB.instance.crystal == crystal - 30, "the pack bought");
		Assert.Equal(crystal - 30, a.crystal);
		Assert.Equal(5, a.strengthStone);
		game.Tap(Popup + "Btn2\"");
		game.host.Wait(0.5f);
		Assert.Contains("This package is sold out.", Host.Find("UI Root (2D)/Camera").GetComponentsInChildren<UILabel>().Select(l => l.text));
		Assert.Equal(1, Sent(game, "buyItem"));
		game.Tap(Ok);

		// The starter pack is a store product: cancelled by the store, nothing credited.
		game.host.Wait(0.5f);
		game.Tap(Popup + "Btn1\"");
		game.host.Wait(0.5f);
		game.Tap(CostOk);
		game.Reach(() => game.host.Show().Contains("Are you 20 or older?"), "the age question");
		game.host.Wait(0.5f);
		game.Tap(Ok);
		game.Reach(() => game.host.Show().Contains("The purchase was cancelled."), "the store's answer");
		Assert.Equal(crystal - 30, a.crystal);
		Assert.Empty(a.orders);

		// "Not today" hides it.
		game.Tap(Popup + "NotTodayBtn\"");
		game.host.Wait(1f);
		Assert.False(LoggedIn.Live(Popup.Trim('"') + "Btn2"));

		// The next start that day shows no package popup, and the main menu's start runs on: its events and ticker;
		// the Packages shortcut still opens it.
		game.server.maintenanceNotice = "Maintenance at 03:00.";
		Restart(game);
		Assert.False(LoggedIn.Live(Popup.Trim('"') + "Btn2"));
		Assert.True(LoggedIn.Live(Camera.Trim('"') + "EventGrid/EventBtn(Clone)"), game.host.Show());
		game.Reach(() => Object.FindObjectOfType<MaintenanceNotice>()?.GetComponentInChildren<UILabel>().text == "Maintenance at 03:00.", "the ticker");
		game.Tap(Camera + "EventGrid/BenefitBtn(Clone)/btnPos1/MainMenuShortCutGridItem(Clone)\"");
		game.Reach(() => LoggedIn.Live(Popup.Trim('"') + "Btn2"), "the packages from the shortcut");
	}

	[Fact]
	public void MonthlyPassBoughtPaysItsCrystalsOnceADay()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		int crystal = a.crystal;
		const string MonthCard = Camera + "EventGrid/BenefitBtn(Clone)/btnPos0/_5_MonthCard\"";
		const string Reward = Camera + "ChargeEventPopupUI(Clone)/RewardBtn\"";

		// Without a pass the popup offers it: the crystal shop, where the pass (third) is a store product.
		game.Tap(MonthCard);
		game.host.Wait(0.5f);
		game.Tap(Camera + "ChargeEventPopupUI(Clone)/PurchaseBtn\"");
		game.host.Wait(1f);
		AndroidPlugins.Billing.SetPaidForTest("monthly_pass");
		game.server.SetPaidForTest("monthly_pass");
		game.Tap(Cell.TrimEnd('"') + "#2\"");
		game.host.Wait(0.5f);
		game.Tap(CostOk);
		game.host.Wait(0.5f);
		game.Tap(Ok);
		game.host.Wait(2f);
		Assert.True(a.HoldsPass());
		Assert.Equal(crystal + 100, a.crystal);
		Assert.True(UserDB.instance.IsValidMonthlyFixedAmount());
		Assert.Equal(a.crystal, UserDB.instance.crystal);
		game.Tap(Ok);

		// Holding it: today's crystals once; then the game greys the button out for the day.
		game.Tap(MonthCard);
		game.host.Wait(0.5f);
		game.Tap(Reward);
		game.host.Wait(2f);
		Assert.Equal(crystal + 110, a.crystal);
		Assert.Equal(1, a.passDays);
		Assert.Equal(a.crystal, UserDB.instance.crystal);
		game.Tap(Ok);
		Assert.False(Host.Find(Reward.Trim('"')).GetComponent<UIImageButton>().isEnabled);
		Assert.Contains("(30 days left)", game.host.Show());
	}

	/// <summary>The device's recorder is off: the top bar hides the record button, so nothing is recorded or sent.</summary>
	[Fact]
	public void RecordButtonIsHiddenWhileTheRecorderIsOff()
	{
		using var game = new LoggedIn();
		Assert.False(OpenRecInstance.instance.IsEnableRecord());
		Assert.DoesNotContain("TopSlide/RecordBtn", game.host.Show());
		Assert.False(OpenRecInstance.instance.IsRecording());
		Assert.Equal(0, Sent(game, "uploadVideoResult"));
	}

	[Fact]
	public void SilverExchangeStepsItsPriceAndStopsAtTheVipLimit()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		a.crystal = 1000;
		game.Tap(Camera + "TopInfo/Silver\"");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/SilverShopUI(Clone)/OkBtn"), "the silver shop");
		int silver = a.silver;
		for (int i = 0; i < 10; i++)
		{
			game.Tap(Camera + "SilverShopUI(Clone)/OkBtn\"");
			game.host.Wait(1f);
		}
		// 10, 10, 10, 20, 20, 20, 30, 30, 30, 40 crystals for 10,000 silver each.
		Assert.Equal(1000 - 220, a.crystal);
		Assert.Equal(silver + 100000, a.silver);
		Assert.Equal(a.silver, UserDB.instance.silver);
		Assert.Contains("Exchanges left today: 0", game.host.Show());

		// Past the VIP 0 limit of ten the game offers the VIP page instead of sending.
		game.Tap(Camera + "SilverShopUI(Clone)/OkBtn\"");
		game.host.Wait(1f);
		Assert.Equal(10, Sent(game, "exchangeCrystalToSilver"));
		Assert.Contains("No exchanges left today.", game.host.Show());
	}

	[Fact]
	public void APaidPurchaseLeftUnconsumedIsCreditedAtTheNextLogin()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		int crystal = a.crystal;
		game.Tap(Camera + "AnchorBottom/NavigationMenu/MenuPanel/Grid/ItemShop\"");
		game.Reach(() => LoggedIn.Live(Shop.Trim('"') + "Tabs/CRYSTAL"), "the item shop");
		game.host.Wait(1f);
		AndroidPlugins.Billing.SetPaidForTest("crystal_10");
		game.server.SetPaidForTest("crystal_10");
		BuyCell(game);
		// The store takes the payment, and the game is closed before it hears back.
		game.Tap(Ok);
		Assert.Equal(0, Sent(game, "buyItemIAB"));
		Restart(game);
		lock (game.server.sync)
		{
			Assert.Equal("1", game.server.received.Single(r => r.Key == "buyItemIAB").Value["onlogin"]);
		}
		Assert.Equal(crystal + 10, a.crystal);
		Assert.Equal(a.crystal, UserDB.instance.crystal);
	}

	[Fact]
	public void SecondCouponEventTakesEachOfItsCodesOnce()
	{
		using var game = new LoggedIn();
		game.Tap(Camera + "CouponBtn\"");
		game.Reach(() => LoggedIn.Live("CouponEvent/Panel/Grid/CouponEventItem(Clone)#1"), "the coupon events");
		const string Input = "\"CouponEvent/CouponInput(Clone)/";

		// The second row, the gift coupons: each code once, another code too, the first again refused.
		foreach (string code in new[] { "GIFT1", "GIFT2", "GIFT1" })
		{
			game.Tap("\"CouponEvent/Panel/Grid/CouponEventItem(Clone)#1\"");
			game.Reach(() => LoggedIn.Live(Input.Trim('"') + "EnterBtn"), "the code input");
			game.host.Run("type " + Input + "couponKey\" " + code);
			game.Tap(Input + "EnterBtn\"");
			game.Reach(() => LoggedIn.Live(Ok.Trim('"')), "the answer");
			game.host.Wait(0.5f);
			game.Tap(Ok);
		}
		Assert.Equal(3, Sent(game, "getOverlapCouponEvent"));
		Assert.Equal(new[] { "1:GIFT1", "1:GIFT2" }, game.account.coupons);
		Assert.Equal(2, game.account.gifts.Count);
	}

	/// <summary>Closes the game at once (no further frame) and starts it again on the same device: the login.</summary>
	internal static void Restart(LoggedIn game)
	{
		string data = Application.persistentDataPath;
		Engine.Reset();
		new Host(data, game.host.serverUrl);
		game.ToLoginPanel();
		game.Tap("Init/Login/LoginButton");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "MainMenu");
		game.host.Wait(3f);
		// The game's settings cache outlives the engine in this process (a real restart clears it).
		PlayerPrefsWrapper.DeleteAll();
	}

	[Fact]
	public void ArenaShopOpensFromTheArenaAndSellsForArenaPoints()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		a.arenaPoint = UserDB.instance.arenaPoint = 150;
		game.Tap(Camera + "AnchorBottom/NavigationMenu/MenuPanel/Grid/Arena\"");
		game.Reach(() => LoggedIn.Live("@ArenaMainScene/ShopBtn"), "the arena");
		game.host.Wait(1f);
		game.Tap("@ArenaMainScene/ShopBtn");
		game.Reach(() => LoggedIn.Live(Shop.Trim('"') + "ArenaPanel/ResetBtn"), "the arena shop");
		game.host.Wait(1f);
		BuyCell(game);
		Assert.Equal(50, a.arenaPoint);
		Assert.Contains("Anchor/ArenaPanel/LabelArena: 50", game.host.Show());
		Assert.Equal(1, a.strengthStone);
		Assert.True(UserDB.instance.arenaShopPurchaseInfoList.ContainsKey(81));
	}

	/// <summary>
	/// A hand-made buyItemIAB is refused: by the form's gsn without the account's session (9), and with a session
	/// of its own for a receipt the store never took payment for (521). Nothing is credited.
	/// </summary>
	[Fact]
	public void AHandMadeStorePurchaseIsRefused()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		int crystal = a.crystal;
		using System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();
		string Post(string target, params (string, string)[] form) =>
			http.PostAsync(game.server.url + target, new System.Net.Http.FormUrlEncodedContent(form.ToDictionary(f => f.Item1, f => f.Item2))).Result.Content.ReadAsStringAsync().Result;
		(string, string)[] purchase = { ("receipt", "{\"orderId\":\"HAND.1\",\"productId\":\"crystal_10\",\"purchaseState\":0}"), ("signature", ""), ("productid", "crystal_10") };

		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrSession, Post("buyItemIAB", purchase.Append(("gsn", a.gsn.ToString())).ToArray()));
		// Any request naming the account opens a session for the caller; the store still holds no such purchase.
		Post("getTutorial", ("gsn", a.gsn.ToString()));
		Assert.Contains("\"ERROR\":" + GameServer.GameServer.ErrReceipt, Post("buyItemIAB", purchase));
		Assert.Equal(crystal, a.crystal);
		Assert.Empty(a.orders);
	}
}
