// Stand-in for Unity's coroutines and yield instructions, stepped by the stand-in's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	/// <summary>
	/// WaitUntil is this stub's only custom wait, whereas Unity also offers WaitWhile and
	/// WaitForSecondsRealtime.
	/// </summary>
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Time, EndOfFrame, FixedUpdate, Routine }

		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal Wait wait;
		double resumeTime;
		Coroutine waitingOn;
		internal bool done;
		internal int steppedFrame;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		internal bool Ready(Wait phase)
		{
			if (done) return false;
			switch (wait)
			{
				case Wait.Time: return phase == Wait.Frame && Time.timeAsDouble >= resumeTime;
				case Wait.Routine: return phase == Wait.Frame && waitingOn.done;
				default: return phase == wait;
			}
		}

		internal void Step()
		{
			steppedFrame = Time.frameCount;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Stop(); Host.Report(e); return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y == null) { wait = Wait.Frame; return; }
				if (y is WaitForSeconds ws) { wait = Wait.Time; resumeTime = Time.timeAsDouble + ws.seconds; return; }
				if (y is WaitForEndOfFrame) { wait = Wait.EndOfFrame; return; }
				if (y is WaitForFixedUpdate) { wait = Wait.FixedUpdate; return; }
				if (y is Coroutine c) { wait = Wait.Routine; waitingOn = c; return; }
				if (y is CustomYieldInstruction cy) { if (cy.keepWaiting) { stack.Push(cy); wait = Wait.Frame; return; } continue; }
				if (y is IEnumerator nested) { stack.Push(nested); continue; }
				wait = Wait.Frame;
				return;
			}
		}
	}
}
