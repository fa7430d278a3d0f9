/*
 * Sets up the credits screen once, on Start. It titles the nav bar, wires the back button and
 * three link buttons, and colors the logos, buttons and text labels from Theme.current. Back
 * returns to the main menu, and each link button opens a web page through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CreditsScreen : MonoBehaviour
{
	public NavBar navBar;

	public Image logoSide;
	public Image logoWords;

	public ChipButton obvariaButton;
	public ChipButton zenrodorButton;
	public ChipButton jalmenexButton;
	public ChipButton reviewButton;

	/// <summary>
	/// Every label in this array gets the strong text color, and an empty array leaves all text as
	/// authored.
	/// </summary>
	public TextMeshProUGUI[] screenTextLabels = new TextMeshProUGUI[] { };

	public void Start ()
	{
		navBar.label.text = "CREDITS";
		navBar.backButton.OnClick = OnBackClick;
		obvariaButton.OnClick = OnObvariaClick;
		zenrodorButton.OnClick = OnZenrodorClick;
		jalmenexButton.OnClick = OnJalmenexClick;

		logoSide.color = Theme.current.topWordColor;
		logoWords.color = Theme.current.leftWordColor;

		obvariaButton.color = Theme.current.returnButtonColor;
		zenrodorButton.color = Theme.current.shareButtonColor;
		jalmenexButton.color = Theme.current.highScoreButtonColor;
		reviewButton.color = Theme.current.optionsColor;

		foreach (var screenTextLabel in screenTextLabels) {
			screenTextLabel.color = Theme.current.textColorStrong;
		}

		// On desktop builds the review button is hidden.
		if (Config.IS_DESKTOP_MODE) {
			reviewButton.gameObject.SetActive(false);
		}
	}

	void OnBackClick ()
	{
		ScreenManager.instance.ShowMainMenuScreen(-1);
	}

	public void OnObvariaClick ()
	{
		Application.OpenURL("http://studio.example");
	}

	public void OnZenrodorClick ()
	{
		Application.OpenURL("https://twitter.com/example_dev_one");
	}

	public void OnJalmenexClick ()
	{
		Application.OpenURL("https://twitter.com/example_dev_two");
	}

	public void OnReviewClick ()
	{
	}
}
