using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	/// <summary>
	/// Issue 10's remaining jobs: the profile's other stores, experience and level rewards, the daily
	/// reward, notifications, belly rub and need tips.
	/// </summary>
	public class ProgressTests : IDisposable
	{
		readonly List<GameObject> built = new List<GameObject>();

		public ProgressTests()
		{
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			MessageBoardManager.Instance.TryCloseMessage();
			ExperienceManager.Instance.LevelChangedFlag = false;
		}

		public void Dispose()
		{
			foreach (var go in built) UnityEngine.Object.Destroy(go);
			EngineHost.Frame();
		}

		static AnimalInfo Info => MainManager.Instance.AnimalInfo;
		static AccountInfo Account => MainManager.Instance.AccountInfo;

		// ---- profile (§2)

		[Fact]
		public void TheOtherStoresKeepTheWholeProfileAcrossARestart()
		{
			string file = Path.Combine(Application.persistentDataPath, "EditorPlayerPrefs.bin");
			byte[] Written(Profile profile)
			{
				PlayerPrefsEditorImpl.DeleteEditorData();
				profile.SaveTo(new PlayerPrefsEditorImpl());
				return File.ReadAllBytes(file);
			}
			Profile Restarted(Func<PlayerPrefsImpl> store)
			{
				var restarted = new Profile();
				restarted.Reset();
				restarted.LoadFrom(store());
				return restarted;
			}
			// The saved game with values of every kind changed from their defaults.
			var game = Restarted(() => new PlayerPrefsUnityObfImpl());
			game.AccountSettings.TamabaksCount = 123;
			game.AccountSettings.Localization = "Russian";
			game.ApplicationSettings.MusicVolume = 0.25f;
			game.AnimalInfoSettings.AnimalBehaviourSettings.AnimalLevel = 7;
			game.AnimalInfoSettings.IsAgePermanent = true;
			game.DailyRewardSettings.FirstDayUse = new DateTime(2020, 2, 29, 13, 5, 0);
			game.TutorialSettings[TutorialStateType.T_3] = true;
			try
			{
				byte[] saved = Written(game);
				var fromFile = Restarted(() => new PlayerPrefsEditorImpl());
				Assert.Equal((123, "Russian"), (fromFile.AccountSettings.TamabaksCount, fromFile.AccountSettings.Localization));
				Assert.Equal(saved, Written(fromFile));

				game.SaveTo(new PlayerPrefsUnityImpl());
				EngineHost.ReloadPlayerPrefs();
				Assert.Equal(saved, Written(Restarted(() => new PlayerPrefsUnityImpl())));
			}
			finally
			{
				PlayerPrefsEditorImpl.DeleteEditorData();
				Profile.Instance.Save(); // the game's own values back in its store
			}
		}
	}
}
