// Stand-in for RAIN's BasicMotor: the motor hooks the AI calls, which the game's CustomMotor overrides; written for this project's headless build.
namespace RAIN.Motion
{
	public class BasicMotor
	{
		/// <summary>Called from AIStart.</summary>
		public virtual void BodyInit() { }

		/// <summary>Called at the start of each AIUpdate, before the tree is ticked.</summary>
		public virtual void UpdateMotionTransforms() { }

		public virtual bool Move() { return false; }

		public virtual bool Face() { return false; }

		public virtual void Stop() { }

		/// <summary>Called at the end of each AIUpdate, after the tree is ticked.</summary>
		public virtual void ApplyMotionTransforms() { }
	}
}
