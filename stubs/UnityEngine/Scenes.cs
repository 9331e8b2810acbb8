// Stand-in for Unity's SceneManager: scenes are builders the host registers; loads run at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction { }
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<(string name, LoadSceneMode mode)> pending = new List<(string, LoadSceneMode)>();
		static string active = "";

		internal static void Register(string name, Action build) => builders[name] = build;

		internal static void Reset()
		{
			pending.Clear();
			active = "";
		}

		public static Scene GetActiveScene() => new Scene { name = active };

		// A load waits for the end of the frame; with no frame running it happens at once.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return; }
			pending.Add((sceneName, mode));
			if (!Engine.inFrame) RunPending();
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			LoadScene(sceneName, mode);
			return new AsyncOperation();
		}

		internal static void RunPending()
		{
			foreach (var p in pending.ToArray())
			{
				pending.Remove(p);
				Load(p.name, p.mode);
			}
		}

		// Single mode first destroys every root object not kept by DontDestroyOnLoad.
		static void Load(string sceneName, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in Engine.objects.ToArray())
					if (!g.destroyed && g.transform.parent == null && !g.kept) Engine.DestroyNow(g);
				active = sceneName;
				Time.levelLoadTime = Time.time;
			}
			Engine.Build(builders[sceneName]);
		}
	}
}
