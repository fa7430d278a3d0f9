/// <summary>
/// Pairs a left and a top size with a minSolutions count, and groups such entries into three static
/// tables: small, medium and large. Some tables list the same entry twice.
/// </summary>
public class DailyPuzzleData
{
	public int left;
	public int top;
	public int minSolutions;
	public DailyPuzzleData (int left, int top, int minSolutions) {
		this.left = left;
		this.top = top;
		this.minSolutions = minSolutions;
	}

	/// <summary>
	/// The first two entries are identical, so an index picked uniformly from these four lands on
	/// the 4x4 entry half the time and on each other entry a quarter of the time.
	/// </summary>
	public static DailyPuzzleData[] smallPuzzleSizes = new DailyPuzzleData[] {
		new DailyPuzzleData(4, 4, 8),
		new DailyPuzzleData(4, 4, 8),
		new DailyPuzzleData(4, 5, 10),
		new DailyPuzzleData(5, 4, 10)
	};
	public static DailyPuzzleData[] mediumPuzzleSizes = new DailyPuzzleData[] {
		new DailyPuzzleData(5, 5, 15),
		new DailyPuzzleData(5, 5, 15),
		new DailyPuzzleData(5, 6, 25),
		new DailyPuzzleData(6, 5, 25)
	};
	public static DailyPuzzleData[] largePuzzleSizes = new DailyPuzzleData[] {
		new DailyPuzzleData(6, 6, 40),
		new DailyPuzzleData(6, 6, 40),
		new DailyPuzzleData(6, 7, 80),
		new DailyPuzzleData(7, 6, 80),
		new DailyPuzzleData(7, 7, 100),
		new DailyPuzzleData(7, 7, 100)
	};
}
