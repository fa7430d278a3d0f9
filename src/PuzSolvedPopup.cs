/*
 * Configures the popup shown after a puzzle is solved: it wires the share and return buttons,
 * shows the earned trinket only when the puzzle was just solved, and sizes the box to fit. Sharing
 * hides the popup until the share callback shows it again, and returning opens puzzle selection
 * for the puzzle's pack.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using TMPro;
using Rewired;

public class PuzSolvedPopup : Popup 
{
	public TextMeshProUGUI titleLabel;

	public ChipButton shareButton;
	public ChipButton returnButton;

	public Transform trinketArea;

	public TextMeshProUGUI trinketLabel;
	public Image trinketCircle;
	public Image trinket;

	[NonSerialized]
	public PuzScreen puzScreen;

	public override void Setup()
	{
		var puzzleData = puzScreen.puzzleData;

		shareButton.OnClick = OnShareClick;
		returnButton.OnClick = OnReturnClick;

		float offsetBoxHeight = 0;

		// Share is hidden on desktop and Android, and the box loses 150 units of height to match.
		if (Config.IS_DESKTOP_MODE || Config.IS_ANDROID)
		{
			shareButton.gameObject.SetActive(false);
			offsetBoxHeight = -150;
		}

		if (puzzleData.wasJustSolved)
		{
			trinketArea.gameObject.SetActive(true);

			var trinketInfo = puzzleData.GetTrinketInfo();

			trinketLabel.text = "YOU GOT A " + trinketInfo.title.ToUpperInvariant() + "!";
			trinketLabel.color = Theme.current.textColorMedium;

			trinketCircle.color = Theme.current.textColorWeak;

			trinket.color = Theme.current.checkColor;
			trinket.sprite = trinketInfo.sprite;

			// Box height is 800 with the trinket and 550 without, so a just-solved puzzle on
			// Android gets 650.
			box.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 800 + offsetBoxHeight);
		}
		else
		{
			trinketArea.gameObject.SetActive(false);
			box.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 550 + offsetBoxHeight);
		}

		OnThemeUpdate();
	}

	public override void OnThemeUpdate()
	{
		base.OnThemeUpdate();

		shareButton.color = Theme.current.shareButtonColor;
		returnButton.color = Theme.current.returnButtonColor;

		titleLabel.color = Theme.current.textColorStrong;

		shareButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;
		returnButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;
	}

	void OnShareClick()
	{
		// Hidden while the share sheet is up; OnShareComplete turns it back on.
		gameObject.SetActive(false);

		// Half the screen width plus the button's x, and half the height minus its y, are passed
		// to Share along with the message naming both words.
		float normalizedX = Screen.width * 0.5f + shareButton.transform.position.x;
		float normalizedY = Screen.height * 0.5f - shareButton.transform.position.y;

		SharingManager.Share("SidewordsPuzzle", "Here's my solution for " + puzScreen.puzzleData.wordLeft + " " + puzScreen.puzzleData.wordTop + " in #Sidewords!", normalizedX, normalizedY, OnShareComplete);
	}

	public void OnShareComplete()
	{
		gameObject.SetActive(true);
	}

	void OnReturnClick()
	{
		ScreenManager.instance.ShowPuzzleSelect(puzScreen.puzzleData.pack, -1);
	}
}
