/// <summary>
/// The player's work on one puzzle, kept with a cached save string.
/// </summary>
public class SolutionSet {
    public PuzzleData puzzle;
    public PuzzleSolution solvedSolution; //if the player solved the puzzle, this points to the selected solution
    public PuzzleSolution currentSolution; //otherwise it's a candidate solution the player has started making
    public string cachedDataString;
    public int hintIndex = -1;

    public SolutionSet(PuzzleData puzzle) {
        this.puzzle = puzzle;
        currentSolution = new PuzzleSolution(puzzle);
    }
    
    /// <summary>
    /// Format "slug|current[|solved]#hint"; this must be called after a change, or ToDataString
    /// returns stale text.
    /// </summary>
    public void GenerateDataString() {
        //Write the solution set to a data string that can be parsed back into a solution set

        if (solvedSolution == null) {
            cachedDataString = puzzle.slug + "|" + currentSolution.ToDataString();
        }
        else {
            cachedDataString = puzzle.slug + "|" + currentSolution.ToDataString() + "|" + solvedSolution.ToDataString();
        }


        //add on the hint index if it exists
        cachedDataString = cachedDataString + "#" + hintIndex;
    }
    
    public string ToDataString() {
        return cachedDataString;
    }
    
    public static SolutionSet CreateFromDataString(string dataString, PuzzleData puzzleToUse = null) {
        string[] partsWithHint = dataString.Split('#');
        int hintIndex = -1;
        if (partsWithHint.Length > 1) {
            // A hint part that is not a number throws.
            hintIndex = int.Parse(partsWithHint[1]);
        }

        string[] parts = partsWithHint[0].Split('|');

        if (puzzleToUse == null) {
            puzzleToUse = SWCore.instance.puzzleManager.GetPuzzle(parts[0]);
        }

        if (puzzleToUse == null) {
            return null;
        }

        SolutionSet set = new SolutionSet(puzzleToUse);
        // Creating a set replaces the puzzle's existing solutionSet.
        puzzleToUse.solutionSet = set;
        set.hintIndex = hintIndex;
        set.currentSolution.FromDataString(parts[1]);

        if (parts.Length == 2) {
            //solvedSolution is null
            set.solvedSolution = null;
        }
        else {
            if (set.solvedSolution == null) {
                set.solvedSolution = new PuzzleSolution(puzzleToUse);
            }
            set.solvedSolution.FromDataString(parts[2]);
        }

        set.GenerateDataString();

        return set;
    }
}
