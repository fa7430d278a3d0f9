/*
 * Builds the puzzle selection grid for a pack. Init first checks whether a daily pack still needs
 * generating or a custom pack still needs solutions. In either case it starts a coroutine that
 * steps the pack's enumerator, shows each progress string, and calls Init again when done, so the
 * grid is built on that second pass. The grid places one PuzzleSelectItem per shown puzzle, then
 * evens out title sizes and trinket scales, and covers the boss puzzle with a padlock until it is
 * unlocked, playing the unlock animation once when the pack asks for it.
 */
using System;
using System.Linq;
using UnityEngine;
using MelriRen;
using System.Collections;
using DG.Tweening;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;

public class PuzzleSelectScreen : UIBehaviour
{
	public PuzzleSelectItem puzzleSelectItemPrefab;

	public NavBar navBar;

	public RectTransform itemHolder;

	public PuzLock lockPrefab;

	public RectTransform loadHolder;
	public TextMeshProUGUI loadLabel;

	[NonSerialized] public PuzzlePack pack;

	public IEnumerator LoadDay()
	{
		// Set before loading, so the Init call at the end builds the grid instead of starting
		// another load.
		pack.dayData.hasBeenLoaded = true;
		
		loadHolder.gameObject.SetActive(true);
		loadLabel.text = "GENERATING PUZZLES...";
		loadLabel.color = Theme.current.textColorWeak;

		navBar.backButton.gameObject.SetActive(false);
		navBar.backChevron.gameObject.SetActive(false);

		var loader = pack.LoadDayPuzzles();

		// Each MoveNext runs one step of the loader; its string becomes the status text, and
		// waiting a frame lets the label redraw before the next step.
		while (loader.MoveNext())
		{
			loadLabel.text = loader.Current;
			yield return new WaitForEndOfFrame();
		}

		OnDayLoadComplete();
		yield break;
	}

	public void OnDayLoadComplete()
	{
		Init(pack);
	}

	// display a solver and saver
	public IEnumerator LoadCustomPuzzles()
	{
		loadHolder.gameObject.SetActive(true);
		loadLabel.text = "FINDING SOLUTIONS...";
		loadLabel.color = Theme.current.textColorWeak;

		navBar.backButton.gameObject.SetActive(false);
		navBar.backChevron.gameObject.SetActive(false);

		var solver = pack.SolveCustomPuzzles();
		
		while (solver.MoveNext())
		{
			loadLabel.text = solver.Current;
			yield return new WaitForEndOfFrame();
		}

		// Marked so a later Init does not start the solver again, even if some puzzles still lack
		// solutions.
		pack.solutionsHaveBeenChecked = true;
		
		OnLoadCustomPuzzlesComplete();
		yield break;
	}



	public void OnLoadCustomPuzzlesComplete()
	{
		// Results are written to disk before the grid is built from them.
		CustomPuzzleCollection.SavePuzzlePackToDisk(pack);

		Init(pack);
	}

