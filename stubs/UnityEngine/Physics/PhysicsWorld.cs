// Stand-in for Unity's physics simulation step (2D and 3D): written for this project's headless build.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>The registry of colliders and bodies, and the fixed step: it moves the bodies, then finds the pairs of
	/// colliders that touch and sends the trigger and collision messages for them.</summary>
	internal static class PhysicsWorld
	{
		/// <summary>
		/// Gravity here is a fixed (0, -9.81) for both worlds, whereas Unity lets Physics.gravity
		/// and Physics2D.gravity be changed at run time.
		/// </summary>
		internal static readonly Vector2 gravity2D = new Vector2(0f, -9.81f);
		internal static readonly Vector3 gravity3D = new Vector3(0f, -9.81f, 0f);

		internal static readonly List<Collider2D> colliders2D = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies2D = new List<Rigidbody2D>();
		internal static readonly List<Collider> colliders3D = new List<Collider>();
		internal static readonly List<Rigidbody> bodies3D = new List<Rigidbody>();

		sealed class Contact2D
		{
			internal Collider2D a, b;
			internal bool trigger, entered;
		}

		static Dictionary<long, Contact2D> contacts2D = new Dictionary<long, Contact2D>();
		static HashSet<long> triggers3D = new HashSet<long>();

		static PhysicsWorld()
		{
			Host.physicsStep += Step;
			Host.ResetStatics += Reset;
		}

		/// <summary>Makes sure the step and the reset are subscribed.</summary>
		internal static void Init() { }

		static void Reset()
		{
			colliders2D.Clear(); bodies2D.Clear(); colliders3D.Clear(); bodies3D.Clear();
			contacts2D.Clear(); triggers3D.Clear();
			Physics2D.ResetSettings();
		}

		internal static void Add<T>(List<T> list, T item) where T : class
		{
			if (!list.Exists(x => ReferenceEquals(x, item))) list.Add(item);
		}

		internal static void Remove<T>(List<T> list, T item) where T : class { list.RemoveAll(x => ReferenceEquals(x, item)); }

		static long Key(Object a, Object b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

		static bool LiveObject(GameObject go) { return !Object.IsNull(go) && go.inScene && go.activeInHierarchy; }

		internal static bool Live(Collider2D c) { return !c.destroyed && c.enabled && LiveObject(c.gameObject); }

		internal static bool Live(Collider c) { return !c.destroyed && LiveObject(c.gameObject); }

		static void Step(float dt)
		{
			Step2D(dt);
			Step3D(dt);
		}

		struct Entry2D
		{
			internal Collider2D collider;
			internal Rigidbody2D body;
			internal Shape2D shape;
		}

		static void Step2D(float dt)
		{
			bodies2D.RemoveAll(b => b.destroyed);
			foreach (Rigidbody2D rb in bodies2D.ToArray())
				if (rb.Live()) rb.Step(dt);

			colliders2D.RemoveAll(c => c.destroyed);
			var live = new List<Entry2D>();
			foreach (Collider2D c in colliders2D)
				if (Live(c)) live.Add(new Entry2D { collider = c, body = c.attachedRigidbody, shape = c.WorldShape() });

			// Pairs need a body that moves (any non-static body for triggers, a dynamic one for collisions), as in Unity.
			var now = new Dictionary<long, Contact2D>();
			var order = new List<long>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Entry2D a = live[i], b = live[j];
					if (ReferenceEquals(a.collider.gameObject, b.collider.gameObject)) continue;
					if (a.body != null && ReferenceEquals(a.body, b.body)) continue;
					if (Physics2D.GetIgnoreLayerCollision(a.collider.gameObject.layer, b.collider.gameObject.layer)) continue;
					bool trigger = a.collider.isTrigger || b.collider.isTrigger;
					if (a.body == null && b.body == null) continue;
					if (!a.shape.Overlaps(b.shape)) continue;
					Entry2D lo = a.collider.GetInstanceID() < b.collider.GetInstanceID() ? a : b, hi = ReferenceEquals(lo.collider, a.collider) ? b : a;
					long key = Key(lo.collider, hi.collider);
					if (!contacts2D.TryGetValue(key, out Contact2D contact) || contact.trigger != trigger)
						contact = new Contact2D { a = lo.collider, b = hi.collider, trigger = trigger };
					now[key] = contact;
					order.Add(key);
				}

			var before = contacts2D;
			contacts2D = now;
			foreach (var pair in before)
			{
				Contact2D old = pair.Value;
				if (now.TryGetValue(pair.Key, out Contact2D still) && ReferenceEquals(still, old)) continue;
				if (old.entered && old.trigger) SendTrigger(old, "OnTriggerExit2D");
			}
			foreach (long key in order)
			{
				Contact2D contact = now[key];
				if (!Live(contact.a) || !Live(contact.b)) continue;
				if (!contact.entered)
				{
					contact.entered = true;
					if (contact.trigger) SendTrigger(contact, "OnTriggerEnter2D");
					else SendCollision(contact, "OnCollisionEnter2D");
				}
				else if (contact.trigger) SendTrigger(contact, "OnTriggerStay2D");
			}
		}

		static void SendTrigger(Contact2D c, string message)
		{
			Send(c.a.gameObject, c.a.attachedRigidbody, message, c.b);
			Send(c.b.gameObject, c.b.attachedRigidbody, message, c.a);
		}

		/// <summary>
		/// Solid contacts only ever get OnCollisionEnter2D here. Unity also sends OnCollisionStay2D
		/// and OnCollisionExit2D and pushes the bodies apart, and this step does neither.
		/// </summary>
		static void SendCollision(Contact2D c, string message)
		{
			Send(c.a.gameObject, c.a.attachedRigidbody, message, new Collision2D(c.b));
			Send(c.b.gameObject, c.b.attachedRigidbody, message, new Collision2D(c.a));
		}

		// To the collider's object, and to its body's object when that is another one, as Unity does.
		static void Send(GameObject own, Component body, string message, object arg)
		{
			if (LiveObject(own)) own.Deliver(message, arg);
			if (body != null && !ReferenceEquals(body.gameObject, own) && LiveObject(body.gameObject)) body.gameObject.Deliver(message, arg);
		}

		/// <summary>
		/// The 3D step sends only OnTriggerEnter for newly touching trigger pairs, never
		/// OnTriggerStay, OnTriggerExit or any collision message, unlike Unity.
		/// </summary>
		static void Step3D(float dt)
		{
			if (colliders3D.Count == 0 && bodies3D.Count == 0) return;
			bodies3D.RemoveAll(b => b.destroyed);
			foreach (Rigidbody rb in bodies3D.ToArray())
				if (!rb.destroyed && LiveObject(rb.gameObject)) rb.Step(dt);

			colliders3D.RemoveAll(c => c.destroyed);
			var live = new List<(Collider collider, Rigidbody body, Shape3D shape)>();
			foreach (Collider c in colliders3D)
				if (Live(c)) live.Add((c, c.Body(), c.WorldShape()));

			var now = new HashSet<long>();
			var entering = new List<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					var a = live[i];
					var b = live[j];
					if (!a.collider.isTrigger && !b.collider.isTrigger) continue;
					if (ReferenceEquals(a.collider.gameObject, b.collider.gameObject)) continue;
					if (a.body == null && b.body == null || a.body != null && ReferenceEquals(a.body, b.body)) continue;
					if (!a.shape.Overlaps(b.shape)) continue;
					long key = a.collider.GetInstanceID() < b.collider.GetInstanceID() ? Key(a.collider, b.collider) : Key(b.collider, a.collider);
					now.Add(key);
					if (!triggers3D.Contains(key)) entering.Add((a.collider, b.collider));
				}
			triggers3D = now;
			foreach (var (a, b) in entering)
			{
				if (!Live(a) || !Live(b)) continue;
				Send(a.gameObject, a.Body(), "OnTriggerEnter", b);
				Send(b.gameObject, b.Body(), "OnTriggerEnter", a);
			}
		}
	}
}
