using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;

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

	#region Hierarchy and component copying

	/// <summary>
	/// Returns the T on each direct child of parent (not deeper), skipping inactive children
	/// unless includeInactive.
	/// </summary>
	public static T[] GetFirstChildren<T>(Transform parent, bool includeInactive) where T : Component
	{
		List<T> found = new List<T>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (!includeInactive && !child.gameObject.activeInHierarchy)
				continue;
			T component = child.GetComponent<T>();
			if (component != null)
				found.Add(component);
		}
		return found.ToArray();
	}

	/// <summary>
	/// Adds a new T to target and copies source's values onto it: its public fields, its
	/// serialized private fields and its public read/write properties, down to the engine's
	/// base classes.
	/// </summary>
	public static T AddComponent<T>(GameObject target, T source) where T : Component
	{
		T copy = target.AddComponent<T>();
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = source.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
		{
			foreach (FieldInfo field in type.GetFields(flags))
			{
				if (field.IsPublic || field.IsDefined(typeof(SerializeField), true))
					field.SetValue(copy, field.GetValue(source));
			}
			foreach (PropertyInfo property in type.GetProperties(flags))
			{
				if (property.GetGetMethod() != null && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
					property.SetValue(copy, property.GetValue(source, null), null);
			}
		}
		return copy;
	}

	/// <summary>
	/// Depth-first search of parent's descendants for the first one named name, or null.
	/// </summary>
	public static Transform FindDeepChild(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.name == name)
				return child;
			Transform found = FindDeepChild(child, name);
			if (found != null)
				return found;
		}
		return null;
	}

	/// <summary>
	/// Gives target the local position, rotation and scale of source.
	/// </summary>
	public static void CopyLocalTransformValues(Transform target, Transform source)
	{
		target.localPosition = source.localPosition;
		target.localRotation = source.localRotation;
		target.localScale = source.localScale;
	}

	#endregion

	/// <summary>
	/// Puts target where source is: same world position, rotation and local scale.
	/// </summary>
	public static void CopyTransformValues(Transform target, Transform source)
	{
		target.position = source.position;
		target.rotation = source.rotation;
		target.localScale = source.localScale;
	}

	/// <summary>
	/// Shows or hides the component's whole object.
	/// </summary>
	public static void SetGameObjectActive(Component component, bool active)
	{
		component.gameObject.SetActive(active);
	}
}
