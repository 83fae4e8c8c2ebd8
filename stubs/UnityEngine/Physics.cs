// Plain stand-in of the Unity engine's physics (boxes and capsules, no rigid bodies): colliders, character controllers, ray and shape queries, trigger events.
using System.Collections.Generic;

namespace UnityEngine
{
	[System.Flags]
	public enum CollisionFlags
	{
		None = 0,
		Sides = 1,
		Above = 2,
		Below = 4
	}

	public enum PhysicMaterialCombine
	{
		Average = 0,
		Multiply = 1,
		Minimum = 2,
		Maximum = 3
	}

	public class PhysicMaterial : Object
	{
		public float bounciness;
		public PhysicMaterialCombine bounceCombine = PhysicMaterialCombine.Average;

		public PhysicMaterial()
		{
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public class ControllerColliderHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal Vector3 m_Normal;

		public GameObject gameObject { get { return m_Collider != null ? m_Collider.gameObject : null; } }
		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
	}

	// Only passed to OnCollisionEnter; nothing here raises collisions (no rigid bodies).
	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	// ---------------------------------------------------------------- colliders

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		PhysicMaterial m_Material;

		public PhysicMaterial material {
			get {
				if (m_Material == null)
					m_Material = new PhysicMaterial();
				return m_Material;
			}
			set { m_Material = value; }
		}

