/*
 * Runs UI flows whose answers come back on a later frame: the settings Facebook toggle, the first
 * voice command's permission board, store prices in the coin shop, and friends on the level map.
 * Each test sets Facebook test users or friends, permission or tutorial flags, and restores them
 * in finally or in Dispose. The level-map test writes friends' levels to the game server over
 * HTTP, then waits for the map to fill in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// Jobs that rest on the stand-ins answering as the real services do (a later frame, their own
	/// data); friends' levels on the level map, with the servers' stand-in running.
	/// </summary>
	public class StandInTests : IClassFixture<GameServerProcess>, IDisposable
	{
		readonly UiTests ui = new UiTests();
		static FacebookController Facebook => MainManager.Instance.FacebookController;
		static T Get<T>(object o, string field) => UiTests.Get<T>(o, field);

		/// <summary>
		/// Takes the server fixture shared across this class's tests; the body needs nothing from
		/// it.
		/// </summary>
		public StandInTests(GameServerProcess server)
		{
		}

		public void Dispose()
		{
			// Clears the Facebook test user and friends and logs out, so no test starts already
			// logged in.
			FB.TestUserId = null;
			FB.TestFriends.Clear();
			Facebook.Logout();
			ui.Dispose();
		}

		[Fact]
		public void TheSettingsFacebookToggleIsLockedOnlyUntilTheLoginAnswers()
		{
			ui.Menu();
			var panel = ui.Scene<SettingsPanel>("SettingsPanel", p =>
				UiTests.Set(p, "m_panels", Enumerable.Range(0, 5).Select(i => UiTests.Child<RectTransform>(p, "Panel" + i).gameObject).ToArray()));
			EngineHost.Frame();
			var toggle = Get<Toggle>(panel, "FacebookToggle");

			toggle.isOn = true; // the login dialog is cancelled
			// The toggle is locked while the login is pending.
			Assert.False(toggle.interactable);
			EngineHost.Frame();
			// One frame later the cancelled login has answered: the toggle unlocks and turns
			// itself off.
			Assert.Equal((true, false, false), (toggle.interactable, toggle.isOn, Facebook.IsLoggedIn));

			FB.TestUserId = "1001";
			toggle.isOn = true;
			EngineHost.Frame();
			Assert.Equal((true, true, true), (toggle.interactable, toggle.isOn, Facebook.IsLoggedIn));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void AFirstVoiceCommandExplainsTheSpeechPermissionOnceAndRemembersTheAnswer()
		{
			var menu = ui.Menu(m =>
			{
				var bonesInfo = Get<PanelAnimationUI>(m, "m_bonesInfo");
				foreach (var e in new[] { "OnShowPanel", "OnHidePanel" }) UiTests.Set(bonesInfo, e, new UnityEngine.Events.UnityEvent());
			});
			var mic = Get<AnimalSpeechRecognizer>(menu, "m_recognizer");
			bool warning = Profile.Instance.TutorialSettings.IsNeedShowEducationWarning;
			// The education warning is turned off, so the only board the voice command can open is
			// the permission one.
			Profile.Instance.TutorialSettings.IsNeedShowEducationWarning = false;
			PermissionChecker.Undecided.Add("SpeechRecognition"); // a fresh install: not asked yet
			// Feeds the recognizer the words and taps the microphone button.
			void Say(string words)
			{
				KKSpeech.SpeechRecognizer.FeedText(words);
				UiTests.Tap(mic.Button);
			}
			try
			{
				Say("sit");
				Assert.Equal(MessageBoardType.AcceptPermissionSpeech, MessageBoardManager.Instance.CurrentMsgType);
				UiTests.Tap(Get<Button>(UiTests.Board.GetComponent<MessageBoardView>(), "m_okButton"));
				EngineHost.RunFrames(2);
				Assert.True(PermissionChecker.Instance.IsSpeechRecognitionPermission);
				Assert.False(MessageBoardManager.Instance.IsShowing);

				// The permission is granted now, so a second command must show no board.
				Say("sit");
				EngineHost.RunFrames(2);
				Assert.False(MessageBoardManager.Instance.IsShowing);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				PermissionChecker.Undecided.Clear();
				Profile.Instance.TutorialSettings.IsNeedShowEducationWarning = warning;
			}
		}

		[Fact]
		public void TheCoinShopShowsEachPacksPriceFromTheStore()
		{
			var panel = ShopTests.OpenShop(p => p.OpenCoinShopOnStart());
			var items = Get<List<CoinsShopItem>>(Get<ShopCoinView>(panel, "m_coinView"), "m_coinsList");
			// Each pack's price label shows the price the store reports, in list order.
			Assert.Equal(new[] { "$0.99", "$4.99" }, items.Select(i => Get<Text>(i, "m_priceText").text));
			ShopTests.Close(panel);
			// This class's Dispose does not destroy the window controller, so it is destroyed
			// here.
			Object.Destroy(WindowController.runtime.gameObject);
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The level map opened as the menu opens it, waiting for what comes from the network.</summary>
		ExperienceLevelUI OpenMap(int friends)
		{
			var windows = WindowController.runtime ?? ui.Windows();
			var map = windows.ShowWindow(WindowName.LevelMapPanel).GetComponent<ExperienceLevelUI>();
			// Polls, sleeping 1 ms a turn, until at least the given number of friend markers
			// appear; with 0 the condition holds at once.
			GameWorld.RunUntil(() => { Thread.Sleep(1); return map.GetComponentsInChildren<ExperienceLevelUser>().Length >= friends; }, 30);
			// The extra frames let the map lay out and show any further markers.
			EngineHost.RunFrames(10);
			return map;
		}

		/// <summary>
		/// Reads the names shown under the map's child for that level.
		/// </summary>
		static string[] FriendsOn(ExperienceLevelUI map, int level) => map.transform.Find("Levels/" + level)
			.GetComponentsInChildren<ExperienceLevelUser>().Select(u => Get<Text>(u, "m_nameText").text).ToArray();

		[Fact]
		public void TheLevelMapShowsFacebookFriendsOnTheirLevels()
		{
			var animal = MainManager.Instance.AnimalInfo;
			int level = animal.AnimalLevel;
			using (var http = new HttpClient())
				foreach (var (id, friendLevel) in new[] { ("6006", 2), ("7007", 5) })
					http.PostAsync("http://127.0.0.1:8080/user/set_level.php", new FormUrlEncodedContent(new Dictionary<string, string>
						{ { "fb_id", id }, { "fb_token", "token" }, { "level", friendLevel.ToString() } })).Result.EnsureSuccessStatusCode();
			FB.TestFriends.Add(new TestFriend { Id = "6006", Name = "Anna", PictureUrl = "missing-6006.png" });
			FB.TestFriends.Add(new TestFriend { Id = "7007", Name = "Boris", PictureUrl = "missing-7007.png" });
			FB.TestFriends.Add(new TestFriend { Id = "8008", Name = "Clara", PictureUrl = "missing-8008.png" });
			try
			{
				animal.AnimalLevel = 3;
				ui.Scene<FakeKudanController>("ARController");
				var map = OpenMap(0);
				// Before login the map shows no friends.
				Assert.Empty(map.GetComponentsInChildren<ExperienceLevelUser>());
				map.HideWindow();

				FB.TestUserId = "5005";
				Facebook.Login();
				EngineHost.Frame();
				map = OpenMap(2);
				Assert.Equal(new[] { "Anna" }, FriendsOn(map, 2));
				Assert.Equal(new[] { "Boris" }, FriendsOn(map, 5));
				// Only the two friends with levels on the server are placed, each on their own
				// level.
				Assert.Equal(2, map.GetComponentsInChildren<ExperienceLevelUser>().Length);
				map.HideWindow();
				EngineHost.Frame();
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				animal.AnimalLevel = level;
				if (WindowController.runtime) Object.Destroy(WindowController.runtime.gameObject);
				EngineHost.Frame();
			}
		}
	}
}
