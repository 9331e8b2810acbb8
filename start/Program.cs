// The start: does the engine's part. Builds the scenes in code, feeds typed input in and runs frames.
using System;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Runner
{
	public const string BootScene = "MainMenu";
	static InputDevice _gamepad;

	/// <summary>A fresh engine with the scenes registered, started in the given scene (default: the main menu).</summary>
	public static void Boot(string scene = null, bool standalone = false, string dataPath = null)
	{
		Engine.Reset(dataPath ?? Path.Combine(Path.GetTempPath(), "necro-" + Guid.NewGuid().ToString("N")));
		Engine.SetPlatform(standalone ? RuntimePlatform.WindowsPlayer : RuntimePlatform.Android, !standalone);
		_gamepad = null;
		Scenes.Register();
		// Past the demo wall only with the full game, as play itself holds there.
		if (scene != null && scene != BootScene && scene != "Level2" && scene != "Debug" && !GameSettings.IsGameUnlocked)
		{
			Engine.Output.WriteLine("The full game is needed to start in " + scene + ": starting the main menu.");
			scene = null;
		}
		if (scene == null || scene == BootScene)
		{
			SceneManager.LoadScene(BootScene);
		}
		else
		{
			// Starting in a level: the level's scene with the persistent managers, then the game's own start.
			Scenes.StartInLevel(scene);
		}
		Engine.Step();
	}

	/// <summary>Runs one line of typed input; false once the game should stop.</summary>
	public static bool Command(string line)
	{
		string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
		{
			return true;
		}
		int frames;
		switch (words[0])
		{
			case "quit":
				return false;
			case "dump":
				Engine.Output.Write(Engine.Dump());
				break;
			case "click":
				if (!Engine.Click(words[1])) Engine.Output.WriteLine("nothing to click: " + words[1]);
				Engine.Step();
				break;
			case "slide":
				if (!Engine.Slide(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture))) Engine.Output.WriteLine("nothing to slide: " + words[1]);
				Engine.Step();
				break;
			case "device":
				if (words[1] == "attach" && _gamepad == null)
				{
					_gamepad = new InputDevice("Gamepad");
					InputManager.AttachDevice(_gamepad);
				}
				else if (words[1] == "detach" && _gamepad != null)
				{
					InputManager.DetachDevice(_gamepad);
					_gamepad = null;
				}
				Engine.Step();
				break;
			case "app":
				Engine.ApplicationPause(words[1] == "pause");
				Engine.Step();
				break;
			default:
				if (!int.TryParse(words[0], out frames))
				{
					Engine.Output.WriteLine("unknown command: " + line);
					break;
				}
				Engine.SetKeys(words.Skip(1).Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray());
				Engine.Run(frames);
				Engine.SetKeys();
				break;
		}
		return !Engine.QuitRequested;
	}

	public static void Main(string[] args)
	{
		bool standalone = args.Contains("--standalone");
		string[] rest = args.Where(a => a != "--standalone").ToArray();
		Boot(rest.Length > 0 ? rest[0] : null, standalone, rest.Length > 1 ? rest[1] : null);
		string line;
		while ((line = Console.ReadLine()) != null && Command(line))
		{
		}
	}
}
