/*
 * Hands out palette entries: prime entries made from the theme's word colors, then a hundred
 * non-prime copies of those colors. GetColor draws prime entries before non-prime ones and records
 * each as used, while ReleaseColor returns an entry to the list matching its isPrime flag.
 */
using System.Collections.Generic;
using UnityEngine;
using MelriRen;
using UnityEngine.UI;

public class PuzColorPool 
{
	public List<PuzColor> primeColors = new List<PuzColor>();
	public List<PuzColor> nonPrimeColors = new List<PuzColor>();

	public List<PuzColor> usedColors = new List<PuzColor>();

	public PuzColorPool()
	{
		Reset();
	}

	public void Reset()
	{
		int primeCount = Theme.current.wordColors.Length;

		int index = 0;

		for (int i = 0; i < primeCount; i++)
		{
			var col = new PuzColor();
			col.color = Theme.current.wordColors[i];
			col.isPrime = true;
			col.index = index;

			primeColors.Add(col);

			index++;
		}

		// Indices continue after the prime ones; with 4 theme colors, non-prime entries get
		// indices 4 to 103 and colors 0,1,2,3,0,... in turn.
		for (int i = 0; i < 100; i++)
		{
			var primeCol = primeColors[i % primeCount];

			var col = new PuzColor();
			col.color = primeCol.color;
			col.isPrime = false;
			col.index = index;

			nonPrimeColors.Add(col);

			index++;
		}
	}

	public PuzColor GetColor()
	{
		PuzColor col = null;
		
		if (primeColors.Count > 0)
		{
			col = primeColors.Shift();
		}
		else if (nonPrimeColors.Count > 0)
		{
			col = nonPrimeColors.Shift();
		}
		
		// With both lists empty, a default PuzColor is still returned and tracked as used.
		if (col == null)
		{
			Debug.LogWarning("we ran out of colors!");
			col = new PuzColor();
		}

		usedColors.Add(col);

		return col;
	}

	public void ReleaseColor(PuzColor color)
	{
		usedColors.Remove(color);

		if (color.isPrime)
		{
			primeColors.Add(color);
		}
		else
		{
			nonPrimeColors.Add(color);
		}
	}
}

public class PuzColor
{
	public Color color;
	public bool isPrime;
	public int index;
}
