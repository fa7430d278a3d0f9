/*
 * Runs one puzzle board: a grid of cells, with the left word's letters down one side and the top
 * word's letters across the top. Tapping letters builds a word, and a valid word is placed over
 * the grid as colored chips. Cell use is tracked as long bitfields: each placed chip adds bits,
 * and a new word is accepted only when its selection mask is nonzero and does not overlap the
 * union of placed chips. Awake must run before Init because it creates the text box that
 * UpdateWordState writes to. RestartGame rebuilds the board, and AddWord and RemoveWord mirror
 * user changes into puzzleData's current solution.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using DG.Tweening;
using System.Linq;
using TMPro;
using MBUnityCommons;


public class PuzScreen : MonoBehaviour
{
	public PuzLetterChip letterChipPrefab;
	public PuzWordChip wordChipPrefab;
	public PuzCell cellPrefab;
	public TextBoxArea textBoxPrefab;
	public TutorialPane tutorialPanePrefab;
	public PuzHighlight highlightPrefab;
	public PuzHighlightLine highlightLinePrefab;

	public Transform gridHolder;
	public Transform wordHolder;
	public NavBar navBar;
	public OptionsPopup optionsPopupPrefab;
	public TextMeshProUGUI warningLabel;
	public PuzSolvedPopup solvedPopupPrefab;

	/// <summary>
	/// Stored row-major by CreateGrid's nested loops, so GetCell finds (col, row) at row * cols +
	/// col.
	/// </summary>
	[NonSerialized] public List<PuzCell> cells = new List<PuzCell>();
	/// <summary>
	/// Holds the left word's chips first, then the top word's; each chip owns a highlight line
	/// through chip.line, which RemoveEverything destroys with it.
	/// </summary>
	[NonSerialized] public List<PuzLetterChip> letterChips = new List<PuzLetterChip>();
	[NonSerialized] public List<PuzWordChip> wordChips = new List<PuzWordChip>();
	[NonSerialized] public List<PuzWordGroup> wordGroups = new List<PuzWordGroup>();

	/// <summary>
	/// Order matters: GetWord spells the word in this order, and truncating the list is how letters
	/// are deselected.
	/// </summary>
	[NonSerialized] public List<PuzLetterChip> selectedLetterChips = new List<PuzLetterChip>();
	/// <summary>
	/// Set by CreateGrid from the top and left word lengths; GetCellPos, GetCell and
	/// GetBitIndexForColRow all read rows and cols, so CreateGrid must set them first.
	/// </summary>
	[NonSerialized] public int cols;
	[NonSerialized] public int rows;
	[NonSerialized] public List<PuzHighlight> highlights = new List<PuzHighlight>();
	[NonSerialized] public TextBoxArea textBox;
	[NonSerialized] public TutorialPane tutorialPane;
	/// <summary>
	/// Result of the last dictionary check in UpdateWordState; OnCheckClick returns at once while
	/// it is false.
	/// </summary>
	[NonSerialized] public bool isWordGood = false;

	// Current puzzle being displayed
	[NonSerialized] public PuzzleData puzzleData;
	[NonSerialized] public PuzColorPool colorPool;
	/// <summary>
	/// Side of one cell in gridHolder's local units, before UpdateLayout scales the holder.
	/// </summary>
	public static float TILE_SIZE = 200f;
	[NonSerialized] public bool isTutorial = false;
	/// <summary>
	/// Set while a hint started from OnCheckClick is showing and cleared in that Show's completion
	/// callback, so repeated bad submissions don't restart the hint.
	/// </summary>
	[NonSerialized] public bool isTutorialAnimating = false;
	[NonSerialized] public OptionsPopup optionsPopup;
	/// <summary>
	/// RESET's position in the current options layout, which moves when MY SOLUTION is present;
	/// OnResetClick needs it to replace the right button.
	/// </summary>
	[NonSerialized] public int resetBtnIndex;


	//==========================================
	// Initialization
	//
	void Awake()
	{
		// Guard against Awake() being called twice
		if (textBox != null) { return; }

		// Puts the text box 250 units below the top edge of this screen's rect; UpdateLayout
		// repeats this every frame so it follows size changes.
		var myRT = transform as RectTransform;
		textBox = Instantiate(textBoxPrefab, transform);
		textBox.transform.localPosition = new Vector3 (0f, myRT.rect.height/2f - 250f, 0f);
		textBox.label.text = string.Empty;
		textBox.OnXClick += OnXClick;
		textBox.OnCheckClick += OnCheckClick;


		tutorialPane = Instantiate (tutorialPanePrefab, transform);
		isTutorialAnimating = false;


		warningLabel.gameObject.SetActive (false);
		warningLabel.color = Theme.current.errorColor;



		// Each placed word takes a color from this pool and returns it on removal, or at once if
		// the word produced no chips.
		colorPool = new PuzColorPool ();
		colorPool.Reset ();
	}

	public void Init(PuzzleData puzzleData)
	{
		this.puzzleData = puzzleData;
		navBar.label.text = puzzleData.wordLeft + " " + puzzleData.wordTop;
		navBar.backButton.OnClick = OnBackClick;
		navBar.optionsButton.OnClick = OnOptionsClick;
		// The board is rebuilt before the tutorial check, so saved words land on a fresh grid. The
		// first three puzzles in allPuzzles get special handling: the first becomes the
		// interactive tutorial with its saved progress cleared, and the next two show a hint pane.
		RestartGame ();

		if (puzzleData == SWCore.instance.puzzleManager.allPuzzles [0]) {
			// Show Tutorial
			isTutorial = true;
			puzzleData.ClearCurrentSolution ();

		} else if (puzzleData == SWCore.instance.puzzleManager.allPuzzles [1]) {
			// Update tutorial panebox
			tutorialPane.Show ("Fill the board with words to\ncomplete the puzzle", 0f, null, OnTutorialPaneTap);
		} else if (puzzleData == SWCore.instance.puzzleManager.allPuzzles [2]) {
			// Update tutorial panebox
			string tapMsg = Config.IS_DESKTOP_MODE ? "Click" : "Tap";
			tutorialPane.Show (tapMsg + " the menu button in the\ntop right to access more\noptions and help", 0f, null, OnTutorialPaneTap);
		}




		// Saved words are replayed as initial loads, so they are not written to the solution again
		// and cannot open the solved popup.
		if (puzzleData.solutionSet != null && !isTutorial) {
			foreach (PuzzleWord w in puzzleData.solutionSet.currentSolution.words) {
				AddWord (w.word, w.bits, true);
			}

		}

		UpdateTutorialState (0.35f);
	}

	void OnBackClick()
	{
		ScreenManager.instance.ShowPuzzleSelect (puzzleData.pack, -1);
	}


	public void OnEscapePressed()
	{
		// Escape works as the X button while letters are selected, and as Back otherwise.
		if (selectedLetterChips.Count == 0) {
			OnBackClick ();
		} else {
			OnXClick ();
		}
	}

	public void OnSpacePressed()
	{
		OnCheckClick ();
	}


	void OnOptionsClick()
	{
		tutorialPane.Hide ();

		// A new popup is built on every open.
		optionsPopup = Instantiate (optionsPopupPrefab, transform);
		optionsPopup.gameObject.SetActive (true);
		optionsPopup.transform.localPosition = Vector3.zero;
		optionsPopup.transform.localScale = Vector3.one;

		string[] btnNames;
		Action[] btnActions;
		int closeBtnIndex = 0;


		// The layout gains a leading MY SOLUTION button only when a solved solution exists, which
		// shifts RESET from index 3 to 4 and CLOSE from 4 to 5.
		if (puzzleData.solutionSet == null || puzzleData.solutionSet.solvedSolution == null) {
			// No solution for this puzzle
			btnNames = new string[]{ "HINTS", "INSTRUCTIONS", "TUTORIAL VIDEO", "RESET", "CLOSE" };
			btnActions = new Action[]{ OnHintsClick, OnHelpClick, OnVideoHelpClick, OnResetClick, OnOptionsClose };
			resetBtnIndex = 3;
			closeBtnIndex = 4;
		} else {
			btnNames = new string[]{ "MY SOLUTION", "HINTS", "INSTRUCTIONS", "TUTORIAL VIDEO", "RESET", "CLOSE" };
			btnActions = new Action[]{ OnYourSolutionClick, OnHintsClick, OnHelpClick, OnVideoHelpClick, OnResetClick, OnOptionsClose };
			resetBtnIndex = 4;
			closeBtnIndex = 5;
		}

		optionsPopup.buttonSpacing = 10f;
		optionsPopup.Setup ("OPTIONS", null, btnNames, btnActions);
		// After Setup, CLOSE is restyled with the options color and a font size matched to the
		// smallest button.
		optionsPopup.UpdateButtonAtIndex (closeBtnIndex, Theme.current.optionsColor, "CLOSE", OnOptionsClose, OptionsPopup.ButtonFontSize.MatchMinSize);
		optionsPopup.Show (0f);
	}

	void OnYourSolutionClick()
	{
		// Confirmation takes two taps: the first turns button 0 into a prompt whose callback is
		// OnSolutionConfirm.
		optionsPopup.UpdateButtonAtIndex (0, Theme.current.checkColor, "CLEAR BOARD &\nSHOW SOLUTION?", OnSolutionConfirm, OptionsPopup.ButtonFontSize.AutoSize);
	}

	void OnSolutionConfirm()
	{
		ShowMySolution ();
		optionsPopup.Hide ();
	}

	void OnHintsClick()
	{
		optionsPopup.Hide ();
		ScreenManager.instance.ShowPuzzleHintsScreen (puzzleData, 1);
	}

	void OnHelpClick()
	{
		optionsPopup.Hide ();
		ScreenManager.instance.ShowPuzzleHelpScreen (puzzleData, 1);
	}

	void OnVideoHelpClick()
	{
		Application.OpenURL ("https://www.youtube.com/watch?v=7gnbzPToCAE");
	}

	void OnResetClick()
	{
		string tapMsg = Config.IS_DESKTOP_MODE ? "CLICK" : "TAP";
		// Same two-tap pattern as MY SOLUTION: the reset button becomes a confirm prompt bound to
		// OnResetConfirmClick.
		optionsPopup.UpdateButtonAtIndex (resetBtnIndex, Theme.current.checkColor, "RESET?\n" + tapMsg + " TO CONFIRM", OnResetConfirmClick, OptionsPopup.ButtonFontSize.AutoSize);
	}

	void OnResetConfirmClick()
	{
		RestartGame ();
		// RestartGame only clears the board; clearing the current solution keeps the old words
		// from returning on the next Init.
		puzzleData.ClearCurrentSolution ();
		optionsPopup.Hide ();
	}


	void OnOptionsClose()
	{
		optionsPopup.Hide ();
		optionsPopup = null;
	}

	/// <summary>
	/// Clears the board and saved progress, then replays the solved words as initial loads, which
	/// writes no solution entries and shows no solved popup. The current solution is then set from
	/// the solved one in a single copy.
	/// </summary>
	public void ShowMySolution()
	{
		RestartGame ();
		puzzleData.ClearCurrentSolution ();
		if (puzzleData.solutionSet != null && puzzleData.solutionSet.solvedSolution != null) {
			foreach (PuzzleWord w in puzzleData.solutionSet.solvedSolution.words) {
				AddWord (w.word, w.bits, true);
			}
			puzzleData.CopySolvedToCurrentSolution ();
		}
	}



	//==========================================
	// Game State
	//
	public void RemoveEverything()
	{
		// Tears down every board object. The final UpdateWordState needs the textBox made in
		// Awake, and leaves an empty word, no highlights and disabled buttons.
		foreach (PuzCell c in cells) {
			Destroy (c.gameObject);
		}
		cells.Clear ();
		foreach (PuzWordChip c in wordChips) {
			Destroy (c.gameObject);
		}
		wordChips.Clear ();
		foreach (PuzLetterChip c in letterChips) {
			// A chip's highlight line is a separate object under gridHolder, so it is destroyed
			// explicitly along with the chip.
			Destroy (c.line.gameObject);
			Destroy (c.gameObject);
		}
		letterChips.Clear ();
		selectedLetterChips.Clear ();
		wordGroups.Clear ();
		UpdateWordState ();
	}

	public void RestartGame()
	{
		RemoveEverything ();

		CreateGrid ();

		// SetAsLastSibling places wordHolder after its current siblings, which in UI draws it over
		// them; children added to the same parent later still come after it.
		wordHolder.SetAsLastSibling ();



		// Create letter buttons
		for (int i = 0; i < puzzleData.wordLeft.Length; i++) {
			var c = Instantiate (letterChipPrefab, gridHolder);
			c.Init (this, true, i);
			// Left letters sit in header column -1 beside each row; top letters sit in header row
			// -1 above each column.
			c.transform.localPosition = GetCellPos (-1, i);
			c.transform.localScale = Vector3.one;
			letterChips.Add (c);
		}

		for (int i = 0; i < puzzleData.wordTop.Length; i++) {
			var c = Instantiate (letterChipPrefab, gridHolder);
			c.Init (this, false, i);
			c.transform.localPosition = GetCellPos (i, -1);
			c.transform.localScale = Vector3.one;
			letterChips.Add (c);
		}


		// Create highlights
		foreach (var chip in letterChips) {
			var h = Instantiate (highlightLinePrefab, gridHolder);
			if (chip.isLeftWord) {
				// A left letter's line is rotated 90 degrees and stretched by the column count so
				// it runs along its row, starting 4 units in from the chip's right edge.
				h.transform.localPosition = chip.transform.localPosition + new Vector3 (TILE_SIZE / 2f - 4f, 0f, 0f);
				h.transform.localScale = new Vector3 (1f, puzzleData.cols, 1f);
				h.transform.localRotation = Quaternion.AngleAxis (90f, Vector3.forward);
			} else {
				// A top letter's line runs down its column, stretched by the row count plus
				// marginHeight. marginHeight is bonusHeight as a fraction of the prefab's rect
				// height; with a 200-unit rect it is 0.05, and the start is raised by the same 10
				// units.
				float bonusHeight = 10f;
				float marginHeight = bonusHeight / (h.transform as RectTransform).rect.height;
				h.transform.localPosition = chip.transform.localPosition + new Vector3 (0f, -TILE_SIZE / 2f + 4f + bonusHeight, 0f);
				h.transform.localScale = new Vector3 (1f, marginHeight + puzzleData.rows, 1f);
			}
			h.gameObject.SetActive (false);
			chip.line = h;
		}

	}

	public void CreateGrid()
	{
		// With a 4-letter left word and a 5-letter top word this gives 4 rows, 5 columns and 20
		// cells.
		rows = puzzleData.wordLeft.Length;
		cols = puzzleData.wordTop.Length;

		for (int row = 0; row < rows; row++) {
			for (int col = 0; col < cols; col++) {
				var c = Instantiate (cellPrefab, gridHolder);
				(c.transform as RectTransform).SetSize (TILE_SIZE, TILE_SIZE);
				c.transform.localPosition = GetCellPos (col, row);
				c.transform.localScale = Vector3.one;
				c.Init (col, row);
				cells.Add (c);
			}
		}

		// Calculate position and size
		UpdateLayout ();
	}

	/// <summary>
	/// Centers a (cols+1) by (rows+1) layout on gridHolder's origin, with index -1 as the header
	/// row or column. For cols = rows = 3 the width is 800: col -1 maps to x = -400 + 0 + 100 =
	/// -300, col 0 to -100, and row -1 to y = 300.
	/// </summary>
	public Vector3 GetCellPos(int col, int row)
	{
		int totalCols = (cols + 1);
		int totalRows = (rows + 1);
		col++;
		row++;
		float totalWidth = totalCols * TILE_SIZE;
		float totalHeight = totalRows * TILE_SIZE;
		float x = totalWidth / 2f * -1f + TILE_SIZE * col + TILE_SIZE / 2f;
		float y = totalHeight / 2f - TILE_SIZE * row - TILE_SIZE / 2f;
		return new Vector3( x, y, 0f);
	}

	public PuzCell GetCell(int col, int row)
	{
		// Returns null off the grid, which includes the -1 header positions.
		if (col < 0 || col >= cols || row < 0 || row >= rows) {
			return null;
		}
		return cells [row * cols + col];
	}

	void OnTutorialPaneTap()
	{
		tutorialPane.Hide ();
	}

	void OnXClick()
	{
		selectedLetterChips.Clear ();
		UpdateWordState ();

		SFXPlayer.Common_RemoveWord ();
		if (!isTutorial) {
			tutorialPane.Hide ();
		}
	}

	/// <summary>
	/// A submission passes three gates in order: dictionary validity, a nonzero mask from the
	/// selected letters, and no overlap with placed chips.
	/// </summary>
	void OnCheckClick()
	{
		if (!isWordGood) {
			// Do nothing
			return;
		}

		long selectedChipBits = GetBitsForChips (selectedLetterChips);
		// Zero means no selected left letter shares a bit with any selected top letter; this
		// includes the case where one side has nothing selected.
		if (selectedChipBits == 0) {
			// Trying to submit an invalid word (ie. one letter from each side, but not actually the intersecting letters)

			// Tell the user they can't add this word!
			if (!isTutorial && !isTutorialAnimating) {
				isTutorialAnimating = true;
				// Both color names in the hint are shifted 20% toward the tutorial blend color and
				// written inline as TextMeshPro color tags.
				var leftColor = Color.Lerp(Theme.current.leftWordColor, Theme.current.tutorialTextBlendColor, 0.2f);
				var leftHex = leftColor.ToHexString ();

				var topColor = Color.Lerp(Theme.current.topWordColor, Theme.current.tutorialTextBlendColor, 0.2f);
				var topHex = topColor.ToHexString();

				tutorialPane.Show ("You must use letters from <style=\"bold\">BOTH</style>\nthe <style=\"bold\"><color=#" + leftHex + ">LEFT</color></style> and <style=\"bold\"><color=#" + topHex + ">TOP</color></style> words", 0f, () => {isTutorialAnimating = false;}, OnTutorialPaneTap);
			}
			return;
		}

		long gridBits = GetGridBits ();
		long intersectingBits = selectedChipBits & gridBits;
		if (intersectingBits == 0) {
			// Success!
			SFXPlayer.Common_SubmitWord ();
			AddWord (GetWord(), GetBitsForChips (selectedLetterChips), false);
			// The selection is cleared only after AddWord has read it through GetWord.
			selectedLetterChips.Clear ();
			UpdateWordState ();
			UpdateTutorialState ();
			if (!isTutorial) {
				tutorialPane.Hide ();
			}
		} else {
			SFXPlayer.Puzzle_WordBlocked ();
			iOSHapticsBinding.HapticsNotificationWarning();

			// Pops only the highlights over cells already covered, found by testing each
			// highlight's bit index against the grid mask.
			foreach (var h in highlights) {
				var checkBits = 1L << h.index;
				if ((checkBits & gridBits) != 0) {
					h.DoPopEffect ();
				}
			}

			if (!isTutorial && !isTutorialAnimating) {
				isTutorialAnimating = true;
				var pressHint = Config.IS_DESKTOP_MODE ? "clicking on" : "tapping";
				tutorialPane.Show ("You can remove a word from the\nboard by " + pressHint + " it", 0f, () => {isTutorialAnimating = false;}, OnTutorialPaneTap);
			}

			// Tell the user they can't add a word because of overlapping characters
			ShowWarning ("Words cannot overlap");

		}
	}

	/// <summary>
	/// Union of every placed chip's bits, 0 on an empty board. RemoveWord takes chips out of
	/// wordChips before they finish animating, so exploding chips no longer count.
	/// </summary>
	long GetGridBits()
	{
		long gridBits = 0;
		foreach (var w in wordChips) {
			gridBits = gridBits | w.GetBits ();
		}
		return gridBits;
	}

	/// <summary>
	/// For every pair of a selected left letter and a selected top letter, ORs in the bits the two
	/// have in common. The result is 0 when either side is empty or when no pair shares a bit.
	/// </summary>
	public long GetBitsForChips(List<PuzLetterChip> letterChips)
	{
		var leftLetters = letterChips.Where (c => c.isLeftWord);
		var topLetters = letterChips.Where (c => !c.isLeftWord);
		long totalBits = 0;
		foreach (var leftC in leftLetters) {
			foreach (var topC in topLetters) {
				totalBits = totalBits | (leftC.GetBits () & topC.GetBits ());
			}
		}

		return totalBits;
	}

	/// <summary>
	/// Places one chip per chunk from PuzzleChunk.GetChunks, all sharing one group and color. A
	/// word that yields no chips gives its color back and is not recorded. Only user submissions
	/// write to the solution and check for a solve, which brings up the popup or a light haptic.
	/// </summary>
	void AddWord(string word, long wordBits, bool isInitialLoad)
	{
		var g = new PuzWordGroup(word, wordBits);
		g.color = colorPool.GetColor ();

		var w = new PuzzleWord (word, wordBits);
		var chunks = PuzzleChunk.GetChunks(puzzleData, new PuzzleWord[]{w} );
		foreach (var c in chunks) {
			CreateWordChip (c, g, isInitialLoad);
		}

		if (g.wordChips.Count > 0) {
			wordGroups.Add (g);
			if (!isInitialLoad) {
				puzzleData.AddWordToSolution (word, wordBits);
			}
		} else {
			colorPool.ReleaseColor (g.color);
		}

		if (!isInitialLoad) {
			if (puzzleData.solutionSet != null && puzzleData.solutionSet.currentSolution.isSolved) {
				// PUZZLE IS SOLVED!
				ShowSolvedPopup();

				iOSHapticsBinding.HapticsNotificationSuccess();
			} else {
				iOSHapticsBinding.HapticsImpactLight();
			}
		}
	}

	void ShowSolvedPopup()
	{
		PuzSolvedPopup p = Instantiate (solvedPopupPrefab, transform);
		p.gameObject.SetActive (true);
		p.puzScreen = this;
		p.transform.localPosition = Vector3.zero;
		p.transform.localScale = Vector3.one;
		p.Show (0.5f);
		SFXPlayer.Puzzle_Solved ();


		// check if we want to (or can even) show the in-game review request
		if (puzzleData.wasJustSolved && puzzleData.firstTimeSolved) {
			if (puzzleData.slug.Equals (SWCore.instance.askForReview1AtPuzSlug) || puzzleData.slug.Equals (SWCore.instance.askForReview2AtPuzSlug)) {
				NativeReviewRequest.RequestReview ();
			}
		}
	}

	//==========================================
	// Word Selection & Display
	//
	public string GetWord()
	{
		string word = string.Empty;
		foreach (var c in selectedLetterChips) {
			word += c.GetLetter ();
		}
		return word;
	}

	/// <summary>
	/// Corners come from GetCellPos(maxC, minR) and GetCellPos(minC, maxR). The chip is centered
	/// between them and sized to their spread plus one tile: a chunk over columns 1..2 of one row
	/// gives 200 + 200 = 400 wide and 0 + 200 = 200 high.
	/// </summary>
	PuzWordChip CreateWordChip(PuzzleChunk chunk, PuzWordGroup wordGroup, bool isInitialLoad)
	{
		var w = Instantiate (wordChipPrefab, wordHolder);
		w.gameObject.SetActive (true);
		var topLeft = GetCellPos (chunk.maxC, chunk.minR);
		var bottomRight = GetCellPos (chunk.minC, chunk.maxR);
		w.transform.localPosition = (topLeft + bottomRight) / 2f;
		wordChips.Add (w);

		// Init runs before the chip joins the group, so BuildIn's delay counts only the chips
		// already created.
		w.Init (chunk, wordGroup, isInitialLoad);
		w.SetSize (topLeft.x - bottomRight.x + TILE_SIZE, topLeft.y - bottomRight.y + TILE_SIZE);
		wordGroup.wordChips.Add (w);
		return w;
	}


	// Called whenever a letter in the selectedLetterChips list changes
	public void UpdateWordState()
	{
		string word = GetWord ();

		textBox.label.text = word;

		var wasGood = isWordGood;

		// Words of one or two letters are never checked, and the found-word sound plays only when
		// the result changes from not good to good.
		if (word.Length > 2) {
			isWordGood = WordList.CheckWord (word, 4);
		} else {
			isWordGood = false;
		}
		if(!wasGood && isWordGood){
			SFXPlayer.Common_FoundWord ();
		}

		textBox.isCheckEnabled = isWordGood;
		textBox.isXEnabled = word.Length > 0;
		textBox.UpdateState ();

		foreach (var c in letterChips) {
			c.isSelected = selectedLetterChips.Contains (c);
			c.UpdateState ();
		}


		// Highlights are rebuilt from scratch on each call: one per selected left/top pair, on the
		// cell where that top letter's column meets that left letter's row. Two left and three top
		// letters give six.
		foreach (var h in highlights) {
			Destroy (h.gameObject);
		}
		highlights.Clear ();

		var leftLetters = letterChips.Where (c => c.isLeftWord);
		var topLetters = letterChips.Where (c => !c.isLeftWord);
		foreach (var leftC in leftLetters) {
			if (!leftC.isSelected) {
				continue;
			}
			foreach (var topC in topLetters) {
				if (!topC.isSelected) {
					continue;
				}
				var h = Instantiate (highlightPrefab, gridHolder);
				h.index = GetBitIndexForColRow(topC.letterIndex, leftC.letterIndex);
				h.transform.localScale = Vector3.one;
				h.transform.localPosition = GetCellPos (topC.letterIndex, leftC.letterIndex);
				highlights.Add (h);
			}
		}
	}

	/// <summary>
	/// Counts backwards from the bottom-right cell in row-major order. With rows = cols = 3, cell
	/// (0,0) maps to (3-0-1)*3 + (3-0-1) = 8, and cell (2,2) maps to 0.
	/// </summary>
	public int GetBitIndexForColRow (int col, int row)
	{
		int actualIndex = (rows-row-1) * cols + (cols-col-1);
		return actualIndex;
	}


	//==========================================
	// Interactive Events
	//
	public void OnTapLetterChip(PuzLetterChip letterChip)
	{
		int index = selectedLetterChips.IndexOf (letterChip);
		if (index == -1) {
			// New add
			selectedLetterChips.Add (letterChip);
			SFXPlayer.Common_TapLetter ();
		} else {
			// Deselect to this index
			selectedLetterChips.RemoveRange (index, selectedLetterChips.Count - index);
			SFXPlayer.Common_RemoveLetter ();
		}

		UpdateWordState ();
	}

	public void OnTapWordChip(PuzWordChip wordChip)
	{
		RemoveWord (wordChip.wordGroup);

		SFXPlayer.Common_RemoveLetter ();
	}

	/// <summary>
	/// Every chip of the group goes, even if only one was tapped. Chips leave wordChips at once, so
	/// GetGridBits excludes them while they animate out.
	/// </summary>
	void RemoveWord(PuzWordGroup wordGroup)
	{
		foreach (var w in wordGroup.wordChips) {
			wordChips.Remove (w);
			w.Explode ();
		}
		colorPool.ReleaseColor (wordGroup.color);
		wordGroups.Remove (wordGroup);

		puzzleData.RemoveWordFromSolution (wordGroup.word, wordGroup.wordBits);

		UpdateTutorialState ();
		if (!isTutorial) {
			tutorialPane.Hide ();
		}
	}

	void ShowWarning(string warningText)
	{
		warningLabel.text = warningText;
		warningLabel.color = Theme.current.errorColor;
		warningLabel.alpha = 0;
		warningLabel.gameObject.SetActive (true);
		// DOKill stops any fade in progress, so a repeated warning restarts the sequence: fade in
		// for 0.25s, hold for 3s, fade out for 0.25s, then hide.
		warningLabel.DOKill ();
		warningLabel.DOFade (1f, 0.25f).OnComplete (() => {
			warningLabel.DOFade (0f, 0.25f).SetDelay (3f).OnComplete (() => {
				warningLabel.gameObject.SetActive (false);
			});
		});
	}

	void UpdateTutorialState(float showDelay = 0f)
	{
		// Acts only in the tutorial puzzle, picking a prompt from the union of placed bits; 15
		// gives the finish message. Any mask not listed logs a message and shows an empty text.
		if (isTutorial) {

			var bits = GetGridBits ();
			var text = string.Empty;
			var format = "Spell <style=\"bold\">{0}</style> to complete the puzzle.\n(note: words must use at least 3 letters)";
			switch (bits) {
			case 0:
				// Empty
				var pressHint = Config.IS_DESKTOP_MODE ? "Click" : "Tap";
				text = pressHint + " the letters to spell words.\nSpell <style=\"bold\">NOW</style>";
				break;
			case 3:
				text = String.Format (format, "NOW");
				break;
			case 5:
				text = String.Format (format, "OWE");
				break;
			case 10:
				text = String.Format (format, "NEW");
				break;
			case 12:
				text = String.Format (format, "ONE");
				break;
			case 15:
				text = "Well done!";
				break;
			default:
				MBUtils.Log ("uhhhh... encountered a bitfield I didn't expect in the tutorial level...");
				break;
			}

			tutorialPane.Show (text, showDelay);
		}
	}

	//==========================================
	// Update
	//
	public void Update()
	{
		// A whole group shows its delete outline while any of its chips is pressed with the
		// pointer still over it, marking every chunk that a tap will remove.
		foreach (var p in wordGroups) {
			bool deleting = false;
			foreach (var w in p.wordChips) {
				if (w.bg.isPointerDown && w.bg.isPointerOver) {
					deleting = true;
					break;
				}
			}
			foreach (var w in p.wordChips) {
				w.isDeleting = deleting;
			}
		}

		// Layout is recomputed every frame, so the board follows changes to the screen size.
		UpdateLayout ();
	}

	void UpdateLayout()
	{
		// Position textBox
		var myRT = transform as RectTransform;
		if(textBox != null) {
			textBox.transform.localPosition = new Vector3 (0f, myRT.rect.height/2f - 250f, 0f);
		}

		// Scale Grid
		if (gridHolder != null) {
			float totalHeight = (rows + 1) * TILE_SIZE;
			float totalWidth = (cols + 1) * TILE_SIZE;
			float topTargetMargin = 340f;
			float bottomTargetMargin = 30f;
			float targetWidth = myRT.rect.width - 20f;
			float targetHeight = myRT.rect.height - topTargetMargin - bottomTargetMargin;
			// Scale is capped at 1 and fitted to both sides of the space. On a 1080x1920 rect with
			// rows = 4 and cols = 6, the layout is 1400x1000 against 1060x1550, giving about
			// 0.757.
			float scale = Mathf.Min (1f, targetWidth / totalWidth, targetHeight / totalHeight);
			gridHolder.transform.localScale = Vector3.one * scale;
			totalWidth *= scale;
			totalHeight *= scale;

			// Centers the grid vertically in the band between the 340-unit top margin and the
			// 30-unit bottom margin.
			gridHolder.transform.localPosition = new Vector3 (0f, -myRT.rect.height / 2f + bottomTargetMargin + (targetHeight / 2f), 0f);
		}
	}
}
