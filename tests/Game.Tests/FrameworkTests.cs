/*
 * Exercises shared building blocks: lazy and manual singletons, a singleton that carries a
 * serialized asset, null-tolerant delegate calls, localisation fallbacks and a
 * PlayerPrefsUnityObfImpl round trip through a prefs reload. Each test runs after GameWorld.Boot,
 * so the engine host and services already exist.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	public class FrameworkTests
	{
		public FrameworkTests()
		{
			GameWorld.Boot();
		}

		/// <summary>
		/// Counts Init calls, so the test can show that Instance initialises only once; the
		/// expected count of 1 holds only if nothing else in the process reads Counted.Instance
		/// first.
		/// </summary>
		class Counted : Singleton<Counted>
		{
			public static int Inits;
			protected override void Init() { Inits++; }
		}

		/// <summary>
		/// Never created by reading Instance; only InitInstance creates it.
		/// </summary>
		class Manual : SingletonGameObjectManual<Manual> { }

		[Fact]
		public void SingletonsAreCreatedOnFirstReadOrOnlyByHand()
		{
			Assert.Same(Counted.Instance, Counted.Instance);
			Assert.Equal(1, Counted.Inits);

			var back = SingletonGameObject<AndroidBackButtonListener>.Instance;
			Assert.Same(back, SingletonGameObject<AndroidBackButtonListener>.TryInstance);

			Assert.Null(SingletonGameObjectManual<Manual>.Instance);
			SingletonGameObjectManual<Manual>.InitInstance();
			Manual manual = SingletonGameObjectManual<Manual>.Instance;
			Assert.NotNull(manual);
			// A second InitInstance while an instance exists has to throw.
			Assert.ThrowsAny<Exception>(() => SingletonGameObjectManual<Manual>.InitInstance());

			// Both component singletons live across scene loads.
			LoadManager.Load(LoadManager.MainSceneName);
			EngineHost.Frame();
			// Unity's bool conversion of an Object is false once it is destroyed, so true here
			// means both instances survived the scene load.
			Assert.True(manual && back);
		}

		[Fact]
		public void LoaderSingletonCarriesItsDataAsset()
		{
			var sound = SingletonGameObjectManual<SoundController>.Instance;
			// Reads the private m_GameMusic field by reflection to check that the controller's
			// serialized clip came with it.
			var music = (AudioClip)typeof(SoundController).GetField("m_GameMusic", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(sound);
			Assert.Equal("GameMusic", music.name);
		}

		[Fact]
		public void SafeInvokeSkipsAMissingSubscriber()
		{
			Action none = null;
			Action<int, string> two = null;
			// Null delegates with and without arguments must not throw.
			none.SafeInvoke();
			two.SafeInvoke(1, "a");
			int got = 0;
			two += (a, b) => got = a + b.Length;
			two.SafeInvoke(2, "abc");
			// 2 plus "abc".Length gives 5.
			Assert.Equal(5, got);
		}

		[Fact]
		public void LocalisationFallsBackToEnglishAndToTheKey()
		{
			var texts = Singleton<LocalizationService>.Instance;
			string saved = texts.Localization;
			try
			{
				// An unknown language: known keys fall back to English, unknown keys come back as
				// the key itself.
				texts.Localization = "Klingon";
				Assert.Equal("Yes", "Yes".Translate());
				Assert.Equal("no_such_key", texts.GetTextByKey("no_such_key"));
			}
			finally
			{
				// Puts the language back for other tests.
				texts.Localization = saved;
			}
		}

		[Fact]
		public void ObfuscatedPrefsKeepValuesAcrossARestartOfTheStore()
		{
			var prefs = new PlayerPrefsUnityObfImpl();
			var when = new DateTime(2020, 2, 29, 13, 5, 0, DateTimeKind.Utc);
			prefs.SetDateTime("fw_when", when);
			prefs.SetVector3("fw_pos", new Vector3(1, -2, 3.5f));
			prefs.SetBoolean("fw_flag", true);
			prefs.SetString("fw_name", "Rex");
			prefs.Save();

			// The reload and a new store instance make sure the values are read from storage, not
			// from the first instance.
			EngineHost.ReloadPlayerPrefs();
			var reread = new PlayerPrefsUnityObfImpl();
			Assert.Equal(when, reread.GetDateTime("fw_when"));
			Assert.Equal(new Vector3(1, -2, 3.5f), reread.GetVector3("fw_pos"));
			Assert.True(reread.GetBoolean("fw_flag"));
			Assert.Equal("Rex", reread.GetString("fw_name"));
			// A missing key returns the default that was passed in.
			Assert.Equal(7, reread.GetInt32("fw_missing", 7));
		}
	}
}
