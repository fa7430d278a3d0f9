// Stand-in for the helper extensions the game's helper libraries added to engine and .NET types
// (RectTransform.SetSize, Color helpers, List<T> as a queue and stack) and the [MakeButton]
// attribute of their editor tools. The game calls them without a using line, so they are in the
// global namespace. Only the members the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Extension helpers on engine and .NET types.</summary>
public static class HelperExtensions
{
	/// <summary>Sets the rect's size: sizeDelta becomes (width, height).</summary>
	public static void SetSize(this RectTransform rectTransform, float width, float height)
	{
		rectTransform.sizeDelta = new Vector2(width, height);
	}

	/// <summary>The same colour with alpha replaced.</summary>
	public static Color CloneWithNewAlpha(this Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}

	/// <summary>The colour with r, g and b multiplied by factor (below 1: darker); alpha kept.</summary>
	public static Color Multiply(this Color color, float factor)
	{
		return new Color(color.r * factor, color.g * factor, color.b * factor, color.a);
	}

	/// <summary>"RRGGBB" in upper-case hex, as rich text's &lt;color=#...&gt; takes it.</summary>
	public static string ToHexString(this Color color)
	{
		return HexByte(color.r) + HexByte(color.g) + HexByte(color.b);
	}

	/// <summary>"RRGGBBAA" in upper-case hex.</summary>
	public static string ToHexStringWithAlpha(this Color color)
	{
		return HexByte(color.r) + HexByte(color.g) + HexByte(color.b) + HexByte(color.a);
	}

	/// <summary>Takes the first item out of the list and returns it (default when empty).</summary>
	public static T Shift<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		T item = list[0];
		list.RemoveAt(0);
		return item;
	}

	/// <summary>Adds the item at the end (the top, when the list is used as a stack).</summary>
	public static void Push<T>(this List<T> list, T item)
	{
		list.Add(item);
	}

	/// <summary>Takes the last item out of the list and returns it (default when empty).</summary>
	public static T Pop<T>(this List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		T item = list[list.Count - 1];
		list.RemoveAt(list.Count - 1);
		return item;
	}

	// A 0..1 channel as two hex digits, rounded to the nearest of 0..255.
	private static string HexByte(float channel)
	{
		float clamped = channel < 0f ? 0f : (channel > 1f ? 1f : channel);
		return ((int)Math.Round(clamped * 255f, MidpointRounding.AwayFromZero)).ToString("X2");
	}
}

/// <summary>
/// Marks a method that the editor showed as a button in the inspector. Nothing reads it outside
/// the editor.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class MakeButtonAttribute : Attribute
{
}
