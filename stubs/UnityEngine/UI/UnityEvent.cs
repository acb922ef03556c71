// Stand-in for Unity's UnityEvent: inspector (persistent) listeners kept as serialized records that Instantiate
// copies; written for this project's headless build.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
	public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

	/// <summary>One inspector listener: a target, a method name and, unless the event's own argument is passed, the
	/// argument set in the inspector.</summary>
	[Serializable]
	public class PersistentCall
	{
		public Object target;
		public string methodName;
		public PersistentListenerMode mode;
		public Object objectArgument;
		public int intArgument;
		public float floatArgument;
		public string stringArgument;
		public bool boolArgument;

		internal object Argument(object[] eventArgs)
		{
			switch (mode)
			{
				case PersistentListenerMode.Object: return objectArgument;
				case PersistentListenerMode.Int: return intArgument;
				case PersistentListenerMode.Float: return floatArgument;
				case PersistentListenerMode.String: return stringArgument;
				case PersistentListenerMode.Bool: return boolArgument;
				case PersistentListenerMode.EventDefined: return eventArgs.Length > 0 ? eventArgs[0] : null;
				default: return null;
			}
		}

		internal void Invoke(object[] eventArgs)
		{
			if (Object.IsNull(target) || string.IsNullOrEmpty(methodName)) return;
			bool takesNone = mode == PersistentListenerMode.Void || (mode == PersistentListenerMode.EventDefined && eventArgs.Length == 0);
			object arg = takesNone ? null : Argument(eventArgs);
			MethodInfo method = Find(target.GetType(), methodName, takesNone, arg);
			// An event's own argument goes to a method that takes it; a method that takes none is called without it.
			if (method == null && mode == PersistentListenerMode.EventDefined && !takesNone)
				method = Find(target.GetType(), methodName, takesNone = true, null);
			if (method == null)
			{
				Debug.LogError("UnityEvent: " + target.GetType().Name + "." + methodName + " couldn't be called.");
				return;
			}
			UnityEventBase.Call(() => method.Invoke(target, takesNone ? null : new[] { arg }));
		}

		// Public methods as the inspector lists them, then the message methods that Messages finds.
		static MethodInfo Find(Type type, string name, bool takesNone, object arg)
		{
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
				if (m.Name == name && !m.IsGenericMethodDefinition && Fits(m, takesNone, arg)) return m;
			MethodInfo found = typeof(Component).IsAssignableFrom(type) ? Messages.Find(type, name, arg) : null;
			return found != null && Fits(found, takesNone, arg) ? found : null;
		}

		static bool Fits(MethodInfo m, bool takesNone, object arg)
		{
			var ps = m.GetParameters();
			if (takesNone) return ps.Length == 0;
			return ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg));
		}
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> persistentCalls = new List<PersistentCall>();

		/// <summary>Adds an inspector listener, as start/ wires a scene: the method is given the event's own argument if
		/// it takes one, else it is called with none.</summary>
		public void AddPersistentListener(Object target, string methodName)
		{
			persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, mode = PersistentListenerMode.EventDefined });
		}

		/// <summary>Adds an inspector listener with a fixed argument: an int, float, string, bool or Object.</summary>
		public void AddPersistentListener(Object target, string methodName, object argument)
		{
			var call = new PersistentCall { target = target, methodName = methodName };
			switch (argument)
			{
				case int i: call.mode = PersistentListenerMode.Int; call.intArgument = i; break;
				case float f: call.mode = PersistentListenerMode.Float; call.floatArgument = f; break;
				case string s: call.mode = PersistentListenerMode.String; call.stringArgument = s; break;
				case bool b: call.mode = PersistentListenerMode.Bool; call.boolArgument = b; break;
				case Object o: call.mode = PersistentListenerMode.Object; call.objectArgument = o; break;
				case null: call.mode = PersistentListenerMode.Object; break;
				default: throw new ArgumentException("A persistent argument is an int, float, string, bool or Object.");
			}
			persistentCalls.Add(call);
		}

		protected void InvokeCalls(params object[] args)
		{
			foreach (PersistentCall call in persistentCalls.ToArray()) call.Invoke(args);
		}

		// A listener's exception reaches the caller of Invoke as itself, as in Unity.
		internal static void Call(Func<object> call)
		{
			try { call(); }
			catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void Invoke() { InvokeCalls(); }
	}

	[Serializable]
	public abstract class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0) { InvokeCalls(arg0); }
	}
}