	public void Init(PuzzlePack pack)
	{
		this.pack = pack;

		navBar.label.text = pack.GetTitle();
		
		// Daily generation is checked before custom solving; each branch returns here, and its
		// coroutine calls Init again when finished.
		if (pack.dayData != null && !pack.dayData.hasBeenLoaded)
		{
			StartCoroutine(LoadDay());
			return;
		}

		if (pack.collection.isCustomCollection && !pack.solutionsHaveBeenChecked && !pack.DoAllPuzzlesHaveSolutions())
		{
			StartCoroutine(LoadCustomPuzzles());
			return;
		}

		loadHolder.gameObject.SetActive(false);

		navBar.backButton.gameObject.SetActive(true);
		navBar.backChevron.gameObject.SetActive(true);

		navBar.backButton.OnClick = OnBackClick;
		
		// The grid is two columns by three rows, or a single column for daily packs.
		int cols = 2;
		int rows = 3;

		if (pack.dayData != null)
		{
			cols = 1;
		}

		float spaceWidth = 20;
		float spaceHeight = 20;
		
		// E.g. a 700-wide holder with 2 columns gives (700 - 20) / 2 = 340 per box.
		float boxWidth = (itemHolder.rect.width - (cols - 1) * spaceWidth) / cols;
		float boxHeight = (itemHolder.rect.height - (rows - 1) * spaceHeight) / rows;
		
		var items = new List<PuzzleSelectItem>();

		float minTitleSize = float.MaxValue;
		float minThumbSize = float.MaxValue;

		bool needsBossUnlockAnimation = false;

		PuzLock bossLock = null;

		PuzzleSelectItem bossPuzzleItem = null;

		for (int i = 0; i < pack.puzzles.Count; i++)
		{
			var puzzle = pack.puzzles[i];

			// even if the collection is set to 6 or 7
			// some puzzles are too big, so don't even show them
			if (puzzle.wordLeft.Length > 8 || 
				puzzle.wordTop.Length > 8 ||
				puzzle.wordLeft.Length + puzzle.wordTop.Length > 15)
				continue;

			bool isBossPuzzle = puzzle == pack.GetBossPuzzle();

			// Cells are placed by i, so a skipped puzzle leaves its cell empty.
			int col = i % cols;
			int row = i / cols;

			// make it
			PuzzleSelectItem item = Instantiate(puzzleSelectItemPrefab, itemHolder);
			item.gameObject.SetActive(true);

			RectTransform rt = item.transform as RectTransform;

			// Centers the grid: with two 340-wide columns and 20 spacing, ogX is -180, so the
			// columns sit at -180 and 180; ogY places row 0 at the top, and later rows move down.
			float ogX = -((cols - 1) * (boxWidth + spaceWidth)) / 2;
			float ogY = ((rows - 1) * (boxHeight + spaceHeight)) / 2;



			rt.localPosition = new Vector3(ogX + col * (boxWidth + spaceWidth), ogY - row * (boxHeight + spaceHeight), 0);

			rt.SetSize(boxWidth, boxHeight);
			
			item.Init(puzzle);

			items.Add(item);

			// update min thumb and title size
			minThumbSize = Mathf.Min(minThumbSize, item.thumb.realWidth, item.thumb.realHeight);
			minTitleSize = Mathf.Min(minTitleSize, item.titleLabel.fontSize);

			// if this is the boss puzzle, we create a hole and lock it
			if (puzzle.IsBossPuzzle())
			{
				bossPuzzleItem = item;

				// hide the boss puzzle
				item.gameObject.SetActive(false);

				// instantiate a padlock where the boss puzzle is
				bossLock = Instantiate(lockPrefab, item.transform.parent);
				bossLock.transform.localPosition = item.transform.localPosition;
				bossLock.Init(pack);
				bossLock.gameObject.SetActive(true);

				// A locked boss puzzle stays hidden behind the padlock. When unlocked, a pending
				// animation flag is consumed so it plays only once, and the lock stays up to be
				// opened; otherwise the tile is shown and the lock hidden.
				if (pack.IsBossPuzzleUnlocked())
				{
					if (pack.needsBossUnlockAnimation)
					{
						pack.needsBossUnlockAnimation = false;
						needsBossUnlockAnimation = true;
					}
					else
					{
						item.gameObject.SetActive(true);
						bossLock.gameObject.SetActive(false);
					}
				}
			}
		}

		// Every title is capped at the smallest font size found, so all titles match.
		foreach(var item in items)
		{
			item.titleLabel.fontSizeMax = minTitleSize;
			item.titleLabel.ForceMeshUpdate();

			float trinketCircleSize = 105f;
			float padding = 20;

			// E.g. a smallest thumb side of 80 gives (80 - 20) / 105 ≈ 0.57; large thumbs are
			// capped at scale 1.
			float scale = Mathf.Min(1, (minThumbSize - padding) / trinketCircleSize);
			item.trinketCircle.transform.localScale = Vector3.one * scale;
		}

		// Only set together with bossLock and bossPuzzleItem. The lock opens after 1 s, then the
		// hidden tile starts at half scale, becomes active when its tween starts at 1.4 s, and is
		// moved last among its siblings so it draws above the lock.
		if (needsBossUnlockAnimation)
		{
			float delay = 1f;

			bossLock.Open(delay);

			bossPuzzleItem.transform.localScale = Vector3.one * 0.5f;
			bossPuzzleItem.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(delay + 0.4f).OnStart(() =>
			{
				bossPuzzleItem.gameObject.SetActive(true);
			});

			bossPuzzleItem.transform.SetAsLastSibling();
		}
	}

	void OnBackClick()
	{
		ScreenManager.instance.ShowPackSelect(pack.collection, -1);
	}
}
