// Stand-in for UnityEngine.Physics2D, Collider2D, BoxCollider2D and Rigidbody2D (Unity engine): point queries over
// the enabled 2D colliders of active objects (in the x-y plane of their transforms), the gravity setting and the
// bodies' state. There is no solver: nothing moves by itself.
using System;

namespace UnityEngine
{
	/// <summary>2D physics settings and queries.</summary>
	public static class Physics2D
	{
		/// <summary>The gravity 2D bodies would fall by.</summary>
		public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

		/// <summary>The first enabled 2D collider that holds the world point (x, y), or null.</summary>
		public static Collider2D OverlapPoint(Vector2 point)
		{
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (c.enabled && c.OverlapPoint(point))
				{
					return c;
				}
			}
			return null;
		}
	}

	/// <summary>Base of the 2D collision shapes.</summary>
	public class Collider2D : Behaviour
	{
		/// <summary>The shape's offset from the transform, in local space.</summary>
		public Vector2 offset { get; set; }

		/// <summary>Whether the shape holds the world point (x, y).</summary>
		public virtual bool OverlapPoint(Vector2 point)
		{
			return false;
		}
	}

	/// <summary>A rectangle shape: offset and size in the object's local space.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;

		public override bool OverlapPoint(Vector2 point)
		{
			Vector3 p = transform.position;
			Vector3 local = transform.InverseTransformPoint(new Vector3(point.x, point.y, p.z));
			return Mathf.Abs(local.x - offset.x) <= Mathf.Abs(size.x) * 0.5f && Mathf.Abs(local.y - offset.y) <= Mathf.Abs(size.y) * 0.5f;
		}
	}

	/// <summary>A 2D body: kinematic flag and velocity.</summary>
	public class Rigidbody2D : Component
	{
		public bool isKinematic { get; set; }
		public Vector2 velocity { get; set; }
	}
}
