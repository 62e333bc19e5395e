// Stand-in for the Unity engine's 2D physics, kept plain; headless, nothing drawn or heard. Not
// the engine. Each step: gravity times gravityScale, forces and drag change the velocities, bodies
// move, hinge joints hold their bodies at their distance, then circle colliders that start to touch
// send OnCollisionEnter2D / OnTriggerEnter2D once. Colliders pass through each other (no bounce).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public static class Physics2D
	{
		private static readonly bool[,] Ignored = new bool[32, 32];
		internal static readonly HashSet<long> touching = new HashSet<long>();

		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);

		/// <summary>The layer collision matrix (Unity's project settings): ignored pairs never touch.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) { Ignored[layer1, layer2] = Ignored[layer2, layer1] = ignore; }

		internal static void ResetState()
		{
			Array.Clear(Ignored, 0, Ignored.Length);
			touching.Clear();
			gravity = new Vector2(0, -9.81f);
		}

		internal static long Key(Collider2D a, Collider2D b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		internal static void Step(float dt)
		{
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			List<Collider2D> colliders = new List<Collider2D>();
			List<HingeJoint2D> joints = new List<HingeJoint2D>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (Component c in go.components)
				{
					if (c is Rigidbody2D b) bodies.Add(b);
					else if (c is Collider2D col && col.enabled) colliders.Add(col);
					else if (c is HingeJoint2D j && j.enabled) joints.Add(j);
				}
			}

			// Move the bodies (a kinematic body only moves by its velocity).
			Dictionary<Rigidbody2D, int> index = new Dictionary<Rigidbody2D, int>(ReferenceEqualityComparer.Instance);
			Vector2[] pos = new Vector2[bodies.Count];
			for (int i = 0; i < bodies.Count; i++)
			{
				Rigidbody2D b = bodies[i];
				index[b] = i;
				pos[i] = b.transform.position;
				if (!b.isKinematic)
				{
					b.velocity = (b.velocity + (gravity * b.gravityScale + b.force / b.mass) * dt) * (1f / (1f + dt * b.drag));
					b.angularVelocity *= 1f / (1f + dt * b.angularDrag);
				}
				b.force = Vector2.zero;
				pos[i] += b.velocity * dt;
			}

			// Hinge joints: the body's centre stays |anchor| away from the connected point; the part of
			// the relative velocity along the joint goes (shared by inverse mass).
			for (int pass = 0; pass < 4; pass++)
			{
				foreach (HingeJoint2D j in joints)
				{
					Rigidbody2D a = j.GetComponent<Rigidbody2D>(), cb = j.connectedBody;
					if (a == null || !index.TryGetValue(a, out int ia)) continue;
					int ic = -1;
					if (cb != null && !index.TryGetValue(cb, out ic)) continue;
					float wa = a.isKinematic ? 0 : 1 / a.mass, wc = ic >= 0 && !cb.isKinematic ? 1 / cb.mass : 0;
					if (wa + wc <= 0) continue;
					Vector2 pivot = ic >= 0 ? pos[ic] : Vector2.zero;
					Vector2 d = pos[ia] - pivot;
					float len = d.magnitude;
					if (len < 1e-6f) continue;
					Vector2 n = d / len;
					float err = len - j.anchor.magnitude, ka = wa / (wa + wc), kc = wc / (wa + wc);
					pos[ia] -= n * (err * ka);
					float vr = Vector2.Dot(a.velocity - (ic >= 0 ? cb.velocity : Vector2.zero), n);
					a.velocity -= n * (vr * ka);
					if (ic >= 0)
					{
						pos[ic] += n * (err * kc);
						cb.velocity += n * (vr * kc);
					}
				}
			}

			// Write back parents first, so a body under another body keeps its own position.
			foreach (int i in Enumerable.Range(0, bodies.Count).OrderBy(i => Depth(bodies[i].transform)))
			{
				Transform t = bodies[i].transform;
				Vector3 p = t.position;
				if (p.x != pos[i].x || p.y != pos[i].y) t.position = new Vector3(pos[i].x, pos[i].y, p.z);
				if (bodies[i].angularVelocity != 0) t.rotation = Quaternion.AngleAxis(bodies[i].angularVelocity * dt, Vector3.forward) * t.rotation;
			}

			// Contacts: pairs with a body on at least one side, not the same body, layers not ignored.
			Rigidbody2D[] owner = colliders.Select(c => c.attachedRigidbody).ToArray();
			HashSet<long> now = new HashSet<long>();
			List<(Collider2D, Collider2D, Vector2)> started = new List<(Collider2D, Collider2D, Vector2)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int k = i + 1; k < colliders.Count; k++)
				{
					Collider2D a = colliders[i], b = colliders[k];
					if ((object)owner[i] == null && (object)owner[k] == null || ReferenceEquals(owner[i], owner[k])) continue;
					if (Ignored[a.gameObject.layer & 31, b.gameObject.layer & 31] || !Overlap(a, b, out Vector2 point)) continue;
					long key = Key(a, b);
					now.Add(key);
					if (!touching.Contains(key)) started.Add((a, b, point));
				}
			}
			touching.Clear();
			touching.UnionWith(now);
			foreach ((Collider2D a, Collider2D b, Vector2 point) in started)
			{
				if (a.destroyed || b.destroyed) continue;
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, "OnTriggerEnter2D", b);
					Send(b, "OnTriggerEnter2D", a);
				}
				else
				{
					Send(a, "OnCollisionEnter2D", new Collision2D(b, point));
					Send(b, "OnCollisionEnter2D", new Collision2D(a, point));
				}
			}
		}

		private static int Depth(Transform t)
		{
			int d = 0;
			for (; t.parentField != null; t = t.parentField) d++;
			return d;
		}

		private static bool Overlap(Collider2D a, Collider2D b, out Vector2 point)
		{
			point = Vector2.zero;
			if (!(a is CircleCollider2D ca) || !(b is CircleCollider2D cb)) return false;
			Vector2 pa = ca.transform.position, pb = cb.transform.position;
			float ra = ca.WorldRadius, rb = cb.WorldRadius, d = Vector2.Distance(pa, pb);
			if (d >= ra + rb) return false;
			point = d > 1e-6f ? pa + (pb - pa) / d * (ra - (ra + rb - d) / 2) : pa;
			return true;
		}

		/// <summary>To the scripts on the collider's object, disabled ones too, and on its body's object.</summary>
		private static void Send(Collider2D self, string message, object arg)
		{
			Rigidbody2D body = self.attachedRigidbody;
			List<GameObject> targets = new List<GameObject> { self.gameObject };
			if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
			foreach (GameObject go in targets)
			{
				if (!go.destroyed) Engine.SendMessage(go, message, arg);
			}
		}
	}

	public sealed class Rigidbody2D : Component
	{
		[field: NonSerialized] public Vector2 velocity { get; set; }
		/// <summary>Degrees per second around z.</summary>
		[field: NonSerialized] public float angularVelocity { get; set; }
		public float gravityScale { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; } = 0.05f;
		public float mass { get; set; } = 1;
		public bool isKinematic { get; set; }
		public Vector2 centerOfMass { get; set; }
		[NonSerialized] internal Vector2 force;

		/// <summary>Force: over the next step; Impulse: into the velocity now. Ignored when kinematic.</summary>
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (isKinematic) return;
			if (mode == ForceMode2D.Impulse) velocity += force / mass; else this.force += force;
		}

		/// <summary>As AddForce; the turn it would give is not simulated.</summary>
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) => AddForce(force, mode);
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }

		/// <summary>The body on this object or the nearest one above it.</summary>
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentField)
				{
					Rigidbody2D b = t.gameObject.GetComponent<Rigidbody2D>();
					if (b != null) return b;
				}
				return null;
			}
		}

		/// <summary>Touching as of the last physics step.</summary>
		public bool IsTouching(Collider2D collider) => collider != null && Physics2D.touching.Contains(Physics2D.Key(this, collider));
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
			}
		}
	}

	[RequireComponent(typeof(Rigidbody2D))]
	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		/// <summary>The hinge point, relative to this body.</summary>
		public Vector2 anchor { get; set; }
	}

	/// <summary>Holds its body's centre |anchor| away from the connected body's centre (the world origin without one); limits are kept, not simulated.</summary>
	public sealed class HingeJoint2D : AnchoredJoint2D
	{
		public bool useLimits { get; set; }
		public JointAngleLimits2D limits { get; set; }
	}

	public struct JointAngleLimits2D
	{
		public float min { get; set; }
		public float max { get; set; }
	}

	public struct ContactPoint2D
	{
		public Vector2 point { get; internal set; }
	}

	/// <summary>What a collider hit: the other collider, its body, and where.</summary>
	public class Collision2D
	{
		internal Collision2D(Collider2D other, Vector2 point)
		{
			collider = other;
			rigidbody = other.attachedRigidbody;
			contacts = new[] { new ContactPoint2D { point = point } };
		}

		public Collider2D collider { get; }
		public Rigidbody2D rigidbody { get; }
		public ContactPoint2D[] contacts { get; }
		public Transform transform => rigidbody != null ? rigidbody.transform : collider.transform;
	}
}
