/*
 * Sets up the help screen's nav bar and theme colors for one puzzle, keeping that puzzle so the
 * back button can reopen its puzzle screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MelriRen;
using TMPro;

public class PuzHelpScreen : MonoBehaviour 
{
	public NavBar navBar;
	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI instructionsLabel;

	[NonSerialized]
	public PuzzleData puzData;

	void Awake()
	{
		
	}

	public void Init(PuzzleData puzzleData)
	{
		puzData = puzzleData;

		navBar.label.text = "PUZZLES";
		navBar.backButton.OnClick = OnBackClick;

		titleLabel.color = Theme.current.textColorStrong;
		instructionsLabel.color = Theme.current.textColorStrong;
	}	

	void OnBackClick()
	{
		ScreenManager.instance.ShowPuzzleScreen(puzData, -1);
	}
}
