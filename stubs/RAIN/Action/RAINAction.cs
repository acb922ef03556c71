// Stand-in for RAIN's custom action base class, its result and its attribute; written for this project's headless build.
using System;
using System.Reflection;
using RAIN.Core;
using RAIN.Representation;

namespace RAIN.Action
{
	public enum ActionResult { SUCCESS, RUNNING, FAILURE }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class RAINActionAttribute : Attribute
	{
		public RAINActionAttribute() { }
	}

	public class RAINAction
	{
		/// <summary>Called when the tree enters the action: on its first tick, and again after it last finished.</summary>
		public virtual void Start(AI ai) { }

		public virtual ActionResult Execute(AI ai) { return ActionResult.SUCCESS; }

		/// <summary>Called when the action finishes (SUCCESS or FAILURE) or the tree leaves it while RUNNING.</summary>
		public virtual void Stop(AI ai) { }

		// A fresh instance (its own private state) with the template's public fields, the values set in the tree.
		internal RAINAction Clone()
		{
			var copy = (RAINAction)Activator.CreateInstance(GetType());
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
			{
				object v = f.GetValue(this);
				if (v is Expression e) v = e.Copy();
				f.SetValue(copy, v);
			}
			return copy;
		}
	}
}
