using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows whether the next chip to enter the board is a letter or a quad.
/// </summary>
public class SlideNextIndicator : MonoBehaviour
{
	public Image letterIcon;
	public Image quadIcon;

	/// <summary>
	/// None shows neither icon.
	/// </summary>
	public void UpdateNextChip(SlideChipType nextChipType)
	{
		letterIcon.gameObject.SetActive(nextChipType == SlideChipType.Letter);
		quadIcon.gameObject.SetActive(nextChipType == SlideChipType.Pip);

		letterIcon.color = Theme.current.leftWordColor;
		quadIcon.color = Theme.current.topWordColor;
	}
}
