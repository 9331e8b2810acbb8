// Stand-in for DOTween (DG.Tweening): tweens that the engine advances each frame, with eases, loops, callbacks and kill by target.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public enum Ease { Linear, InSine, OutSine, OutQuad, InQuart, OutQuart, OutFlash }
	public enum LoopType { Restart, Yoyo }
	public enum UpdateType { Normal }
	public delegate void TweenCallback();
	public delegate T DOGetter<out T>();
	public delegate void DOSetter<in T>(T value);

	public class Tween
	{
		public object target;
		internal float duration, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal Ease ease = Ease.OutQuad;
		internal bool independent, killed;
		internal Action<float> apply; // sets the property at eased progress 0..1
		internal TweenCallback onComplete;

		// Progress at the current elapsed time, loops and yoyo included.
		internal float Progress()
		{
			if (duration <= 0f) return 1f;
			int loop = (int)(elapsed / duration);
			float f = (elapsed - loop * duration) / duration;
			return loopType == LoopType.Yoyo && loop % 2 == 1 ? 1f - f : f;
		}

		internal void Finish(bool complete)
		{
			killed = true;
			DOTween.tweens.Remove(this);
			if (!complete) return;
			apply(DOTween.Evaluate(ease, loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0f : 1f));
			if (onComplete != null) onComplete();
		}
	}

	public class Tweener : Tween { }

	public static class DOTween
	{
		internal static readonly List<Tween> tweens = new List<Tween>();
		/// <summary>
		/// Shake offsets come from this generator, seeded with 1 and reseeded on reset, so every
		/// run shakes the same way, unlike DOTween, which draws its shake offsets from Unity's
		/// random.
		/// </summary>
		static System.Random random = new System.Random(1);

		static DOTween()
		{
			Engine.AfterUpdate += Update;
			Engine.Resetting += () => { tweens.Clear(); random = new System.Random(1); };
		}

		internal static Tweener Add(object target, float duration, Action<float> apply)
		{
			Tweener t = new Tweener { target = target, duration = duration, apply = apply };
			tweens.Add(t);
			return t;
		}

		static void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.killed) continue;
				UnityEngine.Object o = t.target as UnityEngine.Object;
				if (!ReferenceEquals(o, null) && o == null)
				{
					t.Finish(false); // target destroyed
					continue;
				}
				t.elapsed += t.independent ? Time.unscaledDeltaTime : Time.deltaTime;
				try
				{
					if (t.loops >= 0 && t.elapsed >= t.duration * t.loops) t.Finish(true);
					else t.apply(Evaluate(t.ease, t.Progress()));
				}
				catch (Exception e)
				{
					Debug.LogException(e); // as DOTween's safe mode: logged, the other tweens go on
				}
			}
		}

		/// <summary>
		/// Tweens are matched only by target here, whereas DOTween's Kill also matches a tween
		/// whose id equals the argument.
		/// </summary>
		public static int Kill(object target, bool complete = false)
		{
			int n = 0;
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.killed && Equals(t.target, target))
				{
					t.Finish(complete);
					n++;
				}
			}
			return n;
		}

		public static void KillAll()
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (!t.killed) t.Finish(false);
			}
		}

		internal static int Restart(object target)
		{
			int n = 0;
			foreach (Tween t in tweens)
			{
				if (Equals(t.target, target))
				{
					t.elapsed = 0f;
					t.apply(Evaluate(t.ease, 0f));
					n++;
				}
			}
			return n;
		}

		// Shakes the value around where it is now: random offsets, vibrato a second, that decay to nothing.
		public static Tweener Shake(DOGetter<Vector3> getter, DOSetter<Vector3> setter, float duration, float strength, int vibrato = 10, float randomness = 90f, bool ignoreZAxis = true, bool fadeOut = true)
		{
			Vector3 start = getter();
			Func<float, Vector3> offset = ShakeOffsets(duration, strength, vibrato, randomness, ignoreZAxis, fadeOut);
			return Add(null, duration, p => setter(start + offset(p))).SetEase(Ease.Linear);
		}

		internal static Func<float, Vector3> ShakeOffsets(float duration, float strength, int vibrato, float randomness, bool ignoreZ, bool fadeOut)
		{
			int n = Math.Max(2, (int)(vibrato * duration));
			Vector3[] points = new Vector3[n + 1];
			double angle = random.NextDouble() * 360.0;
			for (int i = 1; i < n; i++)
			{
				angle += 180.0 + (random.NextDouble() * 2.0 - 1.0) * randomness;
				float size = strength * (fadeOut ? 1f - (float)i / n : 1f);
				double rad = angle * Math.PI / 180.0;
				float z = ignoreZ ? 0f : (float)(random.NextDouble() * 2.0 - 1.0) * size;
				points[i] = new Vector3((float)Math.Cos(rad) * size, (float)Math.Sin(rad) * size, z);
			}
			return p =>
			{
				float x = Mathf.Clamp01(p) * n;
				int i = Math.Min((int)x, n - 1);
				return points[i] + (points[i + 1] - points[i]) * (x - i);
			};
		}

		internal static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
				case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
				case Ease.InQuart: return t * t * t * t;
				case Ease.OutQuart: return 1f - (1f - t) * (1f - t) * (1f - t) * (1f - t);
				case Ease.OutFlash:
					// Three flashes to the end value and back, each dip shallower, ending at the end value.
					float x = t * 3f;
					int k = Math.Min((int)x, 2);
					float tri = k % 2 == 0 ? x - k : 1f - (x - k);
					return 1f - (1f - tri) * (1f - t);
				default: return 1f - (1f - t) * (1f - t); // OutQuad, DOTween's default ease
			}
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
		{
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}
		public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independent = isIndependentUpdate; return t; }
		public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween { t.independent = isIndependentUpdate; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
	}
}
