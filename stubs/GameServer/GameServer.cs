// Stands in for the game's server: an HTTP listener on 127.0.0.1 that serves the files under
// /bundles/Android/ and answers the game's POST forms with JSON, as NetworkManager frames them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// Marks a method of GameServer as the answer to one request target: Dictionary&lt;string, object&gt; Name(Request r).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class TargetAttribute : Attribute
	{
		public string name;

		public TargetAttribute(string name)
		{
			this.name = name;
		}
	}

	/// <summary>
	/// One POST as the handler sees it: the form fields and the account of the session (or of the form's gsn).
	/// </summary>
	public class Request
	{
		public string target;
		public Dictionary<string, string> form;
		public Account account;
		public string sessionId;

		public string this[string field]
		{
			get { string v; return form.TryGetValue(field, out v) ? v : string.Empty; }
		}

		public int Int(string field)
		{
			int v;
			return int.TryParse(this[field], out v) ? v : 0;
		}

		public long Long(string field)
		{
			long v;
			return long.TryParse(this[field], out v) ? v : 0;
		}
	}

	public partial class GameServer
	{
		/// <summary>ERROR answered for a target this stand-in does not know, or a form it cannot use.</summary>
		public const int ErrUnknownTarget = 1;
		/// <summary>ERROR answered when the request names no account this server holds (GAMEERR_057).</summary>
		public const int ErrNoAccount = 57;
		/// <summary>ERROR answered by createUser* for a name another account already has.</summary>
		public const int ErrNameTaken = 2;

		public readonly Dictionary<long, Account> accounts = new Dictionary<long, Account>();
		/// <summary>Every POST received, in order: (target, form). Tests read it.</summary>
		public readonly List<KeyValuePair<string, Dictionary<string, string>>> received = new List<KeyValuePair<string, Dictionary<string, string>>>();
		public readonly GameData data;
		public readonly object sync = new object();

		readonly Dictionary<string, MethodInfo> targets = new Dictionary<string, MethodInfo>();
		readonly Dictionary<string, long> sessions = new Dictionary<string, long>();
		readonly string statePath;
		static readonly JsonSerializerOptions stateOptions = new JsonSerializerOptions { IncludeFields = true };
		readonly string bundleFolder = Path.Combine(AppContext.BaseDirectory, "bundles");
		HttpListener listener;
		Thread thread;
		long nextGsn = 1000;
		long nextSession = 1;

		public int port { get; private set; }

		/// <summary>The address the game posts to, ending in "/".</summary>
		public string url { get { return "http://127.0.0.1:" + port + "/"; } }

		/// <summary>
		/// gameDbPath: the game's table asset (Resources/&lt;profile&gt;/gamedb/gamedb_JAPAN.json); the server reads the
		/// same balance settings and level table the game does. statePath: a file the accounts are kept in
		/// between runs (read here, written after each request), with the operator's settings beside it. Either
		/// may be null.
		/// </summary>
		public GameServer(string gameDbPath, string statePath = null)
		{
			data = new GameData(gameDbPath);
			this.statePath = statePath;
			ReadOperatorSettings();
			if (statePath != null && File.Exists(statePath))
			{
				foreach (Account a in JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(statePath), stateOptions))
				{
					accounts[a.gsn] = a;
					nextGsn = Math.Max(nextGsn, a.gsn + 1);
				}
			}
			foreach (MethodInfo m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				TargetAttribute t = m.GetCustomAttribute<TargetAttribute>();
				if (t != null)
				{
					targets[t.name] = m;
				}
			}
		}

		/// <summary>Listens on 127.0.0.1:port; port 0 takes a free one.</summary>
		public void Start(int port)
		{
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			this.port = port;
			listener = new HttpListener();
			listener.Prefixes.Add(url);
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Answer(ctx);
				}
				catch (Exception e)
				{
					Console.Error.WriteLine("[GameServer] " + e);
					// A response gone with the listener or the client (disposed, already sent) is dropped.
					if (!listener.IsListening || e is ObjectDisposedException || e is InvalidOperationException)
						continue;
					ctx.Response.StatusCode = 500;
				}
				ctx.Response.Close();
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			string path = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
			if (ctx.Request.HttpMethod == "GET")
			{
				string file = Path.GetFullPath(Path.Combine(bundleFolder, path.StartsWith("bundles/") ? path.Substring(8) : "\0"));
				if (!file.StartsWith(bundleFolder) || !File.Exists(file))
				{
					ctx.Response.StatusCode = 404;
					return;
				}
				Write(ctx, File.ReadAllBytes(file));
				return;
			}

			string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			Request r = new Request { target = path, form = ParseForm(body) };
			Dictionary<string, object> answer;
			lock (sync)
			{
				received.Add(new KeyValuePair<string, Dictionary<string, string>>(path, r.form));
				r.sessionId = SessionOf(ctx.Request.Headers["Cookie"]);
				long gsn;
				if (r.sessionId == null || !sessions.TryGetValue(r.sessionId, out gsn))
				{
					gsn = r.Long("gsn");
				}
				accounts.TryGetValue(gsn, out r.account);
				PayArenaRewards();

				MethodInfo m;
				answer = targets.TryGetValue(path, out m)
					? (Dictionary<string, object>)m.Invoke(this, new object[] { r })
					: Error(ErrUnknownTarget);

				// A session is opened for the account the request ended on, and sent back as the cookie.
				if (r.account != null && (r.sessionId == null || !sessions.ContainsKey(r.sessionId) || sessions[r.sessionId] != r.account.gsn))
				{
					r.sessionId = "sid" + nextSession++;
					sessions[r.sessionId] = r.account.gsn;
					ctx.Response.Headers["Set-Cookie"] = "SESSION=" + r.sessionId;
				}
				if (statePath != null)
				{
					File.WriteAllText(statePath, JsonSerializer.Serialize(accounts.Values.ToList(), stateOptions));
				}
			}
			byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
			ctx.Response.ContentType = "application/json; charset=utf-8";
			if ((ctx.Request.Headers["Accept-Encoding"] ?? string.Empty).Contains("gzip"))
			{
				MemoryStream ms = new MemoryStream();
				using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true))
				{
					gz.Write(bytes, 0, bytes.Length);
				}
				bytes = ms.ToArray();
				ctx.Response.Headers["Content-Encoding"] = "gzip";
			}
			Write(ctx, bytes);
		}

		static void Write(HttpListenerContext ctx, byte[] bytes)
		{
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		}

		static string SessionOf(string cookie)
		{
			if (string.IsNullOrEmpty(cookie))
			{
				return null;
			}
			foreach (string part in cookie.Split(';'))
			{
				string p = part.Trim();
				if (p.StartsWith("SESSION="))
				{
					return p.Substring(8);
				}
			}
			return null;
		}

		static Dictionary<string, string> ParseForm(string body)
		{
			Dictionary<string, string> form = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
				form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
			return form;
		}

		public static Dictionary<string, object> Error(int code)
		{
			return new Dictionary<string, object> { { "ERROR", code } };
		}

		/// <summary>The server's date-time text, as the game's DateTime.Parse reads it.</summary>
		public static string Time(DateTime t)
		{
			return t.ToString("yyyy-MM-dd HH:mm:ss");
		}

		/// <summary>What a new account starts with.</summary>
		public const int StartCrystal = 50, StartSilver = 1000;

		/// <summary>Registers a new account under a fresh gsn, with the starting currencies and full AP.</summary>
		public Account NewAccount(string name, string deviceId)
		{
			Account a = new Account
			{
				gsn = nextGsn++,
				name = name,
				deviceId = deviceId,
				tutorial = 1,
				crystal = StartCrystal,
				silver = StartSilver,
				ap = data.MaxAp(0),
				apUpdated = DateTime.Now,
			};
			accounts[a.gsn] = a;
			return a;
		}

		public Account FindByName(string name)
		{
			return accounts.Values.FirstOrDefault(a => a.name == name);
		}

		public Account FindByDevice(string deviceId)
		{
			return accounts.Values.FirstOrDefault(a => a.deviceId == deviceId);
		}
	}
}
