/*
 * Stores one candidate or finished solution as a list of words with bitmasks, and converts it to
 * and from the text form "WORD_WORD;bits_bits".
 */
using System.Collections.Generic;
using System.Text;

public class PuzzleSolution {
    public PuzzleData puzzle;
    public bool isSolved;
    public List<PuzzleWord> words = new List<PuzzleWord>();

    static StringBuilder wordSB = new StringBuilder();
    static StringBuilder bitSB = new StringBuilder();

    public PuzzleSolution(PuzzleData puzzle) {
        this.puzzle = puzzle;
    }

    public void FromDataString(string dataString) {
        words.Clear();

        string[] parts = dataString.Split(';');
        string[] wordStrings = parts[0].Split('_');
        string[] bitStrings = parts[1].Split('_');

        for (int ii = 0; ii < wordStrings.Length; ii++) {
            long bits;
            // Entries whose bit text does not parse are dropped; the string ";" written for an
            // empty solution splits into empty fields and yields no words.
            if (long.TryParse(bitStrings[ii], out bits)) {
                words.Add(new PuzzleWord(wordStrings[ii], bits));
            }
        }

        DetermineSolved();
    }

    public void DetermineSolved() {
        long coveredBits = 0L;
        for (int ii = 0; ii < words.Count; ii++) {
            coveredBits |= words[ii].bits;
        }

        // Solved means the union of all word masks equals fullBits exactly; masks 3 and 12 against
        // fullBits 15 count as solved, and overlap is allowed.
        isSolved = coveredBits == puzzle.fullBits;
    }

    public string ToDataString() {
        // The builders are static and shared by every instance, so they are reset before each use.
        wordSB.Length = 0;
        bitSB.Length = 0;

        if (words.Count == 0) {
            return ";";
        }

        wordSB.Append(words[0].word);
        bitSB.Append(words[0].bits);

        for (int ii = 1; ii < words.Count; ii++) {
            wordSB.Append('_');
            wordSB.Append(words[ii].word);
            bitSB.Append('_');
            bitSB.Append(words[ii].bits);
        }

        return wordSB.ToString() + ";" + bitSB.ToString();
    }

    public void CopyFrom(PuzzleSolution otherSolution) {
        words.Clear();

        foreach (PuzzleWord word in otherSolution.words) {
            words.Add(new PuzzleWord(word.word, word.bits));
        }

        isSolved = otherSolution.isSolved;
    }
}
