using UnityEngine;
using TMPro;

/// <summary>
/// Instructions for the slide game; back returns to the slide game.
/// </summary>
public class SlideHelpScreen : MonoBehaviour
{
	public NavBar navBar;
	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI instructionsLabel;

	public void Init()
	{
		navBar.label.text = "SLIDE";
		navBar.backButton.OnClick = OnBackClick;

		titleLabel.color = Theme.current.textColorStrong;
		instructionsLabel.color = Theme.current.textColorStrong;
	}

	void OnBackClick()
	{
		ScreenManager.instance.ShowSlideScreen(-1);
	}
}
