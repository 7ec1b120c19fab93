using System;
using System.Globalization;
using System.IO;
using System.Reflection;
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

		Boot(dataPath);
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

	/// <summary>
	/// Loads the boot scene: the engine starts afresh with its data in dataPath, and the Launcher
	/// wakes on the next frame.
	/// </summary>
	public static void Boot(string dataPath)
	{
		Directory.CreateDirectory(dataPath);
		// The servers are the stand-in on this machine unless the setting names others.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_ADDRESS")))
			Environment.SetEnvironmentVariable("GAME_SERVER_ADDRESS", "127.0.0.1:8080");

		EngineHost.Reset(dataPath, SceneNames.DogSplashLoader.ToString());
		SceneManager.sceneLoaded += OnSceneLoaded;

		// The boot scene's object: built inactive so that its scene value is set before Awake. The
		// release boot scene routes to the first level (m_isTest off).
		var boot = new GameObject("Launcher");
		boot.SetActive(false);
		Set(boot.AddComponent<Launcher>(), "m_isTest", false);
		boot.SetActive(true);
	}

	static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		Console.WriteLine("Scene loaded: " + scene.name);
		// The loader scenes' one object: the loading screen with its tip label and progress bar.
		if (scene.name == SceneNames.SceneLoader.ToString() || scene.name == SceneNames.EmptyLoader.ToString())
		{
			var loader = new GameObject("LoadService");
			loader.SetActive(false);
			LoadService service = loader.AddComponent<LoadService>();
			Set(service, "m_InfoLabel", new GameObject("Info").AddComponent<UnityEngine.UI.Text>());
			Set(service, "m_LoadingProgress", new GameObject("Progress").AddComponent<UnityEngine.UI.Image>());
			loader.SetActive(true);
		}
	}

	/// <summary>
	/// Sets a serialized field, as the engine does when it loads a scene object.
	/// </summary>
	static void Set(object component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(component, value);
	}
}
