// Stand-in for the Unity engine: MonoBehaviour, the game's scripts, and the messages sent to them by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Base of the game's scripts: messages called by name, Invoke timers and coroutines.</summary>
	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;

		/// <summary>Awake (once, after the lenient fill) then OnEnable when enabled.</summary>
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				Serialization.FillOnce(this);
				Engine.s_Behaviours.Add(this);
				Message("Awake");
				if (m_Destroyed || !m_GameObject.isLive)
					return;
			}
			if (m_Enabled)
				Message("OnEnable");
		}

		internal override void Unregister()
		{
			base.Unregister();
			Scheduler.StopAll(this);
			Engine.CancelInvoke(this, null);
		}

		/// <summary>Calls the message on this script if it has it; exceptions are logged.</summary>
		internal bool Message(string method, object arg = null)
		{
			return Messages.Call(this, method, arg);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.AddInvoke(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.AddInvoke(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Engine.CancelInvoke(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Engine.CancelInvoke(this, methodName);
		}

		public bool IsInvoking()
		{
			return Engine.IsInvoking(this, null);
		}

		public bool IsInvoking(string methodName)
		{
			return Engine.IsInvoking(this, methodName);
		}

		/// <summary>Runs the routine at once up to its first yield, then each frame as its yields ask.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (m_GameObject == null || !m_GameObject.isLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			return routine == null ? null : Scheduler.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			if (!m_GameObject.isLive)
				return StartCoroutine((IEnumerator)null);
			IEnumerator routine = m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }) as IEnumerator;
			return routine == null ? null : Scheduler.Start(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Scheduler.Stop(this, c => c.m_MethodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Scheduler.Stop(this, c => c.m_Routine == routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			Scheduler.Stop(this, c => c == routine);
		}

		public void StopAllCoroutines()
		{
			Scheduler.StopAll(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	/// <summary>Finds and calls script methods by name, as Unity's messages do.</summary>
	internal static class Messages
	{
		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Dictionary<MethodInfo, Type> s_Param = new Dictionary<MethodInfo, Type>();

		/// <summary>The methods of the name taking at most one argument, most derived first, private ones of base classes and static ones too.</summary>
		static MethodInfo[] All(Type type, string name)
		{
			Dictionary<string, MethodInfo[]> byName;
			if (!s_Cache.TryGetValue(type, out byName))
				s_Cache[type] = byName = new Dictionary<string, MethodInfo[]>();
			MethodInfo[] found;
			if (!byName.TryGetValue(name, out found))
			{
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						ParameterInfo[] ps = m.GetParameters();
						if (m.Name == name && !m.IsGenericMethodDefinition && ps.Length <= 1 && list.TrueForAll(o => o.GetBaseDefinition() != m.GetBaseDefinition()))
						{
							list.Add(m);
							s_Param[m] = ps.Length == 0 ? null : ps[0].ParameterType;
						}
					}
				byName[name] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>The method to call with the argument (null: none): the overload taking it, else one taking none, else the first.</summary>
		internal static MethodInfo Find(Type type, string name, object arg)
		{
			MethodInfo[] all = All(type, name);
			foreach (MethodInfo m in all)
				if (arg == null ? s_Param[m] == null : s_Param[m] != null && s_Param[m].IsInstanceOfType(arg))
					return m;
			foreach (MethodInfo m in all)
				if (s_Param[m] == null)
					return m;
			return all.Length > 0 ? all[0] : null;
		}

		/// <summary>Calls the method on one script; an IEnumerator result runs as a coroutine. False when it has none.</summary>
		internal static bool Call(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = Find(mb.GetType(), name, arg);
			if (m == null)
				return false;
			Type pt = s_Param[m];
			object[] args = null;
			if (pt != null)
			{
				if (arg != null && !pt.IsInstanceOfType(arg))
				{
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": argument " + arg.GetType().Name + " is not " + pt.Name);
					return true;
				}
				args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
			}
			try
			{
				IEnumerator routine = m.Invoke(mb, args) as IEnumerator;
				if (routine != null && mb.m_GameObject.isLive)
					Scheduler.Start(mb, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			return true;
		}

		/// <summary>SendMessage: every script on the live object that has the method.</summary>
		internal static bool Send(GameObject go, string name, object arg)
		{
			if (go == null || !go.activeInHierarchy)
				return false;
			bool any = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed)
					any |= Call(mb, name, arg);
			}
			return any;
		}
	}
}
