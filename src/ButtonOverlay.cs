/*
 * Tints an Image as a hover and press overlay, and fires click or press callbacks from UI pointer
 * events. Each pointer handler updates the hover or press flag and then calls UpdateVisualState,
 * which picks a color from Theme.current. The click and down handlers also show the shared click
 * effect and play the tap sound, but only when the button is enabled and a callback is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

[AddComponentMenu("Sidewords/ButtonOverlay", 10)]
public class ButtonOverlay : Image, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
	public System.Action OnClick;
	public System.Action OnDown;

	public bool isPointerOver;
	public bool isPointerDown;

	public bool shouldShowRollover = true;

	/// <summary>
	/// Setting this repaints at once, so the disabled tint appears without waiting for a pointer
	/// event.
	/// </summary>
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
			SWCore.instance.ShowClickEffect(rectTransform);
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
		// The flag is set before the enabled check, so the visual state tracks the press even
		// while disabled.
		isPointerDown = true;
		UpdateVisualState();

		if (! _isEnabled) {
			return;
		}

		if (OnDown != null) {
			SWCore.instance.ShowClickEffect(rectTransform);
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
	/// The disabled tint takes priority. When enabled, hovered and pressed gives the strong tint,
	/// hovered only gives the weak tint, and anything else is fully clear, so with
	/// shouldShowRollover false an enabled overlay stays clear.
	/// </summary>
	public void UpdateVisualState ()
	{
		if (_isEnabled) {
			if (isPointerOver && shouldShowRollover) {
				if (isPointerDown) {
					color = Theme.current.buttonOverlay_StrongColor;
				} else {
					color = Theme.current.buttonOverlay_WeakColor;
				}
			} else {
				color = Color.clear;
			}
		} else {
			color = Theme.current.buttonOverlay_DisabledColor;
		}
	}
}
