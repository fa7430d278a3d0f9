// Stand-in for the developer's helper library (MBUtils, MBPrng): a log to standard error, and a
// seeded pseudo-random generator with a stack of seeds shared by the puzzle generator's worker
// threads. Only the members the game calls.
using System;
using System.Collections.Generic;

/// <summary>Debug logging.</summary>
public static class MBUtils
{
	/// <summary>Writes the message as one line to standard error.</summary>
	public static void Log(string message)
	{
		Console.Error.WriteLine(message);
	}
}

/// <summary>
/// A pseudo-random generator whose draws are the same for the same seed on every machine.
/// PushSeed starts a new sequence from a seed and keeps the one in use; PopSeed returns to the
/// kept sequence where it stopped. One generator for the process, shared by every thread; each
/// call is atomic (locked).
/// </summary>
public static class MBPrng
{
	private static readonly object sync = new object();
	private static readonly Stack<ulong> savedStates = new Stack<ulong>();
	// Unseeded, the sequence starts from the clock.
	private static ulong state = Scramble((ulong)DateTime.UtcNow.Ticks);

	/// <summary>Starts drawing from seed, keeping the current sequence for PopSeed.</summary>
	public static void PushSeed(int seed)
	{
		lock (sync)
		{
			savedStates.Push(state);
			state = Scramble((ulong)(uint)seed);
		}
	}

	/// <summary>Returns to the sequence in use before the last PushSeed. Does nothing with no seed pushed.</summary>
	public static void PopSeed()
	{
		lock (sync)
		{
			if (savedStates.Count > 0)
			{
				state = savedStates.Pop();
			}
		}
	}

	/// <summary>A whole number from 0 to n - 1 (0 when n is 0 or less).</summary>
	public static int Int(int n)
	{
		if (n <= 0)
		{
			return 0;
		}
		lock (sync)
		{
			return (int)(((ulong)NextUInt32() * (ulong)n) >> 32);
		}
	}

	/// <summary>A whole number from min to max, both included (min when max is not above min).</summary>
	public static int Range(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		lock (sync)
		{
			ulong span = (ulong)((long)max - min + 1);
			return (int)(min + (long)((NextUInt32() * span) >> 32));
		}
	}

	/// <summary>One element of the array, drawn evenly (default when empty).</summary>
	public static T GetPseudoRandom<T>(T[] items)
	{
		return Pick(items);
	}

	/// <summary>One element of the list, drawn evenly (default when empty).</summary>
	public static T GetPseudoRandom<T>(List<T> items)
	{
		return Pick(items);
	}

	private static T Pick<T>(IList<T> items)
	{
		if (items == null || items.Count == 0)
		{
			return default(T);
		}
		return items[Int(items.Count)];
	}

	// One step of a 64-bit splitmix sequence; the high 32 bits of the mixed state are the draw.
	// Called under the lock.
	private static uint NextUInt32()
	{
		state += 0x9E3779B97F4A7C15UL;
		return (uint)(Scramble(state) >> 32);
	}

	private static ulong Scramble(ulong z)
	{
		z = (z ^ (z >> 30)) * 0xBF58476D1CE4E5B9UL;
		z = (z ^ (z >> 27)) * 0x94D049BB133111EBUL;
		return z ^ (z >> 31);
	}
}
