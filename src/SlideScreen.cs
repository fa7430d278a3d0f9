/*
 * Runs a word game on a grid of sliding tiles. Each swipe shifts every chip one cell, bomb and
 * quad chips that meet destroy each other, and a new letter or quad enters on an empty cell of the
 * trailing edge. The player taps adjacent letters to build a word. Submitting a valid word removes
 * its chips and strips the sides of any quad it touches; quads left with no sides pop, can set off
 * their neighbours in a chain, and score points. Once the board is full, a coroutine searches the
 * letters for a playable word, which feeds the hint button, the tutorial text and the NO WORDS
 * game-over state. Board, score, letter queue and tutorial progress are saved through the shared
 * user data after moves, submits and restarts, and RestartGame restores them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using TMPro;
using DG.Tweening;

/// <summary>
/// Receives drag events over the screen and turns at most one drag per gesture into a Move; the
/// other input paths are keys polled in Update and button callbacks wired in Awake.
/// </summary>
public class SlideScreen : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    /// <summary>
    /// Side length of each cell and chip in grid-local units; GetCellPos and both cell and chip
    /// sizing use it, so changing it rescales the whole board layout.
    /// </summary>
    public static float TILE_SIZE = 200f;
    /// <summary>
    /// Upper bound on the points one popped quad can give: the n-th quad popped by a single word
    /// scores min(n, 100).
    /// </summary>
    public static int MAX_CHAIN_LENGTH = 100;

    /// <summary>
    /// Word list index searched in each game-over pass, read in order; entry w pairs with
    /// maxSearchWordLengths[w], so the two arrays have to stay the same length.
    /// </summary>
    [System.NonSerialized] public static int[] slideWordListIndices = new int[] { 1, 2, 4 };
    /// <summary>
    /// Longest word length tried in each pass. With 3, the search extends paths only from depths 0
    /// and 1, so that pass reports words of exactly three letters, the minimum it checks.
    /// </summary>
    [System.NonSerialized] public static int[] maxSearchWordLengths = new int[] { 3, 5, 8 };

    /// <summary>
    /// Search-stack entry: a cell plus its position in the candidate word, where depth 0 is the
    /// first letter. When an entry is popped, the current path is cut back to this depth before its
    /// letter is appended.
    /// </summary>
    private class GameOverCheckCell {
        public SlideCell cell;
        public int depth;
        public GameOverCheckCell(SlideCell cell, int depth) {
            this.cell = cell;
            this.depth = depth;
        }
    }

    /// <summary>
    /// Scene and prefab references set in the inspector; Awake and the game code instantiate the
    /// prefabs under this screen or under gridHolder, which holds the cells and chips.
    /// </summary>
    public SlideGameOverPopup gameOverPopup;
    public SlideChip letterChipPrefab;
    public SlideCell cellPrefab;
    public TextBoxArea textBoxPrefab;
    public SlidePopLabel popLabelPrefab;
    public TutorialPane tutorialPanePrefab;
    public Transform gridHolder;
    public TextMeshProUGUI bonusWordLabel;
    public ButtonOverlay hintButton;
    public TextMeshProUGUI hintButtonLabel;
    public TextMeshProUGUI noWordsLabel;
    public ChipButton endGameButton;
    public TextMeshProUGUI moveCountLabel;
    public NavBar navBar;
    public OptionsPopup optionsPopupPrefab;
    public SlideNextIndicator nextIndicator;
    public SlideProgress slideProgress;
    
    /// <summary>
    /// Seconds since the last search started before the hint button may appear and OnHintClick
    /// responds.
    /// </summary>
    public float HINT_TIME = 5f;
    /// <summary>
    /// Seconds since the last search started before Update declares game over when that search
    /// found no word on a full board.
    /// </summary>
    public float NOWORDS_TIME = 2f;
    /// <summary>
    /// Switches to a number variant: word validity uses a fixed list of digit sequences, and the
    /// solution search and NO WORDS handling are skipped.
    /// </summary>
    public bool useNumbersInsteadOfLetters;

    /// <summary>
    /// Only Pips mode adds word points to score and follows the first quad pass with chain passes.
    /// </summary>
    public SlideGameMode gameMode = SlideGameMode.Pips;
    
    /// <summary>
    /// Grid size; cells are stored row-major, so cell (col, row) sits at list index row*cols+col.
    /// </summary>
    [System.NonSerialized]
    public int cols = 4;
    [System.NonSerialized]
    public int rows = 4;
    /// <summary>
    /// Number of letters generated into the future-letter queue so far.
    /// </summary>
    [System.NonSerialized]
    public int letterCount = 0;
    [System.NonSerialized]
    public int moveCount = 0;
    [System.NonSerialized]
    public int wordCount = 0;
    /// <summary>
    /// All cells in row-major order, built by CreateGrid.
    /// </summary>
    [System.NonSerialized]
    public List<SlideCell> cells = new List<SlideCell>();
    /// <summary>
    /// Every chip currently on the board; Move re-sorts this list on each call, so its order
    /// carries no meaning between calls.
    /// </summary>
    [System.NonSerialized]
    public List<SlideChip> chips = new List<SlideChip>();
    /// <summary>
    /// Chips of the word being built, in tap order; GetWord reads them in this order.
    /// </summary>
    [System.NonSerialized]
    public List<SlideChip> wordChips = new List<SlideChip>();
    [System.NonSerialized]
    public TextBoxArea textBox;
    [System.NonSerialized]
    public TutorialPane tutorialPane;
    [System.NonSerialized]
    public int version = 1;
    /// <summary>
    /// Compared case-insensitively as a substring of each submitted word; a match adds 10 points
    /// and bumps numBonusFound.
    /// </summary>
    [System.NonSerialized]
    public string bonusWord = string.Empty;
    /// <summary>
    /// Whether the current word passes validation; set by UpdateWordState and required by
    /// OnCheckClick.
    /// </summary>
    [System.NonSerialized]
    public bool isWordGood = false;
    [System.NonSerialized]
    public int numBonusFound = 0;
    /// <summary>
    /// Points credited at once when words are submitted, quads pop or bombs hit quads.
    /// </summary>
    [System.NonSerialized]
    public int score = 0;
    /// <summary>
    /// Points credited only when a pop label reaches the nav bar; Update eases displayScore toward
    /// it.
    /// </summary>
    [System.NonSerialized]
    public int showScore = 0;
    /// <summary>
    /// Value drawn in the nav bar; it closes 10% of the gap to showScore each frame and snaps down
    /// if it is above it.
    /// </summary>
    [System.NonSerialized]
    public float displayScore = 0f;
    /// <summary>
    /// Queue of upcoming letters, consumed from the front; UpdateFutureLetters refills it to 15
    /// characters.
    /// </summary>
    [System.NonSerialized]
    public string futureLetters = string.Empty;
    /// <summary>
    /// Letters left before the next forced vowel; decremented once per generated letter.
    /// </summary>
    [System.NonSerialized]
    public int lettersUntilVowel = 0;
    [System.NonSerialized]
    public int lettersUntilNumber = 0;
    /// <summary>
    /// Set once a full board has no solution; cleared when a word is submitted and restored from
    /// save data on restart.
    /// </summary>
    [System.NonSerialized]
    public bool isGameOver = false;
    /// <summary>
    /// Handle to the running DoGameOverCheck coroutine, kept so KillGameOverCheck can stop it
    /// before a new search or a board change.
    /// </summary>
    [System.NonSerialized]
    public IEnumerator gameOverCoroutine;
    [System.NonSerialized]
    public float profileStartTime = 0f;
    /// <summary>
    /// Realtime stamp of the current search slice; DoGameOverCheck yields a frame when a slice runs
    /// over 4 ms.
    /// </summary>
    [System.NonSerialized]
    public float startTime = 0f;
    /// <summary>
    /// Seconds since the last search started, advanced in Update and reset by StartGameOverCheck.
    /// </summary>
    [System.NonSerialized]
    public float hintTimer = 0f;
    [System.NonSerialized]
    public bool hintAnimationPlaying = false;
    [System.NonSerialized]
    public bool hintIsShowing = false;
    /// <summary>
    /// True while DoGameOverCheck runs; Update hides both the hint button and the NO WORDS label
    /// during that time.
    /// </summary>
    [System.NonSerialized]
    public bool isSearchingForSolutions = false;
    /// <summary>
    /// Shortest word path found by the last search, ties broken by the lower frequency value; null
    /// when none was found or a new search is pending.
    /// </summary>
    [System.NonSerialized]
    public List<SlideCell> bestSolution;
    [System.NonSerialized]
    public IEnumerator hintAnimationCoroutine;
    [System.NonSerialized]
    public bool isTutorialOn = true;
    [System.NonSerialized]
    public bool hasCompletedTutorial = false;
    [System.NonSerialized]
    public int tutorialStep = 0;
    /// <summary>
    /// True while the tutorial pane is animating in; Move, OnXClick and OnCheckClick ignore input
    /// until OnTutorialPaneShowComplete clears it.
    /// </summary>
    [System.NonSerialized]
    public bool tutorialPaneInTransition = false;
    /// <summary>
    /// True while the current tutorial step's message is shown or the step is waiting;
    /// CheckTutorialState only shows a new message when this is false.
    /// </summary>
    [System.NonSerialized]
    public bool tutorialStepInProgress = false;
    /// <summary>
    /// Set while the message about non-adjacent letters is shown, so it appears once until the next
    /// submit or pane tap clears it.
    /// </summary>
    [System.NonSerialized]
    public bool isShowingDisableLetterTutorial = false;
    [System.NonSerialized]
    public OptionsPopup optionsPopup;

    /// <summary>
    /// Limits each drag gesture to one Move; reset in OnBeginDrag.
    /// </summary>
    private bool hasSwipedDuringCurrentDrag = false;
    
    /// <summary>
    /// Builds the word text box and tutorial pane and wires the button callbacks. The textBox check
    /// returns early if the UI already exists, so a second Awake neither duplicates it nor
    /// registers the click handlers twice.
    /// </summary>
    public void Awake()
    {
        this.navBar.label.text = "0";

        if (this.textBox != null)
        {
            return;
        }

        RectTransform r = (this.transform as RectTransform);

        this.textBox = Instantiate(this.textBoxPrefab, this.transform);
        // Places the text box 250 units below the top edge of this screen's rect, centred
        // horizontally.
        this.textBox.transform.localPosition = new Vector3(0f, r.rect.height / 2f - 250, 0f);
        this.textBox.label.text = string.Empty;
        this.textBox.OnXClick += this.OnXClick;
        this.textBox.OnCheckClick += this.OnCheckClick;
        
        this.tutorialPane = Instantiate(this.tutorialPanePrefab, this.transform);

        this.navBar.backButton.OnClick = this.OnBackClick;
        this.navBar.optionsButton.OnClick = this.OnOptionsClick;

        this.hintButton.OnClick = this.OnHintClick;
        this.endGameButton.OnClick = this.OnEndGameClick;
        this.hintButtonLabel.color = Theme.current.textColorMedium;

        this.endGameButton.color = Theme.current.returnButtonColor;
    }

    private void OnBackClick()
    {
        ScreenManager.instance.ShowMainMenuScreen();
    }

    /// <summary>
    /// Escape first clears a word in progress and only leaves the screen when no letters are
    /// selected.
    /// </summary>
    public void OnEscapePressed()
    {
        if (this.wordChips.Count == 0)
        {
            this.OnBackClick();
        }
        else
        {
            this.OnXClick();
        }
    }

    public void OnSpacePressed()
    {
        this.OnCheckClick();
    }

    /// <summary>
    /// Builds a fresh options popup on each open; while optionsPopup is non-null Move ignores
    /// input, and OnOptionsClose clears the field again.
    /// </summary>
    private void OnOptionsClick()
    {
        this.optionsPopup = Instantiate(this.optionsPopupPrefab, this.transform);
        this.optionsPopup.gameObject.SetActive(true);
        this.optionsPopup.transform.localPosition = Vector3.zero;
        this.optionsPopup.transform.localScale = Vector3.one;

        int bestScore = SWCore.instance.slideUserData.bestScore;
        int bestScore1 = SWCore.instance.slideUserData.bestScore1;
        // A positive bestScore1 replaces bestScore in the subtitle.
        if (bestScore1 > 0)
        {
            bestScore = bestScore1;
        }

        string subMessage = "BEST SCORE: " + bestScore;
        string tutorialMessage = this.isTutorialOn ? "ON" : "OFF";
        string[] messages = new string[] {
            "TUTORIAL IS " + tutorialMessage,
            "INSTRUCTIONS",
            "END GAME",
            "CLOSE"
        };
        // Actions pair by index with messages: button 0 toggles the tutorial, 1 opens help, 2
        // starts the end-game confirmation and 3 closes.
        System.Action[] actions = new System.Action[] {
            this.OnTutorialToggleClick,
            this.OnHelpClick,
            this.OnOptionsEndGameClick,
            this.OnOptionsClose
        };
        this.optionsPopup.buttonSpacing = 10f;
        this.optionsPopup.Setup("OPTIONS", subMessage, messages, actions);
        // Restyles the close button with the options colour at the shared minimum font size.
        this.optionsPopup.UpdateButtonAtIndex(3, Theme.current.optionsColor, "CLOSE", this.OnOptionsClose, OptionsPopup.ButtonFontSize.MatchMinSize);
        this.optionsPopup.Show();
    }

    /// <summary>
    /// Flips the tutorial and rewrites button 0 in place; turning it on restarts the tutorial from
    /// step 0, and the setting is saved right away.
    /// </summary>
    private void OnTutorialToggleClick()
    {
        this.isTutorialOn = !this.isTutorialOn;
        string tutorialMessage = this.isTutorialOn ? "ON" : "OFF";
        this.optionsPopup.UpdateButtonAtIndex(0, Theme.current.xColor, "TUTORIAL IS " + tutorialMessage, this.OnTutorialToggleClick, OptionsPopup.ButtonFontSize.MatchMinSize);
        
        if (this.isTutorialOn)
        {
            this.ResetTutorial();
        }
        else
        {
            this.tutorialPane.Hide();
        }

        this.SaveUserData();
    }

    private void OnHelpClick()
    {
        this.optionsPopup.Hide();
        ScreenManager.instance.ShowSlideHelpScreen(1);
    }

    /// <summary>
    /// The first press only relabels button 2 and rebinds it to OnEndGameConfirmClick, so ending
    /// the game from options takes two presses.
    /// </summary>
    private void OnOptionsEndGameClick()
    {
        string clickOrTap = Config.IS_DESKTOP_MODE ? "CLICK" : "TAP";
        this.optionsPopup.UpdateButtonAtIndex(2, Theme.current.checkColor, "END GAME?\n" + clickOrTap + " TO CONFIRM", this.OnEndGameConfirmClick, OptionsPopup.ButtonFontSize.AutoSize);
    }

    private void OnEndGameConfirmClick()
    {
        this.optionsPopup.Hide();
        this.OnEndGameClick();
    }

    private void OnOptionsClose()
    {
        this.optionsPopup.Hide();
        this.optionsPopup = null;
    }

    /// <summary>
    /// Stops the search and any hint animation, and clears the search flag that the coroutine would
    /// otherwise clear when it finished.
    /// </summary>
    private void OnDestroy()
    {
        this.StopAllCoroutines();
        this.isSearchingForSolutions = false;
    }

    /// <summary>
    /// A hint is given only once the board is full, a search has found a word and HINT_TIME seconds
    /// have passed since that search began; Update shows the hint button under the same conditions.
    /// </summary>
    public void OnHintClick()
    {
        if (this.bestSolution == null || this.hintTimer < HINT_TIME || CountNumOpenCells() > 0)
        {
            return;
        }
        
        // Builds the hint text from the chip letters along the stored path, in path order.
        string solution = string.Empty;
        foreach (SlideCell c in this.bestSolution)
        {
            solution += c.chip.letter;
        }
        // Tapping the pane clears hintIsShowing before the pane hides.
        this.tutorialPane.Show("Spell <style=\"bold\">" + solution + "</style>", 0f, null, delegate {
            this.hintIsShowing = false;
            this.OnTutorialPaneTap();
        });
        this.hintIsShowing = true;

        SFXPlayer.Slide_ClickHint();
    }
 
    public void CloseHint()
    {
        if (this.hintIsShowing)
        {
            this.hintIsShowing = false;
            this.tutorialPane.Hide();
        }
    }

    /// <summary>
    /// Taps each chip of the stored solution in order, 0.3 seconds apart, through the chip's own
    /// click handler, so the word is built by the normal tap path.
    /// </summary>
    public IEnumerator DoHintAnimation()
    {
        this.hintAnimationPlaying = true;
        foreach (SlideCell c in this.bestSolution)
        {
            c.chip.OnClick();
            yield return new WaitForSeconds(0.3f);
        }
        this.hintAnimationPlaying = false;
    }

    /// <summary>
    /// Clears the flag and the partial word first, then stops the coroutine only if its handle was
    /// stored.
    /// </summary>
    private void StopHintAnimation()
    {
        this.hintAnimationPlaying = false;
        this.OnXClick();
        if (this.hintAnimationCoroutine != null)
        {
            this.StopCoroutine(this.hintAnimationCoroutine);
            this.hintAnimationCoroutine = null;
        }
    }

    public void OnEndGameClick()
    {
        SlideGameOverPopup p = Instantiate(this.gameOverPopup, this.transform);
        p.gameObject.SetActive(true);
        p.slideScreen = this;
        p.transform.localPosition = Vector3.zero;
        p.transform.localScale = Vector3.one;
        p.Show();
    }

    /// <summary>
    /// Clearing the word is refused while the tutorial pane is still animating in.
    /// </summary>
    public void OnXClick()
    {
        if (this.tutorialPaneInTransition)
        {
            return;
        }
        this.wordChips.Clear();
        this.UpdateWordState();
        SFXPlayer.Common_RemoveWord();
    }

    /// <summary>
    /// Submits the current word: scores it, strips quad sides next to its letters, pops quads with
    /// no sides left (chaining in Pips mode), removes the word's chips and starts a new search. It
    /// returns without change unless the word is valid and no tutorial pane is animating in.
    /// </summary>
    public void OnCheckClick()
    {    
        if (!this.isWordGood || this.tutorialPaneInTransition)
        {
            return;
        }
        // The board is about to change, so any game-over state and any running search are dropped;
        // StartGameOverCheck near the end begins again.
        this.isGameOver = false;
        this.KillGameOverCheck();

        string word = this.GetWord();
        // The bonus match is case-insensitive and counts the bonus word appearing anywhere inside
        // the submitted word.
        bool isBonusWord = word.ToUpperInvariant().Contains(this.bonusWord.ToUpperInvariant());
        if (isBonusWord)
        {
            this.numBonusFound++;
        }
        
        SFXPlayer.Common_SubmitWord();
        iOSHapticsBinding.HapticsImpactLight();

        // Word score is 1, plus i-2 for every length i from 4 up: three letters give 1, four give
        // 1+2=3, five give 1+2+3=6. A bonus word adds 10.
        int score = 1;
        for (int i = 4; i <= word.Length; i++)
        {
            score += i - 2;
        }
        if (isBonusWord)
        {
            score += 10;
        }
        // Only Pips mode adds the word score to the running score here. Each quad popped below
        // adds its points to the running score too.
        if (this.gameMode == SlideGameMode.Pips)
        {
            this.score += score;
        }

        // pipsToRemove and pipsToRemoveDelays are parallel lists: entry i is a chip to shrink away
        // and the extra delay before it shrinks.
        List<SlideChip> pipsToRemove = new List<SlideChip>();
        List<float> pipsToRemoveDelays = new List<float>();
        // Counts the quads popped by this word across the first pass and every chain pass; the
        // n-th quad scores min(n, MAX_CHAIN_LENGTH), so three pops give 1+2+3=6.
        int numPipChainLength = 0;
        int numPipsRemoved = 0;

        // Seeds the chain with the quads popped in the first pass; pipsToRemove is still empty
        // here, so this starts as an empty list.
        List<SlideChip> checkChips = new List<SlideChip>(pipsToRemove);
        foreach (SlideChip chip in this.chips)
        {
            // First pass: each quad loses the sides that face a chip of the word, and pops when no
            // side remains.
            if (chip.chipType == SlideChipType.Pip)
            {
                int chipPipsRemoved = 0;
                bool shouldRemoveTri = this.RemovePipsBecauseOfNearbyChips(
                    chip, 
                    this.wordChips, 
                    0f, 
                    out chipPipsRemoved
                );

                if (shouldRemoveTri)
                {
                    pipsToRemove.Add(chip);
                    pipsToRemoveDelays.Add(0f);
                    checkChips.Add(chip);
                    numPipChainLength++;

                    int popLabelNumber = Mathf.Min(numPipChainLength, MAX_CHAIN_LENGTH);
                    this.score += popLabelNumber;
                    // The label grows after 0.2 seconds and, on reaching the nav bar, adds the
                    // same number to showScore; score is credited now.
                    this.ShowPopLabel(chip.transform.localPosition, "+" + popLabelNumber, 0.2f, popLabelNumber);
                }

                numPipsRemoved += chipPipsRemoved;
            }
            else if (chip.isTappable && chip.chipType == SlideChipType.Number && word.Length >= chip.numberVal)
            {
                pipsToRemove.Add(chip);
                pipsToRemoveDelays.Add(0f);
            }
        }

        // CHAIN
        if (this.gameMode == SlideGameMode.Pips)
        {
            int chainIndex = 0;
            while (checkChips.Count > 0)
            {
                chainIndex++;
                MBUtils.Log("chips length " + checkChips.Count + " chain " + chainIndex);
                List<SlideChip> pipsChipsToRemoveResult = new List<SlideChip>();
                foreach (SlideChip chip in this.chips)
                {
                    if (chip.chipType != SlideChipType.Pip)
                    {
                        continue;
                    }

                    // Quads already popped are skipped. Popped quads still hold their cells until
                    // the removal loop below, which lets RemovePipsBecauseOfNearbyChips find them
                    // as neighbours.
                    if (pipsToRemove.Contains(chip))
                    {
                        continue;
                    }

                    int chipPipsRemoved = 0;
                    bool shouldRemoveTri = this.RemovePipsBecauseOfNearbyChips(
                        chip, 
                        checkChips, 
                        chainIndex * 0.15f, 
                        out chipPipsRemoved
                    );

                    if (shouldRemoveTri)
                    {
                        pipsChipsToRemoveResult.Add(chip);
                        pipsToRemove.Add(chip);
                        pipsToRemoveDelays.Add(0.05f + chainIndex * 0.15f);
                        numPipChainLength++;

                        int popLabelNumber = Mathf.Min(numPipChainLength, MAX_CHAIN_LENGTH);
                        this.score += popLabelNumber;
                        this.ShowPopLabel(chip.transform.localPosition, "+" + popLabelNumber, 0.05f + chainIndex * 0.15f + 0.2f, popLabelNumber);
                    }

                    numPipsRemoved += chipPipsRemoved;
                }
                // The next round tests only against the quads popped in this round.
                checkChips.Clear();
                checkChips.AddRange(pipsChipsToRemoveResult);
            }
        }

        // Chips are detached from their cells and from chips at once, but destroyed only when the
        // shrink tween ends, after 0.1 seconds plus their chain delay.
        for (int i = 0; i < pipsToRemove.Count; i++)
        {
            SlideChip removedChip = pipsToRemove[i];
            removedChip.cell.chip = null;
            this.chips.Remove(removedChip);
            removedChip.transform.DOScale(Vector3.zero, 0.2f).SetDelay(0.1f + pipsToRemoveDelays[i]).SetEase(Ease.InBack).OnComplete(delegate {
                Destroy(removedChip.gameObject);
            });
        }

        // Bomb chips are created only for word chips from index firstBombIndex onward; each takes
        // the letter's cell before the letter chip is removed.
        int firstBombIndex = 100;
        for (int i = firstBombIndex; i < this.wordChips.Count; i++)
        {
            this.wordChips[i].cell.chip = null;
            SlideChip bomb = this.CreateLetterChip(this.wordChips[i].cell.col, this.wordChips[i].cell.row, "BOMB");
            bomb.transform.localScale = Vector3.zero;
            bomb.transform.DOScale(Vector3.one, 0.2f).SetDelay(0.15f).SetEase(Ease.OutBack);
        }

        for (int i = 0; i < this.wordChips.Count; i++)
        {
            SlideChip letterChip = this.wordChips[i];
            // The cell is cleared only if it still points at this letter, so a bomb placed in the
            // same cell just above keeps its slot.
            if (letterChip.cell.chip == letterChip)
            {
                letterChip.cell.chip = null;
            }
            letterChip.cell = null;
            this.chips.Remove(letterChip);
            letterChip.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InExpo).OnComplete(delegate {
                Destroy(letterChip.gameObject);
            });
        }
        
        // Clearing the word before UpdateWordState makes every remaining chip tappable again and
        // empties the text box.
        this.wordChips.Clear();
        this.wordCount++;
        this.slideProgress.AddWord();
        MBUtils.Log("WORD COUNT: " + this.wordCount);

        this.UpdateWordState();
        this.StartGameOverCheck();
        // Tells the tutorial that a word was submitted and whether any quad side was removed;
        // steps 5 and 10 depend on that flag.
        this.UpdateTutorialAfterWordSubmit(numPipsRemoved > 0);

        this.SaveUserData();
        this.CloseHint();
    }

    // Returns whether or not given chip should be removed
    public bool RemovePipsBecauseOfNearbyChips(SlideChip baseChip, List<SlideChip> nearbyChips, float removePipDelay, out int numPipsRemoved)
    {
        // Checks the four orthogonal neighbours of baseChip: where a chip from nearbyChips sits in
        // that neighbour cell and baseChip still has the side facing it, that side is removed with
        // the given animation delay and counted in numPipsRemoved. Returns true once triBits is 0,
        // meaning no sides remain.
        numPipsRemoved = 0;

        // Direction indices: 0 is row+1, 1 is col+1, 2 is row-1 and 3 is col-1; UpdateWordState
        // colours quad sides with the same mapping.
        for (int dirIndex = 0; dirIndex < 4; dirIndex++)
        {
            int dc = 0, dr = 0;
            if (dirIndex == 0) dr = 1;
            if (dirIndex == 1) dc = 1;
            if (dirIndex == 2) dr = -1;
            if (dirIndex == 3) dc = -1;

            SlideCell cell = this.GetCell(baseChip.cell.col + dc, baseChip.cell.row + dr);
            foreach (SlideChip chip in nearbyChips)
            {
                if (chip.cell == cell)
                {
                    if (baseChip.HasPip(dirIndex))
                    {
                        baseChip.RemovePip(dirIndex, removePipDelay);
                        numPipsRemoved++;
                    }
                    // Stops at the first chip found in that cell, so a side is removed at most
                    // once per call.
                    break;
                }
            }
        }

        if (baseChip.triBits == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts by restoring the saved game if one exists.
    /// </summary>
    public void Start()
    {
        this.RestartGame(true);
    }

    /// <summary>
    /// Arrow keys and WASD each map to a one-cell Move; down and S move toward row 0, which
    /// GetCellPos places at the bottom.
    /// </summary>
    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.LeftArrow)) this.Move(-1, 0);
        if (Input.GetKeyDown(KeyCode.RightArrow)) this.Move(1, 0);
        if (Input.GetKeyDown(KeyCode.DownArrow)) this.Move(0, -1);
        if (Input.GetKeyDown(KeyCode.UpArrow)) this.Move(0, 1);
        if (Input.GetKeyDown(KeyCode.A)) this.Move(-1, 0);
        if (Input.GetKeyDown(KeyCode.D)) this.Move(1, 0);
        if (Input.GetKeyDown(KeyCode.S)) this.Move(0, -1);
        if (Input.GetKeyDown(KeyCode.W)) this.Move(0, 1);

        // The score display snaps down if the target fell below it; otherwise it closes 10% of the
        // gap each frame, so from 0 toward 10 it reads 1, then 1.9, then 2.71, rounded for the
        // label.
        if (this.displayScore > this.showScore)
        {
            this.displayScore = this.showScore;
        }
        if (this.displayScore < this.showScore)
        {
            this.displayScore += (this.showScore - this.displayScore) * 0.1f;
        }
        this.navBar.label.text = Mathf.RoundToInt(this.displayScore).ToString();

        this.hintTimer += Time.deltaTime;

        // While a search runs, neither the hint button nor the NO WORDS label is shown.
        if (!this.isGameOver && this.isSearchingForSolutions)
        {
            this.noWordsLabel.gameObject.SetActive(false);
            this.hintButton.transform.parent.gameObject.SetActive(false);
        }
        else if (!this.useNumbersInsteadOfLetters)
        {
            // Game over holds when it is already flagged, or when the finished search found
            // nothing on a full board and NOWORDS_TIME seconds have passed since it began. The
            // flag is saved once, on that transition.
            if (this.isGameOver || (this.bestSolution == null && this.CountNumOpenCells() == 0 && this.hintTimer >= NOWORDS_TIME))
            {
                if (!this.isGameOver)
                {
                    this.isGameOver = true;
                    this.SaveUserData();
                }

                // The sound and haptic play only on the frame the label first becomes visible.
                if (!this.noWordsLabel.gameObject.activeSelf)
                {
                    SFXPlayer.Slide_NoMoreWords();
                    iOSHapticsBinding.HapticsNotificationError();
                }
                this.noWordsLabel.gameObject.SetActive(true);
                this.hintButton.transform.parent.gameObject.SetActive(false);
                this.noWordsLabel.color = Theme.current.topWordColor;
                this.noWordsLabel.text = "NO WORDS";

                // A tutorial message still on screen is hidden when the game ends.
                if (this.isTutorialOn && !this.hasCompletedTutorial && this.tutorialStepInProgress)
                {
                    this.tutorialStepInProgress = true;
                    this.tutorialPane.Hide();
                }
            }
            else if (this.hintTimer < HINT_TIME || this.CountNumOpenCells() > 0)
            {
                this.noWordsLabel.gameObject.SetActive(false);
                this.hintButton.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                this.noWordsLabel.gameObject.SetActive(false);
                this.hintButton.transform.parent.gameObject.SetActive(true);
                this.hintButton.isEnabled = true;
            }
        }

        // The end-game button only appears after game over.
        this.endGameButton.gameObject.SetActive(this.isGameOver);

        this.CheckTutorialState();
    }

    /// <summary>
    /// Rebuilds the grid from scratch and then either restores the saved board and counters or
    /// starts a new game with three random letters. It then refreshes the word state, starts a
    /// search and saves. It also sets the shared event system's drag threshold to 50 pixels.
    /// </summary>
    public void RestartGame(bool shouldLoadSavedData)
    {
        SWCore.instance.eventSystem.pixelDragThreshold = 50;
        this.RemoveEverything();
        this.CreateGrid();
        // The grid is drawn at 70% scale inside gridHolder.
        this.gridHolder.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);

        SlideUserData userData = SWCore.instance.slideUserData;
        MBUtils.Log("RESTART!");

        this.tutorialStepInProgress = false;
        if (shouldLoadSavedData && userData.isSaved)
        {
            this.moveCount = userData.moveCount;
            this.wordCount = userData.wordCount;
            this.letterCount = userData.letterCount;
            this.numBonusFound = userData.numBonusFound;
            this.futureLetters = userData.futureLetters;
            this.score = userData.score;
            this.displayScore = this.score;
            this.showScore = this.score;
            this.lettersUntilVowel = userData.lettersUntilVowel;
            this.lettersUntilNumber = userData.lettersUntilNumber;
            this.isTutorialOn = userData.isTutorialOn;
            this.tutorialStep = userData.tutorialStep;
            this.tutorialStepInProgress = userData.tutorialStepInProgress;
            this.hasCompletedTutorial = userData.hasCompletedTutorial;
            this.isGameOver = userData.isGameOver;
            this.version = userData.version;

            // Saved letters are read row-major, one character per cell; '~' and cells past the end
            // of the saved string stay empty.
            for (int i = 0; i < this.cells.Count; i++)
            {
                int col = i % this.cols;
                int row = i / this.cols;
                if (i < userData.boardLetters.Length)
                {
                    string letter = userData.boardLetters[i].ToString();
                    if (letter != "~")
                    {
                        CreateLetterChip(col, row, letter);
                    }
                }
            }
            // Refills the restored letter queue in case it was saved with fewer than 15 letters.
            this.UpdateFutureLetters();

            this.slideProgress.wordCount = this.wordCount;
            this.slideProgress.moveIndex = userData.moveIndex;
            this.slideProgress.version = this.version;
            this.slideProgress.UpdateShapes();
        }
        else
        {
            this.moveCount = 0;
            this.wordCount = 0;
            this.letterCount = 0;
            this.numBonusFound = 0;
            this.futureLetters = string.Empty;
            this.displayScore = 0;
            this.score = 0;
            this.showScore = 0;
            this.lettersUntilVowel = 0;
            // A new game starts the number countdown at 10 and the vowel countdown at 0, so the
            // first generated letter is a vowel.
            this.lettersUntilNumber = 10;
            this.version = 1;

            this.slideProgress.version = this.version;
            this.isGameOver = false;
            this.ResetTutorial();

            this.UpdateFutureLetters();

            this.slideProgress.wordCount = 0;
            this.slideProgress.moveIndex = -1;
            this.slideProgress.UpdateShapes();

            // Places letters at random cells until three chips exist. CreateLetterChip returns
            // null for an occupied cell, and the letter is consumed only when placement succeeds,
            // so a collision simply retries.
            while (this.chips.Count < 3)
            {
                SlideChip chip = this.CreateLetterChip(RXRandom.Range(0, this.cols), RXRandom.Range(0, this.rows), this.futureLetters[0].ToString());
                if (chip != null)
                {
                    this.futureLetters = this.futureLetters.Substring(1);
                    this.UpdateFutureLetters();
                }
            }
        }

        // Demo mode replaces whatever board was built or loaded with a fixed layout.
        if (Config.IS_DEMO_MODE)
        {
            this.CreateVideoDemoState();
        }

        this.UpdateWordState();
        this.StartGameOverCheck();

        this.SaveUserData();
    }

    /// <summary>
    /// Removes every chip and fills cells row-major from a fixed string, skipping '~'; counters and
    /// the letter queue are left as they are apart from a refill.
    /// </summary>
    private void CreateVideoDemoState()
    {
        foreach (SlideChip c in this.chips)
        {
            c.cell.chip = null;
            Destroy(c.gameObject);
        }
        this.chips.Clear();
        
        string letters = "MEOMGADSÎÏEUÎNOB";
        for (int i = 0; i < this.cells.Count; i++)
        {
            int col = i % this.cols;
            int row = i / this.cols;
            if (i < letters.Length)
            {
                string letter = letters[i].ToString();
                if (letter != "~")
                {
                    CreateLetterChip(col, row, letter);
                }
            }
        }
        this.UpdateFutureLetters();
    }

    /// <summary>
    /// Hands this screen to the user data object, which reads the state it stores from here.
    /// </summary>
    private void SaveUserData()
    {
        SWCore.instance.slideUserData.Save(this);
    }

    /// <summary>
    /// Destroys all cells and chips and clears the word; RestartGame follows this with CreateGrid
    /// because the cell list is left empty.
    /// </summary>
    public void RemoveEverything()
    {
        this.wordChips.Clear();

        foreach (SlideCell c in this.cells)
        {
            Destroy(c.gameObject);
        }
        this.cells.Clear();

        foreach (SlideChip c in this.chips)
        {
            Destroy(c.gameObject);
        }
        this.chips.Clear();

        this.UpdateWordState();
    }

    /// <summary>
    /// Creates cells row by row, so list index row*cols+col matches what GetCell reads.
    /// </summary>
    public void CreateGrid()
    {
        for (int row = 0; row < this.rows; row++)
        {
            for (int col = 0; col < this.cols; col++)
            {
                SlideCell s = Instantiate(this.cellPrefab, this.gridHolder);
                (s.transform as RectTransform).SetSize(TILE_SIZE, TILE_SIZE);
                s.transform.localPosition = this.GetCellPos(col, row);
                s.transform.localScale = Vector3.one;
                s.Init(col, row);
                
                this.cells.Add(s);
            }
        }
    }

    /// <summary>
    /// Places a new chip on an empty cell and links chip and cell both ways; returns null without
    /// creating anything when the cell is occupied. col and row must be on the board, since the
    /// cell from GetCell is dereferenced.
    /// </summary>
    public SlideChip CreateLetterChip(int col, int row, string letter)
    {
        SlideCell cell = this.GetCell(col, row);
        if (cell.chip != null)
        {
            return null;
        }
        
        SlideChip chip = Instantiate(this.letterChipPrefab, this.gridHolder);
        (chip.transform as RectTransform).SetSize(TILE_SIZE, TILE_SIZE);
        chip.transform.localScale = Vector3.one;
        cell.chip = chip;
        chip.cell = cell;
        chip.transform.localPosition = cell.transform.localPosition;
        chip.Init(letter, this.useNumbersInsteadOfLetters);

        this.chips.Add(chip);

        return chip;
    }

    /// <summary>
    /// Spawns a floating label under the grid to take its local position, then reparents it to this
    /// screen. It scales in after delay and plays a pop sound for the level, then flies to the nav
    /// bar score, where level is added to showScore and the label is destroyed.
    /// </summary>
    private void ShowPopLabel(Vector3 pos, string message, float delay, int level)
    {
        SlidePopLabel popLabel = Instantiate(this.popLabelPrefab, this.gridHolder);
        popLabel.label.text = message;
        popLabel.transform.localPosition = pos;
        popLabel.transform.localScale = Vector3.zero;
        // SetParent keeps the world position, and the later scale tweens then apply in this
        // screen's space instead of the grid's 70% scale.
        popLabel.transform.SetParent(this.transform);

        popLabel.transform.DOScale(Vector3.one, 0.8f).OnStart(delegate {
            popLabel.transform.localScale = Vector3.one * 0.9f;
            SFXPlayer.Slide_PopScore(level);
            iOSHapticsBinding.HapticsImpactLight();
        }).SetDelay(delay).SetEase(Ease.OutBack).OnComplete(delegate {
            // The target is the nav bar label converted into the label's parent space, 10 units
            // below it.
            Vector3 messageTargetLocalPos = popLabel.transform.parent.InverseTransformPoint(this.navBar.label.transform.position) + (new Vector3(0f, -10f, 0f));

            popLabel.transform.DOLocalMove(messageTargetLocalPos, 0.5f).SetEase(Ease.InQuad).OnComplete(delegate {
                SFXPlayer.Slide_PopLabelHitsScore(level);
                this.showScore += level;
                this.displayScore = this.showScore;
                Destroy(popLabel.gameObject);
            });

            popLabel.transform.DOScale(Vector3.one * 0.3f, 0.5f).SetEase(Ease.InQuad);
        });
    }

    /// <summary>
    /// Centre of a cell in grid-local space, with the grid centred on the origin and row 0 at the
    /// bottom. For a 4x4 grid of 200-unit tiles, col 0 is at x=-300 and col 3 at x=300.
    /// </summary>
    public Vector3 GetCellPos(int col, int row)
    {
        float fullWidth = this.cols * TILE_SIZE;
        float fullHeight = this.rows * TILE_SIZE;

        return new Vector3(-fullWidth/2f + TILE_SIZE * col + TILE_SIZE/2f, -fullHeight/2f + TILE_SIZE * row + TILE_SIZE/2f, 0f);
    }

    /// <summary>
    /// Returns null for any coordinate off the board; callers rely on this to stop moves and
    /// neighbour checks at the edges.
    /// </summary>
    public SlideCell GetCell(int col, int row)
    {
        if (col < 0 || col >= this.cols || row < 0 || row >= this.rows)
        {
            return null;
        }
        
        return this.cells[row * this.cols + col];
    }

    /// <summary>
    /// Counts cells with no chip; zero means the board is full, which gates searches, hints and
    /// moves.
    /// </summary>
    public int CountNumOpenCells()
    {
        int count = 0;

        for (int col = 0; col < this.cols; col++)
        {
            for (int row = 0; row < this.rows; row++)
            {
                SlideCell cell = this.GetCell(col, row);
                if (cell == null || cell.chip == null)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Counts quad chips (Pip type) on the board; tutorial steps 5 and 7 wait until at least one
    /// exists.
    /// </summary>
    public int CountNumQuads()
    {
        int count = 0;
        
        for (int col = 0; col < this.cols; col++)
        {
            for (int row = 0; row < this.rows; row++)
            {
                SlideCell cell = this.GetCell(col, row);
                if (cell != null && cell.chip != null && cell.chip.chipType == SlideChipType.Pip)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Shifts every chip one cell in the given direction, resolves bomb-quad hits, then spawns the
    /// next letter or a quad on an empty cell of the trailing edge. Input is ignored while a
    /// tutorial pane animates in or the options popup is open, and a full board refuses to move.
    /// </summary>
    public void Move(int dirC, int dirR)
    {
        if (this.tutorialPaneInTransition)
        {
            return;
        }

        if (this.optionsPopup != null)
        {
            return;
        }

        if (this.CountNumOpenCells() == 0)
        {
            SFXPlayer.Slide_CantMove();
            return;
        }

        if (this.hintAnimationPlaying)
        {
            this.StopHintAnimation();
        }

        // Chips nearest the leading edge go first, so each frees its cell before the chip behind
        // tries to enter it. Moving left, col 0 is processed first, and a chip at col 1 moves only
        // if col 0 is empty afterwards. Each chip moves at most one cell per call.
        if (dirC < 0)
        {
            this.chips.Sort((SlideChip a, SlideChip b) => a.cell.col - b.cell.col);
        }

        if (dirC > 0)
        {
            this.chips.Sort((SlideChip a, SlideChip b) => b.cell.col - a.cell.col);
        }

        if (dirR < 0)
        {
            this.chips.Sort((SlideChip a, SlideChip b) => a.cell.row - b.cell.row);
        }

        if (dirR > 0)
        {
            this.chips.Sort((SlideChip a, SlideChip b) => b.cell.row - a.cell.row);
        }

        List<SlideChip> bombedChips = new List<SlideChip>();
        int bombCount = 0;

        foreach (SlideChip c in this.chips)
        {
            int newCol = c.cell.col + dirC;
            int newRow = c.cell.row + dirR;
            SlideCell destCell = this.GetCell(newCol, newRow);
            // A chip at the leading edge gets a null destination and stays put.
            if (destCell != null)
            {
                if (destCell.chip == null)
                {
                    c.cell.chip = null;
                    destCell.chip = c;
                    c.cell = destCell;
                    c.transform.DOLocalMove(destCell.transform.localPosition, 0.2f).SetEase(Ease.OutExpo);
                }
                else
                {
                    // A bomb meeting a quad, either way round: both chips are queued for removal,
                    // both cells are emptied, and the mover slides into the target cell while
                    // shrinking. Each hit scores 1.
                    if ((c.chipType == SlideChipType.Bomb && destCell.chip.chipType == SlideChipType.Pip) ||
                        (c.chipType == SlideChipType.Pip  && destCell.chip.chipType == SlideChipType.Bomb))
                    {
                        SlideChip bombedChip = c.chipType == SlideChipType.Bomb ? c : destCell.chip;
                        // Draws the bomb above the other chip while they overlap.
                        bombedChip.transform.SetAsLastSibling();
                        bombedChips.Add(c);
                        bombedChips.Add(destCell.chip);
                        bombCount++;
                        int scoreInc = 1;
                        this.ShowPopLabel(destCell.transform.localPosition, "+" + scoreInc, 0.3f, scoreInc);
                        this.score += scoreInc;
                        destCell.chip = null;
                        c.cell.chip = null;
                        c.transform.DOLocalMove(destCell.transform.localPosition, 0.2f).SetEase(Ease.OutExpo);
                    }
                }
            }
        }

        // Removal from chips happens here, after the loop that iterates that list.
        for (int i = 0; i < bombedChips.Count; i++)
        {
            SlideChip bombedChip = bombedChips[i];
            this.chips.Remove(bombedChip);
            bombedChip.transform.DOScale(Vector3.zero, 0.2f).SetDelay(0.1f).SetEase(Ease.InBack).OnComplete(delegate {
                Destroy(bombedChip.gameObject);
            });
        }

        // Cells are sorted by the same key as the chips; the last edgeCount entries are then the
        // row or column farthest from the leading edge, for example col cols-1 when moving left.
        List<SlideCell> sortedCells = new List<SlideCell>(this.cells);
        if (dirC < 0)
        {
            sortedCells.Sort((SlideCell a, SlideCell b) => a.col - b.col);
        }

        if (dirC > 0)
        {
            sortedCells.Sort((SlideCell a, SlideCell b) => b.col - a.col);
        }

        if (dirR < 0)
        {
            sortedCells.Sort((SlideCell a, SlideCell b) => a.row - b.row);
        }

        if (dirR > 0)
        {
            sortedCells.Sort((SlideCell a, SlideCell b) => b.row - a.row);
        }
        bool movingInCol = dirC != 0;
        // A horizontal move has a trailing column of rows cells; a vertical move has a trailing
        // row of cols cells.
        int edgeCount = movingInCol ? this.rows : this.cols;

        List<SlideCell> edgeCells = new List<SlideCell>();
        for (int i = sortedCells.Count - edgeCount; i < sortedCells.Count; i++)
        {
            SlideCell cell = sortedCells[i];
            if (cell.chip == null)
            {
                edgeCells.Add(cell);
            }
        }

        // With no empty trailing cell the move ends here: chips that shifted keep their new cells,
        // but no chip spawns, moveCount is unchanged and no new search starts.
        if (edgeCells.Count == 0)
        {
            SFXPlayer.Slide_CantMove();
            this.SaveUserData();
            return;
        }

        this.KillGameOverCheck();
        SlideCell targetCell = RXRandom.GetRandom(edgeCells);
        // Refills first so that futureLetters[0] exists.
        this.UpdateFutureLetters();
        string letter;
        // slideProgress decides when a quad arrives instead of a letter; a quad is created like a
        // letter chip from the character SlideChip.FULL_TRI_ASCII and does not consume the letter
        // queue.
        if (this.slideProgress.IsNextMoveQuad())
        {
            letter = ((char)SlideChip.FULL_TRI_ASCII).ToString();
        }
        else
        {
            letter = this.futureLetters[0].ToString();
            this.futureLetters = this.futureLetters.Substring(1);
        }
        SlideChip newChip = this.CreateLetterChip(targetCell.col, targetCell.row, letter);
        this.UpdateFutureLetters();

        // The new chip starts one cell beyond the board, opposite the move direction, and slides
        // in with the rest.
        Vector3 targetLocalPos = newChip.transform.localPosition;
        newChip.transform.localPosition = this.GetCellPos(targetCell.col - dirC, targetCell.row - dirR);
        newChip.transform.DOLocalMove(targetLocalPos, 0.2f).SetEase(Ease.OutExpo);
        newChip.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
        newChip.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.OutBack);

        this.moveCount++;
        this.slideProgress.AddMove();

        this.UpdateWordState();
        this.StartGameOverCheck();
        this.CloseHint();

        this.UpdateTutorialAfterSwipe();

        SFXPlayer.Slide_MoveBoard();
        this.SaveUserData();
    }

    /// <summary>
    /// Clears bestSolution, then starts a fresh DoGameOverCheck only when the board is full, or
    /// during tutorial steps 0 and 1, whose text uses the found word. Number mode never searches.
    /// hintTimer restarts with the search, so the hint and NO WORDS delays count from here.
    /// </summary>
    private void StartGameOverCheck()
    {
        if (this.useNumbersInsteadOfLetters)
        {
            return;
        }

        this.bestSolution = null;
        if (this.isTutorialOn && !this.hasCompletedTutorial && this.tutorialStep <= 1)
        {
            // Don't check for game over while the tutorial is on and you're on the first two steps
        }
        else
        {
            if (this.CountNumOpenCells() > 0)
            {
                return;
            }
        }

        this.KillGameOverCheck();
        this.isSearchingForSolutions = true;
        this.hintTimer = 0f;
        this.gameOverCoroutine = this.DoGameOverCheck();
        this.StartCoroutine(this.gameOverCoroutine);
    }

    /// <summary>
    /// Stops the running search and drops its handle; isSearchingForSolutions is not changed here.
    /// </summary>
    private void KillGameOverCheck()
    {
        if (this.gameOverCoroutine != null)
        {
            this.StopCoroutine(this.gameOverCoroutine);
            this.gameOverCoroutine = null;
        }
    }

    /// <summary>
    /// Joins the letters of the stack's cells in order.
    /// </summary>
    private string GetStackAsString(List<GameOverCheckCell> s)
    {
        string str = string.Empty;
        foreach (GameOverCheckCell cell in s)
        {
            str += cell.cell.chip.letter;
        }
        return str;
    }

    /// <summary>
    /// Depth-first search for a word built from letter chips, run once per word list in
    /// slideWordListIndices. A path may extend to any unused letter next to any letter already in
    /// it, diagonals included, matching how UpdateWordState makes chips tappable. The first pass
    /// that finds any word ends the search; the best word is the shortest, with ties going to the
    /// lower frequency value.
    /// </summary>
    private IEnumerator DoGameOverCheck()
    {
        List<List<SlideCell>> solutions = new List<List<SlideCell>>();
        // Starts high so that the first word found sets it.
        int bestSolutionFreq = 9999999;

        int numYields = 0;
        int totalNumPopped = 0;
        int passIndex = 0;
        for (int w = 0; w < slideWordListIndices.Length; w++)
        {
            int wordListIndex = slideWordListIndices[w];
            List<GameOverCheckCell> curSolution = new List<GameOverCheckCell>();
            string curSolutionStr = string.Empty;

            List<GameOverCheckCell> stack = new List<GameOverCheckCell>();
            // Every letter chip is a start cell at depth 0; quads and other chip types never join
            // a path.
            foreach (SlideCell cell in this.cells)
            {
                if (cell != null && cell.chip != null && cell.chip.chipType == SlideChipType.Letter)
                {
                    stack.Push(new GameOverCheckCell(cell, 0));
                }
            }
            int numPopped = 0;
            startTime = Time.realtimeSinceStartup;
            while (stack.Count > 0)
            {
                GameOverCheckCell curCell = stack.Pop();
                numPopped++;
                totalNumPopped++;
                int curDepth = curCell.depth;
                // Backtracking: the path keeps only its first curDepth cells before this cell is
                // appended. With a three-cell path, popping a depth-1 entry keeps one cell and
                // appends the new one as the second.
                curSolution.RemoveRange(curDepth, curSolution.Count - curDepth);
                curSolutionStr = curSolutionStr.Substring(0, curDepth);

                curSolution.Add(curCell);
                curSolutionStr += curCell.cell.chip.letter;
                int checkFreq = 0;
                // Only paths of three or more letters are checked as words; checkFreq receives the
                // word's frequency value, used as a tie-break.
                if (curSolutionStr.Length >= 3 && 
                    WordList.CheckWordExcludingBadWords(curSolutionStr, wordListIndex, out checkFreq))
                {
                    List<SlideCell> solution = new List<SlideCell>();
                    for (int i = 0; i < curSolution.Count; i++)
                    {
                        solution.Add(curSolution[i].cell);
                    }
                    solutions.Add(solution);
                    // Replacement rule: fewer cells wins, and at equal length the lower frequency
                    // value wins; on a full tie the first word found is kept.
                    if (this.bestSolution == null || solution.Count < this.bestSolution.Count || (solution.Count == this.bestSolution.Count && checkFreq < bestSolutionFreq))
                    {
                        this.bestSolution = solution;
                        bestSolutionFreq = checkFreq;
                    }
                }

                // Extends the path only while another letter fits under the pass length limit and
                // the word list has longer words with this prefix.
                if ((curDepth + 1) < maxSearchWordLengths[w] && WordList.wordTrie.PrefixHasChildren(curSolutionStr, wordListIndex))
                {
                    foreach (GameOverCheckCell pathCell in curSolution)
                    {
                        for (int i = pathCell.cell.row - 1; i <= pathCell.cell.row + 1; i++)
                        {
                            for (int j = pathCell.cell.col - 1; j <= pathCell.cell.col + 1; j++)
                            {
                                SlideCell adjCell = GetCell(j, i);
                                if (adjCell != null && adjCell.chip != null && adjCell.chip.chipType == SlideChipType.Letter && adjCell != pathCell.cell)
                                {
                                    // Cells already in the path are never reused.
                                    int foundIndex = curSolution.FindIndex(delegate (GameOverCheckCell sCell)
                                    {
                                        return sCell.cell == adjCell;
                                    });
                                    if (foundIndex == -1)
                                    {
                                        // Skips a cell that is already waiting on the stack at the
                                        // same depth, which keeps the stack from filling with
                                        // duplicates.
                                        int stackIndex = stack.FindIndex(delegate (GameOverCheckCell sCell)
                                        {
                                            return sCell.cell == adjCell && sCell.depth == curDepth + 1;
                                        });
                                        if (stackIndex == -1)
                                        {
                                            stack.Push(new GameOverCheckCell(adjCell, curDepth + 1));
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Time slicing: after 300 pops, the search yields a frame whenever the current
                // slice has run over 4 ms. If it has not, the count is kept and the check repeats
                // on every pop until it has.
                if (numPopped >= 300)
                {
                    float execTime = Time.realtimeSinceStartup - startTime;
                    if (execTime > 0.004f)
                    {
                        numYields++;
                        yield return null;
                        numPopped = 0;
                        startTime = Time.realtimeSinceStartup;
                    }
                }
            }

            // Stops after the first pass that finds a word, so later word lists are searched only
            // when earlier ones had nothing.
            if (this.bestSolution != null)
            {
                passIndex = w;
                break;
            }
        }
        // Update reads this flag to switch from hiding the labels to offering the hint or NO
        // WORDS.
        this.isSearchingForSolutions = false;

        if (this.bestSolution != null)
        {
            string bestSolutionStr = string.Empty;
            foreach (SlideCell cell in this.bestSolution)
            {
                bestSolutionStr += cell.chip.letter;
            }
            MBUtils.Log("--- Pass index: " + passIndex + ", Num solns: " + solutions.Count + ", Best soln: " + bestSolutionStr + ", freq: " + bestSolutionFreq);
        }
        else
        {
            MBUtils.Log("--- No solutions found");
        }
    }

    /// <summary>
    /// Tops the queue up to 15 letters. A vowel is forced whenever the countdown reaches zero or
    /// below, and the countdown then restarts from RXRandom.Range(2, 4); every other letter comes
    /// from the consonant pile. Each added letter is upper-cased and counted in letterCount.
    /// </summary>
    private void UpdateFutureLetters()
    {
        while (this.futureLetters.Length < 15)
        {
            bool isVowel = false;
            this.lettersUntilVowel--;
            if (this.lettersUntilVowel <= 0)
            {
                isVowel = true;
                this.lettersUntilVowel = RXRandom.Range(2, 4);
            }

            RXStockpile<char> pile = isVowel ? LetterList.vowels : LetterList.consonants;

            this.futureLetters += (pile.GetRandomItem(true).ToString().ToUpperInvariant());
            this.letterCount++;
        }
    }

    /// <summary>
    /// Tapping a chip already in the word truncates the word from that chip onward: with A, B, C
    /// selected, tapping B leaves only A. Any other chip is appended.
    /// </summary>
    public void OnTapLetterChip(SlideChip chip)
    {
        if (this.wordChips.Contains(chip))
        {
            int index = this.wordChips.IndexOf(chip);
            this.wordChips.RemoveRange(index, this.wordChips.Count - index);
            SFXPlayer.Common_RemoveLetter();
        }
        else
        {
            this.wordChips.Add(chip);
            SFXPlayer.Common_TapLetter();
        }

        this.UpdateWordState();
    }

    /// <summary>
    /// Shows the adjacency rule once while the tutorial is on; the pane closes on a tap or on the
    /// next submitted word.
    /// </summary>
    public void OnTapInvalidLetter()
    {
        if (this.isTutorialOn && !this.isShowingDisableLetterTutorial)
        {
            this.isShowingDisableLetterTutorial = true;
            this.tutorialPane.Show("You can only use letters that are next\n to other letters already in the word", 0f, null, this.UpdateTutorialAfterTap);
        }
    }

    /// <summary>
    /// Recomputes everything that depends on the current word: chip tappability, quad side
    /// highlights, the text box text and buttons, word validity and the next-chip indicator.
    /// </summary>
    private void UpdateWordState()
    {
        foreach (SlideChip c in this.chips)
        {
            c.isUsed = this.wordChips.Contains(c);
            // Chips in the word stay tappable so a tap can truncate the word at them.
            if (c.isUsed)
            {
                c.isTappable = true;
            }
            else
            {
                // With a word started, a chip becomes tappable only when it touches some word chip
                // in any of the eight directions; a chip two cells away in a straight line does
                // not.
                if (this.wordChips.Count > 0)
                {
                    bool isTappable = false;
                    foreach (SlideChip wordChip in this.wordChips)
                    {
                        int colDist = Mathf.Abs(wordChip.cell.col - c.cell.col);
                        int rowDist = Mathf.Abs(wordChip.cell.row - c.cell.row);
                        bool isAdjacent   = colDist + rowDist == 1;
                        bool isDiagonally = colDist == 1 && rowDist == 1;
                        if (isAdjacent || isDiagonally)
                        {
                            isTappable = true;
                            break;
                        }
                    }
                    c.isTappable = isTappable;
                }
                else
                {
                    c.isTappable = true;
                }
            }
            
            // Each quad side facing a word chip is tinted with the check colour, showing which
            // sides submitting would remove; the direction order matches
            // RemovePipsBecauseOfNearbyChips.
            if (c.chipType == SlideChipType.Pip)
            {
                for (int dirIndex = 0; dirIndex < 4; dirIndex++)
                {
                    int dc = 0, dr = 0;
                    if (dirIndex == 0) dr = 1;
                    if (dirIndex == 1) dc = 1;
                    if (dirIndex == 2) dr = -1;
                    if (dirIndex == 3) dc = -1;

                    SlideCell cell = this.GetCell(c.cell.col + dc, c.cell.row + dr);
                    bool isIncluded = false;
                    foreach (SlideChip wordChip in this.wordChips)
                    {
                        if (wordChip.cell == cell)
                        {
                            isIncluded = true;
                            break;
                        }
                    }
                    c.tris[dirIndex].color = isIncluded ? Theme.current.checkColor : Theme.current.textColorStrongButton;
                }
            }

            c.UpdateState();
        }

        string word = this.GetWord();
        this.textBox.label.text = word;
        
        bool wasGood = this.isWordGood;
        // Words need at least three letters. Number mode accepts only the listed sequences;
        // letters are checked against word list 4.
        if (word.Length > 2)
        {
            if (this.useNumbersInsteadOfLetters)
            {
                string[] numbersList = new string[] { "123", "234", "345", "1234", "2345", "12345", "321", "432", "543", "4321", "5432", "54321", "1111", "2222", "3333", "4444", "111", "222", "333", "444" };
                this.isWordGood = numbersList.Contains(word);
            }
            else
            {
                this.isWordGood = WordList.CheckWord(word, 4);
            }
        }
        else
        {
            this.isWordGood = false;
        }
        // The found-word sound plays only when the word turns valid, not on every update.
        if (!wasGood && this.isWordGood)
        {
            SFXPlayer.Common_FoundWord();
        }

        this.textBox.isCheckEnabled = this.isWordGood;
        this.textBox.isXEnabled = word.Length > 0;
        this.textBox.UpdateState();

        this.moveCountLabel.text = "MOVE COUNT: <style=\"bold\">" + this.moveCount + "</style>";

        SlideChipType nextChipType = SlideChipType.None;
        if (this.futureLetters.Length > 0)
        {
            // Character codes below 200 count as a letter, all others as a quad.
            int letter = this.futureLetters[0];
            if (letter < 200)
            {
                nextChipType = SlideChipType.Letter;
            }
            else
            {
                nextChipType = SlideChipType.Pip;
            }
        }
        this.nextIndicator.UpdateNextChip(nextChipType);
    }

    /// <summary>
    /// Concatenates the word chips' letters upper-cased, in tap order.
    /// </summary>
    public string GetWord()
    {
        string str = string.Empty;
        foreach (SlideChip c in this.wordChips)
        {
            str += c.letter.ToUpperInvariant();
        }
        return str;
    }

    // TUTORIAL

    private void ResetTutorial()
    {
        // Restarts the tutorial at step 0 with no step waiting, so CheckTutorialState shows the
        // first message on the next frame.
        this.hasCompletedTutorial = false;
        this.tutorialStep = 0;
        this.tutorialStepInProgress = false;
    }

    private void OnTutorialPaneTap()
    {
        this.tutorialPane.Hide();
    }

    /// <summary>
    /// Called every frame. When no step is in progress, it shows the message for step 0 or the
    /// current odd step and marks the step in progress; even steps show nothing. Steps 1, 5 and 7
    /// wait until a solution or a quad exists.
    /// </summary>
    private void CheckTutorialState()
    {
        if (!this.isTutorialOn || this.hasCompletedTutorial || this.tutorialStepInProgress)
        {
            return;
        }
        
        if (this.tutorialStep == 0)
        {
            this.tutorialStepInProgress = true;
            this.tutorialPaneInTransition = true;
            if (Config.IS_DESKTOP_MODE)
            {
                this.tutorialPane.Show("Click and drag to slide letters on the board.", 0f, this.OnTutorialPaneShowComplete);
            }
            else
            {
                this.tutorialPane.Show("Swipe to slide letters on the board.", 0f, this.OnTutorialPaneShowComplete);
            }
        }
        else if (this.tutorialStep == 1)
        {
            // Step 1 names a word from the latest search. After a swipe UpdateTutorialState clears
            // the in-progress flag, so the message is rebuilt with the new word, updating the text
            // in place if the pane is already visible.
            if (this.bestSolution != null)
            {
                this.tutorialStepInProgress = true;

                string solution = string.Empty;
                foreach (SlideCell c in this.bestSolution)
                {
                    solution += c.chip.letter;
                }

                string clickOrTap = Config.IS_DESKTOP_MODE ? "clicking on" : "tapping";
                string msg = "Spell words by " + clickOrTap + " letters." + "\nSpell <style=\"bold\">" + solution + "</style>";
                if (this.tutorialPane.isVisible)
                {
                    this.tutorialPane.UpdateText(msg);
                    this.tutorialPaneInTransition = false;
                }
                else
                {
                    this.tutorialPane.Show(msg, 0f, this.OnTutorialPaneShowComplete, this.UpdateTutorialAfterTap);
                    this.tutorialPaneInTransition = true;
                }
            }
        }
        else if (this.tutorialStep == 3)
        {
            this.tutorialStepInProgress = true;
            this.tutorialPaneInTransition = true;
            this.tutorialPane.Show("You can use any letter that is next to\nany other letter in the word\n(even diagonally)", 0f, this.OnTutorialPaneShowComplete, this.UpdateTutorialAfterTap);
        }
        else if (this.tutorialStep == 5)
        {
            if (this.CountNumQuads() > 0)
            {
                this.tutorialStepInProgress = true;
                this.tutorialPaneInTransition = true;
                
                // The highlight colour is the top-word colour blended 20% toward the tutorial text
                // colour, written as hex into the rich-text tag.
                Color messageHighlightColor = Color.Lerp(Theme.current.topWordColor, Theme.current.tutorialTextBlendColor, 0.2f);
                string messageHighlightHexColor = messageHighlightColor.ToHexString();
                this.tutorialPane.Show("<style=\"bold\"><color=#" + messageHighlightHexColor + ">QUADS</color></style> have 4 sides. Make a word\nnext to a side to remove it.", 0f, this.OnTutorialPaneShowComplete, this.UpdateTutorialAfterTap);
            }
        }
        else if (this.tutorialStep == 7)
        {
            if (this.CountNumQuads() > 0)
            {
                this.tutorialStepInProgress = true;
                this.tutorialPaneInTransition = true;
                Color messageHighlightColor = Color.Lerp(Theme.current.topWordColor, Theme.current.tutorialTextBlendColor, 0.2f);
                string messageHighlightHexColor = messageHighlightColor.ToHexString();
                this.tutorialPane.Show("Remove all sides from a <style=\"bold\"><color=#" + messageHighlightHexColor + ">QUAD</color></style> to\npop it and score points.", 0f, this.OnTutorialPaneShowComplete, this.UpdateTutorialAfterTap);
            }
        }
        else if (this.tutorialStep == 9)
        {
            this.tutorialStepInProgress = true;
            this.tutorialPaneInTransition = true;
            this.tutorialPane.Show("When no possible plays remain,\nthe game is over. Good luck!", 0f, this.OnTutorialPaneShowComplete, this.UpdateTutorialAfterTap);
        }
        else if (this.tutorialStep == 11)
        {
            this.tutorialStepInProgress = true;
            this.tutorialPaneInTransition = true;
            Color messageHighlightColor = Color.Lerp(Theme.current.topWordColor, Theme.current.tutorialTextBlendColor, 0.2f);
            string messageHighlightHexColor = messageHighlightColor.ToHexString();
            this.tutorialPane.Show("You do <style=\"bold\">NOT</style> get points for words.\nYou <style=\"bold\">DO</style> get points for <style=\"bold\"><color=#" + messageHighlightHexColor + ">QUADS</color></style>.", 0f, this.OnTutorialPaneShowComplete, this.UpdateTutorialAfterTap);
        }
    }

    /// <summary>
    /// Advances one step and hides the pane. Passing true keeps the step marked in progress, so
    /// CheckTutorialState shows nothing until the next event advances again.
    /// </summary>
    private void GoToNextTutorialStep(bool stillInProgress)
    {
        this.tutorialStep++;
        this.tutorialStepInProgress = stillInProgress;
        this.tutorialPane.Hide();
    }

    /// <summary>
    /// Advances the tutorial on a word submit, swipe or pane tap. Odd steps wait for their event,
    /// then move to the following even step with the in-progress flag kept; the next event of any
    /// kind moves past that even step with the flag cleared, letting the next odd message appear.
    /// Step 10 only advances on a word that removed no quad side, and step 11 completes the
    /// tutorial.
    /// </summary>
    private void UpdateTutorialState(bool wordSubmitted, bool swiped, bool pipRemoved)
    {
        if (!this.isTutorialOn || !this.tutorialStepInProgress)
        {
            return;
        }

        switch (this.tutorialStep)
        {
            case 0:
                if (swiped)
                {
                    this.GoToNextTutorialStep(false);
                }
                break;
            case 1:
                if (wordSubmitted)
                {
                    this.GoToNextTutorialStep(true);
                }
                else
                {
                    // Any other event at step 1, such as a swipe, reopens the step so
                    // CheckTutorialState rebuilds its message.
                    this.tutorialStepInProgress = false;
                }
                break;
            case 2:
                this.GoToNextTutorialStep(false);
                break;
            case 3:
                if (wordSubmitted)
                {
                    this.GoToNextTutorialStep(true);
                }
                break;
            case 4:
                this.GoToNextTutorialStep(false);
                break;
            case 5:
                if (wordSubmitted && pipRemoved)
                {
                    this.GoToNextTutorialStep(true);
                }
                break;
            case 6:
                this.GoToNextTutorialStep(false);
                break;
            case 7:
                if (wordSubmitted)
                {
                    this.GoToNextTutorialStep(true);
                }
                break;
            case 8:
                this.GoToNextTutorialStep(false);
                break;
            case 9:
                if (wordSubmitted)
                {
                    this.GoToNextTutorialStep(true);
                }
                break;
            case 10:
                if (wordSubmitted && !pipRemoved)
                {
                    this.GoToNextTutorialStep(false);
                }
                break;
            case 11:
                if (wordSubmitted)
                {
                    this.tutorialStepInProgress = false;
                    this.tutorialPane.Hide();
                    this.hasCompletedTutorial = true;
                }
                break;
        }
    }

    /// <summary>
    /// Closes the adjacency message before the tutorial checks, so it closes even when the tutorial
    /// is off or already done.
    /// </summary>
    private void UpdateTutorialAfterWordSubmit(bool pipRemoved)
    {
        if (this.isShowingDisableLetterTutorial)
        {
            this.isShowingDisableLetterTutorial = false;
            this.tutorialPane.Hide();
        }
        if (!this.isTutorialOn || this.hasCompletedTutorial)
        {
            return;
        }
        this.UpdateTutorialState(true, false, pipRemoved);
    }

    private void UpdateTutorialAfterSwipe()
    {
        if (!this.isTutorialOn || this.hasCompletedTutorial)
        {
            return;
        }
        this.UpdateTutorialState(false, true, false);
    }

    /// <summary>
    /// Passed as the tap callback of tutorial panes. A tap counts as a word submit, a swipe and a
    /// side removal all at once, so it meets the condition of every step except 10, which needs a
    /// word that removed no side.
    /// </summary>
    private void UpdateTutorialAfterTap()
    {
        if (this.isShowingDisableLetterTutorial)
        {
            this.isShowingDisableLetterTutorial = false;
            this.tutorialPane.Hide();
        }
        if (!this.isTutorialOn || this.hasCompletedTutorial)
        {
            return;
        }
        this.UpdateTutorialState(true, true, true);
    }

    /// <summary>
    /// Ends the input lock that CheckTutorialState set when it showed the pane.
    /// </summary>
    private void OnTutorialPaneShowComplete()
    {
        this.tutorialPaneInTransition = false;
    }

    public void OnInitializePotentialDrag(PointerEventData eventData)
    {
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        this.hasSwipedDuringCurrentDrag = false;
    }

    /// <summary>
    /// Measures the drag from the press position and fires one Move along the dominant axis once it
    /// passes 50 pixels; screen y grows upward, so dragging up increases the row.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        if (this.hasSwipedDuringCurrentDrag)
        {
            return;
        }
        Vector2 delta = eventData.position - eventData.pressPosition;
        float absX = Mathf.Abs(delta.x);
        float absY = Mathf.Abs(delta.y);
        float threshold = 50f;
        if (absX > absY)
        {
            if (absX > threshold)
            {
                if (delta.x < 0)
                {
                    this.Move(-1, 0);
                }
                else
                {
                    this.Move(1, 0);
                }
                this.hasSwipedDuringCurrentDrag = true;
            }
        }
        else
        {
            if (absY > threshold)
            {
                if (delta.y < 0)
                {
                    this.Move(0, -1);
                }
                else
                {
                    this.Move(0, 1);
                }
                this.hasSwipedDuringCurrentDrag = true;
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
    }
}
