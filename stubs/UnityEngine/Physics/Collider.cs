// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider and RaycastHit (Unity engine): collision shapes in
// world space (from the transform's position, rotation and scale) with real ray and swept-sphere intersection;
// Triggers.cs sends the trigger messages of overlapping colliders.
using System;

namespace UnityEngine
{
	/// <summary>Where a ray (or swept sphere) met a collider.</summary>
	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal Vector3 m_Normal;
		internal float m_Distance;

		public Collider collider
		{
			get { return m_Collider; }
		}

		/// <summary>The point of contact, in world space.</summary>
		public Vector3 point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}

		/// <summary>The surface normal at the point.</summary>
		public Vector3 normal
		{
			get { return m_Normal; }
			set { m_Normal = value; }
		}

		/// <summary>How far along the ray the contact is.</summary>
		public float distance
		{
			get { return m_Distance; }
			set { m_Distance = value; }
		}

		public Transform transform
		{
			// In this stub this is always the collider's own transform. Unity gives the attached
			// Rigidbody's transform when there is one.
			get { return m_Collider != null ? m_Collider.transform : null; }
		}

		public Rigidbody rigidbody
		{
			get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
		}
	}

	/// <summary>Base of the collision shapes.</summary>
	public class Collider : Component
	{
		public Collider()
		{
			Triggers.Hook();
		}

		internal override void ResetRuntimeState(GameObject owner)
		{
			base.ResetRuntimeState(owner);
			Triggers.Hook();
		}

		public bool enabled { get; set; } = true;

		/// <summary>A trigger reports overlaps (OnTriggerEnter ...) instead of colliding.</summary>
		public bool isTrigger { get; set; }

		/// <summary>The Rigidbody this collider moves with (on its object or a parent), or null.</summary>
		public Rigidbody attachedRigidbody
		{
			get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; }
		}

		/// <summary>The world-space box around the shape.</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		/// <summary>Whether the collider takes part in queries: enabled, on an active object.</summary>
		internal bool isLive
		{
			get { return enabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		/// <summary>Casts a ray against this collider only.</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!isLive)
			{
				return false;
			}
			return Cast(ray.origin, ray.direction, 0f, maxDistance, out hitInfo);
		}

		/// <summary>
		/// The first contact of a sphere of the radius (0: a ray) moving from origin along the unit direction, within
		/// maxDistance; a shape that already holds the start is not hit, as in Unity.
		/// </summary>
		internal virtual bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			// In this stub, a collider that is neither a box nor a sphere is never hit, while
			// Unity casts against every collider shape.
			hit = new RaycastHit();
			return false;
		}

		/// <summary>The closest point of the shape to a world point (the point itself if inside).</summary>
		internal virtual Vector3 ClosestPoint(Vector3 point)
		{
			return transform.position;
		}

		protected static float MaxAbs(Vector3 v)
		{
			return Mathf.Max(Mathf.Abs(v.x), Mathf.Max(Mathf.Abs(v.y), Mathf.Abs(v.z)));
		}
	}

	/// <summary>A box shape: center and size in the object's local space.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal Vector3 WorldCenter()
		{
			return transform.TransformPoint(center);
		}

		/// <summary>Half the box's edges in world units.</summary>
		internal Vector3 WorldHalfSize()
		{
			Vector3 s = transform.lossyScale;
			return new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 c = transform.TransformPoint(center);
				Vector3 h = WorldHalfSize();
				Quaternion q = transform.rotation;
				Vector3 ax = q * new Vector3(h.x, 0f, 0f);
				Vector3 ay = q * new Vector3(0f, h.y, 0f);
				Vector3 az = q * new Vector3(0f, 0f, h.z);
				Vector3 ext = new Vector3(
					Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(c, ext * 2f);
			}
		}

		internal override Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 c = transform.TransformPoint(center);
			Quaternion q = transform.rotation;
			Vector3 local = Quaternion.Inverse(q) * (point - c);
			return c + q * Clamp(local, WorldHalfSize());
		}

		static Vector3 Clamp(Vector3 p, Vector3 h)
		{
			return new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			Quaternion q = transform.rotation;
			Quaternion inv = Quaternion.Inverse(q);
			Vector3 o = inv * (origin - c);
			Vector3 d = inv * direction;
			Vector3 h = WorldHalfSize();
			Vector3 he = h + new Vector3(radius, radius, radius);

			// Slabs of the box grown by the radius: where the path enters and leaves it.
			float tEnter = float.NegativeInfinity;
			float tExit = float.PositiveInfinity;
			int enterAxis = -1;
			for (int i = 0; i < 3; i++)
			{
				float oi = o[i];
				float di = d[i];
				if (Mathf.Abs(di) < 1e-9f)
				{
					if (oi < -he[i] || oi > he[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (-he[i] - oi) / di;
				float t2 = (he[i] - oi) / di;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					enterAxis = i;
				}
				tExit = Mathf.Min(tExit, t2);
			}
			if (tEnter > tExit || tEnter < 0f || tEnter > maxDistance || enterAxis < 0)
			{
				// Missed, started inside, or too far.
				return false;
			}

			float t = tEnter;
			if (radius > 0f)
			{
				// Off the faces (near an edge or corner) the grown box is too big: find where the distance to the box is radius.
				Func<float, float> dist = s => (o + d * s - Clamp(o + d * s, h)).magnitude;
				if (dist(tEnter) > radius + 1e-5f)
				{
					float a = tEnter;
					float b = tExit;
					for (int k = 0; k < 60; k++)
					{
						float m1 = a + (b - a) / 3f;
						float m2 = b - (b - a) / 3f;
						if (dist(m1) <= dist(m2))
						{
							b = m2;
						}
						else
						{
							a = m1;
						}
					}
					float tMin = (a + b) * 0.5f;
					if (dist(tMin) > radius || tMin > maxDistance + radius)
					{
						return false;
					}
					float lo = tEnter;
					float hi = tMin;
					for (int k = 0; k < 60; k++)
					{
						float mid = (lo + hi) * 0.5f;
						if (dist(mid) > radius)
						{
							lo = mid;
						}
						else
						{
							hi = mid;
						}
					}
					t = hi;
					if (t > maxDistance)
					{
						return false;
					}
				}
			}

			Vector3 at = o + d * t;
			Vector3 contact = Clamp(at, h);
			Vector3 normal;
			if (radius > 0f && (at - contact).sqrMagnitude > 1e-12f)
			{
				normal = (at - contact).normalized;
			}
			else
			{
				Vector3 n = Vector3.zero;
				n[enterAxis] = d[enterAxis] > 0f ? -1f : 1f;
				normal = n;
			}
			hit.m_Collider = this;
			hit.m_Distance = t;
			hit.m_Point = c + q * contact;
			hit.m_Normal = q * normal;
			return true;
		}
	}

	/// <summary>A sphere shape: center in the object's local space, radius scaled by the largest scale axis.</summary>
	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal Vector3 WorldCenter()
		{
			return transform.TransformPoint(center);
		}

		internal float WorldRadius()
		{
			return Mathf.Abs(radius) * MaxAbs(transform.lossyScale);
		}

		public override Bounds bounds
		{
			get
			{
				float r = WorldRadius();
				return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f);
			}
		}

		internal override Vector3 ClosestPoint(Vector3 point)
		{
			Vector3 c = transform.TransformPoint(center);
			Vector3 v = point - c;
			float r = WorldRadius();
			return v.magnitude <= r ? point : c + v.normalized * r;
		}

		internal override bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius();
			float R = r + radius;
			Vector3 m = origin - c;
			float b = Vector3.Dot(m, direction);
			float cc = Vector3.Dot(m, m) - R * R;
			if (cc <= 0f)
			{
				// Started inside.
				return false;
			}
			float disc = b * b - cc;
			if (b > 0f || disc < 0f)
			{
				return false;
			}
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f || t > maxDistance)
			{
				return false;
			}
			Vector3 at = origin + direction * t;
			Vector3 normal = (at - c).normalized;
			hit.m_Collider = this;
			hit.m_Distance = t;
			hit.m_Normal = normal;
			hit.m_Point = c + normal * r;
			return true;
		}
	}
}
