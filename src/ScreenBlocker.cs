using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/**
 * A special object that attach to TiledImage - a thin wrapper for an image with tiling.
 */
public class ScreenBlocker : MonoBehaviour, IPointerClickHandler
{
	public TiledImage tiledImage;
	public System.Action OnClick;

	public void OnPointerClick(PointerEventData eventData)
	{
		if (OnClick != null)
		{
			OnClick.Invoke();
		}
	}

	/* For animation */
	public void Update()
	{
		(transform as RectTransform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, ScreenScaler.FULL_WIDTH);
		if (SWCore.instance.generalUserData.bgState != (int)GeneralUserData.bgStates.Animated)
		{
			return;
		}

		tiledImage.offset = new Vector2(Time.time, 0);

		float animationSpeed = 5f;
		// Tile scale follows a circle of radius 5 over time, so the pattern swirls.
		tiledImage.tileScale = new Vector2(Mathf.Cos(Time.time), Mathf.Sin(Time.time)) * animationSpeed;

		tiledImage.SetVerticesDirty();
	}
}
