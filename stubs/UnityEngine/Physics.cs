// Part of the engine stand-in (UnityEngine): plain physics step, trigger/collision messages, ray casts and layer
// names, written from the callers. Colliders are world axis-aligned boxes (Collider.bounds).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				Rigidbody rb = rigidbody;
				return rb != null ? rb.transform : collider != null ? collider.transform : null;
			}
		}
	}

	public struct LayerMask
	{
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 } };
		static int s_Next = 8;

		// a name not seen before takes the next free layer from 8 on
		public static int NameToLayer(string name)
		{
			int l;
			if (string.IsNullOrEmpty(name))
				return -1;
			if (!s_Layers.TryGetValue(name, out l)) {
				if (s_Next > 31)
					return -1;
				s_Layers[name] = l = s_Next++;
			}
			return l;
		}
		public static int GetMask(params string[] names)
		{
			int m = 0;
			foreach (string n in names) {
				int l = NameToLayer(n);
				if (l >= 0)
					m |= 1 << l;
			}
			return m;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);	// all but "Ignore Raycast"
		const float SKIN = 1e-3f;	// boxes this close count as touching

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		// nearest collider (triggers too) in the mask that the ray enters within maxDistance; a box holding the
		// origin is not hit
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 origin = ray.origin, dir = ray.direction;
			if (dir == Vector3.zero)
				return false;
			float best = maxDistance;
			bool found = false;
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (!c.enabled || ((1 << c.gameObject.layer) & layerMask) == 0)
					continue;
				Bounds b = c.bounds;
				Vector3 lo = b.min, hi = b.max, n = Vector3.zero;
				float tIn = float.NegativeInfinity, tOut = float.PositiveInfinity;
				bool miss = false;
				for (int k = 0; k < 3 && !miss; k++) {
					if (Math.Abs(dir[k]) < 1e-12f) {
						miss = origin[k] < lo[k] || origin[k] > hi[k];
						continue;
					}
					float t1 = (lo[k] - origin[k]) / dir[k], t2 = (hi[k] - origin[k]) / dir[k];
					if (t1 > t2) {
						float tmp = t1; t1 = t2; t2 = tmp;
					}
					if (t1 > tIn) {
						tIn = t1;
						n = Vector3.zero;
						n[k] = dir[k] > 0f ? -1f : 1f;
					}
					tOut = Math.Min(tOut, t2);
					miss = tIn > tOut;
				}
				if (miss || tIn < 0f || tIn > best)
					continue;
				best = tIn;
				found = true;
				hitInfo.distance = tIn;
				hitInfo.point = origin + dir * tIn;
				hitInfo.normal = n;
				hitInfo.collider = c;
			}
			return found;
		}

		class Pair
		{
			public Collider a, b;
			public bool trigger;
		}
		class PairKey : IEqualityComparer<ValueTuple<Collider, Collider>>
		{
			public bool Equals(ValueTuple<Collider, Collider> p, ValueTuple<Collider, Collider> q)
			{
				return ReferenceEquals(p.Item1, q.Item1) && ReferenceEquals(p.Item2, q.Item2);
			}
			public int GetHashCode(ValueTuple<Collider, Collider> p)
			{
				return RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
			}
		}
		static Dictionary<ValueTuple<Collider, Collider>, Pair> s_Pairs = new Dictionary<ValueTuple<Collider, Collider>, Pair>(new PairKey());

		static bool _Dynamic(Rigidbody rb) { return rb != null && !rb.isKinematic; }

		// per-axis overlap of two boxes (negative: gap)
		static Vector3 _Overlap(Bounds p, Bounds q)
		{
			return Vector3.Min(p.max, q.max) - Vector3.Max(p.min, q.min);
		}

		// one fixed step: move the bodies, push moving ones out of solid colliders, then send the messages
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>())
				rb._Integrate(dt);

			List<Collider> cols = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) {
				if (c.enabled) {
					cols.Add(c);
					bodies.Add(c.attachedRigidbody);
				}
			}
			int cnt = cols.Count;
			Bounds[] bnd = new Bounds[cnt];
			bool[] dyn = new bool[cnt], trig = new bool[cnt];
			for (int i = 0; i < cnt; i++) {
				bnd[i] = cols[i].bounds;
				dyn[i] = _Dynamic(bodies[i]);
				trig[i] = cols[i].isTrigger;
			}

			// against fixed colliders, then moving against moving (twice, so stacks settle), then fixed again
			for (int pass = 0; pass < 4; pass++) {
				bool withDyn = pass == 1 || pass == 2;
				for (int i = 0; i < cnt; i++) {
					if (trig[i] || !dyn[i])
						continue;
					Bounds A = cols[i].bounds;
					for (int j = 0; j < cnt; j++) {
						if (trig[j] || ReferenceEquals(bodies[i], bodies[j]) || dyn[j] != withDyn || (dyn[j] && j < i))
							continue;
						Vector3 o = _Overlap(A, dyn[j] ? cols[j].bounds : bnd[j]);
						if (o.x > 0f && o.y > 0f && o.z > 0f) {
							_Separate(cols[i], bodies[i], cols[j], dyn[j] ? bodies[j] : null, bnd[j]);
							A = cols[i].bounds;
						}
					}
				}
			}
			for (int i = 0; i < cnt; i++)
				if (!(bodies[i] is null))
					bnd[i] = cols[i].bounds;

			List<Pair> now = new List<Pair>();
			for (int i = 0; i < cnt; i++) {
				for (int j = i + 1; j < cnt; j++) {
					bool trigger = trig[i] || trig[j];
					if ((bodies[i] is null && bodies[j] is null) || ReferenceEquals(bodies[i], bodies[j]) || (!trigger && !dyn[i] && !dyn[j]))
						continue;
					Vector3 o = _Overlap(bnd[i], bnd[j]);
					if (o.x < -SKIN || o.y < -SKIN || o.z < -SKIN)
						continue;
					Pair p;
					if (!s_Pairs.TryGetValue((cols[i], cols[j]), out p) || p.trigger != trigger) {
						p = new Pair { a = cols[i], b = cols[j], trigger = trigger };
						now.Add(p);
						_Send(p, "Enter");
					}
					else {
						now.Add(p);
						_Send(p, "Stay");
					}
				}
			}

			Dictionary<ValueTuple<Collider, Collider>, Pair> old = s_Pairs;
			s_Pairs = new Dictionary<ValueTuple<Collider, Collider>, Pair>(new PairKey());
			foreach (Pair p in now)
				s_Pairs[(p.a, p.b)] = p;
			foreach (Pair p in old.Values) {
				Pair q;
				if (!s_Pairs.TryGetValue((p.a, p.b), out q) || q != p)
					_Send(p, "Exit");
			}
		}

		// pushes collider a (of moving body ra) out of b along the axis of least overlap and removes the velocity
		// into it; a moving rb shares the push unless one side already rests on something fixed that way
		static void _Separate(Collider a, Rigidbody ra, Collider b, Rigidbody rb, Bounds B)
		{
			Bounds A = a.bounds;
			if (rb != null)
				B = b.bounds;
			Vector3 o = _Overlap(A, B);
			if (o.x <= 0f || o.y <= 0f || o.z <= 0f)
				return;
			int k = o.x < o.y ? (o.x < o.z ? 0 : 2) : (o.y < o.z ? 1 : 2);
			float s = A.center[k] < B.center[k] ? -1f : 1f;
			int along = 1 << (k * 2 + (s > 0f ? 0 : 1)), against = 1 << (k * 2 + (s > 0f ? 1 : 0));
			bool aFree = (ra.m_Blocked & along) == 0, bFree = rb != null && (rb.m_Blocked & against) == 0;
			if (!aFree && bFree) {	// only b can give way
				ra = rb;
				s = -s;
				against = along;
			}
			if (!aFree || !bFree)
				rb = null;
			Vector3 n = Vector3.zero, va = ra.velocity;
			n[k] = s;
			if (rb == null) {
				ra.transform.position += n * o[k];
				if (va[k] * s < 0f) {
					va[k] = 0f;
					ra.velocity = va;
				}
				ra.m_Blocked |= against;
				return;
			}
			ra.transform.position += n * (o[k] * 0.5f);
			rb.transform.position -= n * (o[k] * 0.5f);
			Vector3 vb = rb.velocity;
			if ((va[k] - vb[k]) * s < 0f) {
				float v = (va[k] * ra.mass + vb[k] * rb.mass) / (ra.mass + rb.mass);
				va[k] = vb[k] = v;
				ra.velocity = va;
				rb.velocity = vb;
			}
		}

		static void _Send(Pair p, string phase)
		{
			if (p.a == null || p.b == null)
				return;
			if (p.trigger) {
				_SendTo(p.a, "OnTrigger" + phase, p.b);
				_SendTo(p.b, "OnTrigger" + phase, p.a);
				return;
			}
			_SendTo(p.a, "OnCollision" + phase, _Collision(p.a, p.b));
			_SendTo(p.b, "OnCollision" + phase, _Collision(p.b, p.a));
		}

		// the message goes to the collider's object and to its body's object when that is another one
		static void _SendTo(Collider self, string msg, object arg)
		{
			if (self == null)
				return;
			GameObject go = self.gameObject;
			Rigidbody rb = self.attachedRigidbody;
			go.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
			if (rb != null && rb.gameObject != go)
				rb.gameObject.SendMessage(msg, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Collision _Collision(Collider self, Collider other)
		{
			Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			return new Collision {
				collider = other,
				relativeVelocity = (ro != null ? ro.m_StepVelocity : Vector3.zero) - (rs != null ? rs.m_StepVelocity : Vector3.zero) };
		}
	}
}
