// Stands in for the Unity engine: Resources and AssetBundle. There is no art: a prefab path gives the
// prefab stand-in (a GameObject named after the last path segment, carrying the script of that name if
// one exists, with a blank child for each empty serialized Component/GameObject field of that script);
// any other asset type gives a blank object of that type named after the path. Where a prefab carries
// scripts or widgets under other names, the player lists them in prefabParts (the prefab's engine part
// as data), and those stand in for the script of the prefab's name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		/// <summary>Set by the player: a prefab path (as Resources.Load gets it; a '*' matches any text) → its
		/// parts: "Type" a script or widget on the root, "child/path:Type" one on that child (made where
		/// missing), "[child/path:]Type.field=value" a field value of it (a GameObject or Component field
		/// takes the prefab's object at that path, "." the root), "field*n" n blank entries for the array
		/// or list fields of that name, "-field" leaves those fields empty, "!child/path" a child that starts
		/// inactive. The listed scripts' other empty
		/// fields are filled as the default prefab's are; a field named after a listed child takes it.</summary>
		public static readonly Dictionary<string, string[]> prefabParts = new Dictionary<string, string[]>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string key = systemTypeInstance.FullName + "|" + path;
			if (s_Cache.TryGetValue(key, out var cached) && cached) return cached;
			var asset = MakeAsset(path, systemTypeInstance);
			s_Cache[key] = asset;
			return asset;
		}
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_Done = true }; }
		public static void UnloadAsset(Object assetToUnload) { }
		internal static void ClearCache() { s_Cache.Clear(); }

		internal static Object MakeAsset(string path, Type type)
		{
			string name = path.Substring(path.LastIndexOf('/') + 1);
			EngineLoop.s_CreatingAssets++;
			try
			{
				if (type == typeof(Object) || type == typeof(GameObject) || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour))
					return MakePrefab(path, name);
				if (typeof(Component).IsAssignableFrom(type))
				{
					var go = MakePrefab(path, name);
					return go.GetComponent(type) ?? go.AddComponent(type);
				}
				var obj = (Object)Activator.CreateInstance(type, true);
				obj.name = name;
				return obj;
			}
			finally { EngineLoop.s_CreatingAssets--; }
		}

		static GameObject MakePrefab(string path, string name)
		{
			var go = new GameObject(name);
			var scripts = new List<Component>();
			var counts = new Dictionary<string, int>();
			if (prefabParts.TryGetValue(path, out var parts) || (parts = Matching(path)) != null)
				foreach (string part in parts)
				{
					int star = part.IndexOf('*'), eq = part.IndexOf('='), colon = part.LastIndexOf(':', eq < 0 ? part.Length - 1 : eq);
					if (star >= 0 && eq < 0) { counts[part.Substring(0, star)] = int.Parse(part.Substring(star + 1)); continue; }
					if (part[0] == '-') { counts[part.Substring(1)] = 0; continue; }
					if (part[0] == '!') { Child(go, part.Substring(1)).m_ActiveSelf = false; continue; }
					var owner = colon < 0 ? go : Child(go, part.Substring(0, colon));
					string typeName = part.Substring(colon + 1, (eq < 0 ? part.Length : eq) - colon - 1), field = null;
					if (eq >= 0) { field = typeName.Substring(typeName.IndexOf('.') + 1); typeName = typeName.Substring(0, typeName.IndexOf('.')); }
					var c = owner.GetComponent(typeName);
					if (c == null && (c = owner.AddComponent(typeName)) != null) scripts.Add(c);
					if (c != null && field != null) SetField(go, c, field, part.Substring(eq + 1));
				}
			else
			{
				var script = EngineLoop.FindType(name, typeof(MonoBehaviour));
				if (script != null) scripts.Add(go.AddComponent(script));
			}
			foreach (var main in scripts) FillFields(main.gameObject, main, counts);
			return go;
		}
		static string[] Matching(string path)
		{
			foreach (var p in prefabParts)
				if (p.Key.IndexOf('*') >= 0 && Regex.IsMatch(path, "^" + Regex.Escape(p.Key).Replace("\\*", ".*") + "$")) return p.Value;
			return null;
		}
		static void SetField(GameObject root, Component c, string name, string value)
		{
			var f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			Type ft = f.FieldType;
			object v;
			if (ft == typeof(GameObject)) v = value == "." ? root : Child(root, value);
			else if (typeof(Component).IsAssignableFrom(ft)) v = (value == "." ? root : Child(root, value)).GetComponent(ft);
			else if (ft.IsEnum) v = Enum.Parse(ft, value);
			else if (ft == typeof(Vector3)) { var n = Array.ConvertAll(value.Split(' '), x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)); v = new Vector3(n[0], n[1], n[2]); }
			else v = Convert.ChangeType(value, ft, System.Globalization.CultureInfo.InvariantCulture);
			f.SetValue(c, v);
		}
		// The child at a path of names under go, made where missing.
		static GameObject Child(GameObject go, string path)
		{
			var t = go.transform;
			foreach (string part in path.Split('/'))
			{
				var next = t.Find(part);
				if (next == null) { next = new GameObject(part).transform; next.SetParent(t, false); }
				t = next;
			}
			return t.gameObject;
		}
		static void FillFields(GameObject go, Component main, Dictionary<string, int> counts)
		{
			for (var t = main.GetType(); t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!Cloner.IsSerialized(f)) continue;
					Type ft = f.FieldType, elem = ft.IsArray ? ft.GetElementType()
						: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
					object cur = f.GetValue(main);
					if (counts.TryGetValue(f.Name, out int n) && n == 0) continue;
					if (elem == null)
					{
						if (Blankable(ft) && !((Object)cur)) f.SetValue(main, BlankChild(go, f.Name, ft));
					}
					else if (Blankable(elem) && (cur == null || AllEmpty((IList)cur)))
					{
						// An array the script makes with empty slots keeps its length.
						if (!counts.ContainsKey(f.Name)) n = cur == null || ((IList)cur).Count == 0 ? 1 : ((IList)cur).Count;
						var a = Array.CreateInstance(elem, n);
						for (int i = 0; i < n; i++) a.SetValue(BlankChild(go, n == 1 ? f.Name : f.Name + i, elem), i);
						if (ft.IsArray) f.SetValue(main, a);
						else { var l = (IList)Activator.CreateInstance(ft); foreach (var e in a) l.Add(e); f.SetValue(main, l); }
					}
				}
		}
		static bool AllEmpty(IList list) { foreach (var e in list) if ((Object)e) return false; return true; }
		static bool Blankable(Type t) { return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component)); }
		// The child of that name (a listed part, else a new blank one) with a component of that type.
		static Object BlankChild(GameObject owner, string name, Type type)
		{
			GameObject child = null;
			foreach (var t in owner.transform.Walk()) if (t != owner.transform && t.name == name) { child = t.gameObject; break; }
			if (child == null) { child = new GameObject(name); child.transform.SetParent(owner.transform, false); }
			if (type == typeof(GameObject)) return child;
			return child.GetComponent(type) ?? child.AddComponent(type);
		}
	}

	public sealed class AssetBundle : Object
	{
		internal byte[] m_Bytes;
		public Object mainAsset { get { return Load(name, typeof(GameObject)); } }
		public bool Contains(string name) { return true; }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type) { return Resources.Load(name, type); }
		public AssetBundleRequest LoadAsync(string name, Type type)
		{
			var req = new AssetBundleRequest { m_Asset = Load(name, type) };
			EngineLoop.s_NextFrame.Add(() => req.m_Done = true);
			return req;
		}
		public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
	}
}
