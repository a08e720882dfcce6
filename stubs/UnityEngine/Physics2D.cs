// Stand-in for UnityEngine 2D physics: LayerMask, colliders, Rigidbody2D, RaycastHit2D and Physics2D (queries, bodies, triggers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// LayerMask is a struct with only NameToLayer here. Unity's LayerMask also holds a mask value,
	/// converts to and from int, and has GetMask and LayerToName.
	/// </summary>
	public struct LayerMask
	{
		// Unity's built-in layers and the project's own (fixed numbers from 8).
		static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Player", "Unit", "InteractiveDrop", "Tutorial", "Weapon" };
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName); }
	}

	/// <summary>
	/// Only collider and transform exist here. Unity's RaycastHit2D also gives point, normal,
	/// distance and fraction, which this stub has no members for.
	/// </summary>
	public struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		// Unity answers the attached body's transform when the collider has one.
		public Transform transform { get { return collider == null ? null : collider.attachedRigidbody != null ? collider.attachedRigidbody.transform : collider.transform; } }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		public Bounds bounds { get { Physics2D.Shape s = Shape(); return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), new Vector3(s.h.x * 2, s.h.y * 2, 0)); } }
		internal virtual Physics2D.Shape Shape() { return new Physics2D.Shape { c = Center(), h = Vector2.zero }; }
		internal Vector2 Center() { return (Vector2)transform.position + Vector2.Scale(offset, LossyScale()); }
		// World scale from the local scales up the hierarchy (rotation ignored).
		internal Vector2 LossyScale()
		{
			Vector2 s = Vector2.one;
			for (Transform t = transform; t != null; t = t.parent) s = Vector2.Scale(s, t.localScale);
			return new Vector2(Math.Abs(s.x), Math.Abs(s.y));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		/// <summary>
		/// A rotated transform still gives an axis-aligned box here, while Unity's box turns with
		/// the transform.
		/// </summary>
		internal override Physics2D.Shape Shape() { return new Physics2D.Shape { c = Center(), h = Vector2.Scale(size, LossyScale()) * 0.5f }; }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override Physics2D.Shape Shape()
		{
			Vector2 s = LossyScale(); float r = radius * Math.Max(s.x, s.y);
			return new Physics2D.Shape { circle = true, c = Center(), r = r, h = new Vector2(r, r) };
		}
	}

	public class Rigidbody2D : Component
	{
		[NonSerialized] internal bool _hasMove; [NonSerialized] internal Vector2 _moveTarget;
		[field: NonSerialized] public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public void MovePosition(Vector2 position) { _hasMove = true; _moveTarget = position; }
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		// World-space shape of a collider: a circle (c, r) or an axis-aligned box (c, half size h).
		internal struct Shape
		{
			public bool circle; public Vector2 c, h; public float r;
			public bool Contains(Vector2 p) { return circle ? (p - c).sqrMagnitude <= r * r : Math.Abs(p.x - c.x) <= h.x && Math.Abs(p.y - c.y) <= h.y; }
			public bool Overlaps(Shape o)
			{
				if (circle && o.circle) { float rr = r + o.r; return (c - o.c).sqrMagnitude <= rr * rr; }
				if (!circle && !o.circle) return Math.Abs(c.x - o.c.x) <= h.x + o.h.x && Math.Abs(c.y - o.c.y) <= h.y + o.h.y;
				Shape box = circle ? o : this, cir = circle ? this : o;
				Vector2 q = new Vector2(Mathf.Clamp(cir.c.x, box.c.x - box.h.x, box.c.x + box.h.x), Mathf.Clamp(cir.c.y, box.c.y - box.h.y, box.c.y + box.h.y));
				return (q - cir.c).sqrMagnitude <= cir.r * cir.r;
			}
			// Entry distance along a unit direction from o, or -1; 0 when o starts inside.
			public float Cast(Vector2 o, Vector2 d)
			{
				if (Contains(o)) return 0f;
				if (circle)
				{
					Vector2 m = o - c; float b = Vector2.Dot(m, d), cc = m.sqrMagnitude - r * r, disc = b * b - cc;
					if (b > 0 || disc < 0) return -1f;
					return -b - (float)Math.Sqrt(disc);
				}
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				for (int i = 0; i < 2; i++)
				{
					float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = (i == 0 ? c.x - h.x : c.y - h.y), hi = (i == 0 ? c.x + h.x : c.y + h.y);
					if (Math.Abs(di) < 1e-9f) { if (oi < lo || oi > hi) return -1f; continue; }
					float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					if (t1 > tmin) { tmin = t1; }
					tmax = Math.Min(tmax, t2);
				}
				if (tmin > tmax || tmin < 0) return -1f;
				return tmin;
			}
		}

		static List<Collider2D> Colliders(int layerMask)
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (c == null || !c.isActiveAndEnabled) continue;
				int layer = c.gameObject.layer;
				if (layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0) list.Add(c);
			}
			return list;
		}

		static Collider2D[] Overlapping(Shape s, int layerMask)
		{
			var hits = new List<Collider2D>();
			foreach (Collider2D c in Colliders(layerMask)) if (c.Shape().Overlaps(s)) hits.Add(c);
			return hits.ToArray();
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Overlapping(new Shape { circle = true, c = point, r = radius, h = new Vector2(radius, radius) }, layerMask);
		}
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			return Overlapping(new Shape { c = (pointA + pointB) * 0.5f, h = new Vector2(Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y)) * 0.5f }, layerMask);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D best = new RaycastHit2D();
			Vector2 d = direction.normalized;
			float bestT = float.PositiveInfinity;
			foreach (Collider2D c in Colliders(layerMask))
			{
				// A zero direction (as the game's touch picking uses) hits what contains the origin.
				float t = d.sqrMagnitude == 0f ? (c.Shape().Contains(origin) ? 0f : -1f) : c.Shape().Cast(origin, d);
				if (t < 0f || t > distance || t >= bestT) continue;
				bestT = t;
				best = new RaycastHit2D { collider = c };
			}
			return best;
		}

		// Overlapping trigger pairs from the previous step, keyed by both instance ids.
		static Dictionary<long, Collider2D[]> s_pairs = new Dictionary<long, Collider2D[]>();

		// One fixed step: moves the bodies, then sends OnTriggerEnter2D/OnTriggerExit2D for pairs that began/stopped overlapping.
		public static void Simulate(float dt)
		{
			foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
			{
				if (rb == null) continue;
				if (rb._hasMove) { rb._hasMove = false; rb.position = rb._moveTarget; continue; }
				if (!rb.isKinematic) rb.velocity += gravity * rb.gravityScale * dt;
				if (rb.velocity.sqrMagnitude > 0f) rb.position += rb.velocity * dt;
			}

			// Only pairs with a trigger are looked at below. Solid colliders pass through each
			// other with no contact response and no OnCollisionEnter2D, unlike Unity. No
			// OnTriggerStay2D is sent for pairs that keep overlapping, while Unity sends it every
			// step.
			List<Collider2D> cols = Colliders(-1);
			var bodies = new Rigidbody2D[cols.Count]; var shapes = new Shape[cols.Count];
			for (int i = 0; i < cols.Count; i++) { bodies[i] = cols[i].attachedRigidbody; shapes[i] = cols[i].Shape(); }
			var now = new Dictionary<long, Collider2D[]>();
			var entered = new List<Collider2D[]>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
					if (bodies[i] == null && bodies[j] == null) continue;
					if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
					if (!shapes[i].Overlaps(shapes[j])) continue;
					long key = Key(cols[i], cols[j]);
					var pair = new[] { cols[i], cols[j] };
					now[key] = pair;
					if (!s_pairs.ContainsKey(key)) entered.Add(pair);
				}
			var exited = new List<Collider2D[]>();
			foreach (var kv in s_pairs) if (!now.ContainsKey(kv.Key)) exited.Add(kv.Value);
			s_pairs = now;
			foreach (var p in entered) { Send(p[0], p[1], "OnTriggerEnter2D"); Send(p[1], p[0], "OnTriggerEnter2D"); }
			foreach (var p in exited) { Send(p[0], p[1], "OnTriggerExit2D"); Send(p[1], p[0], "OnTriggerExit2D"); }
		}

		static long Key(Collider2D a, Collider2D b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
		}

		static void Send(Collider2D self, Collider2D other, string message)
		{
			if (self == null || self.gameObject == null || !self.gameObject.activeInHierarchy) return;
			self.gameObject.SendMessage(message, other);
			Rigidbody2D rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject && rb.gameObject.activeInHierarchy) rb.gameObject.SendMessage(message, other);
		}
	}
}
