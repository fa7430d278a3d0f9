/*
 * Themes a title, sun icon and count label, filling the count with the suns earned from the daily
 * user data.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using UnityEngine.UI;

[SelectionBase]
public class PuzSunInfo : MonoBehaviour 
{
	public TextMeshProUGUI titleLabel;
	public Image sun;
	public TextMeshProUGUI sunCountLabel;

	public void Init()
	{
		titleLabel.color = Theme.current.textColorStrong;

		sun.color = Theme.current.checkColor;

		sunCountLabel.color = Theme.current.textColorStrongButton;
		sunCountLabel.text = SWCore.instance.dailyUserData.GetSunsEarned().ToString();
	}

	/// <summary>
	/// Starts at zero scale and grows to full size over 0.3 s after the given delay.
	/// </summary>
	public void BuildIn(float delay)
	{
		transform.localScale = Vector3.zero;
		transform.DOScale(Vector3.one, 0.3f).SetDelay(delay).SetEase(Ease.OutExpo);
	}
}
