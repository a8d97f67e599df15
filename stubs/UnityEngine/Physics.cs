// Stand-in for the Unity engine's physics (not a rebuild): axis-aligned colliders, the character controller, rays, spheres, triggers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 min, max;
		public bool Contains(Vector3 p) { return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z; }
		/// <summary>
		/// The comparisons are strict, so boxes whose faces only touch do not intersect here,
		/// unlike Unity's Bounds.Intersects, which uses &lt;= and &gt;=.
		/// </summary>
		public bool Intersects(Bounds b) { return min.x < b.max.x && max.x > b.min.x && min.y < b.max.y && max.y > b.min.y && min.z < b.max.z && max.z > b.min.z; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		protected virtual Vector3 Size { get { return Vector3.zero; } }
		public Bounds bounds
		{
			get
			{
				// The box stays axis-aligned and ignores rotation and scale, whereas Unity's
				// bounds enclose the rotated, scaled shape.
				Vector3 c = transform.position + center, half = Size / 2f;
				return new Bounds { min = c - half, max = c + half };
			}
		}
		internal bool Live { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		protected override Vector3 Size { get { return size; } }
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class ControllerColliderHit
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class CharacterController : Collider
	{
		public float radius = 0.5f, height = 2f;
		public bool isGrounded { get; private set; }
		protected override Vector3 Size { get { return new Vector3(radius * 2, height, radius * 2); } }

		public CollisionFlags Move(Vector3 motion)
		{
			List<Collider> solids = new List<Collider>();
			Bounds start = bounds;
			foreach (Collider c in Physics.All())
				if (c != this && !c.isTrigger && !c.bounds.Intersects(start))
					solids.Add(c);
			CollisionFlags flags = CollisionFlags.None;
			transform.position += new Vector3(motion.x, 0, motion.z);
			Collider wall = solids.Find(c => c.bounds.Intersects(bounds));
			if (wall != null)
			{
				transform.position -= new Vector3(motion.x, 0, motion.z);
				flags |= CollisionFlags.Sides;
			}
			transform.position += new Vector3(0, motion.y, 0);
			Collider floor = solids.Find(c => c.bounds.Intersects(bounds));
			if (floor != null)
			{
				Vector3 p = transform.position;
				p.y += motion.y < 0 ? floor.bounds.max.y - bounds.min.y : floor.bounds.min.y - bounds.max.y;
				transform.position = p;
				flags |= motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			// Only a wall that stopped sideways motion is reported; Unity also reports floors and
			// ceilings touched during Move.
			if (wall != null)
				gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { collider = wall });
			return flags;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		internal static List<Collider> All()
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c.enabled)
					list.Add(c);
			return list;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return All().FindAll(c =>
			{
				Bounds b = c.bounds;
				Vector3 p = new Vector3(Math.Clamp(position.x, b.min.x, b.max.x), Math.Clamp(position.y, b.min.y, b.max.y), Math.Clamp(position.z, b.min.z, b.max.z));
				return Vector3.Distance(p, position) <= radius;
			}).ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask = -1)
		{
			hit = new RaycastHit { distance = float.MaxValue };
			Vector3 d = direction.normalized;
			foreach (Collider c in All())
			{
				Bounds b = c.bounds;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || b.Contains(origin))
					continue;
				float near = 0, far = maxDistance;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = i == 0 ? origin.x : i == 1 ? origin.y : origin.z, v = i == 0 ? d.x : i == 1 ? d.y : d.z;
					float lo = i == 0 ? b.min.x : i == 1 ? b.min.y : b.min.z, hi = i == 0 ? b.max.x : i == 1 ? b.max.y : b.max.z;
					if (Math.Abs(v) < 1e-6f)
						miss = o < lo || o > hi;
					else
					{
						float t1 = (lo - o) / v, t2 = (hi - o) / v;
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
						miss = near > far;
					}
				}
				if (!miss && near < hit.distance)
					hit = new RaycastHit { distance = near, point = origin + d * near, collider = c };
			}
			return hit.collider != null;
		}

		/// <summary>
		/// Sends only OnTriggerEnter and needs no Rigidbody, whereas Unity also sends OnTriggerStay
		/// and OnTriggerExit and needs a Rigidbody on one side.
		/// </summary>
		internal static void Triggers(HashSet<(Collider, Collider)> touching)
		{
			List<Collider> all = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				all.Add(c);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider t in all)
				foreach (Collider c in all)
					if (t.isTrigger && t.gameObject != c.gameObject && t.enabled && c.enabled && !(c.isTrigger && now.Contains((c, t))) && t.bounds.Intersects(c.bounds))
					{
						now.Add((t, c));
						if (!touching.Contains((t, c)) && !touching.Contains((c, t)))
						{
							t.gameObject.SendMessage("OnTriggerEnter", c);
							c.gameObject.SendMessage("OnTriggerEnter", t);
						}
					}
			touching.Clear();
			touching.UnionWith(now);
		}
	}
}
