// Stand-in for the Unity engine's physics: Collider/BoxCollider boxes, Rigidbody values, Raycast and
// RaycastAll against the colliders' world boxes, trigger entry (OnTriggerEnter) when boxes start to overlap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Box-only physics over the live colliders: raycasts test each collider's world axis-aligned
	/// box, and trigger checks compare those boxes pairwise once per frame.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		// World axis-aligned box around the (possibly rotated) scaled box.
		public override Bounds bounds
		{
			get
			{
				Vector3 half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(half.x, 0f, 0f), ay = r * new Vector3(0f, half.y, 0f), az = r * new Vector3(0f, 0f, half.z);
				Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(transform.TransformPoint(center), ext * 2f);
			}
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public CollisionDetectionMode collisionDetectionMode { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }

		/// <summary>
		/// Both methods ignore the mode and add the value divided by mass at once, while Unity
		/// scales a Force by the fixed time step and turns torque through the inertia tensor; a
		/// kinematic body gains nothing.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += Change(force); }
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { angularVelocity += Change(torque); }
		Vector3 Change(Vector3 f)
		{
			if (isKinematic) return Vector3.zero;
			return f / mass;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider?.transform; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		internal static readonly HashSet<(int, int)> overlaps = new HashSet<(int, int)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask).Count > 0;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(origin, direction, maxDistance, layerMask);
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			hitInfo = hits.Count > 0 ? hits[0] : default(RaycastHit);
			return hits.Count > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return Cast(ray.origin, ray.direction, maxDistance, layerMask).ToArray(); }

		static IEnumerable<Collider> LiveColliders()
		{
			return Host.components.OfType<Collider>().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy).ToArray();
		}

		// Slab test against each collider's world box; hits in the colliders' order, unsorted as the engine's
		// RaycastAll gives them (Raycast takes the nearest). A ray starting inside a box does not hit it.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1e-12f) return hits;
			Vector3 d = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
			foreach (Collider c in LiveColliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				// The ray meets the axis-aligned box around a rotated BoxCollider, not the rotated
				// box itself as in Unity, so it can hit the box's empty corners.
				Bounds b = c.bounds;
				Vector3 mn = b.min, mx = b.max;
				float[] lo = { mn.x, mn.y, mn.z }, hi = { mx.x, mx.y, mx.z };
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					if (Math.Abs(dir[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) miss = true; continue; }
					float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > tmin) { tmin = t1; axis = i; }
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax) miss = true;
				}
				if (miss || axis < 0 || tmin < 0f || tmin > maxDistance) continue;
				float n = dir[axis] > 0 ? -1f : 1f;
				Vector3 normal = axis == 0 ? new Vector3(n, 0f, 0f) : axis == 1 ? new Vector3(0f, n, 0f) : new Vector3(0f, 0f, n);
				hits.Add(new RaycastHit { point = origin + d * tmin, normal = normal, distance = tmin, collider = c });
			}
			return hits;
		}

		// Called once per frame by the frame loop: OnTriggerEnter on both objects of each new overlapping pair.
		internal static void UpdateTriggers()
		{
			Collider[] cols = LiveColliders().ToArray();
			Bounds[] boxes = cols.Select(c => c.bounds).ToArray();
			var now = new HashSet<(int, int)>();
			var entered = new List<(Collider, Collider)>();
			for (int i = 0; i < cols.Length; i++)
				for (int j = i + 1; j < cols.Length; j++)
				{
					// Unlike Unity, neither side needs a Rigidbody, and only entry is reported:
					// nothing is sent while an overlap lasts or when it ends.
					if (!cols[i].isTrigger && !cols[j].isTrigger || cols[i].gameObject == cols[j].gameObject) continue;
					if (!boxes[i].Intersects(boxes[j])) continue;
					var key = cols[i].id < cols[j].id ? (cols[i].id, cols[j].id) : (cols[j].id, cols[i].id);
					now.Add(key);
					if (!overlaps.Contains(key)) entered.Add((cols[i], cols[j]));
				}
			overlaps.Clear();
			overlaps.UnionWith(now);
			foreach (var (a, b) in entered)
			{
				SendTrigger(a, b);
				SendTrigger(b, a);
			}
		}

		static void SendTrigger(Collider self, Collider other)
		{
			if (self.destroyed || other.destroyed || !self.gameObject.activeInHierarchy) return;
			foreach (MonoBehaviour mb in self.gameObject.GetComponents<MonoBehaviour>())
				Host.Send(mb, "OnTriggerEnter", other);
		}
	}
}
