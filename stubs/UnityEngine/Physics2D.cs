// A plain stand-in for the Unity engine, written from the game's calls: a 2D point physics of
// box, circle and edge colliders, rigidbodies moved by velocity, forces and gravity, raycasts at a
// point, circle casts, and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		/// <summary>The collider's centre in world space.</summary>
		public Vector2 Center { get { return transform.TransformPoint(offset); } }

		protected Vector2 Scale { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }

		public virtual bool OverlapPoint(Vector2 point) { return false; }

		/// <summary>The point of this collider nearest to p.</summary>
		internal virtual Vector2 Closest(Vector2 p) { return Center; }

		internal bool Overlaps(Collider2D other)
		{
			return other.OverlapPoint(Closest(other.Center)) || OverlapPoint(other.Closest(Center));
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		Vector2 Half { get { var s = Scale; return new Vector2(size.x * s.x / 2, size.y * s.y / 2); } }

		public override bool OverlapPoint(Vector2 point)
		{
			var c = Center;
			var h = Half;
			return Math.Abs(point.x - c.x) <= h.x + 1e-4f && Math.Abs(point.y - c.y) <= h.y + 1e-4f;
		}

		internal override Vector2 Closest(Vector2 p)
		{
			var c = Center;
			var h = Half;
			return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		float WorldRadius { get { var s = Scale; return radius * Math.Max(s.x, s.y); } }

		public override bool OverlapPoint(Vector2 point) { return (point - Center).magnitude <= WorldRadius + 1e-4f; }

		internal override Vector2 Closest(Vector2 p)
		{
			var d = p - Center;
			return d.magnitude <= WorldRadius ? p : Center + d.normalized * WorldRadius;
		}
	}

	public class EdgeCollider2D : Collider2D
	{
		public Vector2[] points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

		public int pointCount { get { return points.Length; } }

		Vector2 World(int i) { return transform.TransformPoint(points[i] + offset); }

		internal override Vector2 Closest(Vector2 p)
		{
			var best = World(0);
			for (int i = 1; i < points.Length; i++)
			{
				Vector2 a = World(i - 1), b = World(i), ab = b - a;
				float t = ab.sqrMagnitude > 0 ? Mathf.Clamp01(((p.x - a.x) * ab.x + (p.y - a.y) * ab.y) / ab.sqrMagnitude) : 0;
				var q = a + ab * t;
				if ((q - p).sqrMagnitude < (best - p).sqrMagnitude) best = q;
			}
			return best;
		}

		public override bool OverlapPoint(Vector2 point) { return (Closest(point) - point).magnitude <= 0.01f; }
	}

	public class Rigidbody2D : Component
	{
		public bool isKinematic;
		public Vector2 velocity;
		public float gravityScale = 1f;
		public float mass = 1f;
		public float drag;
		Vector2 force;

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
		{
			if (isKinematic) return;
			if (mode == ForceMode2D.Impulse) velocity += f / mass;
			else force += f;
		}

		/// <summary>
		/// The position is ignored, so no torque is added, whereas Unity also turns the body when
		/// the force acts off its centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector2 f, Vector2 at, ForceMode2D mode = ForceMode2D.Force) { AddForce(f, mode); }

		internal void Step(float dt)
		{
			if (!isKinematic)
			{
				velocity += (force / mass + Physics2D.gravity * gravityScale) * dt;
				velocity *= 1f / (1f + drag * dt);
			}
			force = Vector2.zero;
			// Bodies only move by their velocity here; nothing stops them at colliders, and no
			// OnCollision messages are sent, unlike Unity's solver.
			if (velocity != Vector2.zero) position += velocity * dt;
		}
	}

	public class Collision2D
	{
		public Collider2D collider;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point;

		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0, -9.81f);
		static readonly HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

		static IEnumerable<Collider2D> Colliders(int layerMask)
		{
			return Engine.ActiveComponents().OfType<Collider2D>()
				.Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		/// <summary>The game casts along the view (+z), a zero 2D direction: the collider under the origin, the one nearest the camera first.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
		{
			var c = Colliders(-1).Where(x => x.OverlapPoint(origin)).OrderBy(x => x.transform.position.z).FirstOrDefault();
			return c == null ? new RaycastHit2D() : new RaycastHit2D { collider = c, point = origin };
		}

		/// <summary>With no distance: every collider that the circle overlaps, its nearest point as the hit point.</summary>
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
		{
			return Colliders(layerMask)
				.Select(c => new RaycastHit2D { collider = c, point = c.Closest(origin) })
				.Where(h => (h.point - origin).magnitude <= radius)
				.ToArray();
		}

		/// <summary>A fixed step: rigidbodies move, then trigger messages for the pairs that overlap.</summary>
		internal static void Step(float dt)
		{
			foreach (var body in Engine.ActiveComponents().OfType<Rigidbody2D>().ToArray())
				body.Step(dt);

			var cols = Colliders(-1).ToArray();
			var now = new HashSet<Tuple<Collider2D, Collider2D>>();
			foreach (var a in cols.Where(c => c.isTrigger))
				foreach (var b in cols)
					if (b.gameObject != a.gameObject && (!b.isTrigger || a.GetInstanceID() < b.GetInstanceID()) && a.Overlaps(b))
						now.Add(Tuple.Create(a, b));
			foreach (var p in now)
				Send(p, touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (var p in touching.Where(p => !now.Contains(p)).ToArray())
				if (p.Item1 && p.Item2) Send(p, "OnTriggerExit2D");
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Send(Tuple<Collider2D, Collider2D> p, string message)
		{
			p.Item1.gameObject.SendMessage(message, p.Item2, SendMessageOptions.DontRequireReceiver);
			if (p.Item1 && p.Item2) p.Item2.gameObject.SendMessage(message, p.Item1, SendMessageOptions.DontRequireReceiver);
		}
	}
}
