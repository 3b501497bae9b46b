using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the scene that the start builds, as a player would, with a fresh save folder per test.
/// </summary>
public abstract class TestGame : IDisposable
{
	protected readonly List<string> Log = new List<string>();
	protected readonly string SaveFolder;

	protected TestGame()
	{
		SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Engine.LogHandler = line => Log.Add(line);
		UnityEngine.Random.InitState(1);
		Host.Start(SaveFolder);
	}

	public void Dispose()
	{
		Engine.LogHandler = Console.WriteLine;
		if (Directory.Exists(SaveFolder))
			Directory.Delete(SaveFolder, true);
	}

	/// <summary>Types the commands, one a line.</summary>
	protected void Do(params string[] commands)
	{
		foreach (string command in commands)
			Host.Execute(command);
	}

	/// <summary>A new player's first run: the tutorial, then the first level once it is built.</summary>
	protected void StartRun()
	{
		Do("click StartGameButton", "click TutorialPanel", "wait 2.5");
	}

	/// <summary>Starts the scene again in the same save folder, as a new launch of the program.</summary>
	protected void Relaunch()
	{
		Host.Start(SaveFolder);
	}

	protected static PlayerController Player
	{
		get
		{
			GameObject go = GameObject.FindWithTag("Player");
			return go == null ? null : go.GetComponent<PlayerController>();
		}
	}

	protected static GameController Game
	{
		get { return Singleton<GameController>.Instance; }
	}

	protected static bool Shown(string name)
	{
		GameObject go = null;
		foreach (GameObject candidate in Engine.SceneObjects())
		{
			if (candidate.name == name && candidate.activeInHierarchy)
				go = candidate;
		}
		return Host.IsShown(go);
	}

	protected bool Logged(string text)
	{
		return Log.Exists(line => line.Contains(text));
	}
}
