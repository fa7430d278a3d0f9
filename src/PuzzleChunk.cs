/*
 * Models a grid puzzle whose rows come from the letters of a left word and whose columns come from
 * a top word, with each cell one bit of a long. PuzzleData builds per-letter row and column masks,
 * turns a typed word into every cell mask it could occupy, records the player's words in a
 * SolutionSet and saves through SWCore and its pack. Solution scores a candidate word list, and
 * PuzzleChunk groups the cells of given words into merged rectangles. Bit 0 is the cell of the
 * last left letter and last top letter; the highest bit is the cell of the first of each.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using GameCenterExtension;

public class PuzzleChunk {
  public PuzzleWord word;
  public int minC;
  public int maxC;
  public int minR;
  public int maxR;

  /// <summary>
  /// Creates a chunk for each cell covered by a word, then merges each cell into the chunk above or
  /// to its left when both belong to the same word, returning the distinct chunks; with no words
  /// the result is empty.
  /// </summary>
  public static PuzzleChunk[] GetChunks(PuzzleData puzzle, params PuzzleWord[] puzzleWords) {
    PuzzleChunk[] allChunks = new PuzzleChunk[puzzle.cellCount];

    if (puzzleWords.Length == 0) {
      return new PuzzleChunk[0];
    }
    for (int i = 0; i < allChunks.Length; i++) {
      // Cell i (row i / cols, column i % cols) tests bit cellCount-1-i, the bit
      // GenerateBitPatterns gives to left letter i / cols and top letter i % cols; e.g. in a 2x3
      // grid cell 0 is bit 5.
      long mask = 1L << (allChunks.Length - i - 1);
      int c = i % puzzle.cols;
      int r = i / puzzle.cols;
      // A cell shared by several words goes to the first of them in argument order.
      for (int w = 0; w < puzzleWords.Length; w++) {
        PuzzleWord puzzleWord = puzzleWords[w];
        if ((puzzleWord.bits & mask) != 0) {
          var newChunk = new PuzzleChunk();
          newChunk.word = puzzleWord;
          newChunk.minC = newChunk.maxC = c;
          newChunk.minR = newChunk.maxR = r;
          allChunks[i] = newChunk;
          break;
        }
      }
    }
    System.Func<int, int, PuzzleChunk> getChunk = (c, r) => {
      if (c < 0 || c >= puzzle.cols || r < 0 || r >= puzzle.rows) {
        return null;
      }
      return allChunks[r * puzzle.cols + c];
    };

    // Row-major order means the up and left neighbours already point at their merged chunk when
    // this cell is examined.
    for (int i = 0; i < allChunks.Length; i++) {
      var curChunk = allChunks[i];
      if (curChunk == null) {
        continue;
      }
      int c = i % puzzle.cols;
      int r = i / puzzle.cols;
      var upChunk = getChunk(c, r - 1);
      var leftChunk = getChunk(c - 1, r);
      // Same word means the same PuzzleWord object, not just equal text.
      if (upChunk != null && upChunk.word == curChunk.word) {
        upChunk.maxR = curChunk.maxR;
        allChunks[i] = upChunk;
      }
      // When both neighbours match, the cell ends up pointing at the left chunk while the up chunk
      // keeps its extended maxR; for a word filling cells 0 to 2 of row 0, cell 1 joins cell 0's
      // chunk with maxC 1, then cell 2 joins it with maxC 2.
      if (leftChunk != null && leftChunk.word == curChunk.word) {
        leftChunk.maxC = curChunk.maxC;
        allChunks[i] = leftChunk;
      }
    }

    // Distinct compares by reference, so each merged chunk appears once however many cells point
    // at it.
    return allChunks.Where(u => u != null).Distinct().ToArray();
  }
}

public class PuzzleData {
  public PuzzlePack pack;

  // Fields set from the input
  public string slug;
  public string wordLeft;
  public string wordTop;

  public int cols;
  public int rows;
  public int cellCount;
  public long fullBits;
  public List<long> bitPatterns = new List<long>();
  public List<long> leftBitPatterns = new List<long>();
  public List<long> topBitPatterns = new List<long>();
  public string puzzleString;
  public PuzzleSolution sourceSolution;
  public SolutionSet solutionSet;
  public List<Solution> solutions;
  public Solution bestSolution;
  public bool wasJustSolved;
  public bool firstTimeSolved;
  public bool isDailyPuzzle;
  public bool isDailyFake;
  public bool hasDailyBeenSolved;

  /// <summary>
  /// rows comes from the left word and cols from the top word, both upper-cased before the slug and
  /// the sizes are taken.
  /// </summary>
  public PuzzleData(string leftWord, string topWord) {
    this.wordLeft = leftWord.ToUpperInvariant();
    this.wordTop = topWord.ToUpperInvariant();
    this.slug = wordLeft + "," + wordTop;
    this.sourceSolution = new PuzzleSolution(this);

    this.rows = wordLeft.Length;
    this.cols = wordTop.Length;
    this.cellCount = cols * rows;
    // The bit patterns depend on rows and cols, so they are built last.
    GenerateBitPatterns();
  }

  /// <summary>
  /// Placeholder for daily packs: no words, sizes or bit patterns are set, and IsSolved reports
  /// only hasDailyBeenSolved.
  /// </summary>
  public PuzzleData(bool hasDailyBeenSolved) {
    this.isDailyPuzzle = true;
    this.isDailyFake = true;
    this.hasDailyBeenSolved = hasDailyBeenSolved;
  }

  /// <summary>
  /// Needs pack set; the puzzle's position in the pack picks the A, B or C flag, and a position
  /// past 2 only updates hasDailyBeenSolved.
  /// </summary>
  public void SetDailySolved(bool isSolved) {
    if (this.pack.dayData == null) {
      return;
    }
    
    hasDailyBeenSolved = isSolved;

    int puzzleIndex = pack.puzzles.IndexOf(this);
    if (puzzleIndex == 0) {
      pack.dayData.didSolveA = isSolved;
    }
    else if (puzzleIndex == 1) {
      pack.dayData.didSolveB = isSolved;
    }
    else if (puzzleIndex == 2) {
      pack.dayData.didSolveC = isSolved;
    }
    
  }

  public static PuzzleData CreatePuzzleDataFromString(string puzzleString) {
    // Fields are split on ';': the first gives the left and top word separated by ',', the second
    // the words separated by '_', and the third their masks separated by '_' and paired by index,
    // so the third must have at least as many entries as the second.
    string[] chunks = puzzleString.Split(';');
    string[] puzzStrs = chunks[0].Split(',');
    var puzzData = new PuzzleData(puzzStrs[0], puzzStrs[1]);

    string[] words = chunks[1].Split('_');
    string[] bitStrs = chunks[2].Split('_');
    for (int i = 0; i < words.Length; i++) {
      var pw = new PuzzleWord(words[i], long.Parse(bitStrs[i]));
      puzzData.sourceSolution.words.Add(pw);
    }
    puzzData.puzzleString = puzzleString;
    puzzData.sourceSolution.isSolved = true;

    return puzzData;
  }
  
  public static PuzzleData CreateCustomPuzzleDataFromString(string puzzleString) {
    string[] chunks = puzzleString.Split(';');
    string[] puzzStrs = chunks[0].Split(',');
    var puzzData = new PuzzleData(puzzStrs[0], puzzStrs[1]);
    puzzData.puzzleString = puzzleString;
    // Only a string with a third field is read into the source solution and marked solved.
    if (chunks.Length > 2) {
      // If we weren't given a solution, don't bother reading it into a solution
      string[] words = chunks[1].Split('_');
      string[] bitStrs = chunks[2].Split('_');
      for (int i = 0; i < words.Length; i++) {
        var pw = new PuzzleWord(words[i], long.Parse(bitStrs[i]));
        puzzData.sourceSolution.words.Add(pw);
      }
      puzzData.sourceSolution.isSolved = true;
    }
    else {
      puzzData.sourceSolution.isSolved = false;
    }

    return puzzData;
  }

  /// <summary>
  /// fullBits ends with the low cellCount bits set, e.g. a 3x4 grid gives 12 bits, 4095; top-letter
  /// masks are added to bitPatterns before left-letter ones.
  /// </summary>
  public void GenerateBitPatterns() {
    this.fullBits = 0;
    ulong tmpColBits = 0;
    for (int i = 0; i < cellCount; i++) {
      tmpColBits |= (1UL << i);
    }
    this.fullBits = (long) tmpColBits;

    // Each top letter's mask holds one cell in every row, e.g. with 3 cols and 2 rows the first
    // top letter gets bits 2 and 5, 36.
    for (int topIndex = 0; topIndex < wordTop.Length; topIndex++) {
      var curPattern = 0L;
      for (int row = 0; row < rows; row++) {
        // Top letter topIndex maps to column cols-1-topIndex, so the first top letter is the column
        // with the highest bit in each row.
        long newBit = (1L << (row * cols + (cols - topIndex - 1)));
        curPattern |= newBit;
      }
      bitPatterns.Add(curPattern);
      topBitPatterns.Add(curPattern);
    }

    // Each left letter's mask is one full row; with 3 cols and 2 rows the first left letter gets
    // bits 3 to 5, 56, and 36 & 56 = 32 is the cell it shares with the first top letter.
    for (int leftIndex = 0; leftIndex < wordLeft.Length; leftIndex++) {
      var curPattern = 0L;
      for (int col = 0; col < cols; col++) {
        // Left letter leftIndex maps to row rows-1-leftIndex; with 3 rows, row bits for letter 0
        // start at 2*cols.
        long newBit = (1L << ((rows - leftIndex - 1) * cols + col));
        curPattern |= newBit;
      }
      bitPatterns.Add(curPattern);
      leftBitPatterns.Add(curPattern);
    }
  }

  public string GetWord(bool isLeftWord) {
    return isLeftWord ? wordLeft : wordTop;
  }

  public List<long> GetBits(bool isLeftWord) {
    return isLeftWord ? leftBitPatterns : topBitPatterns;
  }

  public string GetTitle() {
    return wordLeft + " " + wordTop;
  }

  /// <summary>
  /// Backtracks over every way to give each letter of input a distinct position in top-then-left
  /// letter order, where positions below wordTop.Length are top letters; usedIndices is a shared
  /// stack, e.g. with top AB and left A, input A records [0] and [2].
  /// </summary>
  private void FindNextLetter(List<List<int>> wordsThatFit, string input, List<int> usedIndices) {
    if (input.Length == 0) {
      // At the end of input the assignment is copied, then the last index is popped to undo the
      // Add the caller made before recursing.
      wordsThatFit.Add(new List<int>(usedIndices));
      if (usedIndices.Count > 0) {
        usedIndices.RemoveAt(usedIndices.Count - 1);
      }
      return;
    }
    
    char curLetter = input[0];
    string cellLetters = this.wordTop + this.wordLeft;
    for (int i = 0; i < cellLetters.Length; i++) {
      if (cellLetters[i] == curLetter) {
        var foundIndex = usedIndices.FindIndex(index => i == index);
        if (foundIndex != -1) {
          continue;
        }
        usedIndices.Add(i);
        FindNextLetter(wordsThatFit, input.Substring(1), usedIndices);
      }
    }

    // This pop likewise undoes the caller's Add; at the top level the list is empty and nothing is
    // removed.
    if (usedIndices.Count > 0) {
      usedIndices.RemoveAt(usedIndices.Count - 1);
    }
  }

  /// <summary>
  /// Returns each distinct cell mask the word could cover, one per assignment found by
  /// FindNextLetter.
  /// </summary>
  public List<long> GetWordAsBits(string input) {
    List<List<int>> wordsThatFit = new List<List<int>>();
    var tmpUsedIndices = new List<int>();

    FindNextLetter(wordsThatFit, input, tmpUsedIndices);

    var retList = new List<long>();
    
    Dictionary<long, bool> dupCheckDict = new Dictionary<long, bool>();
    for (int i = 0; i < wordsThatFit.Count; i++) {
      long leftBits = 0;
      long topBits = 0;
      for (int j = 0; j < wordsThatFit[i].Count; j++) {
        int letterIndex = wordsThatFit[i][j];
        if (letterIndex >= wordTop.Length) {
          leftBits |= this.leftBitPatterns[letterIndex - wordTop.Length];
        }
        else {
          topBits |= this.topBitPatterns[letterIndex];
        }
      }
      // ANDing the unions keeps only cells where a chosen row meets a chosen column, e.g. top
      // letter 0 and left letter 0 in a 2x3 grid give 36 & 56 = 32; an assignment using letters of
      // only one word gives 0, kept like any other mask, and repeated masks are kept once.
      long newBitPattern = leftBits & topBits;
      if (!dupCheckDict.ContainsKey(newBitPattern)) {
        dupCheckDict[newBitPattern] = true;
        retList.Add(newBitPattern);
      }

    }

    return retList;
  }

  /// <summary>
  /// Returns null without a best solution; otherwise writes the words, solution words and masks in
  /// the layout CreatePuzzleDataFromString reads, then worstWordFreq, letterPairDataStr and the
  /// solution count, which needs solutions set.
  /// </summary>
  public string GetPuzzleSolutionAsString(string letterPairDataStr) {
    string retStr = null;
    if (this.bestSolution != null) {
      var sb = new System.Text.StringBuilder();
      sb.Append(this.wordLeft + "," + this.wordTop + ";");

      for (int i = 0; i < bestSolution.puzzleWords.Length; i++) {
        if (i > 0) {
          sb.Append("_");
        }
        sb.Append(bestSolution.puzzleWords[i].word);
      }
      sb.Append(";");
      for (int i = 0; i < bestSolution.puzzleWords.Length; i++) {
        if (i > 0) {
          sb.Append("_");
        }
        sb.Append(bestSolution.puzzleWords[i].bits);
      }
      sb.Append(";" + bestSolution.worstWordFreq);
      sb.Append(";" + letterPairDataStr);
      sb.Append(";" + solutions.Count);

      retStr = sb.ToString();
    }

    return retStr;
  }
  
  public bool IsSolved() {
    if (isDailyPuzzle && isDailyFake) {
      return hasDailyBeenSolved;
    }

    if(solutionSet == null)
      return false;

    return solutionSet.solvedSolution != null;
  }

  public void AddWordToSolution(string word, long wordBits) {
    // Solved and boss-unlock states are captured before the word is added so the checks below
    // react only to changes caused by this word; pack and pack.collection must be set.
    var wasSolved = IsSolved();
    var wasBossUnlocked = pack.IsBossPuzzleUnlocked();
    var wasBossPackUnlocked = pack.collection.IsBossPackUnlocked();

    if (solutionSet == null) {
      solutionSet = new SolutionSet(this);
    }
    
    solutionSet.currentSolution.words.Add(new PuzzleWord(word, wordBits));
    solutionSet.currentSolution.DetermineSolved();
    // A solved current solution is copied into solvedSolution, so IsSolved keeps reporting true
    // even after words are later removed from the current one.
    if (solutionSet.currentSolution.isSolved) {
      if (solutionSet.solvedSolution == null) {
        solutionSet.solvedSolution = new PuzzleSolution(this);
      }
      solutionSet.solvedSolution.CopyFrom(solutionSet.currentSolution);
    }
    solutionSet.GenerateDataString();

    SWCore.instance.dataManager.SaveData();

    // firstTimeSolved is cleared on every call and set only on the call that turns the puzzle
    // solved, and only if wasJustSolved was not already set.
    firstTimeSolved = false;
    if (IsSolved() && !wasSolved && !wasJustSolved) {
      firstTimeSolved = true;
    }

    // Puzzle just got Solved!
    if (IsSolved() && !wasSolved) {
      SetDailySolved(true);
      wasJustSolved = true;
      // Boss animations are flagged only when the unlock happened during this call.
      if (!wasBossUnlocked && pack.IsBossPuzzleUnlocked()) {
        pack.needsBossUnlockAnimation = true;
      }
      
      if (!wasBossPackUnlocked && pack.collection.IsBossPackUnlocked()) {
        pack.collection.needsBossUnlockAnimation = true;
      }
      
      if (pack.IsSolved()) {
        pack.wasJustSolved = true;
      }
    }

    pack.SaveData();
  }

  public void SetHintIndex(int newHintIndex) {
    // The solution set is created here so a hint index can be stored before any word is placed.
    if (solutionSet == null) {
      solutionSet = new SolutionSet(this);
    }

    solutionSet.hintIndex = newHintIndex;
    solutionSet.GenerateDataString();
    SWCore.instance.dataManager.SaveData();
  }

  public void RemoveWordFromSolution(string word, long wordBits) {
    if (solutionSet == null) {
      return;
    }

    // Only the first word matching both text and mask is removed; when none matches, the solution
    // is still re-evaluated and saved.
    PuzzleWord foundWord = null;
    foreach (var puzzWord in solutionSet.currentSolution.words) {
      if (puzzWord.word == word && puzzWord.bits == wordBits) {
        foundWord = puzzWord;
        break;
      }
    }
    if (foundWord != null) {
      solutionSet.currentSolution.words.Remove(foundWord);
    }

    solutionSet.currentSolution.DetermineSolved();
    solutionSet.GenerateDataString();
    SWCore.instance.dataManager.SaveData();
    pack.SaveData();
  }

  public void ClearCurrentSolution() {
    if (solutionSet == null) {
      return;
    }

    solutionSet.currentSolution.words.Clear();
    solutionSet.currentSolution.DetermineSolved();

    solutionSet.GenerateDataString();
    SWCore.instance.dataManager.SaveData();
    pack.SaveData();
  }

  public void CopySolvedToCurrentSolution() {
    if (solutionSet == null || solutionSet.solvedSolution == null) {
      return;
    }

    solutionSet.currentSolution.CopyFrom(solutionSet.solvedSolution);

    solutionSet.GenerateDataString();
    SWCore.instance.dataManager.SaveData();
    pack.SaveData();
  }

  public bool IsBossPuzzle() {
    // The boss puzzle is the last entry of its pack.
    return pack.puzzles.IndexOf(this) == pack.puzzles.Count - 1;
  }

  /// <summary>
  /// For each axis, adds the full index distance between consecutive letters the word touches when
  /// they are not adjacent; e.g. rows 0 and 3 add 3, rows 1 and 2 add 0, and rows 0, 2 and 5 add 2
  /// + 3 = 5.
  /// </summary>
  public int GetNumGapsInWord(long wordBits) {
    int retNumGaps = 0;
    int horzGaps = 0;
    int vertGaps = 0;
    bool horzStarted = false;
    int lastHorzBitIndex = -1;
    for (int i = 0; i < wordLeft.Length; i++) {
      if ((wordBits & leftBitPatterns[i]) != 0) {
        if (!horzStarted) {
          horzStarted = true;
          lastHorzBitIndex = i;
        }
        else {
          if ((i - lastHorzBitIndex) > 1) {
            horzGaps += (i - lastHorzBitIndex);
          }
          lastHorzBitIndex = i;
        }
      }
    }
  
    bool vertStarted = false;
    int lastVertBitIndex = -1;
    for (int i = 0; i < wordTop.Length; i++) {
      if ((wordBits & topBitPatterns[i]) != 0) {
        if (!vertStarted) {
          vertStarted = true;
          lastVertBitIndex = i;
        }
        else {
          if ((i - lastVertBitIndex) > 1) {
            vertGaps += (i - lastVertBitIndex);
          }
          lastVertBitIndex = i;
        }
      }
    }

    retNumGaps = horzGaps + vertGaps;

    return retNumGaps;
  }

  public TrinketInfo GetTrinketInfo() {
    var trinketInfo = new TrinketInfo();

    // Boss puzzles get Sun in a daily collection, else Trophy in a boss pack, else Star; every
    // other puzzle gets Key.
    if (IsBossPuzzle()) {

      if (pack.collection.isDaily) {
        trinketInfo.title = "Sun";
        trinketInfo.sprite = SWCore.instance.sprites.trinketSun;
      }
      else if (pack.IsBossPack()) {
        trinketInfo.title = "Trophy";
        trinketInfo.sprite = SWCore.instance.sprites.trinketTrophy;
      }
      else {
        trinketInfo.title = "Star";
        trinketInfo.sprite = SWCore.instance.sprites.trinketStar;
      }

      return trinketInfo;
    }

    trinketInfo.title = "Key";
    trinketInfo.sprite = SWCore.instance.sprites.trinketKey;
    return trinketInfo;
  }

  public struct TrinketInfo {
    public string title;
    public Sprite sprite;
  }
}

public class PuzzleWord {
  public string word;
  public long bits;
  public PuzzleWord(string word, long bits) {
    this.word = word;
    this.bits = bits;
  }
}

public class Solution {
  public PuzzleWord[] puzzleWords;
  public int worstWordFreq;
  public int solnLayoutHeuristicVal;

  /// <summary>
  /// wordBits must hold at least as many entries as words, paired by index.
  /// </summary>
  public Solution(PuzzleData puzzleData, List<long> wordBits, string[] words) {
    this.puzzleWords = new PuzzleWord[words.Length];
    for (int i = 0; i < words.Length; i++) {
      puzzleWords[i] = new PuzzleWord(words[i], wordBits[i]);
    }

    var repeatedWordHeuristicVal = 0;
    // worstWordFreq becomes the largest WordList frequency among the words, then has the penalties
    // added; with no words it stays int.MinValue.
    this.worstWordFreq = int.MinValue;
    this.solnLayoutHeuristicVal = 0;
    var wordListCopy = words.ToList();
    for (int i = 0; i < words.Length; i++) {
      string curWord = words[i];
      int curFreq = WordList.GetFrequency(curWord);
      if (curFreq > worstWordFreq) {
        worstWordFreq = curFreq;
      }

      // Searching only after position i counts each later repeat once: a word appearing twice adds
      // 200000, three times 400000.
      var dupIndex = wordListCopy.FindIndex(i + 1, otherWord => otherWord.Equals(curWord));
      if (dupIndex >= 0) {
        repeatedWordHeuristicVal += 200000;
      }

      if (curWord.Equals(puzzleData.wordLeft) || curWord.Equals(puzzleData.wordTop)) {
        repeatedWordHeuristicVal += 200000;
      }

      // Each gap unit costs 4 and the length offset is added, e.g. a 3-letter word with one gap of
      // 2 adds 8 + 3 = 11.
      solnLayoutHeuristicVal += puzzleData.GetNumGapsInWord(wordBits[i]) * 4;
      solnLayoutHeuristicVal += CalcWordLengthOffsetFromIdeal(curWord);

    }

    this.worstWordFreq += repeatedWordHeuristicVal;
  }

  // Returns [0, 4]
  public int CalcWordLengthOffsetFromIdeal(string word) {
    const int MIN_WORD_LEN_NO_PENALTY = 6;
    const int MAX_WORD_LEN_NO_PENALTY = 6;
    int dWordLength = 0;
    var wordLen = word.Length;
    // Distance from 6 letters either way, e.g. CAT gives 3, a 2-letter word 4, and 12 letters is
    // clamped from 6 to 4.
    if (wordLen < MIN_WORD_LEN_NO_PENALTY) {
      dWordLength = MIN_WORD_LEN_NO_PENALTY - wordLen;
    }
    else if (wordLen > MAX_WORD_LEN_NO_PENALTY) {
      dWordLength = wordLen - MAX_WORD_LEN_NO_PENALTY;
    }

    dWordLength = Mathf.Clamp(dWordLength, 0, 4);
    return dWordLength;
  }

  public override string ToString() {
    string ret = string.Empty;
    // Each word is followed by a comma, including the last.
    foreach (var pw in puzzleWords) {
      ret += (pw.word + ",");
    }
    return ret;
  }
}
