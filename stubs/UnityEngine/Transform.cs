// Stand-in for UnityEngine.Transform and RectTransform: hierarchy, sibling order, local and world TRS.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_Pos, m_Scale = Vector3.one;
		internal Quaternion m_Rot = Quaternion.identity;

		internal Transform() { }

		public Vector3 localPosition { get { return m_Pos; } set { m_Pos = value; } }
		public Quaternion localRotation { get { return m_Rot; } set { m_Rot = value; } }
		public Vector3 localScale { get { return m_Scale; } set { m_Scale = value; } }
		public Vector3 localEulerAngles { get { return m_Rot.eulerAngles; } set { m_Rot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return m_Parent is null ? m_Pos : m_Parent.TransformPoint(m_Pos); }
			set { m_Pos = m_Parent is null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent is null ? m_Rot : Mul(m_Parent.rotation, m_Rot); }
			set { m_Rot = m_Parent is null ? value : Mul(Inv(m_Parent.rotation), value); }
		}

		/// <summary>
		/// Scales multiply axis by axis here and ignore the parents' rotations. Unity takes
		/// lossyScale from the world matrix, so the two differ under a rotated parent with
		/// non-uniform scale.
		/// </summary>
		public Vector3 lossyScale { get { return m_Parent is null ? m_Scale : Scale(m_Parent.lossyScale, m_Scale, false); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			p = m_Rot * Scale(m_Scale, p, false) + m_Pos;
			return m_Parent is null ? p : m_Parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (m_Parent is not null) p = m_Parent.InverseTransformPoint(p);
			return Scale(m_Scale, Inv(m_Rot) * (p - m_Pos), true);
		}

		public Vector3 TransformVector(Vector3 v)
		{
			v = m_Rot * Scale(m_Scale, v, false);
			return m_Parent is null ? v : m_Parent.TransformVector(v);
		}

		static Vector3 Scale(Vector3 s, Vector3 v, bool divide)
		{
			return divide ? new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z) : new Vector3(s.x * v.x, s.y * v.y, s.z * v.z);
		}

		static Quaternion Inv(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		static Quaternion Mul(Quaternion a, Quaternion b)
		{
			return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public Transform parent { get { return m_Parent; } set { SetParent(value); } }
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		// A child by name, or a path "A/B" below this transform (inactive children included).
		public Transform Find(string name)
		{
			var t = this;
			foreach (var part in name.Split('/')) if ((t = t.m_Children.Find(c => c.m_GameObject.m_Name == part)) is null) return null;
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		/// <summary>
		/// A root transform gives 0 here, while Unity gives its place among the root objects of its
		/// scene.
		/// </summary>
		public int GetSiblingIndex() { return m_Parent is null ? 0 : m_Parent.m_Children.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			// A root transform is left where it is here, while Unity moves it among the root
			// objects of its scene.
			if (m_Parent is null) return;
			var l = m_Parent.m_Children;
			l.RemoveAt(l.IndexOf(this));
			l.Insert(Math.Max(0, Math.Min(index, l.Count)), this);
		}

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform parent, bool worldPositionStays)
		{
			// This stub does not check whether the new parent lies below this transform. Unity
			// refuses such a parent, logs an error and leaves the hierarchy unchanged.
			if (ReferenceEquals(parent, m_Parent)) return;
			var wp = position; var wr = rotation; var ws = lossyScale;
			bool was = m_GameObject.activeInHierarchy;
			m_Parent?.m_Children.RemoveAt(m_Parent.m_Children.IndexOf(this));
			m_Parent = parent;
			parent?.m_Children.Add(this);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				m_Scale = parent is null ? ws : Scale(parent.lossyScale, ws, true);
			}
			if (was != m_GameObject.activeInHierarchy) Host.RefreshTree(m_GameObject);
		}

		internal Transform Root() { var t = this; while (t.m_Parent is not null) t = t.m_Parent; return t; }

		// AddComponent<RectTransform>: the RectTransform takes this Transform's place, hierarchy and TRS kept.
		internal RectTransform ReplaceWithRect()
		{
			var go = m_GameObject;
			var rt = (RectTransform)go.Add(typeof(RectTransform));
			go.m_Components.RemoveAt(go.m_Components.Count - 1);
			go.m_Components[go.m_Components.IndexOf(this)] = rt;
			rt.CopyFrom(this);
			rt.m_Parent = m_Parent;
			rt.m_Children = m_Children;
			foreach (var c in m_Children) c.m_Parent = rt;
			if (m_Parent is not null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rt;
			go.m_Transform = rt;
			m_Destroyed = true;
			return rt;
		}

		internal virtual void CopyFrom(Transform t) { m_Pos = t.m_Pos; m_Rot = t.m_Rot; m_Scale = t.m_Scale; }
	}

	public sealed class RectTransform : Transform
	{
		RectTransform() { }

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);

		// Plain state: the rect is sizeDelta around the pivot.
		public Rect rect { get { var s = sizeDelta; return new Rect(-pivot.x * s.x, -pivot.y * s.y, s.x, s.y); } }

		// The pivot's position relative to the anchor reference point in the parent's rect.
		public Vector2 anchoredPosition
		{
			get { var a = Anchor(); return new Vector2(m_Pos.x - a.x, m_Pos.y - a.y); }
			set { var a = Anchor(); m_Pos = new Vector3(value.x + a.x, value.y + a.y, m_Pos.z); }
		}

		Vector2 Anchor()
		{
			if (!(m_Parent is RectTransform p)) return Vector2.zero;
			var r = p.rect;
			return new Vector2(r.xMin + r.width * (anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x), r.yMin + r.height * (anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y));
		}

		// Bottom-left, top-left, top-right, bottom-right, in world space.
		public void GetWorldCorners(Vector3[] fourCornersArray)
		{
			var r = rect;
			fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
			fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMin + r.height, 0f));
			fourCornersArray[2] = TransformPoint(new Vector3(r.xMin + r.width, r.yMin + r.height, 0f));
			fourCornersArray[3] = TransformPoint(new Vector3(r.xMin + r.width, r.yMin, 0f));
		}

		internal override void CopyFrom(Transform t)
		{
			base.CopyFrom(t);
			if (!(t is RectTransform r)) return;
			sizeDelta = r.sizeDelta; pivot = r.pivot; anchorMin = r.anchorMin; anchorMax = r.anchorMax;
		}
	}
}
