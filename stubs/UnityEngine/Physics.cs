// Stand-in for the game engine's physics, done plainly: bodies integrated with gravity and drag,
// colliders as boxes along the world axes, push-out contacts, triggers and raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous }

	public class Rigidbody : Component
	{
		public float mass = 1, drag, angularDrag = 0.05f;
		public Vector3 velocity, angularVelocity, centerOfMass;
		public bool isKinematic;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		internal Vector3 force, torque;

		public void AddForce(Vector3 f) { force += f; }
		public void AddTorque(Vector3 t) { torque += t; }

		public void AddForceAtPosition(Vector3 f, Vector3 position)
		{
			force += f;
			torque += Vector3.Cross(position - transform.TransformPoint(centerOfMass), f);
		}
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Vector3 center;
		internal abstract Vector3 Size { get; }

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t; t = t.parent)
					if (t.GetComponent<Rigidbody>() is Rigidbody r)
						return r;
				return null;
			}
		}

		internal bool Solid => enabled && !isTrigger && gameObject.activeInHierarchy;

		/// <summary>The world-axis box that holds the collider as it is turned and scaled now.</summary>
		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 p = transform.TransformPoint(center + Vector3.Scale(Size / 2, new Vector3(i % 2 * 2 - 1, i / 2 % 2 * 2 - 1, i / 4 * 2 - 1)));
				for (int k = 0; k < 3; k++)
				{
					min[k] = Math.Min(min[k], p[k]);
					max[k] = Math.Max(max[k], p[k]);
				}
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		internal override Vector3 Size => size;
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f, height = 2;
		internal override Vector3 Size => new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2);
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Vector3 impulse;
		public ContactPoint[] contacts;
		public GameObject gameObject;
	}

	public struct RaycastHit
	{
		public float distance;
		public Vector3 point, normal;
		public Collider collider;
		public Transform transform => collider.transform;
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static Collider[] Colliders() => Host.components.OfType<Collider>().Where(c => c && c.enabled && c.gameObject.activeInHierarchy).ToArray();

		internal static void Step(float dt)
		{
			Collider[] all = Colliders();
			// Each collider's body, and each body's solid colliders, looked up once a step.
			Dictionary<Collider, Rigidbody> body = all.ToDictionary(c => c, c => c.attachedRigidbody);
			ILookup<Rigidbody, Collider> solids = all.Where(c => !c.isTrigger && body[c]).ToLookup(c => body[c]);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Rigidbody rb in Host.components.OfType<Rigidbody>().Where(r => r && r.gameObject.activeInHierarchy).ToArray())
			{
				Vector3 f = rb.force, t = rb.torque;
				rb.force = rb.torque = Vector3.zero;
				// Kinematic bodies are skipped before any contact test, so they never touch
				// triggers here; Unity still sends trigger messages between a kinematic body and a
				// trigger.
				if (rb.isKinematic)
					continue;
				rb.velocity = (rb.velocity + (gravity + f / rb.mass) * dt) * Mathf.Clamp01(1 - rb.drag * dt);
				// Bodies turn as if their inertia were their mass about every axis.
				rb.angularVelocity = (rb.angularVelocity + t / rb.mass * dt) * Mathf.Clamp01(1 - rb.angularDrag * dt);
				rb.transform.position += rb.velocity * dt;
				rb.transform.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * rb.transform.rotation;
				foreach (Collider c in solids[rb])
					foreach (Collider o in all.Where(o => body[o] != rb))
						Contact(rb, c, o, now);
			}
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Contact(Rigidbody rb, Collider c, Collider o, HashSet<(Collider, Collider)> now)
		{
			c.Bounds(out Vector3 cmin, out Vector3 cmax);
			o.Bounds(out Vector3 omin, out Vector3 omax);
			int axis = -1;
			float depth = float.MaxValue, side = 0;
			for (int k = 0; k < 3; k++)
			{
				float up = omax[k] - cmin[k], down = cmax[k] - omin[k];
				if (up <= 0 || down <= 0)
					return;
				if (Math.Min(up, down) < depth)
				{
					axis = k;
					depth = Math.Min(up, down);
					side = up < down ? 1 : -1;
				}
			}
			bool first = !touching.Contains((c, o));
			now.Add((c, o));
			if (o.isTrigger)
			{
				// Only the trigger's object is told, and only on entry; Unity also sends
				// OnTriggerEnter to the entering collider, and sends OnTriggerStay and
				// OnTriggerExit.
				if (first)
					Host.Send(o.gameObject, "OnTriggerEnter", c);
				return;
			}
			Vector3 n = Vector3.zero;
			n[axis] = side;
			rb.transform.position += n * depth;
			float into = Vector3.Dot(rb.velocity, n);
			Vector3 impulse = Vector3.zero;
			if (into < 0)
			{
				rb.velocity -= n * into;
				impulse = n * -into * rb.mass;
			}
			Vector3 point = Vector3.zero;
			for (int k = 0; k < 3; k++)
				point[k] = (Math.Max(cmin[k], omin[k]) + Math.Min(cmax[k], omax[k])) / 2;
			string message = first ? "OnCollisionEnter" : "OnCollisionStay";
			Send(c, o, message, impulse, point);
			Send(o, c, message, impulse, point);
		}

		static void Send(Collider self, Collider other, string message, Vector3 impulse, Vector3 point)
		{
			Collision col = new Collision
			{
				impulse = impulse,
				contacts = new[] { new ContactPoint { point = point } },
				gameObject = other.attachedRigidbody ? other.attachedRigidbody.gameObject : other.gameObject
			};
			Host.Send(self.gameObject, message, col);
			Rigidbody body = self.attachedRigidbody;
			if (body && body.gameObject != self.gameObject)
				Host.Send(body.gameObject, message, col);
		}

		/// <summary>The nearest solid collider on a layer in the mask along the ray, skipping any that holds the origin.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.MaxValue };
			Vector3 d = direction.normalized;
			foreach (Collider c in Colliders())
			{
				// Triggers are always passed over here; Unity's raycast hits them by default, as
				// Physics.queriesHitTriggers starts true.
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				c.Bounds(out Vector3 min, out Vector3 max);
				float near = 0, far = maxDistance;
				int axis = -1;
				bool inside = true;
				for (int k = 0; k < 3 && near <= far; k++)
				{
					inside &= origin[k] > min[k] && origin[k] < max[k];
					if (Math.Abs(d[k]) < 1e-8f)
					{
						if (origin[k] < min[k] || origin[k] > max[k])
							far = -1;
						continue;
					}
					float a = (min[k] - origin[k]) / d[k], b = (max[k] - origin[k]) / d[k];
					if (a > b)
						(a, b) = (b, a);
					if (a >= near)
					{
						near = a;
						axis = k;
					}
					far = Math.Min(far, b);
				}
				if (inside || near > far || axis < 0 || near >= hitInfo.distance)
					continue;
				Vector3 n = Vector3.zero;
				n[axis] = -Math.Sign(d[axis]);
				hitInfo = new RaycastHit { distance = near, point = origin + d * near, normal = n, collider = c };
			}
			return hitInfo.collider != null;
		}
	}
}
