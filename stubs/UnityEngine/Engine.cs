// Stand-in for the Unity engine: the frame loop the host (player, tests) drives; no such class exists in Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	/// <summary>Runs frames in simulated time: Start, Update, coroutines, Invoke timers, FixedUpdate and physics, LateUpdate, end of frame, destroys, level loads.</summary>
	public static class Engine
	{
		/// <summary>Simulated seconds a frame lasts (before Time.timeScale).</summary>
		public static float FrameDelta = 1f / 30f;
		/// <summary>The host's scene builder: makes the named scene's objects, false when there is no such scene.</summary>
		public static Func<string, bool> SceneLoader;
		/// <summary>The scene names in build order (Application.LoadLevel(index), loadedLevel).</summary>
		public static List<string> SceneNames = new List<string>();
		/// <summary>The folder Resources.Load reads.</summary>
		public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
		/// <summary>Application.persistentDataPath / temporaryCachePath.</summary>
		public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent");
		public static string TemporaryCachePath = Path.Combine(Path.GetTempPath(), "unity-cache");
		/// <summary>Debug.isDebugBuild.</summary>
		public static bool IsDebugBuild;
		/// <summary>Set by Application.Quit: Run stops.</summary>
		public static bool QuitRequested { get; private set; }

		/// <summary>Every GameObject made (scene objects and asset templates); destroyed ones are dropped at the end of the frame.</summary>
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static bool s_DeferAwake;
		static bool s_InFrame;
		internal static bool s_Loading;
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static readonly List<AsyncOperation> s_Loads = new List<AsyncOperation>();

		class Timer
		{
			public MonoBehaviour owner;
			public string method;
			public float due, rate;
		}

		static readonly List<Timer> s_Timers = new List<Timer>();

		/// <summary>Runs up to the given number of frames; stops early after Application.Quit.</summary>
		public static void Run(int frames)
		{
			for (int i = 0; i < frames && !QuitRequested; i++)
				Step();
		}

		static int s_Downloads;

		/// <summary>WWW counts its requests in flight: a frame first waits (in real time, 30 s at most) until they are answered, so the network answers within a frame of simulated time.</summary>
		internal static void DownloadStarted()
		{
			Interlocked.Increment(ref s_Downloads);
		}

		internal static void DownloadFinished()
		{
			Interlocked.Decrement(ref s_Downloads);
		}

		/// <summary>One frame.</summary>
		public static void Step()
		{
			Step(null);
		}

		/// <summary>One frame whose input the host delivers before Update (what NGUI sends in that frame): a level it loads comes at the frame's end.</summary>
		public static void Step(Action input)
		{
			var waited = System.Diagnostics.Stopwatch.StartNew();
			while (Volatile.Read(ref s_Downloads) > 0 && waited.Elapsed.TotalSeconds < 30)
				Thread.Sleep(1);
			s_InFrame = true;
			try
			{
				Time.BeginFrame(FrameDelta);
				AndroidJavaHost.DeliverMessages();
				RunStarts();
				input?.Invoke();
				Each("Update");
				Animation.SendAllEvents();
				Scheduler.Resume(Scheduler.Phase.Update);
				RunTimers();
				while (Time.NextFixedStep())
				{
					Each("FixedUpdate");
					try
					{
						Physics.Simulate(Time.fixedDeltaTime);
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
					Scheduler.Resume(Scheduler.Phase.Fixed);
				}
				Time.EndFixedSteps();
				Each("LateUpdate");
				Scheduler.Resume(Scheduler.Phase.EndOfFrame);
				RunDestroys();
				RunLoads();
				s_Objects.RemoveAll(go => go.m_Destroyed);
			}
			finally
			{
				s_InFrame = false;
			}
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.isLive;
		}

		/// <summary>Start for each running script that has not started yet (also those made by other Starts).</summary>
		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				{
					if (mb.m_Started || !Runs(mb))
						continue;
					mb.m_Started = true;
					any = true;
					mb.Message("Start");
				}
				if (!any)
					break;
			}
		}

		static void Each(string message)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (mb.m_Started && Runs(mb))
					mb.Message(message);
			s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
		}

		/// <summary>Sends a message to every running script (OnApplicationPause, OnApplicationFocus, ...).</summary>
		public static void Broadcast(string message, object arg = null)
		{
			foreach (MonoBehaviour mb in s_Behaviours.ToArray())
				if (!mb.m_Destroyed && mb.m_GameObject.isLive)
					mb.Message(message, arg);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_Timers.Add(new Timer { owner = owner, method = method, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			s_Timers.RemoveAll(t => t.owner == (object)owner && (method == null || t.method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return s_Timers.Exists(t => t.owner == (object)owner && (method == null || t.method == method));
		}

		static void RunTimers()
		{
			foreach (Timer t in s_Timers.ToArray())
			{
				if (t.owner == null)
				{
					s_Timers.Remove(t);
					continue;
				}
				if (t.due > Time.time || !s_Timers.Contains(t))
					continue;
				if (t.rate > 0f)
					t.due += t.rate;
				else
					s_Timers.Remove(t);
				if (t.owner.m_GameObject.isLive)
					t.owner.Message(t.method);
			}
		}

		internal static void ScheduleDestroy(Object obj, float at)
		{
			s_Destroys.Add(new KeyValuePair<Object, float>(obj, at));
		}

		static void RunDestroys()
		{
			foreach (var pair in s_Destroys.ToArray())
			{
				if (pair.Value > Time.time)
					continue;
				s_Destroys.Remove(pair);
				if (pair.Key != null)
					pair.Key.DestroyNow();
			}
		}

		/// <summary>Application.LoadLevel*: done at the end of the frame (at once when called outside one).</summary>
		internal static void QueueLoad(AsyncOperation op)
		{
			s_Loads.Add(op);
			if (!s_InFrame && !s_Loading)
				RunLoads();
		}

		static void RunLoads()
		{
			foreach (AsyncOperation op in s_Loads.ToArray())
			{
				if (!op.allowSceneActivation)
				{
					op.m_Progress = 0.9f;
					continue;
				}
				s_Loads.Remove(op);
				s_Loading = true;
				try
				{
					LoadNow(op.m_Level, op.m_Additive);
				}
				finally
				{
					s_Loading = false;
				}
				op.m_Progress = 1f;
				op.m_IsDone = true;
			}
		}

		/// <summary>Destroys the roots not kept by DontDestroyOnLoad, has the host build the scene, wakes it, sends OnLevelWasLoaded.</summary>
		static void LoadNow(string level, bool additive)
		{
			if (!additive)
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.m_InScene && go.m_Transform.m_Parent == null && !go.m_DontDestroy)
						go.DestroyNow();
			int index = SceneNames.IndexOf(level);
			if (!additive)
			{
				Application.s_LoadedLevelName = level;
				Application.s_LoadedLevel = index;
				Time.LevelLoaded();
			}
			bool ok = false;
			s_DeferAwake = true;
			try
			{
				ok = SceneLoader != null && SceneLoader(level);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				s_DeferAwake = false;
			}
			if (!ok)
				Debug.LogError("Level '" + level + "' couldn't be loaded because it has not been added to the build settings.");
			foreach (GameObject go in s_Objects.ToArray())
				if (go.lenient && !go.m_Destroyed && go.m_Transform.root.m_GameObject.m_InScene)
					foreach (Component c in go.m_Components.ToArray())
						Serialization.FillOnce(c);
			foreach (GameObject go in s_Objects.ToArray())
				if (go.m_Transform.m_Parent == null && go.isLive)
					go.ActivateTree(true);
			if (!additive)
				Broadcast("OnLevelWasLoaded", index);
		}

		internal static void RequestQuit()
		{
			Broadcast("OnApplicationQuit");
			QuitRequested = true;
		}

		/// <summary>For tests: destroys every object, drops timers, coroutines, loads and cached assets, resets time.</summary>
		public static void Reset()
		{
			// The scene's roots go before the ones kept by DontDestroyOnLoad (the managers their OnDestroy may still call).
			foreach (bool kept in new[] { false, true })
				foreach (GameObject go in s_Objects.ToArray())
					if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_DontDestroy == kept)
						go.DestroyNow();
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_Timers.Clear();
			s_Destroys.Clear();
			s_Loads.Clear();
			Scheduler.Clear();
			ScriptableObject.s_All.Clear();
			Resources.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			QuitRequested = false;
			s_DeferAwake = false;
		}
	}
}
