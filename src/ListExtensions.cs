using System.Collections.Generic;

/// <summary>
/// The game's in-place shuffle. It takes the Random to use, so it binds ahead of .NET's
/// Enumerable.Shuffle, which returns a shuffled copy instead.
/// </summary>
public static class ListExtensions
{
	/// <summary>
	/// Fisher-Yates shuffle of the list itself.
	/// </summary>
	public static void Shuffle<T>(this IList<T> list, System.Random random)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = random.Next(i + 1);
			T value = list[i];
			list[i] = list[j];
			list[j] = value;
		}
	}
}
