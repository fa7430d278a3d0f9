/*
 * Records which of a day's three daily puzzles were solved, converting the flags to and from a
 * three-bit integer, and lazily builds a PuzzlePack of three placeholder puzzles titled by how far
 * the day lies before today.
 */
using System;
using UnityEngine;
using DG.Tweening;
using GameCenterExtension;

public class DayData {
  public int absDay = -1;
  public bool isToday;
  public bool didSolveA;
  public bool didSolveB;
  public bool didSolveC;
  public bool hasBeenLoaded;
  public PuzzleData puzzleA;
  public PuzzleData puzzleB;
  public PuzzleData puzzleC;
  public PuzzlePack pack;

  /// <summary>
  /// Bit 0 maps to A, bit 1 to B and bit 2 to C; for example bits 5 marks A and C solved, and
  /// ToBits turns those flags back into 5.
  /// </summary>
  public DayData(int absDay, int bits) {
    this.absDay = absDay;
    this.didSolveA = (bits & 1) > 0;
    this.didSolveB = (bits & 2) > 0;
    this.didSolveC = (bits & 4) > 0;
  }

  public int ToBits() {
    int bits = 0;
    bits |= (didSolveA ? 1 : 0) << 0;
    bits |= (didSolveB ? 1 : 0) << 1;
    bits |= (didSolveC ? 1 : 0) << 2;
    return bits;
  }

  public PuzzlePack GetPack() {
    // The pack is built once and cached, so isToday and the title only reflect the day on which it
    // was first built.
    if (pack != null) {
      return pack;
    }
    pack = new PuzzlePack();

    int todayAbsDay = SWCore.instance.dailyUserData.GetTodayAbsDay();
    DateTime day = DailyUserData.ZERO_DAY + new TimeSpan(absDay, 0, 0, 0);

    pack.dayData = this;
    string dateStr = day.ToString("MMM d").ToUpper();
    // Days one or two before today get relative titles; any other day, future ones included, shows
    // only the upper-cased date.
    if (absDay == todayAbsDay - 2) {
      pack.title = "2 days ago";
    } else if (absDay == todayAbsDay - 1) {
      pack.title = "YESTERDAY";
    } else if (absDay == todayAbsDay) {
      pack.title = "TODAY: " + dateStr;
      this.isToday = true;
    } else {
      pack.title = dateStr;
    }
    pack.puzzles.Add(new PuzzleData(didSolveA));
    pack.puzzles.Add(new PuzzleData(didSolveB));
    pack.puzzles.Add(new PuzzleData(didSolveC));
    foreach(var puzzle in pack.puzzles) {
      puzzle.pack = pack;
    }
    return pack;
  }
}