		// World axis-aligned box around the collider.
		public Bounds bounds {
			get {
				PhysicsShape s;
				if (!GetShape(out s))
					return new Bounds(transform.position, Vector3.zero);
				Vector3 min, max;
				s.Aabb(out min, out max);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		internal override void OnAttached()
		{
			base.OnAttached();
			Physics.Register(this);
		}

		// The world shape of this collider; false when it has none.
		internal virtual bool GetShape(out PhysicsShape shape)
		{
			shape = new PhysicsShape();
			return false;
		}

		internal bool IsDead()
		{
			GameObject go = gameObject;
			return destroyed || (object)go == null || go.destroyed;
		}

		// Takes part in queries and contacts: enabled, alive, active and not a prefab asset.
		internal bool TakesPart()
		{
			if (!enabled || IsDead())
				return false;
			GameObject go = gameObject;
			return !go.isAsset && go.activeInHierarchy;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override bool GetShape(out PhysicsShape shape)
		{
			shape = PhysicsShape.Box(transform, center, size);
			return true;
		}
	}

	// Stands for the object's mesh by its scaled unit box.
	public class MeshCollider : Collider
	{
		internal override bool GetShape(out PhysicsShape shape)
		{
			shape = PhysicsShape.Box(transform, Vector3.zero, Vector3.one);
			return true;
		}
	}

	// An upright capsule moved by Move; it never rotates and is not scaled by its transform.
	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center = Vector3.zero;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;

		bool m_IsGrounded;

		public bool isGrounded { get { return m_IsGrounded; } }

		// Gap kept between the capsule and what it touches after a move.
		const float Skin = 0.002f;

		internal override bool GetShape(out PhysicsShape shape)
		{
			shape = CapsuleAt(transform.position);
			return true;
		}

		float HalfSegment()
		{
			return Mathf.Max(height * 0.5f - radius, 0f);
		}

		PhysicsShape CapsuleAt(Vector3 position)
		{
			Vector3 c = position + center;
			float half = HalfSegment();
			return PhysicsShape.Capsule(c - Vector3.up * half, c + Vector3.up * half, radius);
		}

		struct Obstacle
		{
			public Collider collider;
			public PhysicsShape shape;
		}

		struct MoveResult
		{
			public Vector3 position;
			public CollisionFlags flags;
			public bool grounded;
			public Vector3 groundFaceNormal;
			public Vector3 groundPoint;
			public List<ControllerColliderHit> hits;
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if (!enabled || !TakesPart() || float.IsNaN(motion.x + motion.y + motion.z) || float.IsInfinity(motion.x + motion.y + motion.z))
				return CollisionFlags.None;
			Vector3 start = transform.position;

			// Everything the capsule could touch during this move.
			float reach = motion.magnitude + stepOffset * 2f + 0.1f;
			PhysicsShape startShape = CapsuleAt(start);
			Vector3 rmin, rmax;
			startShape.Aabb(out rmin, out rmax);
			Vector3 grow = new Vector3(reach, reach, reach);
			rmin -= grow;
			rmax += grow;
			List<Obstacle> obstacles = new List<Obstacle>();
			foreach (Collider c in Physics.Alive()) {
				if (c == this || c.isTrigger || !c.TakesPart() || Physics.IsIgnored(this, c) || IsOwnPart(c))
					continue;
				PhysicsShape s;
				if (!c.GetShape(out s))
					continue;
				Vector3 smin, smax;
				s.Aabb(out smin, out smax);
				if (!PhysicsGeometry.AabbOverlap(rmin, rmax, smin, smax))
					continue;
				Obstacle o;
				o.collider = c;
				o.shape = s;
				obstacles.Add(o);
			}

			bool wasGrounded = m_IsGrounded;
			bool lift = wasGrounded && motion.y <= 0f && (motion.x * motion.x + motion.z * motion.z) > 1e-12f && stepOffset > 0f;
			MoveResult result = Attempt(start, motion, obstacles, wasGrounded, lift);
			// Lifting may climb only a step no higher than stepOffset, and never up a slope too steep
			// to walk; otherwise the move is made again without it.
			if (lift && result.grounded) {
				float foot = start.y + center.y - Mathf.Max(height * 0.5f, radius);
				bool tooHigh = result.groundPoint.y > foot + stepOffset + 0.001f;
				bool tooSteep = !Walkable(result.groundFaceNormal) && result.position.y > start.y + 0.01f;
				if (tooHigh || tooSteep)
					result = Attempt(start, motion, obstacles, wasGrounded, false);
			}

			transform.position = result.position;
			m_IsGrounded = result.grounded;

			foreach (ControllerColliderHit hit in result.hits)
				gameObject.SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
			return result.flags;
		}

		bool IsOwnPart(Collider c)
		{
			Transform mine = transform;
			for (Transform t = c.transform; t != null; t = t.parent) {
				if (ReferenceEquals(t, mine))
					return true;
			}
			return false;
		}

		bool Walkable(Vector3 normal)
		{
			return normal.y >= Mathf.Cos(slopeLimit * Mathf.Deg2Rad) - 1e-4f;
		}

		// One try at the move: optional lift by stepOffset, the horizontal part sliding along what
		// it meets, then the vertical part (up to a ceiling, or down onto the ground).
		MoveResult Attempt(Vector3 start, Vector3 motion, List<Obstacle> obstacles, bool wasGrounded, bool lift)
		{
			MoveResult r = new MoveResult();
			r.hits = new List<ControllerColliderHit>();
			Vector3 pos = start;
			int index;
			float t;
			Vector3 point, normal;

			float lifted = 0f;
			if (lift) {
				if (Sweep(obstacles, pos, Vector3.up, stepOffset, out t, out index, out point, out normal))
					lifted = t;
				else
					lifted = stepOffset;
				pos += Vector3.up * lifted;
			}

			// Horizontal part.
			Vector3 rem = new Vector3(motion.x, 0f, motion.z);
			for (int iter = 0; iter < 4; iter++) {
				float len = rem.magnitude;
				if (len < 1e-6f)
					break;
				Vector3 dir = rem / len;
				if (!Sweep(obstacles, pos, dir, len, out t, out index, out point, out normal)) {
					pos += rem;
					break;
				}
				pos += dir * t;
				AddHit(r.hits, obstacles[index].collider, point, normal);
				rem = dir * (len - t);
				if (Walkable(normal)) {
					// A walkable slope: go on along it, keeping the horizontal motion.
					rem -= Vector3.up * (Vector3.Dot(rem, normal) / normal.y);
				} else {
					r.flags |= CollisionFlags.Sides;
					Vector3 nh = new Vector3(normal.x, 0f, normal.z);
					if (nh.sqrMagnitude > 1e-8f) {
						nh.Normalize();
						rem -= nh * Vector3.Dot(rem, nh);
					} else {
						rem -= normal * Vector3.Dot(rem, normal);
					}
					if (rem.y > 0f)
						rem.y = 0f;
				}
			}

			// Vertical part.
			if (motion.y > 0f) {
				if (Sweep(obstacles, pos, Vector3.up, motion.y, out t, out index, out point, out normal)) {
					pos += Vector3.up * t;
					r.flags |= CollisionFlags.Above;
					AddHit(r.hits, obstacles[index].collider, point, normal);
				} else {
					pos += Vector3.up * motion.y;
				}
				r.grounded = false;
			} else {
				float want = lifted - motion.y;
				// A grounded controller follows the ground down by up to stepOffset.
				float search = want + (wasGrounded ? stepOffset : 0f) + 2f * Skin;
				if (Sweep(obstacles, pos, Vector3.down, search, out t, out index, out point, out normal)) {
					pos += Vector3.down * t;
					r.flags |= CollisionFlags.Below;
					r.grounded = true;
					r.groundFaceNormal = obstacles[index].shape.FaceNormal(point, normal);
					r.groundPoint = point;
					AddHit(r.hits, obstacles[index].collider, point, normal);
				} else {
					pos += Vector3.down * want;
					r.grounded = false;
				}
			}
			r.position = pos;
			return r;
		}

		void AddHit(List<ControllerColliderHit> hits, Collider c, Vector3 point, Vector3 normal)
		{
			ControllerColliderHit hit = new ControllerColliderHit();
			hit.m_Collider = c;
			hit.m_Point = point;
			hit.m_Normal = normal;
			hits.Add(hit);
		}

		// Moves the capsule (at pos) along dir by up to len; the first obstacle that stops it.
		bool Sweep(List<Obstacle> obstacles, Vector3 pos, Vector3 dir, float len, out float tHit, out int index, out Vector3 point, out Vector3 normal)
		{
			PhysicsShape me = CapsuleAt(pos);
			tHit = float.PositiveInfinity;
			index = -1;
			for (int i = 0; i < obstacles.Count; i++) {
				PhysicsShape s = obstacles[i].shape;
				float t;
				if (PhysicsGeometry.Sweep(ref s, me.a, me.b, me.r, dir, len, Skin, true, out t) && t < tHit) {
					tHit = t;
					index = i;
				}
			}
			if (index < 0) {
				tHit = 0f;
				point = Vector3.zero;
				normal = Vector3.zero;
				return false;
			}
			PhysicsShape hitShape = obstacles[index].shape;
			PhysicsGeometry.Contact(ref hitShape, me.a + dir * tHit, me.b + dir * tHit, out point, out normal);
			return true;
		}
	}

	// ---------------------------------------------------------------- queries and triggers

	public static class Physics
	{
		const int IgnoreRaycastLayer = 1 << 2;
		const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		const int AllLayers = ~0;

		static Vector3 s_Gravity = new Vector3(0f, -9.81f, 0f);

		public static Vector3 gravity {
			get { return s_Gravity; }
			set { s_Gravity = value; }
		}

		static List<Collider> s_Colliders = new List<Collider>();
		static HashSet<long> s_Ignored = new HashSet<long>();
		static List<TriggerPair> s_Pairs = new List<TriggerPair>();

		class TriggerPair
		{
			public Collider trigger;
			public Collider other;
			public long key;
		}

		internal static void Register(Collider c)
		{
			s_Colliders.Add(c);
		}

		// The registered colliders still alive, in registration order (a copy, safe to iterate
		// while scripts add or destroy colliders).
		internal static List<Collider> Snapshot()
		{
			return new List<Collider>(Alive());
		}

		// The registry itself, dead colliders dropped; for queries that run no script code.
		internal static List<Collider> Alive()
		{
			s_Colliders.RemoveAll(c => c.IsDead());
			return s_Colliders;
		}

		// The colliders on the mask's layers that take part, with their shapes; triggers only if asked.
		static IEnumerable<KeyValuePair<Collider, PhysicsShape>> Shapes(int layerMask, bool withTriggers)
		{
			foreach (Collider c in Alive()) {
				PhysicsShape s;
				if ((withTriggers || !c.isTrigger) && c.TakesPart() && InMask(c, layerMask) && c.GetShape(out s))
					yield return new KeyValuePair<Collider, PhysicsShape>(c, s);
			}
		}

		static long PairKey(Collider a, Collider b)
		{
			long x = (uint)a.GetInstanceID(), y = (uint)b.GetInstanceID();
			if (x > y) {
				long z = x;
				x = y;
				y = z;
			}
			return (x << 32) | y;
		}

		internal static bool IsIgnored(Collider a, Collider b)
		{
			return s_Ignored.Count > 0 && s_Ignored.Contains(PairKey(a, b));
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null)
				return;
			if (ignore)
				s_Ignored.Add(PairKey(collider1, collider2));
			else
				s_Ignored.Remove(PairKey(collider1, collider2));
		}

		// ---- Raycast

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return RaycastNearest(origin, direction, distance, layerMask, out hit);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastNearest(origin, direction, distance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastNearest(ray.origin, ray.direction, distance, layerMask, out hitInfo);
		}

		static bool InMask(Collider c, int layerMask)
		{
			int layer = c.gameObject.layer;
			return layer >= 0 && layer < 32 && (layerMask & (1 << layer)) != 0;
		}

		static bool RaycastNearest(Vector3 origin, Vector3 direction, float distance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float dl = direction.magnitude;
			if (dl < 1e-9f || !(distance >= 0f))
				return false;
			Vector3 dir = direction / dl;
			bool found = false;
			float best = distance;
			foreach (KeyValuePair<Collider, PhysicsShape> pair in Shapes(layerMask, false)) {
				Collider c = pair.Key;
				PhysicsShape s = pair.Value;
				float t;
				Vector3 n;
				if (s.Ray(origin, dir, best, out t, out n) && (!found || t < best)) {
					found = true;
					best = t;
					hitInfo = new RaycastHit();
					hitInfo.point = origin + dir * t;
					hitInfo.normal = n;
					hitInfo.distance = t;
					hitInfo.m_Collider = c;
				}
			}
			return found;
		}

		// ---- Shapes

		public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layermask = DefaultRaycastLayers)
		{
			foreach (KeyValuePair<Collider, PhysicsShape> pair in Shapes(layermask, false)) {
				PhysicsShape s = pair.Value;
				Vector3 smin, smax;
				s.Aabb(out smin, out smax);
				if (!PhysicsGeometry.AabbOverlap(Vector3.Min(start, end) - Vector3.one * radius, Vector3.Max(start, end) + Vector3.one * radius, smin, smax))
					continue;
				float sBest;
				// Just touching does not count.
				if (PhysicsGeometry.SegmentDistance(ref s, start, end, out sBest) < radius - 1e-5f)
					return true;
			}
			return false;
		}

		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			float dl = direction.magnitude;
			if (dl < 1e-9f || !(distance >= 0f))
				return false;
			Vector3 dir = direction / dl;
			bool found = false;
			float best = distance;
			PhysicsShape bestShape = new PhysicsShape();
			foreach (KeyValuePair<Collider, PhysicsShape> pair in Shapes(layerMask, false)) {
				PhysicsShape s = pair.Value;
				float t;
				// Colliders already overlapping the capsule at the start are not reported.
				if (PhysicsGeometry.Sweep(ref s, point1, point2, radius, dir, best, 0f, false, out t) && (!found || t < best)) {
					found = true;
					best = t;
					bestShape = s;
					hitInfo.m_Collider = pair.Key;
				}
			}
			if (!found)
				return false;
			Vector3 p, n;
			PhysicsGeometry.Contact(ref bestShape, point1 + dir * best, point2 + dir * best, out p, out n);
			hitInfo.point = p;
			hitInfo.normal = n;
			hitInfo.distance = best;
			return true;
		}

