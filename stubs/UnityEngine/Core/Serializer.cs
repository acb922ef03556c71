// Part of the Unity stand-in: which fields Unity serializes, the defaults it gives them, and the copy Instantiate makes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Serializer
	{
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			lock (cache)
			{
				if (cache.TryGetValue(type, out var fields)) return fields;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetFields(All).Where(IsSerialized));
				return cache[type] = list.ToArray();
			}
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			// Auto-property backing fields are always skipped here, even under [field:
			// SerializeField], which Unity serializes.
			if (f.Name.Contains("<")) return false;
			if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType()) && !t.GetElementType().IsArray;
			// A List of lists or arrays, or an array of lists, passes here, though Unity
			// serializes none of these; only an array of arrays is refused.
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			// [SerializeReference] gets no handling here: interface and abstract field types are
			// refused even where Unity would store them by reference.
			if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
			bool marked = t.IsDefined(typeof(SerializableAttribute), false);
			if (t.IsValueType) return t.Assembly == typeof(Object).Assembly || marked;
			return marked;
		}

		static bool IsPlainClass(Type t)
		{
			return !t.IsValueType && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
		}

		// Unity gives serialized fields values where the code leaves them null: "" for strings, empty arrays and
		// lists, new instances of plain serializable classes.
		internal static void InitFields(object target, int depth = 0)
		{
			if (depth > 7) return;
			foreach (FieldInfo f in Fields(target.GetType()))
			{
				object v = f.GetValue(target);
				Type t = f.FieldType;
				if (v == null)
				{
					if (t == typeof(string)) v = "";
					else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
					else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(t);
					else if (IsPlainClass(t) && depth < 7 && t.GetConstructor(Type.EmptyTypes) != null) v = Activator.CreateInstance(t);
					else continue;
					f.SetValue(target, v);
				}
				if (IsPlainClass(t) && v != null) InitFields(v, depth + 1);
			}
		}

		internal static void CopyFields(object from, object to, Func<Object, Object> map, int depth = 0)
		{
			foreach (FieldInfo f in Fields(from.GetType()))
				f.SetValue(to, Copy(f.GetValue(from), f.FieldType, map, depth));
		}

		static object Copy(object v, Type declared, Func<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map(o);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return v;
			if (depth > 7) return null;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(Copy(a.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return copy;
			}
			if (v is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in list) copy.Add(Copy(item, t.GetGenericArguments()[0], map, depth + 1));
				return copy;
			}
			object clone = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, clone, map, depth + 1);
			return clone;
		}
	}
}
