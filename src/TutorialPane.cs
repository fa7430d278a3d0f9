/*
 * Slides a hint pane's contents between local Y 0 (hidden) and transitionDist (shown) with
 * DOTween. isVisible is set when a Show or Hide starts, not when its tween ends. Show on an
 * already visible pane first lowers it to 0, swaps the text, then raises it again, while Hide
 * lowers it and clears the text. A tap runs the onTap callback from the latest Show at most once.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using System;

/**
 * The TutorialPane is used to show hints to the player while solving a puzzle.
 */
public class TutorialPane : MonoBehaviour
{
	public RectTransform contents;
	public Image bg;
	public float transitionDist = 180;
	public float animTime = 0.35f;
	public ButtonOverlay buttonOverlay;
	public TextMeshProUGUI label;

	[NonSerialized]
	public bool isVisible;
	[NonSerialized]
	public System.Action onTapAction;

	void Awake()
	{
		// Initial state
		this.bg.color = Theme.current.xColor;

		// set callbacks
		buttonOverlay.OnClick = OnTutorialPaneClick;
	}

	void Update()
	{
		if (Config.IS_DESKTOP_MODE)
		{
			(transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ScreenScaler.FULL_WIDTH);
		}
	}

	public void Show(string tutorialText, float delay, System.Action onShowComplete = null, System.Action onTap = null)
	{
		// Killing the running tween lets a new Show interrupt a Hide or an earlier Show. The
		// killed tween's OnComplete callbacks, including a pending onHideComplete, do not run.
		this.contents.DOKill();

		this.gameObject.SetActive(true);

		this.bg.color = Theme.current.tutorialPaneBgColor;
		this.label.color = Theme.current.textColorStrong;

		this.onTapAction = onTap;

		// Something's on the screen, already. Animate it in from below.
		if (this.isVisible)
		{
			this.contents.DOLocalMoveY(0, this.animTime).SetDelay(delay).SetEase(Ease.InExpo)
				.OnComplete(() =>
				{
					SFXPlayer.OpenTutorialPane();

					label.text = tutorialText;
					this.contents.DOLocalMoveY(this.transitionDist, this.animTime).SetEase(Ease.OutExpo)
						.OnComplete(() =>
						{
							if (onShowComplete != null)
							{
								onShowComplete();
							}
						});
				});
		}
		// Nothing on screen yet.
		else
		{
			label.text = tutorialText;
			this.contents.DOLocalMoveY(this.transitionDist, this.animTime).SetEase(Ease.OutExpo).SetDelay(delay)
				.OnStart(() =>
				{
					SFXPlayer.OpenTutorialPane();
				})
				.OnComplete(() =>
				{
					if (onShowComplete != null)
					{
						onShowComplete();
					}
				});
		}
		this.isVisible = true;
	}

	public void UpdateText(string tutorialText)
	{
		label.text = tutorialText;
	}

	public void Hide(System.Action onHideComplete = null)
	{
		if (this.isVisible)
		{
			SFXPlayer.CloseTutorialPane();

			this.contents.DOKill();
			this.contents.DOLocalMoveY(0, this.animTime).SetEase(Ease.InExpo)
				.OnComplete(() =>
				{
					label.text = String.Empty;

					if (onHideComplete != null)
					{
						onHideComplete();
					}
				});
		}
		else if (onHideComplete != null)
		{
			// When the pane is already hidden, the callback runs at once, so callers get it
			// without waiting for an animation.
			onHideComplete();
		}
		this.isVisible = false;
	}

	public bool IsVisible()
	{
		return isVisible;
	}

	private void OnTutorialPaneClick()
	{
		if (this.isVisible && this.onTapAction != null)
		{
			this.onTapAction();
			// Cleared after the call, so each Show's tap action fires only once.
			this.onTapAction = null;
		}
	}
}
