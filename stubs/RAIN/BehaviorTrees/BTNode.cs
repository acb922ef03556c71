// Stand-in for RAIN's behaviour tree nodes: sequence, selector, constraint and action; written for this project's headless build.
using System;
using System.Collections.Generic;
using System.Linq;
using RAIN.Action;
using RAIN.Core;

namespace RAIN.BehaviorTrees
{
	public abstract class BTNode
	{
		public string name = "";

		/// <summary>Runs the node once; a RUNNING node is resumed on the next tick.</summary>
		public abstract ActionResult Tick(AI ai);

		/// <summary>Leaves a RUNNING node: running actions get Stop.</summary>
		public virtual void Abort(AI ai) { }

		internal virtual BTNode Copy() { return (BTNode)MemberwiseClone(); }

		public override string ToString() { return GetType().Name + (name != "" ? " " + name : ""); }
	}

	/// <summary>Ticks its children in order until one fails (FAILURE) or all succeed (SUCCESS).</summary>
	public class BTSequence : BTNode
	{
		public List<BTNode> children;
		int current;

		public BTSequence(params BTNode[] children) { this.children = children.ToList(); }

		public override ActionResult Tick(AI ai)
		{
			while (current < children.Count)
			{
				ActionResult r = children[current].Tick(ai);
				if (r == ActionResult.RUNNING) return r;
				if (r == ActionResult.FAILURE) { current = 0; return r; }
				current++;
			}
			current = 0;
			return ActionResult.SUCCESS;
		}

		public override void Abort(AI ai)
		{
			if (current < children.Count) children[current].Abort(ai);
			current = 0;
		}

		internal override BTNode Copy()
		{
			var copy = (BTSequence)base.Copy();
			copy.children = children.Select(c => c.Copy()).ToList();
			copy.current = 0;
			return copy;
		}
	}

	/// <summary>Ticks its children in order until one does not fail (its result), or all fail (FAILURE).</summary>
	public class BTSelector : BTNode
	{
		public List<BTNode> children;
		int current;

		public BTSelector(params BTNode[] children) { this.children = children.ToList(); }

		public override ActionResult Tick(AI ai)
		{
			while (current < children.Count)
			{
				ActionResult r = children[current].Tick(ai);
				if (r == ActionResult.RUNNING) return r;
				if (r == ActionResult.SUCCESS) { current = 0; return r; }
				current++;
			}
			current = 0;
			return ActionResult.FAILURE;
		}

		public override void Abort(AI ai)
		{
			if (current < children.Count) children[current].Abort(ai);
			current = 0;
		}

		internal override BTNode Copy()
		{
			var copy = (BTSelector)base.Copy();
			copy.children = children.Select(c => c.Copy()).ToList();
			copy.current = 0;
			return copy;
		}
	}

	/// <summary>A condition on working memory, checked on every tick: while it holds, the children run as a sequence
	/// (SUCCESS with none); when it fails, FAILURE (a running child is stopped).</summary>
	public class BTConstraint : BTSequence
	{
		public Func<WorkingMemory, bool> condition;

		public BTConstraint(Func<WorkingMemory, bool> condition, params BTNode[] children) : base(children) { this.condition = condition; }

		public override ActionResult Tick(AI ai)
		{
			if (condition != null && !condition(ai.WorkingMemory))
			{
				Abort(ai);
				return ActionResult.FAILURE;
			}
			return base.Tick(ai);
		}
	}

	/// <summary>Runs a RAINAction: Start when entered, Execute on each tick, Stop when it finishes or is left.</summary>
	public class BTAction : BTNode
	{
		public RAINAction action;
		bool started;

		public BTAction(RAINAction action) { this.action = action; name = action != null ? action.GetType().Name : ""; }

		public override ActionResult Tick(AI ai)
		{
			if (!started)
			{
				action.Start(ai);
				started = true;
			}
			ActionResult r = action.Execute(ai);
			if (r != ActionResult.RUNNING)
			{
				started = false;
				action.Stop(ai);
			}
			return r;
		}

		public override void Abort(AI ai)
		{
			if (!started) return;
			started = false;
			action.Stop(ai);
		}

		internal override BTNode Copy()
		{
			var copy = (BTAction)base.Copy();
			copy.action = action.Clone();
			copy.started = false;
			return copy;
		}
	}
}
