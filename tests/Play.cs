// Test helper: plays typed commands through the start, as a user would, with a fresh save folder.
using System;
using System.IO;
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

	/// <summary>Runs the game on these command lines and returns what it printed.</summary>
	public string Run(params string[] commands)
	{
		var output = new StringWriter();
		Program.Run(new StringReader(string.Join("\n", commands)), output);
		return output.ToString();
	}

	public string Data(string file) { return File.ReadAllText(Path.Combine(dataPath, file)); }
}
