// Stand-in for More Effective Coroutines (MovementEffects.Timing): runs IEnumerator<float> coroutines each frame, with tags and waits.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
	public static class Timing
	{
		class Routine
		{
			public IEnumerator<float> body;
			public string tag;
			public float resumeAt;
			public int lastFrame;
			public bool killed;
		}

		static readonly List<Routine> routines = new List<Routine>();

		// Yielded to resume on the next frame.
		public const float WaitForOneFrame = 0f;

		static Timing()
		{
			Engine.AfterUpdate += Update;
			Engine.Resetting += routines.Clear;
		}

		// The first step runs at once; then it resumes once Time.time reaches the value it yields (never in the same frame).
		public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag = null)
		{
			Routine r = new Routine { body = coroutine, tag = tag };
			routines.Add(r);
			Step(r);
			return coroutine;
		}

		// The number of seconds on scaled time, as the value to yield.
		public static float WaitForSeconds(float waitTime)
		{
			return Time.time + waitTime;
		}

		public static void CallDelayed(float delay, Action action)
		{
			RunCoroutine(Delayed(delay, action));
		}

		static IEnumerator<float> Delayed(float delay, Action action)
		{
			yield return WaitForSeconds(delay);
			action();
		}

		public static int KillCoroutines(string tag)
		{
			int n = 0;
			foreach (Routine r in routines.ToArray())
			{
				if (r.tag == tag)
				{
					r.killed = true;
					routines.Remove(r);
					n++;
				}
			}
			return n;
		}

		static void Step(Routine r)
		{
			r.lastFrame = Time.frameCount;
			bool more;
			try
			{
				more = r.body.MoveNext();
			}
			catch (Exception e)
			{
				more = false;
				Debug.LogException(e);
			}
			if (more && !r.killed) r.resumeAt = r.body.Current;
			else
			{
				r.killed = true;
				routines.Remove(r);
			}
		}

		static void Update()
		{
			foreach (Routine r in routines.ToArray())
			{
				if (!r.killed && r.lastFrame < Time.frameCount && r.resumeAt <= Time.time) Step(r);
			}
		}
	}
}
