// Stand-in for the Unity engine's API, written from this project's calls: colliders, rays, triggers and collisions by
// bounds overlap, rigid bodies and a plain car model for wheel colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct LayerMask
	{
		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }
		public static int NameToLayer(string layerName)
		{
			int i;
			if (Engine.Layers.TryGetValue(layerName, out i)) return i;
			switch (layerName)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
			}
			return -1;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		public virtual Bounds bounds { get { return Physics.WorldBounds(transform, Vector3.zero, Vector3.one); } }
		/// <summary>
		/// Any collider without its own test, boxes and meshes included, is hit on its world
		/// axis-aligned box. The normal is that box's face. Unity tests the rotated box or the
		/// mesh's triangles.
		/// </summary>
		internal virtual bool RayHit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = bounds;
			float d;
			if (!b.IntersectRay(ray, out d) || d > maxDistance) return false;
			hit.point = ray.GetPoint(d);
			hit.distance = d;
			hit.m_Collider = this;
			Vector3 local = hit.point - b.center, e = b.extents;
			Vector3 n = Vector3.zero;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float r = e[i] > 1e-6f ? Mathf.Abs(local[i]) / e[i] : 0f;
				if (r > best) { best = r; n = Vector3.zero; n[i] = Mathf.Sign(local[i]); }
			}
			hit.normal = n;
			return true;
		}
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return RayHit(ray, distance, out hitInfo); }
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Vector3.Max(b.min, Vector3.Min(b.max, position));
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		public override Bounds bounds { get { return Physics.WorldBounds(transform, center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		public override Bounds bounds
		{
			get { float r = WorldRadius; return new Bounds(transform.TransformPoint(center), new Vector3(r, r, r) * 2f); }
		}
		internal override bool RayHit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 c = transform.TransformPoint(center);
			float r = WorldRadius;
			Vector3 oc = ray.origin - c;
			float b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r;
			float disc = b * b - q;
			if (disc < 0f) return false;
			float d = -b - Mathf.Sqrt(disc);
			// A ray that starts inside the sphere hits it here at distance zero. Unity's raycasts
			// do not detect a collider the ray starts inside.
			if (d < 0f) d = q <= 0f ? 0f : -b + Mathf.Sqrt(disc);
			if (d < 0f || d > maxDistance) return false;
			hit.point = ray.GetPoint(d);
			hit.distance = d;
			hit.normal = (hit.point - c).normalized;
			hit.m_Collider = this;
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public override Bounds bounds
		{
			get
			{
				Mesh m = sharedMesh;
				if ((object)m == null)
				{
					MeshFilter mf = GetComponent<MeshFilter>();
					if (mf != null) m = mf.sharedMesh;
				}
				Bounds local = (object)m != null ? m.bounds : new Bounds(Vector3.zero, Vector3.one);
				return Physics.WorldBounds(transform, local.center, local.size);
			}
		}
	}

	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
		internal Collider m_This, m_Other;
		public Collider otherCollider { get { return m_Other; } }
	}

	public class Collision
	{
		internal Collider m_Collider;
		internal Rigidbody m_Rigidbody;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Rigidbody; } }
		// The object that holds the other side's rigid body, or its collider's object when it has none.
		public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public bool useGravity = true;
		public bool freezeRotation;
		[NonSerialized] Vector3 m_CenterOfMass;
		[NonSerialized] bool sleeping;
		[NonSerialized] internal Vector3 force;

		/// <summary>
		/// Zero unless set, and no step in this stub reads it. Unity derives the centre of mass
		/// from the body's colliders.
		/// </summary>
		public Vector3 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(m_CenterOfMass); } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: force += f / Mathf.Max(mass, 1e-4f); break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: velocity += f / Mathf.Max(mass, 1e-4f); break;
				default: velocity += f; break;
			}
		}
		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f), ForceMode.Force); }
		public void AddRelativeForce(Vector3 f, ForceMode mode) { AddForce(transform.TransformDirection(f), mode); }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }

		// One physics step: the wheels' car model when the body holds wheel colliders, else plain integration.
		internal void Step(float dt)
		{
			// Bodies never fall asleep on their own here; only Sleep stops them. Forces and
			// contacts never add spin, and only angularVelocity set from outside turns a body.
			// Unity's bodies do both.
			List<WheelCollider> wheels = new List<WheelCollider>();
			foreach (WheelCollider w in GetComponentsInChildren<WheelCollider>())
				if (w.enabled && w.attachedRigidbody == this) wheels.Add(w);
			// A wheel's motor wakes its body, as Unity's wheels do.
			foreach (WheelCollider w in wheels) if (w.motorTorque != 0f) sleeping = false;
			if (isKinematic || sleeping) { force = Vector3.zero; return; }
			if (wheels.Count > 0) WheelCollider.Drive(this, wheels, dt);
			else
			{
				if (useGravity) velocity += Physics.gravity * dt;
				velocity += force * dt;
				velocity *= Mathf.Max(0f, 1f - drag * dt);
				transform.position += velocity * dt;
			}
			force = Vector3.zero;
			angularVelocity *= Mathf.Max(0f, 1f - angularDrag * dt);
			if (angularVelocity.sqrMagnitude > 1e-10f && !freezeRotation)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * Mathf.Rad2Deg * dt, angularVelocity) * transform.rotation;
		}
	}

	public struct WheelHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
		public Vector3 forwardDir;
		public Vector3 sidewaysDir;
		public float force;
	}

	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct WheelFrictionCurve { public float extremumSlip, extremumValue, asymptoteSlip, asymptoteValue, stiffness; }

	public class WheelCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float suspensionDistance = 0.1f;
		public JointSpring suspensionSpring;
		public WheelFrictionCurve forwardFriction, sidewaysFriction;
		public float mass = 1f;
		public float motorTorque;
		public float brakeTorque;
		public float steerAngle;
		[NonSerialized] float m_Rpm;
		public float rpm { get { return m_Rpm; } }
		public override Bounds bounds
		{
			get { return new Bounds(transform.TransformPoint(center), new Vector3(radius, radius, radius) * 2f); }
		}
		public bool isGrounded { get { WheelHit h; return GetGroundHit(out h); } }
		// The collider below the wheel, within its radius and suspension travel.
		public bool GetGroundHit(out WheelHit hit)
		{
			hit = new WheelHit();
			Vector3 origin = transform.TransformPoint(center);
			Rigidbody own = attachedRigidbody;
			float reach = radius + suspensionDistance + 0.1f;
			Ray ray = new Ray(origin, -transform.up);
			RaycastHit best = new RaycastHit();
			bool found = false;
			// The colliders as the last physics step left them; only those whose box the ray meets are tested.
			Physics.Snapshot();
			for (int i = 0; i < Physics.stepColliders.Count; i++)
			{
				Collider c = Physics.stepColliders[i];
				float d;
				if (!c || !c.enabled || c.isTrigger || (own != null && Physics.stepBodies[i] == own) || !c.gameObject.activeInHierarchy) continue;
				if (!Physics.stepBounds[i].IntersectRay(ray, out d) || d > reach) continue;
				if (Physics.IgnoredLayers(c.gameObject.layer, gameObject.layer)) continue;
				RaycastHit h;
				if (c.RayHit(ray, reach, out h) && (!found || h.distance < best.distance)) { best = h; found = true; }
			}
			if (!found) return false;
			hit.collider = best.collider;
			hit.point = best.point;
			hit.normal = best.normal;
			hit.forwardDir = transform.forward;
			hit.sidewaysDir = transform.right;
			// A fixed weight of mass times 9.81, or zero with no body. Unity reports the force the
			// suspension applies at the contact.
			hit.force = own != null ? own.mass * 9.81f : 0f;
			return true;
		}

		// A plain car: motor torque pushes along the car's forward axis, brakes and drag slow it, the steered
		// wheels turn it by speed * tan(steer) / wheelbase; the wheels' rpm follows the speed.
		internal static void Drive(Rigidbody body, List<WheelCollider> wheels, float dt)
		{
			// The suspension spring, friction curves and wheel mass are never read here. The body
			// keeps no sideways slip, and it is held up only by clamping downward speed to zero.
			// Unity's wheels model all of these.
			Transform t = body.transform;
			Vector3 forward = t.forward;
			float speed = Vector3.Dot(body.velocity, forward);
			float motor = 0f, brake = 0f, steer = 0f;
			int steered = 0;
			bool grounded = false;
			float front = float.NegativeInfinity, rear = float.PositiveInfinity;
			foreach (WheelCollider w in wheels)
			{
				float r = Mathf.Max(0.05f, w.radius);
				bool g = w.isGrounded;
				grounded |= g;
				if (g) motor += w.motorTorque / r;
				brake += Mathf.Abs(w.brakeTorque) / r;
				if (Mathf.Abs(w.steerAngle) > 1e-4f) { steer += w.steerAngle; steered++; }
				float z = t.InverseTransformPoint(w.transform.TransformPoint(w.center)).z;
				front = Mathf.Max(front, z);
				rear = Mathf.Min(rear, z);
			}
			float m = Mathf.Max(body.mass, 1e-3f);
			speed += motor / m * dt;
			float slow = brake / m * dt;
			speed = Mathf.Abs(speed) <= slow ? 0f : speed - Mathf.Sign(speed) * slow;
			speed *= Mathf.Max(0f, 1f - body.drag * dt);
			Vector3 extra = body.force * dt;
			speed += Vector3.Dot(extra, forward);
			float vertical = body.velocity.y;
			if (grounded) vertical = Mathf.Max(0f, vertical);
			else if (body.useGravity) vertical += Physics.gravity.y * dt;
			if (steered > 0 && grounded)
			{
				float wheelbase = Mathf.Max(0.5f, front - rear);
				float yaw = speed * Mathf.Tan(steer / steered * Mathf.Deg2Rad) / wheelbase * Mathf.Rad2Deg * dt;
				t.rotation = Quaternion.AngleAxis(yaw, t.up) * t.rotation;
				forward = t.forward;
			}
			body.velocity = forward * speed + new Vector3(0f, vertical, 0f);
			t.position += body.velocity * dt;
			foreach (WheelCollider w in wheels)
				w.m_Rpm = speed / (2f * Mathf.PI * Mathf.Max(0.05f, w.radius)) * 60f;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<int> ignored = new HashSet<int>();
		// The overlapping pairs of the last step, by their two colliders' ids.
		sealed class Contact { public Collider a, b; public bool trigger; }
		static Dictionary<long, Contact> contacts = new Dictionary<long, Contact>();

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore) ignored.Add(key); else ignored.Remove(key);
		}
		internal static bool IgnoredLayers(int a, int b) { return ignored.Contains(Math.Min(a, b) * 32 + Math.Max(a, b)); }

		// The axis-aligned world box around a local box under a transform.
		public static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 e = size * 0.5f, position = t.position, scale = t.lossyScale;
			Quaternion rotation = t.rotation;
			Bounds b = new Bounds(position + rotation * Vector3.Scale(scale, center - e), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(position + rotation * Vector3.Scale(scale, center + new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z)));
			return b;
		}
		internal static List<Collider> AllColliders()
		{
			List<Collider> list = new List<Collider>();
			foreach (Object o in Engine.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.enabled) list.Add(c);
			}
			return list;
		}

		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return RaycastAll(ray.origin, ray.direction, distance, DefaultRaycastLayers); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return RaycastAll(ray.origin, ray.direction, distance, layerMask); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in AllColliders())
			{
				if (c is WheelCollider || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (c.RayHit(ray, distance, out h)) hits.Add(h);
			}
			// Sorted nearest first, an order Unity's RaycastAll does not promise.
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray, out h); }
		public static bool Raycast(Ray ray, float distance) { RaycastHit h; return Raycast(ray, out h, distance); }
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] hits = RaycastAll(origin, direction, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Linecast(Vector3 start, Vector3 end) { RaycastHit h; return Linecast(start, end, out h, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			Vector3 d = end - start;
			return Raycast(start, d, out hitInfo, d.magnitude, layerMask);
		}

		// The colliders (but wheels), their bodies and bounds as the last physics step left them, for the wheels' ground.
		internal static List<Collider> stepColliders;
		internal static Rigidbody[] stepBodies;
		internal static Bounds[] stepBounds;
		internal static void Snapshot()
		{
			if (stepColliders != null) return;
			stepColliders = AllColliders();
			stepColliders.RemoveAll(c => c is WheelCollider);
			stepBodies = new Rigidbody[stepColliders.Count];
			stepBounds = new Bounds[stepColliders.Count];
			for (int i = 0; i < stepColliders.Count; i++) { stepBodies[i] = stepColliders[i].attachedRigidbody; stepBounds[i] = stepColliders[i].bounds; }
		}

		// One physics step: bodies move, then overlaps give the trigger and collision messages.
		internal static void Simulate(float dt)
		{
			foreach (Object o in Engine.FindObjectsOfType(typeof(Rigidbody))) ((Rigidbody)o).Step(dt);
			stepColliders = null;
			Snapshot();
			List<Collider> all = stepColliders;
			Rigidbody[] bodies = stepBodies;
			Bounds[] boxes = stepBounds;
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			for (int i = 0; i < all.Count; i++)
			{
				Collider a = all[i];
				Rigidbody ra = bodies[i];
				for (int j = i + 1; j < all.Count; j++)
				{
					Rigidbody rb = bodies[j];
					if ((object)ra == null && (object)rb == null) continue;
					if ((object)ra == (object)rb) continue;
					Collider b = all[j];
					if (IgnoredLayers(a.gameObject.layer, b.gameObject.layer)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					// Overlap is judged on world axis-aligned boxes, so rotated or round colliders
					// touch sooner than in Unity. Overlapping bodies are only reported; they are
					// never pushed apart or bounced as Unity's solver does.
					if (!boxes[i].Intersects(boxes[j])) continue;
					long key = ((long)Math.Min(a.instanceId, b.instanceId) << 32) | (uint)Math.Max(a.instanceId, b.instanceId);
					Contact contact = new Contact();
					contact.a = a; contact.b = b; contact.trigger = trigger;
					now[key] = contact;
					bool stay = contacts.ContainsKey(key);
					Send(a, b, trigger, stay ? "Stay" : "Enter");
				}
			}
			foreach (KeyValuePair<long, Contact> kv in contacts)
			{
				if (now.ContainsKey(kv.Key)) continue;
				Contact p = kv.Value;
				if (!p.a || !p.b) continue;
				Send(p.a, p.b, p.trigger, "Exit");
			}
			contacts = now;
		}
		static void Send(Collider a, Collider b, bool trigger, string stage)
		{
			if (trigger)
			{
				SendTo(a, "OnTrigger" + stage, b);
				SendTo(b, "OnTrigger" + stage, a);
				return;
			}
			SendTo(a, "OnCollision" + stage, MakeCollision(a, b));
			SendTo(b, "OnCollision" + stage, MakeCollision(b, a));
		}
		static Collision MakeCollision(Collider self, Collider other)
		{
			Collision c = new Collision();
			c.m_Collider = other;
			c.m_Rigidbody = other.attachedRigidbody;
			Vector3 va = self.attachedRigidbody != null ? self.attachedRigidbody.velocity : Vector3.zero;
			Vector3 vb = c.m_Rigidbody != null ? c.m_Rigidbody.velocity : Vector3.zero;
			c.relativeVelocity = vb - va;
			ContactPoint cp = new ContactPoint();
			Vector3 center = self.bounds.center;
			cp.point = other.ClosestPointOnBounds(center);
			cp.normal = (center - cp.point).normalized;
			cp.m_This = self; cp.m_Other = other;
			// A single contact, at the point of the other collider's box nearest this collider's
			// centre. Unity reports the actual contact points.
			c.contacts = new ContactPoint[] { cp };
			return c;
		}
		// To the collider's object, and to its rigid body's object when that is another one.
		static void SendTo(Collider self, string message, object arg)
		{
			if (!self) return;
			Engine.SendMessageTo(self.gameObject, message, arg, true);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) Engine.SendMessageTo(rb.gameObject, message, arg, true);
		}
	}
}
