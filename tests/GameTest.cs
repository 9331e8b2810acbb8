// Test helpers: each test boots a fresh engine with its own data folder, as the start does.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "necro-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Engine.Output = TextWriter.Null;
	}

	/// <summary>Boots the start's scenes in a scene (default: the main menu), then runs the typed input lines.</summary>
	protected void Boot(string scene = null, bool standalone = false, params string[] input)
	{
		Runner.Boot(scene, standalone, DataPath);
		Type(input);
	}

	protected void Type(params string[] input)
	{
		foreach (string line in input)
		{
			Runner.Command(line);
		}
	}

	/// <summary>The store's answer to a paid purchase: only a test's own call pays.</summary>
	protected static void Pay(string product)
	{
		UnityEngine.Purchasing.UnityPurchasing.SimulatePaidPurchase(product);
	}

	protected static bool Logged(string text)
	{
		return Engine.LogLines.Any(l => l.Contains(text));
	}

	protected static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	public void Dispose()
	{
		Engine.Reset(DataPath);
		Directory.Delete(DataPath, true);
	}
}
