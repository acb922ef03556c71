// Part of the Unity stand-in: finds and calls the message methods (Awake, Update, SendMessage targets) by name.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly ConcurrentDictionary<(Type, string), MethodInfo> cache = new ConcurrentDictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find(Type type, string name)
		{
			return cache.GetOrAdd((type, name), key =>
			{
				for (Type t = key.Item1; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods(All | BindingFlags.DeclaredOnly))
						if (m.Name == key.Item2 && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) return m;
				return null;
			});
		}

		internal static MethodInfo Find(Type type, string name, object arg)
		{
			MethodInfo m = Find(type, name);
			if (m == null) return null;
			var ps = m.GetParameters();
			if (ps.Length == 1 && arg != null && !ps[0].ParameterType.IsInstanceOfType(arg)) return null;
			return m;
		}

		internal static object Invoke(Component target, MethodInfo m, object arg)
		{
			var ps = m.GetParameters();
			object result;
			try
			{
				result = m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			catch (TargetInvocationException e)
			{
				Host.Report(e.InnerException);
				return null;
			}
			if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			return result;
		}
	}
}
