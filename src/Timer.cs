using System;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// Calls back once after some seconds of game (scaled) time, unless destroyed first.
/// </summary>
public class Timer
{
	private bool _destroyed;

	public static Timer Countdown(float seconds, Action onDone) {
		Timer timer = new Timer();
		Timing.RunCoroutine(timer.Run(seconds, onDone));
		return timer;
	}

	public void Destroy() {
		_destroyed = true;
	}

	private IEnumerator<float> Run(float seconds, Action onDone) {
		yield return Timing.WaitForSeconds(seconds);
		if (!_destroyed && onDone != null)
			onDone();
	}
}
