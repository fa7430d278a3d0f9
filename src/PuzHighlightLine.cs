/*
 * Colors a highlight line with the theme's check color and its box with that color at 10% alpha.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriRen;

public class PuzHighlightLine : MonoBehaviour 
{
	public Image lineImage;
	public Image boxImage;

	public void Awake()
	{
		lineImage.color = Theme.current.checkColor;
		boxImage.color = Theme.current.checkColor.CloneWithNewAlpha(0.1f);
	}
}
