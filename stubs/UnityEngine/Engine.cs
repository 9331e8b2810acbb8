// Stand-in for the Unity engine's player loop: the host-facing class that resets, builds scenes, feeds input and runs frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public float time; }

		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static bool inFrame, inEndOfFrame;
		static double fixedClock;

		public static TextWriter Output = Console.Out;
		public static List<string> LogLines = new List<string>();
		public static bool QuitRequested;
		public static event Action Resetting;
		public static event Action BeforeUpdate;
		public static event Action AfterUpdate;

		// A fresh engine: every object destroyed, time and keys back to the start, prefs read from dataPath.
		public static void Reset(string dataPath)
		{
			for (int pass = 0; pass < 3 && objects.Count > 0; pass++)
				foreach (GameObject g in objects.ToArray()) if (g.transform._parent == null) DestroyNow(g);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			pendingDestroy.Clear();
			pendingAwake.Clear();
			building = inFrame = inEndOfFrame = false;
			fixedClock = 0;
			Time.Reset();
			Input.held.Clear();
			Input.now.Clear();
			Input.before.Clear();
			QualitySettings.Reset();
			Cursor.visible = true;
			Screen.fullScreen = true;
			Application.targetFrameRate = -1;
			Directory.CreateDirectory(dataPath);
			Application.persistentDataPath = dataPath;
			Application.temporaryCachePath = Path.Combine(dataPath, "cache");
			Directory.CreateDirectory(Application.temporaryCachePath);
			PlayerPrefs.Load();
			SceneManager.Reset();
			Visibility.Reset();
			Physics2D.Reset();
			AudioSource.Reset();
			LogLines.Clear();
			QuitRequested = false;
			Resetting?.Invoke();
		}

		public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Step()
		{
			inFrame = true;
			try
			{
				Time.Advance();
				Input.NextFrame();
				AudioSource.Advance();
				foreach (MonoBehaviour b in behaviours.ToArray())
					if (b.live && !b.started && !b.destroyed) b.CallStart();
				float dt = Time.deltaTime;
				fixedClock += dt;
				// This runs every whole FrameStep that has built up, unlike Unity, which caps the
				// catch-up with Time.maximumDeltaTime.
				while (fixedClock >= Time.FrameStep - 1e-6)
				{
					fixedClock -= Time.FrameStep;
					Time.deltaTime = Time.FrameStep;
					SendAll("FixedUpdate", null);
					Physics2D.Simulate(Time.FrameStep);
					Time.deltaTime = dt;
				}
				BeforeUpdate?.Invoke();
				SendAll("Update", null);
				RunCoroutines(false);
				foreach (Invocation i in invokes.ToArray())
				{
					if (i.time > Time.time || !invokes.Remove(i) || i.owner.destroyed) continue;
					if (!i.owner.Has(i.method)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
					else i.owner.Send(i.method);
				}
				AfterUpdate?.Invoke();
				SendAll("LateUpdate", null);
				Visibility.Update();
				inEndOfFrame = true;
				RunCoroutines(true);
				inEndOfFrame = false;
				coroutines.RemoveAll(c => c.done);
				foreach ((Object obj, float time) d in pendingDestroy.ToArray())
					if (d.time <= Time.time) { pendingDestroy.Remove(d); DestroyNow(d.obj); }
				behaviours.RemoveAll(b => b.destroyed);
				SceneManager.RunPending();
			}
			finally { inFrame = inEndOfFrame = false; }
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (c.Ready(endOfFrame)) c.Advance();
		}

		// Sends a message to every started, active and enabled script.
		internal static void SendAll(string message, object arg)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
				if (b.live && (b.started || message.StartsWith("OnApplication")) && !b.destroyed) b.Send(message, arg);
		}

		public static void SetKeys(params KeyCode[] held) => Input.held = new HashSet<KeyCode>(held);

		// A touch on a button or toggle: it reaches only through an enabled event system, to an active, interactable target.
		public static bool Click(string objectName)
		{
			Selectable s = Reachable(objectName, typeof(Button), typeof(Toggle));
			if (s is Button b) b.onClick.Invoke();
			else if (s is Toggle t) t.isOn = !t.isOn;
			return s != null;
		}

		public static bool Slide(string objectName, float value)
		{
			Slider s = Reachable(objectName, typeof(Slider)) as Slider;
			if (s != null) s.value = value;
			return s != null;
		}

		static Selectable Reachable(string objectName, params Type[] types)
		{
			if (EventSystem.current == null) return null;
			foreach (GameObject g in objects.ToArray())
			{
				if (g.destroyed || g.name != objectName || !g.activeInHierarchy) continue;
				foreach (Type t in types)
					if (g.GetComponent(t) is Selectable s && s.IsInteractable()) return s;
			}
			return null;
		}

		public static void ApplicationPause(bool paused)
		{
			SendAll("OnApplicationPause", paused);
			SendAll("OnApplicationFocus", !paused);
		}

		public static void SetPlatform(RuntimePlatform platform, bool mobile)
		{
			Application.platform = platform;
			Application.isMobilePlatform = mobile;
		}

		// The "screen": each active object with its position, and what its UI parts show.
		public static string Dump()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform._parent == null) DumpTree(g, 0, sb);
			return sb.ToString();
		}

		static void DumpTree(GameObject g, int depth, StringBuilder sb)
		{
			if (!g.activeInHierarchy) return;
			Vector3 p = g.transform.position;
			sb.Append(' ', depth * 2).Append(g.name).Append(string.Format(" ({0:0.##}, {1:0.##})", p.x, p.y));
			foreach (Component c in g.components)
			{
				if (!c.live) continue;
				if (c is Text text) sb.Append(" text=\"").Append(text.text).Append('"');
				else if (c is Image image) sb.Append(" image").Append(image.sprite != null ? "=" + image.sprite.name : "");
				else if (c is SpriteRenderer sprite) sb.Append(" sprite").Append(sprite.sprite != null ? "=" + sprite.sprite.name : "");
				else if (c is Button button) sb.Append(" button").Append(button.IsInteractable() ? "" : "(off)");
				else if (c is Toggle toggle) sb.Append(" toggle=").Append(toggle.isOn ? "on" : "off").Append(toggle.IsInteractable() ? "" : "(off)");
				else if (c is Slider slider) sb.Append(string.Format(" slider={0:0.##}", slider.value)).Append(slider.IsInteractable() ? "" : "(off)");
				else if (c is Camera camera) sb.Append(camera.orthographic ? string.Format(" camera size={0:0.##}", camera.orthographicSize) : " camera perspective");
			}
			sb.Append('\n');
			foreach (Transform child in g.transform.children.ToArray()) DumpTree(child.go, depth + 1, sb);
		}

		public static void Log(string message)
		{
			string line = "[frame " + Time.frameCount + "] " + message;
			Output.WriteLine(line);
			LogLines.Add(line);
		}
	}
}
