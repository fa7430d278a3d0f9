/*
 * One tile in the puzzle selection grid. It shows the puzzle's title, thumbnail and trinket,
 * colored by solved state, and opens that puzzle's screen when clicked.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriRen;
using TMPro;

[SelectionBase]
public class PuzzleSelectItem : MonoBehaviour
{
	public TextMeshProUGUI titleLabel;
	public ChipBG bg;
	public ButtonOverlay buttonOverlay;
	public PuzThumb thumb;

	public Image trinketCircle;
	public Image trinket;

	[NonSerialized]
	public PuzzleData puzzleData;

	public void Init(PuzzleData puzzleData)
	{
		this.puzzleData = puzzleData;

		titleLabel.text = puzzleData.GetTitle();
			
		// Lays the text out now, so the fontSize that PuzzleSelectScreen reads right after Init
		// reflects this title.
		titleLabel.ForceMeshUpdate();

		titleLabel.color = Theme.current.textColorStrongButton;

		thumb.puzzle = puzzleData;

		var trinketInfo = puzzleData.GetTrinketInfo();

		trinket.sprite = trinketInfo.sprite;

		if (puzzleData.IsSolved())
		{
			bg.color = Theme.current.item_SolvedColor;
			trinket.color = Theme.current.item_SolvedTileColor;
		}
		else
		{
			bg.color = Theme.current.item_UnsolvedColor;

			var tColor = Theme.current.item_UnsolvedTileColor;

			// Unsolved trinkets get 60% of the unsolved tile color's alpha.
			tColor.a *= 0.6f;
			trinket.color = tColor;
		}

		trinketCircle.color = bg.color;
		
		buttonOverlay.OnClick = OnClick;

		// The just-solved flag is cleared once the tile is built, so later builds of the list see
		// it as false.
		if (puzzleData.wasJustSolved)
		{
			puzzleData.wasJustSolved = false;
		}
	}

	void OnClick()
	{
		ScreenManager.instance.ShowPuzzleScreen(puzzleData, 1);
	}

	void DoJustSolved()
	{
	}
}
