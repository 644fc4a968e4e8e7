// Stand-in for EncryptedPlayerPrefs (the Unify-wiki script): the values are kept in PlayerPrefs,
// without a cipher.
using UnityEngine;

/// <summary>Strings kept in PlayerPrefs under their own keys.</summary>
public static class EncryptedPlayerPrefs
{
	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(key, defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
}
