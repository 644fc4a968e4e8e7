using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;
public class BattleuiProbe
{
	[Fact]
	public void Probe()
	{
		Engine.Reset();
		var host = new Host(Path.Combine(Path.GetTempPath(), "probe-" + Guid.NewGuid().ToString("N")), null, 0);
		var t = Resources.Load("Prefabs/UI/RentalFriendCharacterUI") as GameObject;
		Dump(t.transform, "");
		var b = t.transform.Find("UnitArrangeUI/unitSelectTab/Unit_0").GetComponent<UnitSelectTabButton>();
		Console.WriteLine("button: " + (b.button == null ? "null" : b.button.gameObject.name));
		var tab = t.transform.Find("UnitArrangeUI/unitSelectTab").GetComponent<UnitSelectTab>();
		Console.WriteLine("eq: " + (tab.equipWeaponPanel == null ? "null" : tab.equipWeaponPanel.gameObject.name));
	}
	static void Dump(Transform t, string ind)
	{
		var names = string.Join(",", Array.ConvertAll(t.gameObject.GetComponents<Component>(), c => c.GetType().Name));
		Console.WriteLine(ind + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + names + "]");
		foreach (Transform c in t) Dump(c, ind + "  ");
	}
}
