// Stand-in for the Unity engine: immediate-mode GUI as the debug OnGUI panels call it. Nothing is drawn and no button is ever pressed.
namespace UnityEngine
{
	/// <summary>Text, image or tooltip of a GUI element.</summary>
	public class GUIContent
	{
		public string text = "", tooltip = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	/// <summary>A GUI style, by name.</summary>
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public bool wordWrap;
		public GUIStyle() { }
		public GUIStyle(GUIStyle other) { name = other.name; fontSize = other.fontSize; wordWrap = other.wordWrap; }
	}

	/// <summary>A layout option (width, height).</summary>
	public class GUILayoutOption
	{
		internal readonly float m_Value;
		internal GUILayoutOption(float value) { m_Value = value; }
	}

	/// <summary>Fixed-position GUI: buttons are never clicked.</summary>
	public static class GUI
	{
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true;
		public static int depth;
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, GUIContent content) { return false; }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, string text) { }
		public static string TextField(Rect position, string text) { return text; }
	}

	/// <summary>Automatic-layout GUI: scroll views keep their position, buttons are never clicked.</summary>
	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(height); }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
