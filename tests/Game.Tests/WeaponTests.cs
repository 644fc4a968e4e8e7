using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Player;
using Xunit;

/// <summary>The weapon job (42) from the main menu: sell, equip, strengthen and release.</summary>
public class WeaponTests
{
	const string W = "WeaponSelectManager/";
	const string Item = "\"WeaponSelectManager/weaponManagerPanel/listView/WeaponSlot(Clone)\"";
	const string Defense = W + "equipWeaponPanel/equipWeaponMain/weaponSlotPanel/slots/defenseSlot";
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
		// The account holds two swords, a shield and three runes (the strengthening material).
		foreach (KeyValuePair<int, int> w in new Dictionary<int, int> { { 1001, 2 }, { 1002, 1 }, { 1004, 3 } })
		{
			a.weapons[w.Key] = w.Value;
			UserDB.instance.AddWeaponToInventory(w.Key, w.Value);
		}
		long hero = a.slots[0][0];
		int silver = a.silver;
		game.Tap("\"UI Root (2D)/Camera/AnchorBottom/NavigationMenu/MenuPanel/Grid/Weapon\"");
		game.Reach(() => LoggedIn.Live(Item.Trim('"')), "the weapon list");

		// Nothing chosen: the game asks for a weapon first.
		game.Tap(W + "saleButton");
		game.Reach(() => game.host.Show().Contains("Choose a weapon first."), "the choose-first message");
		Answer(game);

		// Both swords at once, through the count popup: WeaponSell grade_1 is 100 each.
		game.Tap(Item, W + "saleButton");
		game.Reach(() => LoggedIn.Live("UI Root (2D)/Camera/WeaponSellUI(Clone)"), "the count popup");
		game.Tap("\"UI Root (2D)/Camera/WeaponSellUI(Clone)/PlusBtn\"", "\"UI Root (2D)/Camera/WeaponSellUI(Clone)/OkBtn\"");
		game.Reach(() => UserDB.instance.GetWeaponCount(1001) == 0 && UserDB.instance.silver == silver + 200, "the sale");
		Assert.False(a.weapons.ContainsKey(1001));
		Assert.Equal(silver + 200, a.silver);
		Answer(game);

		// The defense filter lists the shield alone (its tab is then off); it goes on the team leader's defense slot.
		game.Tap(W + "weaponManagerPanel/filterButtonList/Defense");
		Assert.DoesNotContain("tap " + W + "weaponManagerPanel/filterButtonList/Defense\n", game.host.Show());
		Transform list = Host.Find(W + "weaponManagerPanel/listView").transform;
		game.Reach(() => Enumerable.Range(0, list.childCount).Count(i => list.GetChild(i).gameObject.activeSelf) == 1, "the shields");
		Assert.Equal(1002, Host.Find(Item.Trim('"')).GetComponent<WeaponSlot>().weapon.id);
		game.Tap(Item, W + "equipButton");
		Answer(game);
		game.Reach(() => a.Find(hero).equip.ContainsKey(1), "the equipped shield");
		Assert.Equal(new[] { 1002, 0 }, a.Find(hero).equip[1]);
		Assert.False(a.weapons.ContainsKey(1002));
		game.Reach(() => UserDB.instance.GetUserOwnedCharacter(hero).weaponSlot.GetWeaponCount() == 1, "the shield on the hero");

		// +1 for WeaponStrengthCost's 200 silver and one rune.
		game.Tap(Defense, W + "strengthButton");
		game.Reach(() => LoggedIn.Live(Upgrade.Trim('"')), "the upgrade panel");
		// The material shows where it is found, and closes.
		const string Discover = "UI Root (2D)/Camera/WeaponUpgradePanel(Clone)/DiscoverPanel(Clone)";
		game.Tap(Upgrade.TrimEnd('"') + "/slots/material0\"");
		game.Reach(() => LoggedIn.Live(Discover), "where the rune is found");
		Assert.Contains("Rune of Speed", Host.Find(Discover + "/infoLabel").GetComponent<UILabel>().text);
		game.Tap("\"" + Discover + "/CloseBtn\"");
		game.Reach(() => !LoggedIn.Live(Discover), "the finding closed");
		game.Tap(Upgrade.TrimEnd('"') + "/objStrengthButton\"");
		game.Reach(() => a.Find(hero).equip[1][1] == 1 && UserDB.instance.silver == a.silver, "the strengthened shield");
		Assert.Equal(silver, a.silver);
		Assert.Equal(2, a.weapons[1004]);
		game.Tap(Upgrade.TrimEnd('"') + "/objCancelButton\"");

		// Released with its strength: the game warns first, then the shield is back in the bag.
		game.Tap(W + "releaseButton");
		Answer(game);
		game.Reach(() => !a.Find(hero).equip.ContainsKey(1) && UserDB.instance.GetWeaponCount(1002) == 1, "the released shield");
		Assert.Equal(1, a.weapons[1002]);
		string[] sent;
		lock (game.server.sync)
		{
			sent = game.server.received.Select(r => r.Key).Where(k => k.Contains("Weapon")).ToArray();
		}
		Assert.Equal(new[] { "sellWeapon", "equipWeapon", "strengthWeapon", "releaseWeapon" }, sent);
	}
}
