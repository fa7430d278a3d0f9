/*
 * Groups puzzle packs into collections: a plain collection names a resource data path, the daily
 * one has no path and a fixed title, and the custom subclass maps packs to .txt files in a
 * mypuzzles folder under the persistent data path. The folder path is a shared static that
 * whichever custom-pack method runs first fills in. SavePuzzlePackToDisk writes one puzzle string
 * per line, the same layout the loader splits back into puzzles.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

public class PuzzleCollection {
    public string title;
    public string dataPath;
    public bool isDaily;
    public bool needsBossUnlockAnimation;
    public bool isCustomCollection;
    public List<PuzzlePack> packs = new List<PuzzlePack>();

    public PuzzleCollection(string dataPath) {
        this.dataPath = dataPath;
    }

    public PuzzleCollection(bool isDaily) {
        dataPath = string.Empty;
        title = "DAILY PUZZLES";
        this.isDaily = true;
    }

    public string GetTitle() {
        return title.ToUpperInvariant();
    }

    /// <summary>
    /// The last pack is the boss pack, so only the packs before it must be solved. An empty or
    /// one-pack collection counts as unlocked, and a custom collection always does.
    /// </summary>
    public bool IsBossPackUnlocked() {
        if (isCustomCollection) {
            return true;
        }

        for (int ii = 0; ii < packs.Count - 1; ii++) {
            if (!packs[ii].IsSolved()) {
                return false;
            }
        }

        return true;
    }
}

public class CustomPuzzleCollection : PuzzleCollection {
    public static string PUZZLE_DIR_PATH;

    public CustomPuzzleCollection() : base("custom") {
        isCustomCollection = true;
        PUZZLE_DIR_PATH = UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar + "mypuzzles";
    }

    /// <summary>
    /// Returns true only when the folder already holds at least one .txt file; a missing folder is
    /// created and reported as empty.
    /// </summary>
    public static bool DoCustomPacksExist() {
        if (PUZZLE_DIR_PATH == null) {
            PUZZLE_DIR_PATH = UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar + "mypuzzles";
        }

        bool packsExist = false;
        bool dirExists = Directory.Exists(PUZZLE_DIR_PATH);
        if (dirExists) {
            string[] files = Directory.GetFiles(PUZZLE_DIR_PATH, "*.txt");
            packsExist = files.Length > 0;
        }
        else {
            Directory.CreateDirectory(PUZZLE_DIR_PATH);
        }

        return packsExist;
    }

    public static string[] GetCustomPackFileNames() {
        if (PUZZLE_DIR_PATH == null) {
            PUZZLE_DIR_PATH = UnityEngine.Application.persistentDataPath + Path.DirectorySeparatorChar + "mypuzzles";
        }

        bool dirExists = Directory.Exists(PUZZLE_DIR_PATH);
        if (dirExists) {
            string[] files = Directory.GetFiles(PUZZLE_DIR_PATH, "*.txt");
            return files;
        }

        Directory.CreateDirectory(PUZZLE_DIR_PATH);
        return new string[0];
    }

    public static void SavePuzzlePackToDisk(PuzzlePack puzPack) {
        Directory.CreateDirectory(PUZZLE_DIR_PATH);
        // The pack title becomes the file name, so saving two packs with the same title writes the
        // same file and the later one replaces the earlier.
        string path = PUZZLE_DIR_PATH + Path.DirectorySeparatorChar + puzPack.title + ".txt";

        StringBuilder sb = new StringBuilder();
        foreach (PuzzleData puzzle in puzPack.puzzles) {
            sb.Append(puzzle.puzzleString + System.Environment.NewLine);
        }

        File.WriteAllText(path, sb.ToString());
    }
}
