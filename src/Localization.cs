using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's string table (its own copy of NGUI's Localization). The built-in table
/// Resources/Localization.txt is read on first use; LoadAssetStringTable adds the table shipped
/// with the game data. Both are "KEY = value" lines, "\n" in a value is a line break. A key that
/// is in neither table reads as itself.
/// </summary>
public class Localization : MonoBehaviour
{
	const string builtInTable = "Localization";
	const string assetTable = "stringtable_JAPAN";

	static Localization mInstance;

	Dictionary<string, string> mDictionary = new Dictionary<string, string>();

	/// <summary>
	/// Created on first use and kept across scene loads.
	/// </summary>
	public static Localization instance
	{
		get
		{
			if (mInstance == null)
			{
				GameObject go = new GameObject("_Localization");
				DontDestroyOnLoad(go);
				mInstance = go.AddComponent<Localization>();
				mInstance.Load(Resources.Load(builtInTable, typeof(TextAsset)) as TextAsset);
			}
			return mInstance;
		}
	}

	/// <summary>
	/// Adds the table that comes with the game data (bundle group "gamedb"); its keys replace the
	/// built-in ones.
	/// </summary>
	public void LoadAssetStringTable()
	{
		Load(AssetBundleManager.instance.LoadAssetBundle("gamedb", assetTable) as TextAsset);
	}

	public string Get(string key)
	{
		string value;
		if (key != null && mDictionary.TryGetValue(key, out value))
			return value;
		return key;
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}

	public static string LocalizeFormat(string key, params object[] args)
	{
		return string.Format(instance.Get(key), args);
	}

	void Load(TextAsset asset)
	{
		if (asset == null || string.IsNullOrEmpty(asset.text))
			return;

		foreach (string line in asset.text.Split('\n'))
		{
			int eq = line.IndexOf('=');
			if (eq <= 0 || line.StartsWith("//"))
				continue;
			string value = line.Substring(eq + 1).TrimEnd();
			mDictionary[line.Substring(0, eq).Trim()] = (value.StartsWith(" ") ? value.Substring(1) : value).Replace("\\n", "\n");
		}
	}
}
