using UnityEngine;
using System;
using System.Collections.Generic;

public static class StaticUtilities
{
	/// <summary>
	/// Every number from min to max (both included) that is not in exclude, in random order.
	/// For example (0, 13, {11, 12, 4}) gives the other eleven numbers of 0..13 shuffled.
	/// </summary>
	public static List<int> GetRandomNonRepeatingNumbers(int min, int max, int[] exclude)
	{
		List<int> numbers = new List<int>();
		for (int i = min; i <= max; i++)
		{
			if (Array.IndexOf(exclude, i) < 0)
			{
				numbers.Add(i);
			}
		}

		// Fisher-Yates shuffle; Random.Range with ints excludes the upper bound.
		for (int i = numbers.Count - 1; i > 0; i--)
		{
			int j = UnityEngine.Random.Range(0, i + 1);
			int temp = numbers[i];
			numbers[i] = numbers[j];
			numbers[j] = temp;
		}

		return numbers;
	}

	/// <summary>
	/// Shows or hides the whole object the component is on.
	/// </summary>
	public static void SetGameObjectActive(Component component, bool active)
	{
		component.gameObject.SetActive(active);
	}
}
