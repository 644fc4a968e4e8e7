// Stand-in for the Unity engine: legacy Animation, Animator and particles as state holders (nothing is animated or drawn).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>An animation asset: its name, length, wrap mode and the events it sends as it plays.</summary>
	public class AnimationClip : Object
	{
		public float length;
		public WrapMode wrapMode;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	/// <summary>A message a clip sends to its GameObject when its time passes: functionName with stringParameter.</summary>
	[System.Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
		public string stringParameter;
	}

	/// <summary>The play state of one clip in an Animation.</summary>
	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public bool enabled;
		public float weight, speed = 1f, time;
		public WrapMode wrapMode;
		internal float m_StartedAt, m_EventTime;
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float normalizedTime { get { return length > 0f ? time / length : 0f; } set { time = value * length; } }
	}

	/// <summary>Legacy animation: named clips; Play sets the state, which plays until the clip's length passes (in scaled time).</summary>
	public class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		readonly List<string> m_Queue = new List<string>();
		/// <summary>Animations playing clips with events, moved on each frame by the engine.</summary>
		static readonly List<Animation> s_WithEvents = new List<Animation>();
		[SerializeField] AnimationClip[] m_Animations = new AnimationClip[0];
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;

		AnimationState Find(string name) { return m_States.Find(s => s.name == name); }

		/// <summary>The state of a clip by name (the default clip is known under its own name; a blank placeholder
		/// object gets a blank clip of that name, as it holds what is looked up in it).</summary>
		public AnimationState this[string name]
		{
			get
			{
				AnimationState s = Find(name);
				AnimationClip own = s == null ? System.Array.Find(m_Animations, c => c != null && c.name == name) : null;
				if (s == null && clip != null && clip.name == name)
					AddClip(clip, name);
				else if (own != null)
					AddClip(own, name);
				else if (s == null && gameObject != null && gameObject.lenient)
					AddClip(new AnimationClip { name = name }, name);
				return Find(name);
			}
		}

		/// <summary>Moves the states on to the current time; a finished non-looping state stops and the next queued one starts.</summary>
		void Advance()
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.enabled)
					continue;
				s.time = (Time.time - s.m_StartedAt) * s.speed;
				WrapMode m = s.wrapMode != WrapMode.Default ? s.wrapMode : s.clip != null && s.clip.wrapMode != WrapMode.Default ? s.clip.wrapMode : wrapMode;
				bool loops = m == WrapMode.Loop || m == WrapMode.PingPong;
				if (!SendEvents(s, loops) || !s.enabled)
					continue;
				if (!loops && m != WrapMode.ClampForever && s.time >= s.length)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
			while (m_Queue.Count > 0 && !AnyPlaying())
			{
				string next = m_Queue[0];
				m_Queue.RemoveAt(0);
				Play(next);
			}
		}

		/// <summary>Sends the clip's events whose time the state has passed since the last call (a looping clip's again each
		/// round); false when an event played something else on this Animation.</summary>
		bool SendEvents(AnimationState s, bool loops)
		{
			if (s.clip == null || s.clip.events.Length == 0)
				return true;
			float started = s.m_StartedAt, len = s.length;
			float t = loops && len > 0f ? s.time % len : System.Math.Min(s.time, len);
			if (loops && t < s.m_EventTime)
			{
				if (!SendEvents(s, s.m_EventTime, len + 1f, started))
					return false;
				s.m_EventTime = -1f;
			}
			float from = s.m_EventTime;
			s.m_EventTime = t;
			return SendEvents(s, from, t, started);
		}

		bool SendEvents(AnimationState s, float from, float to, float started)
		{
			foreach (AnimationEvent e in s.clip.events)
			{
				if (e.time <= from || e.time > to)
					continue;
				gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver);
				if (!s.enabled || s.m_StartedAt != started)
					return false;
			}
			return true;
		}

		/// <summary>Moves on every live Animation playing a clip with events (called each frame after Update).</summary>
		internal static void SendAllEvents()
		{
			s_WithEvents.RemoveAll(a => a == null || !a.AnyPlaying());
			foreach (Animation a in s_WithEvents.ToArray())
				if (a.gameObject.isLive)
					a.Advance();
		}

		bool AnyPlaying()
		{
			foreach (AnimationState s in m_States)
				if (s.enabled)
					return true;
			return false;
		}

		public bool isPlaying { get { Advance(); return AnyPlaying(); } }

		public bool IsPlaying(string name)
		{
			Advance();
			AnimationState s = Find(name);
			return s != null && s.enabled;
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string animation)
		{
			AnimationState s = this[animation];
			if (s == null)
				return false;
			foreach (AnimationState o in m_States)
				o.enabled = false;
			s.enabled = true;
			s.weight = 1f;
			s.time = 0f;
			s.m_StartedAt = Time.time;
			s.m_EventTime = -1f;
			if (s.clip != null && s.clip.events.Length > 0 && !s_WithEvents.Contains(this))
				s_WithEvents.Add(this);
			return true;
		}

		public bool Play(string animation, PlayMode mode) { return Play(animation); }
		public bool Play(PlayMode mode) { return Play(); }

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation); }

		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			return PlayQueued(animation, queue, mode);
		}

		public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers, PlayMode mode = PlayMode.StopSameLayer)
		{
			if (queue == QueueMode.PlayNow || !isPlaying)
				Play(animation);
			else
				m_Queue.Add(animation);
			return this[animation];
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in m_States)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null)
			{
				s.enabled = false;
				s.time = 0f;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			m_States.Add(new AnimationState { clip = clip, name = newName, wrapMode = clip == null ? WrapMode.Default : clip.wrapMode });
		}

		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			m_States.RemoveAll(s => s.clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public int GetClipCount() { return m_States.Count; }

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_States).GetEnumerator(); }
	}

	/// <summary>Which other animations Play stops.</summary>
	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	/// <summary>When a queued animation starts.</summary>
	public enum QueueMode
	{
		CompleteOthers = 0,
		PlayNow = 2
	}

	/// <summary>The state of an Animator layer.</summary>
	public struct AnimatorStateInfo
	{
		public float length, normalizedTime;
	}

	/// <summary>Has no controller data here: its default state lasts 1 second and plays from when the Animator was made.</summary>
	public class Animator : Behaviour
	{
		float m_StartedAt = Time.time;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { length = 1f, normalizedTime = Time.time - m_StartedAt };
		}
	}

	/// <summary>A particle system: play state and settings only.</summary>
	public class ParticleSystem : Component
	{
		bool m_Playing, m_Paused;
		float m_StartedAt;
		public bool enableEmission = true;
		public bool loop = true;
		public float duration = 5f;

		public bool isPlaying
		{
			get
			{
				if (m_Playing && !loop && Time.time - m_StartedAt >= duration)
					m_Playing = false;
				return m_Playing && !m_Paused;
			}
		}

		IEnumerable<ParticleSystem> Tree(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Tree(withChildren))
			{
				if (!p.m_Paused)
					p.m_StartedAt = Time.time;
				p.m_Playing = true;
				p.m_Paused = false;
			}
		}

		public void Stop(bool withChildren = true) { foreach (ParticleSystem p in Tree(withChildren)) p.m_Playing = p.m_Paused = false; }
		public void Pause(bool withChildren = true) { foreach (ParticleSystem p in Tree(withChildren)) p.m_Paused = p.m_Playing; }
	}

	/// <summary>Legacy particle emitter: its emit switch.</summary>
	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}
}
