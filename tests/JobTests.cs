// One short test a job, played through the start as a user would.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class JobTests
{
	// Boot: theme, collections, letter bags, word data, menu.
	[Fact]
	public void Boot()
	{
		var play = new Play();
		var screen = play.Run("screen");
		Assert.StartsWith("== MainMenuScreen ==", screen);
		var collections = SWCore.instance.puzzleManager.collections.Where(c => !c.isDaily).ToList();
		Assert.Equal(6, collections.Count);
		Assert.All(collections, c => Assert.True(c.packs.Count == 6 && c.packs.All(p => p.puzzles.Count == 6)));
		Assert.Equal("WE,ON", SWCore.instance.puzzleManager.allPuzzles[0].slug);
		Assert.Equal("light", Theme.current.slug);
		Assert.True(WordList.CheckWord("NOW", 4));
		Assert.False(WordList.CheckWord("NWO", 4));
		Assert.True(File.Exists(Path.Combine(play.dataPath, "main.data")));
	}

	// Main menu: each button opens its screen; QUIT ends the process.
	[Fact]
	public void MainMenu()
	{
		var play = new Play();
		var output = play.Run("click SOLVE", "screen", "click backButton", "click SLIDE", "screen", "click backButton",
			"click OPTIONS", "screen", "click CLOSE", "click CREDITS", "screen", "click backButton", "screen");
		var screens = output.Split("== ").Skip(1).ToArray();
		Assert.StartsWith("PuzCollectionSelectScreen", screens[0]);
		Assert.StartsWith("SlideScreen", screens[1]);
		Assert.Contains("-- OptionsPopup --", screens[2]);
		Assert.StartsWith("CreditsScreen", screens[3]);
		Assert.StartsWith("MainMenuScreen", screens[4]);

		// QUIT kills the process, so it runs in one of its own.
		var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Game.dll")) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
		};
		start.Environment["SW_DATA_PATH"] = play.dataPath;
		using var game = Process.Start(start);
		game.StandardInput.Write("click QUIT\nscreen\n");
		game.StandardInput.Close();
		game.StandardError.ReadToEndAsync();
		var printed = game.StandardOutput.ReadToEnd();
		Assert.True(game.WaitForExit(60000));
		Assert.Equal("", printed);
		Assert.NotEqual(0, game.ExitCode);
	}

	// Collections: solved counts, the daily collection after two puzzles, a trophy when all are solved.
	[Fact]
	public void CollectionsScreen()
	{
		var play = new Play();
		var before = play.Run("click SOLVE", "screen");
		Assert.DoesNotContain("DAILY PUZZLES", before);
		Assert.Contains("0 / 36", before);
		var after = play.Run(
			(Action)(() => { foreach (var p in Play.Collection(0).packs.SelectMany(p => p.puzzles)) Play.Solve(p); }),
			(Action)(() => Play.Solve(Play.Collection(1).packs[0].puzzles[0])),
			"click SOLVE", "screen", "click backButton", "screen");
		var collections = after.Split("== ")[1];
		Assert.Contains("DAILY PUZZLES", collections);
		Assert.Contains("[2] buttonOverlay: BASICS\n(trophy)", collections);
		Assert.Contains("1 / 36\n[3] buttonOverlay: WARM UP", collections);
		Assert.Contains("MainMenuScreen", Play.Last(after));
	}

	// Packs: the boss pack stays locked until the other packs are solved.
	[Fact]
	public void PacksScreenBossLock()
	{
		var play = new Play();
		var output = play.Run("click SOLVE", "click BASICS", "screen",
			(Action)(() => { foreach (var p in Play.Collection(0).packs.Take(5).SelectMany(p => p.puzzles)) Play.Solve(p); }),
			"click backButton", "click BASICS", "screen");
		var locked = output.Split("== ")[1];
		Assert.Contains("(locked)", locked);
		Assert.DoesNotContain("BIG FINISH", locked);
		var unlocked = Play.Last(output);
		Assert.DoesNotContain("(locked)", unlocked);
		Assert.Contains("buttonOverlay: BIG FINISH", unlocked);
		Assert.False(Play.Collection(0).needsBossUnlockAnimation);
	}

	// Puzzles: thumbnails for each puzzle; the boss puzzle stays locked until the others are solved.
	[Fact]
	public void PuzzlesScreenBossLock()
	{
		var play = new Play();
		var pack = new Func<PuzzlePack>(() => Play.Collection(0).packs[0]);
		var output = play.Run("click SOLVE", "click BASICS", "click FIRST STEPS", "screen",
			(Action)(() => { foreach (var p in pack().puzzles.Take(5)) Play.Solve(p); }),
			"click backButton", "click FIRST STEPS", "screen");
		var locked = output.Split("== ")[1];
		Assert.Contains("(locked)", locked);
		Assert.DoesNotContain("SET AIR", locked);
		Assert.Contains("buttonOverlay: SET AIR", Play.Last(output));
		Assert.DoesNotContain("(locked)", Play.Last(output));
	}

	// Solving: letters, check, the solved popup with its trinket, progress saved and shown.
	[Fact]
	public void SolvePuzzle()
	{
		var play = new Play();
		var output = play.Run(Play.SolveTutorial.Concat(new[] { "screen", "click returnButton", "screen" }).ToArray());
		var solved = output.Split("== ")[1];
		Assert.Contains("\nNOW\nONE\n-- PuzSolvedPopup --", solved);
		Assert.Contains("YOU GOT A KEY!", solved);
		Assert.Contains("(trinketKey)", solved);
		Assert.StartsWith("PuzzleSelectScreen", output.Split("== ")[2]);
		Assert.Contains("WE ON\n(trinketKey)\n[4] buttonOverlay: GO TO\n(trinketKey, faded)", output.Split("== ")[2]);
		Assert.Contains("WE,ON", play.Data("main.data"));

		var restarted = play.Run("click SOLVE", "screen");
		Assert.Contains("1 / 36", restarted);
	}

	// Solving: words from one side only, overlapping words and non-words are refused; a placed
	// word is removed by a click; X clears the selection.
	[Fact]
	public void SolveRefusals()
	{
		var play = new Play();
		var output = play.Run("click SOLVE", "click BASICS", "click FIRST STEPS", "click BE RAT",
			"click R", "click A", "click T", "click checkButton", "screen",
			"click xButton", "click R", "click A", "click T", "click E", "click checkButton", "click E", "click A", "click T", "click checkButton", "screen",
			"click xButton", "click B", "click T", "click A", "click checkButton", "screen",
			"click xButton", "click RATE", "screen");
		var screens = output.Split("== ").Skip(1).ToArray();
		Assert.Contains("You must use letters from BOTH", screens[0]);
		Assert.Contains("Words cannot overlap", screens[1]);
		Assert.Contains("bg: RATE", screens[1]);
		Assert.DoesNotContain("bg: EAT", screens[1]);
		Assert.Contains("xButton: BTA", screens[2]);
		Assert.DoesNotContain("bg: BTA", screens[2]);
		Assert.DoesNotContain("bg: RATE", screens[3]);
		Assert.Contains("xButton: \n", screens[3]);
	}

	// Tutorials: the first puzzle's prompts follow the words placed; the next puzzles show tips.
	[Fact]
	public void Tutorials()
	{
		var play = new Play();
		var output = play.Run("click SOLVE", "click BASICS", "click FIRST STEPS", "click WE ON", "screen",
			"click O", "click W", "click E", "click checkButton", "screen",
			"click OWE", "click N", "click O", "click W", "click checkButton", "screen",
			"click backButton", "click GO TO", "screen", "click backButton", "click BE RAT", "screen");
		var screens = output.Split("== ").Skip(1).ToArray();
		Assert.Contains("Spell NOW", screens[0]);
		Assert.Contains("Spell NEW to complete", screens[1]);
		Assert.Contains("Spell ONE to complete", screens[2]);
		Assert.Contains("Fill the board with words", screens[3]);
		Assert.Contains("menu button in the / top right", screens[4]);
	}

	// Puzzle options: my solution, hints, instructions, video, reset, close.
	[Fact]
	public void PuzzleOptions()
	{
		var play = new Play();
		var output = play.Run(Play.SolveTutorial.Concat(new[] {
			"click returnButton", "click WE ON", "click NOW", "click optionsButton", "screen",
			"click MY SOLUTION", "click CLEAR BOARD", "screen",
			"click optionsButton", "click TUTORIAL VIDEO", "click RESET", "click RESET?", "screen",
			"click optionsButton", "click CLOSE", "screen",
			"click optionsButton", "click HINTS", "screen", "click backButton",
			"click optionsButton", "click INSTRUCTIONS", "screen" }).ToArray());
		var screens = output.Split("== ").Skip(1).ToArray();
		Assert.Contains("buttonPrefab: MY SOLUTION", screens[0]);
		Assert.DoesNotContain("bg: NOW", screens[0]);
		Assert.Contains("bg: NOW", screens[1]);
		Assert.Contains("bg: ONE", screens[1]);
		Assert.Contains("[open url] https://", output);
		Assert.DoesNotContain("bg: NOW", screens[2]);
		Assert.Single(screens[2].Split('\n'), line => line.EndsWith("bg: W")); // one set of letters after two restarts
		Assert.DoesNotContain("OptionsPopup", screens[3]);
		Assert.StartsWith("PuzHintsScreen", screens[4]);
		Assert.StartsWith("PuzHelpScreen", screens[5]);
	}

	// Hints: words masked, revealed one at a time, the hint index saved.
	[Fact]
	public void Hints()
	{
		var play = new Play();
		var output = play.Run("click SOLVE", "click BASICS", "click FIRST STEPS", "click GO TO",
			"click optionsButton", "click HINTS", "screen", "click hintButton", "screen", "click hintButton", "screen");
		var screens = output.Split("== ").Skip(1).ToArray();
		Assert.Contains("??? / ???", screens[0]);
		Assert.Contains("TOO / ???", screens[1]);
		Assert.DoesNotContain("hintButton", screens[2]);
		Assert.Equal(1, SWCore.instance.puzzleManager.allPuzzlesBySlug["GO,TO"].solutionSet.hintIndex);

		var again = play.Run("click SOLVE", "click BASICS", "click FIRST STEPS", "click GO TO", "click optionsButton", "click HINTS", "screen");
		Assert.Contains("TOO / GOT", again);
	}

	// Instructions: back returns to the same puzzle.
	[Fact]
	public void Instructions()
	{
		var play = new Play();
		var output = play.Run("click SOLVE", "click BASICS", "click FIRST STEPS", "click GO TO",
			"click optionsButton", "click INSTRUCTIONS", "screen", "click backButton", "screen");
		Assert.Contains("== PuzHelpScreen ==", output);
		Assert.StartsWith("== PuzScreen ==", Play.Last(output));
		Assert.Contains("backButton: GO TO", Play.Last(output));
	}

	// Daily puzzles: generated for the day, written to the day file, read back; a solved day earns a sun.
	[Fact]
	public void DailyPuzzles()
	{
		var play = new Play();
		var first = play.Run(
			(Action)(() => { Play.Solve(SWCore.instance.puzzleManager.allPuzzles[0]); Play.Solve(SWCore.instance.puzzleManager.allPuzzles[1]); }),
			"click SOLVE", "click DAILY PUZZLES", "screen", "click TODAY", "screen", "wait 8", "screen");
		Assert.Contains("TODAY: ", first);
		var puzzles = Play.Last(first);
		Assert.Equal(2, puzzles.Split("buttonOverlay").Length - 1);
		Assert.Contains("(locked)\n(trinketKey, faded)\n(trinketKey, faded)\n", puzzles + "\n");
		var dayFiles = Directory.GetFiles(Path.Combine(play.dataPath, "days"), "*.data", SearchOption.AllDirectories);
		var dayFile = Assert.Single(dayFiles);
		var today = SWCore.instance.puzzleManager.collections.First(c => c.isDaily).packs.Last();
		var slugs = today.puzzles.Select(p => p.slug).ToList();
		Assert.All(slugs, s => Assert.Contains(s, File.ReadAllText(dayFile)));

		var second = play.Run("click SOLVE", "click DAILY PUZZLES", "click TODAY", "screen",
			(Action)(() => { foreach (var p in SWCore.instance.puzzleManager.collections.First(c => c.isDaily).packs.Last().puzzles) Play.Solve(p); }),
			"click backButton", "screen", "click backButton", "screen");
		Assert.Equal(slugs, SWCore.instance.puzzleManager.collections.First(c => c.isDaily).packs.Last().puzzles.Select(p => p.slug));
		Assert.Contains("(sun)\n1", second.Split("== ")[2]);
		Assert.Contains("DAILY PUZZLES\n(sun)\n1", Play.Last(second));
	}

	// My Puzzles: .txt packs in the save folder; puzzles without a solution are solved and written
	// back, and progress on them is saved.
	[Fact]
	public void MyPuzzles()
	{
		var play = new Play();
		CustomPuzzleCollection.PUZZLE_DIR_PATH = null;
		Directory.CreateDirectory(Path.Combine(play.dataPath, "mypuzzles"));
		File.WriteAllText(Path.Combine(play.dataPath, "mypuzzles", "Mine.txt"), "RED,SUN;\nGO,TO;TOO_GOT;3_12\n");
		var output = play.Run("click SOLVE", "screen", "click MY PUZZLES", "click MINE", "wait 3", "screen",
			(Action)(() => Play.Solve(SWCore.instance.puzzleManager.collections.Last().packs[0].puzzles[0])), "quit");
		Assert.Contains("MY PUZZLES", output);
		Assert.Contains("buttonOverlay: RED SUN\n(trinketKey, faded)", Play.Last(output));
		var written = File.ReadAllText(Path.Combine(play.dataPath, "mypuzzles", "Mine.txt"));
		Assert.Matches(@"RED,SUN;\w+_\w+;\d+_\d+", written);
		Assert.Contains("GO,TO;TOO_GOT;3_12", written);

		var restarted = play.Run("click SOLVE", "click MY PUZZLES", "click MINE", "screen");
		Assert.Contains("buttonOverlay: RED SUN\n(trinketKey)\n", Play.Last(restarted));
	}

	// Slide: keys and drags slide the board, letters enter, the tutorial follows, a word scores,
	// the board comes back.
	[Fact]
	public void SlideGame()
	{
		var play = new Play();
		SlideScreen slide = null;
		string word = null;
		int moves = 0;
		var output = play.Run("click SLIDE", "screen", "key LeftArrow", "screen", "key W", "drag 0 -200", "wait 6",
			(Action)(() => {
				slide = UnityEngine.Object.FindObjectsOfType<SlideScreen>().Single();
				Assert.Equal(3, slide.moveCount);
				Assert.True(slide.tutorialStep >= 1);
				Assert.Equal(6, slide.chips.Count);
				// The board is random: slide on until it holds a word.
				for (int i = 0; slide.bestSolution == null && i < 10; i++) {
					Engine.PressKey(i % 2 == 0 ? KeyCode.RightArrow : KeyCode.DownArrow);
					for (int f = 0; f < 120; f++) Engine.Frame();
				}
				moves = slide.moveCount;
				word = string.Concat(slide.bestSolution.Select(c => c.chip.letter));
				foreach (var c in slide.bestSolution) Engine.Click(c.chip.bg.gameObject);
			}),
			"click checkButton", "screen", "click backButton", "click SLIDE", "screen");
		Assert.True(WordList.CheckWord(word, 4));
		Assert.Equal(1, slide.wordCount);
		Assert.True(slide.score > 0);
		Assert.Contains("Click and drag to slide", output.Split("== ")[1]);
		Assert.DoesNotContain("Click and drag", output.Split("== ")[2]);
		var before = output.Split("== ")[3];
		var after = Play.Last(output);
		Assert.Contains("MOVE COUNT: " + moves, after);
		Assert.Equal(Letters(before), Letters(after));
	}

	static string Letters(string screen)
	{
		return string.Join(",", screen.Split('\n').Where(l => l.Contains("] bg: ")).Select(l => l.Substring(l.IndexOf("bg: "))).OrderBy(l => l));
	}

	// Slide game over: END GAME opens the popup with the score and best score; a new game restarts.
	[Fact]
	public void SlideGameOver()
	{
		var play = new Play();
		var output = play.Run("click SLIDE", "key LeftArrow", "key UpArrow", "click optionsButton", "click END GAME", "click END GAME?", "screen",
			"click newGameButton", "screen");
		var over = output.Split("== ")[1];
		Assert.Contains("-- SlideGameOverPopup --", over);
		Assert.Contains("BEST", over);
		Assert.Contains("MOVE COUNT: 0", Play.Last(output));
		Assert.DoesNotContain("SlideGameOverPopup", Play.Last(output));
	}

	// Slide options and help: tutorial toggle, instructions and back, close.
	[Fact]
	public void SlideOptionsAndHelp()
	{
		var play = new Play();
		var output = play.Run("click SLIDE", "click optionsButton", "click TUTORIAL IS ON", "screen", "click CLOSE",
			"click optionsButton", "click INSTRUCTIONS", "screen", "click backButton", "screen");
		var screens = output.Split("== ").Skip(1).ToArray();
		Assert.Contains("TUTORIAL IS OFF", screens[0]);
		Assert.False(SWCore.instance.slideUserData.isTutorialOn);
		Assert.StartsWith("SlideHelpScreen", screens[1]);
		Assert.StartsWith("SlideScreen", screens[2]);
		Assert.DoesNotContain("OptionsPopup", screens[2]);
	}

	// Options: sound, display mode, background, theme, reset data; each choice restored at the next start.
	[Fact]
	public void OptionsPopup()
	{
		var play = new Play();
		var output = play.Run("click OPTIONS", "click SOUND IS ON", "click BACKGROUND", "click THEME", "screen", "click CLOSE");
		Assert.Contains("SOUND IS OFF", output);
		Assert.Contains("BACKGROUND: / STOPPED", output);
		Assert.Contains("THEME: / NIGHT", output);
		Assert.True(AudioSystem.instance.isMuted);
		// A pitched sound waiting on its delay keeps its source from the next one.
		var waiting = AudioSystem.instance.PlaySound("EraseLetter", 1f, 0f, 0.9f, 1f);
		Assert.NotSame(waiting, AudioSystem.instance.PlaySound("EraseLetter", 1f, 0f, 0.9f, 1f));

		var restarted = play.Run("click OPTIONS", "screen", "click BACKGROUND", "click RESET DATA", "click RESET ALL DATA?", "click OPTIONS", "screen");
		Assert.Contains("SOUND IS OFF", restarted);
		Assert.Contains("BACKGROUND: / STOPPED", restarted);
		Assert.Equal("night", Theme.current.slug);
		Assert.False(SWCore.instance.bgQuad.gameObject.activeSelf);
		Assert.Contains("SOUND IS ON", Play.Last(restarted));
		Assert.Contains("BACKGROUND: / MOVING", Play.Last(restarted));
		Assert.False(File.Exists(Path.Combine(play.dataPath, "main_alt.data")));
	}

	// Credits: the link buttons open their URLs; the read-me screen and its back button.
	[Fact]
	public void CreditsAndReadMe()
	{
		var play = new Play();
		var output = play.Run("click CREDITS", "click obvariaButton", "click zenrodorButton", "click jalmenexButton",
			(Action)(() => ScreenManager.instance.ShowReadMe()), "wait 0.1", "screen", "click backButton", "screen");
		Assert.Equal(3, output.Split("[open url]").Length - 1);
		Assert.Contains("== ReadMeScreen ==", output);
		Assert.Contains("READ ME", output);
		Assert.StartsWith("== MainMenuScreen", Play.Last(output));
	}

	// Saving: main.data written soon after a change, main_alt.data kept as a backup and used when main is missing.
	[Fact]
	public void Saving()
	{
		var play = new Play();
		play.Run(Play.SolveTutorial.Concat(new[] { "wait 4" }).ToArray());
		Assert.Contains("WE,ON", play.Data("main.data"));
		play.Run("screen");
		Assert.Contains("WE,ON", play.Data("main_alt.data"));
		File.Delete(Path.Combine(play.dataPath, "main.data"));
		Assert.Contains("1 / 36", play.Run("click SOLVE", "screen"));
	}

	// Keys: Escape closes popups, else acts on the screen, else goes back; Space checks; M mutes.
	[Fact]
	public void Keys()
	{
		var play = new Play();
		var output = play.Run("click OPTIONS", "key Escape", "screen", "click SOLVE", "key Escape", "screen",
			"click SOLVE", "click BASICS", "click FIRST STEPS", "click WE ON", "click N", "click O", "click W", "key Space", "screen",
			"key Escape", "screen", "key M");
		var screens = output.Split("== ").Skip(1).ToArray();
		Assert.DoesNotContain("OptionsPopup", screens[0]);
		Assert.StartsWith("MainMenuScreen", screens[1]);
		Assert.Contains("bg: NOW", screens[2]);
		Assert.StartsWith("PuzzleSelectScreen", screens[3]);
		Assert.True(AudioSystem.instance.isMuted);
	}

	// Desktop display: each mode's resolution is restored when the mode changes.
	[Fact]
	public void DisplayMode()
	{
		var play = new Play();
		int fullWidth = 0;
		var output = play.Run("click OPTIONS", "click DISPLAY MODE", "screen",
			(Action)(() => fullWidth = UnityEngine.Screen.width), "click DISPLAY MODE", "screen");
		Assert.Contains("DISPLAY MODE: / FULL SCREEN", output);
		Assert.Equal(UnityEngine.Screen.currentResolution.width, fullWidth);
		Assert.False(UnityEngine.Screen.fullScreen);
		Assert.Equal(1280, UnityEngine.Screen.width);
		Assert.Contains("DISPLAY MODE: / WINDOWED", Play.Last(output));
	}
}
