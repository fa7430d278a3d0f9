/*
 * Drives the main menu. Start wires each button's OnClick, initialises PuzzleGenerator, hides the
 * quit button outside desktop mode and applies theme colours. Navigation clicks hand off to
 * ScreenManager. The options click builds an OptionsPopup whose buttons are rewritten in place
 * through UpdateButtonAtIndex as settings change. Each toggle flips a value on the shared
 * GeneralUserData, updates the matching system, relabels its own button and saves. The stored
 * index fields must match the order of the title and action arrays built in OnOptionsClick.
 */
using System.IO;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/**
 * The MainMenuScreen class handles the main menu of the game. It's the primary driver
 * for the logo/title art and helps transition to the other screens of the game.
 */
public class MainMenuScreen : MonoBehaviour
{
	// =====================================================
	// Public attributes
	// =====================================================	
	public Image logoSide;
	public Image logoWords;
	public ChipButton solveButton;
	public ChipButton slideButton;
	public ChipButton optionsButton;
	public OptionsPopup optionsPopupPrefab;
	public ChipButton creditsButton;
	public ChipButton quitButton;

	///<summary>
	/// indices of options popup elements when first setup
	///</summary>
	[System.NonSerialized]
	public int bgAnimIndex = 2;

	[System.NonSerialized]
	public int themeIndex = 3;

	[System.NonSerialized]
	public int resetDataIndex = 4;

	[System.NonSerialized]
	public int closeIndex = 5;

	/// <summary>
	/// Holds the latest popup instance, and each options click overwrites it with a new one. After
	/// Hide destroys the popup, Unity's overloaded null comparison reports this reference as null,
	/// which OnDisplayModeChange relies on.
	/// </summary>
	[System.NonSerialized]
	public OptionsPopup optionsPopup;

	// =====================================================
	// Startup Methods 
	// =====================================================	
	public void Start()
	{
		// OnClick is assigned rather than added to, so each button runs only this screen's
		// handler.
		solveButton.OnClick = OnSolveClick;
		slideButton.OnClick = OnSlideClick;
		optionsButton.OnClick = OnOptionsClick;
		creditsButton.OnClick = OnCreditsClick;
		quitButton.OnClick = OnQuitClick;

		PuzzleGenerator.Init();

		if (!Config.IS_DESKTOP_MODE)
		{
			quitButton.gameObject.SetActive(false);
		}

		// update visuals
		OnThemeUpdate();
	}

	public void Update()
	{
		// Recomputed every frame so the quit button follows window resizes. With a centred pivot,
		// half of FULL_WIDTH and half of this rect's height reach the top-right corner, and the
		// extra offset pulls the button 10 units inward on each axis.
		quitButton.transform.localPosition = new Vector3(ScreenScaler.FULL_WIDTH / 2f, (transform as RectTransform).rect.height / 2f) + new Vector3(-10f, -10f, 0f);
	}

	public void OnEscapePressed()
	{
	}

	void OnReadMeClick()
	{
		ScreenManager.instance.ShowReadMe();
	}

	void OnSolveClick()
	{
		// DEMO CODE - quickly go to a real puzzle during demo mode
		if (Config.IS_DEMO_MODE)
		{
			// In demo mode the collection screen is skipped and the puzzle stored under this slug
			// opens directly. The dictionary indexer throws KeyNotFoundException if the slug is
			// absent.
			PuzzleData exitAlarmPuzzle = SWCore.instance.puzzleManager.allPuzzlesBySlug["EXIT,ALARM"];
			ScreenManager.instance.ShowPuzzleScreen(exitAlarmPuzzle);
		}
		else
		{
			ScreenManager.instance.ShowCollectionSelect();
		}
	}

	void OnSlideClick()
	{
		ScreenManager.instance.ShowSlideScreen();
	}

	public void OnThemeUpdate()
	{
		logoSide.color = Theme.current.topWordColor;
		logoWords.color = Theme.current.leftWordColor;
		solveButton.color = Theme.current.highScoreButtonColor;
		slideButton.color = Theme.current.returnButtonColor;
		optionsButton.color = Theme.current.optionsColor;
		creditsButton.color = Theme.current.xColor;
		quitButton.color = Theme.current.xColor;

		solveButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;
		slideButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;
		optionsButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;
		creditsButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;
		quitButton.buttonTitleLabel.color = Theme.current.textColorStrongButton;

		// Call onthemeupdate directly since hover state may persist after color change
		solveButton.UpdateVisualState();
		slideButton.UpdateVisualState();
		optionsButton.UpdateVisualState();
		creditsButton.UpdateVisualState();
		quitButton.UpdateVisualState();
	}

	void OnCreditsClick()
	{
		ScreenManager.instance.ShowCredits();
	}

