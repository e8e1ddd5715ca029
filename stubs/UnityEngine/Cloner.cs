// Stands in for the Unity engine: Object.Instantiate. Copies the object tree with new components whose
// serialized fields (public or [SerializeField], not delegates or other unserializable types) get the
// original's values; references to objects inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		internal static bool IsSerialized(FieldInfo f)
		{
			return !f.IsStatic && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType, true);
		}
		static bool SerializableType(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), false);
			if (t.IsGenericType) return allowCollection && t.GetGenericTypeDefinition() == typeof(List<>) && SerializableType(t.GetGenericArguments()[0], false);
			if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SerializableAttribute), false);
			return !t.IsAbstract && !t.IsInterface && t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				// A non-GameObject object is copied shallowly here, so the copy shares arrays,
				// lists and other reference fields with the original, while Unity's Instantiate
				// copies the serialized values.
				var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			var nodes = new List<GameObject>();
			GameObject root;
			EngineLoop.s_CreatingAssets++;
			try { root = CopyNode(srcRoot, null, map, pairs, nodes); }
			finally { EngineLoop.s_CreatingAssets--; }
			foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
			root.name = srcRoot.name + "(Clone)";
			if (position.HasValue) { root.transform.localPosition = position.Value; root.transform.localRotation = rotation.Value; }
			foreach (var go in nodes)
			{
				go.m_IsAsset = false;
				EngineLoop.s_Objects.Add(go);
				foreach (var c in go.m_Components) if (c is MonoBehaviour mb) EngineLoop.s_Behaviours.Add(mb);
			}
			EngineLoop.RefreshTree(root);
			return map[original];
		}

		static GameObject CopyNode(GameObject src, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs, List<GameObject> nodes)
		{
			var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer };
			dst.m_ActiveSelf = src.m_ActiveSelf;
			nodes.Add(dst);
			map[src] = dst;
			map[src.transform] = dst.transform;
			dst.transform.localPosition = src.transform.localPosition;
			dst.transform.localRotation = src.transform.localRotation;
			dst.transform.localScale = src.transform.localScale;
			if (parent != null) { dst.transform.m_Parent = parent; parent.m_Children.Add(dst.transform); }
			foreach (var c in src.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.m_GameObject = dst;
				dst.m_Components.Add(nc);
				if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
				map[c] = nc;
				pairs.Add(new KeyValuePair<Component, Component>(c, nc));
			}
			foreach (var child in src.transform.m_Children.ToArray())
				CopyNode(child.gameObject, dst.transform, map, pairs, nodes);
			return dst;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
		{
			for (var t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((engineType && !f.IsStatic) || IsSerialized(f))
						f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out var n) ? n : o;
			if (v is Array a)
			{
				var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return na;
			}
			if (v is IList list && v.GetType().IsGenericType)
			{
				var nl = (IList)Activator.CreateInstance(v.GetType());
				foreach (var e in list) nl.Add(CopyValue(e, map, depth));
				return nl;
			}
			// Plain nested objects deeper than seven levels become null here, while Unity's
			// serializer goes ten levels deep.
			if (depth >= 7) return null;
			var t = v.GetType();
			var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
