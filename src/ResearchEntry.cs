/*
 * Tracks how far one ResearchPath has been unlocked, where -1 means no level, and reads that
 * path's per-level values at the current level.
 */
using UnityEngine;

public class ResearchEntry
{
	public int currentUnlockLevel;
	public ResearchPath researchPath;

	public ResearchEntry(ResearchPath path)
	{
		this.researchPath = path;
		currentUnlockLevel = -1;
		//Handle starting unlocks
		for(int i = 0; i < researchPath.startingUnlocks.Length; i++)
		{
			if(researchPath.startingUnlocks.Length > i && researchPath.startingUnlocks[i])
			{
				currentUnlockLevel = i;
			}
			else
			{
				break;
			}
		}
	}

	public void UnlockLevel(int level)
	{
		currentUnlockLevel = level;
	}

	/// <summary>
	/// The argument is the level being unlocked, usually the current level plus one.
	/// </summary>
	public int GetRequiredResearch(int levelBeingUnlocked)
	{
		return researchPath.researchCosts[levelBeingUnlocked];
	}

	public bool IsFinished()
	{
		// The number of names sets the level count: with 4 names, level 3 is finished.
		return (currentUnlockLevel >= researchPath.researchNames.Length - 1);
	}

	public int CurrentIntValue()
	{
		// Returns -1 here while GetIntValue returns 0; CanBuildType relies on -1 refusing rank 0.
		if(currentUnlockLevel == -1)
		{
			return -1;
		}
		// Levels past the end of intValues reuse its last value.
		return researchPath.intValues[Mathf.Min(currentUnlockLevel, researchPath.intValues.Length-1)];
	}

	public float GetFloatValue()
	{
		if(currentUnlockLevel < 0)
		{
			return 0;
		}
		return researchPath.floatValues[Mathf.Min(currentUnlockLevel, researchPath.floatValues.Length-1)];
	}

	public int GetIntValue()
	{
		if(currentUnlockLevel < 0)
		{
			return 0;
		}
		return researchPath.intValues[Mathf.Min(currentUnlockLevel, researchPath.intValues.Length-1)];
	}
}
