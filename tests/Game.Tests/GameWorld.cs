using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.Tests
{
	/// <summary>
	/// The game booted once per test process, as the Player boots it; tests then build the objects a
	/// scene would hold and call the entry points a tap calls.
	/// </summary>
	public static class GameWorld
	{
		public static string DataPath { get; private set; }

		public static void Boot()
		{
			if (DataPath == null)
			{
				DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
				Program.Boot(DataPath);
				RunUntil(() => SceneManager.GetActiveScene().name == LoadManager.MainSceneName.ToString(), 30);
			}
			else if (!(WelmeTix.MainThread.Instance is UnityMainThread))
			{
				CoreStaticSettings.Init();
			}
		}

		public static void RunUntil(Func<bool> condition, float seconds = 10)
		{
			for (float time = 0; !condition(); time += 1f / 60f)
			{
				if (time > seconds)
					throw new TimeoutException("Not reached in " + seconds + " s of game time");
				EngineHost.Frame();
			}
		}

		public static T Build<T>(string name = null) where T : Component
		{
			return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
		}
	}
}
