using System;
using UnityEngine;

public static class Utils
{
	public static bool AlmostEqualV3(Vector3 a, Vector3 b, float tolerance = 0.001f) {
		return FloatIsApproximately(a.x, b.x, tolerance) && FloatIsApproximately(a.y, b.y, tolerance) && FloatIsApproximately(a.z, b.z, tolerance);
	}

	public static bool FloatIsApproximately(float a, float b, float tolerance) {
		return Mathf.Abs(a - b) <= tolerance;
	}
}

public static class MathUtils
{
	// Steps index by dir and wraps it into 0..length-1.
	public static int CycleIndex(int length, int index, int dir) {
		return ((index + dir) % length + length) % length;
	}
}

/// <summary>
/// Wall-clock seconds, which go on while the app is closed.
/// </summary>
public static class ElapsedTime
{
	public static int GetCurrentTimeInSeconds() {
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	// Never negative, even when the clock was set back.
	public static int GetTimeSinceLastSaveInSeconds(int lastSaveTime) {
		return Math.Max(0, GetCurrentTimeInSeconds() - lastSaveTime);
	}
}
