// Stand-in for Unity's Physics: queries against the scene's colliders, and the fixed step moving rigidbodies and sending
// collision and trigger messages (plain C#, not Unity's code).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int AllLayers = -1;

		static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity
		{
			get { return s_Gravity; }
			set { s_Gravity = value; }
		}

		// ---- queries (they hit triggers too: Unity 5's default "queries hit triggers") ----

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-9f || maxDistance < 0f)
			{
				return false;
			}
			Vector3 dir = direction / len;
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				PhysicsShape s = c.GetShape();
				float dist;
				Vector3 n;
				if (s.Raycast(origin, dir, maxDistance, out dist, out n) && (!found || dist < hitInfo.distance))
				{
					hitInfo = new RaycastHit(c, origin + dir * dist, n, dist);
					found = true;
				}
			}
			return found;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, origin, radius, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(point1, point2, radius, direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return CheckCapsule(position, position, radius, layerMask);
		}

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider c in Colliders(layerMask))
			{
				if (Overlaps(c.GetShape(), start, end, radius))
				{
					return true;
				}
			}
			return false;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
			{
				if (Overlaps(c.GetShape(), position, position, radius))
				{
					found.Add(c);
				}
			}
			return found.ToArray();
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null)
			{
				return;
			}
			Pair key = new Pair(collider1, collider2);
			if (ignore)
			{
				s_Ignored.Add(key);
			}
			else
			{
				s_Ignored.Remove(key);
			}
		}

		// ---- shared internals ----

		// Colliders in the scene (active objects, collider enabled) whose layer is in the mask.
		internal static List<Collider> Colliders(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Component.Live<Collider>())
			{
				if (((1 << c.gameObject.layer) & layerMask) != 0)
				{
					list.Add(c);
				}
			}
			return list;
		}

		internal static bool IsIgnored(Collider a, Collider b)
		{
			return s_Ignored.Count > 0 && s_Ignored.Contains(new Pair(a, b));
		}

		static bool Overlaps(PhysicsShape s, Vector3 p, Vector3 q, float radius)
		{
			Vector3 r = new Vector3(radius, radius, radius);
			if (!s.BoundsOverlap(Geo.Min(p, q) - r, Geo.Max(p, q) + r, 0f))
			{
				return false;
			}
			Vector3 onSeg, surf, n;
			return s.SegmentDistance(p, q, out onSeg, out surf, out n) < radius;
		}

		static bool Cast(Vector3 p, Vector3 q, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float len = direction.magnitude;
			if (len < 1e-9f || maxDistance < 0f)
			{
				return false;
			}
			Vector3 dir = direction / len;
			bool found = false;
			foreach (Collider c in Colliders(layerMask))
			{
				PhysicsShape s = c.GetShape();
				float limit = SweepLimit(s, p, q, radius, dir, maxDistance);
				if (limit < 0f)
				{
					continue;
				}
				float dist;
				Vector3 point, n;
				bool inside;
				if (s.Sweep(p, q, radius, dir, limit, out dist, out point, out n, out inside) && !inside && (!found || dist < hitInfo.distance))
				{
					hitInfo = new RaycastHit(c, point, n, dist);
					found = true;
				}
			}
			return found;
		}

		// How far a sweep of the rounded shape p-q (radius) along dir must look at shape s (−1: it cannot reach it).
		internal static float SweepLimit(PhysicsShape s, Vector3 p, Vector3 q, float radius, Vector3 dir, float maxDistance)
		{
			Vector3 r = new Vector3(radius, radius, radius);
			Vector3 qmin = Geo.Min(p, q) - r, qmax = Geo.Max(p, q) + r;
			Vector3 qc = (qmin + qmax) * 0.5f, he = (qmax - qmin) * 0.5f;
			Vector3 emin = s.min - he, emax = s.max + he;
			float tEnter = 0f, tExit = maxDistance;
			for (int i = 0; i < 3; i++)
			{
				float o = qc[i], d = dir[i];
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < emin[i] - 1e-4f || o > emax[i] + 1e-4f)
					{
						return -1f;
					}
					continue;
				}
				float ta = (emin[i] - o) / d, tb = (emax[i] - o) / d;
				if (ta > tb)
				{
					float tmp = ta;
					ta = tb;
					tb = tmp;
				}
				tEnter = Math.Max(tEnter, ta);
				tExit = Math.Min(tExit, tb);
				if (tEnter > tExit + 1e-4f)
				{
					return -1f;
				}
			}
			return Math.Min(maxDistance, tExit + 1e-3f);
		}

		// ---- the fixed step ----

		// Called by the frame loop after each FixedUpdate; as in Unity, trigger messages go before collision ones.
		internal static void Simulate(float dt)
		{
			List<Collider> all = Component.Live<Collider>().ToList();
			List<Collider> solids = all.Where(c => !c.isTrigger).ToList();
			List<Contact> contacts = new List<Contact>();
			HashSet<Pair> seen = new HashSet<Pair>();
			foreach (Rigidbody rb in Component.Live<Rigidbody>().ToList())
			{
				if (!rb.destroyed)
				{
					StepBody(rb, dt, solids, contacts, seen);
				}
			}
			UpdateTriggers(all);
			SendCollisions(contacts);
		}

		const float FrictionCoefficient = 0.6f;
		const float ContactOffset = 0.02f;

		static void StepBody(Rigidbody rb, float dt, List<Collider> solids, List<Contact> contacts, HashSet<Pair> seen)
		{
			if (rb.isKinematic)
			{
				rb.ClearForces();
				return;
			}
			Transform t = rb.transform;
			Vector3 v = rb.velocity;
			if (rb.useGravity)
			{
				v += s_Gravity * dt;
			}
			v += rb.TakeForce() * (dt / Math.Max(1e-6f, rb.mass));
			v = v * Math.Max(0f, 1f - rb.drag * dt);
			Vector3 w = rb.angularVelocity;
			if (!rb.freezeRotation && w.sqrMagnitude > 1e-12f)
			{
				t.rotation = Quaternion.Euler(w * (dt * 57.29578f)) * t.rotation;
				rb.angularVelocity = w * Math.Max(0f, 1f - 0.05f * dt);
			}
			List<Collider> own = new List<Collider>();
			foreach (Collider c in rb.GetComponentsInChildren<Collider>())
			{
				if (c.enabled && !c.isTrigger && !c.destroyed && c.attachedRigidbody == rb)
				{
					own.Add(c);
				}
			}
			if (own.Count == 0)
			{
				t.position = t.position + v * dt;
				rb.velocity = v;
				return;
			}
			Vector3 displacement = v * dt;
			// the solids within reach of this step, with their shapes
			float reach = displacement.magnitude + ContactOffset + 0.1f;
			List<Collider> others = new List<Collider>();
			List<PhysicsShape> otherShapes = new List<PhysicsShape>();
			PhysicsShape[] ownShapes = own.Select(c => c.GetShape()).ToArray();
			foreach (Collider c in solids)
			{
				if (own.Contains(c) || c.attachedRigidbody == rb)
				{
					continue;
				}
				PhysicsShape sc = c.GetShape();
				if (ownShapes.Any(sh => sh.BoundsOverlap(sc.min, sc.max, reach)))
				{
					others.Add(c);
					otherShapes.Add(sc);
				}
			}
			int steps = Math.Max(1, Math.Min(16, (int)Math.Ceiling(displacement.magnitude / 0.1f)));
			Vector3 step = displacement / steps;
			bool grounded = false;
			for (int s = 0; s < steps; s++)
			{
				t.position = t.position + step;
				for (int iter = 0; iter < 3; iter++)
				{
					bool moved = false;
					foreach (Collider ca in own)
					{
						PhysicsShape sa = ca.GetShape();
						for (int k = 0; k < others.Count; k++)
						{
							Collider cb = others[k];
							if (IsIgnored(ca, cb))
							{
								continue;
							}
							Vector3 n, point;
							float depth;
							PhysicsShape sb = otherShapes[k];
							if (!sa.BoundsOverlap(sb.min, sb.max, ContactOffset))
							{
								continue;
							}
							// The overlap is resolved by pushing the body straight out along the
							// normal and cancelling velocity into the surface; unlike Unity's
							// solver, a contact here never changes the body's rotation or angular
							// velocity.
							if (sa.Penetration(sb, out n, out depth, out point) && depth > 1e-6f)
							{
								t.position = t.position + n * depth;
								sa = sa.Moved(n * depth);
								float vn = Vector3.Dot(v, n);
								if (vn < 0f)
								{
									v -= n * vn;
								}
								if (n.y > 0.5f)
								{
									grounded = true;
								}
								moved = true;
								AddContact(contacts, seen, ca, cb, point, n);
							}
							else if (!sa.isBox || !sb.isBox)
							{
								// resting contact within the contact offset
								if (Touching(sa, sb, out n, out point))
								{
									AddContact(contacts, seen, ca, cb, point, n);
								}
							}
						}
					}
					if (!moved)
					{
						break;
					}
				}
			}
			// Friction here slows only the horizontal velocity, only after a push-out whose normal
			// points mostly up, and with one fixed coefficient; Unity applies friction at every
			// contact, scaled by the colliders' materials.
			if (grounded)
			{
				// simple friction against the ground
				Vector3 vt = new Vector3(v.x, 0f, v.z);
				float speed = vt.magnitude;
				if (speed > 1e-6f)
				{
					float slow = FrictionCoefficient * s_Gravity.magnitude * dt;
					v = new Vector3(0f, v.y, 0f) + vt * (Math.Max(0f, speed - slow) / speed);
				}
			}
			rb.velocity = v;
		}

		static bool Touching(PhysicsShape sa, PhysicsShape sb, out Vector3 n, out Vector3 point)
		{
			n = Vector3.zero;
			point = Vector3.zero;
			Vector3 onSeg;
			float gap;
			if (!sa.isBox)
			{
				gap = sb.SegmentDistance(sa.a, sa.b, out onSeg, out point, out n) - sa.r;
			}
			else
			{
				Vector3 p2;
				gap = sa.SegmentDistance(sb.a, sb.b, out onSeg, out p2, out n) - sb.r;
				point = p2;
				n = -n;
			}
			return gap <= ContactOffset;
		}

		static void AddContact(List<Contact> contacts, HashSet<Pair> seen, Collider ca, Collider cb, Vector3 point, Vector3 n)
		{
			Pair key = new Pair(ca, cb);
			if (!seen.Add(key))
			{
				return;
			}
			contacts.Add(new Contact { a = ca, b = cb, point = point, normal = n });
		}

		static void SendCollisions(List<Contact> contacts)
		{
			HashSet<Pair> now = new HashSet<Pair>();
			foreach (Contact c in contacts)
			{
				Pair key = new Pair(c.a, c.b);
				now.Add(key);
				string message = s_Contacts.Contains(key) ? "OnCollisionStay" : "OnCollisionEnter";
				// Each Collision carries a single contact point in this stub, where Unity may
				// report several for one pair.
				Collision toA = new Collision(c.b, new[] { new ContactPoint(c.point, c.normal) });
				Collision toB = new Collision(c.a, new[] { new ContactPoint(c.point, -c.normal) });
				SendBoth(c.a, message, toA);
				SendBoth(c.b, message, toB);
			}
			// A pair that is missing from this step is simply dropped from the set: unlike Unity,
			// this stub never sends OnCollisionExit.
			s_Contacts = now;
		}

		// The message to the collider's object and, when it differs, to its rigidbody's object.
		static void SendBoth(Collider c, string message, object arg)
		{
			if (c == null || c.destroyed)
			{
				return;
			}
			GameObject go = c.gameObject;
			if (go != null)
			{
				go.Message(message, arg);
			}
			Rigidbody rb = c.attachedRigidbody;
			if (rb != null && !ReferenceEquals(rb.gameObject, go))
			{
				rb.gameObject.Message(message, arg);
			}
		}

		// OnTriggerEnter/Stay/Exit between triggers and colliders moved by a Rigidbody or CharacterController.
		static void UpdateTriggers(List<Collider> all)
		{
			List<Pair> now = new List<Pair>();
			HashSet<Pair> nowSet = new HashSet<Pair>();
			Dictionary<Collider, Component> bodies = new Dictionary<Collider, Component>(ReferenceEqualityComparer.Instance);
			Dictionary<Collider, PhysicsShape> shapes = new Dictionary<Collider, PhysicsShape>(ReferenceEqualityComparer.Instance);
			foreach (Collider c in all)
			{
				bodies[c] = c.Body();
				shapes[c] = c.GetShape();
			}
			foreach (Collider t in all)
			{
				if (!t.isTrigger)
				{
					continue;
				}
				Component bt = bodies[t];
				PhysicsShape st = shapes[t];
				foreach (Collider o in all)
				{
					if (ReferenceEquals(o, t))
					{
						continue;
					}
					Component bo = bodies[o];
					if (bt == null && bo == null)
					{
						continue;
					}
					if (bt != null && ReferenceEquals(bt, bo))
					{
						continue;
					}
					Pair key = new Pair(t, o);
					if (nowSet.Contains(key) || IsIgnored(t, o))
					{
						continue;
					}
					PhysicsShape so = shapes[o];
					Vector3 n, point;
					float depth;
					if (st.Penetration(so, out n, out depth, out point))
					{
						nowSet.Add(key);
						now.Add(key);
					}
				}
			}
			List<Pair> before = s_Triggers;
			s_Triggers = now;
			foreach (Pair p in now)
			{
				bool stay = s_TriggerSet.Contains(p);
				string message = stay ? "OnTriggerStay" : "OnTriggerEnter";
				SendBoth(p.first, message, p.second);
				SendBoth(p.second, message, p.first);
			}
			foreach (Pair p in before)
			{
				if (!nowSet.Contains(p))
				{
					SendBoth(p.first, "OnTriggerExit", p.second);
					SendBoth(p.second, "OnTriggerExit", p.first);
				}
			}
			s_TriggerSet = nowSet;
		}

		// Forget the step's memory (a fresh scene).
		internal static void ResetState()
		{
			s_Gravity = new Vector3(0f, -9.81f, 0f);
			s_Ignored.Clear();
			s_Contacts = new HashSet<Pair>();
			s_Triggers = new List<Pair>();
			s_TriggerSet = new HashSet<Pair>();
		}

		static readonly HashSet<Pair> s_Ignored = new HashSet<Pair>();
		static HashSet<Pair> s_Contacts = new HashSet<Pair>();
		static List<Pair> s_Triggers = new List<Pair>();
		static HashSet<Pair> s_TriggerSet = new HashSet<Pair>();

		struct Contact
		{
			public Collider a, b;
			public Vector3 point, normal;
		}

		// An unordered pair of colliders (first/second keep the order they were given in).
		struct Pair : IEquatable<Pair>
		{
			public readonly Collider first, second;

			public Pair(Collider a, Collider b)
			{
				first = a;
				second = b;
			}

			public bool Equals(Pair other)
			{
				return (ReferenceEquals(first, other.first) && ReferenceEquals(second, other.second))
					|| (ReferenceEquals(first, other.second) && ReferenceEquals(second, other.first));
			}

			public override bool Equals(object obj)
			{
				return obj is Pair && Equals((Pair)obj);
			}

			public override int GetHashCode()
			{
				return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(first) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(second);
			}
		}
	}
}
