// Stand-in for the Unity engine: UnityEngine.Object, the base of everything the engine holds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Base of all engine objects: name, instance id, null after Destroy.</summary>
	public class Object
	{
		static int s_NextId;
		int m_InstanceID;
		string m_Name;
		internal bool m_Destroyed;

		/// <summary>The object's name (a component shares its GameObject's name).</summary>
		public virtual string name
		{
			get { return m_Name ?? ""; }
			set { m_Name = value; }
		}

		public int GetInstanceID()
		{
			if (m_InstanceID == 0)
				m_InstanceID = ++s_NextId;
			return m_InstanceID;
		}

		public override int GetHashCode()
		{
			return GetInstanceID();
		}

		public override bool Equals(object other)
		{
			return (other == null || other is Object) && this == (Object)other;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		static bool IsAlive(Object o)
		{
			return !ReferenceEquals(o, null) && !o.m_Destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool la = IsAlive(a), lb = IsAlive(b);
			if (!la || !lb)
				return la == lb;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return IsAlive(o);
		}

		/// <summary>Destroys the object at the end of the frame (or after t seconds of scaled time).</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if (!IsAlive(obj))
				return;
			Engine.ScheduleDestroy(obj, Time.time + t);
		}

		public static void DestroyObject(Object obj, float t = 0f)
		{
			Destroy(obj, t);
		}

		/// <summary>
		/// allowDestroyingAssets is ignored in this stub, so assets are destroyed like any other
		/// object. Unity refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
		{
			if (IsAlive(obj))
				obj.DestroyNow();
		}

		/// <summary>Really destroys the object: messages, then marked dead.</summary>
		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		/// <summary>Keeps the object's root alive through level loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.m_DontDestroy = true;
		}

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null);
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!IsAlive(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null)
				go = comp.gameObject;
			if (go == null)
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.m_InstanceID = 0;
				copy.name = original.name + "(Clone)";
				Serialization.CopyFields(original, copy, null, null);
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = Serialization.CopyTree(go, null, map);
			clone.name = go.name + "(Clone)";
			Transform src = go.transform, dst = clone.transform;
			dst.localPosition = position ?? src.position;
			dst.localRotation = rotation ?? src.rotation;
			dst.localScale = src.localScale;
			foreach (var pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					Serialization.CopyFields(pair.Key, pair.Value, map, null);
			clone.m_InScene = true;
			if (clone.activeInHierarchy)
				clone.ActivateTree();
			return comp != null ? map[comp] : clone;
		}

		/// <summary>The first live, active object of the type.</summary>
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		/// <summary>Every live, active object of the type in the scene.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			var result = new List<Object>();
			if (typeof(ScriptableObject).IsAssignableFrom(type))
			{
				foreach (ScriptableObject so in ScriptableObject.s_All)
					if (IsAlive(so) && type.IsInstanceOfType(so))
						result.Add(so);
				return result.ToArray();
			}
			foreach (GameObject go in Engine.s_Objects.ToArray())
			{
				if (!go.isLive)
					continue;
				if (type.IsInstanceOfType(go))
					result.Add(go);
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c))
						result.Add(c);
			}
			return result.ToArray();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
		}
	}
}
