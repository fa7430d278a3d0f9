// The rules the puzzle jobs rest on: saves, solutions, placements, locks, days.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
	const string WeOn = "WE,ON;NOW_ONE;12_3";

	[Fact] // DataManager: one section per data slug, found by slug; main_alt.data backs up a good load and is read when main.data is gone.
	public void DataManagerSectionsAndAltFallback()
	{
		var play = new Play();
		string main = Path.Combine(play.dataPath, "main.data"), alt = Path.Combine(play.dataPath, "main_alt.data");
		if (Theme.current == null) Theme.current = ScriptableObject.CreateInstance<Theme>();
		var general = new GeneralUserData();
		general.InitDefault();
		general.bgState = 2;
		general.isAudioOn = false;
		var slide = new SlideUserData();
		slide.InitDefault();
		slide.bestScore1 = 77;
		slide.boardLetters = "AB~D";
		var daily = new DailyUserData();
		daily.GetDayData(100).didSolveC = true;
		new DataManager("main", general, slide, daily).SaveDataNow();
		Assert.True(File.Exists(main));
		Assert.False(File.Exists(alt));

		// Loaded in another order: each item takes its own section, and the backup is written.
		GeneralUserData g; SlideUserData s; DailyUserData d;
		DataManager Load()
		{
			g = new GeneralUserData(); s = new SlideUserData(); d = new DailyUserData();
			var dm = new DataManager("main", d, s, g);
			dm.LoadDataFromFile(false);
			return dm;
		}
		Assert.False(Load().wasDataCorrupt);
		Assert.Equal((2, false), (g.bgState, g.isAudioOn));
		Assert.Equal((77, "AB~D"), (s.bestScore1, s.boardLetters));
		Assert.True(d.dayDatas[100].didSolveC);
		Assert.Equal(File.ReadAllText(main), File.ReadAllText(alt));

		// A section missing from the file, or cut short, gets its defaults.
		File.WriteAllText(main, "-----DailyUserData" + Environment.NewLine + "7:4" + Environment.NewLine + "-----SlideUserData");
		Load();
		Assert.Equal((1, true, 0, -1), (g.bgState, g.isAudioOn, s.bestScore1, s.moveIndex));
		Assert.True(d.dayDatas[7].didSolveC);

		// main.data missing: the backup (a copy of the last main.data loaded) is read, and main.data is not recreated.
		File.Delete(main);
		Assert.False(Load().wasDataCorrupt);
		Assert.True(d.dayDatas[7].didSolveC);
		Assert.False(File.Exists(main));

		// Reset deletes both files and the day files, and gives defaults.
		Directory.CreateDirectory(Path.Combine(play.dataPath, "days", "1"));
		var reset = new DataManager("main", d, s, g);
		reset.Reset();
		Assert.False(File.Exists(alt) || Directory.Exists(Path.Combine(play.dataPath, "days")));
		Assert.Empty(d.dayDatas);

		// Neither file: defaults, flagged as corrupt.
		var none = Load();
		Assert.True(none.wasDataCorrupt);
		Assert.Equal((1, 0), (g.bgState, s.bestScore1));
	}

	[Fact] // SolutionSet "slug|current[|solved]#hint" and PuzzleSolution "WORDS;BITS" read back to the same sets.
	public void SolutionStringsReadBack()
	{
		var p = PuzzleData.CreatePuzzleDataFromString(WeOn);
		var set = new SolutionSet(p);
		set.GenerateDataString();
		Assert.Equal("WE,ON|;#-1", set.ToDataString()); // an empty board
		Assert.Empty(SolutionSet.CreateFromDataString(set.ToDataString(), p).currentSolution.words);
		set.currentSolution.words.Add(new PuzzleWord("NOW", 12));
		set.GenerateDataString();
		Assert.Equal("WE,ON|NOW;12#-1", set.ToDataString());
		set.currentSolution.words.Add(new PuzzleWord("ONE", 3));
		set.solvedSolution = new PuzzleSolution(p);
		set.solvedSolution.CopyFrom(set.currentSolution);
		set.hintIndex = 2;
		set.GenerateDataString();
		Assert.Equal("WE,ON|NOW_ONE;12_3|NOW_ONE;12_3#2", set.ToDataString());

		var q = PuzzleData.CreatePuzzleDataFromString(WeOn);
		var back = SolutionSet.CreateFromDataString(set.ToDataString(), q);
		Assert.Same(back, q.solutionSet);
		Assert.True(q.IsSolved());
		Assert.True(back.currentSolution.isSolved);
		Assert.Equal(2, back.hintIndex);
		Assert.Equal(new[] { ("NOW", 12L), ("ONE", 3L) }, back.solvedSolution.words.Select(w => (w.word, w.bits)));
		Assert.Equal(set.ToDataString(), back.ToDataString());

		// A pair whose bits don't parse is dropped; no '#' means no hint.
		var partial = SolutionSet.CreateFromDataString("WE,ON|NOW_ONE;12_x", q);
		Assert.Equal(new[] { "NOW" }, partial.currentSolution.words.Select(w => w.word));
		Assert.False(partial.currentSolution.isSolved || q.IsSolved());
		Assert.Equal(-1, partial.hintIndex);
	}

	[Fact] // GetWordAsBits: a word spelled from distinct left and top letters covers the cells where its rows and columns cross.
	public void WordAsBitsCoversCrossingCells()
	{
		// Rows are the left letters, columns the top letters; the first cell is the highest bit.
		var p = new PuzzleData("we", "on");
		Assert.Equal(15, p.fullBits);
		Assert.Equal(new[] { 12L }, p.GetWordAsBits("NOW"));
		Assert.Equal(new[] { 3L }, p.GetWordAsBits("ONE"));
		Assert.Equal(new[] { 0L }, p.GetWordAsBits("NO")); // top letters only: no cell
		Assert.Empty(p.GetWordAsBits("NOON")); // one O only

		// Two spellings give two placements, each distinct placement once.
		var q = new PuzzleData("ON", "NO");
		Assert.Equal(new[] { 0L, 8L, 1L }, q.GetWordAsBits("NO"));
		Assert.Equal(new[] { 15L }, q.GetWordAsBits("NOON"));
	}

	[Fact] // GetChunks: each word's cells become the rectangles they form, split where another word cuts them.
	public void ChunksAreRectanglesOfEachWord()
	{
		var p = new PuzzleData("ABC", "DEF");
		// Cell (row r, col c) is bit 8 - (3r + c). A: rows 0,2 x cols 0,1; B: row 1; C: rows 0,2 x col 2.
		var a = new PuzzleWord("A", 256 + 128 + 4 + 2);
		var b = new PuzzleWord("B", 32 + 16 + 8);
		var c = new PuzzleWord("C", 64 + 1);
		var chunks = PuzzleChunk.GetChunks(p, a, b, c).Select(k => (k.word.word, k.minC, k.maxC, k.minR, k.maxR));
		Assert.Equal(new[] { ("A", 0, 1, 0, 0), ("C", 2, 2, 0, 0), ("B", 0, 2, 1, 1), ("A", 0, 1, 2, 2), ("C", 2, 2, 2, 2) }, chunks);

		var whole = PuzzleChunk.GetChunks(p, new PuzzleWord("W", 511)).Single();
		Assert.Equal((0, 2, 0, 2), (whole.minC, whole.maxC, whole.minR, whole.maxR));
		Assert.Empty(PuzzleChunk.GetChunks(p));
	}

	static PuzzlePack Pack(PuzzleCollection collection, int count)
	{
		var pack = new PuzzlePack { title = "P", collection = collection };
		for (int i = 0; i < count; i++) {
			var puzzle = PuzzleData.CreatePuzzleDataFromString(WeOn);
			puzzle.pack = pack;
			pack.puzzles.Add(puzzle);
		}
		collection.packs.Add(pack);
		return pack;
	}

	static void Solve(PuzzleData p) { p.AddWordToSolution("NOW", 12); p.AddWordToSolution("ONE", 3); }

	[Fact] // Boss locks: a pack's last puzzle opens when the others are solved, the last pack when the others are; each unlock animates once.
	public void BossPuzzleAndPackLocks()
	{
		new Play().Run(); // AddWordToSolution saves through SWCore's data manager
		var c = new PuzzleCollection("test");
		PuzzlePack a = Pack(c, 3), b = Pack(c, 3), boss = Pack(c, 3);
		Assert.False(a.IsBossPuzzleUnlocked() || c.IsBossPackUnlocked());

		a.puzzles[0].AddWordToSolution("NOW", 12);
		Assert.False(a.puzzles[0].IsSolved());
		a.puzzles[0].AddWordToSolution("ONE", 3);
		Assert.True(a.puzzles[0].IsSolved() && a.puzzles[0].firstTimeSolved);
		Assert.False(a.IsBossPuzzleUnlocked() || a.needsBossUnlockAnimation);
		Solve(a.puzzles[1]);
		Assert.True(a.IsBossPuzzleUnlocked() && a.needsBossUnlockAnimation);
		Assert.False(a.IsSolved());
		a.needsBossUnlockAnimation = false; // played once by the puzzles screen
		Solve(a.puzzles[2]);
		Assert.True(a.IsSolved() && a.wasJustSolved);
		Assert.False(a.needsBossUnlockAnimation || c.IsBossPackUnlocked());

		Solve(b.puzzles[0]);
		Solve(b.puzzles[1]);
		Assert.False(c.needsBossUnlockAnimation);
		Solve(b.puzzles[2]);
		Assert.True(c.IsBossPackUnlocked() && c.needsBossUnlockAnimation);

		// Once shown, later solves don't ask for it again, and a re-solved puzzle is not solved for the first time.
		c.needsBossUnlockAnimation = false;
		Solve(boss.puzzles[0]);
		a.puzzles[0].wasJustSolved = false; // as the puzzles screen leaves it
		a.puzzles[0].RemoveWordFromSolution("ONE", 3);
		a.puzzles[0].AddWordToSolution("ONE", 3);
		Assert.False(c.needsBossUnlockAnimation || a.puzzles[0].firstTimeSolved);

		// Trinkets: Key, a pack's boss Star, the boss pack's boss Trophy, a day's boss Sun.
		Assert.Equal(new[] { "Key", "Star", "Trophy" }, new[] { a.puzzles[0], a.puzzles[2], boss.puzzles[2] }.Select(p => p.GetTrinketInfo().title));
		var day = Pack(new PuzzleCollection(true), 3);
		Assert.False(day.IsBossPack());
		Assert.Equal("Sun", day.puzzles[2].GetTrinketInfo().title);

		// My Puzzles has no boss-pack lock.
		var custom = new PuzzleCollection("custom") { isCustomCollection = true };
		Pack(custom, 2);
		Pack(custom, 2);
		Assert.True(custom.IsBossPackUnlocked());
	}

	[Fact] // DayData keeps A, B, C solved in bits 0-2; GetTodayAbsDay counts whole days from ZERO_DAY.
	public void DayBitsAndToday()
	{
		var d = new DayData(5, 5);
		Assert.Equal((true, false, true), (d.didSolveA, d.didSolveB, d.didSolveC));
		Assert.Equal(5, d.ToBits());
		Assert.Equal(5, new DayData(5, 8 + 5).ToBits()); // higher bits ignored
		Assert.Equal(7, new DayData(5, 0) { didSolveA = true, didSolveB = true, didSolveC = true }.ToBits());

		int today = new DailyUserData().GetTodayAbsDay();
		Assert.Equal(DateTime.Today, DailyUserData.ZERO_DAY.AddDays(today));
	}

	[Fact] // DailyUserData reads "day:bits" lines, skipping malformed ones; a repeated day keeps the later line; it writes what it reads.
	public void DailyDataSkipsMalformedLines()
	{
		var data = new DailyUserData();
		data.InitWithDataString(string.Join(Environment.NewLine, "10:1", "junk", "11:x", "12:3:4", ":7", "y:2", "", "13:3", "10:4"));
		Assert.Equal(new[] { 10, 13 }, data.dayDatas.Keys.OrderBy(k => k));
		Assert.Equal((4, 3), (data.dayDatas[10].ToBits(), data.dayDatas[13].ToBits()));
		Assert.Equal(1, data.GetSunsEarned());

		var again = new DailyUserData();
		again.InitWithDataString(data.ToDataString());
		Assert.Equal(data.dayDatas.Select(p => (p.Key, p.Value.ToBits())).OrderBy(p => p.Key), again.dayDatas.Select(p => (p.Key, p.Value.ToBits())).OrderBy(p => p.Key));
	}

	[Fact] // The day file PuzzlePack.SaveData writes (days/NN/day_N.data) is what LoadDayPuzzles reads: puzzles, solutions, day flags.
	public void DayFileWrittenAndReadBack()
	{
		var play = new Play();
		var pack = new PuzzlePack { dayData = new DayData(1234, 0) };
		foreach (var line in new[] { WeOn + ";1065;pairs;2", "ON,WE;NOW_ONE;10_5", "EW,NO;NOW_ONE;3_12" }) {
			var puzzle = PuzzleData.CreatePuzzleDataFromString(line);
			puzzle.pack = pack;
			puzzle.isDailyPuzzle = true;
			pack.puzzles.Add(puzzle);
		}
		SolutionSet.CreateFromDataString("WE,ON|NOW_ONE;12_3|NOW_ONE;12_3#-1", pack.puzzles[0]);
		SolutionSet.CreateFromDataString("EW,NO|NOW;3#1", pack.puzzles[2]);
		pack.SaveData();
		string path = Path.Combine(play.dataPath, "days", "12", "day_1234.data");
		string saved = File.ReadAllText(path);

		// As DayData.GetPack leaves it: three placeholders, flags from main.data (here none).
		var day = new DayData(1234, 0);
		var loaded = new PuzzlePack { dayData = day };
		for (int i = 0; i < 3; i++) loaded.puzzles.Add(new PuzzleData(false));
		var statuses = new List<string>();
		for (var it = loaded.LoadDayPuzzles(); it.MoveNext();) statuses.Add(it.Current);
		Assert.Equal(new[] { "LOADING PUZZLE DATA...", null }, statuses);
		Assert.Equal(new[] { "WE,ON", "ON,WE", "EW,NO" }, loaded.puzzles.Select(p => p.slug));
		Assert.All(loaded.puzzles, p => Assert.True(p.isDailyPuzzle && p.pack == loaded));
		Assert.Equal(1, day.ToBits());
		Assert.True(loaded.puzzles[0].IsSolved());
		Assert.Null(loaded.puzzles[1].solutionSet);
		Assert.Equal("EW,NO|NOW;3#1", loaded.puzzles[2].solutionSet.ToDataString());
		Assert.False(loaded.puzzles[2].IsSolved());

		loaded.SaveData();
		Assert.Equal(saved, File.ReadAllText(path));
	}
}
