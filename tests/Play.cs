// Test helper: plays typed commands through the start, as a user would, with a fresh save folder.
// A step may also be an action, run in the live game between two commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Play
{
	public readonly string dataPath = Path.Combine(Path.GetTempPath(), "sw-test-" + Guid.NewGuid().ToString("N"));

	public Play()
	{
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("SW_DATA_PATH", dataPath);
	}

	/// <summary>Runs the game on these steps and returns what it printed.</summary>
	public string Run(params object[] steps)
	{
		var output = new StringWriter();
		Program.Run(new Script(steps), output);
		return output.ToString();
	}

	public string Data(string file) { return File.ReadAllText(Path.Combine(dataPath, file)); }

	/// <summary>The screen printed last.</summary>
	public static string Last(string output) { return output.Substring(output.LastIndexOf("== ")); }

	/// <summary>The tutorial puzzle, solved as its tutorial asks: NOW, then ONE.</summary>
	public static readonly string[] SolveTutorial = {
		"click SOLVE", "click BASICS", "click FIRST STEPS", "click WE ON",
		"click N", "click O", "click W", "click checkButton", "click O", "click N", "click E", "click checkButton",
	};

	/// <summary>Places a puzzle's own solution words, as the puzzle screen does.</summary>
	public static void Solve(PuzzleData puzzle)
	{
		foreach (var w in puzzle.sourceSolution.words) puzzle.AddWordToSolution(w.word, w.bits);
	}

	public static PuzzleCollection Collection(int index) { return SWCore.instance.puzzleManager.collections.First(c => c.dataPath.EndsWith("0" + index)); }

	class Script : TextReader
	{
		readonly Queue<object> steps;
		public Script(object[] steps) { this.steps = new Queue<object>(steps); }

		public override string ReadLine()
		{
			while (steps.Count > 0) {
				var step = steps.Dequeue();
				if (step is Action action) action(); else return (string)step;
			}
			return null;
		}
	}
}
