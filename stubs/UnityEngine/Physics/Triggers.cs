// Stand-in for Unity's trigger messages (Unity engine physics): once a frame (Engine.onFrame) the enabled colliders
// of active objects are tested for overlap (boxes as oriented boxes, spheres), and as in Unity, where one of two
// overlapping colliders is a trigger and one of them has a Rigidbody, the scripts on both objects (and on each
// one's Rigidbody object) get OnTriggerEnter, then OnTriggerStay each frame, then OnTriggerExit with the other
// collider. A collider disabled or destroyed while overlapping sends no exit, as in Unity.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Finds trigger overlaps each frame and sends the trigger messages.</summary>
	internal static class Triggers
	{
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_touching = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		/// <summary>Makes sure the frame loop runs the trigger step (called as colliders are made).</summary>
		internal static void Hook()
		{
			Engine.onFrame -= Step;
			Engine.onFrame += Step;
		}

		static void Step(float deltaTime)
		{
			List<Collider> live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				if (c.isLive && (c is BoxCollider || c is SphereCollider))
				{
					live.Add(c);
				}
			}
			Bounds[] boxes = new Bounds[live.Count];
			for (int i = 0; i < live.Count; i++)
			{
				boxes[i] = live[i].bounds;
			}

			Dictionary<long, KeyValuePair<Collider, Collider>> now = new Dictionary<long, KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < live.Count; i++)
			{
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i];
					Collider b = live[j];
					if (!(a.isTrigger || b.isTrigger) || !BoundsTouch(boxes[i], boxes[j]))
					{
						continue;
					}
					if (a.attachedRigidbody == null && b.attachedRigidbody == null)
					{
						continue;
					}
					if (Overlap(a, b))
					{
						now[Key(a, b)] = new KeyValuePair<Collider, Collider>(a, b);
					}
				}
			}

			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now)
			{
				string message = s_touching.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(pair.Value.Key, pair.Value.Value, message);
			}
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in s_touching)
			{
				Collider a = pair.Value.Key;
				Collider b = pair.Value.Value;
				if (!now.ContainsKey(pair.Key) && a != null && b != null && a.isLive && b.isLive)
				{
					Send(a, b, "OnTriggerExit");
				}
			}
			s_touching.Clear();
			foreach (KeyValuePair<long, KeyValuePair<Collider, Collider>> pair in now)
			{
				s_touching[pair.Key] = pair.Value;
			}
		}

		static bool BoundsTouch(Bounds a, Bounds b)
		{
			Vector3 amin = a.min;
			Vector3 amax = a.max;
			Vector3 bmin = b.min;
			Vector3 bmax = b.max;
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID();
			int y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		/// <summary>Tells each side about the other.</summary>
		static void Send(Collider a, Collider b, string message)
		{
			Deliver(a, b, message);
			Deliver(b, a, message);
		}

		static void Deliver(Collider to, Collider other, string message)
		{
			if (to == null || to.gameObject == null)
			{
				return;
			}
			List<GameObject> targets = new List<GameObject>();
			targets.Add(to.gameObject);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject)
			{
				targets.Add(body.gameObject);
			}
			foreach (GameObject go in targets)
			{
				foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				{
					if (mb == null)
					{
						continue;
					}
					MethodInfo method = Engine.FindMethod(mb.GetType(), message, 1);
					if (method == null || !method.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(Collider)))
					{
						continue;
					}
					try
					{
						method.Invoke(mb, new object[] { other });
					}
					catch (TargetInvocationException e)
					{
						Debug.LogException(e.InnerException);
					}
				}
			}
		}

		// ---- overlap tests ----

		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider;
			SphereCollider sb = b as SphereCollider;
			if (sa != null && sb != null)
			{
				float r = sa.WorldRadius() + sb.WorldRadius();
				return (sa.WorldCenter() - sb.WorldCenter()).sqrMagnitude <= r * r;
			}
			if (sa != null || sb != null)
			{
				SphereCollider s = sa ?? sb;
				Collider box = sa != null ? b : a;
				Vector3 c = s.WorldCenter();
				float r = s.WorldRadius();
				return (box.ClosestPoint(c) - c).sqrMagnitude <= r * r;
			}
			return BoxesOverlap((BoxCollider)a, (BoxCollider)b);
		}

		/// <summary>Separating-axis test of two oriented boxes.</summary>
		static bool BoxesOverlap(BoxCollider a, BoxCollider b)
		{
			Vector3 ca = a.WorldCenter();
			Vector3 cb = b.WorldCenter();
			Vector3 ha = a.WorldHalfSize();
			Vector3 hb = b.WorldHalfSize();
			Quaternion qa = a.transform.rotation;
			Quaternion qb = b.transform.rotation;
			Vector3[] ua = { qa * Vector3.right, qa * Vector3.up, qa * Vector3.forward };
			Vector3[] ub = { qb * Vector3.right, qb * Vector3.up, qb * Vector3.forward };
			Vector3 d = cb - ca;

			List<Vector3> axes = new List<Vector3>(15);
			axes.AddRange(ua);
			axes.AddRange(ub);
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					Vector3 cross = Vector3.Cross(ua[i], ub[j]);
					if (cross.sqrMagnitude > 1e-10f)
					{
						axes.Add(cross.normalized);
					}
				}
			}
			foreach (Vector3 axis in axes)
			{
				float ra = ha.x * Mathf.Abs(Vector3.Dot(ua[0], axis)) + ha.y * Mathf.Abs(Vector3.Dot(ua[1], axis)) + ha.z * Mathf.Abs(Vector3.Dot(ua[2], axis));
				float rb = hb.x * Mathf.Abs(Vector3.Dot(ub[0], axis)) + hb.y * Mathf.Abs(Vector3.Dot(ub[1], axis)) + hb.z * Mathf.Abs(Vector3.Dot(ub[2], axis));
				if (Mathf.Abs(Vector3.Dot(d, axis)) > ra + rb)
				{
					return false;
				}
			}
			return true;
		}
	}
}
