// Stand-in for the Unity engine: GameObject, the holder of components in the scene hierarchy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A scene object: active state, tag, layer and its components (the Transform first).</summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true;
		internal bool m_InScene;
		internal bool m_DontDestroy;
		/// <summary>Stand-in only: a blank placeholder that adds what is looked up in it (see Resources).</summary>
		public bool lenient;
		internal int m_LenientDepth;
		string m_Tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			m_InScene = inScene;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			Engine.s_Objects.Add(this);
		}

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return m_Transform; } }

		public string tag
		{
			get { return m_Tag; }
			// Any string is taken here; Unity throws when the tag is not defined in its tag list.
			set { m_Tag = value; }
		}

		public bool CompareTag(string tag)
		{
			// Unity logs an error for a tag that is not defined; here it just compares and gives
			// false.
			return m_Tag == tag;
		}

		public bool activeSelf { get { return m_Active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_Active)
						return false;
				return true;
			}
		}

		/// <summary>Unity 3 name of SetActive/activeSelf.</summary>
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		/// <summary>In the running scene (not an asset template) and active: gets messages.</summary>
		internal bool isLive
		{
			get { return !m_Destroyed && m_Transform.root.m_GameObject.m_InScene && activeInHierarchy; }
		}

		public void SetActive(bool value)
		{
			if (value == m_Active)
				return;
			bool was = isLive;
			m_Active = value;
			bool now = isLive;
			if (was && !now)
				DeactivateTree();
			else if (!was && now)
				ActivateTree();
		}

		/// <summary>Awake/OnEnable for what has just become live (deferred while the host builds a scene).</summary>
		internal void ActivateTree(bool onlyNew = false)
		{
			if (Engine.s_DeferAwake)
				return;
			foreach (Component c in m_Components.ToArray())
			{
				if (!isLive)
					return;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.m_Destroyed && !(onlyNew && mb.m_Awoken))
					mb.Activate();
			}
			foreach (Transform t in m_Transform.m_Children.ToArray())
				if (isLive && t.m_GameObject.m_Active)
					t.m_GameObject.ActivateTree(onlyNew);
		}

		/// <summary>OnDisable for the tree that stops being live; its coroutines stop.</summary>
		internal void DeactivateTree()
		{
			foreach (Transform t in m_Transform.m_Children.ToArray())
				if (t.m_GameObject.m_Active)
					t.m_GameObject.DeactivateTree();
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken)
				{
					Scheduler.StopAll(mb);
					if (mb.m_Enabled)
						mb.Message("OnDisable");
				}
			}
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed)
				return;
			if (isLive)
				DeactivateTree();
			SendDestroy();
			if (m_Transform.m_Parent != null)
				m_Transform.m_Parent.m_Children.Remove(m_Transform);
			m_Transform.m_Parent = null;
		}

		void SendDestroy()
		{
			foreach (Transform t in m_Transform.m_Children.ToArray())
				t.m_GameObject.SendDestroy();
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_Awoken && !mb.m_Destroyed)
					mb.Message("OnDestroy");
				c.Unregister();
			}
			m_Destroyed = true;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		/// <summary>Adds a component (and the ones it requires); Awake/OnEnable at once when live (a lenient asset template's gets its blank fields now, a scene object's before its Awake).</summary>
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform))
				return m_Transform;
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && !t.IsAbstract && GetComponentNoAdd(t) == null)
						AddComponent(t);
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			c.Register();
			if (isLive && c is MonoBehaviour)
				((MonoBehaviour)c).Activate();
			else if (lenient && !m_Transform.root.m_GameObject.m_InScene && Serialization.s_PrefabRefs == null)
				Serialization.FillOnce(c);
			return c;
		}

		internal Component GetComponentNoAdd(Type type)
		{
			foreach (Component c in m_Components)
				if (type.IsInstanceOfType(c) && !c.m_Destroyed)
					return c;
			return null;
		}

		/// <summary>The first component of the type; on a lenient placeholder a blank one is added when there is none.</summary>
		public Component GetComponent(Type type)
		{
			Component c = GetComponentNoAdd(type);
			// Unity's GetComponent returns null when the component is missing; a lenient object
			// here adds a blank one instead, unless it is destroyed, the type is abstract or not a
			// Component, or HasKin finds a related script.
			if (c == null && lenient && !m_Destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !HasKin(type))
			{
				c = AddComponent(type);
				c.m_Blank = true;
			}
			return c;
		}

		/// <summary>
		/// Whether a script the game put here is another kind of a concrete script the type derives from (not
		/// one the type refines): the object is that kind (a Character, an Actor, gets no MapObject beside it).
		/// </summary>
		bool HasKin(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && !c.m_Blank && !type.IsSubclassOf(c.GetType()))
					for (Type b = c.GetType().BaseType; b != null && b.IsSubclassOf(typeof(MonoBehaviour)); b = b.BaseType)
						if (!b.IsAbstract && type.IsSubclassOf(b))
							return true;
			return false;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			return m_Components.FindAll(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			Component c = FindInChildren(type, includeInactive);
			if (c == null && lenient)
				c = GetComponent(type);
			return c;
		}

		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy)
				return null;
			Component c = GetComponentNoAdd(type);
			if (c != null)
				return c;
			foreach (Transform t in m_Transform.m_Children)
				if ((c = t.m_GameObject.FindInChildren(type, includeInactive)) != null)
					return c;
			return null;
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			list.AddRange(GetComponents(type));
			foreach (Transform t in m_Transform.m_Children)
				t.m_GameObject.CollectInChildren(type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
			{
				Component c = t.m_GameObject.GetComponentNoAdd(type);
				if (c != null && t.m_GameObject.activeInHierarchy)
					return c;
			}
			return null;
		}

		public T GetComponentInParent<T>()
		{
			return (T)(object)GetComponentInParent(typeof(T));
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public void BroadcastMessage(string methodName, SendMessageOptions options)
		{
			BroadcastMessage(methodName, null, options);
		}

		bool Broadcast(string methodName, object parameter)
		{
			bool any = Messages.Send(this, methodName, parameter);
			foreach (Transform t in m_Transform.m_Children.ToArray())
				any |= t.m_GameObject.Broadcast(methodName, parameter);
			return any;
		}

		/// <summary>The first live, active object with the name, or with the path "a/b" from a root.</summary>
		public static GameObject Find(string name)
		{
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (go.name != first || !go.isLive || (slash < 0 && name.StartsWith("/") && go.m_Transform.m_Parent != null))
					continue;
				if (slash < 0)
					return go;
				if (go.m_Transform.m_Parent != null)
					continue;
				Transform t = go.m_Transform.FindPath(path.Substring(slash + 1), false);
				if (t != null && t.gameObject.activeInHierarchy)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectWithTag(tag);
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, and so null from
			// FindGameObjectWithTag, unlike Unity, which throws.
			return Engine.s_Objects.FindAll(go => go.m_Tag == tag && go.isLive).ToArray();
		}

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
	}
}
