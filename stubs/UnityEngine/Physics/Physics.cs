// Stand-in for UnityEngine.Physics and Rigidbody (Unity engine): scene queries (Raycast, SphereCast) over the
// enabled colliders of active objects, nearest hit first, filtered by layer mask. There is no solver: a Rigidbody
// keeps its settings and the velocity its forces give it, but nothing moves it.
using System;

namespace UnityEngine
{
	/// <summary>Scene queries against the colliders.</summary>
	public static class Physics
	{
		/// <summary>The layer mask of queries that give none: every layer but "Ignore Raycast" (2).</summary>
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>The nearest collider the ray hits within maxDistance, on a layer in layerMask.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		/// <summary>The nearest collider a sphere of the radius meets moving along the ray within maxDistance.</summary>
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, Mathf.Abs(radius), maxDistance, layerMask, out hitInfo);
		}

		static bool Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			if (direction.sqrMagnitude < 1e-12f)
			{
				return false;
			}
			direction = direction.normalized;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (!c.isLive || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				RaycastHit hit;
				if (c.Cast(origin, direction, radius, maxDistance, out hit) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}

	/// <summary>A body the physics would move: mass, drag, gravity, kinematic flag and velocity.</summary>
	public class Rigidbody : Component
	{
		/// <summary>The step Unity applies a continuous force over (its default fixed time step).</summary>
		const float k_FixedStep = 0.02f;

		float m_mass = 1f;

		public float mass
		{
			get { return m_mass; }
			set { m_mass = Mathf.Max(value, 1e-7f); }
		}

		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }

		/// <summary>Pushes the body with a force (newtons) over one physics step: velocity += force / mass * step.</summary>
		public void AddForce(Vector3 force)
		{
			if (isKinematic)
			{
				return;
			}
			velocity += force / m_mass * k_FixedStep;
		}
	}
}
