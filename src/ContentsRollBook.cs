/*
 * Keeps a flag in player prefs for each contents code that records whether it has been checked.
 * Check writes and saves the flag only the first time.
 */
using UnityEngine;
public static class ContentsRollBook {
	static string prefKey(string contentsCode) {
		return "rollbook_"+contentsCode;
	}
	public static bool HaveEverChecked(string contentsCode) {
		return PlayerPrefsWrapper.GetInt(prefKey(contentsCode), 0) != 0;
	}
	public static void Check(string contentsCode) {
		if ( HaveEverChecked(contentsCode) == false ) {
			PlayerPrefsWrapper.SetInt(prefKey(contentsCode), 1);
			PlayerPrefsWrapper.Save();
		}
	}
}
