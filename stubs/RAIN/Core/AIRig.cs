// Stand-in for RAIN's AIRig: the component that holds an AI; written for this project's headless build.
using UnityEngine;

namespace RAIN.Core
{
	public class AIRig : MonoBehaviour
	{
		public AI AI = new AI();

		/// <summary>When set, Awake, Start and Update drive the AI; otherwise its owner calls AIAwake, AIStart and
		/// AIUpdate itself, as the game's ShipAi and CampaignFleetAi do.</summary>
		public bool UseUnityMessages;

		void Awake()
		{
			if (UseUnityMessages) AIAwake();
		}

		void Start()
		{
			if (UseUnityMessages) AIStart();
		}

		void Update()
		{
			if (UseUnityMessages) AIUpdate();
		}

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