	void OnOptionsClick()
	{
		// show the options popup
		optionsPopup = Instantiate(optionsPopupPrefab, transform);

		// Instantiate parents the copy under this screen. Activating it and resetting its local
		// position and scale centres it at full size, whatever the prefab's saved transform.
		optionsPopup.gameObject.SetActive(true);
		optionsPopup.transform.localPosition = Vector3.zero;
		optionsPopup.transform.localScale = Vector3.one;

		// some setup
		GeneralUserData genData = SWCore.instance.generalUserData;

		// set up some text 
		string soundToggleText = genData.isAudioOn ? "ON" : "OFF";
		string hapticsToggleText = genData.isHapticsOn ? "ON" : "OFF";
		string displayModeToggleText = Screen.fullScreen ? "FULL SCREEN" : "WINDOWED";
		string bgAnimToggleText = "NONE";
		// bgState is stored as an int, so it is compared with the enum cast to int. Any value
		// other than Animated or Static shows NONE.
		if (genData.bgState == (int)GeneralUserData.bgStates.Animated)
		{
			bgAnimToggleText = "MOVING";
		}
		else if (genData.bgState == (int)GeneralUserData.bgStates.Static)
		{
			bgAnimToggleText = "STOPPED";
		}
		string themeToggleText = Theme.current.title.ToUpperInvariant();

		// since indices are variable, hardcode them so we can update them
		bgAnimIndex = 2;
		// These values must match the array positions below: 2 is background, 3 theme, 4 reset and
		// 5 close. The sound and haptics handlers use the literal indices 0 and 1.
		themeIndex = 3;
		resetDataIndex = 4;
		closeIndex = 5;

		// setup base popup
		string[] btnTitles = new string[] {
			"SOUND IS " + soundToggleText,
			"HAPTICS ARE " + hapticsToggleText,
			"BACKGROUND:\n" + bgAnimToggleText,
			"THEME:\n" + themeToggleText,
			"RESET DATA",
			"CLOSE"
		};

		// Each action must sit at the same index as its title. OptionsPopup.Setup logs an error
		// and creates no buttons if the two lengths differ.
		System.Action[] btnActions = new System.Action[] {
			OnSoundToggleClick,
			OnHapticsToggleClick,
			OnBgAnimToggleClick,
			OnThemeClick,
			OnResetClick,
			OnOptionsClose
		};

		// handle desktop mode option changes
		if (Config.IS_DESKTOP_MODE)
		{
			// On desktop, slot 1 becomes the display-mode toggle instead of haptics, which is why
			// OnDisplayModeChange also writes index 1.
			btnTitles[1] = "DISPLAY MODE:\n" + displayModeToggleText;
			btnActions[1] = OnDisplayModeToggleClick;
		}

		// Set before Setup, which uses it to offset each button and to grow the box.
		optionsPopup.buttonSpacing = 10;
		optionsPopup.Setup("OPTIONS", null, btnTitles, btnActions);

		// Setup colours every button with xColor, so only the close button is given the options
		// colour afterwards.
		optionsPopup.UpdateButtonAtIndex(closeIndex, Theme.current.optionsColor, "CLOSE", OnOptionsClose, OptionsPopup.ButtonFontSize.MatchMinSize);

		// show it
		optionsPopup.Show();
	}

	void OnSoundToggleClick()
	{
		GeneralUserData genData = SWCore.instance.generalUserData;
		genData.isAudioOn = !genData.isAudioOn;

		string toggleText = genData.isAudioOn ? "ON" : "OFF";

		optionsPopup.UpdateButtonAtIndex(0, Theme.current.xColor, "SOUND IS " + toggleText, OnSoundToggleClick, OptionsPopup.ButtonFontSize.MatchMinSize);

		// mute audio system
		AudioSystem.instance.isMuted = !genData.isAudioOn;

		// save
		genData.Save();
	}

	void OnHapticsToggleClick()
	{
		GeneralUserData genData = SWCore.instance.generalUserData;
		genData.isHapticsOn = !genData.isHapticsOn;

		string toggleText = genData.isHapticsOn ? "ON" : "OFF";
		optionsPopup.UpdateButtonAtIndex(1, Theme.current.xColor, "HAPTICS ARE " + toggleText, OnHapticsToggleClick, OptionsPopup.ButtonFontSize.MatchMinSize);

		// toggle haptics
		iOSHapticsBinding.isOn = genData.isHapticsOn;

		// The light impact fires only when haptics are being turned on, after isOn has been set to
		// true.
		if (genData.isHapticsOn)
		{
			iOSHapticsBinding.HapticsImpactLight();
		}

		// save
		genData.Save();
	}

	void OnDisplayModeToggleClick()
	{
		Screen.fullScreen = !Screen.fullScreen;
		// updates are handled after screen size change
	}

