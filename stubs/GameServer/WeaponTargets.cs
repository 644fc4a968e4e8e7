// Stands in for the game's server: the weapon targets (equip, release, sell, strengthen).
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>WeaponInfo row of a weapon id.</summary>
		Dictionary<string, string> WeaponRow(int id)
		{
			return Row("WeaponInfo.txt", "weapon_id", id);
		}

		static int WeaponCount(Dictionary<int, int> bag, int id)
		{
			return bag.TryGetValue(id, out int n) ? n : 0;
		}

		/// <summary>Adds (or with a negative count takes) copies; an id that reaches 0 leaves the bag.</summary>
		static void AddWeapon(Dictionary<int, int> bag, int id, int count)
		{
			bag[id] = WeaponCount(bag, id) + count;
			if (bag[id] <= 0)
			{
				bag.Remove(id);
			}
		}

		/// <summary>
		/// Puts one copy from the inventory on the hero in the weapon's slot; the weapon that sat there
		/// goes back to the inventory (its strength lost).
		/// </summary>
		[Target("equipWeapon")]
		Dictionary<string, object> EquipWeapon(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			Character c = r.account.Find(r.Long("characterSrl"));
			int id = r.Int("weaponID");
			Dictionary<string, string> w = WeaponRow(id);
			if (c == null || w == null)
			{
				return Error(ErrNoHero);
			}
			if (WeaponCount(r.account.weapons, id) <= 0)
			{
				return Error(ErrMaterial);
			}
			int slot = Cell(w, "slot_type");
			Dictionary<string, object> d = new Dictionary<string, object>();
			if (c.equip.TryGetValue(slot, out int[] old))
			{
				AddWeapon(r.account.weapons, old[0], 1);
				d["RELEASE_WEAPON_ID"] = old[0];
				d["RELEASE_WEAPON_COUNT"] = 1;
			}
			AddWeapon(r.account.weapons, id, -1);
			c.equip[slot] = new[] { id, 0 };
			d["EQUIP_CHARACTER_SRL"] = c.srl;
			d["WEAPON_ID"] = id;
			d["WEAPON_COUNT"] = WeaponCount(r.account.weapons, id);
			return d;
		}

		/// <summary>The form's hero and what it wears in the slot of weapon row w, when that is the form's weapon.</summary>
		bool Worn(Request r, Dictionary<string, string> w, out Character c, out int[] on)
		{
			c = r.account.Find(r.Long("characterSrl"));
			on = null;
			return c != null && w != null && c.equip.TryGetValue(Cell(w, "slot_type"), out on) && on[0] == r.Int("weaponID");
		}

		/// <summary>Takes the weapon off the hero back into the inventory; its strength is lost.</summary>
		[Target("releaseWeapon")]
		Dictionary<string, object> ReleaseWeapon(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int id = r.Int("weaponID");
			Dictionary<string, string> w = WeaponRow(id);
			if (!Worn(r, w, out Character c, out _))
			{
				return Error(ErrNoHero);
			}
			c.equip.Remove(Cell(w, "slot_type"));
			AddWeapon(r.account.weapons, id, 1);
			return new Dictionary<string, object> { { "CHARACTER_SRL", c.srl }, { "WEAPON_ID", id } };
		}

		/// <summary>Sells copies from the inventory for WeaponSell's silver of an unstrengthened weapon of its grade.</summary>
		[Target("sellWeapon")]
		Dictionary<string, object> SellWeapon(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int id = r.Int("weaponID"), count = r.Int("weaponCount");
			Dictionary<string, string> w = WeaponRow(id);
			if (w == null || count <= 0 || WeaponCount(r.account.weapons, id) < count)
			{
				return Error(ErrMaterial);
			}
			int price = Cell(Row("WeaponSell.txt", "strength_grade", 0), "grade_" + Cell(w, "grade")) * count;
			AddWeapon(r.account.weapons, id, -count);
			r.account.silver += price;
			return new Dictionary<string, object> { { "SALE_PRICE", price }, { "DEL_WEAPON_ID", id }, { "DEL_WEAPON_COUNT", count } };
		}

		/// <summary>
		/// Raises the strength of the weapon the hero wears by one, for WeaponStrengthCost's silver and the
		/// WeaponStrength row's materials (weapons from the inventory).
		/// </summary>
		[Target("strengthWeapon")]
		Dictionary<string, object> StrengthWeapon(Request r)
		{
			if (r.account == null)
			{
				return Error(ErrNoAccount);
			}
			int id = r.Int("weaponID");
			Dictionary<string, string> w = WeaponRow(id);
			if (!Worn(r, w, out Character c, out int[] on))
			{
				return Error(ErrNoHero);
			}
			Dictionary<string, string> rule = data.Table("WeaponStrength.txt").FirstOrDefault(x =>
				Cell(x, "weapon_id") == id && Cell(x, "strength_grade_min") <= on[1] && on[1] < Cell(x, "strength_grade_max"));
			if (rule == null)
			{
				return Error(ErrMaxStrength);
			}
			int cost = Cell(Row("WeaponStrengthCost.txt", "strength_grade", on[1]), "grade_" + Cell(w, "grade"));
			if (r.account.silver < cost)
			{
				return Error(ErrSilver);
			}
			for (int i = 1; i <= 3; i++)
			{
				if (Cell(rule, "material_id_" + i) > 0 && WeaponCount(r.account.weapons, Cell(rule, "material_id_" + i)) < Cell(rule, "material_count_" + i))
				{
					return Error(ErrMaterial);
				}
			}
			for (int i = 1; i <= 3; i++)
			{
				if (Cell(rule, "material_id_" + i) > 0)
				{
					AddWeapon(r.account.weapons, Cell(rule, "material_id_" + i), -Cell(rule, "material_count_" + i));
				}
			}
			r.account.silver -= cost;
			on[1]++;
			return new Dictionary<string, object> { { "COST", cost }, { "WEAPON_ID", id }, { "STRENGTH_GRADE", on[1] }, { "EQUIP_CHARACTER_SRL", c.srl } };
		}
	}
}
