// Stands in for the Unity engine: the player loop. Keeps the scene (objects, scripts, coroutines,
// invokes, pending destroys) and runs one frame per EngineLoop.Frame call:
// scene loads asked for last frame, Start of new scripts, FixedUpdate, Update, Invoke, coroutines, LateUpdate,
// end-of-frame coroutines, then the Destroy calls that are due; then the frame's number moves on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> s_Invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Action> s_NextFrame = new List<Action>();
		internal static int s_CreatingAssets;

		internal class Invocation { public MonoBehaviour owner; public string method; public float time; }

		/// <summary>The last exception a script threw inside the loop (also logged), for tests.</summary>
		public static Exception lastException;

		/// <summary>Runs one frame; time advances by deltaTime seconds.</summary>
		public static void Frame(float deltaTime)
		{
			// Each call advances time by exactly deltaTime and runs FixedUpdate once, while Unity
			// runs it as many times as fixedDeltaTime fits into the elapsed time, possibly none.
			Time.Advance(deltaTime);
			var acts = s_NextFrame.ToArray();
			s_NextFrame.Clear();
			foreach (var a in acts) Guard(a);
			RunStarts();
			// One fixed step a frame.
			foreach (var mb in s_Behaviours.ToArray())
				if (mb.m_IsEnabled && mb.m_Started && !mb.m_Destroyed) CallPlain(mb, "FixedUpdate");
			foreach (var mb in s_Behaviours.ToArray())
				if (mb.m_IsEnabled && mb.m_Started && !mb.m_Destroyed) CallPlain(mb, "Update");
			RunInvokes();
			RunCoroutines(false);
			foreach (var mb in s_Behaviours.ToArray())
				if (mb.m_IsEnabled && mb.m_Started && !mb.m_Destroyed) CallPlain(mb, "LateUpdate");
			RunCoroutines(true);
			// Destroy calls take effect only after the end-of-frame coroutines, so those still see
			// the objects; Unity destroys them after the update loop, before rendering and
			// WaitForEndOfFrame.
			var due = s_DestroyQueue.FindAll(p => p.Value <= Time.time);
			s_DestroyQueue.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
			Time.EndFrame();
		}

		/// <summary>Destroys every object and clears engine state (time, caches, prefs, Java stand-ins).</summary>
		public static void Reset()
		{
			foreach (var go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.m_Parent == null) DestroyNow(go);
			s_Objects.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear();
			s_DestroyQueue.Clear(); s_NextFrame.Clear();
			s_CreatingAssets = 0;
			lastException = null;
			Time.ResetTime();
			Resources.ClearCache();
			PlayerPrefs.Forget();
			Application.ResetState();
			AndroidJavaObject.ResetClasses();
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}
		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			lastException = e;
			Debug.LogException(e);
		}

		// ---- reflection helpers
		static readonly Dictionary<(Type, string), MethodInfo> s_Plain = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo PlainMethod(Type type, string name)
		{
			var key = (type, name);
			if (!s_Plain.TryGetValue(key, out var m))
			{
				for (var t = type; t != null && m == null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
					foreach (var c in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (c.Name == name && c.GetParameters().Length == 0 && !c.IsGenericMethodDefinition) { m = c; break; }
				s_Plain[key] = m;
			}
			return m;
		}
		// Finds a method by name taking no argument or one argument that accepts value.
		internal static MethodInfo FindMethod(Type type, string name, object value)
		{
			MethodInfo none = null, one = null;
			for (var t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var c in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (c.Name != name || c.IsGenericMethodDefinition) continue;
					var ps = c.GetParameters();
					if (ps.Length == 1 && (value == null ? !ps[0].ParameterType.IsValueType || ps[0].HasDefaultValue : ps[0].ParameterType.IsInstanceOfType(value)))
					{ if (value != null) return c; if (one == null) one = c; }
					if (ps.Length == 0 && none == null) none = c;
				}
			return none ?? one;
		}
		// Calls a parameterless method by name if the object has one; a Start returning IEnumerator runs as a coroutine.
		internal static void CallPlain(object target, string name)
		{
			var m = PlainMethod(target.GetType(), name);
			if (m == null) return;
			try
			{
				var r = m.Invoke(target, null);
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (Exception e) { Report(e); }
		}
		// SendMessage: every script on the object with a method of that name; returns whether one was found.
		// As in the engine, messages are not sent to inactive objects.
		internal static bool Message(GameObject go, string name, object value)
		{
			bool found = false;
			if (!go.activeInHierarchy) return false;
			foreach (var c in go.m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				var m = FindMethod(c.GetType(), name, value);
				if (m == null) continue;
				found = true;
				try
				{
					var ps = m.GetParameters();
					object[] args = ps.Length == 0 ? null : new[] { value ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
					var r = m.Invoke(c, args);
					if (r is IEnumerator e) StartCoroutine(mb, e);
				}
				catch (Exception e) { Report(e); }
			}
			return found;
		}

		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static int s_TypesAssemblyCount;
		// A non-abstract class of that (short or full) name deriving from baseType, in any loaded assembly.
		internal static Type FindType(string name, Type baseType)
		{
			var asms = AppDomain.CurrentDomain.GetAssemblies();
			if (asms.Length != s_TypesAssemblyCount) { s_Types.Clear(); s_TypesAssemblyCount = asms.Length; }
			string key = baseType.FullName + ":" + name;
			if (s_Types.TryGetValue(key, out var found)) return found;
			foreach (var a in asms)
			{
				if (a.IsDynamic) continue;
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (var t in types)
					if (t != null && (t.Name == name || t.FullName == name) && !t.IsAbstract && !t.ContainsGenericParameters && baseType.IsAssignableFrom(t))
					{ found = t; break; }
				if (found != null) break;
			}
			s_Types[key] = found;
			return found;
		}

		// ---- life cycle
		// Brings a script in line with its object's state: Awake once when first active, OnEnable/OnDisable
		// when it becomes (in)active and enabled; an object that goes inactive stops its scripts' coroutines.
		internal static void Refresh(MonoBehaviour mb)
		{
			var go = mb.m_GameObject;
			if (mb.m_Destroyed || go == null || go.m_IsAsset) return;
			bool live = !mb.m_Dying && go.activeInHierarchy;
			if (live && !mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallPlain(mb, "Awake");
				if (mb.m_Destroyed) return;
				live = !mb.m_Dying && go.activeInHierarchy;
			}
			bool on = live && mb.m_Enabled;
			if (on && !mb.m_IsEnabled) { mb.m_IsEnabled = true; CallPlain(mb, "OnEnable"); }
			else if (!on && mb.m_IsEnabled) { mb.m_IsEnabled = false; CallPlain(mb, "OnDisable"); }
			if (!live) StopCoroutines(mb, c => true);
		}
		internal static void RefreshTree(GameObject root)
		{
			if (root.m_IsAsset) return;
			foreach (var t in root.transform.Walk())
				foreach (var c in t.m_GameObject.m_Components.ToArray())
					if (c is MonoBehaviour mb) Refresh(mb);
		}
		static void RunStarts()
		{
			for (int round = 0; round < 100; round++)
			{
				var pending = s_Behaviours.FindAll(mb => mb.m_IsEnabled && !mb.m_Started && !mb.m_Destroyed);
				if (pending.Count == 0) return;
				foreach (var mb in pending)
				{
					if (mb.m_Started || !mb.m_IsEnabled || mb.m_Destroyed) continue;
					mb.m_Started = true;
					CallPlain(mb, "Start");
				}
			}
		}
		static void RunInvokes()
		{
			foreach (var inv in s_Invokes.ToArray())
			{
				if (inv.time > Time.time || !s_Invokes.Contains(inv)) continue;
				if (inv.owner.m_Destroyed) { s_Invokes.Remove(inv); continue; }
				s_Invokes.Remove(inv);
				var m = PlainMethod(inv.owner.GetType(), inv.method);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called."); continue; }
				CallPlain(inv.owner, inv.method);
			}
		}

		// ---- destroy
		internal static void QueueDestroy(Object obj, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.m_Destroyed) return;
			if (obj is GameObject go)
			{
				var tree = new List<Transform>(go.transform.Walk());
				foreach (var t in tree)
					foreach (var c in t.m_GameObject.m_Components) if (c is MonoBehaviour mb) mb.m_Dying = true;
				RefreshTree(go);
				foreach (var t in tree)
					foreach (var c in t.m_GameObject.m_Components.ToArray())
						if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) CallPlain(mb, "OnDestroy");
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				go.transform.m_Parent = null;
				foreach (var t in tree)
				{
					var g = t.m_GameObject;
					g.m_Destroyed = true;
					s_Objects.Remove(g);
					foreach (var c in g.m_Components) Forget(c);
				}
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					mb.m_Dying = true;
					Refresh(mb);
					if (mb.m_Awoken) CallPlain(mb, "OnDestroy");
				}
				comp.m_GameObject?.m_Components.Remove(comp);
				Forget(comp);
			}
			else obj.m_Destroyed = true;
		}
		static void Forget(Component c)
		{
			c.m_Destroyed = true;
			if (c is MonoBehaviour mb)
			{
				s_Behaviours.Remove(mb);
				StopCoroutines(mb, x => true);
				s_Invokes.RemoveAll(i => i.owner == (object)mb);
			}
		}

		// ---- coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (owner.m_Destroyed || owner.m_GameObject == null || owner.m_GameObject.m_IsAsset || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = owner, m_Root = routine };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (var co in s_Coroutines)
				if (co.m_Owner == (object)owner && which(co)) co.m_Done = true;
		}
		static void Step(Coroutine co)
		{
			while (!co.m_Done)
			{
				var top = co.m_Stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Report(e); co.m_Done = true; return; }
				if (co.m_Done) return;
				if (!moved)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
					{
						// finished: coroutines waiting on this one resume at once
						co.m_Done = true;
						foreach (var waiter in s_Coroutines.ToArray())
							if (!waiter.m_Done && waiter.m_Wait == co) Step(waiter);
						return;
					}
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = cur;
				co.m_WaitFrame = Time.frameCount;
				if (cur is WaitForSeconds w) co.m_WaitUntil = Time.time + w.m_Seconds;
				return;
			}
		}
		static bool Ready(Coroutine co, bool endOfFrame)
		{
			var w = co.m_Wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || co.m_WaitFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_WaitUntil;
			if (w is Coroutine c) return c.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			if (w is WWW www) return www.isDone;
			return true;
		}
		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; continue; }
				if (Ready(co, endOfFrame)) Step(co);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}
	}
}