	public void OnDisplayModeChange()
	{
		string toggleText = Screen.fullScreen ? "FULL SCREEN" : "WINDOWED";

		// only attempt to update option if possible
		if (Theme.current != null && optionsPopup != null)
		{
			// With no options popup open, the reference is null or destroyed, so only the label
			// update is skipped.
			optionsPopup.UpdateButtonAtIndex(1, Theme.current.xColor, "DISPLAY MODE:\n" + toggleText, OnDisplayModeToggleClick, OptionsPopup.ButtonFontSize.MatchMinSize);
		}
	}

	void OnBgAnimToggleClick()
	{
		GeneralUserData genData = SWCore.instance.generalUserData;
		// Steps through the states 0 to Last and wraps. If Last were 2, state 1 would become 2 and
		// state 2 would become (2 + 1) % 3 = 0.
		genData.bgState = (genData.bgState + 1) % ((int)GeneralUserData.bgStates.Last + 1);

		string bgAnimToggleText = "NONE";
		if (genData.bgState == (int)GeneralUserData.bgStates.Animated)
		{
			bgAnimToggleText = "MOVING";
		}
		else if ((GeneralUserData.bgStates)genData.bgState == GeneralUserData.bgStates.Static)
		{
			bgAnimToggleText = "STOPPED";
		}

		optionsPopup.UpdateButtonAtIndex(bgAnimIndex, Theme.current.xColor, "BACKGROUND:\n" + bgAnimToggleText, OnBgAnimToggleClick, OptionsPopup.ButtonFontSize.MatchMinSize);

		// Disable system if none
		SWCore.instance.bgQuad.isPaused = !(genData.bgState == (int)GeneralUserData.bgStates.Animated);
		// The background is paused for every state except Animated, and hidden only for Off.
		SWCore.instance.bgQuad.gameObject.SetActive(!(genData.bgState == (int)GeneralUserData.bgStates.Off));

		genData.Save();
	}

	void OnThemeClick()
	{
		// scroll through themes
		int currentThemeIndex = System.Array.FindIndex(SWCore.instance.themes, t => t == Theme.current);
		// increment
		if (currentThemeIndex >= 0)
		{
			// Advances to the next theme, wrapping from the last back to index 0. If the current
			// theme is not in the list, FindIndex returns -1 and the theme stays as it is, but
			// labels and colours are still refreshed below.
			currentThemeIndex = (currentThemeIndex + 1) % SWCore.instance.themes.Length;
			Theme.current = SWCore.instance.themes[currentThemeIndex];
		}

		string toggleText = Theme.current.title.ToUpperInvariant();

		optionsPopup.UpdateButtonAtIndex(themeIndex, Theme.current.xColor, "THEME:\n" + toggleText, OnThemeClick, OptionsPopup.ButtonFontSize.MatchMinSize);
		optionsPopup.OnThemeUpdate();
		// OptionsPopup.OnThemeUpdate resets every popup button to xColor, so the close button has
		// to be recoloured after it.
		optionsPopup.UpdateButtonAtIndex(closeIndex, Theme.current.optionsColor, "CLOSE", OnOptionsClose, OptionsPopup.ButtonFontSize.MatchMinSize);
		OnThemeUpdate();

		// call this since aa may've changed
		SWCore.instance.OnThemeUpdate();

		// save
		GeneralUserData genData = SWCore.instance.generalUserData;
		genData.userThemeSlug = Theme.current.slug;
		genData.Save();
	}

	/// <summary>
	/// Reset takes two taps. The first swaps the reset button's handler to OnResetConfirmClick and
	/// lets its font autosize for the longer text. Data is cleared only on the second tap. Closing
	/// the popup drops the pending confirmation, because each options click builds a fresh popup.
	/// </summary>
	void OnResetClick()
	{
		// on desktop, let them click to reset
		string confirmClickText = Config.IS_DESKTOP_MODE ? "CLICK" : "TAP";

		// Show confirmation button
		optionsPopup.UpdateButtonAtIndex(resetDataIndex, Theme.current.checkColor, "RESET ALL DATA?\n" + confirmClickText + " TO CONFIRM", OnResetConfirmClick, OptionsPopup.ButtonFontSize.AutoSize);
	}

	void OnResetConfirmClick()
	{
		// clear data
		SWCore.instance.ResetAllData();

		// close popup
		optionsPopup.Hide();

		// linger on this screen while updating
		ScreenManager.instance.ShowMainMenuScreen(0);
	}

	/// <summary>
	/// Hide also destroys the popup once its fade completes, so the next options click builds a new
	/// one.
	/// </summary>
	void OnOptionsClose()
	{
		// close popup
		optionsPopup.Hide();
	}

	// =====================================================
	// Navigation Methods 
	// =====================================================	
	void OnQuitClick()
	{
		// Killing the process ends it at once, without going through Application.Quit. In the
		// editor the click does nothing.
		if (!Application.isEditor)
		{
			System.Diagnostics.Process.GetCurrentProcess().Kill();
		}
	}

	// =====================================================
	// Public StreamWriter field for writing txt data
	// =====================================================	
	public StreamWriter testSW; // declared here only to leverage it as a "global" stream writer while testing
}
