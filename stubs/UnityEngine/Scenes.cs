// Stand-in for Unity's SceneManager: scenes are builders the host registers; loads run at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		internal void Complete() { isDone = true; }
	}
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
		static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
		static string active = "";

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		internal static void Register(string name, Action build) => builders[name] = build;

		internal static void Reset()
		{
			pending.Clear();
			sceneLoaded = null;
			active = "";
		}

		public static Scene GetActiveScene() => new Scene { name = active };

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return; }
			Queue(sceneName, mode, new AsyncOperation());
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (!builders.ContainsKey(sceneName)) { Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings."); return null; }
			AsyncOperation op = new AsyncOperation();
			Queue(sceneName, mode, op);
			return op;
		}

		// A load waits for the end of the frame; with no frame running it happens at once.
		static void Queue(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			pending.Add((sceneName, mode, op));
			if (!Engine.inFrame) RunPending();
		}

		internal static void RunPending()
		{
			foreach (var p in pending.ToArray())
			{
				pending.Remove(p);
				Load(p.name, p.mode, p.op);
			}
		}

		// Single mode first destroys every root object not kept by DontDestroyOnLoad.
		static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject g in Engine.objects.ToArray())
					if (!g.destroyed && g.transform.parent == null && !g.kept) Engine.DestroyNow(g);
				active = sceneName;
				Time.levelLoadTime = Time.time;
			}
			Engine.Build(builders[sceneName]);
			op.Complete();
			sceneLoaded?.Invoke(new Scene { name = sceneName }, mode);
		}
	}
}
