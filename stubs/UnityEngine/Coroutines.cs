// Stand-in for the Unity engine: coroutines, the yield instructions and the scheduler that resumes them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of what a coroutine may yield.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>A running coroutine; yielding it waits until it ends.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_MethodName;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal object m_Wait;
		internal float m_WaitUntil;
		internal int m_WaitFrame;
		internal bool m_Done;

		internal Coroutine() { }
	}

	/// <summary>Waits the given seconds of scaled (simulated) time.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds)
		{
			m_Seconds = seconds;
		}
	}

	/// <summary>Waits until the end of the frame, after LateUpdate.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>Waits until after the next FixedUpdate.</summary>
	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	/// <summary>A level load in progress; yielding it waits until it is done.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_IsDone;
		internal float m_Progress;
		internal string m_Level;
		internal bool m_Additive;

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_Progress; } }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;
	}

	/// <summary>Resumes coroutines in the phase their yield asks for.</summary>
	internal static class Scheduler
	{
		internal enum Phase { Update, Fixed, EndOfFrame }

		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
			c.m_Stack.Push(routine);
			s_Running.Add(c);
			Advance(c);
			return c;
		}

		/// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
		static void Advance(Coroutine c)
		{
			while (!c.m_Done)
			{
				IEnumerator top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(c);
					return;
				}
				if (c.m_Done)
					return;
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0)
						Finish(c);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					c.m_Stack.Push((IEnumerator)y);
					continue;
				}
				c.m_Wait = y;
				c.m_WaitFrame = Time.frameCount;
				if (y is WaitForSeconds)
					c.m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			c.m_Wait = null;
		}

		static bool Ready(Coroutine c, Phase phase)
		{
			object w = c.m_Wait;
			if (w is WaitForEndOfFrame)
				return phase == Phase.EndOfFrame;
			if (w is WaitForFixedUpdate)
				return phase == Phase.Fixed;
			if (phase != Phase.Update || c.m_WaitFrame >= Time.frameCount)
				return false;
			if (w is WaitForSeconds)
				return Time.time >= c.m_WaitUntil;
			if (w is Coroutine)
				return ((Coroutine)w).m_Done;
			if (w is AsyncOperation)
				return ((AsyncOperation)w).isDone;
			if (w is WWW)
				return ((WWW)w).isDone;
			return true;
		}

		/// <summary>Resumes every coroutine whose wait is over in this phase.</summary>
		internal static void Resume(Phase phase)
		{
			foreach (Coroutine c in s_Running.ToArray())
			{
				if (c.m_Done)
					continue;
				if (c.m_Owner == null || !c.m_Owner.m_GameObject.isLive)
				{
					Finish(c);
					continue;
				}
				if (Ready(c, phase))
					Advance(c);
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in s_Running)
				if (c.m_Owner == (object)owner && match(c))
					Finish(c);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			Stop(owner, c => true);
		}

		internal static void Clear()
		{
			s_Running.Clear();
		}
	}
}
