// Stands in for the Unity engine: AndroidJavaObject and AndroidJavaClass. There is no Java: each Java
// class name is bound to a C# stand-in registered with AndroidJavaObject.Register, and every call,
// field or property access goes by reflection to the public member of that name on the bound object.
// A stand-in may be registered under the class's own name alone (the part after the package's last dot).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		static readonly Dictionary<string, Func<object[], object>> s_Factories = new Dictionary<string, Func<object[], object>>();
		static readonly Dictionary<string, object> s_Classes = new Dictionary<string, object>();

		/// <summary>Binds a Java class name to a C# stand-in: create(args) for each new AndroidJavaObject,
		/// create(null) once for the class's static side (AndroidJavaClass).</summary>
		public static void Register(string javaClassName, Func<object[], object> create) { s_Factories[javaClassName] = create; }
		internal static void ResetClasses() { s_Classes.Clear(); }

		internal object m_Target;

		public AndroidJavaObject(string className, params object[] args)
		{
			m_Target = Factory(className)(Unwrap(args ?? new object[0]));
		}
		internal AndroidJavaObject(object target, bool bound) { m_Target = target; }

		static Func<object[], object> Factory(string className)
		{
			if (!s_Factories.TryGetValue(className, out var f) && !s_Factories.TryGetValue(className.Substring(className.LastIndexOf('.') + 1), out f))
				throw new Exception("java.lang.ClassNotFoundException: " + className);
			return f;
		}
		internal static object ClassObject(string className)
		{
			if (!s_Classes.TryGetValue(className, out var o)) s_Classes[className] = o = Factory(className)(null);
			return o;
		}

		/// <summary>The C# stand-in this object is bound to.</summary>
		public object target { get { return m_Target; } }
		public void Dispose() { }

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args)); }
		public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return Convert<T>(Invoke(methodName, args)); }
		public T Get<T>(string fieldName) { return Convert<T>(Read(fieldName)); }
		public T GetStatic<T>(string fieldName) { return Convert<T>(Read(fieldName)); }

		const BindingFlags Flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static;

		object Invoke(string methodName, object[] args)
		{
			args = Unwrap(args ?? new object[0]);
			var type = m_Target.GetType();
			foreach (var m in type.GetMethods(Flags))
				if (m.Name == methodName && m.GetParameters().Length == args.Length && !m.IsGenericMethodDefinition)
				{
					try { return m.Invoke(m.IsStatic ? null : m_Target, args); }
					catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
				}
			throw new Exception("java.lang.NoSuchMethodError: no method " + methodName + " with " + args.Length + " arguments on " + type.Name);
		}
		object Read(string name)
		{
			var type = m_Target.GetType();
			var f = type.GetField(name, Flags);
			if (f != null) return f.GetValue(f.IsStatic ? null : m_Target);
			var p = type.GetProperty(name, Flags);
			if (p != null) return p.GetValue(p.GetMethod.IsStatic ? null : m_Target);
			throw new Exception("java.lang.NoSuchFieldError: no field " + name + " on " + type.Name);
		}
		static object[] Unwrap(object[] args)
		{
			var r = new object[args.Length];
			for (int i = 0; i < args.Length; i++) r[i] = args[i] is AndroidJavaObject j ? j.m_Target : args[i];
			return r;
		}
		static T Convert<T>(object value)
		{
			if (value == null) return default(T);
			if (value is T t && !(typeof(T) == typeof(object) && Wrapped(value))) return t;
			if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) || typeof(T) == typeof(object))
				return (T)(object)new AndroidJavaObject(value, true);
			return (T)System.Convert.ChangeType(value, typeof(T));
		}
		static bool Wrapped(object v) { return !(v is string || v.GetType().IsPrimitive || v is AndroidJavaObject); }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(ClassObject(className), true) { }
	}
}
