/*
 * Holds one color palette as an asset, and the static current field is the active palette that
 * screens and buttons read whenever they recolor. SWCore sets current from its themes array and
 * restores the saved choice by matching slug. Two context-menu commands copy one asset's word
 * color array and paste it into another asset.
 */
using UnityEngine;

[CreateAssetMenu]
public class Theme : ScriptableObject
{
	/// <summary>
	/// This is null until SWCore.Awake assigns it, so reading any color before then throws.
	/// </summary>
	public static Theme current = null;

	public string title = string.Empty;
	/// <summary>
	/// Compared with the saved userThemeSlug to restore the chosen theme.
	/// </summary>
	public string slug = string.Empty;

	public Color backgroundColor = new Color(1f, 1f, 1f, 1f);
	public Color backgroundGridColor = new Color(0.98f, 0.98f, 0.98f, 1f);
	public Color blockerColor = new Color(0.7f, 0.7f, 0.7f, 1f);
	public Color bigWordColor = new Color(0.3f, 0.3f, 0.3f, 1f);
	public Color textColorStrong = new Color(0f, 0f, 0f, 0.6f);
	public Color textColorMedium = new Color(0f, 0f, 0f, 0.4f);
	public Color textColorWeak = new Color(0f, 0f, 0f, 0.2f);

	public Color textColorStrongButton = new Color(0f, 0f, 0f, 0.6f);
	public Color textColorMediumButton = new Color(0f, 0f, 0f, 0.4f);
	public Color textColorWeakButton = new Color(0f, 0f, 0f, 0.2f);

	public Color xColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public Color checkColor = new Color(0.9f, 1f, 0f, 1f);
	public Color topWordColor = new Color(1f, 0.3f, 0.8f, 1f);
	public Color leftWordColor = new Color(0.3f, 0.8f, 1f, 1f);

	public Color tutorialPaneBgColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public Color tutorialTextBlendColor = new Color(0f, 0f, 0f, 1f);

	public Color checkerboardBgColor = new Color(0.9f, 0.9f, 0.9f, 1f);
	public Color checkerboardColor = new Color(0.9f, 0.9f, 0.9f, 1f);

	/// <summary>
	/// These are the overlay tints used by ButtonOverlay and ChipButton: weak while hovered, strong
	/// while pressed, and the disabled tint when the button is off.
	/// </summary>
	public Color buttonOverlay_WeakColor = new Color(1f, 1f, 1f, 0.25f);
	public Color buttonOverlay_StrongColor = new Color(1f, 1f, 1f, 0.6f);
	public Color buttonOverlay_DisabledColor = new Color(0.3f, 0.3f, 0.3f, 0.6f);

	public Color shareButtonColor = new Color(0f, 1f, 0.3f, 1f);
	public Color highScoreButtonColor = new Color(0.9f, 1f, 0f, 1f);
	public Color newGameButtonColor = new Color(1f, 0.3f, 0.8f, 1f);
	public Color returnButtonColor = new Color(0.3f, 0.7f, 1f, 1f);
	public Color optionsColor = new Color(0.2f, 1f, 0f, 1f);
	public Color errorColor = new Color(1f, 0.1f, 0.15f, 1f);

	/// <summary>
	/// Defaults to a single white entry.
	/// </summary>
	public Color[] wordColors = new Color[] { Color.white };

	public Color item_UnsolvedColor = new Color(1f, 0.9f, 0.9f);
	public Color item_SolvedColor = new Color(0.9f, 1f, 0.9f);
	public Color item_SolvedTileColor = new Color(1f, 1f, 1f, 1f);
	public Color item_UnsolvedTileColor = new Color(0f, 0f, 0f, 0.5f);

	public Color clickEffectColor = new Color(1f, 1f, 1f, 1f);

	/// <summary>
	/// This is static, so a copy made on one Theme asset can be pasted into another; it lives only
	/// in memory and is not saved with any asset.
	/// </summary>
	static Color[] copiedColors;

	[ContextMenu("Copy Word Colors")]
	public void CopyWordColors ()
	{
		// Clone gives a separate array, so later edits to one theme's word colors do not change
		// the other. Paste clones again for the same reason and needs a prior Copy to have filled
		// copiedColors.
		copiedColors = wordColors.Clone() as Color[];
	}

	[ContextMenu("Paste Word Colors")]
	public void PasteWordColors ()
	{
		wordColors = copiedColors.Clone() as Color[];
	}
}
