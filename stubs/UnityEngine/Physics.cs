// Stand-in for the Unity engine: plain physics (Rigidbody, colliders, collision and trigger messages, ray/sphere queries, layers).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>How AddForce treats its vector.</summary>
	public enum ForceMode
	{
		Force = 0,
		Acceleration = 5,
		Impulse = 1,
		VelocityChange = 2
	}

	/// <summary>Which motion of a Rigidbody is frozen.</summary>
	[Flags]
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

	/// <summary>A body moved by the physics step: velocity with drag, forces, constraints.</summary>
	public class Rigidbody : Component
	{
		Vector3 m_Velocity, m_AngularVelocity;
		internal Vector3 m_Acceleration, m_VelocityChange;
		bool m_Sleeping;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		/// <summary>Off by default here: the game's bodies slide on the XY plane, and its prefabs (placeholders here) had it off.</summary>
		public bool useGravity;
		public RigidbodyConstraints constraints;
		public bool detectCollisions = true;
		internal static readonly List<Rigidbody> s_All = new List<Rigidbody>();

		internal override void Register() { s_All.Add(this); }

		internal override void Unregister()
		{
			s_All.Remove(this);
			base.Unregister();
		}

		public Vector3 velocity
		{
			get { return m_Velocity; }
			set { m_Velocity = value; m_Sleeping = false; }
		}

		public Vector3 angularVelocity
		{
			get { return m_AngularVelocity; }
			set { m_AngularVelocity = value; m_Sleeping = false; }
		}

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>
		/// Both moves set the transform at once in this stub. Unity applies MovePosition and
		/// MoveRotation during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		/// <summary>Applied at the next physics step, as in Unity.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			m_Sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: m_Acceleration += force / mass; break;
				case ForceMode.Acceleration: m_Acceleration += force; break;
				case ForceMode.Impulse: m_VelocityChange += force / mass; break;
				default: m_VelocityChange += force; break;
			}
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }

		/// <summary>A push away from the explosion, fading linearly to nothing at radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = position - explosionPosition;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius)
				return;
			float f = explosionRadius > 0f ? explosionForce * (1f - dist / explosionRadius) : explosionForce;
			Vector3 dir = dist > 1E-05f ? d / dist : Vector3.up;
			// This stub tilts the direction by adding upwardsModifier units of up. For the
			// direction, Unity instead treats the explosion as sitting that many units lower, and
			// it leaves the centre and radius of effect unchanged.
			if (upwardsModifier != 0f)
				dir = (dir + Vector3.up * upwardsModifier).normalized;
			AddForce(dir * f, mode);
		}

		public void Sleep()
		{
			m_Velocity = m_AngularVelocity = m_Acceleration = m_VelocityChange = Vector3.zero;
			m_Sleeping = true;
		}

		public void WakeUp() { m_Sleeping = false; }
		public bool IsSleeping() { return m_Sleeping; }

		float InverseMass { get { return isKinematic || mass <= 0f ? 0f : 1f / mass; } }

		/// <summary>The step's change of velocity: forces, gravity, drag, constraints.</summary>
		internal void Integrate(float dt)
		{
			if (isKinematic || m_Sleeping)
			{
				m_Acceleration = m_VelocityChange = Vector3.zero;
				return;
			}
			Vector3 v = m_Velocity + m_VelocityChange + m_Acceleration * dt;
			if (useGravity)
				v += Physics.gravity * dt;
			m_Acceleration = m_VelocityChange = Vector3.zero;
			m_Velocity = Free(v * Mathf.Clamp01(1f - drag * dt));
			Vector3 w = m_AngularVelocity * Mathf.Clamp01(1f - angularDrag * dt);
			if ((constraints & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0f;
			m_AngularVelocity = w;
		}

		/// <summary>Moves by the velocity for dt.</summary>
		internal void Move(float dt)
		{
			if (isKinematic || m_Sleeping)
				return;
			Transform t = transform;
			if (m_Velocity.sqrMagnitude > 0f)
				t.position += m_Velocity * dt;
			float a = m_AngularVelocity.magnitude;
			if (a > 0f)
				t.rotation = Quaternion.AngleAxis(a * dt * Mathf.Rad2Deg, m_AngularVelocity / a) * t.rotation;
		}

		/// <summary>The move without its frozen axes.</summary>
		Vector3 Free(Vector3 d)
		{
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) d.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) d.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) d.z = 0f;
			return d;
		}

		/// <summary>Pushes the two bodies apart along normal (a to b) by depth and bounces them (elastic, mass-weighted).</summary>
		internal static void Resolve(Rigidbody a, Rigidbody b, Vector3 normal, float depth)
		{
			float ia = a == null ? 0f : a.InverseMass, ib = b == null ? 0f : b.InverseMass, sum = ia + ib;
			if (sum <= 0f)
				return;
			// normal points from a to b
			if (a != null) a.transform.position += a.Free(-normal * (depth * ia / sum));
			if (b != null) b.transform.position += b.Free(normal * (depth * ib / sum));
			Vector3 va = a == null ? Vector3.zero : a.m_Velocity, vb = b == null ? Vector3.zero : b.m_Velocity;
			float approach = Vector3.Dot(va - vb, normal);
			if (approach <= 0f)
				return;
			float j = 2f * approach / sum;
			if (a != null && ia > 0f) a.velocity -= normal * (j * ia);
			if (b != null && ib > 0f) b.velocity += normal * (j * ib);
		}
	}

	/// <summary>Base of the colliders: world bounds, trigger flag, ray test.</summary>
	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool isTrigger;
		internal static readonly List<Collider> s_All = new List<Collider>();

		internal override void Register() { s_All.Add(this); }

		internal override void Unregister()
		{
			s_All.Remove(this);
			base.Unregister();
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
				{
					Rigidbody r = (Rigidbody)t.m_GameObject.GetComponentNoAdd(typeof(Rigidbody));
					if (r != null)
						return r;
				}
				return null;
			}
		}

		/// <summary>World-space axis-aligned bounds.</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>Box corners of a local box put through the transform, as world bounds.</summary>
		internal Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
		{
			Transform t = transform;
			Vector3 e = size * 0.5f;
			Bounds b = new Bounds(t.TransformPoint(center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(t.TransformPoint(center + new Vector3((i & 1) != 0 ? -e.x : e.x, (i & 2) != 0 ? -e.y : e.y, (i & 4) != 0 ? -e.z : e.z)));
			return b;
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			float d;
			Vector3 normal;
			if (!Physics.CastAgainst(this, ray, 0f, out d, out normal) || d > maxDistance)
				return false;
			hitInfo = new RaycastHit { m_Collider = this, point = ray.GetPoint(d), normal = normal, distance = d };
			return true;
		}
	}

	/// <summary>A sphere collider; tested exactly against other spheres.</summary>
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 worldCenter { get { return transform.TransformPoint(center); } }

		internal float worldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}

		public override Bounds bounds
		{
			get { float r = worldRadius * 2f; return new Bounds(worldCenter, new Vector3(r, r, r)); }
		}
	}

	/// <summary>A box collider.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return LocalBoxToWorld(center, size); } }
	}

	/// <summary>A capsule collider along the axis direction (0 = x, 1 = y, 2 = z).</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		public override Bounds bounds
		{
			get
			{
				Vector3 size = new Vector3(radius * 2f, radius * 2f, radius * 2f);
				size[direction] = Mathf.Max(height, radius * 2f);
				return LocalBoxToWorld(center, size);
			}
		}
	}

	/// <summary>A contact of a collision.</summary>
	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	/// <summary>What OnCollision* receives: the other side and the contact.</summary>
	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	/// <summary>Result of a ray or sphere cast.</summary>
	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
		public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
	}

	/// <summary>A bit mask of layers, with the layer name table.</summary>
	public struct LayerMask
	{
		int m_Mask;
		/// <summary>Unity's built-in layers 0-7 and the ones the game names.</summary>
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "3DObject", "2DGUI", "CharacterTouchLayer" };
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }
		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName);
		}
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Names.Length ? s_Names[layer] : ""; }
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0)
					m |= 1 << l;
			}
			return m;
		}
	}

	/// <summary>The physics step and the queries over the live, enabled colliders.</summary>
	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public const int AllLayers = -1;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly int[] s_Ignore = new int[32];
		static Dictionary<long, bool> s_Touching = new Dictionary<long, bool>();
		static readonly Dictionary<long, Collider[]> s_Pairs = new Dictionary<long, Collider[]>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore)
			{
				s_Ignore[layer1] |= 1 << layer2;
				s_Ignore[layer2] |= 1 << layer1;
			}
			else
			{
				s_Ignore[layer1] &= ~(1 << layer2);
				s_Ignore[layer2] &= ~(1 << layer1);
			}
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (s_Ignore[layer1] & (1 << layer2)) != 0; }

		/// <summary>The enabled colliders and the bodies on live objects.</summary>
		static void Collect(List<Collider> colliders, List<Rigidbody> bodies)
		{
			foreach (Collider c in Collider.s_All)
				if (c.enabled && !c.m_Destroyed && c.gameObject.isLive)
					colliders.Add(c);
			if (bodies != null)
				foreach (Rigidbody r in Rigidbody.s_All)
					if (!r.m_Destroyed && r.gameObject.isLive)
						bodies.Add(r);
		}

		/// <summary>A collider's shape in world space, taken once a sub-step.</summary>
		struct Shape
		{
			public Collider collider;
			public Rigidbody body;
			public Bounds bounds;
			public bool sphere;
			public Vector3 center;
			public float radius;
		}

		static Shape[] Shapes(List<Collider> colliders)
		{
			var shapes = new Shape[colliders.Count];
			for (int i = 0; i < shapes.Length; i++)
			{
				Collider c = colliders[i];
				SphereCollider sc = c as SphereCollider;
				shapes[i] = new Shape { collider = c, body = c.attachedRigidbody, bounds = c.bounds, sphere = sc != null };
				if (sc != null)
				{
					shapes[i].center = sc.worldCenter;
					shapes[i].radius = sc.worldRadius;
				}
			}
			return shapes;
		}

		/// <summary>One fixed step: the bodies' velocities, then moves in sub-steps short enough that no moving
		/// collider passes through another; after each, overlaps are pushed apart and bounced. The messages go out at the end.</summary>
		internal static void Simulate(float dt)
		{
			var colliders = new List<Collider>();
			var bodies = new List<Rigidbody>();
			Collect(colliders, bodies);
			float speed = 0f, size = float.MaxValue;
			foreach (Rigidbody rb in bodies)
			{
				rb.Integrate(dt);
				if (!rb.isKinematic)
					speed = Mathf.Max(speed, rb.velocity.magnitude);
			}
			foreach (Collider c in colliders)
			{
				Rigidbody rb = c.attachedRigidbody;
				if (rb == null || rb.isKinematic)
					continue;
				Vector3 e = c.bounds.extents;
				for (int i = 0; i < 3; i++)
					if (e[i] > 0f)
						size = Mathf.Min(size, e[i]);
			}
			int steps = size == float.MaxValue ? 1 : Mathf.Clamp(Mathf.CeilToInt(speed * dt / size), 1, 16);
			var now = new Dictionary<long, bool>();
			var events = new List<KeyValuePair<string, Collider[]>>();
			for (int step = 0; step < steps; step++)
			{
				foreach (Rigidbody rb in bodies)
					rb.Move(dt / steps);
				Contacts(Shapes(colliders), now, events);
			}
			foreach (var old in s_Touching)
			{
				if (now.ContainsKey(old.Key))
					continue;
				Collider[] p = s_Pairs[old.Key];
				events.Add(new KeyValuePair<string, Collider[]>((old.Value ? "OnTrigger" : "OnCollision") + "Exit", p));
			}
			foreach (long k in new List<long>(s_Pairs.Keys))
				if (!now.ContainsKey(k))
				{
					s_Pairs.Remove(k);
					s_Impacts.Remove(k);
				}
			s_Touching = now;
			foreach (var e in events)
				Deliver(e.Key, e.Value[0], e.Value[1]);
		}

		/// <summary>Finds the touching pairs (one side with a body), resolves the solid ones, and queues Enter/Stay once a step per pair.</summary>
		static void Contacts(Shape[] shapes, Dictionary<long, bool> now, List<KeyValuePair<string, Collider[]>> events)
		{
			for (int i = 0; i < shapes.Length; i++)
			{
				Rigidbody ra = shapes[i].body;
				for (int j = i + 1; j < shapes.Length; j++)
				{
					Rigidbody rb = shapes[j].body;
					if ((ra == null && rb == null) || ra == rb || !shapes[i].bounds.Intersects(shapes[j].bounds))
						continue;
					Collider a = shapes[i].collider, b = shapes[j].collider;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer))
						continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic || !ra.detectCollisions) && (rb == null || rb.isKinematic || !rb.detectCollisions))
						continue;
					Vector3 normal;
					float depth;
					if (!Overlap(ref shapes[i], ref shapes[j], out normal, out depth))
						continue;
					long key = Key(a, b);
					bool first = !now.ContainsKey(key);
					if (!trigger)
					{
						Vector3 rel = (ra == null ? Vector3.zero : ra.velocity) - (rb == null ? Vector3.zero : rb.velocity);
						Vector3 point = shapes[i].sphere ? shapes[i].center + normal * (shapes[i].radius - depth * 0.5f)
							: (shapes[i].bounds.ClosestPoint(shapes[j].bounds.center) + shapes[j].bounds.ClosestPoint(shapes[i].bounds.center)) * 0.5f;
						Rigidbody.Resolve(ra, rb, normal, depth);
						if (first)
							s_Impacts[key] = new[] { rel, point, normal };
					}
					if (!first)
						continue;
					now[key] = trigger;
					s_Pairs[key] = new[] { a, b };
					events.Add(new KeyValuePair<string, Collider[]>((trigger ? "OnTrigger" : "OnCollision") + (s_Touching.ContainsKey(key) ? "Stay" : "Enter"), new[] { a, b }));
				}
			}
		}

		/// <summary>Of each solid pair in touch: its relative velocity, contact point and normal (a to b), for the Collision it is sent.</summary>
		static readonly Dictionary<long, Vector3[]> s_Impacts = new Dictionary<long, Vector3[]>();

		static long Key(Collider a, Collider b)
		{
			return ((long)a.GetInstanceID() << 32) ^ (uint)b.GetInstanceID();
		}

		/// <summary>Sends the message to both sides (and to their bodies' objects when those differ).</summary>
		static void Deliver(string message, Collider a, Collider b)
		{
			bool trigger = message.StartsWith("OnTrigger");
			Vector3[] impact = null;
			if (!trigger)
				s_Impacts.TryGetValue(Key(a, b), out impact);
			for (int side = 0; side < 2; side++)
			{
				Collider self = side == 0 ? a : b, other = side == 0 ? b : a;
				if (self.m_Destroyed || other.m_Destroyed || self.gameObject == null || !self.gameObject.isLive)
					continue;
				object arg = other;
				if (!trigger)
				{
					Vector3 normal = impact == null ? Vector3.zero : (side == 0 ? -impact[2] : impact[2]);
					arg = new Collision
					{
						collider = other,
						rigidbody = other.attachedRigidbody,
						relativeVelocity = impact == null ? Vector3.zero : (side == 0 ? -impact[0] : impact[0]),
						contacts = new[] { new ContactPoint { point = impact == null ? self.transform.position : impact[1], normal = normal, thisCollider = self, otherCollider = other } }
					};
				}
				self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
				Rigidbody body = self.attachedRigidbody;
				if (body != null && body.gameObject != self.gameObject && body.gameObject.isLive)
					body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>Overlap test: spheres exactly, the rest by their bounds. normal points from a to b.</summary>
		static bool Overlap(ref Shape a, ref Shape b, out Vector3 normal, out float depth)
		{
			normal = Vector3.zero;
			depth = 0f;
			if (a.sphere && b.sphere)
			{
				Vector3 d = b.center - a.center;
				float m = d.magnitude;
				depth = a.radius + b.radius - m;
				normal = m > 1E-05f ? d / m : Vector3.right;
				return depth > 0f;
			}
			Bounds ba = a.bounds, bb = b.bounds;
			if (a.sphere || b.sphere)
			{
				// sphere against a box: the closest point of the box
				Vector3 c = a.sphere ? a.center : b.center, p = (a.sphere ? bb : ba).ClosestPoint(c), d = p - c;
				float m = d.magnitude, r = a.sphere ? a.radius : b.radius;
				if (m >= r)
					return false;
				if (m > 1E-05f)
				{
					normal = a.sphere ? d / m : -d / m;
					depth = r - m;
					return true;
				}
			}
			// bounds: the axis of least penetration among those both boxes are thick in
			depth = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				if (ba.extents[i] <= 0f || bb.extents[i] <= 0f)
					continue;
				float o = Mathf.Min(ba.max[i], bb.max[i]) - Mathf.Max(ba.min[i], bb.min[i]);
				if (o < depth)
				{
					depth = o;
					normal = Vector3.zero;
					normal[i] = bb.center[i] >= ba.center[i] ? 1f : -1f;
				}
			}
			if (depth == float.MaxValue)
				depth = 0f;
			return true;
		}

		/// <summary>Ray (thickened by radius) against one collider: distance to the entry and the surface normal.</summary>
		internal static bool CastAgainst(Collider c, Ray ray, float radius, out float distance, out Vector3 normal)
		{
			SphereCollider s = c as SphereCollider;
			normal = Vector3.zero;
			if (s != null)
			{
				Vector3 oc = ray.origin - s.worldCenter;
				float r = s.worldRadius + radius, b = Vector3.Dot(oc, ray.direction), cc = oc.sqrMagnitude - r * r;
				distance = 0f;
				if (cc > 0f && b > 0f)
					return false;
				float disc = b * b - cc;
				if (disc < 0f)
					return false;
				// A ray that starts inside the sphere hits it at distance 0 here. Unity's raycasts
				// do not report a collider that contains the ray's origin.
				distance = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
				normal = (ray.GetPoint(distance) - s.worldCenter).normalized;
				return true;
			}
			Bounds bd = c.bounds;
			bd.Expand(radius * 2f);
			if (!bd.IntersectRay(ray, out distance))
				return false;
			Vector3 p = ray.GetPoint(distance) - bd.center, e = bd.extents;
			int axis = 0;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float gap = Mathf.Abs(Mathf.Abs(p[i]) - e[i]);
				if (gap < best)
				{
					best = gap;
					axis = i;
				}
			}
			normal[axis] = p[axis] >= 0f ? 1f : -1f;
			return true;
		}

		static List<Collider> Live(int layerMask)
		{
			var all = new List<Collider>();
			Collect(all, null);
			return all.FindAll(c => (layerMask & (1 << c.gameObject.layer)) != 0);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			Ray ray = new Ray(origin, direction);
			var hits = new List<RaycastHit>();
			foreach (Collider c in Live(layerMask))
			{
				float d;
				Vector3 n;
				if (CastAgainst(c, ray, radius, out d, out n) && d <= maxDistance)
					hits.Add(new RaycastHit { m_Collider = c, distance = d, normal = n, point = ray.GetPoint(d) - n * radius });
			}
			return hits.ToArray();
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCastAll(ray.origin, radius, ray.direction, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCastAll(ray.origin, 0f, ray.direction, maxDistance, layerMask);
		}

		/// <summary>The nearest hit along the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (RaycastHit h in RaycastAll(ray, maxDistance, layerMask))
				if (!any || h.distance < hitInfo.distance)
				{
					hitInfo = h;
					any = true;
				}
			return any;
		}

		public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Raycast(ray, out h, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit h;
			return Raycast(new Ray(origin, direction), out h, maxDistance, layerMask);
		}

		/// <summary>Colliders touching the sphere (spheres exactly, the rest by their bounds).</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Live(layerMask).FindAll(c =>
			{
				SphereCollider s = c as SphereCollider;
				if (s != null)
					return (s.worldCenter - position).magnitude <= s.worldRadius + radius;
				return (c.bounds.ClosestPoint(position) - position).magnitude <= radius;
			}).ToArray();
		}
	}
}
