// Stand-in for the RX helper library's random tools: RXRandom (ranges and picks from lists) and
// RXStockpile<T> (a bag of items, drawn without putting back, refilled when empty). Only the
// members the game calls. Unseeded: the slide game's draws differ from run to run.
using System;
using System.Collections.Generic;

/// <summary>Random numbers and picks for gameplay.</summary>
public static class RXRandom
{
	private static readonly object sync = new object();
	private static readonly Random random = new Random();

	/// <summary>A whole number from min up to max, max excluded (min when max is not above min).</summary>
	public static int Range(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		lock (sync)
		{
			return random.Next(min, max);
		}
	}

	/// <summary>A number from min up to max, max excluded.</summary>
	public static float Range(float min, float max)
	{
		double f;
		lock (sync)
		{
			f = random.NextDouble();
		}
		float value = (float)(min + (max - min) * f);
		// Rounding to float can land on max itself; keep it below.
		return (value >= max && max > min) ? MathF.BitDecrement(max) : value;
	}

	/// <summary>One element of the list, drawn evenly (default when empty).</summary>
	public static T GetRandom<T>(List<T> items)
	{
		if (items == null || items.Count == 0)
		{
			return default(T);
		}
		return items[Range(0, items.Count)];
	}
}

/// <summary>
/// A bag of items, each put in a number of times. GetRandomItem draws one evenly from what is
/// left; drawn with remove, it is taken out, and when the bag is empty it is filled again with
/// everything that was added.
/// </summary>
public class RXStockpile<T>
{
	// Every item as added, one entry per count.
	private readonly List<T> allItems = new List<T>();
	// The items still in the bag.
	private readonly List<T> items = new List<T>();

	/// <summary>Puts item in the bag count times.</summary>
	public void AddItem(T item, int count = 1)
	{
		for (int i = 0; i < count; i++)
		{
			allItems.Add(item);
			items.Add(item);
		}
	}

	/// <summary>
	/// One item drawn evenly from the bag (refilled first when empty); with shouldRemove it is
	/// taken out. Default when nothing was ever added.
	/// </summary>
	public T GetRandomItem(bool shouldRemove)
	{
		if (items.Count == 0)
		{
			items.AddRange(allItems);
			if (items.Count == 0)
			{
				return default(T);
			}
		}
		int index = RXRandom.Range(0, items.Count);
		T item = items[index];
		if (shouldRemove)
		{
			// The order of what is left does not matter, so the last one fills the gap.
			items[index] = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
		}
		return item;
	}
}
