// Stand-in for RAIN's AIRig: the component that holds an AI; written for this project's headless build.
using UnityEngine;

namespace RAIN.Core
{
	public class AIRig : MonoBehaviour
	{
		public AI AI = new AI();

		public void AIAwake()
		{
			AI.AIInit();
		}

		public void AIStart()
		{
			AI.AIStart();
		}

		/// <summary>One think: the behaviour tree is ticked once with this frame's delta time.</summary>
		public void AIUpdate()
		{
			AI.AIUpdate(Time.deltaTime);
		}
	}
}
