// Stand-in for DOTween's shortcut extensions: the DO... tweens the game starts on transforms, colours and cameras.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		static Color Lerp(Color a, Color b, float p)
		{
			return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
		}

		/// <summary>
		/// The snapping flag is ignored here and in the other moves below; in DOTween, true rounds
		/// the tweened values to whole numbers.
		/// </summary>
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			Vector3 from = target.position;
			return DOTween.Add(target, duration, p => target.position = from + (endValue - from) * p);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			float from = target.position.y;
			return DOTween.Add(target, duration, p => { Vector3 v = target.position; v.y = from + (endValue - from) * p; target.position = v; });
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			float from = target.localPosition.x;
			return DOTween.Add(target, duration, p => { Vector3 v = target.localPosition; v.x = from + (endValue - from) * p; target.localPosition = v; });
		}

		// Blendable: adds this frame's share of byValue, so other moves of the same transform still count.
		public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
		{
			float last = 0f;
			return DOTween.Add(target, duration, p => { target.localPosition += byValue * (p - last); last = p; });
		}

		public static Tweener DOColor(this Image target, Color endValue, float duration)
		{
			Color from = target.color;
			return DOTween.Add(target, duration, p => target.color = Lerp(from, endValue, p));
		}

		public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
		{
			Color from = target.color;
			return DOTween.Add(target, duration, p => target.color = Lerp(from, endValue, p));
		}

		public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
		{
			float from = target.orthographicSize;
			return DOTween.Add(target, duration, p => target.orthographicSize = from + (endValue - from) * p);
		}

		// Shakes the camera's local position by offsets added on top of wherever else it moves.
		public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3f, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
		{
			Func<float, Vector3> offset = DOTween.ShakeOffsets(duration, strength, vibrato, randomness, true, fadeOut);
			Vector3 last = Vector3.zero;
			return DOTween.Add(target, duration, p =>
			{
				Vector3 o = offset(p);
				target.transform.localPosition += o - last;
				last = o;
			}).SetEase(Ease.Linear);
		}

		public static int DOKill(this Component target, bool complete = false)
		{
			return DOTween.Kill(target, complete);
		}

		public static int DORestart(this Component target, bool includeDelay = true)
		{
			// includeDelay is not passed on here; in DOTween, false restarts the tween without its
			// delay.
			return DOTween.Restart(target);
		}
	}
}
