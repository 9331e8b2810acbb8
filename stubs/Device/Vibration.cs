// Stand-in for the Vibration plug-in: the phone's vibrator; here it prints each request.
using UnityEngine;

public static class Vibration
{
	public static void Vibrate(long milliseconds)
	{
		Engine.Log("Vibration: vibrate " + milliseconds + " ms");
	}

	public static void VibrateHeavy()
	{
		Engine.Log("Vibration: vibrate heavy");
	}

	public static void StopVibration()
	{
		Engine.Log("Vibration: stop");
	}
}
