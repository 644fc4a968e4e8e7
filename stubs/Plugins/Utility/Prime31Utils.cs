// Stand-in for Prime31's Utils (P31 plug-in helpers): logging an object.
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		/// <summary>Logs the object as JSON (dictionaries and lists with their contents).</summary>
		public static void logObject(object obj)
		{
			Debug.Log(MiniJSON.Json.Serialize(obj));
		}
	}
}
