// Stand-in for Unity's serialization at work: Instantiate's deep copy, and the values a built scene gives unset serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serial
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static bool Engine(Type t) { return t.Assembly == typeof(Object).Assembly; }

		// Serialized fields: public or [SerializeField] (every field of the engine's own component types), of a kind Unity serializes.
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour)
				&& t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(RectTransform); t = t.BaseType)
				foreach (var f in t.GetFields(Declared))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (Engine(t) || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
						yield return f;
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsClass && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && t.IsDefined(typeof(SerializableAttribute), false);
		}

		internal static object New(Type t)
		{
			return t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		#region Instantiate

		// Deep clone of the GameObject tree: components through their constructors, serialized fields copied,
		// references into the cloned tree re-pointed to the clone; then Awake/OnEnable as Unity does.
		internal static Object Instantiate(Object original)
		{
			if (!(original is GameObject) && !(original is Component)) return original.CloneAsset();
			var src = original as GameObject ?? ((Component)original).m_GameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Host.s_Suspend++;
			try
			{
				root = CloneTree(src.m_Transform, null, map);
				foreach (var kv in new List<KeyValuePair<object, object>>(map))
					if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map, 0);
			}
			finally { Host.s_Suspend--; }
			root.m_Name = src.m_Name + "(Clone)";
			if (Host.s_Suspend == 0) Host.RefreshTree(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(Transform t, Transform parent, Dictionary<object, object> map)
		{
			var s = t.m_GameObject;
			var go = new GameObject(s.m_Name) { tag = s.tag, layer = s.layer, m_Active = s.m_Active, hideFlags = s.hideFlags };
			if (t is RectTransform) go.AddComponent<RectTransform>();
			var n = go.m_Transform;
			n.CopyFrom(t);
			n.m_Parent = parent;
			parent?.m_Children.Add(n);
			map[s] = go;
			map[t] = n;
			foreach (var c in s.m_Components)
			{
				if (c is Transform) continue;
				var copy = go.Add(c.GetType());
				copy.hideFlags = c.hideFlags;
				if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
				map[c] = copy;
			}
			foreach (var ch in t.m_Children) CloneTree(ch, n, map);
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
		{
			foreach (var f in Fields(from.GetType())) f.SetValue(to, Copy(f.GetValue(from), map, depth));
		}

		static object Copy(object v, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Array a)
			{
				var r = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
				return r;
			}
			if (depth > 7) return null;
			var n = New(t);
			if (v is IList l) foreach (var e in l) ((IList)n).Add(Copy(e, map, depth + 1));
			else CopyFields(v, n, map, depth + 1);
			return n;
		}

		#endregion

		#region Placeholders

		// Each serialized field left null by a builder gets what a Unity scene would hold: "" for strings, empty arrays/lists,
		// a new instance of a [Serializable] class, a child GameObject named after the field holding a component of the
		// field's type, or a blank asset. Abstract types are skipped; placeholders are filled in turn, to a depth of 3.
		internal static void Fill(object target, Component host, int depth)
		{
			if (depth >= 3) return;
			foreach (var f in Fields(target.GetType()))
			{
				var ft = f.FieldType;
				if (Engine(f.DeclaringType) || f.GetValue(target) != null) continue;
				object v;
				if (ft == typeof(string)) v = "";
				else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
				else if (typeof(IList).IsAssignableFrom(ft)) v = Activator.CreateInstance(ft);
				else if (ft.IsAbstract || ft.IsValueType || ft == typeof(Object)) continue;
				else if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
				{
					// A [HideInInspector] reference can't be set in the inspector: the scene leaves it null.
					if (host is null || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || f.IsDefined(typeof(HideInInspector), true)) continue;
					var go = new GameObject(f.Name);
					if (ft == typeof(RectTransform) || host.transform is RectTransform) go.AddComponent<RectTransform>();
					go.m_Transform.SetParent(host.transform, false);
					v = ft == typeof(GameObject) ? go : (object)go.GetComponent(ft) ?? go.AddComponent(ft);
					foreach (var c in go.m_Components.ToArray()) Fill(c, c, depth + 1);
				}
				else if (typeof(Object).IsAssignableFrom(ft)) { v = Object.Blank(ft, f.Name); Fill(v, host, depth + 1); }
				else { v = New(ft); Fill(v, host, depth + 1); }
				f.SetValue(target, v);
			}
		}

		#endregion
	}
}
