using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/**
 * The ReadMeScreen class shows information about the game to the player in plain text form.
 */
public class ReadMeScreen : MonoBehaviour
{
	// =====================================================
	// Public attributes
	// =====================================================
	public NavBar navBar;
	public TextMeshProUGUI screenText;

	// READ ME SCREEN
	public void Start()
	{
		// init navbar
		navBar.label.text = "READ ME";
		navBar.backButton.OnClick = OnBackClick;

		// turn on theme
		screenText.color = Theme.current.textColorStrong;
	}

	private void OnBackClick()
	{
		// -1 is passed here, where a data reset passes 0 to linger on the menu.
		ScreenManager.instance.ShowMainMenuScreen(-1);
	}
}
