// Stand-in for the Unity engine: WWW and WWWForm (real HTTP on a background task, file:// read from disk), AssetBundle and Caching as plain holders.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>A download: GET, or POST of the given bytes/form with headers; done in the background, polled through isDone.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseCookies = false, AutomaticDecompression = System.Net.DecompressionMethods.None });
		readonly string m_Url;
		volatile bool m_Done;
		volatile float m_Progress;
		string m_Error;
		byte[] m_Bytes;
		Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>();
		AssetBundle m_Bundle;

		public WWW(string url) : this(url, null, (IDictionary)null) { }

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }

		public WWW(string url, byte[] postData) : this(url, postData, (IDictionary)null) { }

		public WWW(string url, byte[] postData, Hashtable headers) : this(url, postData, (IDictionary)headers) { }

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, (IDictionary)headers) { }

		WWW(string url, byte[] postData, IDictionary headers)
		{
			m_Url = url;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				ReadFile(url);
				return;
			}
			var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
				request.Content = new ByteArrayContent(postData);
			bool hasContentType = false;
			if (headers != null)
				foreach (DictionaryEntry h in headers)
				{
					string name = h.Key.ToString(), value = h.Value == null ? "" : h.Value.ToString();
					if (name.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
						hasContentType = true;
					if (!request.Headers.TryAddWithoutValidation(name, value) && request.Content != null)
					{
						request.Content.Headers.Remove(name);
						request.Content.Headers.TryAddWithoutValidation(name, value);
					}
				}
			if (request.Content != null && !hasContentType)
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			Engine.DownloadStarted();
			Task.Run(() => Send(request));
		}

		void ReadFile(string url)
		{
			string path = Uri.UnescapeDataString(url.Substring("file://".Length));
			try
			{
				m_Bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				m_Error = "Couldn't open file " + path + ": " + e.Message;
			}
			m_Progress = 1f;
			m_Done = true;
		}

		async Task Send(HttpRequestMessage request)
		{
			try
			{
				using (HttpResponseMessage response = await s_Client.SendAsync(request))
				{
					var headers = new Dictionary<string, string>();
					headers["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
					foreach (var h in response.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					foreach (var h in response.Content.Headers)
						headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					m_ResponseHeaders = headers;
					m_Bytes = await response.Content.ReadAsByteArrayAsync();
					if ((int)response.StatusCode >= 400)
						m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_Error = e.InnerException != null ? e.InnerException.Message : e.Message;
				m_Bytes = new byte[0];
			}
			m_Progress = 1f;
			m_Done = true;
			Engine.DownloadFinished();
		}

		public string url { get { return m_Url; } }

		/// <summary>True once the download has finished, well or not.</summary>
		public bool isDone { get { return m_Done; } }

		public float progress { get { return m_Progress; } }

		/// <summary>Null, or what went wrong (an HTTP status of 400 and above, a failed connection, a missing file).</summary>
		public string error { get { return m_Done ? m_Error : null; } }

		public byte[] bytes { get { return m_Done && m_Bytes != null ? m_Bytes : new byte[0]; } }

		/// <summary>The body as UTF-8 text (a byte order mark dropped).</summary>
		public string text
		{
			get
			{
				byte[] b = bytes;
				int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, skip, b.Length - skip);
			}
		}

		/// <summary>Response headers, names upper-cased.</summary>
		public Dictionary<string, string> responseHeaders { get { return m_Done ? m_ResponseHeaders : new Dictionary<string, string>(); } }

		/// <summary>A new texture of the downloaded image (its size from the PNG/JPEG header).</summary>
		public Texture2D texture
		{
			get
			{
				var t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		public void LoadImageIntoTexture(Texture2D tex) { tex.LoadImage(bytes); }

		/// <summary>A holder for the downloaded bundle (its assets come from Resources).</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (m_Bundle == null && m_Done && m_Error == null)
					m_Bundle = new AssetBundle { name = m_Url, m_Bytes = m_Bytes };
				return m_Bundle;
			}
		}

		public void Dispose() { }

		/// <summary>Downloads the bundle and records the version as cached.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
		{
			Caching.s_Cached.Add(url + "#" + version);
			return new WWW(url);
		}

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }

		/// <summary>Form-style escaping: space as '+', the rest as %XX of the bytes.</summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null)
				return null;
			var sb = new StringBuilder();
			foreach (byte b in e.GetBytes(s))
			{
				char c = (char)b;
				if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_' || c == '.' || c == '*')
					sb.Append(c);
				else if (c == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("x2"));
			}
			return sb.ToString();
		}

		public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }

		public static string UnEscapeURL(string s, Encoding e)
		{
			if (s == null)
				return null;
			var bytes = new List<byte>();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '+')
					bytes.Add((byte)' ');
				else if (s[i] == '%' && i + 2 < s.Length)
				{
					bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
					i += 2;
				}
				else
					bytes.AddRange(e.GetBytes(s[i].ToString()));
			}
			return e.GetString(bytes.ToArray());
		}
	}

	/// <summary>Form fields for a POST: url-encoded, or multipart once binary data is added.</summary>
	public class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Values = new List<byte[]>();
		readonly List<string> m_Files = new List<string>();
		readonly List<string> m_Types = new List<string>();
		bool m_Multipart;
		readonly string m_Boundary = "----UnityForm" + Guid.NewGuid().ToString("N").Substring(0, 16);

		public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Names.Add(fieldName);
			m_Values.Add(e.GetBytes(value ?? ""));
			m_Files.Add(null);
			m_Types.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			m_Multipart = true;
			m_Names.Add(fieldName);
			m_Values.Add(contents ?? new byte[0]);
			m_Files.Add(fileName ?? fieldName + ".dat");
			m_Types.Add(mimeType ?? "application/octet-stream");
		}

		/// <summary>The Content-Type header the data needs.</summary>
		public Hashtable headers
		{
			get
			{
				var h = new Hashtable();
				h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return h;
			}
		}

		/// <summary>The encoded body: name=value&amp;... with form escaping, or a multipart body.</summary>
		public byte[] data
		{
			get
			{
				var ms = new MemoryStream();
				for (int i = 0; i < m_Names.Count; i++)
				{
					if (!m_Multipart)
					{
						string part = (i > 0 ? "&" : "") + WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i]));
						Write(ms, part);
						continue;
					}
					Write(ms, "--" + m_Boundary + "\r\nContent-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\"");
					if (m_Files[i] != null)
						Write(ms, "; filename=\"" + m_Files[i] + "\"");
					Write(ms, "\r\n\r\n");
					ms.Write(m_Values[i], 0, m_Values[i].Length);
					Write(ms, "\r\n");
				}
				if (m_Multipart)
					Write(ms, "--" + m_Boundary + "--\r\n");
				return ms.ToArray();
			}
		}

		static void Write(Stream s, string text)
		{
			byte[] b = Encoding.UTF8.GetBytes(text);
			s.Write(b, 0, b.Length);
		}
	}

	/// <summary>A downloaded bundle, held only: the game's assets come from Resources, so it contains none of them.</summary>
	public class AssetBundle : Object
	{
		internal byte[] m_Bytes;
		public bool Contains(string name) { return false; }
		public Object Load(string name) { return null; }
		public void Unload(bool unloadAllLoadedObjects) { m_Bytes = null; }
	}

	/// <summary>The bundle cache: which url/version pairs LoadFromCacheOrDownload has fetched.</summary>
	public static class Caching
	{
		internal static readonly HashSet<string> s_Cached = new HashSet<string>();
		public static long maximumAvailableDiskSpace = 4L << 30;
		public static bool ready { get { return true; } }
		public static bool IsVersionCached(string url, int version) { return s_Cached.Contains(url + "#" + version); }

		public static bool CleanCache()
		{
			s_Cached.Clear();
			return true;
		}
	}
}
