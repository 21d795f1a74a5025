using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the game as the start joins it: the start's scene builders, the engine driver, commands as typed into the start.
public static class Play
{
	/// <summary>
	/// Shared by every test and cleared on each Start; this only works because the assembly
	/// attribute above runs the tests one at a time.
	/// </summary>
	public static readonly List<string> lines = new List<string>();

	public static string NewData()
	{
		// A fresh folder per call, so each test starts from empty save data unless it passes its
		// own folder back in.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	// starts (or restarts, on the same data folder) the game at a scene
	public static string Start(string scene, bool debugBuild = false, string data = null)
	{
		data = data ?? NewData();
		lines.Clear();
		Driver.output = l => lines.Add(l);
		Host.Start(scene, data, debugBuild);
		return data;
	}

	// a player saved in the first slot as the latest, then continued from the title as a player would
	public static string Continue(Player player, string data = null)
	{
		data = Start("SaveLoadScene", false, data);
		SharedData.newPlayer(player, 0);
		GlobalStatus.sharedInstance.latestSaveIndex = 0;
		GlobalStatus.Save();
		Start("SaveLoadScene", false, data);
		Do("wait 3; tap tap to start; wait 1; tap continue; wait 1.5");
		return data;
	}

	public static void Do(string commands)
	{
		// Only "; " with the space is split, so a test's one-line script reaches the host one
		// command per line.
		Host.Run(new StringReader(commands.Replace("; ", "\n")));
	}

	public static bool Saw(string text)
	{
		return lines.Any(l => l.Contains(text));
	}

	public static void Expect(string text)
	{
		Assert.True(Saw(text), "expected \"" + text + "\" in:\n" + string.Join("\n", lines.TakeLast(60)));
	}

	public static string Scene
	{
		get { return Application.loadedLevelName; }
	}
}
