// Part of the engine stand-in (UnityEngine): rigid bodies, colliders (all treated as world axis-aligned boxes),
// collision records and joints (plain holders), written from the callers.
using System;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public class Rigidbody : Component
	{
		Vector3 m_Velocity, m_AngularVelocity;
		// pending velocity changes: per second (applied times the step) and at once
		Vector3 m_AccPerSec, m_AccNow, m_AngPerSec, m_AngNow;
		Vector3 m_MovePos;
		bool m_HasMovePos;
		internal Vector3 m_StepVelocity;	// velocity before this step's push-outs
		internal int m_Blocked;	// directions (bit: axis * 2 + 0 for +, 1 for -) it rests against fixed things this step

		public float mass = 1f;
		const float ANGULAR_DRAG = 0.05f;	// spins die down slowly
		public float maxAngularVelocity = 7f;
		public bool useGravity = true;
		public bool isKinematic = false;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		// takes effect at the next physics step
		public void MovePosition(Vector3 p) { m_MovePos = p; m_HasMovePos = true; }

		public void AddForce(Vector3 f, ForceMode mode = ForceMode.Force)
		{
			switch (mode) {
			case ForceMode.Force: m_AccPerSec += f / mass; break;
			case ForceMode.Acceleration: m_AccPerSec += f; break;
			case ForceMode.Impulse: m_AccNow += f / mass; break;
			default: m_AccNow += f; break;
			}
		}
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) { AddForce(new Vector3(x, y, z), mode); }
		public void AddRelativeForce(Vector3 f, ForceMode mode = ForceMode.Force) { AddForce(transform.rotation * f, mode); }

		// torque is taken about an inertia equal to the mass
		public void AddTorque(Vector3 t, ForceMode mode = ForceMode.Force)
		{
			switch (mode) {
			case ForceMode.Force: m_AngPerSec += t / mass; break;
			case ForceMode.Acceleration: m_AngPerSec += t; break;
			case ForceMode.Impulse: m_AngNow += t / mass; break;
			default: m_AngNow += t; break;
			}
		}
		public void AddRelativeTorque(Vector3 t, ForceMode mode = ForceMode.Force) { AddTorque(transform.rotation * t, mode); }

		// pushes away from the point (lowered by upwardsModifier), fading linearly to nothing at radius
		public void AddExplosionForce(float force, Vector3 at, float radius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 d = position - (at - Vector3.up * upwardsModifier);
			float dist = d.magnitude;
			if (radius > 0f && dist > radius)
				return;
			float scale = radius > 0f ? 1f - dist / radius : 1f;
			AddForce((dist > 0f ? d / dist : Vector3.up) * force * scale, mode);
		}

		internal void _Integrate(float dt)
		{
			Transform tr = transform;
			if (m_HasMovePos)
				tr.position = m_MovePos;
			m_HasMovePos = false;
			if (!isKinematic) {
				if (useGravity)
					m_Velocity += Physics.gravity * dt;
				m_Velocity += m_AccPerSec * dt + m_AccNow;
				m_AngularVelocity = Vector3.ClampMagnitude((m_AngularVelocity + m_AngPerSec * dt + m_AngNow) * Mathf.Clamp01(1f - ANGULAR_DRAG * dt), maxAngularVelocity);
				tr.position += m_Velocity * dt;
				float w = m_AngularVelocity.magnitude;
				if (w > 0f)
					tr.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity) * tr.rotation;
			}
			m_AccPerSec = m_AccNow = m_AngPerSec = m_AngNow = Vector3.zero;
			m_StepVelocity = isKinematic ? Vector3.zero : m_Velocity;
			m_Blocked = 0;
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger = false;

		// own Rigidbody, else the nearest parent's
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb != null)
						return rb;
				}
				return null;
			}
		}

		// world axis-aligned box around the rotated, scaled local box
		public Bounds bounds
		{
			get
			{
				Transform tr = transform;
				Vector3 s = tr.lossyScale, h = _LocalHalfSize();
				h = new Vector3(Math.Abs(h.x * s.x), Math.Abs(h.y * s.y), Math.Abs(h.z * s.z));
				Quaternion q = tr.rotation;
				Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
				Vector3 e = new Vector3(
					Math.Abs(ax.x) * h.x + Math.Abs(ay.x) * h.y + Math.Abs(az.x) * h.z,
					Math.Abs(ax.y) * h.x + Math.Abs(ay.y) * h.y + Math.Abs(az.y) * h.z,
					Math.Abs(ax.z) * h.x + Math.Abs(ay.z) * h.y + Math.Abs(az.z) * h.z);
				return new Bounds(tr.TransformPoint(_Center()), e * 2f);
			}
		}
		internal virtual Vector3 _LocalHalfSize() { return Vector3.zero; }
		internal virtual Vector3 _Center() { return Vector3.zero; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Vector3 _LocalHalfSize() { return size * 0.5f; }
		internal override Vector3 _Center() { return center; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal override Vector3 _LocalHalfSize() { return Vector3.one * radius; }
		internal override Vector3 _Center() { return center; }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;	// 0 x, 1 y, 2 z
		internal override Vector3 _LocalHalfSize()
		{
			Vector3 h = Vector3.one * radius;
			h[direction] = Math.Max(height * 0.5f, radius);
			return h;
		}
		internal override Vector3 _Center() { return center; }
	}

	// what a collision message tells about the other side
	public class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
	}

	public class ConfigurableJoint : Joint
	{
	}
}