		// Every collider (triggers included) touching the sphere.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> found = new List<Collider>();
			foreach (KeyValuePair<Collider, PhysicsShape> pair in Shapes(layerMask, true))
				if (pair.Value.Sd(position) <= radius)
					found.Add(pair.Key);
			return found.ToArray();
		}

		// ---- Triggers

		static bool OnMovingBody(Collider c)
		{
			for (Transform t = c.transform; t != null; t = t.parent) {
				if (t.gameObject.GetComponent<CharacterController>() != null)
					return true;
			}
			return false;
		}

		// Called by the engine once per physics step after FixedUpdate.
		internal static void SimulateStep()
		{
			List<Collider> all = Snapshot();
			List<Collider> live = new List<Collider>();
			List<PhysicsShape> shapes = new List<PhysicsShape>();
			List<bool> moving = new List<bool>();
			List<Vector3> mins = new List<Vector3>();
			List<Vector3> maxs = new List<Vector3>();
			foreach (Collider c in all) {
				PhysicsShape s;
				if (!c.TakesPart() || !c.GetShape(out s))
					continue;
				Vector3 min, max;
				s.Aabb(out min, out max);
				live.Add(c);
				shapes.Add(s);
				moving.Add(OnMovingBody(c));
				mins.Add(min);
				maxs.Add(max);
			}

			List<TriggerPair> current = new List<TriggerPair>();
			HashSet<long> seen = new HashSet<long>();
			for (int i = 0; i < live.Count; i++) {
				if (!moving[i])
					continue;
				for (int j = 0; j < live.Count; j++) {
					if (i == j)
						continue;
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger)
						continue;
					if (ReferenceEquals(a.gameObject, b.gameObject) || IsIgnored(a, b))
						continue;
					long key = PairKey(a, b);
					if (seen.Contains(key))
						continue;
					if (!PhysicsGeometry.AabbOverlap(mins[i], maxs[i], mins[j], maxs[j]))
						continue;
					PhysicsShape sa = shapes[i], sb = shapes[j];
					if (!PhysicsGeometry.Overlap(ref sa, ref sb))
						continue;
					seen.Add(key);
					TriggerPair p = new TriggerPair();
					// The trigger of the pair; when both are triggers, the older one.
					bool aIsTrigger = a.isTrigger && (!b.isTrigger || a.GetInstanceID() < b.GetInstanceID());
					p.trigger = aIsTrigger ? a : b;
					p.other = aIsTrigger ? b : a;
					p.key = key;
					current.Add(p);
				}
			}

			HashSet<long> before = new HashSet<long>();
			foreach (TriggerPair p in s_Pairs)
				before.Add(p.key);
			List<TriggerPair> previous = s_Pairs;
			s_Pairs = current;

			foreach (TriggerPair p in current) {
				if (!before.Contains(p.key))
					Send(p, "OnTriggerEnter");
				Send(p, "OnTriggerStay");
			}
			foreach (TriggerPair p in previous) {
				if (!seen.Contains(p.key))
					Send(p, "OnTriggerExit");
			}
		}

		static void Send(TriggerPair p, string message)
		{
			GameObject tgo = p.trigger.gameObject, ogo = p.other.gameObject;
			if ((object)tgo != null && !tgo.destroyed)
				tgo.SendMessage(message, p.other, SendMessageOptions.DontRequireReceiver);
			if ((object)ogo != null && !ogo.destroyed)
				ogo.SendMessage(message, p.trigger, SendMessageOptions.DontRequireReceiver);
		}

		internal static void ResetState()
		{
			s_Colliders.Clear();
			s_Ignored.Clear();
			s_Pairs.Clear();
			s_Gravity = new Vector3(0f, -9.81f, 0f);
		}
	}

	// ---------------------------------------------------------------- geometry

	// A collider's world shape: an oriented box or a capsule (segment a-b grown by r).
	internal struct PhysicsShape
	{
		internal bool capsule;
		// Box: center, unit axes, half extents.
		internal Vector3 c, ax, ay, az, h;
		// Capsule.
		internal Vector3 a, b;
		internal float r;

		internal static PhysicsShape Box(Transform t, Vector3 center, Vector3 size)
		{
			PhysicsShape s = new PhysicsShape();
			Quaternion q = t.rotation;
			Vector3 ls = t.lossyScale;
			s.c = t.TransformPoint(center);
			s.ax = (q * Vector3.right).normalized;
			s.ay = (q * Vector3.up).normalized;
			s.az = (q * Vector3.forward).normalized;
			s.h = new Vector3(Mathf.Abs(size.x * ls.x) * 0.5f, Mathf.Abs(size.y * ls.y) * 0.5f, Mathf.Abs(size.z * ls.z) * 0.5f);
			return s;
		}

		internal static PhysicsShape Capsule(Vector3 a, Vector3 b, float r)
		{
			PhysicsShape s = new PhysicsShape();
			s.capsule = true;
			s.a = a;
			s.b = b;
			s.r = r;
			return s;
		}

		internal Vector3 Axis(int i)
		{
			return i == 0 ? ax : (i == 1 ? ay : az);
		}

		static float Comp(Vector3 v, int i)
		{
			return i == 0 ? v.x : (i == 1 ? v.y : v.z);
		}

		internal Vector3 ClosestOnSegment(Vector3 p)
		{
			Vector3 ab = b - a;
			float l2 = ab.sqrMagnitude;
			if (l2 < 1e-12f)
				return a;
			float t = Mathf.Clamp01(Vector3.Dot(p - a, ab) / l2);
			return a + ab * t;
		}

		// Signed distance from p to the surface (negative inside).
		internal float Sd(Vector3 p)
		{
			return Sd(p.x, p.y, p.z);
		}

		// Plain float arithmetic: the sweeps call this thousands of times per move.
		internal float Sd(float px, float py, float pz)
		{
			if (capsule) {
				float abx = b.x - a.x, aby = b.y - a.y, abz = b.z - a.z;
				float l2 = abx * abx + aby * aby + abz * abz;
				float t = 0f;
				if (l2 >= 1e-12f) {
					t = ((px - a.x) * abx + (py - a.y) * aby + (pz - a.z) * abz) / l2;
					t = t < 0f ? 0f : (t > 1f ? 1f : t);
				}
				float dx = px - a.x - abx * t, dy = py - a.y - aby * t, dz = pz - a.z - abz * t;
				return System.MathF.Sqrt(dx * dx + dy * dy + dz * dz) - r;
			}
			float rx = px - c.x, ry = py - c.y, rz = pz - c.z;
			float qx = System.MathF.Abs(rx * ax.x + ry * ax.y + rz * ax.z) - h.x;
			float qy = System.MathF.Abs(rx * ay.x + ry * ay.y + rz * ay.z) - h.y;
			float qz = System.MathF.Abs(rx * az.x + ry * az.y + rz * az.z) - h.z;
			float ox = qx > 0f ? qx : 0f, oy = qy > 0f ? qy : 0f, oz = qz > 0f ? qz : 0f;
			float m = qx > qy ? qx : qy;
			if (qz > m)
				m = qz;
			return System.MathF.Sqrt(ox * ox + oy * oy + oz * oz) + (m < 0f ? m : 0f);
		}

		// The surface point nearest p, and the outward normal there (towards p).
		internal void Closest(Vector3 p, out Vector3 q, out Vector3 n)
		{
			if (capsule) {
				Vector3 s = ClosestOnSegment(p);
				Vector3 d = p - s;
				float l = d.magnitude;
				n = l > 1e-6f ? d / l : Vector3.up;
				q = s + n * r;
				return;
			}
			Vector3 rel = p - c;
			float lx = Vector3.Dot(rel, ax), ly = Vector3.Dot(rel, ay), lz = Vector3.Dot(rel, az);
			bool inside = Mathf.Abs(lx) <= h.x && Mathf.Abs(ly) <= h.y && Mathf.Abs(lz) <= h.z;
			if (inside) {
				// Out through the nearest face.
				float[] l = { lx, ly, lz };
				int best = 0;
				float bestGap = float.PositiveInfinity;
				for (int i = 0; i < 3; i++) {
					float gap = Comp(h, i) - Mathf.Abs(l[i]);
					if (gap < bestGap) {
						bestGap = gap;
						best = i;
					}
				}
				float sign = l[best] >= 0f ? 1f : -1f;
				l[best] = sign * Comp(h, best);
				q = c + ax * l[0] + ay * l[1] + az * l[2];
				n = Axis(best) * sign;
				return;
			}
			float cx = Mathf.Clamp(lx, -h.x, h.x), cy = Mathf.Clamp(ly, -h.y, h.y), cz = Mathf.Clamp(lz, -h.z, h.z);
			q = c + ax * cx + ay * cy + az * cz;
			Vector3 dq = p - q;
			float dl = dq.magnitude;
			n = dl > 1e-7f ? dq / dl : Vector3.up;
		}

		// The normal of the face holding surface point q (on an edge, the one facing most upward);
		// a capsule gives its rounded normal.
		internal Vector3 FaceNormal(Vector3 q, Vector3 fallback)
		{
			if (capsule)
				return fallback;
			Vector3 rel = q - c;
			float[] l = { Vector3.Dot(rel, ax), Vector3.Dot(rel, ay), Vector3.Dot(rel, az) };
			bool any = false;
			Vector3 best = fallback;
			for (int i = 0; i < 3; i++) {
				float hi = Comp(h, i);
				if (Mathf.Abs(l[i]) >= hi - 1e-3f) {
					Vector3 n = Axis(i) * (l[i] >= 0f ? 1f : -1f);
					if (!any || n.y > best.y) {
						best = n;
						any = true;
					}
				}
			}
			return best;
		}

		internal void Aabb(out Vector3 min, out Vector3 max)
		{
			if (capsule) {
				Vector3 rr = new Vector3(r, r, r);
				min = Vector3.Min(a, b) - rr;
				max = Vector3.Max(a, b) + rr;
				return;
			}
			Vector3 e = new Vector3(
				Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y + Mathf.Abs(az.x) * h.z,
				Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y + Mathf.Abs(az.y) * h.z,
				Mathf.Abs(ax.z) * h.x + Mathf.Abs(ay.z) * h.y + Mathf.Abs(az.z) * h.z);
			min = c - e;
			max = c + e;
		}

		// First crossing of the surface by the ray (dir normalised) within maxDist. A ray starting
		// inside the shape does not hit it; one starting on its surface hits at distance 0.
		internal bool Ray(Vector3 o, Vector3 dir, float maxDist, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			if (capsule)
				return RayCapsule(o, dir, maxDist, out t, out n);
			Vector3 rel = o - c;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int idx = -1;
			float sign = 1f;
			for (int i = 0; i < 3; i++) {
				Vector3 axis = Axis(i);
				float lo = Vector3.Dot(rel, axis), ld = Vector3.Dot(dir, axis), hi = Comp(h, i);
				if (Mathf.Abs(ld) < 1e-9f) {
					if (Mathf.Abs(lo) > hi)
						return false;
					continue;
				}
				float t1 = (-hi - lo) / ld, t2 = (hi - lo) / ld;
				float tn = ld > 0f ? t1 : t2, tf = ld > 0f ? t2 : t1;
				if (tn > tmin) {
					tmin = tn;
					idx = i;
					sign = ld > 0f ? -1f : 1f;
				}
				if (tf < tmax)
					tmax = tf;
			}
			if (idx < 0 || tmin > tmax || tmin < -1e-4f || tmin > maxDist)
				return false;
			t = Mathf.Max(tmin, 0f);
			n = Axis(idx) * sign;
			return true;
		}

		bool RayCapsule(Vector3 o, Vector3 dir, float maxDist, out float t, out Vector3 n)
		{
			t = 0f;
			n = Vector3.zero;
			if (Sd(o) < -1e-4f)
				return false;
			float best = float.PositiveInfinity;
			Vector3 ba = b - a;
			float baba = Vector3.Dot(ba, ba);
			if (baba > 1e-12f) {
				Vector3 oa = o - a;
				float bard = Vector3.Dot(ba, dir), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(dir, oa), oaoa = Vector3.Dot(oa, oa);
				float qa = baba - bard * bard;
				float qb = baba * rdoa - baoa * bard;
				float qc = baba * oaoa - baoa * baoa - r * r * baba;
				if (qa > 1e-9f * baba) {
					float disc = qb * qb - qa * qc;
					if (disc >= 0f) {
						float tc = (-qb - Mathf.Sqrt(disc)) / qa;
						float y = baoa + tc * bard;
						if (y > 0f && y < baba && tc >= -1e-4f)
							best = tc;
					}
				}
			}
			for (int k = 0; k < 2; k++) {
				Vector3 oc = o - (k == 0 ? a : b);
				float hb = Vector3.Dot(dir, oc), hc = Vector3.Dot(oc, oc) - r * r;
				float disc = hb * hb - hc;
				if (disc >= 0f) {
					float ts = -hb - Mathf.Sqrt(disc);
					if (ts >= -1e-4f && ts < best)
						best = ts;
				}
			}
			if (float.IsPositiveInfinity(best) || best > maxDist)
				return false;
			t = Mathf.Max(best, 0f);
			Vector3 p = o + dir * t;
			Vector3 d = p - ClosestOnSegment(p);
			n = d.sqrMagnitude > 1e-12f ? d.normalized : -dir;
			return true;
		}
	}

	internal static class PhysicsGeometry
	{
		const float Golden = 0.618034f;

		internal static bool AabbOverlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
		{
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		// Smallest signed distance from the segment p0-p1 to the shape; sBest is where along the
		// segment (0..1). The distance is convex along the segment, so a golden-section search finds it.
		internal static float SegmentDistance(ref PhysicsShape s, Vector3 p0, Vector3 p1, out float sBest)
		{
			return SegmentDistance(ref s, p0.x, p0.y, p0.z, p1.x - p0.x, p1.y - p0.y, p1.z - p0.z, out sBest);
		}

		// The same for the segment from (x, y, z) along (dx, dy, dz), in plain floats.
		static float SegmentDistance(ref PhysicsShape s, float x, float y, float z, float dx, float dy, float dz, out float sBest)
		{
			if (dx * dx + dy * dy + dz * dz < 1e-12f) {
				sBest = 0f;
				return s.Sd(x, y, z);
			}
			float lo = 0f, hi = 1f;
			float x1 = hi - Golden * (hi - lo), x2 = lo + Golden * (hi - lo);
			float f1 = s.Sd(x + dx * x1, y + dy * x1, z + dz * x1), f2 = s.Sd(x + dx * x2, y + dy * x2, z + dz * x2);
			for (int i = 0; i < 24; i++) {
				if (f1 <= f2) {
					hi = x2;
					x2 = x1;
					f2 = f1;
					x1 = hi - Golden * (hi - lo);
					f1 = s.Sd(x + dx * x1, y + dy * x1, z + dz * x1);
				} else {
					lo = x1;
					x1 = x2;
					f1 = f2;
					x2 = lo + Golden * (hi - lo);
					f2 = s.Sd(x + dx * x2, y + dy * x2, z + dz * x2);
				}
			}
			sBest = (lo + hi) * 0.5f;
			float best = s.Sd(x + dx * sBest, y + dy * sBest, z + dz * sBest);
			float f0 = s.Sd(x, y, z), fe = s.Sd(x + dx, y + dy, z + dz);
			if (f0 < best - 1e-6f) {
				best = f0;
				sBest = 0f;
			}
			if (fe < best - 1e-6f) {
				best = fe;
				sBest = 1f;
			}
			return best;
		}

		// Gap between the capsule (a-b, radius r) moved by t along dir and the shape.
		static float Gap(ref PhysicsShape s, Vector3 a, Vector3 b, float r, Vector3 dir, float t)
		{
			float sb;
			return SegmentDistance(ref s, a.x + dir.x * t, a.y + dir.y * t, a.z + dir.z * t, b.x - a.x, b.y - a.y, b.z - a.z, out sb) - r;
		}

		// Sweeps the capsule along dir (normalised) up to len and gives how far it goes before its
		// gap to the shape falls to skin. Controller mode (touching): a capsule already within skin
		// of the shape is stopped at once if the motion closes in on it, else passes. Cast mode: a
		// shape already overlapping at the start is not reported.
		internal static bool Sweep(ref PhysicsShape s, Vector3 a, Vector3 b, float r, Vector3 dir, float len, float skin, bool touching, out float tHit)
		{
			tHit = 0f;
			const float Tol = 0.001f;
			float d0 = Gap(ref s, a, b, r, dir, 0f);
			if (touching) {
				if (d0 <= skin + Tol) {
					// Already touching: stopped only when moving against the contact normal.
					Vector3 point, normal;
					Contact(ref s, a, b, out point, out normal);
					return Vector3.Dot(dir, normal) < -1e-3f;
				}
			} else if (d0 <= 0f) {
				return false;
			}
			if (float.IsInfinity(len))
				len = d0 + 1e4f;
			if (d0 - len > skin)
				return false;
			// The gap is convex in t: find its lowest point, then where it first reaches skin.
			float lo = 0f, hi = len;
			float x1 = hi - Golden * (hi - lo), x2 = lo + Golden * (hi - lo);
			float f1 = Gap(ref s, a, b, r, dir, x1), f2 = Gap(ref s, a, b, r, dir, x2);
			for (int i = 0; i < 26; i++) {
				if (f1 <= f2) {
					hi = x2;
					x2 = x1;
					f2 = f1;
					x1 = hi - Golden * (hi - lo);
					f1 = Gap(ref s, a, b, r, dir, x1);
				} else {
					lo = x1;
					x1 = x2;
					f1 = f2;
					x2 = lo + Golden * (hi - lo);
					f2 = Gap(ref s, a, b, r, dir, x2);
				}
			}
			float tm = (lo + hi) * 0.5f;
			float dm = Gap(ref s, a, b, r, dir, tm);
			float dEnd = Gap(ref s, a, b, r, dir, len);
			if (dEnd < dm) {
				dm = dEnd;
				tm = len;
			}
			if (dm > skin)
				return false;
			float blo = 0f, bhi = tm;
			for (int i = 0; i < 22; i++) {
				float mid = (blo + bhi) * 0.5f;
				if (Gap(ref s, a, b, r, dir, mid) > skin)
					blo = mid;
				else
					bhi = mid;
			}
			tHit = blo;
			return true;
		}

		// Contact between the capsule axis a-b and the shape: the point on the shape's surface and
		// the normal there facing the capsule.
		internal static void Contact(ref PhysicsShape s, Vector3 a, Vector3 b, out Vector3 point, out Vector3 normal)
		{
			float sb;
			SegmentDistance(ref s, a, b, out sb);
			Vector3 p = a + (b - a) * sb;
			s.Closest(p, out point, out normal);
		}

		internal static bool Overlap(ref PhysicsShape x, ref PhysicsShape y)
		{
			float sb;
			if (x.capsule)
				return SegmentDistance(ref y, x.a, x.b, out sb) <= x.r;
			if (y.capsule)
				return SegmentDistance(ref x, y.a, y.b, out sb) <= y.r;
			return BoxesOverlap(ref x, ref y);
		}

		// Separating-axis test of two oriented boxes.
		static bool BoxesOverlap(ref PhysicsShape x, ref PhysicsShape y)
		{
			Vector3 d = y.c - x.c;
			for (int i = 0; i < 3; i++) {
				if (Separated(ref x, ref y, d, x.Axis(i)) || Separated(ref x, ref y, d, y.Axis(i)))
					return false;
			}
			for (int i = 0; i < 3; i++) {
				for (int j = 0; j < 3; j++) {
					Vector3 axis = Vector3.Cross(x.Axis(i), y.Axis(j));
					if (axis.sqrMagnitude > 1e-8f && Separated(ref x, ref y, d, axis))
						return false;
				}
			}
			return true;
		}

		static float Radius(ref PhysicsShape s, Vector3 axis)
		{
			return s.h.x * Mathf.Abs(Vector3.Dot(s.ax, axis)) + s.h.y * Mathf.Abs(Vector3.Dot(s.ay, axis)) + s.h.z * Mathf.Abs(Vector3.Dot(s.az, axis));
		}

		static bool Separated(ref PhysicsShape x, ref PhysicsShape y, Vector3 d, Vector3 axis)
		{
			return Mathf.Abs(Vector3.Dot(d, axis)) > Radius(ref x, axis) + Radius(ref y, axis);
		}
	}
}
