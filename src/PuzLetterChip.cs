/*
 * A tappable letter of either the left or the top word. It reads its letter and bits from the
 * owning screen's puzzle data by word side and index, and forwards taps to the parent PuzScreen.
 * UpdateState uses the check color while selected, or its word's color otherwise, and shows its
 * linked highlight line only while selected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriRen;
using TMPro;
using DG.Tweening;

public class PuzLetterChip : MonoBehaviour 
{
	public ChipButton bg;
	public TextMeshProUGUI label;

	[NonSerialized]
	public PuzScreen puzScreen;

	[NonSerialized]
	public bool isLeftWord;

	[NonSerialized]
	public int letterIndex;

	[NonSerialized]
	public bool isSelected;

	[NonSerialized]
	public PuzHighlightLine line;

	public void Init(PuzScreen puzScreen, bool isLeftWord, int letterIndex)
	{
		this.puzScreen = puzScreen;
		this.isLeftWord = isLeftWord;
		this.letterIndex = letterIndex;

		label.text = GetLetter();
		
		label.color = Theme.current.textColorMediumButton;

		// Removing before adding keeps repeated Init calls from subscribing OnClick twice.
		bg.OnDown -= OnClick;
		bg.OnDown += OnClick;
		
		UpdateState();
	}

	public void UpdateState()
	{
		if (line != null)
			line.gameObject.SetActive(isSelected);

		if (isSelected)
		{
			bg.color = Theme.current.checkColor;
		}
		else
		{
			if (isLeftWord)
				bg.color = Theme.current.leftWordColor;
			else
				bg.color = Theme.current.topWordColor;
		}
	}

	public void OnClick()
	{
		PuzScreen pz = GetComponentInParent<PuzScreen>();
		pz.OnTapLetterChip(this);
	}

	public string GetLetter()
	{
		return puzScreen.puzzleData.GetWord(isLeftWord)[letterIndex].ToString();
	}

	public long GetBits()
	{
		return puzScreen.puzzleData.GetBits(isLeftWord)[letterIndex];
	}
}
