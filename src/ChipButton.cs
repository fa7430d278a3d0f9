/*
 * Makes a ChipBG clickable, with the same pointer handling as ButtonOverlay. It shows hover, press
 * and disabled states by toggling and tinting a separate overlay Image rather than its own color.
 * Pointer handlers update the flags and call UpdateVisualState, and the click and down handlers
 * fire their callbacks, click effect and tap sound only when the button is enabled and a callback
 * is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

[AddComponentMenu("Sidewords/Chip Button", 10)]
[RequireComponent (typeof(CanvasRenderer))]
public class ChipButton : ChipBG, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public System.Action OnClick;
	public System.Action OnDown;

	public Image overlayImage;
	public TextMeshProUGUI buttonTitleLabel;

	public bool isPointerOver;
	public bool isPointerDown;

	/// <summary>
	/// This defaults to false here, unlike ButtonOverlay, so no hover tint shows unless it is
	/// turned on.
	/// </summary>
	public bool shouldShowRollover;

	public bool isEnabled {
		get {
			return _isEnabled;
		}
		set {
			_isEnabled = value;
			UpdateVisualState();
		}
	}
	protected bool _isEnabled = true;

	protected override void Start ()
	{
		base.Start();
		UpdateVisualState();
	}

	public void OnPointerClick (PointerEventData eventData)
	{
		if (! _isEnabled) {
			return;
		}

		if (OnClick != null) {
			// The click effect is sized to the overlay when there is one, otherwise to the chip
			// itself.
			if (overlayImage != null) {
				SWCore.instance.ShowClickEffect(overlayImage.rectTransform);
			} else {
				SWCore.instance.ShowClickEffect(rectTransform);
			}

			SFXPlayer.ButtonTap();
			OnClick();
		}
	}

	public void OnPointerEnter (PointerEventData eventData)
	{
		isPointerOver = true;
		UpdateVisualState();
	}

	public void OnPointerExit (PointerEventData eventData)
	{
		isPointerOver = false;
		UpdateVisualState();
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// The press flag is set even while disabled, so re-enabling during a press shows the
		// strong tint if the pointer is still over the button.
		isPointerDown = true;
		UpdateVisualState();

		if (! _isEnabled) {
			return;
		}

		if (OnDown != null) {
			if (overlayImage != null) {
				SWCore.instance.ShowClickEffect(overlayImage.rectTransform);
			} else {
				SWCore.instance.ShowClickEffect(rectTransform);
			}

			SFXPlayer.ButtonTap();
			OnDown();
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		isPointerDown = false;
		UpdateVisualState();
	}

	/// <summary>
	/// Without an overlay image the button shows no visual states at all, and the chip's own color
	/// is never changed here. When disabled, the overlay stays visible with the disabled tint; when
	/// enabled, it is hidden unless the pointer is over it and rollover is on.
	/// </summary>
	public void UpdateVisualState ()
	{
		if (overlayImage == null) {
			return;
		}

		if (_isEnabled) {
			if (isPointerOver && shouldShowRollover) {
				overlayImage.gameObject.SetActive(true);
				if (isPointerDown) {
					overlayImage.color = Theme.current.buttonOverlay_StrongColor;
				} else {
					overlayImage.color = Theme.current.buttonOverlay_WeakColor;
				}
			} else {
				overlayImage.gameObject.SetActive(false);
			}
		} else {
			overlayImage.gameObject.SetActive(true);
			overlayImage.color = Theme.current.buttonOverlay_DisabledColor;
		}
	}
}
