// Stand-in for Unity's physics types (Unity engine, not available here): colliders as plain shapes
// (a BoxCollider is an axis-aligned box at its transform, capsules count as spheres), Physics.Raycast
// against the active, enabled colliders on the masked layers, Rigidbody settings, LayerMask with a
// fixed layer name table. Nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// Distance along the ray to this shape, or -1 when missed.
		internal virtual float Intersect(Ray ray) { return -1f; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override float Intersect(Ray ray)
		{
			Vector3 scale = transform.lossyScale;
			Vector3 c = transform.position + Vector3.Scale(center, scale);
			Vector3 half = Vector3.Scale(size, scale) * 0.5f;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { c.x - Math.Abs(half.x), c.y - Math.Abs(half.y), c.z - Math.Abs(half.z) };
			float[] max = { c.x + Math.Abs(half.x), c.y + Math.Abs(half.y), c.z + Math.Abs(half.z) };
			// Because tMin starts at 0, a ray whose origin is inside the box hits at distance 0.
			// Unity's Raycast does not report colliders that contain the ray's origin.
			float tMin = 0f, tMax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < min[i] || o[i] > max[i]) return -1f;
					continue;
				}
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				tMin = Math.Max(tMin, Math.Min(t1, t2));
				tMax = Math.Min(tMax, Math.Max(t1, t2));
				if (tMin > tMax) return -1f;
			}
			return tMin;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;

		internal override float Intersect(Ray ray)
		{
			Vector3 s = transform.lossyScale;
			float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 c = transform.position + Vector3.Scale(center, s);
			// The sphere that stands in for the capsule uses the larger of radius and half the
			// height, scaled by the largest absolute axis of lossyScale.
			float r = Math.Max(radius, height * 0.5f) * scale;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), k = oc.sqrMagnitude - r * r;
			float disc = b * b - k;
			if (disc < 0f) return -1f;
			float root = (float)Math.Sqrt(disc);
			// Likewise, an origin inside the sphere gives distance 0 here, where Unity would
			// report no hit.
			return -b + root < 0f ? -1f : Math.Max(0f, -b - root);
		}
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public RigidbodyConstraints constraints { get; set; }
	}

	// Contact details handed to OnCollisionEnter; nothing here raises collisions.
	public class Collision
	{
		internal Collider _collider = null;

		public Collider collider { get { return _collider; } }
		public GameObject gameObject { get { return _collider == null ? null : _collider.gameObject; } }
		public Transform transform { get { return _collider == null ? null : _collider.transform; } }
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float best = float.PositiveInfinity;
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.components)
				{
					Collider col = c as Collider;
					if (col == null || col.destroyed || !col.enabled) continue;
					float d = col.Intersect(ray);
					if (d < 0f || d > maxDistance || d >= best) continue;
					best = d;
					hitInfo = new RaycastHit { collider = col, distance = d, point = ray.GetPoint(d) };
				}
			}
			return hitInfo.collider != null;
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[25] = "UnlockedMoves2";
		}

		int mask;

		public int value { get { return mask; } set { mask = value; } }

		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }

		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0) m |= 1 << layer;
			}
			return m;
		}
	}
}
