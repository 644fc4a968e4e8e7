/*
 * Keeps settings in one in-memory dictionary, stored in PlayerPrefs as a single JSON string under
 * the class name. Create must run first: it loads that string, or, when it is absent, builds a new
 * dictionary, copies the listed plain PlayerPrefs keys into it and saves. Getters and setters
 * touch only the dictionary, and nothing is written until Save. Before Create, the lookup, set and
 * DeleteKey members throw on the null dictionary, while IsReady, Save and DeleteAll accept it.
 */
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

public static class PlayerPrefsWrapper
{
	/// <summary>
	/// Null until Create. Values read back from JSON may not keep the type they were stored with,
	/// which is why the getters convert instead of casting.
	/// </summary>
	static Dictionary<string, System.Object> _dicObject;

	/// <summary>
	/// The class name is the storage key, so renaming the class makes earlier saved JSON
	/// unreachable.
	/// </summary>
	static string GetName()
	{
		return typeof(PlayerPrefsWrapper).Name;
	}

	public static void Create()
	{
		if (PlayerPrefs.HasKey(GetName()))
		{
			// The stored text must deserialize to a JSON object for the cast below to succeed.
			string jsonText = PlayerPrefs.GetString(GetName(), string.Empty);
			_dicObject = (Dictionary<string, System.Object>)Json.Deserialize(jsonText);
		}
		else
		{
			// No JSON yet: each listed key found in plain PlayerPrefs is copied under the same key
			// with the same value type, and the plain entries are left in place.
			_dicObject = new Dictionary<string, object>();
			#region old Player Pref Conversion to new json format
			// Config members are keyed by their ToString text, which is the same text the plain
			// entries are read under.
			if (PlayerPrefs.HasKey(Config.Config_musicVol.ToString()))
			{
				PlayerPrefsWrapper.SetFloat(Config.Config_musicVol.ToString(), PlayerPrefs.GetFloat(Config.Config_musicVol.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_soundVol.ToString()))
			{
				PlayerPrefsWrapper.SetFloat(Config.Config_soundVol.ToString(), PlayerPrefs.GetFloat(Config.Config_soundVol.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_musicEnable.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_musicEnable.ToString(), PlayerPrefs.GetInt(Config.Config_musicEnable.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_soundEnable.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_soundEnable.ToString(), PlayerPrefs.GetInt(Config.Config_soundEnable.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_pushOption_ap.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_pushOption_ap.ToString(), PlayerPrefs.GetInt(Config.Config_pushOption_ap.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_pushOption_training.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_pushOption_training.ToString(), PlayerPrefs.GetInt(Config.Config_pushOption_training.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_pushOption_taxCrystal.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_pushOption_taxCrystal.ToString(), PlayerPrefs.GetInt(Config.Config_pushOption_taxCrystal.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_pushOption_taxGold.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_pushOption_taxGold.ToString(), PlayerPrefs.GetInt(Config.Config_pushOption_taxGold.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_pushOption_taxSummonStone.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_pushOption_taxSummonStone.ToString(), PlayerPrefs.GetInt(Config.Config_pushOption_taxSummonStone.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_pushOption_freeApRecovery.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_pushOption_freeApRecovery.ToString(), PlayerPrefs.GetInt(Config.Config_pushOption_freeApRecovery.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_pushOption_pvpShield.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_pushOption_pvpShield.ToString(), PlayerPrefs.GetInt(Config.Config_pushOption_pvpShield.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_characterControlType.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_characterControlType.ToString(), PlayerPrefs.GetInt(Config.Config_characterControlType.ToString()));
			}
			if (PlayerPrefs.HasKey(Config.Config_recordControlType.ToString()))
			{
				PlayerPrefsWrapper.SetInt(Config.Config_recordControlType.ToString(), PlayerPrefs.GetInt(Config.Config_recordControlType.ToString()));
			}
			// From here on the keys are literal strings, each copied as int, string or float to
			// match how it is read.
			if (PlayerPrefs.HasKey("LastCheckedPVPRecordID"))
			{
				PlayerPrefsWrapper.SetInt("LastCheckedPVPRecordID", PlayerPrefs.GetInt("LastCheckedPVPRecordID"));
			}
			if (PlayerPrefs.HasKey("BATTLE_MINIMAP"))
			{
				PlayerPrefsWrapper.SetInt("BATTLE_MINIMAP", PlayerPrefs.GetInt("BATTLE_MINIMAP"));
			}
			if (PlayerPrefs.HasKey("toggleSpeed"))
			{
				PlayerPrefsWrapper.SetInt("toggleSpeed", PlayerPrefs.GetInt("toggleSpeed"));
			}
			if (PlayerPrefs.HasKey("PACKAGE_PROMOTION_OPEND_DATE"))
			{
				PlayerPrefsWrapper.SetInt("PACKAGE_PROMOTION_OPEND_DATE", PlayerPrefs.GetInt("PACKAGE_PROMOTION_OPEND_DATE"));
			}
			if (PlayerPrefs.HasKey("AgreeProvision"))
			{
				PlayerPrefsWrapper.SetInt("AgreeProvision", PlayerPrefs.GetInt("AgreeProvision"));
			}
			if (PlayerPrefs.HasKey("LastFriendPVPDate"))
			{
				PlayerPrefsWrapper.SetString("LastFriendPVPDate", PlayerPrefs.GetString("LastFriendPVPDate"));
			}
			if (PlayerPrefs.HasKey("PRELOGINED_CHARACTERNAME"))
			{
				PlayerPrefsWrapper.SetString("PRELOGINED_CHARACTERNAME", PlayerPrefs.GetString("PRELOGINED_CHARACTERNAME"));
			}
			if (PlayerPrefs.HasKey("LastCheckedPVPRecordID_MainMenu"))
			{
				PlayerPrefsWrapper.SetInt("LastCheckedPVPRecordID_MainMenu", PlayerPrefs.GetInt("LastCheckedPVPRecordID_MainMenu"));
			}
			if (PlayerPrefs.HasKey("SaveConfig"))
			{
				PlayerPrefsWrapper.SetInt("SaveConfig", PlayerPrefs.GetInt("SaveConfig"));
			}
			if (PlayerPrefs.HasKey("FRAME_RATE"))
			{
				PlayerPrefsWrapper.SetInt("FRAME_RATE", PlayerPrefs.GetInt("FRAME_RATE"));
			}
			if (PlayerPrefs.HasKey("SetQuality"))
			{
				PlayerPrefsWrapper.SetInt("SetQuality", PlayerPrefs.GetInt("SetQuality"));
			}
			if (PlayerPrefs.HasKey("UseSelectedUnitToday"))
			{
				PlayerPrefsWrapper.SetString("UseSelectedUnitToday", PlayerPrefs.GetString("UseSelectedUnitToday"));
			}
			if (PlayerPrefs.HasKey("SetResolution"))
			{
				PlayerPrefsWrapper.SetFloat("SetResolution", PlayerPrefs.GetFloat("SetResolution"));
			}
			if (PlayerPrefs.HasKey("Unit_2_Open_Msg"))
			{
				PlayerPrefsWrapper.SetInt("Unit_2_Open_Msg", PlayerPrefs.GetInt("Unit_2_Open_Msg"));
			}
			if (PlayerPrefs.HasKey("Unit_3_Open_Msg"))
			{
				PlayerPrefsWrapper.SetInt("Unit_3_Open_Msg", PlayerPrefs.GetInt("Unit_3_Open_Msg"));
			}
			if (PlayerPrefs.HasKey("UnitInventory_SortType"))
			{
				PlayerPrefsWrapper.SetInt("UnitInventory_SortType", PlayerPrefs.GetInt("UnitInventory_SortType"));
			}
			if (PlayerPrefs.HasKey("UnitInventory_Revers"))
			{
				PlayerPrefsWrapper.SetInt("UnitInventory_Revers", PlayerPrefs.GetInt("UnitInventory_Revers"));
			}
			if (PlayerPrefs.HasKey("iOSReceipt"))
			{
				PlayerPrefsWrapper.SetString("iOSReceipt", PlayerPrefs.GetString("iOSReceipt"));
			}
			if (PlayerPrefs.HasKey("iOSItemID"))
			{
				PlayerPrefsWrapper.SetString("iOSItemID", PlayerPrefs.GetString("iOSItemID"));
			}
			if (PlayerPrefs.HasKey("rollbook_Arena"))
			{
				PlayerPrefsWrapper.SetInt("rollbook_Arena", PlayerPrefs.GetInt("rollbook_Arena"));
			}
			if (PlayerPrefs.HasKey("rollbook_PvP"))
			{
				PlayerPrefsWrapper.SetInt("rollbook_PvP", PlayerPrefs.GetInt("rollbook_PvP"));
			}
			if (PlayerPrefs.HasKey("rollbook_Dungeon"))
			{
				PlayerPrefsWrapper.SetInt("rollbook_Dungeon", PlayerPrefs.GetInt("rollbook_Dungeon"));
			}
			if (PlayerPrefs.HasKey("rollbook_InfinityTower"))
			{
				PlayerPrefsWrapper.SetInt("rollbook_InfinityTower", PlayerPrefs.GetInt("rollbook_InfinityTower"));
			}
			if (PlayerPrefs.HasKey("rollbook_BossRaid"))
			{
				PlayerPrefsWrapper.SetInt("rollbook_BossRaid", PlayerPrefs.GetInt("rollbook_BossRaid"));
			}
			#endregion 

			// If none of the listed keys existed, the dictionary is empty. Save then deletes the
			// JSON key, and the next Create runs the migration again.
			Save();
		}
	}

	/// <summary>
	/// Lets callers check that Create has set up the dictionary before they use the key members.
	/// </summary>
	public static bool IsReady()
	{
		return (null != _dicObject);
	}

	public static void Save()
	{
		// An empty or null dictionary removes the stored key rather than writing an empty object,
		// so DeleteAll followed by Save wipes the saved settings.
		if (null != _dicObject &&
		    _dicObject.Count > 0)
		{
			string jsonText = Json.Serialize(_dicObject);
			PlayerPrefs.SetString(GetName(), jsonText);
		}
		else
		{
			PlayerPrefs.DeleteKey(GetName());
		}

		// Flushes PlayerPrefs to disk on both branches.
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Changes memory only. A missing key is ignored, and the change persists at the next Save.
	/// </summary>
	public static void DeleteKey(string key)
	{
		_dicObject.Remove(key);
	}

	/// <summary>
	/// Unlike DeleteKey, this accepts a null dictionary. Only memory is cleared until Save.
	/// </summary>
	public static void DeleteAll()
	{
		if (null != _dicObject)
			_dicObject.Clear();
	}

	/// <summary>
	/// Checks the dictionary only, not plain PlayerPrefs, so plain keys that were not migrated are
	/// not seen.
	/// </summary>
	public static bool HasKey(string key)
	{
		return _dicObject.ContainsKey(key);
	}

	/// <summary>
	/// Returns null both for absent keys and for keys stored with a null value, so the typed
	/// getters give their default in both cases.
	/// </summary>
	public static System.Object GetObject(string key)
	{
		if (_dicObject.ContainsKey(key))
		{
			return _dicObject[key];
		}

		return null;
	}

	/// <summary>
	/// Convert.ToInt32 rounds halves to even, so a stored 2.5 reads as 2 and 3.5 as 4. Numeric
	/// strings such as "12" parse, and other strings throw.
	/// </summary>
	public static int GetInt(string key, int defaultValue = 0)
	{
		System.Object v = GetObject(key);
		if (null != v)
		{
			return Convert.ToInt32(v);
		}

		return defaultValue;
	}

	/// <summary>
	/// Any stored value becomes text, so a stored int 7 reads back as "7".
	/// </summary>
	public static string GetString(string key, string defaultValue = "")
	{
		System.Object v = GetObject(key);
		if (null != v)
		{
			return Convert.ToString(v);
		}

		return defaultValue;
	}

	/// <summary>
	/// A stored int 3 reads back as 3.0. Non-numeric strings throw.
	/// </summary>
	public static float GetFloat(string key, float defaultValue = 0)
	{
		System.Object v = GetObject(key);
		if (null != v)
		{
			return Convert.ToSingle(v);
		}

		return defaultValue;
	}

	/// <summary>
	/// Adds or replaces the entry, even with a different value type. It is written out only at the
	/// next Save.
	/// </summary>
	public static void SetObject(string key, System.Object value)
	{
		_dicObject[key] = value;
	}

	public static void SetInt(string key, int value)
	{
		SetObject(key, value);
	}

	public static void SetString(string key, string value)
	{
		SetObject(key, value);
	}

	public static void SetFloat(string key, float value)
	{
		SetObject(key, value);
	}
}
