// Stand-in for UnityEngine.Object and HideFlags: identity, "destroyed equals null", Destroy, Instantiate, FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Only three of Unity's HideFlags values are declared, and their numbers match Unity's.
	/// </summary>
	public enum HideFlags { None = 0, HideInInspector = 2, HideAndDontSave = 61 }

	public class Object
	{
		static int s_NextId;
		internal int m_Id = ++s_NextId;
		internal string m_Name = "";
		internal bool m_Destroyed, m_Dying;

		public string name
		{
			get { return this is Component c && c.m_GameObject is not null ? c.m_GameObject.m_Name : m_Name; }
			set { if (this is Component c && c.m_GameObject is not null) c.m_GameObject.m_Name = value; else m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_Id; }

		static bool Dead(Object o) { return o is null || o.m_Destroyed; }

		public static bool operator ==(Object x, Object y) { bool xd = Dead(x), yd = Dead(y); return xd || yd ? xd && yd : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !Dead(exists); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && m_Destroyed; }
		public override int GetHashCode() { return m_Id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		// Destroy takes effect at the end of the frame (or of the first frame at least t seconds later).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Dead(obj)) Host.s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.m_GameObject;
			if (go is not null) go.m_Transform.Root().m_GameObject.m_DontDestroy = true;
		}

		public static Object Instantiate(Object original) { return Serial.Instantiate(original); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Serial.Instantiate(original); }

		public static Object FindObjectOfType(Type type) { foreach (var o in Host.Live(type)) return o; return null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Host.Live(typeof(T)).ConvertAll(o => (T)o).ToArray(); }

		internal Object CloneAsset()
		{
			var o = (Object)MemberwiseClone();
			o.m_Id = ++s_NextId;
			o.m_Name = m_Name + "(Clone)";
			return o;
		}

		// A blank instance of an asset type, through its parameterless constructor when it has one.
		internal static Object Blank(Type type, string name)
		{
			var o = (Object)Serial.New(type);
			if (o.m_Id == 0) o.m_Id = ++s_NextId;
			o.m_Name = name;
			return o;
		}
	}
}
