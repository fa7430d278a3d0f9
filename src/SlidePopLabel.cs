using UnityEngine;
using TMPro;

/// <summary>
/// The "+N" label SlideScreen shows where a quad pops; SlideScreen sets its text and flies it to
/// the score.
/// </summary>
public class SlidePopLabel : MonoBehaviour
{
	public TextMeshProUGUI label;

	void Awake()
	{
		label.color = Theme.current.textColorStrong;
	}
}
