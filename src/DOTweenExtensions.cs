/*
 * Extension methods that build DOTween tweens over TextMeshPro color, outline color, alpha and
 * font size, each reading and writing the property through getter and setter lambdas.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public static class DOTweenExtensions {
	public static Tweener DOColor(this TextMeshProUGUI target, Color endValue, float duration) {
		var tween = DOTween.To(() => { return target.color; }, (c) => { target.color = c; }, endValue, duration);
		// SetTarget ties the tween to the text object, so it can be found or killed by that
		// target.
		tween.SetTarget(target);
		return tween;
	}

	public static Tweener DOOutlineColor(this TextMeshProUGUI target, Color endValue, float duration) {
		// outlineColor is a Color32, so the getter casts it to Color for the tween and the setter
		// converts back.
		var tween = DOTween.To(() => { return (Color)target.outlineColor; }, (c) => { target.outlineColor = c; }, endValue, duration);
		tween.SetTarget(target);
		return tween;
	}

	public static Tweener DOFade(this TextMeshProUGUI target, float endValue, float duration) {
		var tween = DOTween.To(() => { return target.alpha; }, (a) => { target.alpha = a; }, endValue, duration);
		tween.SetTarget(target);
		return tween;
	}

	public static Tweener DOFontSize(this TextMeshProUGUI target, float endValue, float duration) {
		var tween = DOTween.To(() => { return target.fontSize; }, (s) => { target.fontSize = s; }, endValue, duration);
		tween.SetTarget(target);
		return tween;
	}
}
