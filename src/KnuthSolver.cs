/*
 * Finds exact covers with Knuth's dancing links. Solve hangs each boolean input row as a circular
 * ring of DLNodes under one column header per cell, then DLSearch repeatedly covers the column
 * with the fewest rows, tries each of its rows, and uncovers everything in reverse on the way
 * back. Each cover found is returned as one bitmask per chosen row, with bit i set for column i.
 * The search stops after PuzzleGenerator.maxSolutionsToFind covers or once MAX_TIME seconds pass,
 * both signalled through exitNow.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

public class KnuthSolver {
  public double startTime;
  public int numTrackableInputs;
  public int curLeaf;
  public float MAX_TIME = 15f;
  public bool shouldExitOnFirstSolution = true;
  public System.Diagnostics.Stopwatch timer;
  public bool exitNow = false;
  static System.Object timeLock = new System.Object();

  public KnuthSolver() {
  }

  public List<List<long>> Solve(int cellCount, List<List<bool>> inputs) {
    // The header ring is built left to right, so column i sits i+1 steps to the right of head and
    // dlnodeList[i] finds it directly.
    DLNode head = new DLNode(true, -1);
    head.right = head;
    head.left = head;
    DLNode curColHeader = head;
    List<DLNode> dlnodeList = new List<DLNode>();

    for (int i = 0; i < cellCount; i++) {
      DLNode newNode = new DLNode(true, i);
      dlnodeList.Add(newNode);
      curColHeader.right = newNode;
      newNode.left = curColHeader;
      curColHeader = newNode;
    }
    curColHeader.right = head;
    head.left = curColHeader;

    // A row with no true entry adds no nodes and can never be chosen.
    foreach (var input in inputs) {
      DLNode firstNodeInRow = null;
      DLNode prevNode = null;
      for (int i = 0; i < input.Count; i++) {
        bool bit = input[i];
        if (bit) {
          DLNode curNode = new DLNode(false, i);
          DLNode curColHeaderNode = dlnodeList[i];
          curNode.colHeader = curColHeaderNode;

          // Each new node is appended at the bottom of its column's vertical ring, just above the
          // header.
          if (curNode.colHeader.colSize == 0) {
            curNode.up = curColHeaderNode;
            curNode.down = curColHeaderNode;
            curColHeaderNode.down = curNode;
            curColHeaderNode.up = curNode;
          }
          else {
            DLNode prevAboveNode = curColHeaderNode.up;
            curNode.up = prevAboveNode;
            prevAboveNode.down = curNode;
            curColHeaderNode.up = curNode;
            curNode.down = curColHeaderNode;
          }
          curNode.colHeader.colSize++;

          // The first true cell starts a one-node horizontal ring; later cells are inserted just
          // before it, keeping the ring in column order.
          if (firstNodeInRow == null) {
            firstNodeInRow = curNode;
            prevNode = curNode;
            curNode.left = curNode;
            curNode.right = curNode;
          }
          else {
            prevNode.right = curNode;
            curNode.left = prevNode;
            curNode.right = firstNodeInRow;
            firstNodeInRow.left = curNode;
            prevNode = curNode;
          }
        }
      }
    }

    var solutions = new List<List<long>>();
    var solnRows = new List<DLNode>();
    // A flag left set by an earlier Solve would otherwise stop every row loop at once.
    exitNow = false;
    timer = System.Diagnostics.Stopwatch.StartNew();
    DLSearch(head, 0, ref solnRows, ref solutions);
		timer.Stop();

    return solutions;
  }

  void DLSearch(DLNode head, int k, ref List<DLNode> solnRows, ref List<List<long>> solutions) {
    // An empty header ring means every column is covered; only the first k entries of solnRows
    // form this cover, since later slots may hold rows left over from deeper earlier branches, and
    // with k of 0 nothing is recorded.
    if (head.right == head) {
      // k is the count of the current solutions
      if (k > 0) {
        List<long> solutionBits = new List<long>();
        for (int i = 0; i < k; i++) {
          DLNode row = solnRows[i];
          long bits = 0;
          DLNode colNode = row;
          do {
            var curColName = colNode.colHeader.colName;
            // A row in columns 0 and 2 becomes 5.
            bits |= 1L << curColName;
            colNode = colNode.right;
          } while (colNode != row);
          solutionBits.Add(bits);
        }
        solutions.Add(solutionBits);
        if (solutions.Count >= PuzzleGenerator.maxSolutionsToFind) {
          exitNow = true;
        }
      }
    }
    else {
      // Time is checked only while columns remain, before choosing the next column.
      if (timer.ElapsedMilliseconds >= Mathf.FloorToInt(MAX_TIME * 1000)) {
        exitNow = true;
        return;
      }

      // Pick the column with the fewest rows remaining.
      DLNode c = head.right;
      int min = head.right.colHeader.colSize;
      for (DLNode r = c.right; r != head; r = r.right) {
        DLNode colHeaderNode = r.colHeader;
        if (colHeaderNode.colSize < min) {
          min = r.colHeader.colSize;
          c = r;
        }
      }
      CoverColumn(c);

      // exitNow also ends this loop in each caller as it resumes, after it has restored the
      // columns it covered, so the links are intact when Solve returns.
      for (DLNode r = c.down; (r != c) && !exitNow; r = r.down) {
        // Slot k is overwritten when it already exists, so solnRows is reused across depths.
        if (k < solnRows.Count) {
          solnRows[k] = r;
        }
        else {
          solnRows.Add(r);
        }

        for (DLNode j = r.right; j != r; j = j.right) {
          CoverColumn(j.colHeader);
        }

        DLSearch(head, k + 1, ref solnRows, ref solutions);
        c = r.colHeader;
        // Columns are uncovered walking left, the reverse of the rightward covering, so every link
        // is restored exactly.
        for (DLNode j = r.left; j != r; j = j.left) {
          UncoverColumn(j.colHeader);
        }
      }
      UncoverColumn(c);
    }
  }

  /// <summary>
  /// Unlinks the header from the header ring, then removes every other node of each row in this
  /// column from its own column and lowers that column's size; the removed nodes keep their own
  /// links so UncoverColumn can reinsert them.
  /// </summary>
  void CoverColumn(DLNode c) {
    c.right.left = c.left;
    c.left.right = c.right;
    for (DLNode row = c.down; row != c; row = row.down) {
      for (DLNode rightNode = row.right; rightNode != row; rightNode = rightNode.right) {
        rightNode.down.up = rightNode.up;
        rightNode.up.down = rightNode.down;
        rightNode.colHeader.colSize--;
      }
    }
  }

  /// <summary>
  /// Mirrors CoverColumn in reverse, bottom row first and right to left, which relinks nodes in the
  /// exact reverse order of their removal.
  /// </summary>
  void UncoverColumn(DLNode c) {
    for (DLNode row = c.up; row != c; row = row.up) {
      for (DLNode leftNode = row.left; leftNode != row; leftNode = leftNode.left) {
        leftNode.colHeader.colSize++;
        leftNode.down.up = leftNode;
        leftNode.up.down = leftNode;
      }
    }
    c.right.left = c;
    c.left.right = c;
  }

  /// <summary>
  /// Sets bit i for each true entry, e.g. [true, false, true] gives 5.
  /// </summary>
  long ConvertBoolListToLong(List<bool> boolList) {
    long retVal = 0;
    for (int i = 0; i < boolList.Count; i++) {
      if (boolList[i]) {
        retVal |= 1L << i;
      }
    }
    return retVal;
  }

}

/// <summary>
/// A header node is its own colHeader and counts its live rows in colSize; other nodes point to
/// their column's header and carry its index as colName.
/// </summary>
public class DLNode {
  public DLNode right;
  public DLNode left;
  public DLNode up;
  public DLNode down;
  public DLNode colHeader;
  public int colName = -1;
  bool isHeaderNode;
  public int colSize;

  public DLNode(bool isHeaderNode, int colName) {
    this.right = this;
    this.left = this;
    this.up = this;
    this.down = this;
    this.colHeader = this;
    this.colSize = 0;
    this.colName = colName;
    this.isHeaderNode = isHeaderNode;
  }
}
