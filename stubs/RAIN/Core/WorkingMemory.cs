// Stand-in for RAIN's working memory: named values that actions write and the tree reads; written for this project's headless build.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace RAIN.Core
{
	public class WorkingMemory
	{
		readonly Dictionary<string, object> items = new Dictionary<string, object>();

		public void SetItem<T>(string name, T value)
		{
			if (name == null) return;
			items[name] = value;
		}

		public object GetItem(string name)
		{
			return name != null && items.TryGetValue(name, out object value) ? value : null;
		}

		/// <summary>The value as T (numbers and enums convert); default(T) when the item is not set.</summary>
		public T GetItem<T>(string name)
		{
			return Convert<T>(GetItem(name));
		}

		internal static T Convert<T>(object value)
		{
			if (value == null) return default(T);
			if (value is T t) return t;
			Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type.IsEnum) return (T)Enum.ToObject(type, value);
			if (value.GetType().IsEnum) value = System.Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
			return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
