/*
 * Two static helpers: a test for membership in a fixed set of base ids, and a parser from hex text
 * to Color.
 */
using UnityEngine;

public class CommonHelper
{

	public static bool IsEnterLimitBaseId(int baseId)
	{
		switch (baseId)
		{
		case 1000106:
		case 1000206:
		case 1000306:
		case 1000406:
		case 1000506:
		case 1000606:
			return true;

		default:
			return false;
		}
	}

	/// <summary>
	/// Reads the first eight characters as RRGGBBAA pairs, so "FF000080" gives red at alpha
	/// 128/255; shorter input makes Substring throw.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		byte alpha = byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r, g, b, alpha);
	}
}
