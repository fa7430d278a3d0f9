/*
 * Base popup with a two-phase open. Show fades the screen blocker in and scales the box up, and
 * only when the scale tween completes does Enable allow blocker clicks or escape to close it. Hide
 * clears isEnabled, reverses both animations and destroys the whole GameObject when the blocker
 * fade completes, so a hidden popup is not reused. isShown keeps Show and Hide from running twice.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/**
 * A general purpose scripot for popups.
 */
public class Popup : MonoBehaviour
{
	// =====================================================
	// Variables
	// =====================================================
	public ScreenBlocker screenBlocker;
	public Image box;

	[NonSerialized]
	protected bool isShown = false;

	[NonSerialized]
	public bool isEnabled = false;

	// =====================================================
	// Setup These Callbacks
	// =====================================================
	public virtual void Awake()
	{
		screenBlocker.OnClick = OnBlockerClick;
	}

	public virtual void OnBlockerClick()
	{
		// Blocker clicks and escape are ignored until the open animation has finished, so a quick
		// tap cannot close the popup mid-animation.
		if (!isEnabled)
		{
			return;
		}

		this.Hide();
	}

	public virtual void Setup()
	{

	}

	public virtual void Show(float delay = 0)
	{
		if (this.isShown)
		{
			return;
		}
		isShown = true;
		isEnabled = false;

		this.Setup();
		this.box.color = Theme.current.backgroundColor;
		this.screenBlocker.tiledImage.color = Theme.current.blockerColor.CloneWithNewAlpha(0);
		this.screenBlocker.tiledImage.DOColor(Theme.current.blockerColor, 0.4f).SetDelay(delay)
			.OnStart(() => { SFXPlayer.OpenPopup(); });

		box.transform.localScale = Vector3.zero;
		box.transform.DOScale(Vector3.one, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f + delay)
			.OnComplete(() => { this.Enable(); });
	}

	public virtual void OnThemeUpdate()
	{
		screenBlocker.tiledImage.color = Theme.current.blockerColor;
	}

	public virtual void Enable()
	{
		isEnabled = true;
	}

	public virtual void Disable()
	{
		isEnabled = false;
	}

	public virtual void Hide()
	{
		isEnabled = false;
		if (!isShown)
		{
			return;
		}
		isShown = false;
		// Stopping any unfinished open tween first means its OnComplete cannot re-enable a popup
		// that is closing.
		box.transform.DOKill();
		box.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.InBack);
		this.screenBlocker.tiledImage.DOKill();
		this.screenBlocker.tiledImage.DOColor(Theme.current.blockerColor.CloneWithNewAlpha(0f), 0.3f)
			.OnComplete(() => { Destroy(gameObject); });
		this.screenBlocker.tiledImage.raycastTarget = false;

		SFXPlayer.ClosePopup();
	}

	public bool IsOpen()
	{
		return this.isShown;
	}

	public void OnEscapePressed()
	{
		OnBlockerClick();
	}
}
