using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/**
 * A popup with a title, an optional subtitle and a list of buttons.
 */
public class OptionsPopup : Popup
{
	public TextMeshProUGUI titleLabel;
	public TextMeshProUGUI subtitleLabel; // if subtitle is null, will hide itself
	public ChipButton buttonPrefab; // notes: initially, this should be hidden. We use this to spawn new buttons
	public float buttonSpacing = 50f;

	[NonSerialized]
	public List<ChipButton> popupButtons = new List<ChipButton>();
	[NonSerialized]
	public float minFontSize = 999999f;

	/// <summary>
	/// buttonTitles and buttonActions must have the same length, or no buttons are made. Returns
	/// this so calls can be chained.
	/// </summary>
	public OptionsPopup Setup(string titleStr, string subtitleStr, string[] buttonTitles, System.Action[] buttonActions)
	{
		// base setup
		titleLabel.text = titleStr;
		float subtitleOffset = 0;
		if (subtitleLabel != null)
		{
			if (subtitleStr == null)
			{
				subtitleLabel.gameObject.SetActive(false);
				// With no subtitle, buttons move up 50 units and the box shrinks by the same
				// amount.
				subtitleOffset = -50;
			}
			else
			{
				subtitleLabel.gameObject.SetActive(true);
				subtitleLabel.text = subtitleStr;
			}
		}

		// setup buttons
		buttonPrefab.gameObject.SetActive(false);
		float buttonHeight = buttonPrefab.rectTransform.rect.height;

		if (buttonTitles.Length != buttonActions.Length)
		{
			Debug.LogError("OptionsPopup.Setup: The number of elements of buttonTitles must match buttonActions");
			return this;
		}

		for (int i = 0; i < buttonTitles.Length; i++)
		{
			ChipButton newBtn = Instantiate(buttonPrefab, buttonPrefab.transform.parent);
			newBtn.gameObject.SetActive(true);

			newBtn.buttonTitleLabel.text = buttonTitles[i];
			newBtn.OnClick = buttonActions[i];

			// Records the smallest font any button uses so every button can share that size
			// afterwards.
			if (newBtn.buttonTitleLabel.fontSize < minFontSize)
			{
				minFontSize = newBtn.buttonTitleLabel.fontSize;
			}

			// move it
			newBtn.transform.localPosition = newBtn.transform.localPosition + new Vector3(
				0,
				-(i * (buttonHeight + buttonSpacing)) - subtitleOffset,
				0
			);

			// resize the total box
			if (i > 0)
			{
				this.box.rectTransform.SetSizeWithCurrentAnchors(
					RectTransform.Axis.Vertical,
					this.box.rectTransform.rect.height + buttonHeight + buttonSpacing
				);
			}

			popupButtons.Add(newBtn);
		}

		// box is a little too big, so cut spacing
		this.box.rectTransform.SetSizeWithCurrentAnchors(
			RectTransform.Axis.Vertical,
			this.box.rectTransform.rect.height + subtitleOffset
		);

		// set all buttons to match min font and disable autosizing
		foreach (ChipButton btn in popupButtons)
		{
			btn.buttonTitleLabel.enableAutoSizing = false;
			btn.buttonTitleLabel.fontSize = minFontSize;
		}

		// finish with visual update
		this.OnThemeUpdate();

		// return self, in case setup is thought to return a popup
		return this;
	}

	public enum ButtonFontSize
	{
		AutoSize,
		MatchMinSize
	}

	/// <summary>
	/// An index outside the range of created buttons is logged and ignored. AutoSize lets longer
	/// text shrink to fit.
	/// </summary>
	public void UpdateButtonAtIndex(int btnIndex, Color btnColor, string btnText, Action btnAction, ButtonFontSize fontSizeType)
	{
		// valid index check
		if (btnIndex < 0 || btnIndex >= popupButtons.Count)
		{
			Debug.LogError("SetButtonIndexAsConfirmable: Invalid btnIndex passed.");
			return;
		}

		// font auto size if needed
		if (fontSizeType == ButtonFontSize.AutoSize)
		{
			popupButtons[btnIndex].buttonTitleLabel.enableAutoSizing = true;
		}
		else if (fontSizeType == ButtonFontSize.MatchMinSize)
		{
			popupButtons[btnIndex].buttonTitleLabel.enableAutoSizing = false;
			popupButtons[btnIndex].buttonTitleLabel.fontSize = minFontSize;
		}

		// visual update
		popupButtons[btnIndex].color = btnColor;
		popupButtons[btnIndex].buttonTitleLabel.text = btnText;

		// update logic
		popupButtons[btnIndex].OnClick = btnAction;
	}

	public override void OnThemeUpdate()
	{
		base.OnThemeUpdate();
		foreach (ChipButton button in popupButtons)
		{
			button.color = Theme.current.xColor;
			button.buttonTitleLabel.color = Theme.current.textColorStrongButton;

			// Call onthemeupdate directly since hover state may persist after color change
			button.UpdateVisualState();
		}

		this.box.color = Theme.current.backgroundColor;
		this.titleLabel.color = Theme.current.textColorStrong;
	}
}
