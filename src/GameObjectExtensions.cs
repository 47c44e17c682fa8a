/*
 * Adds GetActive to GameObject, true only when it and every parent are active.
 */
using UnityEngine;

public static class GameObjectExtensions
{
	public static bool GetActive(this GameObject target)
	{
		return target.activeInHierarchy;
	}
}
