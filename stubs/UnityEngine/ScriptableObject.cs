// Stand-in for the Unity engine: ScriptableObject, a data asset not attached to any GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A data object made by CreateInstance or loaded from Resources; Awake and OnEnable on creation.</summary>
	public class ScriptableObject : Object
	{
		internal static readonly List<ScriptableObject> s_All = new List<ScriptableObject>();

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = Make(type);
			so.Wake();
			return so;
		}

		/// <summary>A new instance, not yet woken (Resources sets its fields first).</summary>
		internal static ScriptableObject Make(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			s_All.Add(so);
			return so;
		}

		/// <summary>Sends Awake and OnEnable if the script has them.</summary>
		internal void Wake()
		{
			foreach (string message in new[] { "Awake", "OnEnable" })
			{
				System.Reflection.MethodInfo m = null;
				for (Type t = GetType(); m == null && t != typeof(ScriptableObject); t = t.BaseType)
					m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m == null)
					continue;
				try
				{
					m.Invoke(this, null);
				}
				catch (System.Reflection.TargetInvocationException e)
				{
					Debug.LogException(e.InnerException ?? e);
				}
			}
		}
	}
}
