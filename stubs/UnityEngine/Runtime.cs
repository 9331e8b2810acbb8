// Stand-in for Unity's Time, Input, Application, Screen, QualitySettings, Cursor and Debug, driven by the Engine class.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameStep = 1f / 60f;
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		public static float realtimeSinceStartup { get; internal set; }
		public static float timeSinceLevelLoad => time - levelLoadTime;
		public static int frameCount { get; internal set; }
		public static float timeScale { get; set; } = 1;
		internal static float levelLoadTime;

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0;
			frameCount = 0;
			timeScale = 1;
		}

		internal static void Advance()
		{
			frameCount++;
			// Every frame lasts exactly 1/60 second of unscaled time, whatever the wall clock did.
			// Unity measures the real time between frames, and realtimeSinceStartup in Unity is
			// also real time.
			deltaTime = FrameStep * timeScale;
			unscaledDeltaTime = FrameStep;
			time += deltaTime;
			unscaledTime += FrameStep;
			realtimeSinceStartup += FrameStep;
		}
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
		Mouse0 = 323, Mouse1, Mouse2,
		JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
	}

	// Keys come from the host (Engine.SetKeys); down and up are the changes since the last frame.
	public static class Input
	{
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), now = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

		internal static void NextFrame()
		{
			before = now;
			now = new HashSet<KeyCode>(held);
		}

		public static bool GetKey(KeyCode key) => now.Contains(key);
		public static bool GetKeyDown(KeyCode key) => now.Contains(key) && !before.Contains(key);
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }

	public static class Application
	{
		// The player setting, kept equal to the game's own AppVersion.
		public static string version => "01.00";
		public static string persistentDataPath { get; internal set; } = "";
		public static string temporaryCachePath { get; internal set; } = "";
		public static RuntimePlatform platform { get; internal set; } = RuntimePlatform.Android;
		public static bool isMobilePlatform { get; internal set; } = true;
		public static bool isEditor => false;
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// Only logs the address, whereas Unity opens it in the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Engine.Log("Application.OpenURL: " + url);

		public static void Quit()
		{
			Engine.Log("Application.Quit");
			Engine.QuitRequested = true;
			Engine.SendAll("OnApplicationQuit", null);
		}
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
		public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1920 by 1080, whereas Unity reports the real screen or window size.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
		public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRate = 60 };
		public static bool fullScreen { get; set; } = true;
	}

	public static class QualitySettings
	{
		static int vSync = 1;
		public static int vSyncCount { get => vSync; set => vSync = Mathf.Clamp(value, 0, 4); }
		internal static void Reset() { vSync = 1; }
	}

	public static class Cursor
	{
		public static bool visible { get; set; } = true;
	}

	// Prints through Engine.Log; Break pauses nothing here, it says so.
	public static class Debug
	{
		public static void Log(object message) => Engine.Log(Text(message));
		public static void Log(object message, Object context) => Engine.Log(Text(message));
		public static void LogFormat(string format, params object[] args) => Engine.Log(string.Format(format, args));
		public static void LogWarning(object message) => Engine.Log("Warning: " + Text(message));
		public static void LogError(object message) => Engine.Log("Error: " + Text(message));
		public static void LogException(Exception exception) => Engine.LogException(exception);
		public static void Break() => Engine.Log("Debug.Break");
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		static string Text(object message) => message == null ? "Null" : message.ToString();
	}
}
