/*
 * Boots the game and handles app-wide input and lifecycle as a singleton. Awake sets the static
 * instance, picks the theme, creates the puzzle manager and four user-data objects, loads them
 * through one DataManager, applies the audio, haptics and background settings, and then
 * initializes the screens. Each Update ticks the DataManager and routes Escape and Space to active
 * popups or the current screen. On desktop it also records the windowed and full-screen
 * resolutions so that OnDisplayModeChange can restore them. ShowClickEffect is the shared tap
 * feedback that the buttons call.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
public class SWCore : MonoBehaviour {
	/// <summary>
	/// This is assigned in Awake, so callers of members such as ShowClickEffect need this Awake to
	/// have run first.
	/// </summary>
	public static SWCore instance;

	public Camera camera;
	public GameObject prefabs;
	public EventSystem eventSystem;
	public ScreenManager screenManager;

	public TextureScroller bgQuad;
	public bool removeBadWords;
	public string askForReview1AtPuzSlug = "TO,WE";
	public string askForReview2AtPuzSlug = "MY,AD";
	public int askForReview3AtSlideScore = 35;

	public SWSprites sprites;

	public Image clickEffectPrefab;
	public Sprite[] pixelPatterns = new Sprite[] { };
	public Theme[] themes = new Theme[] { };

	[System.NonSerialized] public PuzzleManager puzzleManager;

	[System.NonSerialized] public GeneralUserData generalUserData;
	[System.NonSerialized] public PuzzleUserData puzzleUserData;
	[System.NonSerialized] public SlideUserData slideUserData;
	[System.NonSerialized] public DailyUserData dailyUserData;
	[System.NonSerialized] public DataManager dataManager;

	bool wasAltEnterPressed;
	bool wasFullScreen;

	/// <summary>
	/// Holds the saved size for one display mode; its defaults are never applied, because restoring
	/// waits until hasBeenSet is true.
	/// </summary>
	class Rez
	{
		public bool hasBeenSet;
		public int width = 640;
		public int height = 480;
		public int refreshRate = 60;
	}

	Rez fullRez = new Rez();
	Rez windowRez = new Rez();

	public void Awake () {
		// The instance is assigned first so that anything created below can reach the singleton.
		instance = this;

		Application.targetFrameRate = 60;

		if (gameObject.GetComponent<Photographer>() == null) {
			gameObject.AddComponent<Photographer>();
		}

		// The first theme is the fallback until the saved slug is matched below, so themes must
		// not be empty or indexing throws.
		Theme.current = themes[0];

		puzzleManager = new PuzzleManager();
		LetterList.Init();

		generalUserData = new GeneralUserData();
		puzzleUserData = new PuzzleUserData();
		slideUserData = new SlideUserData();
		dailyUserData = new DailyUserData();

		dataManager = new DataManager("main", new ManageableData[] {
			generalUserData,
			puzzleUserData,
			slideUserData,
			dailyUserData
		});
		// Data is loaded before any setting below is read from generalUserData.
		dataManager.LoadDataFromFile(false);
		dataManager.SaveDataSoon();

		AudioSystem.instance.isMuted = ! generalUserData.isAudioOn;
		iOSHapticsBinding.isOn = generalUserData.isHapticsOn;

		// Off hides the background, Animated shows it scrolling, and any other value shows it
		// paused.
		instance.bgQuad.isPaused = generalUserData.bgState != (int)GeneralUserData.bgStates.Animated;
		instance.bgQuad.gameObject.SetActive(generalUserData.bgState != (int)GeneralUserData.bgStates.Off);

		if (Config.IS_DESKTOP_MODE) {
			wasFullScreen = Screen.fullScreen;
		}

		// An unmatched saved slug gives -1, which keeps themes[0].
		int themeIndex = System.Array.FindIndex(instance.themes, t => t.slug == generalUserData.userThemeSlug);
		if (themeIndex >= 0) {
			Theme.current = instance.themes[themeIndex];
		}

		// Applies the chosen theme to the camera and background before the screens initialize.
		OnThemeUpdate();

		screenManager.Init();
		// The prefab holder is deactivated only after screenManager.Init, so it is still active
		// during that setup.
		prefabs.SetActive(false);
	}

	public void Start ()
	{
		// The word list is initialized in Start, after every Awake in the scene has run.
		WordList.Init(removeBadWords);
	}

	public void Update ()
	{
		dataManager.Update();

		if (Input.GetKeyDown(KeyCode.Escape)) {

			var activePopups = FindObjectsOfType<Popup>().Where(p => p.gameObject.activeInHierarchy).ToList();
			var mainMenuScreen = screenManager.currentScreen.GetComponent<MainMenuScreen>();
			var puzScreen = screenManager.currentScreen.GetComponent<PuzScreen>();
			var slideScreen = screenManager.currentScreen.GetComponent<SlideScreen>();

			// Escape goes to every active popup, not just one. With no popup open, it goes to the
			// current screen's handler if that screen is the main menu, a puzzle or a slide.
			// Otherwise it goes to every active nav bar.
			if (activePopups.Count > 0) {
				foreach (var p in activePopups) {
					p.OnEscapePressed();
				}
			} else if (mainMenuScreen != null) {
				mainMenuScreen.OnEscapePressed();
			} else if (puzScreen != null) {
				puzScreen.OnEscapePressed();
			} else if (slideScreen != null) {
				slideScreen.OnEscapePressed();
			} else {
				var activeNavBars = FindObjectsOfType<NavBar>().Where(p => p.gameObject.activeInHierarchy).ToList();
				foreach (var n in activeNavBars) {
					n.OnEscapePressed();
				}
			}
		}

		if (Input.GetKeyDown(KeyCode.Space)) {

			var activePopups = FindObjectsOfType<Popup>().Where(p => p.gameObject.activeInHierarchy).ToList();
			var puzScreen = screenManager.currentScreen.GetComponent<PuzScreen>();
			var slideScreen = screenManager.currentScreen.GetComponent<SlideScreen>();

			// While any popup is active, Space does nothing.
			if (activePopups.Count > 0) {
			} else if (puzScreen != null) {
				puzScreen.OnSpacePressed();
			} else if (slideScreen != null) {
				slideScreen.OnSpacePressed();
			}
		}

		if (Config.IS_DESKTOP_MODE) {

			// A full-screen toggle is detected by comparing the current mode with the mode seen
			// last frame.
			if (wasFullScreen != Screen.fullScreen) {
				wasFullScreen = Screen.fullScreen;
				OnDisplayModeChange();
			}

			var resolution = Screen.currentResolution;

			// Both records are refreshed only while windowed: the monitor's current resolution
			// becomes the full-screen target and the window size becomes the windowed target. For
			// example, a 1920x1080 monitor with an 800x600 window stores 1920x1080 and 800x600.
			if (! Screen.fullScreen) {
				fullRez.hasBeenSet = true;

				if (fullRez.width != resolution.width || fullRez.height != resolution.height || fullRez.refreshRate != resolution.refreshRate) {
					Debug.Log("Switching full and saving " + resolution.width + "x" + resolution.height);
					fullRez.width = resolution.width;
					fullRez.height = resolution.height;
					fullRez.refreshRate = resolution.refreshRate;
				}

				windowRez.hasBeenSet = true;

				if (windowRez.width != Screen.width || windowRez.height != Screen.height || windowRez.refreshRate != resolution.refreshRate) {
					Debug.Log("Switching windowed and saving " + Screen.width + "x" + Screen.height);
					windowRez.width = Screen.width;
					windowRez.height = Screen.height;
					windowRez.refreshRate = resolution.refreshRate;
				}
			}
		}
	}

	/// <summary>
	/// Reapplies the saved size for the mode just entered, skipping any mode not yet recorded, and
	/// then lets each main menu screen react.
	/// </summary>
	public void OnDisplayModeChange ()
	{
		if (Screen.fullScreen) {
			if (fullRez.hasBeenSet) {
				Debug.Log("Restoring full with " + fullRez.width + "x" + fullRez.height);
				Screen.SetResolution(fullRez.width, fullRez.height, true, fullRez.refreshRate);
			}
		} else {
			if (windowRez.hasBeenSet) {
				Debug.Log("Restoring windowed with " + windowRez.width + "x" + windowRez.height);
				Screen.SetResolution(windowRez.width, windowRez.height, false, windowRez.refreshRate);
			}
		}

		var menuScreens = FindObjectsOfType<MainMenuScreen>();
		foreach (var menuScreen in menuScreens) {
			menuScreen.OnDisplayModeChange();
		}
	}

	public void OnThemeUpdate ()
	{
		camera.backgroundColor = Theme.current.backgroundColor;
		bgQuad.meshRenderer.material.color = Theme.current.backgroundGridColor;
	}

	public void OnApplicationPause (bool isPaused)
	{
		MBUtils.Log("OnApplicationPause! " + isPaused);
		// Saves right away when the app is paused, and does nothing on resume.
		if (isPaused) {
			dataManager.SaveDataNow();
		}
	}

	public void OnApplicationQuit ()
	{
		MBUtils.Log("OnApplicationQuit!");
		dataManager.SaveDataNow();
	}

	public void ResetAllData ()
	{
		dataManager.Reset();

		// A fresh PuzzleManager replaces the old one once the stored data is reset.
		puzzleManager = new PuzzleManager();
	}

	/// <summary>
	/// Spawns a copy of the click effect prefab as a sibling of source at its position and sized to
	/// its rect in the parent's units. It fades the copy out over 0.2 s and destroys it when the
	/// 0.25 s scale tween completes.
	/// </summary>
	public void ShowClickEffect (RectTransform source)
	{
		var parent = source.transform.parent;

		var effect = Instantiate(clickEffectPrefab, parent);
		effect.transform.position = source.position;
		effect.transform.localScale = Vector3.one;
		effect.color = Theme.current.clickEffectColor;

	 	// Converts one local unit of source into the parent's space so that scaled sources get a
	 	// matching effect; for example, a 100x40 rect at twice the parent's scale gives 200x80.
	 	var parentScaleXY = effect.transform.parent.InverseTransformVector(source.TransformVector(new Vector3(1f, 1f, 0f)));
	 	var rectWidth = source.rect.width * parentScaleXY.x;
	 	var rectHeight = source.rect.height * parentScaleXY.y;

		effect.rectTransform.SetSize(rectWidth, rectHeight);

		effect.DOFade(0, 0.2f).SetEase(Ease.Linear);
		effect.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.Linear).OnComplete(() => {
			Destroy(effect.gameObject);
		});
	}
}

[System.Serializable]
public class SWSprites
{
	public Sprite trinketKey;
	public Sprite trinketStar;
	public Sprite trinketTrophy;
	public Sprite trinketSun;

	public Sprite singleLock;
}
