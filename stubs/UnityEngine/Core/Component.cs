// Stand-in for Unity's Component, Behaviour and MonoBehaviour: coroutines and the messages the loop sends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } internal set { owner = value; } }
		public Transform transform { get { return owner.transform; } }
		public string tag { get { return owner.tag; } set { owner.tag = value; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		internal virtual void Added() { }
		internal virtual void Removed() { }

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public Component GetComponent(Type type) { return owner.GetComponent(type); }
		public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return owner.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type type) { return owner.GetComponentInParent(type); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return owner.GetComponentsInParent<T>(includeInactive); }

		/// <summary>
		/// Only this overload is here, whereas Unity's Component also offers SendMessage with just
		/// a method name and with SendMessageOptions.
		/// </summary>
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awoken;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				bool wasLive = isActiveAndEnabled && awoken;
				isEnabled = value;
				if (owner == null || !owner.inScene || !owner.activeInHierarchy) return;
				if (!awoken) return;
				if (!wasLive && value) Host.SendMessage(this, "OnEnable");
				else if (wasLive && !value) Host.SendMessage(this, "OnDisable");
			}
		}

		internal void SetEnabledQuietly(bool value) { isEnabled = value; }

		public bool isActiveAndEnabled { get { return isEnabled && owner != null && owner.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal bool started;

		public static void print(object message) { Debug.Log(message); }

		/// <summary>
		/// Only the IEnumerator overload is here; Unity's MonoBehaviour can also start a coroutine
		/// by method name and stop one by StopCoroutine.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			coroutines.Add(co);
			co.Step();
			return co;
		}

		public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) c.Stop(); }
	}
}
