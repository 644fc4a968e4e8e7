// Stand-in for the Unity engine: Debug, logging to standard output and error.
using System;

namespace UnityEngine
{
	/// <summary>Log to stdout (warnings and errors to stderr), passed to the Application log callback too.</summary>
	public static class Debug
	{
		public static bool isDebugBuild { get { return Engine.IsDebugBuild; } }

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }

		static void Write(LogType type, object message)
		{
			Exception e = message as Exception;
			string text = e != null ? e.GetType().Name + ": " + e.Message : message == null ? "Null" : message.ToString();
			string stack = e != null ? e.StackTrace ?? "" : "";
			if (type == LogType.Log)
				Console.Out.WriteLine(text);
			else
				Console.Error.WriteLine(type + ": " + text + (stack.Length > 0 ? "\n" + stack : ""));
			Application.LogCallback cb = Application.s_LogCallback;
			if (cb != null)
			{
				Application.s_LogCallback = null;
				try
				{
					cb(text, stack, type);
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("Exception in log callback: " + ex);
				}
				finally
				{
					if (Application.s_LogCallback == null)
						Application.s_LogCallback = cb;
				}
			}
		}

		/// <summary>
		/// These draw nothing here; Unity draws them in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }
		/// <summary>
		/// Unity pauses the editor here; this stub does nothing.
		/// </summary>
		public static void Break() { }
	}

	/// <summary>Kinds of log message.</summary>
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}
}
