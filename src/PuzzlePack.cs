/*
 * Holds one pack of puzzles whose last entry is its boss puzzle, plus the extra state that daily
 * and custom packs need. Daily packs run LoadDayPuzzles, a status-string iterator that either
 * reads a saved day file or generates three seeded puzzles through chained generator callbacks. It
 * then parses the puzzles and stored solutions and saves a new file. Custom packs run
 * SolveCustomPuzzles, which sends unsolved puzzles to the generator one at a time; each callback
 * replaces the solved puzzle and starts the next. isGenerating and isCustomGenerating are the
 * flags the iterators poll until those callbacks finish.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Collections;

public class PuzzlePack {
    public string title;
    public List<PuzzleData> puzzles = new List<PuzzleData>();
    public PuzzleCollection collection;
    public bool needsBossUnlockAnimation = false;

    public bool wasJustSolved = false;
    //daily-only variables

    public DayData dayData;
    public bool solutionsHaveBeenChecked = false;
    public string dayDataString;
    public bool isGenerating = false;
    public string generatorStatus = string.Empty;
    public String[] generatedPuzzleStrings;
    bool isCustomGenerating = false;
    int customPuzzleIndex;

    public PuzzlePack() {

    }

    public PuzzleData GetBossPuzzle() {
        return puzzles[puzzles.Count - 1];
    }

    public bool IsSolved() {
        return GetBossPuzzle().IsSolved();
    }
    
    public String GetTitle() {
        return title.ToUpperInvariant();
    }
    
    public bool IsBossPuzzleUnlocked() {
        // Every puzzle before the last must be solved; a pack with zero or one puzzle reports its
        // boss as unlocked.
        for (int ii = 0; ii < puzzles.Count - 1; ii++) {
            if (!puzzles[ii].IsSolved()) {
                return false;
            }
        }

        return true;
    }
    
    public bool IsBossPack() {
        if (collection.isDaily) {
            return false;
        }

        // Compares positions in the owning collection's list, so the pack must already be added to
        // collection.packs to be found as the last one.
        return collection.packs.IndexOf(this) == collection.packs.Count - 1; //it's the last pack in the collection
    }
    
    public static string GetRootDayFolderPath() {
        return UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar + "days";
    }
    
    public bool DoAllPuzzlesHaveSolutions() {
        bool value = true;

        foreach(PuzzleData puzzle in puzzles) {
            if (!puzzle.sourceSolution.isSolved) {
                value = false;
                break;
            }
        }

        return value;
    }
    
    public string GetDayDataFilePath() {
        // Day files are grouped one hundred per folder: absolute day 1234 maps to
        // days/12/day_1234.data under the persistent data path.
        string dayPathDir = (dayData.absDay / 100).ToString();

        return GetRootDayFolderPath() + Path.DirectorySeparatorChar + dayPathDir + Path.DirectorySeparatorChar + "day_" + dayData.absDay.ToString() + ".data";
    }
    
    public IEnumerator<string> LoadDayPuzzles() {
        //non-static function

        if (dayData == null) {
            puzzles.Clear();
            yield break;
        }
        
        var dayFilePath = GetDayDataFilePath();
        string dayDataString = string.Empty;
        bool shouldSaveDataNow = false;

        if (File.Exists(dayFilePath)) {
            yield return "LOADING PUZZLE DATA...";

            dayDataString = File.ReadAllText(dayFilePath);

        }
        else {
            //This is a hack to make the generation status message visible for a reasonable amount of time
            float baseTime = UnityEngine.Time.time;

            // Time.time stays fixed within a frame, so this loop only ends once the caller resumes
            // the iterator on later frames.
            while (UnityEngine.Time.time - baseTime < 0.3f) {
                yield return "GENERATING PUZZLE 1...";
            }

            isGenerating = false;

            GeneratePuzzles();

            // GeneratePuzzles sets isGenerating and the last generator callback clears it; if the
            // callbacks run synchronously the loop is skipped.
            while (isGenerating) {
                yield return generatorStatus;
            }

            dayDataString = string.Join(Environment.NewLine, generatedPuzzleStrings);
            shouldSaveDataNow = true;
        }

        // The file holds puzzle lines, a "-----" line, then one solution line per puzzle. Freshly
        // generated text has no separator, so only the first part exists.
        string[] dataParts = dayDataString.Split(new[] { "-----" }, StringSplitOptions.RemoveEmptyEntries);
        var puzzleLines = dataParts[0].Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

        // Assigns by index rather than adding, so puzzles must already hold at least three entries
        // and the data must have three puzzle lines.
        for (int ii = 0; ii < 3; ii++) {
            puzzles[ii] = PuzzleData.CreatePuzzleDataFromString(puzzleLines[ii]);
            puzzles[ii].isDailyPuzzle = true;
            puzzles[ii].pack = this;
        }

        if (dataParts.Length > 1) {
            var solutionLines = dataParts[1].Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            // Solution line i belongs to puzzle i; "X" marks a puzzle with no saved solution set
            // and is left untouched.
            for (int ii = 0; ii < solutionLines.Length; ii++) {
                var solutionLine = solutionLines[ii];
                if (solutionLine != "X") {
                    SolutionSet set = SolutionSet.CreateFromDataString(solutionLine, puzzles[ii]);
                    if (set != null) {
                        // CreateFromDataString attaches the set to the puzzle; the puzzle counts
                        // as solved only if the line carried a third, solved part.
                        set.puzzle.SetDailySolved(set.solvedSolution != null);
                    }
                    else {
                        puzzles[ii].SetDailySolved(false);
                    }
                }
            }
        }

        // Writing generated puzzles right away means later loads of this day read the file instead
        // of generating again.
        if (shouldSaveDataNow) {
            SaveData();
        }

        yield return null;
    }
    
    public void SaveData() {
        //non-static function
        //save to a row-based string
        //saves per pack, which means it saves all day at the same time. it's ok

        if (dayData == null) {
            return;
        }

        StringBuilder sb = new StringBuilder();

        foreach(var puzzle in puzzles) {
            sb.AppendLine(puzzle.puzzleString);
        }

        // Matches the "-----" split in LoadDayPuzzles. The solution lines keep the same order as
        // the puzzle lines, so index i lines up again on reload.
        sb.AppendLine("-----"); //separator

        foreach(var puzzle in puzzles) {
            if (puzzle.solutionSet == null) {
                sb.AppendLine("X");
            }
            else {
                sb.AppendLine(puzzle.solutionSet.ToDataString());
            }
        }

        dayDataString = sb.ToString();

        string path = GetDayDataFilePath();


        //to make all directories in path
        Directory.CreateDirectory(new FileInfo(path).Directory.FullName);
        //write the file
        File.WriteAllText(path, dayDataString);
    }
    
    void GeneratePuzzles() {
        isGenerating = true;
        // The PRNG is seeded with the absolute day, so the three sizes depend only on the day;
        // PushSeed and PopSeed bracket the draws.
        int seed = dayData.absDay;
        MBPrng.PushSeed(seed);
        var sizeData1 = MBPrng.GetPseudoRandom(DailyPuzzleData.smallPuzzleSizes);
        var sizeData2 = MBPrng.GetPseudoRandom(DailyPuzzleData.mediumPuzzleSizes);
        var sizeData3 = MBPrng.GetPseudoRandom(DailyPuzzleData.largePuzzleSizes);
        MBPrng.PopSeed();



        generatedPuzzleStrings = new string[3];

        generatorStatus = "GENERATING PUZZLE 1...";
        PuzzleGenerator.instance.MakeInGamePuzzle(seed, sizeData1, puzzleStringA => {
            generatedPuzzleStrings[0] = puzzleStringA;

            generatorStatus = "GENERATING PUZZLE 2...";
            // Each later puzzle gets its own seed derived from the day: day 37 uses 37, 3700 and
            // 370000.
            seed = dayData.absDay * 100;

            // Nesting the callbacks starts each puzzle only after the previous one has been
            // delivered, and keeps the results in slot order.
            PuzzleGenerator.instance.MakeInGamePuzzle(seed, sizeData2, puzzleStringB => {
                generatedPuzzleStrings[1] = puzzleStringB;

                generatorStatus = "GENERATING PUZZLE 3...";
                seed = dayData.absDay * 10000;

                PuzzleGenerator.instance.MakeInGamePuzzle(seed, sizeData3, puzzleStringC => {
                    generatedPuzzleStrings[2] = puzzleStringC;

                    generatorStatus = "GENERATION COMPLETE!";

                    dayData.hasBeenLoaded = true;
                    isGenerating = false;
                });
            });
        });
    }

    public IEnumerator<string> SolveCustomPuzzles() {
        isCustomGenerating = true;


        FindCustomSolutions();


        while (isCustomGenerating) {
            yield return "FINDING SOLUTIONS...";
        }

        yield return null;
    }

    
    void FindCustomSolutions() {
        int ii = 0;

        for (ii = 0; ii < puzzles.Count; ii++) {
            customPuzzleIndex = ii;


            var puzzle = puzzles[ii];
            // Puzzles with a word longer than 8 letters, or more than 15 letters combined, are
            // skipped; for example words of 8 and 8 letters (16) stay unsolved.
            if (puzzle.wordLeft.Length > 8 || puzzle.wordTop.Length > 8 || puzzle.wordLeft.Length + puzzle.wordTop.Length > 15) {
                //skip this puzzle for now
                continue;
            }

            if (!puzzle.sourceSolution.isSolved) {
                // Only one solve runs at a time; customPuzzleIndex tells OnPuzzleSolutionFinished
                // which slot to replace and where to resume.
                PuzzleGenerator.instance.SolveCustomPuzzle(puzzle, OnPuzzleSolutionFinished);
                break;
            }
        }

        // If the loop ran off the end, no solve was started, so the wait loop is released at once;
        // an empty pack also ends here.
        if (ii >= puzzles.Count) {
            isCustomGenerating = false;
        }
    }

    /// <summary>
    /// On success the puzzle is replaced by the solved version at the same index, and in the
    /// manager's allPuzzles and allPuzzlesBySlug; "No Solution Found" leaves the original in place.
    /// </summary>
    void OnPuzzleSolutionFinished(string puzzleString) {
        if (!puzzleString.Contains("No Solution Found")) {
            var newPuzzle = PuzzleData.CreatePuzzleDataFromString(puzzleString);
            newPuzzle.pack = this; //attach a reference back to the pack for easy access
            var manager = SWCore.instance.puzzleManager;
            manager.allPuzzles[manager.allPuzzles.IndexOf(puzzles[customPuzzleIndex])] = newPuzzle;
            foreach (var slug in manager.allPuzzlesBySlug.Where(kv => kv.Value == puzzles[customPuzzleIndex]).Select(kv => kv.Key).ToList()) {
                manager.allPuzzlesBySlug[slug] = newPuzzle;
            }
            puzzles[customPuzzleIndex] = newPuzzle;
        }

        customPuzzleIndex += 1;

        int ii = 0;

        for (ii = customPuzzleIndex; ii < puzzles.Count; ii++) {
            customPuzzleIndex = ii;

            var puzzle = puzzles[ii];
            if (puzzle.wordLeft.Length > 8 || puzzle.wordTop.Length > 8 || puzzle.wordLeft.Length + puzzle.wordTop.Length > 15) {
                //skip this puzzle for now
                continue;
            }

            if (!puzzle.sourceSolution.isSolved) {
                PuzzleGenerator.instance.SolveCustomPuzzle(puzzle, OnPuzzleSolutionFinished);
                break;
            }
        }

        // When no further solve is started, the flag is cleared and SolveCustomPuzzles stops
        // yielding.
        if (customPuzzleIndex >= puzzles.Count || ii >= puzzles.Count) {
            isCustomGenerating = false;
        }
    }
}
