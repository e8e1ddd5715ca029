// Stands in for the Unity engine: GameObject, a node of the scene tree that holds components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Keeps a GameObject's components in a list, with its Transform always first, registers scene
	/// objects and their behaviours with EngineLoop, and searches by name, path or tag only among
	/// those registered objects.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		// Assets (prefabs from Resources / bundles) live outside the scene: no life cycle, not found by Find.
		internal bool m_IsAsset;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			m_IsAsset = EngineLoop.s_CreatingAssets > 0;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (!m_IsAsset) EngineLoop.s_Objects.Add(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted as a tag here, unlike Unity, which throws a UnityException when a
		/// tag that is not defined in the project is assigned.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		int m_Layer;
		public int layer
		{
			get { return m_Layer; }
			set
			{
				if (value < 0 || value > 31) throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
				m_Layer = value;
			}
		}

		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (var t = m_Transform; t != null; t = t.m_Parent)
					if (!t.m_GameObject.m_ActiveSelf) return false;
				return true;
			}
		}
		// The old (Unity 3) name: reads activeInHierarchy, writes SetActive.
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineLoop.RefreshTree(this);
		}
		// ---- components
		internal static Type TypeByName(string name) { return EngineLoop.FindType(name, typeof(Component)); }

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in m_Components) if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return Collect<T>(false, false, true); }
		public Component[] GetComponents(Type type) { return Collect(type, false, false, true).ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { var a = Collect(typeof(T), true, includeInactive, false); return a.Count > 0 ? (T)(object)a[0] : default(T); }
		public Component GetComponentInChildren(Type type) { var a = Collect(type, true, false, false); return a.Count > 0 ? a[0] : null; }
		public T[] GetComponentsInChildren<T>() { return Collect<T>(true, false, true); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Collect<T>(true, includeInactive, true); }
		public Component[] GetComponentsInChildren(Type type) { return Collect(type, true, false, true).ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return Collect(type, true, includeInactive, true).ToArray(); }

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				var c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		T[] Collect<T>(bool children, bool includeInactive, bool all)
		{
			var l = Collect(typeof(T), children, includeInactive, all);
			var r = new T[l.Count];
			for (int i = 0; i < r.Length; i++) r[i] = (T)(object)l[i];
			return r;
		}
		List<Component> Collect(Type type, bool children, bool includeInactive, bool all)
		{
			var list = new List<Component>();
			if (!children) { foreach (var c in m_Components) if (type.IsInstanceOfType(c)) list.Add(c); return list; }
			Gather(m_Transform, type, includeInactive, all, list);
			return list;
		}
		static bool Gather(Transform t, Type type, bool includeInactive, bool all, List<Component> list)
		{
			var go = t.m_GameObject;
			if (!includeInactive && !go.activeInHierarchy) return false;
			foreach (var c in go.m_Components)
				if (type.IsInstanceOfType(c)) { list.Add(c); if (!all) return true; }
			foreach (var ch in t.m_Children.ToArray())
				if (Gather(ch, type, includeInactive, all, list) && !all) return true;
			return false;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			var t = TypeByName(className);
			if (t == null) { Debug.LogError("AddComponent: no script named '" + className + "'"); return null; }
			return AddComponent(t);
		}
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return m_Transform;
			if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
			{
				Debug.LogError("AddComponent: cannot add " + componentType.Name);
				return null;
			}
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAssignableFrom(componentType) && GetComponent(req) == null) AddComponent(req);
			var comp = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(comp);
			return comp;
		}
		internal void AttachComponent(Component comp)
		{
			comp.m_GameObject = this;
			m_Components.Add(comp);
			if (comp is MonoBehaviour mb && !m_IsAsset)
			{
				EngineLoop.s_Behaviours.Add(mb);
				EngineLoop.Refresh(mb);
			}
		}

		// ---- messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool got = EngineLoop.Message(this, methodName, value);
			if (!got && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool got = false;
			foreach (var t in m_Transform.Walk())
				if (t.m_GameObject.activeInHierarchy) got |= EngineLoop.Message(t.m_GameObject, methodName, parameter);
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- finding (active scene objects only)
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				var parts = name.TrimStart('/');
				int i = parts.IndexOf('/');
				string first = i < 0 ? parts : parts.Substring(0, i);
				foreach (var go in EngineLoop.s_Objects.ToArray())
				{
					if (go.transform.m_Parent != null || go.name != first || !go.activeInHierarchy) continue;
					if (i < 0) return go;
					var t = go.transform.Find(parts.Substring(i + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				if (name.StartsWith("/")) return null;
				foreach (var go in EngineLoop.s_Objects.ToArray())
				{
					if (!go.activeInHierarchy || go.name != first) continue;
					var t = i < 0 ? go.transform : go.transform.Find(parts.Substring(i + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var go in EngineLoop.s_Objects.ToArray())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
		/// <summary>
		/// A tag that is not defined gives null in this stub, unlike Unity, which throws a
		/// UnityException for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (var go in EngineLoop.s_Objects.ToArray())
				if (go.tag == tag && go.activeInHierarchy) return go;
			return null;
		}
	}
}
