using Xunit;

public class BootTest
{
	[Fact]
	public void BootShowsMainMenu()
	{
		var play = new Play();
		var screen = play.Run("screen");
		Assert.Contains("== MainMenuScreen ==", screen);
		Assert.Contains("solveButton: SOLVE", screen);
	}
}
