// The word lists, the exact-cover solvers and the callers' helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class WordRulesTests
{
	/// <summary>Solutions as sorted masks, in a fixed order, to compare sets of covers.</summary>
	static string[] Covers(List<List<long>> solutions)
	{
		return solutions.Select(s => string.Join("+", s.OrderBy(b => b))).OrderBy(s => s, StringComparer.Ordinal).ToArray();
	}

	[Fact] // WordList: list i holds the words ranked below wordListSizes[i] in WordFreq100K; list 4 holds the whole word list.
	public void WordListCutsOffByFrequency()
	{
		WordList.Init(false);
		// Ranks are line numbers in WordFreq100K: THE 2, THEORY 2000, PAD 5002, ROOSTED 60003.
		Assert.True(WordList.CheckWord("THE", 0, out int freq));
		Assert.Equal(2, freq);
		Assert.Equal((false, true), (WordList.CheckWord("THEORY", 0), WordList.CheckWord("THEORY", 1)));
		Assert.Equal((false, true), (WordList.CheckWord("PAD", 1), WordList.CheckWord("PAD", 2)));
		Assert.Equal((false, true), (WordList.CheckWord("ROOSTED", 2), WordList.CheckWord("ROOSTED", 3)));
		// In the word list but not ranked: only in the full list, at rank freqListSize.
		Assert.False(WordList.CheckWord("AALII", 3));
		Assert.True(WordList.CheckWord("AALII", 4, out freq));
		Assert.Equal(WordList.freqListSize, freq);
		Assert.False(WordList.CheckWord("TAC", 4) || WordList.CheckWord("the", 4));
		// Words over 8 letters are kept outside the trie with their rank.
		Assert.Equal(101, WordList.GetFrequency("SOMETHING"));
		// A prefix grows only when some word under it is within the cut-off.
		Assert.Equal((true, false), (WordList.wordTrie.PrefixHasChildren("ZYZ", 4), WordList.wordTrie.PrefixHasChildren("ZYZ", 0)));

		var list0 = WordList.GetWordsInList(0);
		Assert.Contains("THE", list0);
		Assert.Contains("SOMETHING", list0);
		Assert.DoesNotContain("THEORY", list0);
		Assert.DoesNotContain("SUBTITLES", list0); // rank 2029
	}

	[Fact] // KnuthSolver finds every exact cover of the cells by the input rows, as bit masks, and none when there is none.
	public void KnuthSolverFindsExactCovers()
	{
		List<bool> Row(params int[] cells) { return Enumerable.Range(0, 4).Select(cells.Contains).ToList(); }
		var rows = new List<List<bool>> { Row(0, 1), Row(2, 3), Row(0, 2), Row(1, 3), Row(0, 1, 2), Row(3) };
		Assert.Equal(new[] { "3+12", "5+10", "7+8" }, Covers(new KnuthSolver().Solve(4, rows)));
		Assert.Empty(new KnuthSolver().Solve(3, new List<List<bool>> { Row(0, 1), Row(1, 2) }));
		// The 4x4 board has 36 domino tilings.
		var dominoes = new List<List<bool>>();
		for (int cell = 0; cell < 16; cell++) {
			if (cell % 4 < 3) dominoes.Add(Enumerable.Range(0, 16).Select(i => i == cell || i == cell + 1).ToList());
			if (cell < 12) dominoes.Add(Enumerable.Range(0, 16).Select(i => i == cell || i == cell + 4).ToList());
		}
		Assert.Equal(36, new KnuthSolver().Solve(16, dominoes).Count);
	}

	[Fact] // Callers' helpers: JalmenexSolver.Solve, FormatNumber, FormatTime, Commafy, GetNameForInt, RestrictCurveTime.
	public async Task CallersHelpers()
	{
		// Over three cells, masks 1..6 (6 twice) cover 7 as 1+6, 2+5, 3+4 and 1+2+4, each once.
		var masks = new List<long> { 1, 2, 3, 4, 5, 6, 6 };
		var all = new JalmenexSolver { shouldExitOnFirstSolution = false }.Solve(7, masks);
		Assert.Equal(new[] { "1+2+4", "1+6", "2+5", "3+4" }, Covers(all));
		var first = new JalmenexSolver().Solve(7, masks).Single();
		Assert.Equal(7, first.Aggregate(0L, (acc, m) => acc | m));
		Assert.Equal(7, first.Sum());
		Assert.Empty(new JalmenexSolver { shouldExitOnFirstSolution = false }.Solve(7, new List<long> { 3, 5, 6 }));

		var culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		try {
			Assert.Equal("999", CommonUtils.FormatNumber(999));
			Assert.Equal("1.0K", CommonUtils.FormatNumber(1000));
			Assert.Equal("999.9K", CommonUtils.FormatNumber(999999)); // floored, never rounded up
			Assert.Equal("1234.5K", CommonUtils.FormatNumber(1234567, 6));
			Assert.Equal("2M", CommonUtils.FormatNumber(2400000, 3, false));
		} finally {
			CultureInfo.CurrentCulture = culture;
		}

		string Time(long seconds, bool sub = true) { return CommonUtils.FormatTime(seconds * TimeSpan.TicksPerSecond, sub); }
		Assert.Equal(new[] { "0s", "45s", "60s", "1m 30s", "1m", "27h 46m", "2d 7h", "61d 0h" },
			new[] { Time(-5), Time(45), Time(60), Time(90), Time(90, false), Time(100000), Time(200000), Time(61 * 86400) });
		Assert.Equal("60m 0s", Time(3600)); // the checks are strict: exactly an hour is still minutes

		Assert.Equal(new[] { "123", "1,234", "123,456", "1,234,567" }, new[] { "123", "1234", "123456", "1234567" }.Select(CommonUtils.Commafy));
		Assert.Equal(new[] { "zero", "seven", "twenty", "unknown", "unknown" }, new[] { 0, 7, 20, 21, -1 }.Select(CommonUtils.GetNameForInt));

		// The curve's first and last keys are pinned to times 0 and 1; a curve with fewer keys gets them added.
		var empty = new AnimationCurve();
		await Task.Run(() => CommonUtils.RestrictCurveTimeAndValue(empty, 2, 3)).WaitAsync(TimeSpan.FromSeconds(5));
		Assert.Equal(new[] { (0f, 2f), (1f, 3f) }, empty.keys.Select(k => (k.time, k.value)));
		var one = new AnimationCurve();
		one.AddKey(0.5f, 7);
		await Task.Run(() => CommonUtils.RestrictCurveTime(one)).WaitAsync(TimeSpan.FromSeconds(5));
		Assert.Equal(new[] { (0f, 7f), (1f, 0f) }, one.keys.Select(k => (k.time, k.value)));
	}
}
