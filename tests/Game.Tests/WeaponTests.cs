using System.Linq;
using UnityEngine;
using Player;
using Xunit;

/// <summary>The weapons from the main menu: sell, equip, strengthen (with a rune won in play) and release.</summary>
public class WeaponTests
{
	const string Manager = "WeaponSelectManager/";
	const string Item = "\"WeaponSelectManager/weaponManagerPanel/listView/WeaponSlot(Clone)\"";
	const string Attack = Manager + "equipWeaponPanel/equipWeaponMain/weaponSlotPanel/slots/attackSlot";
	const string Ok = "\"UI Root (2D)/Camera/UIPopup(Clone)/submitButton\"";
	const string Upgrade = "\"UI Root (2D)/Camera/WeaponUpgradePanel(Clone)\"";

	static void Answer(LoggedIn game, string popup = Ok)
	{
		game.Reach(() => LoggedIn.Live(popup.Trim('"')), "the popup");
		game.host.Wait(1f);
		game.Tap(popup);
	}

	[Fact]
	public void WeaponsSellEquipStrengthenAndComeBackOnRelease()
	{
		using var game = new LoggedIn();
		GameServer.Account a = game.account;
		// The strengthening material, a rune, is won on Stage 1-2 (after 1-1); the account also holds three swords.
		game.Tap("\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/PvE\"");
		game.Reach(() => LoggedIn.Live("PvEManager/regionRoot/Region1"), "the world map");
		game.Tap("PvEManager/regionRoot/Region1");
		PveTests.WinStage(game, 101);
		PveTests.WinStage(game, 102);
		Assert.Equal(1, a.weapons[1004]);
		Assert.Equal(1, UserDB.instance.GetWeaponCount(1004));
		a.weapons[1001] = 3;
		UserDB.instance.AddWeaponToInventory(1001, 3);
		long hero = a.slots[0][0];
		int silver = a.silver;
		game.Tap("\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/Home\"");
		game.Reach(() => Application.loadedLevelName == "MainMenu", "the main menu");
		game.Tap("\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/Weapon\"");
		game.Reach(() => LoggedIn.Live(Item.Trim('"')), "the weapon list");

		// Nothing chosen: the sale button takes no tap.
		Assert.DoesNotContain("tap " + Manager + "saleButton\n", game.host.Show());

		// The attack filter lists the swords alone (its tab is then off): two are sold at once, through the count
		// popup (WeaponSell grade_1 is 100 each), and the last goes on the team leader's attack slot.
		game.Tap(Manager + "weaponManagerPanel/filterButtonList/Attack");
		Assert.DoesNotContain("tap " + Manager + "weaponManagerPanel/filterButtonList/Attack\n", game.host.Show());
		Transform list = Host.Find(Manager + "weaponManagerPanel/listView").transform;
		game.Reach(() => Enumerable.Range(0, list.childCount).Count(i => list.GetChild(i).gameObject.activeSelf) == 1, "the swords");
		Assert.Equal(1001, Host.Find(Item.Trim('"')).GetComponent<WeaponSlot>().weapon.id);
		game.Tap(Item, Manager + "saleButton");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/WeaponSellUI(Clone)"), "the count popup");
		game.Tap("\"UI Root (2D)/Camera/WeaponSellUI(Clone)/PlusBtn\"", "\"UI Root (2D)/Camera/WeaponSellUI(Clone)/OkBtn\"");
		game.Reach(() => UserDB.instance.GetWeaponCount(1001) == 1 && UserDB.instance.silver == silver + 200, "the sale");
		Assert.Equal(1, a.weapons[1001]);
		Assert.Equal(silver + 200, a.silver);
		Answer(game);
		game.Reach(() => Host.Find(Item.Trim('"')).GetComponent<WeaponSlot>().weapon.id == 1001, "the last sword");
		game.Tap(Item, Manager + "equipButton");
		Answer(game);
		game.Reach(() => a.Find(hero).equip.ContainsKey(0), "the equipped sword");
		Assert.Equal(new[] { 1001, 0 }, a.Find(hero).equip[0]);
		Assert.False(a.weapons.ContainsKey(1001));
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(hero).weaponSlot.GetWeaponCount() == 1, "the sword on the hero");

		// +1 for WeaponStrengthCost's 200 silver and the won rune; with no rune left the next is refused.
		game.Tap(Attack, Manager + "strengthButton");
		game.Reach(() => LoggedIn.Live(Upgrade.Trim('"')), "the upgrade panel");
		game.Tap(Upgrade.TrimEnd('"') + "/objStrengthButton\"");
		game.Reach(() => a.Find(hero).equip[0][1] == 1 && UserDB.instance.silver == a.silver, "the strengthened sword");
		Assert.Equal(silver, a.silver);
		Assert.False(a.weapons.ContainsKey(1004));
		game.Reach(() => UserDB.instance.GetWeaponCount(1004) == 0 && game.host.Show().Contains("Iron Sword(+1)"), "the rune spent");
		// Its buttons come back after the effect.
		game.Reach(() => LoggedIn.Live(Upgrade.Trim('"') + "/objStrengthButton"), "the upgrade panel's buttons");
		game.Tap(Upgrade.TrimEnd('"') + "/objStrengthButton\"");
		game.Reach(() => game.host.Show().Contains("Not enough materials to upgrade."), "the refusal");
		Answer(game);
		// The missing material shows where it is found (the stage that drops it), and closes.
		const string Discover = "UI Root (2D)/Camera/WeaponUpgradePanel(Clone)/DiscoverPanel(Clone)";
		game.Tap(Upgrade.TrimEnd('"') + "/slots/material0\"");
		game.Reach(() => LoggedIn.Live(Discover), "where the rune is found");
		Assert.Contains("Rune of Speed", Host.Find(Discover + "/infoLabel").GetComponent<UILabel>().text);
		Assert.Equal("Stage 1-2", Host.Find(Discover + "/discoverview/itemPrefab(Clone)/titleLabel").GetComponent<UILabel>().text);
		game.Tap("\"" + Discover + "/CloseBtn\"");
		game.Reach(() => !LoggedIn.Live(Discover), "the finding closed");
		game.Tap(Upgrade.TrimEnd('"') + "/objCancelButton\"");

		// Released with its strength: the game warns first, then the sword is back in the bag.
		game.Tap(Manager + "releaseButton");
		Answer(game);
		game.Reach(() => !a.Find(hero).equip.ContainsKey(0) && UserDB.instance.GetWeaponCount(1001) == 1, "the released sword");
		Assert.Equal(1, a.weapons[1001]);
		string[] sent;
		lock (game.server.sync)
		{
			sent = game.server.received.Select(r => r.Key).Where(k => k.Contains("Weapon")).ToArray();
		}
		Assert.Equal(new[] { "sellWeapon", "equipWeapon", "strengthWeapon", "releaseWeapon" }, sent);
	}
}
