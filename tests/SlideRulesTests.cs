// The slide game's rules: word scoring, quad stripping and chains, the board saved and restored.
using System.Linq;
using StandIn;
using Xunit;
using Object = UnityEngine.Object;

public class SlideRulesTests
{
	static string Quad(int sides) { return ((char)(208 + sides)).ToString(); } // sides: 1 up, 2 right, 4 down, 8 left

	static string Board(SlideScreen slide) { return string.Concat(slide.cells.Select(c => c.chip == null ? "~" : c.chip.letter)); }

	static void Spell(SlideScreen slide, params (int col, int row, string letter)[] letters)
	{
		var chips = letters.Select(l => slide.CreateLetterChip(l.col, l.row, l.letter)).ToList();
		foreach (var chip in chips) chip.OnClick();
		slide.OnCheckClick();
	}

	[Fact] // A word strips the facing sides of quads beside it (not diagonal); a bare quad pops (+1, +2, ... along the chain) and strips its neighbours in turn; words score 1 + (n-2) per letter past 3, +10 with the bonus word; the board comes back after a restart.
	public void SlideWordsStripQuadsInChainsAndBoardIsRestored()
	{
		var play = new Play();
		play.Run("click SLIDE");
		var slide = Object.FindObjectsOfType<SlideScreen>().Single();
		foreach (var chip in slide.chips) {
			chip.cell.chip = null;
			Object.Destroy(chip.gameObject);
		}
		slide.chips.Clear();
		slide.isTutorialOn = false;
		slide.tutorialPaneInTransition = false;
		slide.bonusWord = "DOG";

		var q1 = slide.CreateLetterChip(0, 1, Quad(4));       // faces C below
		var q2 = slide.CreateLetterChip(1, 1, Quad(4 | 8));   // faces A below, q1 on its left
		var q3 = slide.CreateLetterChip(1, 2, Quad(1 | 4));   // q2 below
		var q4 = slide.CreateLetterChip(3, 1, Quad(15));      // faces S below, q6 on its left
		var q5 = slide.CreateLetterChip(0, 2, Quad(15));      // q1 below, q2 diagonal
		var q6 = slide.CreateLetterChip(2, 1, Quad(4));       // faces T below
		var (shown, scored) = (slide.showScore, slide.score);
		Spell(slide, (0, 0, "C"), (1, 0, "A"), (2, 0, "T"), (3, 0, "S"));
		Assert.Equal(1, slide.wordCount);
		Assert.DoesNotContain(q1, slide.chips);
		Assert.DoesNotContain(q2, slide.chips);
		Assert.DoesNotContain(q6, slide.chips);
		Assert.Equal(new[] { 1, 1 | 2, 1 | 2 | 8 }, new[] { q3.triBits, q4.triBits, q5.triBits });
		Assert.Equal("~~~~" + "~~~" + Quad(3) + Quad(11) + Quad(1) + "~~" + "~~~~", Board(slide));
		for (int i = 0; i < 150; i++) Engine.Frame(); // the pop labels reach the score
		Assert.Equal(shown + 1 + 2 + 3, slide.showScore);
		Assert.Equal(scored + 3 + 1 + 2 + 3, slide.score); // CATS and the pops, as saved

		// Five letters score 1 + 2 + 3, and containing the bonus word adds 10 (no quad pops here).
		slide.bonusWord = "RAT";
		int score = slide.score;
		Spell(slide, (2, 1, "C"), (2, 2, "R"), (2, 3, "A"), (3, 3, "T"), (3, 2, "E"));
		Assert.Equal(score + 6 + 10, slide.score);
		Assert.Equal(1, slide.numBonusFound);
		Assert.Equal(new[] { 1, 2, 11 }, new[] { q3.triBits, q4.triBits, q5.triBits }); // E above q4

		var saved = (Board(slide), slide.score, slide.wordCount, slide.moveCount, slide.numBonusFound);
		SWCore.instance.dataManager.SaveDataNow();
		play.Run("click SLIDE");
		var restored = Object.FindObjectsOfType<SlideScreen>().Single();
		Assert.NotSame(slide, restored);
		Assert.Equal(saved, (Board(restored), restored.score, restored.wordCount, restored.moveCount, restored.numBonusFound));
		Assert.Equal(new[] { 2, 11, 1 }, restored.chips.OrderBy(c => c.cell.row * 4 + c.cell.col).Select(c => c.chipType == SlideChipType.Pip ? c.triBits : -1));
	}
}
