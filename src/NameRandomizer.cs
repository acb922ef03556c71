/*
 * Builds a random name from a random prefix, adding a random suffix only when that prefix allows
 * one and suffixes exist.
 */
using UnityEngine;

[System.Serializable]
public class RandomTextEntry{
	public string value;
	public bool useSuffix;
}

public class NameRandomizer : ScriptableObject{
	public RandomTextEntry[] prefixes;
	public RandomTextEntry[] suffixes;
	public string GetRandomName(){
		var prefix = prefixes[Random.Range(0,prefixes.Length)];
		if (!prefix.useSuffix || suffixes.Length == 0){
			return prefix.value;
		}
		return prefix.value + " " + suffixes[Random.Range(0,suffixes.Length)].value;
	}
}
