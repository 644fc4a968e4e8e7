// Stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	/// <summary>Int, float and string preferences by key; every change is written to the file at once.</summary>
	public static class PlayerPrefs
	{
		/// <summary>The file's form: one table per value type.</summary>
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { WriteIndented = true, NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals };
		static Store s_Store;
		static string s_Path;
		static readonly object s_Lock = new object();

		/// <summary>The store of the current persistentDataPath (read again when the host moves it).</summary>
		static Store Current
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (s_Store == null || path != s_Path)
				{
					s_Path = path;
					s_Store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), s_Json) ?? new Store() : new Store();
				}
				return s_Store;
			}
		}

		static void Remove(Store s, string key)
		{
			s.ints.Remove(key);
			s.floats.Remove(key);
			s.strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			lock (s_Lock)
			{
				Store s = Current;
				Remove(s, key);
				s.ints[key] = value;
				// Writes the file on every change, unlike Unity, which writes only on Save or when
				// the application quits.
				Save();
			}
		}

		public static void SetFloat(string key, float value)
		{
			lock (s_Lock)
			{
				Store s = Current;
				Remove(s, key);
				s.floats[key] = value;
				Save();
			}
		}

		public static void SetString(string key, string value)
		{
			lock (s_Lock)
			{
				Store s = Current;
				Remove(s, key);
				s.strings[key] = value ?? "";
				Save();
			}
		}

		public static int GetInt(string key, int defaultValue = 0)
		{
			lock (s_Lock)
			{
				int v;
				return Current.ints.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			lock (s_Lock)
			{
				float v;
				return Current.floats.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static string GetString(string key, string defaultValue = "")
		{
			lock (s_Lock)
			{
				string v;
				return Current.strings.TryGetValue(key, out v) ? v : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (s_Lock)
			{
				Store s = Current;
				return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (s_Lock)
			{
				Remove(Current, key);
				Save();
			}
		}

		public static void DeleteAll()
		{
			lock (s_Lock)
			{
				Store s = Current;
				s.ints.Clear();
				s.floats.Clear();
				s.strings.Clear();
				Save();
			}
		}

		/// <summary>Writes the file.</summary>
		public static void Save()
		{
			lock (s_Lock)
			{
				Store s = Current;
				Directory.CreateDirectory(Path.GetDirectoryName(s_Path));
				File.WriteAllText(s_Path, JsonSerializer.Serialize(s, s_Json));
			}
		}
	}
}
