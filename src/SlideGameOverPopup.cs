using UnityEngine;
using System;
using TMPro;

/// <summary>
/// Popup at the end of a slide game, showing the score and the best score. Setup must run after
/// slideScreen is assigned, since it reads the score from it.
/// </summary>
public class SlideGameOverPopup : Popup
{
	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI scoreLabel;
	public TextMeshProUGUI bestScoreLabel;

	public ChipButton newGameButton;

	[NonSerialized]
	public SlideScreen slideScreen;

	public override void Setup()
	{
		newGameButton.OnClick = OnNewGameClick;

		SlideUserData userData = SWCore.instance.slideUserData;
		int score = slideScreen.score;

		// bestScore1 is the best score, as the options popup reads it; bestScore is only the one
		// older saves held.
		int bestScore = userData.bestScore;
		if (userData.bestScore1 > 0)
		{
			bestScore = userData.bestScore1;
		}

		// isThisGameBest stays set until a new game starts, so reopening the popup in the same game
		// still says it is a new best, without the sound again.
		if (score > bestScore)
		{
			bestScore = score;
			userData.bestScore1 = score;
			userData.isThisGameBest = true;
			SWCore.instance.dataManager.SaveData();
			SFXPlayer.Slide_BeatBestScore();
		}

		titleLabel.text = "GAME OVER";
		scoreLabel.text = "SCORE: " + score;
		if (userData.isThisGameBest)
		{
			bestScoreLabel.text = "NEW BEST SCORE!";
		}
		else
		{
			bestScoreLabel.text = "BEST SCORE: " + bestScore;
		}

		OnThemeUpdate();
	}

	public override void OnThemeUpdate()
	{
		base.OnThemeUpdate();

		newGameButton.color = Theme.current.newGameButtonColor;
		newGameButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;

		titleLabel.color = Theme.current.textColorStrong;
		scoreLabel.color = Theme.current.textColorStrong;
		bestScoreLabel.color = Theme.current.textColorMedium;
	}

	void OnNewGameClick()
	{
		SFXPlayer.Slide_NewGame();

		SWCore.instance.slideUserData.isThisGameBest = false;
		this.Hide();
		slideScreen.RestartGame(false);
	}
}
