using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/// <summary>
/// One chip on the slide board: a letter, a number, a bomb, or a quad (chipType Pip) with up to
/// four sides. The chip is stored and saved as the single character in letter.
/// </summary>
public class SlideChip : MonoBehaviour
{
	/// <summary>
	/// Characters from 200 up are quads, whose sides are the low four bits of (char - 192), bit n
	/// for side n. 207 ('Ï') is 192 + 15, a quad with all four sides.
	/// </summary>
	public static int FULL_TRI_ASCII = 207;

	public ChipButton bg;
	public TextMeshProUGUI label;

	/// <summary>
	/// The four quad sides, indexed like SlideScreen's dirIndex: 0 up, 1 right, 2 down, 3 left.
	/// </summary>
	public Image[] tris = new Image[] { };

	[NonSerialized]
	public SlideCell cell;

	[NonSerialized]
	public SlideChipType chipType = SlideChipType.Letter;

	[NonSerialized]
	public string letter = string.Empty;

	[NonSerialized]
	public int numberVal;

	[NonSerialized]
	public bool isTappable = true;

	[NonSerialized]
	public bool isUsed;

	/// <summary>
	/// The quad sides still on the chip, bit n for side n. Always 0 for chips that aren't quads.
	/// </summary>
	[NonSerialized]
	public int triBits;

	public void Init(string letter, bool useNumbersInsteadOfLetters)
	{
		this.letter = letter;
		this.numberVal = 0;
		this.triBits = 0;
		this.isUsed = false;
		this.isTappable = true;

		if (letter == "BOMB")
		{
			this.chipType = SlideChipType.Bomb;
		}
		else if (letter[0] >= 200)
		{
			this.chipType = SlideChipType.Pip;
			this.triBits = (letter[0] - 192) & 15;
		}
		else if (useNumbersInsteadOfLetters && letter[0] >= '0' && letter[0] <= '9')
		{
			this.chipType = SlideChipType.Number;
			this.numberVal = letter[0] - '0';
		}
		else
		{
			this.chipType = SlideChipType.Letter;
		}

		// Missing sides are hidden here once; after that only RemovePip's tween hides a side, so
		// UpdateState never cuts that tween short.
		for (int i = 0; i < this.tris.Length; i++)
		{
			this.tris[i].gameObject.SetActive(this.HasPip(i));
			this.tris[i].color = Theme.current.textColorStrongButton;
		}

		// Removes the handler before adding it, so calling Init again doesn't add a second one.
		this.bg.OnDown -= this.OnClick;
		this.bg.OnDown += this.OnClick;

		this.UpdateState();
	}

	public bool HasPip(int dir)
	{
		return (this.triBits & (1 << dir)) != 0;
	}

	/// <summary>
	/// Clears the side at once, so the board logic sees it gone, and shrinks its image away after
	/// the delay. letter becomes 208 + the sides left, which is 200 or more for any set of sides,
	/// so a saved and reloaded quad keeps the sides it had.
	/// </summary>
	public void RemovePip(int dir, float delay)
	{
		this.triBits &= ~(1 << dir);
		this.letter = ((char)(208 + this.triBits)).ToString();

		Image tri = this.tris[dir];
		tri.transform.DOScale(Vector3.zero, 0.15f).SetDelay(delay).SetEase(Ease.InBack).OnComplete(delegate {
			tri.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Quad side colours are left alone: SlideScreen.UpdateWordState sets them just before this,
	/// marking the sides that face the word.
	/// </summary>
	public void UpdateState()
	{
		this.label.text = this.chipType == SlideChipType.Pip ? string.Empty : this.letter;

		for (int i = 0; i < this.tris.Length; i++)
		{
			if (this.HasPip(i))
			{
				this.tris[i].gameObject.SetActive(true);
			}
		}

		if (this.chipType == SlideChipType.Pip)
		{
			this.bg.color = Theme.current.topWordColor;
		}
		else if (this.chipType == SlideChipType.Bomb)
		{
			this.bg.color = Theme.current.errorColor;
		}
		else if (this.isUsed)
		{
			this.bg.color = Theme.current.checkColor;
		}
		else if (this.isTappable)
		{
			this.bg.color = Theme.current.leftWordColor;
		}
		else
		{
			this.bg.color = Theme.current.xColor;
		}

		this.label.color = this.isTappable ? Theme.current.textColorStrongButton : Theme.current.textColorWeakButton;
	}

	/// <summary>
	/// Only letter and number chips can be spelled with; taps on quads and bombs do nothing.
	/// </summary>
	public void OnClick()
	{
		if (this.chipType != SlideChipType.Letter && this.chipType != SlideChipType.Number)
		{
			return;
		}

		// Taps go to the SlideScreen found among the parents, as PuzLetterChip does with PuzScreen.
		SlideScreen slideScreen = GetComponentInParent<SlideScreen>();
		if (this.isTappable)
		{
			slideScreen.OnTapLetterChip(this);
		}
		else
		{
			slideScreen.OnTapInvalidLetter();
		}
	}
}
