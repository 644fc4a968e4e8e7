// Stand-in for the Unity engine: cameras, renderers, materials, shaders, textures, meshes, lights, fonts, Screen and quality settings.
// No renderer: these hold their values; a camera projects points with plain orthographic or perspective maths over the Screen size.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>How a camera clears the picture.</summary>
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	/// <summary>A camera: its settings and the projection between world, viewport and screen points.</summary>
	public class Camera : Behaviour
	{
		public float depth;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float m_Aspect = -1f;
		RenderTexture m_Target;

		/// <summary>A property, so a blank placeholder camera keeps drawing to the screen.</summary>
		public RenderTexture targetTexture
		{
			get { return m_Target; }
			set { m_Target = value; }
		}

		static readonly List<Camera> s_All = new List<Camera>();

		internal override void Register() { s_All.Add(this); }

		internal override void Unregister()
		{
			s_All.Remove(this);
			base.Unregister();
		}

		static List<Camera> Live()
		{
			return s_All.FindAll(c => c.enabled && !c.m_Destroyed && c.gameObject.isLive);
		}

		/// <summary>The first enabled camera tagged MainCamera, else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				List<Camera> all = Live();
				Camera tagged = all.Find(c => c.CompareTag("MainCamera"));
				// Falls back to the first live camera when none is tagged MainCamera, unlike
				// Unity, which then returns null.
				return tagged != null ? tagged : all.Count > 0 ? all[0] : null;
			}
		}

		public static Camera[] allCameras { get { return Live().ToArray(); } }

		public Rect pixelRect
		{
			// Always scales by the Screen size, even with a targetTexture set, unlike Unity, which
			// uses the target texture's size.
			get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
			set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
		}

		public float pixelWidth { get { return pixelRect.width; } }
		public float pixelHeight { get { return pixelRect.height; } }

		public float aspect
		{
			get { Rect r = pixelRect; return m_Aspect > 0f ? m_Aspect : r.height > 0f ? r.width / r.height : 1f; }
			set { m_Aspect = value; }
		}


		/// <summary>Half the view's height and width at the given distance in front of the camera.</summary>
		Vector2 HalfExtents(float z)
		{
			float h = orthographic ? orthographicSize : Mathf.Abs(z) * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 h = HalfExtents(p.z);
			return new Vector3(p.x / h.x * 0.5f + 0.5f, p.y / h.y * 0.5f + 0.5f, p.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 h = HalfExtents(position.z);
			Vector3 p = new Vector3((position.x - 0.5f) * 2f * h.x, (position.y - 0.5f) * 2f * h.y, position.z);
			return transform.position + transform.rotation * p;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>The ray from the near plane through the viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			if (orthographic)
				return new Ray(near, transform.rotation * Vector3.forward);
			return new Ray(near, near - transform.position);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	/// <summary>Stand-in holder of a render target.</summary>
	public class RenderTexture : Texture
	{
		RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
	}

	/// <summary>Draws nothing here: holds its materials, bounds and switches.</summary>
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Enabled = true;
		public int sortingOrder;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copy of its first material (made on first use, as Unity does).</summary>
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0)
					m_Materials = new Material[] { new Material((Shader)null) { name = "Default-Material (Instance)" } };
				else if (m_Materials[0] != null && !m_Materials[0].m_Instance)
					m_Materials[0] = Instance(m_Materials[0]);
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				for (int i = 0; i < m_Materials.Length; i++)
					if (m_Materials[i] != null && !m_Materials[i].m_Instance)
						m_Materials[i] = Instance(m_Materials[i]);
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; }
		}

		static Material Instance(Material m)
		{
			return new Material(m) { name = m.name + " (Instance)", m_Instance = true };
		}

		/// <summary>The world bounds of the mesh (from MeshFilter), else a point at the position.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter f = (MeshFilter)gameObject.GetComponentNoAdd(typeof(MeshFilter));
				Mesh m = f == null ? null : f.sharedMesh;
				SkinnedMeshRenderer s = this as SkinnedMeshRenderer;
				if (s != null && s.sharedMesh != null)
					m = s.sharedMesh;
				if (m == null)
					return new Bounds(transform.position, Vector3.zero);
				Bounds lb = m.bounds;
				// Transforms only the two corners, so a rotated mesh gets smaller bounds than in
				// Unity, which encloses all eight transformed corners.
				Bounds b = new Bounds(transform.TransformPoint(lb.min), Vector3.zero);
				b.Encapsulate(transform.TransformPoint(lb.max));
				return b;
			}
		}
	}

	/// <summary>A renderer of a MeshFilter's mesh.</summary>
	public class MeshRenderer : Renderer { }

	/// <summary>A renderer of a skinned mesh.</summary>
	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	/// <summary>Holds the mesh a MeshRenderer draws.</summary>
	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		public Mesh mesh
		{
			get { return sharedMesh ?? (sharedMesh = new Mesh()); }
			set { sharedMesh = value; }
		}
	}

	/// <summary>Mesh data: vertices, uv, colours, triangles per sub-mesh.</summary>
	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public Bounds bounds;
		List<int[]> m_Triangles = new List<int[]> { new int[0] };

		public int subMeshCount
		{
			get { return m_Triangles.Count; }
			set { while (m_Triangles.Count < value) m_Triangles.Add(new int[0]); if (value >= 1 && m_Triangles.Count > value) m_Triangles.RemoveRange(value, m_Triangles.Count - value); }
		}

		public int[] triangles
		{
			get { var all = new List<int>(); foreach (int[] t in m_Triangles) all.AddRange(t); return all.ToArray(); }
			// Leaves bounds unchanged until RecalculateBounds, unlike Unity, which recalculates
			// them when triangles are assigned.
			set { m_Triangles = new List<int[]> { value ?? new int[0] }; }
		}

		public void SetTriangles(int[] triangles, int submesh) { subMeshCount = Math.Max(subMeshCount, submesh + 1); m_Triangles[submesh] = triangles ?? new int[0]; }

		public void Clear()
		{
			vertices = new Vector3[0];
			normals = new Vector3[0];
			uv = new Vector2[0];
			colors = new Color[0];
			m_Triangles = new List<int[]> { new int[0] };
		}

		public void RecalculateBounds()
		{
			if (vertices.Length == 0)
			{
				bounds = new Bounds();
				return;
			}
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices)
				b.Encapsulate(v);
			bounds = b;
		}

		/// <summary>Face normals summed per vertex.</summary>
		public void RecalculateNormals()
		{
			var n = new Vector3[vertices.Length];
			int[] t = triangles;
			for (int i = 0; i + 2 < t.Length; i += 3)
			{
				Vector3 f = Vector3.Cross(vertices[t[i + 1]] - vertices[t[i]], vertices[t[i + 2]] - vertices[t[i]]);
				n[t[i]] += f;
				n[t[i + 1]] += f;
				n[t[i + 2]] += f;
			}
			for (int i = 0; i < n.Length; i++)
				n[i] = n[i].normalized;
			normals = n;
		}
	}

	/// <summary>A shader, known by name only.</summary>
	public class Shader : Object
	{
		/// <summary>The shader of that name (one instance per name).</summary>
		public static Shader Find(string name)
		{
			Shader s;
			// An unknown name gives a new shader in this stub, unlike Unity, which returns null.
			if (!s_Shaders.TryGetValue(name ?? "", out s))
				s_Shaders[name ?? ""] = s = new Shader { name = name };
			return s;
		}

		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
	}

	/// <summary>A material: its shader and named properties.</summary>
	public class Material : Object
	{
		public Shader shader;
		public int renderQueue = 2000;
		internal bool m_Instance;
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();

		/// <summary>A blank material (a placeholder asset).</summary>
		Material() { }

		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (var kv in source.m_Props)
				m_Props[kv.Key] = kv.Value;
		}

		public Material(string contents) { name = contents; }

		T Get<T>(string n, T def) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : def; }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public void SetFloat(string n, float value) { m_Props[n] = value; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetColor(string n, Color value) { m_Props[n] = value; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetTexture(string n, Texture value) { m_Props[n] = value; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTextureOffset(string n, Vector2 value) { m_Props[n + "_ST.offset"] = value; }
		public Vector2 GetTextureOffset(string n) { return Get(n + "_ST.offset", Vector2.zero); }
		public void SetTextureScale(string n, Vector2 value) { m_Props[n + "_ST.scale"] = value; }
		public Vector2 GetTextureScale(string n) { return Get(n + "_ST.scale", Vector2.one); }
	}

	/// <summary>How a texture repeats outside 0..1.</summary>
	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	/// <summary>How a texture is sampled.</summary>
	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	/// <summary>Pixel formats of Texture2D.</summary>
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34
	}

	/// <summary>Base of the textures: size and sampling settings.</summary>
	public class Texture : Object
	{
		internal int m_Width = 2, m_Height = 2;
		public TextureWrapMode wrapMode;
		public FilterMode filterMode = FilterMode.Bilinear;
		public int anisoLevel = 1;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
	}

	/// <summary>A texture with pixels kept in memory (RGBA), loadable from PNG/JPEG bytes (size read from the header).</summary>
	public class Texture2D : Texture
	{
		public TextureFormat format;
		public bool mipmap;
		Color32[] m_Pixels;
		byte[] m_Encoded;

		/// <summary>A blank 2x2 texture (a placeholder asset).</summary>
		Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			this.format = format;
			this.mipmap = mipmap;
			m_Pixels = new Color32[Math.Max(0, width * height)];
		}

		/// <summary>Takes the size from a PNG or JPEG header; the bytes are kept for EncodeToPNG of a PNG.</summary>
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !ImageSize(data, out w, out h))
				return false;
			m_Width = w;
			m_Height = h;
			// Pixels are left zeroed because nothing is decoded, unlike Unity, which fills them
			// from the image.
			m_Pixels = new Color32[w * h];
			m_Encoded = data.Length > 8 && data[0] == 0x89 && data[1] == 'P' ? data : null;
			return true;
		}

		static bool ImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
				h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
				return true;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
				return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF)
					return false;
				byte marker = d[i + 1];
				int len = d[i + 2] << 8 | d[i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
				{
					h = d[i + 5] << 8 | d[i + 6];
					w = d[i + 7] << 8 | d[i + 8];
					return true;
				}
				i += 2 + len;
			}
			return false;
		}

		/// <summary>A real PNG of the pixels (RGBA, 8 bits, stored with zlib).</summary>
		public byte[] EncodeToPNG()
		{
			if (m_Encoded != null)
				return (byte[])m_Encoded.Clone();
			var raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++)
				{
					Color32 p = m_Pixels[y * m_Width + x];
					raw.WriteByte(p.r);
					raw.WriteByte(p.g);
					raw.WriteByte(p.b);
					raw.WriteByte(p.a);
				}
			}
			var z = new MemoryStream();
			using (var zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Fastest, true))
				raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
			var ihdr = new byte[13];
			BigEndian(ihdr, 0, m_Width);
			BigEndian(ihdr, 4, m_Height);
			ihdr[8] = 8;
			ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++)
				head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			var tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}

	/// <summary>Kinds of light.</summary>
	public enum LightType
	{
		Spot = 0,
		Directional = 1,
		Point = 2
	}

	/// <summary>A light: its settings only.</summary>
	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public int cullingMask = -1;
	}

	/// <summary>Font styles.</summary>
	public enum FontStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldAndItalic = 3
	}

	/// <summary>A glyph of a dynamic font.</summary>
	public struct CharacterInfo
	{
		public int index, size;
		public float width;
		public FontStyle style;
		public Rect uv, vert;
		public bool flipped;
	}

	/// <summary>A font asset: its material and the glyphs requested so far (metrics are plain: a glyph is half its size wide).</summary>
	public class Font : Object
	{
		public Material material;
		readonly List<CharacterInfo> m_Glyphs = new List<CharacterInfo>();
		public Font() { }
		public Font(string name) { this.name = name; }

		public CharacterInfo[] characterInfo { get { return m_Glyphs.ToArray(); } }

		public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
		{
			foreach (char c in characters)
			{
				CharacterInfo ci;
				if (!GetCharacterInfo(c, out ci, size, style))
					m_Glyphs.Add(new CharacterInfo { index = c, size = size, style = style, width = (size > 0 ? size : 16) * 0.5f, vert = new Rect(0f, 0f, (size > 0 ? size : 16) * 0.5f, -(size > 0 ? size : 16)) });
			}
		}

		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
		{
			int i = m_Glyphs.FindIndex(g => g.index == ch && g.size == size && g.style == style);
			info = i >= 0 ? m_Glyphs[i] : new CharacterInfo();
			return i >= 0;
		}
	}

	/// <summary>A display resolution.</summary>
	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	/// <summary>Screen orientations.</summary>
	public enum ScreenOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		AutoRotation = 5,
		Landscape = 3
	}

	/// <summary>Screen.sleepTimeout values.</summary>
	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	/// <summary>The screen: 1280x720 unless the host sets another size.</summary>
	public static class Screen
	{
		static int s_Width = 1280, s_Height = 720;
		public static float dpi = 320f;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		public static bool fullScreen = true;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static Resolution currentResolution { get { return new Resolution { width = s_Width, height = s_Height, refreshRate = 60 }; } }

		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
		{
			// Applies at once, unlike Unity, which switches resolution at the end of the frame.
			s_Width = width;
			s_Height = height;
			fullScreen = fullscreen;
		}
	}

	/// <summary>The quality level, by index into the level names.</summary>
	public static class QualitySettings
	{
		static int s_Level = 2;
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int GetQualityLevel() { return s_Level; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { s_Level = Mathf.Clamp(index, 0, names.Length - 1); }
	}
}
