using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes a random item out of a list, so it cannot be taken twice.
/// </summary>
public static class TakeRandom<T>
{
	public static T From(List<T> items)
	{
		int index = Random.Range (0, items.Count);
		T item = items[index];
		items.RemoveAt (index);
		return item;
	}
}
