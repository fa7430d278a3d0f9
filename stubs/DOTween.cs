// Stand-in for DOTween (DG.Tweening), the tweening library the game animates with. Only the
// members the game calls are here, and they do the real work: DOTween.To for float and Color,
// the Transform / Graphic / Image / CanvasGroup shortcuts (DOLocalMove, DOLocalMoveY, DOScale,
// DOColor, DOFade, DOKill), the chained settings (SetEase, SetDelay, SetTarget, OnStart,
// OnComplete) and the eases the game names. Tweens advance when the host's frame loop calls
// DOTween.ManualUpdate once per frame; each one ends exactly on its end value, then calls its
// OnComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core
{
	/// <summary>Reads the current value of the tweened property.</summary>
	public delegate T DOGetter<out T>();

	/// <summary>Writes a new value of the tweened property.</summary>
	public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
	/// <summary>A callback with no arguments (OnStart, OnComplete).</summary>
	public delegate void TweenCallback();

	/// <summary>The easing curves the game names, plus OutQuad, the default of every tween.</summary>
	public enum Ease
	{
		Linear,
		InQuad,
		OutQuad,
		InExpo,
		OutExpo,
		InBack,
		OutBack,
	}

	/// <summary>A running animation. Created by DOTween.To or a shortcut, and started at once.</summary>
	public abstract class Tween
	{
		internal object target;
		internal float duration;
		internal float delay;
		internal Ease ease = DOTween.DefaultEase;
		internal TweenCallback onStart;
		internal TweenCallback onComplete;

		// Time fed in since the tween was created, delay included.
		internal float elapsed;
		internal bool started;
		internal bool killed;

		/// <summary>Captures the start value (called once, when the delay has run out).</summary>
		internal abstract void CaptureStart();

		/// <summary>Sets the property for the eased fraction (0 = start value, 1 = end value).</summary>
		internal abstract void Apply(float easedFraction);

		/// <summary>Sets the property exactly to the end value.</summary>
		internal abstract void ApplyEnd();

		/// <summary>
		/// True when the target is a UnityEngine.Object that has been destroyed: such a tween is
		/// killed without touching the target again.
		/// </summary>
		internal bool TargetDestroyed()
		{
			var unityObject = target as UnityEngine.Object;
			return !ReferenceEquals(unityObject, null) && unityObject == null;
		}
	}

	/// <summary>A tween that moves one property from its start value to an end value.</summary>
	public abstract class Tweener : Tween
	{
	}

	/// <summary>
	/// The tweener for one value type: getter and setter of the property, its end value, and how
	/// two values are blended (unclamped, so overshooting eases such as OutBack overshoot).
	/// </summary>
	internal sealed class ValueTweener<T> : Tweener
	{
		private readonly DOGetter<T> getter;
		private readonly DOSetter<T> setter;
		private readonly T endValue;
		private readonly Func<T, T, float, T> blend;
		private T startValue;

		internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> blend)
		{
			this.getter = getter;
			this.setter = setter;
			this.endValue = endValue;
			this.duration = duration;
			this.blend = blend;
		}

		internal override void CaptureStart()
		{
			startValue = getter();
		}

		internal override void Apply(float easedFraction)
		{
			setter(blend(startValue, endValue, easedFraction));
		}

		internal override void ApplyEnd()
		{
			setter(endValue);
		}
	}

	/// <summary>Creates tweens, runs them each frame, and kills them by target.</summary>
	public static class DOTween
	{
		// The ease of a tween that has no SetEase call.
		internal const Ease DefaultEase = Ease.OutQuad;

		// Times within this much of the delay or the duration count as reaching it, so that 1/60 s
		// frames summing to a round time do not leave the tween one frame late by rounding.
		private const float EndTolerance = 1e-5f;

		private static readonly List<Tween> activeTweens = new List<Tween>();

		/// <summary>Tweens a float property from its current value to endValue.</summary>
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return Add(new ValueTweener<float>(getter, setter, endValue, duration, BlendFloat));
		}

		/// <summary>Tweens a Color property (all four channels) from its current value to endValue.</summary>
		public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
		{
			return Add(new ValueTweener<Color>(getter, setter, endValue, duration, BlendColor));
		}

		/// <summary>
		/// Kills every tween whose target is targetOrId. With complete, each is first set to its
		/// end value and its OnComplete called. Returns how many were killed.
		/// </summary>
		public static int Kill(object targetOrId, bool complete = false)
		{
			if (targetOrId == null)
			{
				return 0;
			}
			int count = 0;
			foreach (var tween in activeTweens.ToArray())
			{
				if (!tween.killed && ReferenceEquals(tween.target, targetOrId))
				{
					count++;
					KillTween(tween, complete);
				}
			}
			return count;
		}

		/// <summary>How many tweens are playing: past their delay and not yet at their end.</summary>
		public static int TotalPlayingTweens()
		{
			return activeTweens.Count(t => !t.killed && t.started);
		}

		/// <summary>
		/// Kills every tween (for a host starting over). With complete, each is first set to its end
		/// value and its OnComplete called. Returns how many were killed.
		/// </summary>
		public static int KillAll(bool complete = false)
		{
			int count = 0;
			foreach (var tween in activeTweens.ToArray())
			{
				if (!tween.killed)
				{
					count++;
					KillTween(tween, complete);
				}
			}
			return count;
		}

		/// <summary>
		/// Host hook: the frame loop calls this once per frame. Every tween alive at the call
		/// advances by deltaTime (tweens started by callbacks during the call first move on the
		/// next one). A tween first waits out its delay; then OnStart is called and the start value
		/// read; each frame after sets the eased value; at the end it sets exactly the end value,
		/// is removed, and calls OnComplete. A tween whose target object has been destroyed is
		/// killed silently before it updates. unscaledDeltaTime is for tweens independent of the
		/// time scale, which the game does not make.
		/// </summary>
		public static void ManualUpdate(float deltaTime, float unscaledDeltaTime)
		{
			if (activeTweens.Count == 0)
			{
				return;
			}
			// Callbacks may start or kill tweens, so the frame runs over a copy.
			foreach (var tween in activeTweens.ToArray())
			{
				if (tween.killed)
				{
					continue;
				}
				if (tween.TargetDestroyed())
				{
					Remove(tween);
					continue;
				}

				tween.elapsed += deltaTime;
				if (!tween.started)
				{
					if (tween.elapsed < tween.delay - EndTolerance)
					{
						continue;
					}
					tween.started = true;
					if (tween.onStart != null)
					{
						tween.onStart();
						// OnStart may have killed it or destroyed its target.
						if (tween.killed)
						{
							continue;
						}
						if (tween.TargetDestroyed())
						{
							Remove(tween);
							continue;
						}
					}
					tween.CaptureStart();
				}

				float position = tween.elapsed - tween.delay;
				if (position >= tween.duration - EndTolerance)
				{
					Finish(tween);
				}
				else
				{
					tween.Apply(Evaluate(tween.ease, position / tween.duration));
				}
			}
		}

		internal static Tweener Add(Tweener tween)
		{
			activeTweens.Add(tween);
			return tween;
		}

		private static void KillTween(Tween tween, bool complete)
		{
			if (complete && !tween.TargetDestroyed())
			{
				if (!tween.started)
				{
					tween.started = true;
					tween.onStart?.Invoke();
					if (tween.killed)
					{
						return;
					}
				}
				Finish(tween);
			}
			else
			{
				Remove(tween);
			}
		}

		// Sets the end value, removes the tween, then calls OnComplete (which may start new tweens
		// on the same target).
		private static void Finish(Tween tween)
		{
			tween.ApplyEnd();
			Remove(tween);
			tween.onComplete?.Invoke();
		}

		private static void Remove(Tween tween)
		{
			tween.killed = true;
			activeTweens.Remove(tween);
		}

		/// <summary>The eased fraction for a linear fraction t in [0, 1].</summary>
		internal static float Evaluate(Ease ease, float t)
		{
			if (t <= 0f)
			{
				return 0f;
			}
			if (t >= 1f)
			{
				return 1f;
			}
			const float back = 1.70158f;
			switch (ease)
			{
				case Ease.Linear:
					return t;
				case Ease.InQuad:
					return t * t;
				case Ease.OutQuad:
					return 1f - (1f - t) * (1f - t);
				case Ease.InExpo:
					return (float)Math.Pow(2.0, 10.0 * (t - 1.0));
				case Ease.OutExpo:
					return 1f - (float)Math.Pow(2.0, -10.0 * t);
				case Ease.InBack:
					return t * t * ((back + 1f) * t - back);
				case Ease.OutBack:
				{
					float u = t - 1f;
					return u * u * ((back + 1f) * u + back) + 1f;
				}
				default:
					return t;
			}
		}

		internal static float BlendFloat(float a, float b, float f)
		{
			return a + (b - a) * f;
		}

		internal static Color BlendColor(Color a, Color b, float f)
		{
			return new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
		}

		internal static Vector3 BlendVector3(Vector3 a, Vector3 b, float f)
		{
			return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
		}
	}

	/// <summary>The chained settings of a tween. Each returns the tween it was called on.</summary>
	public static class TweenSettingsExtensions
	{
		/// <summary>Sets the easing curve.</summary>
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		/// <summary>Waits this many seconds before the tween starts (and before OnStart).</summary>
		public static T SetDelay<T>(this T t, float delay) where T : Tween
		{
			if (!t.started)
			{
				t.delay = delay;
			}
			return t;
		}

		/// <summary>Sets the object that DOKill / DOTween.Kill find the tween by.</summary>
		public static T SetTarget<T>(this T t, object target) where T : Tween
		{
			t.target = target;
			return t;
		}

		/// <summary>Called once when the tween starts, after its delay.</summary>
		public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onStart = action;
			return t;
		}

		/// <summary>Called once when the tween reaches its end value.</summary>
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	/// <summary>Shortcut tweens on engine objects; each has the object it changes as its target.</summary>
	public static class ShortcutExtensions
	{
		static Tweener Shortcut<T>(Component target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> blend)
		{
			var tween = new ValueTweener<T>(getter, setter, endValue, duration, blend);
			tween.target = target;
			return DOTween.Add(tween);
		}

		/// <summary>Moves localPosition to endValue.</summary>
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
		{
			return Shortcut(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, DOTween.BlendVector3);
		}

		/// <summary>Moves localPosition.y to endValue, leaving x and z as they are.</summary>
		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
		{
			return Shortcut(target, () => target.localPosition.y, y =>
			{
				var p = target.localPosition;
				target.localPosition = new Vector3(p.x, y, p.z);
			}, endValue, duration, DOTween.BlendFloat);
		}

		/// <summary>Scales localScale to endValue.</summary>
		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return Shortcut(target, () => target.localScale, v => target.localScale = v, endValue, duration, DOTween.BlendVector3);
		}

		/// <summary>Scales localScale uniformly to (endValue, endValue, endValue).</summary>
		public static Tweener DOScale(this Transform target, float endValue, float duration)
		{
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		/// <summary>Tweens the graphic's color (alpha included) to endValue.</summary>
		public static Tweener DOColor(this Graphic target, Color endValue, float duration)
		{
			return Shortcut(target, () => target.color, c => target.color = c, endValue, duration, DOTween.BlendColor);
		}

		/// <summary>Tweens the image color's alpha to endValue, leaving r, g and b as they are.</summary>
		public static Tweener DOFade(this Image target, float endValue, float duration)
		{
			return Shortcut(target, () => target.color.a, a =>
			{
				var c = target.color;
				target.color = new Color(c.r, c.g, c.b, a);
			}, endValue, duration, DOTween.BlendFloat);
		}

		/// <summary>Tweens the group's alpha to endValue.</summary>
		public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
		{
			return Shortcut(target, () => target.alpha, a => target.alpha = a, endValue, duration, DOTween.BlendFloat);
		}

		/// <summary>
		/// Kills the tweens whose target is this component (a transform, graphic, text...). With
		/// complete, they jump to their end and call OnComplete first. Returns how many.
		/// </summary>
		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}
	}
}
