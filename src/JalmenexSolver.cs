/*
 * Searches for sets of input bitfields that share no bits and together set every bit of maxBits,
 * using a binary trie of the inputs. Solve removes duplicates, builds the trie with one level per
 * bit from bit 0 upward, and calls SearchTrie. SearchTrie walks the trie depth-first with an
 * explicit stack, prunes branches that overlap bits already covered, and at each leaf either
 * records a full cover or recurses from the root for the next input. The stopwatch started in
 * Solve ends the whole search after MAX_TIME seconds, and curLeaf against numTrackableInputs
 * tracks progress through first choices.
 */
using UnityEngine;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class JalmenexSolver {
  /// <summary>
  /// Level d of the trie branches on bit d of the input: children[0] holds inputs with that bit
  /// clear and children[1] those with it set, so each input is a root-to-leaf path of numBits
  /// steps.
  /// </summary>
  public class InputsTrie
  {
    public Node root = new Node();

    public InputsTrie(List<long> inputs, int numBits) {
      int numNodes = 1;
      int numLeaves = 0;
      int numInputs = inputs.Count;
      for (int i = 0; i < numInputs; i++) {
        var curBitField = inputs[i];
        Node curNode = root;
        for (int bitOffset = 0; bitOffset < numBits; bitOffset++) {
          long mask = 1L << bitOffset;
          long bitAtPosition = curBitField & mask;
          int child = bitAtPosition == 0 ? 0 : 1;
          Node childNode = curNode.children[child];
          if (childNode == null) {
            numNodes++;
            childNode = new Node();
            childNode.depth = curNode.depth + 1;
            // A node's bitfield holds only the input's bits below the node's depth, so overlap
            // with covered bits can be tested on partial paths.
            childNode.bitfield = curNode.bitfield | bitAtPosition;
            childNode.childIndex = child;
            // Leaves sit at depth numBits; a repeated input reaches the existing leaf and adds
            // nothing, because nodes are only created when missing.
            if (bitOffset == numBits - 1) {
              numLeaves++;
              childNode.isLeaf = true;
              if (curBitField != childNode.bitfield) {
                UnityEngine.Debug.LogError("ERROR: Leaf node values in the Trie should always match the input");
              }
            }
            curNode.children[child] = childNode;
            childNode.parent = curNode;
          }
          curNode = childNode;
        }
      }
    }
    
    public void SetAllSearchFlags(bool setSearched) {
      Queue<Node> queue = new Queue<Node>();
      queue.Enqueue(root);
      while (queue.Count != 0) {
        var curNode = queue.Dequeue();
        if (curNode == null) {
          continue;
        }
        curNode.searched = setSearched;
        for (int i = 0; i < 2; i++) {
          queue.Enqueue(curNode.children[i]);
        }
      }
    }

    /// <summary>
    /// Counts inputs with bit 0 set, the only leaves the top-level search can take as a first
    /// choice, giving the total for the curLeaf progress count.
    /// </summary>
    public int CountRightLeaves() {
      int numLeaves = 0;
      Queue<Node> queue = new Queue<Node>();
      queue.Enqueue(root.children[1]);
      
      while (queue.Count != 0) {
        var curNode = queue.Dequeue();
        if (curNode == null) {
          continue;
        }
        if (curNode.isLeaf) {
          numLeaves++;
          continue;
        }
        for (int i = 0; i < 2; i++) {
          queue.Enqueue(curNode.children[i]);
        }
      }
      return numLeaves;
    }

    /// <summary>
    /// Writes the trie breadth-first with a newline at each depth change; inner nodes print 0 or 1
    /// for present children and - for missing ones, leaves print their bitfield in binary.
    /// </summary>
    public new string ToString() {
      StringBuilder retString = new StringBuilder();
      Queue<Node> queue = new Queue<Node>();
      queue.Enqueue(root);
      int curCount = 0;
      
      while (queue.Count != 0) {
        var curNode = queue.Dequeue();
        if (curNode == null) {
          continue;
        }
        if (curNode.depth != curCount) {
          retString.Append("\n");
          curCount = curNode.depth;
        }
        if (curNode.isLeaf) {
          retString.Append(Convert.ToString(curNode.bitfield, 2) + " ");
          continue;
        }
        retString.Append(curNode.children[0] == null ? "- " : "0 ");
        retString.Append(curNode.children[1] == null ? "- " : "1 ");
        for (int i = 0; i < 2; i++) {
          queue.Enqueue(curNode.children[i]);
        }
      }
      return retString.ToString();
    }

    public class Node
    {
      // The depth of the Node in the tree
      public int depth;
      // If the node is the end of a valid solution
      public bool isLeaf;
      public bool searched;
      // Bit that represents the solution. This should be identical to the input at the leaf nodes.
      public long bitfield;
      // Index depends on on current bitfield value
      // If 0: maps to bit 0 and if 1: maps to bit 1 in the bitfield
      public Node[] children = new Node[2];
      public Node parent;
      public int childIndex;
    }
  }

  public double startTime;
  public int numTrackableInputs;
  public int curLeaf;
  /// <summary>
  /// Seconds; compared against the stopwatch's milliseconds at each leaf.
  /// </summary>
  public float MAX_TIME = 15f;
  public bool shouldExitOnFirstSolution = true;

  static System.Object timeLock = new System.Object();
  public System.Diagnostics.Stopwatch timer;

  public JalmenexSolver() {
  }

  public List<List<long>> Solve(long maxBits, List<long> inputs) {
    // Remove duplicates
    inputs = inputs.Distinct().ToList();

    // numBits is the binary length of maxBits, e.g. maxBits 7 gives 3 trie levels and 128 gives 8.
    int numBits = Convert.ToString(maxBits, 2).Length;
    InputsTrie trie = new InputsTrie(inputs, numBits);

    // Nodes walked in solution
    Stack<InputsTrie.Node> curSolutionNodes = new Stack<InputsTrie.Node>();    
    // List of solutions: each solution contains a list of bitfields
    List<List<long>> solutions = new List<List<long>>();

    long curBoardState = 0;
    numTrackableInputs = trie.CountRightLeaves();
    curLeaf = 0;

    // The search runs only when the inputs include one with bit 0 clear and one with bit 0 set;
    // otherwise the empty list is returned.
    if (trie.root.children[0] == null || trie.root.children[1] == null) {
      return solutions;
    }

    timer = System.Diagnostics.Stopwatch.StartNew();
    // Passing true for skipFirstChild0 makes the top-level walk skip the root's 0-child, so every
    // first choice is an input with bit 0 set.
    SearchTrie(trie.root, true, curBoardState, maxBits, maxBits, ref curSolutionNodes, ref solutions, shouldExitOnFirstSolution);
    timer.Stop();

    return solutions;
  }

  /// <summary>
  /// Returns true to make every caller stop, on timeout or on the first solution when
  /// exitOnFirstSolution is set; boardState is a per-call copy while curSolutionNodes is shared, so
  /// each leaf pushes on entry and pops before the walk moves on.
  /// </summary>
  public bool SearchTrie(InputsTrie.Node root, bool skipFirstChild0, long boardState, long maxBits, long branchMask, ref Stack<InputsTrie.Node> curSolutionNodes, ref List<List<long>> solutions, bool exitOnFirstSolution) {
    // skipFirstChild0 is cleared after its single use at the root, so this copy remembers whether
    // this is the top-level call for the curLeaf count.
    var tmpSkipFirstChild0 = skipFirstChild0;
    // Until the walk reaches a node whose depth matches a set bit of branchMask, only 0-children
    // are pushed; once set, this flag stays set for the rest of this call.
    bool branchMaskPassedInvalidNode = false;

    var stack = new Stack<InputsTrie.Node>();
    stack.Push(root);

    while (stack.Count != 0) {
      var curNode = stack.Pop();
      // A partial path that reuses a covered bit is dropped, which also cuts off every leaf below
      // it.
      if ((curNode.bitfield & boardState) != 0) {
        continue;
      }
      if (curNode.isLeaf) {
        // Time is checked only at leaves; returning true unwinds every level of recursion.
        long ms = timer.ElapsedMilliseconds;
        if (ms > Mathf.FloorToInt(MAX_TIME * 1000)) {
          return true;
        }

        boardState |= curNode.bitfield;
        curSolutionNodes.Push(curNode);
        // Only leaves taken as a first choice are counted, matching CountRightLeaves.
        if (tmpSkipFirstChild0) {
          curLeaf++;
        }

        // Found solution
        if ((boardState & maxBits) == maxBits)  {
          var curSolution = new List<long>();
          // The stack enumerates newest first, so a solution lists its bitfields in reverse order
          // of choice.
          foreach (var node in curSolutionNodes) {
            curSolution.Add(node.bitfield);
          }

          solutions.Add(curSolution);

          if(exitOnFirstSolution)
          {
            return true;
          }
        }
        else {
          // The next input is searched from the root with this leaf's bits as the branch mask,
          // while boardState already carries them for pruning.
          bool exitSearch = SearchTrie(root, false, boardState, maxBits, curNode.bitfield, ref curSolutionNodes, ref solutions, exitOnFirstSolution);
          if (exitSearch) {
            return true;
          }
        }

        curSolutionNodes.Pop();
        // XOR removes exactly this leaf's bits, because the overlap check guaranteed none of them
        // were set before.
        boardState ^= curNode.bitfield;
      }

      // Children of a node at depth d branch on bit d, so this tests branchMask at the bit the
      // children decide.
      long curBitMask = branchMask & (1L << curNode.depth);
      for (int i = 0; i < 2; i++) {
        if (i == 0 && skipFirstChild0) {
          skipFirstChild0 = false;
          continue;
        }
        if (curBitMask != 0 && !branchMaskPassedInvalidNode && i == 1) {
          branchMaskPassedInvalidNode = true;
        }
        var childNode = curNode.children[i];
        if (childNode == null) {
          continue;
        }
        // The 1-child is pushed after the 0-child, so it is popped and explored first.
        if (i == 0 || branchMaskPassedInvalidNode) {
          stack.Push(childNode);
        }
      }
    }

    return false;
  }

  /// <summary>
  /// Builds 100 inputs from RXRandom.Range and solves them against maxBits 128, discarding the
  /// result.
  /// </summary>
  public void TestJalmenexSolver() {
    long maxBitfield = 128;
    int numBits = Convert.ToString(maxBitfield, 2).Length;
    var bitArr = new List<long>();
    for (int i = 0; i < 100; i++) {
      bitArr.Add((long) RXRandom.Range(1f, maxBitfield + 1));
    }

    Solve(maxBitfield, bitArr);
  }

  /// <summary>
  /// With maxBits 7 and these six inputs, the walk first takes 011, then from the root finds 100,
  /// and stops with the single solution [100, 011] because shouldExitOnFirstSolution defaults to
  /// true.
  /// </summary>
  public void TestJalmenex3bitSolver() {
    long maxBitfield = (long) Math.Pow(2, 3) - 1;
    var bitArr = new List<long>();
    bitArr.Add(Convert.ToInt64("001", 2));
    bitArr.Add(Convert.ToInt64("010", 2));
    bitArr.Add(Convert.ToInt64("011", 2));
    bitArr.Add(Convert.ToInt64("100", 2));
    bitArr.Add(Convert.ToInt64("101", 2));
    bitArr.Add(Convert.ToInt64("110", 2));
    Solve(maxBitfield, bitArr);
  }
}
