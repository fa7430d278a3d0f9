/*
 * Builds two-word letter-grid puzzles. It picks a left and a top word, finds the ways to cover the
 * grid's cells with dictionary words spelled from their combined letters, ranks those solutions
 * and scores the puzzle. PuzzleGenerator keeps the settings and word lists in static fields, which
 * MakeInGamePuzzle or SolveCustomPuzzle set and lazily load before starting a coroutine. The word
 * lists and letterPairs must be loaded first, because the worker reads them without loading them.
 * The coroutine queues a PuzzleGeneratorThread callback on the thread pool and checks its
 * ManualResetEvent once per frame. The worker builds a ';'-separated result string (solution text,
 * word-pair statistics, heuristic score), which the caller receives through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// One instance per queued job; the worker writes puzzleSolutionString, leftLen and topLen, and the
/// waiting coroutine reads them only after the done event is set.
/// </summary>
public class PuzzleGeneratorThread
{
    public int leftLen = 0;
    public int topLen = 0;

    /// <summary>
    /// Result line of the last attempt; GetPuzzleSolutionAsString can return null, so this may hold
    /// null, or stay empty when no attempt gets that far.
    /// </summary>
    public string puzzleSolutionString = string.Empty;

    /// <summary>
    /// Set at the end of either callback; the coroutines poll it with WaitAll to learn when the
    /// result fields are final.
    /// </summary>
    private ManualResetEvent _doneEvent;

    public PuzzleGeneratorThread(ManualResetEvent doneEvent)
    {
        this._doneEvent = doneEvent;
    }

    /// <summary>
    /// Retries random word pairs until one yields a non-null solution string, then extends it with
    /// word-pair statistics and the master heuristic. Every attempt reads the static settings and
    /// word lists of PuzzleGenerator, so changing them during the run affects later attempts.
    /// </summary>
    public void ThreadPoolCallback_GeneratePuzzle(System.Object threadContext)
    {
        int attemptCount = 0;
        bool puzzleCreated = false;

        // A negative maxAttemptsToFindSuccess removes the cap, so the loop runs until a puzzle is
        // found; MakeInGamePuzzle sets -1. With the default 50, at most 50 word pairs are tried.
        while (!puzzleCreated && (PuzzleGenerator.maxAttemptsToFindSuccess < 0 || attemptCount < PuzzleGenerator.maxAttemptsToFindSuccess))
        {
            attemptCount++;

            PuzzleData puzzleData = PuzzleGenerator.GeneratePuzzle();
            // Null means GeneratePuzzle could not pick a word pair within its own tries; this
            // still counts as a spent attempt.
            if (puzzleData == null) continue;

            string letterPairDataStr = string.Empty;
            // Letter-pair ranks are only computed for puzzles the solver accepted; otherwise an
            // empty string goes to GetPuzzleSolutionAsString.
            if (puzzleData.bestSolution != null)
            {
                letterPairDataStr = PuzzleGenerator.GetLetterPairDataStringForPuzzle(PuzzleGenerator.letterPairs, puzzleData.wordLeft, puzzleData.wordTop);
            }

            this.puzzleSolutionString = puzzleData.GetPuzzleSolutionAsString(letterPairDataStr);

            // Only a non-null string is scored; a null one falls through to the next attempt.
            if (puzzleSolutionString != null)
            {
                // The statistics are computed from the solution string itself, then inserted as a
                // new field just before the string's last ';' field.
                string wordPairDataStr = PuzzleGenerator.CalculateLetterPairUseInPuzzle(this.puzzleSolutionString);
                this.puzzleSolutionString = PuzzleGenerator.InsertWordPairDataToPuzzleString(this.puzzleSolutionString, wordPairDataStr);

                // letterPairDataStr is "min_max_avg_total" and wordPairDataStr is "min_max_avg",
                // so the heuristic gets the highest pair rank ([1]), the rounded average rank
                // ([2]), the lowest word-pair count ([0]) and the average count ([2]). These
                // parses need letterPairDataStr to have been filled, which happens only when
                // bestSolution was set above.
                string[] letterPairSplit = letterPairDataStr.Split('_');
                string[] wordPairSplit = wordPairDataStr.Split('_');
                int numVowels = PuzzleGenerator.CountVowelsInString(puzzleData.slug);

                float masterHeuristicVal = PuzzleGenerator.CalcMasterHeuristic(puzzleData.wordLeft.Length, puzzleData.wordTop.Length, numVowels,
                    puzzleData.solutions.Count, puzzleData.bestSolution.worstWordFreq, int.Parse(letterPairSplit[1]), int.Parse(letterPairSplit[2]), int.Parse(wordPairSplit[0]), float.Parse(wordPairSplit[2]));

                // The score becomes the final ';' field with one decimal, which is the field
                // OutputPuzzles sorts on.
                this.puzzleSolutionString += ";" + masterHeuristicVal.ToString("0.0");

                this.leftLen = puzzleData.wordLeft.Length;
                this.topLen = puzzleData.wordTop.Length;

                attemptCount = 0;
                MBUtils.Log(this.puzzleSolutionString);
                puzzleCreated = true;
                break;
            }
        }

        // Set whether or not a puzzle was found, so the waiting coroutine resumes once the loop
        // ends.
        if (_doneEvent != null)
            _doneEvent.Set();
    }

    /// <summary>
    /// Carries the player's two words through the thread pool's state object into
    /// ThreadPoolCallback_GenerateFromWords.
    /// </summary>
    public class InputData
    {
        public string wordLeft;
        public string wordTop;

        public InputData(string left, string top)
        {
            this.wordLeft = left;
            this.wordTop = top;
        }
    }

    /// <summary>
    /// Solves one fixed word pair in a single attempt. Unlike ThreadPoolCallback_GeneratePuzzle, a
    /// failure still produces a string, "&lt;left&gt;,&lt;top&gt;: No Solution Found", so the
    /// caller always receives text.
    /// </summary>
    public void ThreadPoolCallback_GenerateFromWords(System.Object threadContext)
    {
        // threadContext must be an InputData; GenerateSingleCustomInGamePuzzle passes one.
        InputData inputData = threadContext as InputData;

        MBUtils.Log("inputData: " + inputData.wordLeft + ", " + inputData.wordTop);

        PuzzleData puzzleData = new PuzzleData(inputData.wordLeft, inputData.wordTop);
        PuzzleGenerator.GenerateSolution(puzzleData);

        MBUtils.Log("Solution generation finished. Best solution = " + puzzleData.bestSolution);

        string letterPairDataStr = string.Empty;
        if (puzzleData.bestSolution != null)
        {
            letterPairDataStr = PuzzleGenerator.GetLetterPairDataStringForPuzzle(PuzzleGenerator.letterPairs, puzzleData.wordLeft, puzzleData.wordTop);
        }

        this.puzzleSolutionString = puzzleData.GetPuzzleSolutionAsString(letterPairDataStr);

        // When no usable solution exists the lengths are still recorded, so the caller knows the
        // attempted size.
        if (this.puzzleSolutionString == null)
        {
            this.puzzleSolutionString = inputData.wordLeft + "," + inputData.wordTop + ": No Solution Found";
            this.leftLen = puzzleData.wordLeft.Length;
            this.topLen = puzzleData.wordTop.Length;
        }
        else
        {
            string wordPairDataStr = PuzzleGenerator.CalculateLetterPairUseInPuzzle(this.puzzleSolutionString);
            this.puzzleSolutionString = PuzzleGenerator.InsertWordPairDataToPuzzleString(this.puzzleSolutionString, wordPairDataStr);

            string[] letterPairSplit = letterPairDataStr.Split('_');
            string[] wordPairSplit = wordPairDataStr.Split('_');
            int numVowels = PuzzleGenerator.CountVowelsInString(puzzleData.slug);

            float masterHeuristicVal = PuzzleGenerator.CalcMasterHeuristic(puzzleData.wordLeft.Length, puzzleData.wordTop.Length, numVowels,
                puzzleData.solutions.Count, puzzleData.bestSolution.worstWordFreq, int.Parse(letterPairSplit[1]), int.Parse(letterPairSplit[2]), int.Parse(wordPairSplit[0]), float.Parse(wordPairSplit[2]));

            this.puzzleSolutionString += ";" + masterHeuristicVal.ToString("0.0");

            this.leftLen = puzzleData.wordLeft.Length;
            this.topLen = puzzleData.wordTop.Length;
        }

        MBUtils.Log(this.puzzleSolutionString);

        _doneEvent.Set();
    }

    private static object wordListLock = new object();
}

/// <summary>
/// Holds the generation settings, the shared word lists and the static algorithms; the
/// MonoBehaviour instance is needed only so coroutines can be started.
/// </summary>
public class PuzzleGenerator : MonoBehaviour
{
    public class LetterPairData
    {
        public string pair;
        public int count;

        public LetterPairData(string pair, int count)
        { 
            this.pair = pair;
            this.count = count;
        }
    }

    public static StreamWriter streamWriter = null;
    public static string puzzleStringToFlip = string.Empty;
    public static string puzzleFlipOutput = string.Empty;

    public static TextAsset fileForMasterHeuristics = null;
    public static TextAsset puzzlesFileToAmend = null;
    public static TextAsset letterPairsFile = null;
    public static TextAsset puzzlesFileToSort = null;

    /// <summary>
    /// Default output path; MakeInGamePuzzle replaces it with a file under
    /// Application.persistentDataPath.
    /// </summary>
    static public string genPuzzleFilePath = "Assets/Sidewords/Resources/Data/Puzzles/generated_puzzles.txt";
    static public string letterPairsFilePath = "Assets/Sidewords/Resources/Data/Puzzles/letter_pairs.txt";

    static public int wordListForLetterPairs = 2;
    static public bool appendToPuzzleFile = false;

    /// <summary>
    /// The min/max values are the configured length range. The cur* values below are the range that
    /// word selection actually reads, and the coroutines narrow them to one size at a time. Static
    /// initializers run in declaration order, so the cur* fields start as copies of 3 and 5.
    /// </summary>
    static public int minLettersTop = 3;
    static public int maxLettersTop = 5;
    static public int minLettersLeft = 3;
    static public int maxLettersLeft = 5;

    static public int curMinLettersTop = minLettersTop;
    static public int curMaxLettersTop = maxLettersTop;
    static public int curMinLettersLeft = minLettersLeft;
    static public int curMaxLettersLeft = maxLettersLeft;

    static public bool allowDupeLettersInWords = true;
    /// <summary>
    /// When true, GenerateSolution withholds bestSolution from any puzzle whose solution list
    /// includes a one-word solution.
    /// </summary>
    static public bool ignoreSingleSolnPuzzles = true;
    /// <summary>
    /// Passed inverted to the solver's shouldExitOnFirstSolution.
    /// </summary>
    static public bool findMultipleSolutions = true;
    static public int minSolutionsToFind = 1;
    static public int maxSolutionsToFind = 100000;
    static public int numPuzzlesToMake = 1;
    static public int maxAttemptsToFindSuccess = 50;
    static public bool makeNumPuzzlesPerSize = true;
    static public bool onlyMakeLeftLongerPuzzles = false;
    /// <summary>
    /// Handed to KnuthSolver.MAX_TIME for each solve.
    /// </summary>
    static public float timeoutOverride = 3.0f;
    /// <summary>
    /// Comma- or slash-separated candidates; GenerateWords picks one at random and upper-cases it
    /// instead of drawing from puzzleWordsList.
    /// </summary>
    static public string overrideWordLeft = string.Empty;
    static public string overrideWordTop = string.Empty;
    /// <summary>
    /// Indices passed to WordList.GetWordsInList; GenerateSolution resets solverDictToUse to 1 when
    /// it is outside 0 to 4.
    /// </summary>
    static public int wordGenDictToUse = 2;
    static public int solverDictToUse = 1;
    static public TextAsset puzzleWordPairsInputFile = null;
    static public bool useWordPairsInputFile = false;

    static public TextAsset wordListInputFile = null;
    static public bool useWordListInputFile = false;

    /// <summary>
    /// Makes GeneratePuzzle use WordTypes.GetWordsWithLengths instead of GenerateWords.
    /// </summary>
    static public bool useWordInfoForLists = true;
    static public bool useOnlyAdjNoun = false;
	
    /// <summary>
    /// Loaded lazily by MakeInGamePuzzle or SolveCustomPuzzle and then read by worker threads. They
    /// load only while null, so a later change to a dictionary index does not reload them.
    /// </summary>
    [NonSerialized] static public string[] puzzleWordsList = null;
    [NonSerialized] static public string[] solverWordsList = null;

    /// <summary>
    /// Pair strings from the letter-pairs asset; a pair's list position is its rank in
    /// GetLetterPairDataStringForPuzzle.
    /// </summary>
    [NonSerialized] static public List<string> letterPairs = null;
    
    /// <summary>
    /// Serializes the MBPrng picks in GenerateWords, which many pool threads may run at once.
    /// </summary>
    private static object wordListLock = new object();

    /// <summary>
    /// Creates the component once on a new GameObject, so instance can start coroutines.
    /// </summary>
    static public void Init()
    {
        if (PuzzleGenerator.instance == null)
        {
            GameObject puzzleGenObj = new GameObject("PuzzleGenerator");
            PuzzleGenerator.instance = puzzleGenObj.AddComponent<PuzzleGenerator>();
        }
    }

    static public void FlipPuzzle()
    {
    }

    /// <summary>
    /// Orders puzzle lines by descending score (the number after the final ';'), then writes an
    /// optional size header and every line. For example, "…;72.5" sorts before "…;40.1". Math.Sign
    /// turns the float difference into -1, 0 or 1. The list is sorted in place, and a line whose
    /// final field is not a number makes float.Parse throw.
    /// </summary>
    static public void OutputPuzzles(StreamWriter streamWriter, string curPuzzleSize, List<string> puzzles)
    {
        if (puzzles == null) return;

        // Sort puzzles by master heuristics
        puzzles.Sort((a, b) =>
        {
            string[] aSplit = a.Split(';');
            string[] bSplit = b.Split(';');

            int compare = Math.Sign(float.Parse(bSplit[bSplit.Length - 1]) - float.Parse(aSplit[aSplit.Length - 1]));
            return compare;
        });

        if (!String.IsNullOrEmpty(curPuzzleSize))
        {
            streamWriter.WriteLine(curPuzzleSize);
        }

        foreach (string puzzle in puzzles)
        {
            streamWriter.WriteLine(puzzle);
        }
    }

    static public void SortPuzzlesInFile()
    {
    }

    /// <summary>
    /// Counts a, e, i, o, u and y in either case, so "Story" gives 2 (o and y).
    /// </summary>
    static public int CountVowelsInString(string input)
    {
        int vowelCount = 0;

        for (int i = 0; i < input.Length; ++i)
        {
            char letter = input[i];

            bool isVowel = "aeiouyAEIOUY".IndexOf(letter) >= 0;
            if (isVowel)
            {
                vowelCount++;
            }
        }

        return vowelCount;
    }

    /// <summary>
    /// Ranks every pairing of a letter from wordA with a letter from wordB by its position in
    /// letterPairs. It returns "min_max_avg_total", with the average rounded to a whole number. A
    /// pair missing from the list gets letterPairs.Count, one past the last rank. Example: "AB" and
    /// "C" give pairs "AC" and "BC"; at positions 3 and 11 the result is "3_11_7_14".
    /// </summary>
    static public string GetLetterPairDataStringForPuzzle(List<string> letterPairs, string wordA, string wordB)
    {
        int minLetterPairIndex = 99999999;
        int maxLetterPairIndex = -1;
        float avgLetterPairIndex = 0;
        int totalPairIndex = 0;

        for (int i = 0; i < wordA.Length; ++i)
        {
            for (int j = 0; j < wordB.Length; ++j)
            {
                char A = wordA[i];
                char B = wordB[j];

                // Putting the lower char code first makes the lookup order-independent, so 'B'
                // with 'A' and 'A' with 'B' both look up "AB". Matching is exact, so case must
                // match the list.
                if (B < A)
                {
                    char temp = A;
                    A = B;
                    B = temp;
                }

                string pairStr = A.ToString() + B.ToString();

                int curLetterPairIndex = letterPairs.Count;
                // A linear search runs for every pairing, so the cost grows with both word lengths
                // times the list size.
                int index = letterPairs.FindIndex(lp => lp.Equals(pairStr));
                if (index >= 0)
                {
                    curLetterPairIndex = index;
                }

                if (curLetterPairIndex < minLetterPairIndex)
                {
                    minLetterPairIndex = curLetterPairIndex;
                }

                if (curLetterPairIndex > maxLetterPairIndex)
                {
                    maxLetterPairIndex = curLetterPairIndex;
                }

                totalPairIndex += curLetterPairIndex;
            }
        }

        avgLetterPairIndex = (float)totalPairIndex / (wordA.Length * wordB.Length);

        string ret = minLetterPairIndex + "_" + maxLetterPairIndex + "_" + avgLetterPairIndex.ToString("0") + "_" + totalPairIndex;
        return ret;
    }

    /// <summary>
    /// Loads the asset from Resources when none was assigned, then keeps the first space-separated
    /// token of each line. Line order sets the ranks. Lines are split on '\n' only, so a trailing
    /// newline adds an empty entry that no two-letter pair matches.
    /// </summary>
    static public void LoadLetterPairsFromAsset()
    {
        if (PuzzleGenerator.letterPairsFile == null)
        {
            PuzzleGenerator.letterPairsFile = Resources.Load("Data/Puzzles/letter_pairs") as TextAsset;
        }

        string[] letterPairsFileLines = letterPairsFile.text.Split('\n');
        PuzzleGenerator.letterPairs = new List<string>(letterPairsFileLines.Length);

        for (int i = 0; i < letterPairsFileLines.Length; ++i)
        {
            string curLetterPairLine = letterPairsFileLines[i];
            string curLetterPair = curLetterPairLine.Split(' ')[0];

            PuzzleGenerator.letterPairs.Add(curLetterPair);
        }
    }

    static public void AmendPuzzleFileWithLetterPairs()
    {
    }

    static public void GenerateLetterPairFrequencies()
    {
    }

    static public void AmendPuzzleFileWithInputPairs()
    {
    }

    /// <summary>
    /// Rebuilds a ';'-separated string with wordPairDataStr inserted before its last field: "A;B;C"
    /// with "x" becomes "A;B;x;C". An input without ';', such as "A", yields ";x;A".
    /// </summary>
    static public string InsertWordPairDataToPuzzleString(string puzzleStr, string wordPairDataStr)
    {
        string ret = string.Empty;
        string[] puzzleSplit = puzzleStr.Split(';');

        for (int i = 0; i < puzzleSplit.Length - 1; ++i)
        {
            if (i > 0)
            {
                ret += ";";
            }

            ret += puzzleSplit[i];
        }

        ret += ";" + wordPairDataStr + ";" + puzzleSplit.Last();

        return ret;
    }

    /// <summary>
    /// The first ';' field holds the two words separated by a comma. The viable word list is
    /// rebuilt from the string and holds one entry per placement mask, so a word that fits in
    /// several ways counts several times. For every pairing of a letter from each word, the method
    /// counts entries that contain both letters at different positions. It returns "min_max_avg",
    /// with the average to one decimal.
    /// </summary>
    static public string CalculateLetterPairUseInPuzzle(string puzzleStr)
    {
        string[] puzzleSplit = puzzleStr.Split(';');
        string[] words = puzzleSplit[0].Split(',');

        List<string> viableWords;
        List<long> viableBits;

        PuzzleData puzzleData = PuzzleData.CreatePuzzleDataFromString(puzzleStr);
        CalcInputsForPuzzleData(puzzleData, out viableWords, out viableBits);

        int minPairFreq = 99999999;
        int maxPairFreq = -1;
        float avgPairFreq = 0.0f;

        int totalPairFreq = 0;

        for (int i = 0; i < words[0].Length; ++i)
        {
            for (int j = 0; j < words[1].Length; ++j)
            {
                char l1 = words[0][i];
                char l2 = words[1][j];

                int pairCount = 0;
                foreach (string word in viableWords)
                {
                    int wordFirstIndex = word.IndexOf(l1);
                    if (wordFirstIndex == -1)
                        continue;

                    // Removing the first match of l1 before searching for l2 means a same-letter
                    // pair such as 'A','A' only counts words with two A's: "CAT" does not count,
                    // but "AREA" does.
                    string wordWithoutFirstLetter = word.Remove(wordFirstIndex, 1);
                    int secondIndex = wordWithoutFirstLetter.IndexOf(l2);
                    if (secondIndex != -1)
                    {
                        pairCount++;
                    }
                }

                if (pairCount < minPairFreq)
                {
                    minPairFreq = pairCount;
                }

                if (pairCount > maxPairFreq)
                {
                    maxPairFreq = pairCount;
                }

                totalPairFreq += pairCount;
            }
        }

        avgPairFreq = (float)totalPairFreq / (words[0].Length * words[1].Length);

        string ret = minPairFreq + "_" + maxPairFreq + "_" + avgPairFreq.ToString("0.0");

        return ret;
    }

    /// <summary>
    /// Builds the solver's rows. For each solver word of at least three letters that can be spelled
    /// from the combined left and top letters, it adds one row per nonzero placement mask, with
    /// flag j true when bit j of the mask is set. Rows come out in the same order as viableBits
    /// from CalcInputsForPuzzleData, because both methods scan and filter identically.
    /// </summary>
    static public void CalcDLInputsForPuzzleData(PuzzleData puzzleData, out List<List<bool>> dlInputs)
    {
        // Get list with words we can make with left/top letters
        string[] words = PuzzleGenerator.solverWordsList;
        dlInputs = new List<List<bool>>();

        // Find viable words
        for (int i = 0; i < words.Length; ++i)
        {
            // Reset for every word, because the check below consumes letters.
            string curLettersLeft = puzzleData.wordLeft + puzzleData.wordTop;
            string curWord = words[i];

            if (curWord.Length < 3) continue;

            // Make sure we have the letters to create the word
            bool viable = true;
            for (int j = 0; j < curWord.Length; ++j)
            {
                int index = curLettersLeft.IndexOf(curWord[j]);
                if (index != -1)
                {
                    // Each letter is removed once used, so repeats must be supplied: "TOOT" needs
                    // two T's and two O's across both words.
                    curLettersLeft = curLettersLeft.Remove(index, 1);
                }
                else
                {
                    viable = false;
                    break;
                }
            }

            if (viable)
            {
                List<long> curWordBitsList = puzzleData.GetWordAsBits(curWord);
                foreach (long curWordAsBits in curWordBitsList)
                {
                    // A zero mask covers no cell and becomes no row.
                    if (curWordAsBits == 0) continue;

                    List<bool> row = new List<bool>();

                    for (int j = 0; j < puzzleData.cellCount; ++j)
                    {
                        // 1L keeps the shift 64-bit, so a mask can mark up to 64 cells.
                        if ((curWordAsBits & (1L << j)) != 0)
                        {
                            row.Add(true);
                        }
                        else
                        {
                            row.Add(false);
                        }
                    }

                    dlInputs.Add(row);
                }
            }
        }
    }

    /// <summary>
    /// Uses the same filter as CalcDLInputsForPuzzleData but returns parallel lists: viableWords[k]
    /// is the word whose placement mask is viableBits[k].
    /// </summary>
    static public void CalcInputsForPuzzleData(PuzzleData puzzleData, out List<string> viableWords, out List<long> viableBits)
    {
        // Get list with words we can make with left/top letters
        string[] words = PuzzleGenerator.solverWordsList;
        viableWords = new List<string>();
        viableBits = new List<long>();

        // Find viable words
        for (int i = 0; i < words.Length; ++i)
        {
            string curLettersLeft = puzzleData.wordLeft + puzzleData.wordTop;
            string curWord = words[i];

            if (curWord.Length < 3) continue;

            // Make sure we have the letters to create the word
            bool viable = true;
            for (int j = 0; j < curWord.Length; ++j)
            {
                int index = curLettersLeft.IndexOf(curWord[j]);
                if (index != -1)
                {
                    curLettersLeft = curLettersLeft.Remove(index, 1);
                }
                else
                {
                    viable = false;
                    break;
                }
            }

            if (viable)
            {
                List<long> curWordBitsList = puzzleData.GetWordAsBits(curWord);
                foreach (long curWordAsBits in curWordBitsList)
                {
                    if (curWordAsBits == 0) continue;
                    viableBits.Add(curWordAsBits);
                    viableWords.Add(curWord);
                }
            }
        }
    } 

    /// <summary>
    /// Scales each measure to 0..1 and returns their weighted average times 100. Fewer vowels, more
    /// solutions, lower frequency and rank values, and more input-pair uses all raise the score.
    /// The weights total 20, and both average terms weigh 0, so they do not change the result.
    /// Example, 4x4 grid (16 cells, 8 letters): 3 vowels give 0.625, 8 solutions 0.25, worst word
    /// freq 2000 gives 0.8, worst letter pair 50 gives 0.75, worst input pair 8 gives 0.5;
    /// (3.125+1+1.6+3.75+2)/20*100 = 57.375.
    /// </summary>
    static public float CalcMasterHeuristic(int leftLen, int topLen, int numVowels, int numSolns, int worstWordFreq, int worstLetterPair, int avgLetterPair, int worstInputPair, float avgInputPair)
    {
        int cellCount = leftLen * topLen;
        float cellCountF = (float)cellCount;
        float lettersCount = (float)(leftLen + topLen);

        // Numbers larger than these we consider as not being "good" puzzle generation
        int masterMaxSolns = 2 * cellCount;
        int masterMaxWorstWordFreq = 10000;
        int masterMaxLetterPair = 200;

        float percentOfWordVowels = 1.0f - ((float)numVowels / lettersCount);
        // Solutions are capped at twice the cell count, and that cap maps to 1: 40 solutions on a
        // 16-cell grid clamp to 32 and give 1.
        float numSolnsNormalized = Mathf.Clamp((float)numSolns, 0, (float)masterMaxSolns) / 2.0f / cellCountF;
        float worstWordFreqNormalized = 1.0f - Mathf.Clamp((float)worstWordFreq, 0, (float)masterMaxWorstWordFreq) / (float)masterMaxWorstWordFreq;
        float worstLetterPairNormalized = 1.0f - Mathf.Clamp((float)worstLetterPair, 0, (float)masterMaxLetterPair) / (float)masterMaxLetterPair;
        float avgLetterPairNormalized = 1.0f - Mathf.Clamp((float)avgLetterPair, 0, (float)masterMaxLetterPair) / (float)masterMaxLetterPair;
        float worstInputPairNormalized = Mathf.Clamp((float)worstInputPair, 0, cellCount) / cellCountF;
        float avgInputPairNormalized = Mathf.Clamp((float)avgInputPair, 0f, 6f * cellCountF) / 6f / cellCountF;

        // Weights of each normalized value
        float masterWeightPercentOfWordVowels = 5;
        float masterWeightNumSolns = 4;
        float masterWeightWorstWordFreq = 2;
        float masterWeightWorstLetterPair = 5;
        float masterWeightAvgLetterPair = 0;
        float masterWeightWorstInputPair = 4;
        float masterWeightAvgInputPair = 0;
        float totalWeights = masterWeightPercentOfWordVowels + masterWeightNumSolns + masterWeightWorstWordFreq + masterWeightWorstLetterPair + masterWeightAvgLetterPair + masterWeightWorstInputPair + masterWeightAvgInputPair;

        // Combine weighted and normalized values into final 0-100 value
        float masterHeuristicVal = ((percentOfWordVowels * masterWeightPercentOfWordVowels + numSolnsNormalized * masterWeightNumSolns + worstWordFreqNormalized * masterWeightWorstWordFreq
            + worstLetterPairNormalized * masterWeightWorstLetterPair + avgLetterPairNormalized * masterWeightAvgLetterPair + worstInputPairNormalized * masterWeightWorstInputPair + avgInputPairNormalized * masterWeightAvgInputPair) / totalWeights) * 100.0f;
        return masterHeuristicVal;
    }

    static public void RemoveHeuristicValsFromFile()
    {
    }

    static public void AmendPuzzleFileWithMasterHeuristics()
    {
    }

    /// <summary>
    /// Solves puzzleData with KnuthSolver, maps each solution's masks back to words, and sorts the
    /// results. It stores all of them in puzzleData.solutions and makes the first one bestSolution
    /// only when it passes the filters below. bestSolution is not assigned on any rejection path.
    /// </summary>
    static public void GenerateSolution(PuzzleData puzzleData)
    {
        if (solverDictToUse < 0 || solverDictToUse > 4)
        {
            solverDictToUse = 1;
        }

        List<string> viableWords;
        List<long> viableBits;
        // Both calls scan solverWordsList the same way, so dlInputs row k and viableBits[k]
        // describe the same placement.
        CalcInputsForPuzzleData(puzzleData, out viableWords, out viableBits);

        List<List<bool>> dlInputs;
        CalcDLInputsForPuzzleData(puzzleData, out dlInputs);

        KnuthSolver solver = new KnuthSolver();
        solver.shouldExitOnFirstSolution = !PuzzleGenerator.findMultipleSolutions;
        solver.MAX_TIME = PuzzleGenerator.timeoutOverride;
        // Each solution is a list of the placement masks it uses.
        List<List<long>> solutions = solver.Solve(puzzleData.cellCount, dlInputs);

        // Returning here leaves solutions and bestSolution as they were.
        if (solutions.Count < minSolutionsToFind)
            return;

        List<Solution> solutionsStr = solutions.Select(sol =>
        {
            // IndexOf finds the first equal mask, so when two viable words share a mask, the word
            // earlier in solverWordsList is reported.
            string[] words = sol.Select(s => viableWords[viableBits.IndexOf(s)]).ToArray();
            return new Solution(puzzleData, sol, words);
        }).ToList();

        // Sort solutions by layout, then by the worst word freq
        solutionsStr.Sort((a, b) =>
        {
            int compare = 0;

            // Sort by solution layout
            compare = (a.solnLayoutHeuristicVal - b.solnLayoutHeuristicVal);

            // Sort by solution worst word frequency
            if (compare == 0)
            {
                compare = (a.worstWordFreq - b.worstWordFreq);
            }

            return compare;
        });

        // Ignore puzzles with single solution words if specified
        bool hasSingleSolnWord = false;
        foreach (Solution solution in solutionsStr)
        {
            if (solution.puzzleWords.Length == 1)
            {
                hasSingleSolnWord = true;
            }
        }

        puzzleData.solutions = solutionsStr;

        if (solutionsStr.Count > 0 && solutionsStr.Count >= minSolutionsToFind)
        {
            if (!hasSingleSolnWord || !ignoreSingleSolnPuzzles)
            {
                if (solutionsStr[0].worstWordFreq < WordList.wordListSizes[solverDictToUse])
                {
                    puzzleData.bestSolution = solutionsStr[0];
                }
            }
        }
    }

    /// <summary>
    /// A case-sensitive pairwise check: "Aa" has no duplicate, "LOOP" does.
    /// </summary>
    static public bool ContainsDuplicateChar(string input)
    {
        for (int i = 0; i < input.Length; ++i)
        {
            for (int j = i + 1; j < input.Length; ++j)
            {
                if (input[i] == input[j])
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Draws random words from puzzleWordsList until both lengths fit the cur* ranges, or takes
    /// them from the override lists. The 200-draw budget in iterationTimeout is shared by both
    /// words and all 100 outer attempts. Once it is spent, later attempts draw nothing, and the
    /// method returns false unless overrides supply the missing words. The left word is chosen
    /// first because the top word's check uses its length.
    /// </summary>
    static public bool GenerateWords(out string wordLeft, out string wordTop)
    {
        int maxAttempts = 100;
        int iterationTimeout = 200;

        wordLeft = string.Empty;
        wordTop = string.Empty;

        int maxCombinedLen = curMaxLettersLeft + curMaxLettersTop;

        string[] puzzleWords = PuzzleGenerator.puzzleWordsList;
        while ((wordLeft == string.Empty || wordTop == string.Empty) && maxAttempts > 0)
        {
            if (PuzzleGenerator.overrideWordLeft == string.Empty)
            {
                while (wordLeft == string.Empty && iterationTimeout > 0)
                {
                    // MBPrng is shared by all pool threads, so each pick happens under
                    // wordListLock.
                    lock (wordListLock)
                    {
                        wordLeft = MBPrng.GetPseudoRandom<string>(puzzleWords);
                    }

                    // A word that is out of range, or has repeated letters when those are
                    // disallowed, is discarded and redrawn.
                    if (wordLeft.Length < curMinLettersLeft || wordLeft.Length > curMaxLettersLeft)
                    {
                        wordLeft = string.Empty;
                    }
                    else if (allowDupeLettersInWords == false && ContainsDuplicateChar(wordLeft))
                    {
                        MBUtils.Log(wordLeft + " has dupe letters");
                        wordLeft = string.Empty;
                    }

                    --iterationTimeout;
                }
            }
            else
            {
                // For example, "cat/dog" gives the candidates "cat" and "dog", and the chosen one
                // is upper-cased to "CAT" or "DOG".
                string[] overrideWordLeftWords = PuzzleGenerator.overrideWordLeft.Split(new char[] { ',', '/' });

                lock (wordListLock)
                {
                    string rand = MBPrng.GetPseudoRandom<string>(overrideWordLeftWords);
                    wordLeft = rand.ToUpperInvariant();
                }
            }

            if (PuzzleGenerator.overrideWordTop == string.Empty)
            {
                while (wordTop == string.Empty && iterationTimeout > 0)
                {
                    lock (wordListLock)
                    {
                        wordTop = MBPrng.GetPseudoRandom<string>(puzzleWords);
                    }

                    if (wordTop.Length < curMinLettersTop || wordTop.Length > curMaxLettersTop || wordTop.Length + wordLeft.Length > maxCombinedLen)
                    {
                        wordTop = string.Empty;
                    }
                    else if (allowDupeLettersInWords == false && ContainsDuplicateChar(wordTop))
                    {
                        MBUtils.Log(wordTop + " has dupe letters");
                        wordTop = string.Empty;
                    }

                    --iterationTimeout;
                }
            }
            else
            {
                string[] overrideWordTopWords = PuzzleGenerator.overrideWordTop.Split(new char[] { ',', '/' });

                lock (wordListLock)
                {
                    string rand = MBPrng.GetPseudoRandom<string>(overrideWordTopWords);
                    wordTop = rand.ToUpperInvariant();
                }
            }

            --maxAttempts;
        }

        return wordTop != string.Empty && wordLeft != string.Empty;
    }

    /// <summary>
    /// Makes up to 10 tries to pick a word pair, then builds and solves the puzzle. Null means no
    /// pair was picked. A non-null return does not mean the puzzle was solved, since bestSolution
    /// stays unset when GenerateSolution rejects it.
    /// </summary>
    static public PuzzleData GeneratePuzzle()
    {
        string wordLeft;
        string wordTop;

        bool generated = false;

        int genAttempts = 10;
        do
        {
            if (useWordInfoForLists)
            {
                int numLeft = MBPrng.Range(curMinLettersLeft, curMaxLettersLeft);
                int numTop = MBPrng.Range(curMinLettersTop, curMaxLettersTop);

                generated = WordTypes.GetWordsWithLengths(numLeft, numTop, useOnlyAdjNoun, out wordLeft, out wordTop);

                // Repeated letters are rejected here for this path, using the same setting
                // GenerateWords checks.
                if (generated && !allowDupeLettersInWords)
                {
                    if (ContainsDuplicateChar(wordLeft) || ContainsDuplicateChar(wordTop))
                        generated = false;
                }
            }
            else
            {
                generated = GenerateWords(out wordLeft, out wordTop);
            }

            --genAttempts;
        } while (!generated && genAttempts > 0);

        if (!generated)
            return null;

        PuzzleData ret = new PuzzleData(wordLeft, wordTop);
        GenerateSolution(ret);

        return ret;
    }

    static public void UpdatePuzzleWordsList(int dictToUse)
    {
        PuzzleGenerator.puzzleWordsList = WordList.GetWordsInList(dictToUse);
    }

    static public void UpdateSolverWordsList(int dictToUse)
    {
        PuzzleGenerator.solverWordsList = WordList.GetWordsInList(dictToUse);
    }

    public static PuzzleGenerator instance = null;

    /**************************************************************************
        In Game Puzzle Generation
    ***************************************************************************/
    public void MakeInGamePuzzle(int randSeed, DailyPuzzleData puzzleSizeData, System.Action<string> OnPuzzleComplete)
    {
        int wordTopLen = puzzleSizeData.left;
        int wordLeftLen = puzzleSizeData.top;

        genPuzzleFilePath = Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + "daily_puzzle.txt";

        minLettersTop = wordLeftLen;
        maxLettersTop = wordLeftLen;
        minLettersLeft = wordTopLen;
        maxLettersLeft = wordTopLen;
        curMinLettersTop = minLettersTop;
        curMaxLettersTop = maxLettersTop;
        curMinLettersLeft = minLettersLeft;
        curMaxLettersLeft = maxLettersLeft;

        
        allowDupeLettersInWords = false;
        ignoreSingleSolnPuzzles = true;
        findMultipleSolutions = true;
        minSolutionsToFind = puzzleSizeData.minSolutions;
        maxSolutionsToFind = 10000;
        numPuzzlesToMake = 1;
        // -1 lets the worker retry word pairs until one is solved.
        maxAttemptsToFindSuccess = -1;
        makeNumPuzzlesPerSize = false;
        onlyMakeLeftLongerPuzzles = false;
        timeoutOverride = 500.0f / 1000.0f; 
        overrideWordLeft = string.Empty;
        overrideWordTop = string.Empty;
        wordGenDictToUse = 2;
        solverDictToUse = 2;

        useWordPairsInputFile = false;
        useWordListInputFile = false;
        useWordInfoForLists = true;
        useOnlyAdjNoun = false;

        if (useWordInfoForLists)
            WordTypes.Init(WordList.wordListSizes[wordGenDictToUse], true);

        // Loaded only while null, so a list loaded earlier from another dictionary index is kept.
        if (puzzleWordsList == null)
        {
            MBUtils.Log("Initializing puzzleWordsList");
            puzzleWordsList = WordList.GetWordsInList(wordGenDictToUse);
        }

        if (solverWordsList == null)
        {
            MBUtils.Log("Initializing solverWordsList");
            solverWordsList = WordList.GetWordsInList(solverDictToUse);
        }

        if (letterPairs == null)
        {
            MBUtils.Log("Initializing letterPairs");
            LoadLetterPairsFromAsset();
        }

        // StartCoroutine needs this instance, which Init creates.
        StartCoroutine(GenerateSingleInGamePuzzle(randSeed, wordTopLen, wordLeftLen, OnPuzzleComplete));
    }

    /// <summary>
    /// Pins both length ranges to one size, seeds MBPrng, runs one
    /// ThreadPoolCallback_GeneratePuzzle job and hands its result string to the callback. The seed
    /// stays pushed until the done event fires, so it covers the whole worker run.
    /// </summary>
    static IEnumerator GenerateSingleInGamePuzzle(int randSeed, int leftSize, int topSize, System.Action<string> OnGenerationComplete)
    {
        PuzzleGenerator.curMinLettersTop = topSize;
        PuzzleGenerator.curMaxLettersTop = topSize;
        PuzzleGenerator.curMinLettersLeft = leftSize;
        PuzzleGenerator.curMaxLettersLeft = leftSize;
        // Lets one frame pass before the work is queued.
        yield return null;

        ManualResetEvent[] doneEvents = new ManualResetEvent[1];
        doneEvents[0] = new ManualResetEvent(false);
        PuzzleGeneratorThread curPuzzleGenThread = new PuzzleGeneratorThread(doneEvents[0]);
        MBPrng.PushSeed(randSeed);
        ThreadPool.QueueUserWorkItem(curPuzzleGenThread.ThreadPoolCallback_GeneratePuzzle);

        // Each check blocks the main thread for up to 33 ms, then yields a frame, so the game
        // keeps updating while the worker runs.
        while (!WaitHandle.WaitAll(doneEvents, 33))
        {
            yield return null;
        }
        // Disposed only after the event is set, once the callback has finished with it.
        doneEvents[0].Dispose();

        MBPrng.PopSeed();
        if (OnGenerationComplete != null)
        {
            OnGenerationComplete(curPuzzleGenThread.puzzleSolutionString);
        }
    }

    /// <summary>
    /// Generates numPuzzlesToMake puzzles for each left/top size in the configured ranges and
    /// returns all result lines joined by newlines. When makeNumPuzzlesPerSize is false, the base
    /// ranges are 0..0, so the loops run once and the cur* ranges stay as they were set.
    /// </summary>
    static IEnumerator GenerateInGamePuzzles(System.Action<string> OnGenerationComplete)
    {
        int baseMinTop = makeNumPuzzlesPerSize ? PuzzleGenerator.minLettersTop : 0;
        int baseMaxTop = makeNumPuzzlesPerSize ? PuzzleGenerator.maxLettersTop : 0;
        int baseMinLeft = makeNumPuzzlesPerSize ? PuzzleGenerator.minLettersLeft : 0;
        int baseMaxLeft = makeNumPuzzlesPerSize ? PuzzleGenerator.maxLettersLeft : 0;

        int numLoops = makeNumPuzzlesPerSize ? (baseMaxTop - baseMinTop + 1) * (baseMaxLeft - baseMinLeft + 1) : 1;

        int puzzlesMade = 0;
        int totalPuzzles = PuzzleGenerator.numPuzzlesToMake;

        if (makeNumPuzzlesPerSize)
        {
            int comboCount = 0;
            for (int top = baseMinTop; top <= baseMaxTop; ++top)
            {
                for (int left = baseMinLeft; left <= baseMaxLeft; ++left)
                {
                    if (onlyMakeLeftLongerPuzzles)
                    {
                        if (left >= top)
                            ++comboCount;
                    }
                    else
                    {
                        ++comboCount;
                    }
                }
            }

            totalPuzzles *= comboCount;
        }

        yield return null; //so the scene loads

        StringBuilder allPuzzleStrings = new StringBuilder();

        for (int top = baseMinTop; top <= baseMaxTop; ++top)
        {
            for (int left = baseMinLeft; left <= baseMaxLeft; ++left)
            {
                if (onlyMakeLeftLongerPuzzles)
                {
                    if (left < top)
                        continue;
                }
                if (makeNumPuzzlesPerSize)
                {
                    PuzzleGenerator.curMinLettersTop = top;
                    PuzzleGenerator.curMaxLettersTop = top;

                    PuzzleGenerator.curMinLettersLeft = left;
                    PuzzleGenerator.curMaxLettersLeft = left;
                }

                // Jobs run in blocks of 64, the handle limit of WaitHandle.WaitAll. Example: 130
                // puzzles give (129/64)+1 = 3 blocks, of 64, 64 and 2.
                int puzzlesPerBlock = 64;
                int numBlocks = ((numPuzzlesToMake - 1) / puzzlesPerBlock) + 1;

                int puzzlesMadeOfThisSize = 0;
                for (int block = 0; block < numBlocks; ++block)
                {
                    int puzzlesLeft = numPuzzlesToMake - puzzlesMadeOfThisSize;
                    int puzzlesThisBlock = puzzlesLeft >= puzzlesPerBlock ? puzzlesPerBlock : puzzlesLeft;

                    ManualResetEvent[] doneEvents = new ManualResetEvent[puzzlesThisBlock];
                    PuzzleGeneratorThread[] puzzleThreads = new PuzzleGeneratorThread[puzzlesThisBlock];

                    for (int doneEventIndex = 0; doneEventIndex < puzzlesThisBlock; ++doneEventIndex)
                    {
                        doneEvents[doneEventIndex] = new ManualResetEvent(false);
                        puzzleThreads[doneEventIndex] = new PuzzleGeneratorThread(doneEvents[doneEventIndex]);
                        ThreadPool.QueueUserWorkItem(puzzleThreads[doneEventIndex].ThreadPoolCallback_GeneratePuzzle);
                    }

                    // Waits until every job in the block has finished before the next block is
                    // queued.
                    while (!WaitHandle.WaitAll(doneEvents, 33))
                    {
                        int numCompleted = 0;
                        foreach (ManualResetEvent doneEvent in doneEvents)
                        {
                            if (doneEvent.WaitOne(0))
                            {
                                ++numCompleted;
                            }
                        }

                        yield return null;
                    }
                    foreach (ManualResetEvent doneEvent in doneEvents)
                    {
                        doneEvent.Dispose();
                    }

                    puzzlesMade += puzzlesThisBlock;
                    puzzlesMadeOfThisSize += puzzlesThisBlock;

                    foreach (PuzzleGeneratorThread puzzleGenThread in puzzleThreads)
                    {
                        // Lines follow job order within each block, not completion order.
                        allPuzzleStrings.AppendLine(puzzleGenThread.puzzleSolutionString);
                    }
                }
            }
        }

        if (OnGenerationComplete != null)
        {
            OnGenerationComplete(allPuzzleStrings.ToString());
        }
    }

    /**************************************************************************
        Custom Puzzle Solving
    ***************************************************************************/
    public void SolveCustomPuzzle(PuzzleData puzData, System.Action<string> OnSolveComplete)
    {
        ignoreSingleSolnPuzzles = false;
        findMultipleSolutions = true;
        minSolutionsToFind = 1;
        maxSolutionsToFind = 10000;
        maxAttemptsToFindSuccess = -1;
        makeNumPuzzlesPerSize = false;
        timeoutOverride = 1.0f;
        overrideWordLeft = puzData.wordLeft;
        overrideWordTop = puzData.wordTop;
        solverDictToUse = 2;

        if (puzzleWordsList == null)
        {
            MBUtils.Log("Initializing puzzleWordsList");
            puzzleWordsList = WordList.GetWordsInList(wordGenDictToUse);
        }

        if (solverWordsList == null)
        {
            MBUtils.Log("Initializing solverWordsList");
            solverWordsList = WordList.GetWordsInList(solverDictToUse);
        }

        if (letterPairs == null)
        {
            MBUtils.Log("Initializing letterPairs");
            LoadLetterPairsFromAsset();
        }

        StartCoroutine(GenerateSingleCustomInGamePuzzle(OnSolveComplete));
    }
    /// <summary>
    /// Runs one ThreadPoolCallback_GenerateFromWords job for the override words; unlike the
    /// daily-puzzle coroutine, it pushes no seed.
    /// </summary>
    static IEnumerator GenerateSingleCustomInGamePuzzle(System.Action<string> OnGenerationComplete)
    {
        yield return null;

        ManualResetEvent[] doneEvents = new ManualResetEvent[1];
        doneEvents[0] = new ManualResetEvent(false);
        PuzzleGeneratorThread curPuzzleGenThread = new PuzzleGeneratorThread(doneEvents[0]);
        MBUtils.Log("Spinning up thread to solve: " + PuzzleGenerator.overrideWordLeft + ", " + PuzzleGenerator.overrideWordTop);

        // Spin up thread that solves puzzle based on given words
        ThreadPool.QueueUserWorkItem(curPuzzleGenThread.ThreadPoolCallback_GenerateFromWords,
            new PuzzleGeneratorThread.InputData(PuzzleGenerator.overrideWordLeft, PuzzleGenerator.overrideWordTop));

        while (!WaitHandle.WaitAll(doneEvents, 33))
        {
            yield return null;
        }
        doneEvents[0].Dispose();

        if (OnGenerationComplete != null)
        {
            OnGenerationComplete(curPuzzleGenThread.puzzleSolutionString);
        }
    }
}
