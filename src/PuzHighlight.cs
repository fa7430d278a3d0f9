/*
 * Themes a highlight image and, on request, plays an error pop: a copy of the image with the error
 * sprite and color that shrinks from 1.5x to zero over 0.3 s, then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriRen;
using DG.Tweening;

public class PuzHighlight : MonoBehaviour 
{
	public int index;

	public Image image;
	public Sprite errorSprite;

	public void Awake()
	{
		image.color = Theme.current.checkColor;
	}

	public void DoPopEffect()
	{
		var popImage = Instantiate(image, image.transform.parent, true);

		popImage.sprite = errorSprite;
		popImage.color = Theme.current.errorColor;
		popImage.transform.localScale = Vector3.one * 1.5f;
		popImage.transform.DOScale(0, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
		{
			Destroy(popImage.gameObject);
		});

	}
}
