// Stands in for the Unity engine: Resources and AssetBundle. There is no art: a prefab path gives the
// prefab stand-in (a GameObject named after the last path segment, carrying the script of that name if
// one exists, with a blank child for each empty serialized Component/GameObject field of that script);
// any other asset type gives a blank object of that type named after the path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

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
					return MakePrefab(name);
				if (typeof(Component).IsAssignableFrom(type))
				{
					var go = MakePrefab(name);
					return go.GetComponent(type) ?? go.AddComponent(type);
				}
				var obj = (Object)Activator.CreateInstance(type, true);
				obj.name = name;
				return obj;
			}
			finally { EngineLoop.s_CreatingAssets--; }
		}

		static GameObject MakePrefab(string name)
		{
			var go = new GameObject(name);
			var script = EngineLoop.FindType(name, typeof(MonoBehaviour));
			if (script == null) return go;
			var main = go.AddComponent(script);
			for (var t = script; t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (!Cloner.IsSerialized(f)) continue;
					Type ft = f.FieldType, elem = ft.IsArray ? ft.GetElementType()
						: ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null;
					object cur = f.GetValue(main);
					if (elem == null)
					{
						if (Blankable(ft) && !((Object)cur)) f.SetValue(main, BlankChild(go, f.Name, ft));
					}
					else if (Blankable(elem) && (cur == null || ((ICollection)cur).Count == 0))
					{
						var one = BlankChild(go, f.Name, elem);
						if (ft.IsArray) { var a = Array.CreateInstance(elem, 1); a.SetValue(one, 0); f.SetValue(main, a); }
						else { var l = (IList)Activator.CreateInstance(ft); l.Add(one); f.SetValue(main, l); }
					}
				}
			return go;
		}
		static bool Blankable(Type t) { return t == typeof(GameObject) || (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(Component)); }
		static Object BlankChild(GameObject owner, string name, Type type)
		{
			var child = new GameObject(name);
			child.transform.SetParent(owner.transform, false);
			if (type == typeof(GameObject)) return child;
			return child.AddComponent(type);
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
