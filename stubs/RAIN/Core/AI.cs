// Stand-in for RAIN's AI: body, motor, working memory and the behaviour tree it ticks; written for this project's headless build.
using System;
using RAIN.BehaviorTrees;
using RAIN.Motion;
using UnityEngine;

namespace RAIN.Core
{
	[Serializable]
	public class AI
	{
		public GameObject Body;
		public BasicMotor Motor;
		public WorkingMemory WorkingMemory = new WorkingMemory();
		public float DeltaTime;

		/// <summary>The tree asset; each AI ticks its own copy, made in AIInit.</summary>
		public BTAsset BehaviorTree;

		BTNode tree;
		BTAsset treeSource;

		/// <summary>Makes this AI's own copy of the tree, with fresh action instances.</summary>
		public void AIInit()
		{
			treeSource = BehaviorTree;
			tree = BehaviorTree != null && BehaviorTree.root != null ? BehaviorTree.root.Copy() : null;
		}

		public void AIStart()
		{
			if (Motor != null) Motor.BodyInit();
		}

		public void AIUpdate(float deltaTime)
		{
			DeltaTime = deltaTime;
			if (treeSource != BehaviorTree) AIInit();
			if (Motor != null) Motor.UpdateMotionTransforms();
			if (tree != null) tree.Tick(this);
			if (Motor != null) Motor.ApplyMotionTransforms();
		}
	}
}
