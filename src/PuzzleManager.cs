/*
 * Builds the list of puzzle collections and fills them from their sources. Every loaded puzzle
 * goes into a flat list and into a map keyed by slug, which is the text before the first ';' of
 * its puzzle line. Resource collections come from text assets whose packs are separated by "---",
 * and custom collections come from the player's .txt files. The daily collection is left empty
 * here and filled later by UpdateDailyCollection from the user's day data. GetPuzzle is the lookup
 * that turns a stored slug back into its PuzzleData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleManager
{
    public List<PuzzleData> allPuzzles = new List<PuzzleData>();
    public Dictionary<string, PuzzleData> allPuzzlesBySlug = new Dictionary<string, PuzzleData>();
    public List<PuzzleCollection> collections = new List<PuzzleCollection>();
    public PuzzleManager()
    { Load(); }

    /// <summary>
    /// Collection order is fixed: daily first, then the six built-in collections, then the custom
    /// one if any .txt pack exists, then the promo collection in demo mode.
    /// </summary>
    public void Load()
    {
        collections.Clear();

        collections.Add(CreateDailyCollection());

        collections.Add(new PuzzleCollection("Data/Puzzles/Collection_00"));
        collections.Add(new PuzzleCollection("Data/Puzzles/Collection_01"));
        collections.Add(new PuzzleCollection("Data/Puzzles/Collection_02"));
        collections.Add(new PuzzleCollection("Data/Puzzles/Collection_03"));
        collections.Add(new PuzzleCollection("Data/Puzzles/Collection_04"));
        collections.Add(new PuzzleCollection("Data/Puzzles/Collection_05"));

        if (CustomPuzzleCollection.DoCustomPacksExist())
        {
            collections.Add(new CustomPuzzleCollection());
        }

        if (Config.IS_DEMO_MODE)
        {
            collections.Add(new PuzzleCollection("Data/Puzzles/Collection_Promo"));
        }

        //load all resource-based puzzles here
        foreach (PuzzleCollection collection in collections)
        {
            // The daily collection has no data file; its packs come from UpdateDailyCollection.
            if (collection.isDaily == true)
            {
                continue;
            }

            if (collection.isCustomCollection == true)
            {
                collection.title = "My Puzzles";

                string[] filePaths = CustomPuzzleCollection.GetCustomPackFileNames();
                int packCount = 0;
                foreach (string filePath in filePaths)
                {
                    var arr = filePath.Split(System.IO.Path.DirectorySeparatorChar);
                    // The pack title is the file name up to its first '.', so "Sky.v2.txt" gives
                    // the title "Sky".
                    string pTitle = arr.Last().Split('.')[0];

                    string packDataString = System.IO.File.ReadAllText(filePath);

                    PuzzlePack pack = new PuzzlePack();

                    pack.collection = collection;

                    collection.packs.Add(pack);

                    // Splitting on \r and \n separately, with empty entries removed, accepts both
                    // Windows and Unix line endings without producing blank puzzles.
                    string[] puzzleArr = packDataString.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                    pack.title = pTitle;

                    int puzzleCount = 0;
                    foreach (string puzzleLine in puzzleArr)
                    {
                        string[] splits = puzzleLine.Split(';'); //get puzzlePiecesByGroup

                        PuzzleData puzzle = PuzzleData.CreateCustomPuzzleDataFromString(puzzleLine);
                        puzzle.pack = pack; //attach a reference back to the pack for easy access

                        pack.puzzles.Add(puzzle);

                        allPuzzles.Add(puzzle);

                        // Among custom puzzles the first one with a slug keeps it, and later
                        // duplicates only log a warning. In the resource path below, the later
                        // puzzle replaces the earlier one instead.
                        if (allPuzzlesBySlug.ContainsKey(splits[0]) == true)
                        {
                            UnityEngine.Debug.LogWarning("Duplicate puzzle found! " + splits[0]);
                        }
                        else
                        {
                            allPuzzlesBySlug[splits[0]] = puzzle;
                        }

                        puzzleCount += 1;

                        // Each custom pack takes at most six puzzle lines, and at most six files
                        // are read; further lines and files are ignored.
                        if (puzzleCount >= 6)
                        {
                            break;
                        }
                    }


                    packCount += 1;

                    if (packCount >= 6)
                    {
                        break;
                    }

                }

                //Done for Custom Puzzles
                continue;
            }

            // The path is a Resources path without extension; the text is copied out before the
            // asset is unloaded.
            var puzzleDataFile = (TextAsset)Resources.Load(collection.dataPath, typeof(TextAsset));
            string puzzleDataString = puzzleDataFile.text;
            Resources.UnloadAsset(puzzleDataFile);

            // A resource file starts with a header line "x:Collection Title", then blocks
            // separated by "---". Each block starts with an "x:Pack Title" line followed by one
            // puzzle per line.
            string[] packDataStrings = puzzleDataString.Split(new string[] { "---" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string packDataString in packDataStrings)
            {
                PuzzlePack pack = new PuzzlePack();

                pack.collection = collection;

                collection.packs.Add(pack);

                string[] puzzleArr = packDataString.Split(new[] { "\r", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                if (packDataString == packDataStrings[0])
                {
                    // Only the text between the first and second ':' is kept, so "title:Summer"
                    // yields "Summer"; the header line is then dropped before the pack title is
                    // read.
                    collection.title = puzzleArr[0].Split(':')[1];
                    puzzleArr = puzzleArr.Skip(1).ToArray();


                    MBUtils.Log("collection title is " + collection.title); //XXX DEBUG
                }

                pack.title = puzzleArr[0].Split(':')[1];
                puzzleArr = puzzleArr.Skip(1).ToArray();


                MBUtils.Log("pack title is " + pack.title); //XXX DEBUG

                foreach (string puzzleDataPiece in puzzleArr)
                {
                    string[] splits = puzzleDataPiece.Split(';'); //get puzzlePiecesByGroup

                    PuzzleData puzzle = PuzzleData.CreatePuzzleDataFromString(puzzleDataPiece);
                    puzzle.pack = pack; //attach a reference back to the pack for easy access

                    pack.puzzles.Add(puzzle);

                    allPuzzles.Add(puzzle);

                    if (allPuzzlesBySlug.ContainsKey(splits[0]) == true)
                    {
                        UnityEngine.Debug.LogError("Duplicate puzzle found! " + splits[0]);
                    }

                    // Here a duplicate slug is logged as an error and the later puzzle takes the
                    // map entry, while both stay in allPuzzles.
                    allPuzzlesBySlug[splits[0]] = puzzle;
                   
                }

            }
        }
    }
    public PuzzleData GetPuzzle(string puzzleSlug)
    {
        PuzzleData puz = null;
        // An unknown slug leaves puz at its default, so callers get null.
        allPuzzlesBySlug.TryGetValue(puzzleSlug, out puz);
        return puz;
    }

    PuzzleCollection CreateDailyCollection()
    {
        PuzzleCollection collection = new PuzzleCollection(true);

        return collection;
    }

    public void UpdateDailyCollection(PuzzleCollection collection)
    {
        //clear old packs
        collection.packs.Clear();

        //add 3 packs representing today and the previous 2 days
        int dayCount = 3;
        // Shows the last three days ending today: with today at absolute day 10, firstDay is 8 and
        // packs for days 8, 9 and 10 are added in that order.
        int firstDay = SWCore.instance.dailyUserData.GetTodayAbsDay() - (dayCount - 1);

        // Before absolute day 2 no packs are added and the collection stays empty.
        if (firstDay >= 0) //safety first. firstDay can be negative if some time isn't passed since first daily puzzle
        {
            for (int ii = 0; ii < dayCount; ii++)
            {
                DayData dayData = SWCore.instance.dailyUserData.GetDayData(firstDay + ii);
                var newPack = dayData.GetPack();

                newPack.collection = collection;
                collection.packs.Add(newPack);
            }
        }
    }
}
