/*
 * Checks what the shared boot leaves running and a few flows on top of it. It covers every manager
 * existing with the main scene active, the profile surviving a pause and a reread of stored prefs,
 * scene switches recording the previous scene, and the back button reaching only the newest
 * listener. GameWorld.Boot boots the game only on the first call in the process, so every test
 * here shares one world. Each test therefore undoes what it changes, for example by loading the
 * main scene back or popping its listeners.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	public class BootTests
	{
		/// <summary>
		/// Runs before each test; after the first boot, GameWorld.Boot only re-runs
		/// CoreStaticSettings.Init when the main-thread instance is not a UnityMainThread.
		/// </summary>
		public BootTests()
		{
			GameWorld.Boot();
		}

		[Fact]
		public void ColdStartBuildsEveryManagerAndRoutesToTheMainScene()
		{
			MainManager main = MainManager.Instance;
			Assert.NotNull(main);
			Assert.NotNull(SingletonGameObjectManual<BalanceManager>.Instance);
			Assert.NotNull(Profile.Instance.AccountSettings);
			Assert.NotNull(ResourceManager.Instance);
			Assert.NotNull(main.FacebookController);
			Assert.NotNull(main.AccountInfo);
			Assert.NotNull(main.AnimalInfo);
			Assert.NotNull(main.TutorialStateInfo);
			Assert.NotNull(main.AnimalManager);
			Assert.NotNull(SingletonGameObjectManual<GameInput>.Instance);
			Assert.NotNull(SingletonGameObjectManual<SoundController>.Instance);
			Assert.NotNull(SingletonGameObjectManual<DebugMenu>.Instance);
			Assert.NotNull(MessageBoardManager.Instance);
			Assert.NotNull(main.PurchaseProcessor);
			Assert.NotNull(SingletonGameObject<AndroidBackButtonListener>.TryInstance);
			// LoadManager's own record and the engine's active scene must agree; the test relies
			// on each scene being named like its SceneNames member.
			Assert.Equal(LoadManager.MainSceneName, LoadManager.CurrentScene);
			Assert.Equal(LoadManager.MainSceneName.ToString(), SceneManager.GetActiveScene().name);
			// Nothing may have been recorded in EngineHost.Exceptions during boot.
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void MultiplayerManagerIsCreatedAndStarted()
		{
			Assert.True(MainManager.Instance.MultiplayerManager.IsStarted);
			Assert.Equal("127.0.0.1", MultiplayerManager.ServerUrl);
		}

		[Fact]
		public void PauseSavesTheProfileThatTheNextStartReadsBack()
		{
			AccountInfo account = MainManager.Instance.AccountInfo;
			// Read before adding, so the expectation is relative: a balance of 40 must read back
			// as 65.
			int coins = account.TamabuksCount;
			account.AddCoins(25, CoinSourceType.DailyReward);
			Profile.Instance.TutorialSettings.IsAnimalCreated = true;
			// The test never calls Save; pausing and resuming is what has to write the profile.
			EngineHost.ApplicationPause(true);
			EngineHost.ApplicationPause(false);

			// Reloading stored prefs and loading a fresh, reset Profile mimics the next start, so
			// the values can only come from what the pause wrote.
			EngineHost.ReloadPlayerPrefs();
			var restarted = new Profile();
			restarted.Reset();
			restarted.LoadFrom(new PlayerPrefsUnityObfImpl());
			Assert.Equal(coins + 25, restarted.AccountSettings.TamabaksCount);
			Assert.True(restarted.TutorialSettings.IsAnimalCreated);
		}

		[Fact]
		public void ScenesSwitchWithHistoryAndTheLoaderHoldsActivationUntilFull()
		{
			SceneNames main = LoadManager.MainSceneName;
			LoadManager.Load(SceneNames.MiniGames);
			EngineHost.Frame();
			Assert.Equal(SceneNames.MiniGames.ToString(), SceneManager.GetActiveScene().name);
			// A direct Load switches within one frame and records the scene it left as
			// PreviousScene.
			Assert.Equal((SceneNames.MiniGames, main), (LoadManager.CurrentScene, LoadManager.PreviousScene));

			// Going through the loader first activates SceneLoader, and only later the target
			// scene.
			LoadManager.LoadLevelFromLoader(SceneNames.Education, 50f);
			EngineHost.Frame();
			Assert.Equal(SceneNames.SceneLoader.ToString(), SceneManager.GetActiveScene().name);
			var service = Object.FindObjectOfType<LoadService>();
			// Reads the private m_InfoLabel by reflection; the tip must be filled and must not
			// still be a raw key starting with "loadtip_".
			string tip = ((UnityEngine.UI.Text)typeof(LoadService).GetField("m_InfoLabel", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(service)).text;
			Assert.False(string.IsNullOrEmpty(tip) || tip.StartsWith("loadtip_"));
			// After a second of game time the loader is still active, which shows activation is
			// held back.
			EngineHost.RunSeconds(1f);
			Assert.Equal(SceneNames.SceneLoader.ToString(), SceneManager.GetActiveScene().name);
			GameWorld.RunUntil(() => SceneManager.GetActiveScene().name == SceneNames.Education.ToString(), 5);
			// The loader scene is not recorded as previous; the scene before it, MiniGames, is.
			Assert.Equal(SceneNames.MiniGames, LoadManager.PreviousScene);

			LoadManager.ReloadCurrent();
			EngineHost.Frame();
			Assert.Equal(SceneNames.Education.ToString(), SceneManager.GetActiveScene().name);

			// Returns to the main scene so later tests start where boot left them.
			LoadManager.Load(main);
			EngineHost.Frame();
		}

		[Fact]
		public void BackButtonCallsOnlyTheTopmostListener()
		{
			var listener = SingletonGameObject<AndroidBackButtonListener>.Instance;
			int first = 0, second = 0;
			System.Action a = () => ++first, b = () => ++second;
			// Listeners are kept in order; a press of Escape reaches only the one added last, so b
			// counts and a does not.
			listener.AddListener(a);
			listener.AddListener(b);
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Assert.Equal((0, 1), (first, second));
			// Once b is popped, a becomes the topmost listener and receives the next press.
			listener.PopListener(b);
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Assert.Equal((1, 1), (first, second));
			// Popping a leaves the shared listener as this test found it.
			listener.PopListener(a);
		}
	}
}
