// Stand-in for Unity's 2D physics: box colliders, raycasts, rigidbodies moved by their velocity, and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// The 3D collider: named by the game's helpers only; nothing here makes one.
	public class Collider : Component { }

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		// Bounds from size, offset, the lossy scale and the position.
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				Vector3 center = transform.position + Vector3.Scale(s, offset);
				// Rotation is ignored, so a turned box keeps its unrotated extents; Unity's bounds
				// enclose the rotated box.
				return new Bounds(new Vector3(center.x, center.y, transform.position.z), new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0));
			}
		}
	}

	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			// Mass is taken as 1, and Force mode scales by the fixed 1/60 frame step. Unity
			// divides by the body's mass and applies a force over the physics timestep.
			velocity += mode == ForceMode2D.Impulse ? force : force * Time.FrameStep;
		}
	}

	public struct RaycastHit2D
	{
		public Vector2 point, normal;
		public float distance;
		public Collider2D collider { get; internal set; }
		public Transform transform => collider != null ? collider.transform : null;
		public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
	}

	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
		static List<Collider2D> colliders = new List<Collider2D>();
		static int collidersVersion = -1;

		internal static void Reset()
		{
			touching.Clear();
			collidersVersion = -1;
		}

		// The enabled colliders on active objects, listed again only after something changed.
		static List<Collider2D> Colliders()
		{
			if (collidersVersion == Engine.version) return colliders;
			colliders = new List<Collider2D>();
			foreach (Collider2D c in Engine.AllObjects<Collider2D>(false))
				if (c.enabled) colliders.Add(c);
			collidersVersion = Engine.version;
			return colliders;
		}

		// The nearest hit along the ray, or no collider.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
			return all.Length > 0 ? all[0] : default(RaycastHit2D);
		}

		// Every hit along the ray, nearest first (slab test against each box).
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 d = direction.normalized;
			foreach (Collider2D c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				float tMin = 0, tMax = distance;
				Vector2 normal = -d;
				bool miss = false;
				for (int axis = 0; axis < 2 && !miss; axis++)
				{
					float o = axis == 0 ? origin.x : origin.y, dir = axis == 0 ? d.x : d.y;
					float lo = axis == 0 ? b.min.x : b.min.y, hi = axis == 0 ? b.max.x : b.max.y;
					if (Math.Abs(dir) < 1e-8f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
					Vector2 n = axis == 0 ? new Vector2(dir > 0 ? -1 : 1, 0) : new Vector2(0, dir > 0 ? -1 : 1);
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > tMin) { tMin = t1; normal = n; }
					if (t2 < tMax) tMax = t2;
					miss = tMin > tMax;
				}
				if (miss) continue;
				float dist = b.Contains(new Vector3(origin.x, origin.y, b.center.z)) ? 0 : tMin;
				hits.Add(new RaycastHit2D { collider = c, point = origin + d * dist, normal = normal, distance = dist });
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		// One physics step: bodies move by their velocity, then trigger overlaps send Enter/Stay/Exit to both objects.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody2D rb in Engine.AllObjects<Rigidbody2D>(false))
				if (rb.velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.velocity * dt);
			List<Collider2D> all = Colliders();
			Bounds[] box = new Bounds[all.Count];
			for (int i = 0; i < all.Count; i++) box[i] = all[i].bounds;
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider2D a = all[i], b = all[j];
					// Trigger pairs are found even when neither object has a Rigidbody2D. Unity
					// sends trigger messages only when at least one of the two has one.
					if (!a.isTrigger && !b.isTrigger || ReferenceEquals(a.go, b.go)) continue;
					Bounds ba = box[i], bb = box[j];
					if (ba.min.x < bb.max.x && ba.max.x > bb.min.x && ba.min.y < bb.max.y && ba.max.y > bb.min.y)
						now.Add(a.id < b.id ? (a, b) : (b, a));
				}
			foreach ((Collider2D a, Collider2D b) p in touching)
				if (!now.Contains(p)) Tell(p.a, p.b, "OnTriggerExit2D");
			foreach ((Collider2D a, Collider2D b) p in now)
				Tell(p.a, p.b, touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			touching = now;
		}

		static void Tell(Collider2D a, Collider2D b, string message)
		{
			Send(a.gameObject, message, b);
			Send(b.gameObject, message, a);
		}

		static void Send(GameObject g, string message, Collider2D other)
		{
			if (g.destroyed || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) mb.Send(message, other);
		}
	}
}
