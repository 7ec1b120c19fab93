using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays the engine's part for the boot scene, whose one object is the Launcher, and
/// runs the frame loop until the game quits or the given seconds have passed.
/// Usage: Player [data folder] [seconds]
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		string dataPath = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "PlayerData");
		float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 20f;
		Directory.CreateDirectory(dataPath);

		EngineHost.Reset(dataPath, SceneNames.DogSplashLoader.ToString());
		SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("Scene loaded: " + scene.name);

		new GameObject("Launcher").AddComponent<Launcher>();
		EngineHost.RunSeconds(seconds);
		if (!EngineHost.QuitRequested)
			EngineHost.ApplicationPause(true);
		EngineHost.ApplicationQuit();

		foreach (Exception exception in EngineHost.Exceptions)
			Console.WriteLine("Exception: " + exception);
		Console.WriteLine("Player stopped after " + Time.frameCount + " frames");

		// The game's network ticker runs on a foreground thread that never ends.
		Environment.Exit(EngineHost.Exceptions.Count == 0 ? 0 : 1);
		return 0;
	}
}
