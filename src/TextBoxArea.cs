using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

/**
 * TextBoxArea holds a label together with an x button and a check button.
 */
public class TextBoxArea : MonoBehaviour
{
	public ChipButton xButton;
	public Image xButtonImg;
	public ChipButton checkButton;
	public Image checkButtonImg;
	public TextMeshProUGUI label;

	// bools to turn x and check on or off
	[NonSerialized]
	public bool isXEnabled = false;

	[NonSerialized]
	public bool isCheckEnabled = false;

	public Action OnXClick;

	public Action OnCheckClick;

	// Use this for initialization
	public void Awake()
	{
		// update based on initial state
		UpdateState();

		// visuals
		this.label.color = Theme.current.bigWordColor;
		this.xButton.color = Theme.current.xColor;
		this.xButtonImg.color = Theme.current.textColorMediumButton;
		this.checkButton.color = Theme.current.checkColor;
		this.checkButtonImg.color = Theme.current.textColorMediumButton;

		// functionality
		xButton.OnClick -= this.HandleXClick;
		xButton.OnClick += this.HandleXClick;

		checkButton.OnClick -= this.HandleCheckClick;
		checkButton.OnClick += this.HandleCheckClick;
	}

	void HandleXClick()
	{
		if (OnXClick != null)
		{
			OnXClick();
		}
	}

	void HandleCheckClick()
	{
		if (OnCheckClick != null)
		{
			OnCheckClick();
		}
	}

	/*
	 * This sets the state of the two butons based on isXEnabled and isCheckEnabled.
	 */
	public void UpdateState()
	{
		xButton.isEnabled = isXEnabled;
		checkButton.isEnabled = isCheckEnabled;
	}
}
