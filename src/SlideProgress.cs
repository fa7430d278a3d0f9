using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Counts the slide game's moves and words and says when a quad enters. The rule: every
/// MOVES_PER_QUAD-th move (the 5th, 10th, 15th, ...) brings a full quad instead of the next
/// letter. moveIndex is the index of the last move made, -1 before the first, so the saved
/// moveIndex alone brings the count back; words don't change it.
/// </summary>
public class SlideProgress : MonoBehaviour
{
	const int MOVES_PER_QUAD = 5;

	/// <summary>
	/// One shape per move of a cycle; the first shapes, as many as the moves left until the next
	/// quad (the move that brings it included), are lit.
	/// </summary>
	public Image[] shapes = new Image[] { };

	[NonSerialized]
	public int moveIndex = -1;

	[NonSerialized]
	public int wordCount = 0;

	/// <summary>
	/// The save version SlideScreen hands on; the rule is the same for every version.
	/// </summary>
	[NonSerialized]
	public int version = 1;

	public void AddMove()
	{
		moveIndex++;
		UpdateShapes();
	}

	public void AddWord()
	{
		wordCount++;
	}

	/// <summary>
	/// True when the move about to be made, index moveIndex + 1, is a quad move. With -1 that is
	/// move 0, so the first quad comes on move index 4, the 5th move.
	/// </summary>
	public bool IsNextMoveQuad()
	{
		return (moveIndex + 2) % MOVES_PER_QUAD == 0;
	}

	public void UpdateShapes()
	{
		// From 1, when the next move brings the quad, up to MOVES_PER_QUAD right after one came.
		int movesLeft = MOVES_PER_QUAD - (moveIndex + 1) % MOVES_PER_QUAD;

		for (int i = 0; i < shapes.Length; i++)
		{
			shapes[i].color = i < movesLeft ? Theme.current.topWordColor : Theme.current.textColorWeak;
		}
	}
}
