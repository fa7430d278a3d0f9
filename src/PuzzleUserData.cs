using System.Text;

/// <summary>
/// Saves progress for the non-daily puzzles; daily progress is kept in each day's file.
/// </summary>
public class PuzzleUserData : ManageableData {
    public PuzzleUserData() {
        slug = "PuzzleUserData";
    }

    public override void InitDefault() {
        //XXX default data for PuzzleUserData - do nothing because all data is saved and loaded by the puzzles
    }

    public override void InitWithDataString(string dataString) {
        //create all solution sets. PuzzleData objects already exist, because daily data was loaded first, but memory is loaded last
        string[] lines = dataString.Split(new string[] { System.Environment.NewLine }, System.StringSplitOptions.RemoveEmptyEntries);

        // Each line attaches itself to its puzzle by slug; lines for unknown slugs are dropped.
        for (int ii = 0; ii < lines.Length; ii++) {
            SolutionSet.CreateFromDataString(lines[ii]);
        }
    }

    public override string ToDataString() {
        StringBuilder sb = new StringBuilder();

        foreach (PuzzleData p in SWCore.instance.puzzleManager.allPuzzles) {
            // Daily puzzles are left out because their pack files hold them.
            if (p.isDailyPuzzle == false && p.solutionSet != null) {
                sb.AppendLine(p.solutionSet.ToDataString());
            }
        }

        return sb.ToString();
    }
}
