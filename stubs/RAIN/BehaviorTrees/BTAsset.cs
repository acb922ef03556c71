// Stand-in for RAIN's behaviour tree asset: the tree of an AI rig prefab, which start/ builds in code; written for this project's headless build.
using UnityEngine;

namespace RAIN.BehaviorTrees
{
	/// <summary>An asset, so rig clones share it; each AI ticks its own copy (AI.AIInit).</summary>
	public class BTAsset : ScriptableObject
	{
		public BTNode root;

		public static BTAsset Create(string name, BTNode root)
		{
			var asset = CreateInstance<BTAsset>();
			asset.name = name;
			asset.root = root;
			return asset;
		}
	}
}
