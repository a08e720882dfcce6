// Stand-in for UnityEngine.GameObject: components, activation, tag/layer, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static GameObject s_Constructing;
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_Active = true, m_Template, m_DontDestroy;

		public GameObject(string name)
		{
			m_Name = name;
			m_Transform = (Transform)Add(typeof(Transform));
			Host.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted; Unity throws a UnityException when the tag is not defined in the
		/// project's tag list.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		/// <summary>
		/// Any int is stored; Unity logs an error and rejects a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_Active; } }

		// Active up the parent chain; a prefab template is outside every scene, so never active in the hierarchy.
		public bool activeInHierarchy { get { var t = m_Transform.Root(); return ActiveChain && !t.m_GameObject.m_Template && !m_Destroyed; } }

		internal bool ActiveChain
		{
			get { for (var t = m_Transform; t is not null; t = t.m_Parent) if (!t.m_GameObject.m_Active) return false; return true; }
		}

		public void SetActive(bool value)
		{
			if (m_Active == value) return;
			m_Active = value;
			Host.RefreshTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform) || componentType == typeof(RectTransform) && m_Transform is RectTransform) return m_Transform;
			if (componentType == typeof(RectTransform)) return m_Transform.ReplaceWithRect();
			if (componentType.IsAbstract) { Debug.LogError("Cannot add component of abstract type " + componentType.Name + " to " + m_Name); return null; }
			// Only RequireComponent is honoured; Unity also refuses, with an error, a second
			// instance of a type marked DisallowMultipleComponent, which this loop never checks.
			foreach (var a in componentType.GetCustomAttributes(true))
			{
				if (a.GetType().Name != "RequireComponent") continue;
				var needed = new List<object>();
				foreach (var f in a.GetType().GetFields()) needed.Add(f.GetValue(a));
				foreach (var p in a.GetType().GetProperties()) if (p.Name != "TypeId" && p.GetIndexParameters().Length == 0) needed.Add(p.GetValue(a));
				foreach (var r in needed)
					if (r is Type rt && !rt.IsAbstract && rt != componentType && GetComponent(rt) is null) AddComponent(rt);
			}
			var c = Add(componentType);
			if (c is MonoBehaviour mb) Host.Refresh(mb);
			return c;
		}

		// Creates the component through its parameterless constructor (field initializers run), no messages.
		internal Component Add(Type type)
		{
			var prev = s_Constructing;
			s_Constructing = this;
			try
			{
				var c = (Component)Activator.CreateInstance(type, true);
				c.m_GameObject = this;
				m_Components.Add(c);
				return c;
			}
			finally { s_Constructing = prev; }
		}

		public T GetComponent<T>() { foreach (var c in m_Components) if (c is T t) return t; return default(T); }

		internal Component GetComponent(Type type) { foreach (var c in m_Components) if (type.IsInstanceOfType(c)) return c; return null; }

		public T[] GetComponents<T>() { var r = new List<T>(); foreach (var c in m_Components) if (c is T t) r.Add(t); return r.ToArray(); }

		public T GetComponentInChildren<T>() { var r = Children(typeof(T), false); return r.Count > 0 ? (T)(object)r[0] : default(T); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return Children(typeof(T), includeInactive).ConvertAll(c => (T)(object)c).ToArray(); }

		public T GetComponentInParent<T>()
		{
			for (var t = m_Transform; t is not null; t = t.m_Parent)
				if (t.m_GameObject.ActiveChain && t.m_GameObject.GetComponent<T>() is T c) return c;
			return default(T);
		}

		internal List<Component> Children(Type type, bool includeInactive)
		{
			var r = new List<Component>();
			if (includeInactive || ActiveChain) Collect(m_Transform, type, includeInactive, r);
			return r;
		}

		static void Collect(Transform t, Type type, bool includeInactive, List<Component> r)
		{
			foreach (var c in t.m_GameObject.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
			foreach (var ch in t.m_Children) if (includeInactive || ch.m_GameObject.m_Active) Collect(ch, type, includeInactive, r);
		}

		// Calls the method by name (private or public) on every MonoBehaviour of this object, as Unity does.
		public void SendMessage(string methodName, object value = null)
		{
			// A missing method is silently skipped here, while Unity's SendMessage, whose default
			// is RequireReceiver, logs a "has no receiver" error when no component has the method.
			foreach (var c in m_Components.ToArray()) if (c is MonoBehaviour mb && !mb.m_Destroyed) Host.Send(mb, methodName, value);
		}

		// An active object by name, or by a path "A/B/C" (a leading '/' means from a root).
		public static GameObject Find(string name)
		{
			bool fromRoot = name.StartsWith("/");
			var parts = name.Trim('/').Split('/');
			foreach (var go in Host.s_Objects.ToArray())
			{
				if (go.m_Name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				var t = go.m_Transform.m_Parent;
				int i = parts.Length - 2;
				for (; i >= 0 && t is not null && t.m_GameObject.m_Name == parts[i]; i--) t = t.m_Parent;
				if (i < 0 && (!fromRoot || t is null)) return go;
			}
			return null;
		}
	}
}
