// Stand-in for the Unity engine: Application, the level loads and this (Android) player's settings.
using System.IO;

namespace UnityEngine
{
	/// <summary>Level loading through the host's scene loader, paths the host sets, platform Android.</summary>
	public static class Application
	{
		internal static string s_LoadedLevelName = "";
		internal static int s_LoadedLevel = -1;
		internal static LogCallback s_LogCallback;

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static string unityVersion { get { return "4.6.9f1"; } }
		public static string version = "1.0";
		public static string bundleIdentifier = "com.example.game";
		public static int targetFrameRate = -1;
		public static bool runInBackground;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Stand-in only: the URLs OpenURL was asked to open, last one.</summary>
		public static string lastOpenedURL;

		public static string persistentDataPath { get { return Folder(Engine.PersistentDataPath); } }
		public static string temporaryCachePath { get { return Folder(Engine.TemporaryCachePath); } }
		public static string dataPath { get { return Path.GetDirectoryName(Engine.ResourcesPath.TrimEnd('/', '\\')); } }
		public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

		static string Folder(string path)
		{
			Directory.CreateDirectory(path);
			return path;
		}

		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static int loadedLevel { get { return s_LoadedLevel; } }
		/// <summary>True while a level load runs: the old scene torn down, the new one built.</summary>
		public static bool isLoadingLevel { get { return Engine.s_Loading; } }

		public static void LoadLevel(string name) { Load(name, false); }
		public static void LoadLevel(int index) { Load(LevelName(index), false); }
		public static void LoadLevelAdditive(string name) { Load(name, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Load(name, false); }
		public static AsyncOperation LoadLevelAsync(int index) { return Load(LevelName(index), false); }

		static string LevelName(int index)
		{
			return index >= 0 && index < Engine.SceneNames.Count ? Engine.SceneNames[index] : index.ToString();
		}

		static AsyncOperation Load(string name, bool additive)
		{
			var op = new AsyncOperation { m_Level = name, m_Additive = additive };
			Engine.QueueLoad(op);
			return op;
		}

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("Application.OpenURL: " + url);
		}

		/// <summary>Sends OnApplicationQuit and ends the host's frame loop.</summary>
		public static void Quit()
		{
			Engine.RequestQuit();
		}

		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}

		internal static void Reset()
		{
			s_LoadedLevelName = "";
			s_LoadedLevel = -1;
			s_LogCallback = null;
			lastOpenedURL = null;
			targetFrameRate = -1;
		}
	}

	/// <summary>The platforms the code tells apart.</summary>
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	/// <summary>The device language.</summary>
	public enum SystemLanguage
	{
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Japanese = 22,
		Korean = 23,
		Spanish = 34,
		Unknown = 42
	}

	/// <summary>How the device reaches the internet.</summary>
	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}
}
