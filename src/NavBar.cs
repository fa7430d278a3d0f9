using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

/**
 * NavBar is an element containing a back button, the name of the current
 * screen, and an optional mode button. It displays at the top of the screen.
 */
public class NavBar : MonoBehaviour
{
	public Image bg;
	public Image backChevron;
	public Image optionsHamburger;
	public TextMeshProUGUI label;
	public ButtonOverlay backButton;
	public ButtonOverlay optionsButton;

	// Use this for initialization
	public void Start()
	{
		Vector3 endPosition = this.transform.localPosition;
		this.bg.color = Theme.current.backgroundColor;
		this.label.color = Theme.current.textColorStrong;
		this.backChevron.color = Theme.current.textColorMedium;

		if (this.optionsHamburger != null)
		{
			this.optionsHamburger.color = Theme.current.textColorMedium;
		}

		// animate in
		this.transform.localPosition += new Vector3(0, 100, 0);
		this.transform
			.DOLocalMove(endPosition, 0.3f)
			.SetEase(Ease.OutBack);
	}

	public void Update()
	{
		if (Config.IS_DESKTOP_MODE)
		{
			(transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ScreenScaler.FULL_WIDTH);
		}
	}

	public void OnEscapePressed()
	{
		this.backButton.OnClick();
	}
}
