/*
 * Holds one grid cell's column, row and occupying chip, and colors its background images from the
 * current theme when initialized.
 */
using System;
using UnityEngine;
using MelriRen;
using UnityEngine.UI;

public class PuzCell : MonoBehaviour 
{
	public Image patternBg;
	public Image bg;

	[NonSerialized]
	public int col;
	[NonSerialized]
	public int row;

	[NonSerialized]
	public SlideChip chip;

	[NonSerialized]
	public bool isOn;

	public void Init(int col, int row)
	{
		this.col = col;
		this.row = row;

		// Cells whose column and row share parity are on, e.g. (0,0) and (1,1) but not (1,0),
		// giving a checkerboard.
		isOn = col % 2 == row % 2;

		if (patternBg != null)
		{
			patternBg.color = Theme.current.checkerboardBgColor;
		}

		bg.color = Theme.current.checkerboardColor;
	}
}
