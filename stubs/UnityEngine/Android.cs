// Stand-in for the Unity engine: the Android bridge. A Java class is a C# class marked [JavaClass("java.name")]
// (the stand-ins in stubs/Plugins/Android); its members are reached by name through reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
	/// <summary>Marks a C# class as the stand-in for the Java class of that name.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class JavaClassAttribute : Attribute
	{
		public string Name { get; private set; }

		public JavaClassAttribute(string name)
		{
			Name = name;
		}
	}

	/// <summary>A Java Runnable handed to the Java side.</summary>
	public delegate void AndroidJavaRunnable();

	/// <summary>What the Java side calls back into the engine.</summary>
	public static class AndroidJavaHost
	{
		static readonly Queue<string[]> s_Messages = new Queue<string[]>();

		/// <summary>Queues the message for the named object; as in Unity it arrives at the start of the next frame.</summary>
		public static void UnitySendMessage(string gameObjectName, string methodName, string message)
		{
			lock (s_Messages)
				s_Messages.Enqueue(new[] { gameObjectName, methodName, message });
		}

		/// <summary>Delivers the queued messages to the named live objects (no error when nobody receives one).</summary>
		internal static void DeliverMessages()
		{
			string[][] messages;
			lock (s_Messages)
			{
				messages = s_Messages.ToArray();
				s_Messages.Clear();
			}
			foreach (string[] m in messages)
			{
				GameObject go = GameObject.Find(m[0]);
				if (go == null)
					Debug.Log("UnitySendMessage: no object " + m[0] + " for " + m[1]);
				else
					go.SendMessage(m[1], m[2], SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	/// <summary>A Java object: an instance of the stand-in class (or, for AndroidJavaClass, the class itself).</summary>
	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, Type> s_Classes = new Dictionary<string, Type>();
		internal readonly string m_ClassName;
		internal readonly Type m_Type;
		internal readonly object m_Instance;

		/// <summary>Creates an instance of the stand-in class with the arguments.</summary>
		public AndroidJavaObject(string className, params object[] args)
		{
			m_ClassName = className;
			m_Type = FindClass(className);
			if (m_Type == null)
			{
				Missing("new");
				return;
			}
			object[] a = Unwrap(args);
			foreach (ConstructorInfo c in m_Type.GetConstructors(BindingFlags.Instance | Any))
				if (Matches(c.GetParameters(), a))
				{
					m_Instance = Invoke(() => c.Invoke(a));
					return;
				}
			throw new MissingMethodException(className, "<init>");
		}

		internal AndroidJavaObject(string className, Type type, object instance)
		{
			m_ClassName = className;
			m_Type = type;
			m_Instance = instance;
		}

		/// <summary>The C# class marked [JavaClass(name)] in the loaded assemblies, or null.</summary>
		internal static Type FindClass(string name)
		{
			lock (s_Classes)
			{
				Type t;
				if (s_Classes.TryGetValue(name, out t))
					return t;
				foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
				{
					Type[] types;
					try
					{
						types = asm.GetTypes();
					}
					catch (ReflectionTypeLoadException e)
					{
						types = e.Types;
					}
					foreach (Type c in types)
					{
						if (c == null)
							continue;
						var attr = (JavaClassAttribute)Attribute.GetCustomAttribute(c, typeof(JavaClassAttribute), false);
						if (attr != null && attr.Name == name)
							t = c;
					}
				}
				s_Classes[name] = t;
				return t;
			}
		}

		void Missing(string member)
		{
			Debug.Log("Android: no stand-in for " + m_ClassName + ", " + member + " ignored");
		}

		static object[] Unwrap(object[] args)
		{
			if (args == null)
				return new object[0];
			var a = new object[args.Length];
			for (int i = 0; i < args.Length; i++)
			{
				AndroidJavaObject o = args[i] as AndroidJavaObject;
				a[i] = o != null ? (o.m_Instance ?? o.m_Type) : args[i];
			}
			return a;
		}

		static bool Matches(ParameterInfo[] ps, object[] args)
		{
			if (ps.Length != args.Length)
				return false;
			for (int i = 0; i < ps.Length; i++)
			{
				Type p = ps[i].ParameterType;
				if (args[i] == null ? p.IsValueType && Nullable.GetUnderlyingType(p) == null : !p.IsInstanceOfType(args[i]))
					return false;
			}
			return true;
		}

		static object Invoke(Func<object> call)
		{
			try
			{
				return call();
			}
			catch (TargetInvocationException e)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>The result as T: wrapped when an AndroidJavaObject is asked for, else cast or converted.</summary>
		static T Result<T>(object r)
		{
			if (r == null)
				return default(T);
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) && !(r is AndroidJavaObject))
			{
				var attr = (JavaClassAttribute)Attribute.GetCustomAttribute(r.GetType(), typeof(JavaClassAttribute), false);
				return (T)(object)new AndroidJavaObject(attr != null ? attr.Name : r.GetType().FullName, r.GetType(), r);
			}
			if (r is T)
				return (T)r;
			if (r is IConvertible && typeof(IConvertible).IsAssignableFrom(typeof(T)))
				return (T)Convert.ChangeType(r, typeof(T));
			return default(T);
		}

		object CallMember(string name, bool isStatic, object[] args)
		{
			if (m_Type == null)
			{
				Missing(name);
				return null;
			}
			object target = isStatic ? null : m_Instance;
			if (!isStatic && target == null)
			{
				Debug.Log("Android: " + m_ClassName + "." + name + " called without an instance");
				return null;
			}
			object[] a = Unwrap(args);
			BindingFlags flags = Any | BindingFlags.FlattenHierarchy | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			foreach (MethodInfo m in m_Type.GetMethods(flags))
				if (m.Name == name && !m.IsGenericMethodDefinition && Matches(m.GetParameters(), a))
					return Invoke(() => m.Invoke(target, a));
			throw new MissingMethodException(m_ClassName, name);
		}

		object GetMember(string name, bool isStatic)
		{
			if (m_Type == null)
			{
				Missing(name);
				return null;
			}
			BindingFlags flags = Any | BindingFlags.FlattenHierarchy | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			object target = isStatic ? null : m_Instance;
			FieldInfo f = m_Type.GetField(name, flags);
			if (f != null)
				return f.GetValue(target);
			PropertyInfo p = m_Type.GetProperty(name, flags);
			if (p != null)
				return Invoke(() => p.GetValue(target));
			throw new MissingFieldException(m_ClassName, name);
		}

		void SetMember(string name, bool isStatic, object value)
		{
			if (m_Type == null)
			{
				Missing(name);
				return;
			}
			BindingFlags flags = Any | BindingFlags.FlattenHierarchy | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
			object target = isStatic ? null : m_Instance;
			value = Unwrap(new[] { value })[0];
			FieldInfo f = m_Type.GetField(name, flags);
			if (f != null)
			{
				f.SetValue(target, value);
				return;
			}
			PropertyInfo p = m_Type.GetProperty(name, flags);
			if (p == null)
				throw new MissingFieldException(m_ClassName, name);
			Invoke(() => { p.SetValue(target, value); return null; });
		}

		public void Call(string methodName, params object[] args) { CallMember(methodName, false, args); }
		public T Call<T>(string methodName, params object[] args) { return Result<T>(CallMember(methodName, false, args)); }
		public void CallStatic(string methodName, params object[] args) { CallMember(methodName, true, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(CallMember(methodName, true, args)); }
		public T Get<T>(string fieldName) { return Result<T>(GetMember(fieldName, false)); }
		public void Set<T>(string fieldName, T val) { SetMember(fieldName, false, val); }
		public T GetStatic<T>(string fieldName) { return Result<T>(GetMember(fieldName, true)); }
		public void SetStatic<T>(string fieldName, T val) { SetMember(fieldName, true, val); }
		public void Dispose() { }
	}

	/// <summary>A Java class: reaches the static members of its stand-in.</summary>
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, FindClass(className), null)
		{
			if (m_Type == null)
				Debug.Log("Android: no stand-in for class " + className);
		}
	}
}
