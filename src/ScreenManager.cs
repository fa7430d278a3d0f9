/*
 * Keeps one current screen at a time, cloning it from inactive prefabs and sliding it in while the
 * previous screen slides out and is then destroyed. Init must run first: it sets the static
 * instance, parents the prefabs under the prefabs holder and shows the main menu with no
 * transition. Each Show method passes a prefab and a direction to ShowScreen, then calls the new
 * screen's Init with its data. Direction 1 brings the new screen in from positive x and pushes the
 * old one toward negative x, -1 does the reverse, and 0 swaps in place. Slide distance comes from
 * ScreenScaler.FULL_WIDTH, which stays 0 until a ScreenScaler has run its Update.
 */
using DG.Tweening;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
	public static ScreenManager instance;
	
	public GameObject prefabs;
	public PuzCollectionSelectScreen collectionSelectScreenPrefab;
	public PuzPackSelectScreen packSelectScreenPrefab;
	public PuzzleSelectScreen puzzleSelectScreenPrefab;
	public PuzScreen puzScreenPrefab;
	public PuzHintsScreen puzHintsScreenPrefab;
	public PuzHelpScreen puzHelpScreenPrefab;
	public SlideScreen slideScreenPrefab;
	public SlideHelpScreen slideHelpScreenPrefab;
	public MainMenuScreen mainMenuScreenPrefab;
	public CreditsScreen creditsScreenPrefab;
	public GameObject readMeScreenPrefab;
	public Blocker blockerPrefab;
	
	/// <summary>
	/// Not serialized by Unity; it holds the screen instance that ShowScreen most recently created.
	/// </summary>
	[System.NonSerialized]
	public GameObject currentScreen;
	
	public void Init()
	{
		instance = this;
		
		// reset all screen prefabs parents, so they don't destroy the prefabs!!!
		// (it's ok to parent the prefabs because they are inactive)
		this.puzzleSelectScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		this.collectionSelectScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		this.packSelectScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		
		this.puzScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		this.puzHintsScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		this.puzHelpScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		
		this.slideScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		this.slideHelpScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		
		this.mainMenuScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		this.creditsScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		
		
		readMeScreenPrefab.transform.SetParent(this.prefabs.transform, true);
		
		
		
		
		// Direction 0 places the menu at x 0 with no slide. Because there is no previous screen on
		// the first call, no transition sound plays either.
		this.ShowMainMenuScreen(0);
	}
	
	/// <summary>
	/// Returns the new instance so callers can fetch its screen component. The previous screen is
	/// destroyed at once for dir 0, or after its slide-out tween finishes for any other direction.
	/// </summary>
	private GameObject ShowScreen(GameObject prefabGO, int dir)
	{
		GameObject prevScreen = null;
		if(this.currentScreen != null)
		{
			prevScreen = this.currentScreen;
		}
		
		var width = ScreenScaler.FULL_WIDTH;
		// Example: with FULL_WIDTH 1600 and dir 1, the new screen starts at x 1600 and the old one
		// moves to -1600, both over 0.35 s with OutExpo easing.
		var inPos = dir * width;
		
		var duration = 0.35f;
		var ease = DG.Tweening.Ease.OutExpo;
		
		// create the new screen
		this.currentScreen = Instantiate(prefabGO, transform);
		currentScreen.SetActive(true);
		currentScreen.transform.localScale = Vector3.one;
		currentScreen.transform.localPosition = new Vector3(inPos, 0, 0);
		currentScreen.transform.DOLocalMove(Vector3.zero, duration).SetEase(ease);
		
		// animate out the old screen
		if(prevScreen != null)
		{
			if(dir == 0)
			{
				// hack for when there is only 1 screen (no transition)
				Destroy(prevScreen);
			}
			else
			{
				// The blocker instance is parented to the outgoing screen, so it is destroyed
				// together with that screen when the tween completes.
				var blocker = Instantiate(blockerPrefab, prevScreen.transform);
				blocker.transform.localScale = Vector3.one;
				blocker.transform.localPosition = Vector3.zero;
				blocker.gameObject.SetActive(true);
				
				var outPos = -dir * width;
				prevScreen.transform.DOLocalMove(new Vector3(outPos, 0, 0), duration).SetEase(ease).OnComplete(() =>
				{
					Destroy(prevScreen);
				});
			}
			
			// Runs only when a previous screen existed.
			SFXPlayer.Transition(dir);
		}
		
		return this.currentScreen;
	}
	
	// DIRECTIONS (dir)
	// 1 = forward
	// -1 = backward
	
	public void ShowMainMenuScreen(int dir = -1)
	{
		this.ShowScreen(this.mainMenuScreenPrefab.gameObject, dir);
	}
	
	public void ShowBasicPuzzles(int dir)
	{
		// Uses the first collection, so puzzleManager.collections must hold at least one entry.
		this.ShowPackSelect(SWCore.instance.puzzleManager.collections[0], dir);
	}
	
	public void ShowPackSelect(PuzzleCollection collection, int dir)
	{
		var sobj = this.ShowScreen(this.packSelectScreenPrefab.gameObject, dir);
		var screen = sobj.GetComponent<PuzPackSelectScreen>();
		screen.Init(collection, dir == -1); // the select screen goes left if we're going backwards
	}
	
	public void ShowPuzzleSelect(PuzzlePack pack, int dir)
	{
		var sobj = this.ShowScreen(this.puzzleSelectScreenPrefab.gameObject, dir);
		var screen = sobj.GetComponent<PuzzleSelectScreen>();
		screen.Init(pack);
	}
	
	public void ShowSlideScreen(int dir = 1)
	{
		// Sets gameMode on the prefab itself before cloning, so this clone and every later clone
		// carry Pips.
		slideScreenPrefab.gameMode = SlideGameMode.Pips;
		this.ShowScreen(this.slideScreenPrefab.gameObject, dir);
	}
	
	public void ShowSlideHelpScreen(int dir)
	{
		var sobj = this.ShowScreen(this.slideHelpScreenPrefab.gameObject, dir);
		var screen = sobj.GetComponent<SlideHelpScreen>();
		screen.Init();
	}
	
	public void ShowPuzzleScreen(PuzzleData puzzleData, int dir = 1)
	{
		var sobj = this.ShowScreen(this.puzScreenPrefab.gameObject, dir);
		var screen = sobj.GetComponent<PuzScreen>();
		screen.Init(puzzleData);
	}
	
	public void ShowPuzzleHintsScreen(PuzzleData puzzleData, int dir)
	{
		var sobj = this.ShowScreen(this.puzHintsScreenPrefab.gameObject, dir);
		var screen = sobj.GetComponent<PuzHintsScreen>();
		screen.Init(puzzleData);
	}
	
	public void ShowPuzzleHelpScreen(PuzzleData puzzleData, int dir)
	{
		var sobj = this.ShowScreen(this.puzHelpScreenPrefab.gameObject, dir);
		var screen = sobj.GetComponent<PuzHelpScreen>();
		screen.Init(puzzleData);
	}
	
	public void ShowCredits(int dir = 1)
	{
		this.ShowScreen(this.creditsScreenPrefab.gameObject, dir);
	}
	
	public void ShowReadMe(int dir = 1)
	{
		this.ShowScreen(this.readMeScreenPrefab.gameObject, dir);
	}
	
	public void ShowCollectionSelect(int dir = 1)
	{
		var sobj = this.ShowScreen(this.collectionSelectScreenPrefab.gameObject, dir);
		var screen = sobj.GetComponent<PuzCollectionSelectScreen>();
		screen.Init(dir == -1); // the select screen goes left if we're going backwards
	}
}
