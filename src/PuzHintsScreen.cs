/*
 * Shows a puzzle's solution words one at a time as hints. Init restores how many are revealed from
 * the saved solution set, UpdateHintList redraws the list, and each hint click reveals one more
 * word, stores the new index on the puzzle data and saves its pack.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriRen;
using TMPro;
using System.Text;

public class PuzHintsScreen : MonoBehaviour 
{
	public NavBar navBar;
	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI instructionsLabel;
	public TextMeshProUGUI hintLabel;

	public ChipButton hintButton;

	[NonSerialized]
	public PuzzleData puzData;

	public float hintSpacing = 20;

	[NonSerialized]
	public int hintIndex = -1;

	void Awake()
	{
		hintIndex = -1;
	}

	public void Init(PuzzleData puzzleData)
	{
		puzData = puzzleData;

		navBar.label.text = puzzleData.wordLeft + " " + puzzleData.wordTop;
		navBar.backButton.OnClick = OnBackClick;
		hintButton.OnClick = OnShowHintClick;

		hintButton.color = Theme.current.returnButtonColor;
		titleLabel.color = Theme.current.textColorStrong;
		instructionsLabel.color = Theme.current.textColorStrong;

		var ss = puzData.solutionSet;

		// No solution set means no hints yet; -1 masks every word.
		hintIndex = (ss == null) ? -1 : ss.hintIndex;

		UpdateHintList();
	}
	
	void UpdateHintList()
	{
		StringBuilder sb = new StringBuilder();

		for (int i = 0; i < puzData.sourceSolution.words.Count; i++)
		{
			var word = puzData.sourceSolution.words[i];

			if (i > 0)
				sb.Append("\n");

			// With hintIndex 1, words 0 and 1 show in full in the strong color, while a later word
			// such as CAT shows as ??? in the medium color, using rich-text color tags.
			if (i <= hintIndex)
			{
				string hex = Theme.current.textColorStrong.ToHexStringWithAlpha();
				sb.Append("<color=#" + hex + ">" + word.word + "</color>");
			}
			else
			{
				string hex = Theme.current.textColorMedium.ToHexStringWithAlpha();
				sb.Append("<color=#" + hex + ">" + new string('?', word.word.Length) + "</color>");
			}
		}

		hintLabel.text = sb.ToString();

		// Once the last word is revealed, e.g. index 2 of three words, the hint button is hidden.
		if (hintIndex >= puzData.sourceSolution.words.Count - 1)
		{
			hintButton.gameObject.SetActive(false);
		}
	}

	void OnBackClick()
	{
		ScreenManager.instance.ShowPuzzleScreen(puzData, -1);
	}

	public void OnShowHintClick()
	{
		SFXPlayer.Slide_ClickHint();

		hintIndex++;

		UpdateHintList();

		puzData.SetHintIndex(hintIndex);
		puzData.pack.SaveData();
	}
}
