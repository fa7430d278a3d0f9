/*
 * Draws one placed chunk of a word over the grid, colored by its word group. Taps are forwarded to
 * the enclosing PuzScreen, which removes the whole group. The chip scales in after a new
 * submission and scales out when removed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;


public class PuzWordChip : MonoBehaviour 
{
	public Image outline;
	public ChipButton bg;
	public TextMeshProUGUI label;
	[NonSerialized] public PuzWordGroup wordGroup;
	[NonSerialized] public PuzzleChunk chunk;
	public Image pattern;

	bool _isDeleting = false;

	public bool isDeleting
	{
		get { return _isDeleting; }
		set {
			// Refreshes only when the value changes, so PuzScreen.Update can assign it every frame
			// at little cost.
			if (_isDeleting != value) {
				_isDeleting = value;
				UpdateState ();
			}
		}
	}

	public void Init(PuzzleChunk chunk, PuzWordGroup wordGroup, bool isInitialLoad)
	{
		this.chunk = chunk;
		this.wordGroup = wordGroup;
		outline.SetColor (Theme.current.errorColor);
		label.text = wordGroup.word;
		label.color = Theme.current.textColorStrongButton;

		// Unsubscribing first stops a repeated Init from hooking OnClick twice.
		bg.OnClick -= OnClick;
		bg.OnClick += OnClick;
		UpdateState ();

		transform.localScale = Vector3.one;
		if (!isInitialLoad) {
			BuildIn ();
		}
	}

	public void SetSize(float width, float height)
	{
		var rt = transform as RectTransform;
		rt.SetSize (width, height);
	}

	void BuildIn()
	{
		transform.localScale = Vector3.zero;
		// The delay uses the group's chip count at this moment, so chunks stagger by 0.01s each:
		// the first starts at 0, the second at 0.01.
		transform.DOScale (Vector3.one, 0.2f).SetDelay (wordGroup.wordChips.Count * 0.01f).SetEase (Ease.OutBack);
	}

	public void UpdateState()
	{
		bg.color = wordGroup.color.color;
		outline.gameObject.SetActive (_isDeleting);
		pattern.sprite = SWCore.instance.pixelPatterns [0];
	}

	public void OnClick()
	{
		var puzScreen = GetComponentInParent<PuzScreen> ();
		puzScreen.OnTapWordChip (this);
	}

	public void Explode()
	{
		// Clears the delete outline, then shrinks to zero and destroys the object when the tween
		// completes.
		isDeleting = false;
		UpdateState ();
		transform.DOScale (Vector3.zero, 0.2f).SetEase (Ease.InBack). OnComplete (
			() => {
				Destroy(gameObject);
			});
	}

	public long GetBits() {
		return chunk.word.bits;
	}
}
