// The start: does the engine host's part. Sets the engine up (Resources, persistentDataPath, the
// scene table), starts the game server stand-in, loads scene Init, and carries out the typed commands
// that stand in for the player's taps.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Player
{
	public class Host
	{
		/// <summary>The in-process server, null when the player uses a running one.</summary>
		public readonly GameServer.GameServer server;
		public readonly string serverUrl;

		/// <summary>
		/// dataDir: the persistentDataPath folder. serverUrl: a running server, or null to start one here on
		/// port (-1: the launch profile's port, 0: a free one).
		/// </summary>
		public Host(string dataDir, string serverUrl = null, int port = -1)
		{
			Directory.CreateDirectory(dataDir);
			Engine.ResourcesPath = FindResources();
			Engine.PersistentDataPath = dataDir;
			Engine.SceneLoader = Scenes.Build;
			Engine.SceneNames = Scenes.table.Keys.ToList();

			LaunchConfig config = Resources.Load<LaunchConfig>("LaunchConfig");
			LaunchProfile profile = config.Profile;
			if (serverUrl == null)
			{
				server = new GameServer.GameServer(System.IO.Path.Combine(Engine.ResourcesPath, config.profileName, "gamedb", "gamedb_JAPAN.json"), System.IO.Path.Combine(dataDir, "server.json"));
				try
				{
					server.Start(port < 0 ? new Uri(profile.serverUrl).Port : port);
				}
				catch (System.Net.HttpListenerException)
				{
					// The profile's port is taken: a free one instead.
					server.Start(0);
				}
				serverUrl = server.url;
			}
			// The loaded profile is the one the game reads (Resources hands out the same object): it is
			// pointed at the server actually used.
			this.serverUrl = serverUrl.TrimEnd('/') + "/";
			profile.serverUrl = this.serverUrl;
			profile.assetBundleUrl = this.serverUrl + "bundles";
			// A start is a fresh process: the game's settings cache is read from this data folder (Init.Awake
			// only reads it when no earlier start in this process has).
			PlayerPrefsWrapper.Create();
			Application.LoadLevel("Init");
		}

		/// <summary>The Resources folder: beside the binary, above it, above the working folder, or in the repository this file was built from.</summary>
		static string FindResources([CallerFilePath] string source = "")
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory(), System.IO.Path.GetDirectoryName(source) })
			{
				for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					string r = System.IO.Path.Combine(d.FullName, "Resources");
					if (File.Exists(System.IO.Path.Combine(r, "LaunchConfig.json")))
					{
						return r;
					}
				}
			}
			throw new DirectoryNotFoundException("Resources/LaunchConfig.json not found");
		}

		/// <summary>Carries out one command line; returns what it prints.</summary>
		public string Run(string line)
		{
			List<string> words = Split(line);
			if (words.Count == 0)
			{
				return string.Empty;
			}
			string rest = string.Join(" ", words.Skip(1));
			switch (words[0])
			{
				case "show":
					return Show(rest == "sprites");
				case "tap":
					Tap(rest);
					return string.Empty;
				case "send":
					Find(words[1]).SendMessage(words[2], words.Count > 3 ? string.Join(" ", words.Skip(3)) : null, SendMessageOptions.DontRequireReceiver);
					return string.Empty;
				case "type":
					Type(Find(words[1]), string.Join(" ", words.Skip(2)));
					return string.Empty;
				case "key":
					Key(Enum.Parse<KeyCode>(words[1]));
					return string.Empty;
				case "flick":
					return Flick(Find(words[1]), float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture), float.Parse(words[3], System.Globalization.CultureInfo.InvariantCulture));
				case "wait":
					Wait(float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
					return string.Empty;
				case "quit":
					// A second of frames after the quit lets the logout it sends go out.
					Application.Quit();
					for (int i = 0; i < 30; i++)
					{
						Step();
					}
					return string.Empty;
				default:
					return "unknown command: " + words[0];
			}
		}

		/// <summary>Runs frames for that much simulated time.</summary>
		public void Wait(float seconds)
		{
			for (float t = 0f; t < seconds && !Engine.QuitRequested; t += Engine.FrameDelta)
			{
				Step();
			}
		}

		/// <summary>
		/// One frame. The server answers in real time while frames cost none, so each frame also lets a
		/// millisecond pass: the game's 10 s request timeout is then at least 0.3 s of real time.
		/// </summary>
		static void Step(Action input = null)
		{
			Engine.Step(input);
			Thread.Sleep(1);
		}

		/// <summary>Runs frames until the condition holds (or the simulated time runs out); true if it held.</summary>
		public bool WaitFor(Func<bool> condition, float seconds)
		{
			for (float t = 0f; t < seconds && !Engine.QuitRequested; t += Engine.FrameDelta)
			{
				if (condition())
				{
					return true;
				}
				Step();
			}
			return condition();
		}

		/// <summary>
		/// A finger pressed on the object's screen point (the view of the camera that draws its layer) for a frame and
		/// lifted, as the engine's Input reports it, and what NGUI sends to the object at the path in the lift's frame (OnClick).
		/// Only what a finger reaches (what show lists) is tapped; anything else is refused with no step.
		/// </summary>
		static void Tap(string path)
		{
			GameObject go = Find(path);
			if (!Tappable(go))
			{
				throw new ArgumentException("not tappable (show does not list it): " + path);
			}
			Camera cam = NGUITools.FindCameraForLayer(go.layer);
			cam = cam != null ? cam : Camera.main;
			Vector3 at = cam != null ? cam.WorldToScreenPoint(go.transform.position) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
			at.z = 0f;
			Input.SetMousePosition(at);
			Input.SetTouches(new Touch { position = at, phase = TouchPhase.Began });
			Input.SetMouseButton(0, true);
			Step();
			Input.SetTouches(new Touch { position = at, phase = TouchPhase.Ended });
			Input.SetMouseButton(0, false);
			// The finger lifts on what is at the path now (the press's frame may have rebuilt a list), and NGUI's
			// click comes in the lift's frame: a level it loads starts in the next one, as in Unity.
			GameObject target = Lookup(path);
			Step(() => UICamera.Notify(target, "OnClick", null));
		}

		/// <summary>
		/// A finger pressed on the object's screen point (the main camera's view of it), dragged by (dx, dy)
		/// pixels over a few frames and lifted; returns where it pressed and lifted.
		/// </summary>
		static string Flick(GameObject go, float dx, float dy)
		{
			Vector3 from = Camera.main.WorldToScreenPoint(go.transform.position);
			from.z = 0f;
			const int moves = 5;
			for (int i = 0; i <= moves + 1; i++)
			{
				Vector3 at = from + new Vector3(dx, dy, 0f) * Mathf.Min(i, moves) / moves;
				bool moved = i > 0 && i <= moves;
				Input.SetTouches(new Touch { position = at, deltaPosition = moved ? new Vector2(dx, dy) / moves : Vector2.zero, phase = i == 0 ? TouchPhase.Began : moved ? TouchPhase.Moved : TouchPhase.Ended });
				Input.SetMousePosition(at);
				Input.SetMouseButton(0, i <= moves);
				Step();
			}
			Step();
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "pressed {0:F0},{1:F0} lifted {2:F0},{3:F0}\n", from.x, from.y, from.x + dx, from.y + dy);
		}

		/// <summary>A key (Escape: Android's back key) pressed for a frame and released, as the engine's Input reports it.</summary>
		static void Key(KeyCode key)
		{
			Input.SetKey(key, true);
			Step();
			Input.SetKey(key, false);
			Step();
		}

		/// <summary>UIInput.text, then a typed new line submits it as NGUI does.</summary>
		static void Type(GameObject go, string text)
		{
			// A label the code reads as the field (no UIInput of its own) gets an input writing to it.
			UIInput input = go.GetComponents<UIInput>().FirstOrDefault();
			if (input == null)
			{
				UILabel label = go.GetComponents<UILabel>().FirstOrDefault();
				input = go.AddComponent<UIInput>();
				input.label = label ?? input.label;
			}
			input.text = text;
			UICamera.Notify(input.gameObject, "OnInput", "\n");
		}

		/// <summary>The active scene's visible labels (and with sprites its visible sprites: badges, marks) and tappable objects, with their paths.</summary>
		public string Show(bool sprites = false)
		{
			StringBuilder sb = new StringBuilder("scene " + Application.loadedLevelName + "\n");
			foreach (Transform root in Roots())
			{
				foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
				{
					if (label.enabled && !string.IsNullOrEmpty(label.text))
					{
						sb.Append("  label ").Append(Path(label.transform)).Append(": ").Append(label.text.Replace("\n", " ")).Append('\n');
					}
				}
				foreach (UISprite sprite in sprites ? root.GetComponentsInChildren<UISprite>() : new UISprite[0])
				{
					if (sprite.enabled && sprite.alpha > 0f)
					{
						sb.Append("  sprite ").Append(Path(sprite.transform)).Append(": ").Append(sprite.spriteName).Append('\n');
					}
				}
				foreach (Transform t in root.GetComponentsInChildren<Transform>())
				{
					if (Tappable(t.gameObject))
					{
						sb.Append("  tap ").Append(Path(t)).Append('\n');
					}
				}
			}
			return sb.ToString();
		}

		/// <summary>What a finger reaches: an active object whose collider is on (NGUI's raycast skips one that is off).</summary>
		static bool Tappable(GameObject go)
		{
			// GetComponents: a lenient object's GetComponent would add what it looks for.
			Collider[] colliders = go.GetComponents<Collider>();
			return go.activeInHierarchy && (colliders.Length > 0 ? colliders.Any(c => c.enabled) : go.GetComponents<UIButtonMessage>().Length + go.GetComponents<UIEventListener>().Length > 0);
		}

		static IEnumerable<Transform> Roots()
		{
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
		}

		/// <summary>"root/child/...": a child that is not the first of its name among its siblings is "name#n", n its place among them.</summary>
		public static string Path(Transform t)
		{
			if (t.parent == null)
			{
				return t.name;
			}
			int n = 0;
			for (int i = 0; t.parent.GetChild(i) != t; i++)
			{
				n += t.parent.GetChild(i).name == t.name ? 1 : 0;
			}
			return Path(t.parent) + "/" + t.name + (n > 0 ? "#" + n : string.Empty);
		}

		/// <summary>The live object at the path "root/child/..." (looked up without adding anything).</summary>
		public static GameObject Find(string path)
		{
			return Lookup(path) ?? throw new ArgumentException("no object " + path);
		}

		/// <summary>The live object at the path, or null.</summary>
		static GameObject Lookup(string path)
		{
			foreach (Transform root in Roots())
			{
				Transform t = path == root.name ? root : path.StartsWith(root.name + "/") ? Child(root, path.Substring(root.name.Length + 1)) : null;
				if (t != null)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		static Transform Child(Transform t, string path)
		{
			foreach (string part in path.Split('/'))
			{
				// "name#n": the n-th sibling of that name after the first.
				int mark = part.LastIndexOf('#'), n = 0;
				string name = mark > 0 && int.TryParse(part.Substring(mark + 1), out n) ? part.Substring(0, mark) : part;
				Transform next = null;
				for (int i = 0; i < t.childCount && next == null; i++)
				{
					if (t.GetChild(i).name == name && n-- == 0)
					{
						next = t.GetChild(i);
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		/// <summary>Words split at spaces; "double quotes" keep spaces in one word.</summary>
		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder w = new StringBuilder();
			bool quoted = false, any = false;
			foreach (char ch in line.Trim())
			{
				if (ch == '"')
				{
					quoted = !quoted;
					any = true;
				}
				else if (ch == ' ' && !quoted)
				{
					if (any)
					{
						words.Add(w.ToString());
					}
					w.Clear();
					any = false;
				}
				else
				{
					w.Append(ch);
					any = true;
				}
			}
			if (any)
			{
				words.Add(w.ToString());
			}
			return words;
		}
	}
}
