using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;


/// <summary>
/// Draws a small grid of the puzzle with its solved word chunks laid over it.
/// </summary>
[AddComponentMenu("Sidewords/PuzThumb", 10)]
public class PuzThumb : MonoBehaviour
{
	public TMPro.TextMeshProUGUI letterPrefab;
	public Image boxPrefab;

	private PuzzleData _puzzle;

	private float drawWidth;
	private float drawHeight;

	[NonSerialized]
	public float realWidth;
	[NonSerialized]
	public float realHeight;

	[NonSerialized] private List<Image> boxes = new List<Image>();

	public PuzzleData puzzle
	{
		get
		{
			return _puzzle;
		}

		set
		{
			// Assigning the same puzzle again skips the rebuild.
			if (value != _puzzle)
			{
				_puzzle = value;
				UpdatePuzzle();
			}
		}
	}
	
	void RemoveAllChildren()
	{
		foreach (Image box in boxes)
		{
			Object.Destroy(box.gameObject);
		}

		boxes.Clear();
	}

	void UpdatePuzzle()
	{

		RemoveAllChildren();


		RectTransform rt = transform as RectTransform;
		float gap = 2;


		// we detemine the max cols/rows of all the puzzles in this collection
		// to determine the position/scale of each one


		// we dont let cols or rows be greater than 8 for the purpose of drawing the thumb,
		// if there are multiple words on a side that add up - so that the thumbnail doesn't get kinda tiny
		int maxCols = _puzzle.pack.puzzles.Max(p => (p.cols > 8 || p.rows > 8 || p.cols + p.rows > 15) ? 1 : p.cols);
		int maxRows = _puzzle.pack.puzzles.Max(p => (p.cols > 8 || p.rows > 8 || p.cols + p.rows > 15) ? 1 : p.rows);

		float w = rt.rect.width;
		float h = rt.rect.height;

		// Subtract the gaps before dividing, e.g. width 100 with 5 cols: (100 - 8) / 5 = 18.4 per
		// box.
		w -= (maxCols - 1) * gap;
		h -= (maxRows - 1) * gap;

		float boxWidth = w / maxCols;
		float boxHeight = h / maxRows;

		// Square boxes use the smaller side, so the grid fits both ways.
		float minBoxSize = Mathf.Min(boxWidth, boxHeight);

		int cols = _puzzle.cols;
		int rows = _puzzle.rows;

		realWidth = (cols * minBoxSize) + (gap * (cols - 1));
		realHeight = (rows * minBoxSize) + (gap * (rows - 1));
		
		// offset for the position of the first box
		float ogPosX = -realWidth / 2 + (minBoxSize / 2);
		float ogPosY = -realHeight / 2 + (minBoxSize / 2);

		// Without a solution set no chunks are drawn, only the empty grid.
		PuzzleChunk[] chunks = new PuzzleChunk[0];

		if (puzzle.solutionSet != null)
		{
			PuzzleSolution solution = puzzle.solutionSet.currentSolution;

			// A solved solution takes priority over the in-progress one.
			if (puzzle.solutionSet.solvedSolution != null)
				solution = puzzle.solutionSet.solvedSolution;

			chunks = PuzzleChunk.GetChunks(puzzle, solution.words.ToArray());
		}


		// make boxes
		for (int row = 0;row < rows;row++)
		{
			for (int col = 0;col < cols;col++)
			{
				Image boxImg = Instantiate(boxPrefab);

				boxImg.transform.SetParent(transform);
				boxImg.gameObject.SetActive(true);
				boxImg.transform.localPosition = new Vector3(ogPosX + col * (minBoxSize + gap), ogPosY + row * (minBoxSize + gap), 0);
				boxImg.transform.localScale = Vector3.one;
				boxImg.rectTransform.SetSize(minBoxSize, minBoxSize);
				boxImg.color = Theme.current.item_UnsolvedTileColor;

				boxes.Add(boxImg);
			}
		}


		for (int i = 0; i < chunks.Length; i++)
		{
			PuzzleChunk chunk = chunks[i];

			// this.row is an index that goes from left to right
			// PuzzleChunk.row is an index that goes from bottom to top - so we have to invert it to use it here
			int leftCol = chunk.minC;
			int topRow = rows - chunk.minR - 1;

			int rightCol = chunk.maxC;
			int bottomRow = rows - chunk.maxR - 1;

			var startLeft = ogPosX + leftCol * (minBoxSize + gap) - minBoxSize / 2;
			var startRight = ogPosX + rightCol * (minBoxSize + gap) + minBoxSize / 2;

			var startTop = ogPosY + bottomRow * (minBoxSize + gap) - minBoxSize / 2;
			var startBottom = ogPosY + topRow * (minBoxSize + gap) + minBoxSize / 2;

			var centerX = ( startLeft + startRight ) / 2;
			var centerY = ( startTop + startBottom ) / 2;

			var w2 = startRight - startLeft;
			var h2 = startBottom - startTop;

			Image boxImg = Instantiate(boxPrefab);

			boxImg.transform.SetParent(transform);
			boxImg.gameObject.SetActive(true);
			boxImg.transform.localPosition = new Vector3(centerX, centerY, 0);
			// Chunk overlays are sized by scale, not SetSize, assuming the prefab box is 100 units
			// across.
			boxImg.transform.localScale = new Vector3(w2 / 100, h2 / 100, 1);
			boxImg.color = Theme.current.item_SolvedTileColor;
			boxImg.sprite = null;
			boxImg.material = null;

			boxes.Add(boxImg);
		}
	}
}
