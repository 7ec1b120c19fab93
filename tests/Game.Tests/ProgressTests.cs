/*
 * Tests for the game's progress features, each driven through the live singletons: experience and
 * level rewards, the daily reward, notifications, belly rubbing, need tips, the clothes quest, and
 * saving the profile. Because the singletons persist from one test to the next, each test copies
 * the state it changes into a tuple, or into the Wallet closure for currency, and puts it back in
 * its finally block. The constructor boots the world and clears leftovers from earlier tests.
 * Dispose destroys every GameObject recorded in built.
 */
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
	/// The profile's other stores, experience and level rewards, the daily
	/// reward, notifications, belly rub, need tips, celebrations and the rub and clothes quests.
	/// </summary>
	public class ProgressTests : IDisposable
	{
		/// <summary>
		/// Collects objects made through Build, VirtualRoom and the tip panel so Dispose can
		/// destroy them. Objects made inside PetTests or UiTests are left to those helpers' own
		/// Dispose.
		/// </summary>
		readonly List<GameObject> built = new List<GameObject>();

		/// <summary>
		/// The exception log is cleared after Boot, so each test's
		/// Assert.Empty(EngineHost.Exceptions) sees only what its own steps raised.
		/// LevelChangedFlag is reset so a level-up left by an earlier test does not open the map or
		/// reward popup.
		/// </summary>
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
			// Unity's Destroy only takes effect at the end of a frame, so one frame runs here to
			// remove the objects before the next test boots.
			EngineHost.Frame();
		}

		/// <summary>
		/// These are read on every use, so they always follow the instances MainManager currently
		/// holds.
		/// </summary>
		static AnimalInfo Info => MainManager.Instance.AnimalInfo;
		static AccountInfo Account => MainManager.Instance.AccountInfo;

		/// <summary>Puts coins, bones, food and potions back as they were after rewards granted them.</summary>
		static Action Wallet()
		{
			// Captures coins, bones and the count of every food and potion type BalanceManager
			// lists, and returns a closure that restores them. Coins are put back by adding the
			// difference: captured 50 and now 62 gives AddCoins(-12).
			int coins = Account.TamabuksCount, bones = Info.BonesCount;
			var foods = BalanceManager.Instance.FoodTypes.ToDictionary(f => f, f => Info[f]);
			var potions = BalanceManager.Instance.PotionTypes.ToDictionary(p => p, p => Info[p]);
			return () =>
			{
				Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
				Info.BonesCount = bones;
				foreach (var f in foods) Info[f.Key] = f.Value;
				foreach (var p in potions) Info[p.Key] = p.Value;
			};
		}

		/// <summary>
		/// The built component's GameObject is recorded so Dispose destroys it.
		/// </summary>
		T Build<T>(string name = null) where T : Component
		{
			var c = GameWorld.Build<T>(name);
			built.Add(c.gameObject);
			return c;
		}

		/// <summary>The virtual room's AR controller, whose room camera always has the dog placed.</summary>
		FakeKudanController VirtualRoom()
		{
			// The root and the camera root stay inactive while PetTests.Set fills their private
			// fields. Their components then see the fields already set when the objects are
			// activated, root first and camera root second.
			var go = new GameObject("FakeKudan");
			go.SetActive(false);
			built.Add(go);
			var fake = go.AddComponent<FakeKudanController>();
			var cameraRoot = new GameObject("CameraRoot");
			cameraRoot.SetActive(false);
			cameraRoot.transform.SetParent(go.transform);
			var roomCamera = cameraRoot.AddComponent<ARRoomCameraController>();
			PetTests.Set(roomCamera, "m_animator", cameraRoot.AddComponent<Animator>());
			var room = new GameObject("Room");
			room.transform.SetParent(go.transform);
			PetTests.Set(fake, "m_cameraRoot", cameraRoot);
			PetTests.Set(fake, "m_roomRoot", room);
			PetTests.Set(fake, "m_roomCameraController", roomCamera);
			go.SetActive(true);
			cameraRoot.SetActive(true);
			return fake;
		}

		// ---- experience and levels

		[Fact]
		public void LevelUpOpensTheMapThenTheRewardPopupThatGrantsTheLevelsReward()
		{
			var settings = Profile.Instance.AnimalInfoSettings;
			// Level, age, experience, the permanent-age setting and tutorial step 21 are saved and
			// restored together in the finally block.
			var saved = (Info.AnimalLevel, Info.MaxAnimalLevel, Info.AnimalAge, Info.AnimalExperience, settings.IsAgePermanent, Profile.Instance.TutorialSettings[TutorialStateType.T_21]);
			var restoreWallet = Wallet();
			var windows = Build<WindowController>();
			var menu = Build<UnityEngine.UI.GraphicRaycaster>("MainGameUI");
			var pets = new PetTests();
			try
			{
				var pet = pets.SpawnPet();
				VirtualRoom();
				(Info.AnimalLevel, Info.AnimalAge, Info.AnimalExperience, settings.IsAgePermanent) = (4, AnimalAge.Puppy, 100, false);
				Profile.Instance.TutorialSettings[TutorialStateType.T_21] = false;
				// These baselines are taken after the level is set, so the later assertion
				// measures only what level 5's reward adds.
				int coins = Account.TamabuksCount, bones = Info.BonesCount, potions = Info[(PotionType)2];
				// Level 4 with 100 experience goes past the 105 needed, so the dog reaches level 5
				// and keeps the excess: 110 - 105 = 5.
				ExperienceManager.Instance.AddExperience(ExperienceType.Action); // 110 of 105
				Assert.Equal((5, 5, true), (Info.AnimalLevel, Info.AnimalExperience, ExperienceManager.Instance.LevelChangedFlag));

				// Showing the map is deferred, so the loop runs frames until a window appears,
				// giving up after 1.
				GameWorld.RunUntil(() => windows.CurrentWindow != null, 1);
				var map = Assert.IsType<ExperienceLevelUI>(windows.CurrentWindow);
				// The map opened by a level-up has its Profile button disabled.
				Assert.False(map.transform.Find("Profile").GetComponent<UnityEngine.UI.Button>().enabled);
				map.OpenLegalPanel();
				var legal = map.GetComponentInChildren<LegalPanelView>();
				Assert.Equal("Privacy policy and terms of use", legal.LegalText.text);
				legal.Close();
				EngineHost.Frame();
				Assert.Null(map.GetComponentInChildren<LegalPanelView>());

				// The map closes itself after 3 s and the reward popup grants level 5's reward.
				GameWorld.RunUntil(() => windows.CurrentWindow is LevelRewardPopup, 4);
				// By the time the popup is current, the reward has already been granted and the
				// flag cleared, as the next asserts show.
				var popup = windows.CurrentWindow;
				// Level 5's reward is traced as +10 coins, +5 bones and +1 of potion type 2.
				Assert.Equal((coins + 10, bones + 5, potions + 1), (Account.TamabuksCount, Info.BonesCount, Info[(PotionType)2]));
				Assert.False(ExperienceManager.Instance.LevelChangedFlag);
				Assert.Equal("5", popup.transform.Find("Level").GetComponent<UnityEngine.UI.Text>().text);
				Assert.Equal("+10", popup.transform.Find("Rewards/Coins/Count").GetComponent<UnityEngine.UI.Text>().text);
				popup.HideWindow();
				Assert.Null(windows.CurrentWindow);
				Assert.Equal(AnimalBehaviourType.LevelUp, pet.CurrentBehaviour.BehaviourType); // the dog celebrates
				Assert.False(menu.enabled); // before the tutorial's step 21 the menu waits

				// The map has a place for every level, the last one too.
				Info.AnimalLevel = BalanceManager.Instance.MaxAnimalLevel - 1;
				windows.ShowWindow(WindowName.LevelMapPanel);
				EngineHost.Frame();
				Assert.Empty(EngineHost.Exceptions);
				windows.CloseCurrentWindow();

				// A permanent age stops experience at the last level of the age; else the dog grows up.
				settings.IsAgePermanent = true;
				(Info.AnimalLevel, Info.AnimalExperience) = (9, 295);
				// At level 9 with 295 experience and a permanent age, experience stops at 300, and
				// the level and the Puppy age stay.
				ExperienceManager.Instance.AddExperience(ExperienceType.Action);
				Assert.Equal((9, 300, AnimalAge.Puppy), (Info.AnimalLevel, Info.AnimalExperience, Info.AnimalAge));
				settings.IsAgePermanent = false;
				// With the age no longer permanent, the same action carries the dog to level 10
				// with 10 experience and the Teenager age.
				ExperienceManager.Instance.AddExperience(ExperienceType.Action);
				Assert.Equal((10, 10, AnimalAge.Teenager), (Info.AnimalLevel, Info.AnimalExperience, Info.AnimalAge));
				// The pet's loader asks to fetch the older dog, not yet on this device.
				Assert.Equal(MessageBoardType.AssetBundleAnimalAgeChanged, MessageBoardManager.Instance.CurrentMsgType);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				(Info.AnimalLevel, Info.MaxAnimalLevel, Info.AnimalAge, Info.AnimalExperience, settings.IsAgePermanent, Profile.Instance.TutorialSettings[TutorialStateType.T_21]) = saved;
				// Cleared again because the level-ups above set it and the next test would react
				// to it.
				ExperienceManager.Instance.LevelChangedFlag = false;
				windows.CloseCurrentWindow();
				MessageBoardManager.Instance.TryCloseMessage();
				pets.Dispose();
				// The wallet is restored last, after the pet is disposed and the windows and
				// messages are closed.
				restoreWallet();
			}
		}

		// ---- daily reward

		static void Tap(Component window, string path) => window.transform.Find(path).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);

		[Fact]
		public void TheDailyRewardIsGivenOnceADayAndAMissedDayIsWonBackByAnAdOrLost()
		{
			var daily = Profile.Instance.DailyRewardSettings;
			// Day, week, both dates and the ad-used flag are saved and restored as a whole.
			var saved = (daily.DayNum, daily.WeekNum, daily.FirstDayUse, daily.LastCompleteDay, daily.isWatchVideoUsed);
			var restoreWallet = Wallet();
			var windows = Build<WindowController>();
			// Opening the panel alone grants the day's reward: the coins rise after Open, before
			// Collect is tapped.
			Component Open()
			{
				windows.ShowWindow(WindowName.DailyRewardPanel);
				EngineHost.Frame();
				return windows.CurrentWindow;
			}
			// Time is moved by shifting both stored dates back rather than the clock. DaysPass(2)
			// makes the last reward two days older, so today counts as two days later.
			void DaysPass(int days) => (daily.FirstDayUse, daily.LastCompleteDay) = (daily.FirstDayUse.AddDays(-days), daily.LastCompleteDay.AddDays(-days));
			try
			{
				// The last reward taken a year ago to the day: today is a new day.
				(daily.DayNum, daily.WeekNum, daily.LastCompleteDay) = (0, 1, DateTime.Now.AddYears(-1));
				int coins = Account.TamabuksCount;
				var panel = Open();
				// Day 1 is worth 2 coins.
				Assert.Equal((coins + 2, 1), (Account.TamabuksCount, daily.DayNum));
				Assert.Equal("Day 1", panel.transform.Find("Root/Days/Day1/Day").GetComponent<UnityEngine.UI.Text>().text);
				Assert.True(panel.transform.Find("Root/Days/Day1/CheckOk").gameObject.activeSelf);
				Assert.False(panel.transform.Find("Root/Days/Day2/CheckOk").gameObject.activeSelf);
				Tap(panel, "Root/Collect");
				Assert.Null(windows.CurrentWindow);
				// A second opening on the same day grants nothing.
				Tap(Open(), "Root/Collect"); // the same day: nothing more
				Assert.Equal(coins + 2, Account.TamabuksCount);

				DaysPass(1);
				Tap(Open(), "Root/Collect");
				// Day 2 adds 5 coins: 2 + 5 = 7.
				Assert.Equal((coins + 7, 2), (Account.TamabuksCount, daily.DayNum));

				// A day missed: the streak is won back by a watched ad, not by a skipped one.
				DaysPass(2);
				panel = Open();
				// After a missed day, opening shows the restore choice and grants nothing until it
				// is made.
				Assert.True(panel.transform.Find("Root/Restore/WatchVideo").gameObject.activeInHierarchy);
				Assert.Equal(coins + 7, Account.TamabuksCount);
				// The ad's outcome must be set before the tap. A skipped ad leaves the coins and
				// the day unchanged.
				UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Skipped;
				Tap(panel, "Root/Restore/WatchVideo");
				// The ad result arrives over the following frames, so two frames run before
				// checking.
				EngineHost.RunFrames(2);
				Assert.Equal((coins + 7, 2), (Account.TamabuksCount, daily.DayNum));
				UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
				Tap(panel, "Root/Restore/WatchVideo");
				EngineHost.RunFrames(2);
				// A finished ad restores the streak, and day 3 adds 7 coins: 7 + 7 = 14.
				Assert.Equal((coins + 14, 3), (Account.TamabuksCount, daily.DayNum));
				Tap(panel, "Root/Collect");

				// Missed and given up: the week starts again from its first day.
				DaysPass(2);
				// Giving up restarts the week at day 1, which again grants 2 coins: 14 + 2 = 16.
				Tap(Open(), "Root/Restore/Lose");
				Assert.Equal((coins + 16, 1), (Account.TamabuksCount, daily.DayNum));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// The ad result goes back to Finished so later ads are not left set to be skipped.
				UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
				windows.CloseCurrentWindow();
				(daily.DayNum, daily.WeekNum, daily.FirstDayUse, daily.LastCompleteDay, daily.isWatchVideoUsed) = saved;
				restoreWallet();
			}
		}

		// ---- notifications

		[Fact]
		public void PausingSchedulesRemindersFromTheNeedsAndAMissedDailyReward()
		{
			// InitNotificationManager replaces the private manager, so it is saved and set back by
			// reflection.
			var field = typeof(MainManager).GetField("m_notificationManager", BindingFlags.Instance | BindingFlags.NonPublic);
			var daily = Profile.Instance.DailyRewardSettings;
			// Every need's value is captured so the finally block can restore them all.
			var needs = Enum.GetValues(typeof(HappinessType)).Cast<HappinessType>().ToDictionary(t => t, Info.GetHappinessValue);
			var saved = (field.GetValue(MainManager.Instance), Info.IsSleep(), Profile.Instance.TutorialSettings[TutorialStateType.T_23], daily.DayNum, daily.FirstDayUse, daily.LastCompleteDay);
			// The list of scheduled notifications that the assertions below inspect.
			var scheduled = UTNotifications.Manager.Instance.Scheduled;
			// Moves a time into the 9:00–20:00 window. For example, 21:30 becomes 9:00 the next
			// day, 7:00 becomes 9:00 the same day, and 14:00 stays; exactly 20:00 also stays,
			// since the test is strictly greater.
			static DateTime InDaytime(DateTime t) => t > t.Date.AddHours(20) ? t.Date.AddDays(1).AddHours(9) : t.Hour < 9 ? t.Date.AddHours(9) : t;
			try
			{
				MainManager.Instance.InitNotificationManager(); // what the AR loader calls once notifications are allowed
				foreach (var need in needs.Keys) Info.SetHappinessValue(need, 0.5f);
				Info.SetSleep(false);
				// The assertions read the scheduled list after a pause and resume cycle.
				EngineHost.ApplicationPause(true);
				EngineHost.ApplicationPause(false);
				var sleepy = scheduled.Single(n => n.Id == 2); // half rested: in 2 + 2 hours, within the day
				Assert.Equal(InDaytime(DateTime.Now.AddHours(4)), sleepy.TriggerAt, TimeSpan.FromMinutes(1));
				Assert.Equal(("Dalrerio", "Your dog is getting sleepy."), (sleepy.Title, sleepy.Text));
				// Exactly one notification falls in ids 5 to 7.
				Assert.Single(scheduled, n => n.Id >= 5 && n.Id <= 7);
				// Every scheduled notification falls inside the daytime window.
				Assert.All(scheduled, n => Assert.InRange(n.TriggerAt.TimeOfDay, TimeSpan.FromHours(9), TimeSpan.FromHours(20)));

				// Asleep, with yesterday's daily reward missed: a walk reminder and tomorrow's streak reminders only.
				Info.SetSleep(true);
				// An empty Toilet need is what brings the walk reminder, id 3, due about an hour
				// later.
				Info.SetHappinessValue(HappinessType.Toilet, 0f);
				Profile.Instance.TutorialSettings[TutorialStateType.T_23] = true;
				(daily.DayNum, daily.FirstDayUse, daily.LastCompleteDay) = (2, DateTime.Now.AddDays(-3), DateTime.Now.AddDays(-2));
				EngineHost.ApplicationPause(true);
				EngineHost.ApplicationPause(false);
				Assert.Equal(InDaytime(DateTime.Now.AddHours(1)), scheduled.Single(n => n.Id == 3).TriggerAt, TimeSpan.FromMinutes(1));
				// While asleep, only id 3 and ids 11 to 13 may be scheduled.
				Assert.All(scheduled, n => Assert.True(n.Id == 3 || n.Id >= 11 && n.Id <= 13));
				// One reminder is set for 18:00 tomorrow.
				Assert.Contains(scheduled, n => n.TriggerAt == DateTime.Today.AddDays(1).AddHours(18));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				foreach (var need in needs) Info.SetHappinessValue(need.Key, need.Value);
				(var manager, bool asleep, Profile.Instance.TutorialSettings[TutorialStateType.T_23], daily.DayNum, daily.FirstDayUse, daily.LastCompleteDay) = saved;
				// The old manager is put back through the same reflected field.
				field.SetValue(MainManager.Instance, manager);
				Info.SetSleep(asleep);
			}
		}

		// ---- belly rub and its daily quest

		/// <summary>
		/// Drags over the dog for the given frames: GameInput raises this event for a drag whose ray hits
		/// the dog (the engine stand-in has no physics hit test, so the event is raised here).
		/// </summary>
		static void Rub(Vector2 perFrame, int frames)
		{
			// The private static event delegate is read by reflection and invoked directly, once
			// per frame, with the given delta.
			var touch = (Action<Vector2>)typeof(GameInput).GetField("EventCursorDeltaAnimalTouch", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			for (int i = 0; i < frames; i++)
			{
				touch(perFrame);
				EngineHost.Frame();
			}
		}

		[Fact]
		public void RubbingTheBellyFillsUpAndCountsTowardTodaysRubQuest()
		{
			var pets = new PetTests();
			var daily = Profile.Instance.DailyRewardSettings;
			// The quest fields and the quest status are saved. The status is restored through
			// SetDaylyQuestStatus because the tuple discards it.
			var saved = (daily.CurrentQuest, daily.GetDaylyQuestStatus(), daily.CountAction, daily[QuestType.RubMyBelly], daily.QuestUseDay);
			try
			{
				var pet = pets.SpawnPet();
				var rub = pet.GetBehaviour<AnimalBehaviourScratchTummy>(AnimalBehaviourType.ScratchTummy);
				float fill = 0;
				// Holds the latest fill value the behaviour reports.
				rub.EventFillValueChanged += v => fill = v;
				(daily.CurrentQuest, daily.CountAction, daily[QuestType.RubMyBelly], daily.QuestUseDay) = (QuestType.RubMyBelly, 2, false, DateTime.Now);
				// The rub quest is activated with two rubs to go.
				Singleton<DailyQuestManager>.Instance.SetDaylyQuestStatus(DailyQuestStatus.Activate);

				// At 100 units per frame the drag does not start ScratchTummy.
				Rub(new Vector2(100, 0), 120); // too slow to count as rubbing
				Assert.Equal(AnimalBehaviourType.Idle, pet.CurrentBehaviour.BehaviourType);
				// Each full rub lowers CountAction by one, from 2 to 1 to 0.
				for (int time = 1; time <= 2; time++)
				{
					Rub(new Vector2(300, 0), 60);
					Assert.Equal(AnimalBehaviourType.ScratchTummy, pet.CurrentBehaviour.BehaviourType);
					// After 60 frames at 300 per frame the fill is between 0.1 and 0.2.
					Assert.InRange(fill, 0.1f, 0.2f);
					// The direction changes to vertical, and 320 more frames fill the meter
					// completely.
					Rub(new Vector2(0, 300), 320); // full after about 6 s of rubbing
					Assert.Equal(2 - time, daily.CountAction);
					// Within 6 the behaviour ends by itself and the fill is reported back at 0.
					GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 6); // it wears off
					Assert.Equal(0f, fill);
				}
				// After both rubs the quest waits for its reward.
				Assert.Equal(DailyQuestStatus.NeedRewarded, daily.GetDaylyQuestStatus());
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				(daily.CurrentQuest, _, daily.CountAction, daily[QuestType.RubMyBelly], daily.QuestUseDay) = saved;
				// The status is restored separately because the tuple deconstruction discarded it.
				daily.SetDaylyQuestStatus(saved.Item2);
				pets.Dispose();
			}
		}

		// ---- need tips

		[Fact]
		public void TheMostPressingLowNeedShowsItsTipUntilItIsSeenTo()
		{
			// PetTests starts the pet at level 2 with every need at half, so no tip should show at
			// first.
			var pets = new PetTests(); // level 2, every need at half
			try
			{
				var pet = pets.SpawnPet();
				// The panel stays inactive until its private fields are set, like the virtual
				// room.
				var go = new GameObject("HappinesTip");
				go.SetActive(false);
				built.Add(go);
				// The two events track whether the panel is shown.
				var (shown, hidden) = (new UnityEngine.Events.UnityEvent(), new UnityEngine.Events.UnityEvent());
				bool showing = false;
				shown.AddListener(() => showing = true);
				hidden.AddListener(() => showing = false);
				var panel = go.AddComponent<PanelAnimationUI>();
				PetTests.Set(panel, "UiAnimator", go.AddComponent<Animator>());
				PetTests.Set(panel, "OnShowPanel", shown);
				PetTests.Set(panel, "OnHidePanel", hidden);
				var buttons = new Dictionary<string, UnityEngine.UI.Button>();
				var tips = go.AddComponent<HappinesTipController>();
				// Each need gets a button wired to the field named "m_" + need + "Button".
				foreach (var need in new[] { "Toilet", "Feed", "Sleep", "Play" })
				{
					buttons[need] = new GameObject(need).AddComponent<UnityEngine.UI.Button>();
					buttons[need].transform.SetParent(go.transform);
					PetTests.Set(tips, "m_" + need + "Button", buttons[need]);
				}
				PetTests.Set(tips, "m_Animator", panel);
				go.SetActive(true);
				// Returns the need whose button is active while the panel shows, or null when it
				// is hidden; Single throws if more than one button is active.
				string Tip() => showing ? buttons.Single(b => b.Value.gameObject.activeSelf).Key : null;
				// Just over a second runs so a timed check can happen. With every need at half, no
				// tip appears.
				EngineHost.RunSeconds(1.1f);
				Assert.Null(Tip());

				// The Play tip appears right after the change, without waiting for a timed check.
				Info.ChangeHappiness(HappinessType.Play, 0.2f);
				Assert.Equal("Play", Tip());
				// With both needs low, Toilet's tip takes precedence.
				Info.ChangeHappiness(HappinessType.Toilet, 0.1f); // the walk comes first
				Assert.Equal("Toilet", Tip());
				buttons["Toilet"].OnPointerClick(null); // the tip is seen: it goes until the next check
				Assert.Null(Tip());
				// Once the walk ends and the dog is idle again, the remaining low need, Play,
				// shows.
				pet.StartNewBehaviour(AnimalBehaviourType.HappinesToilet);
				GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 10);
				Assert.Equal("Play", Tip()); // walked: the next low need
				// Once Play is high again, no tip shows.
				Info.ChangeHappiness(HappinessType.Play, 1f);
				Assert.Null(Tip());
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				pets.Dispose();
			}
		}

		// ---- new outfit and the clothes quest

		[Fact]
		public void ANewOutfitIsShownOffAfterTheShopAndDressingDoesTheClothesQuest()
		{
			var daily = Profile.Instance.DailyRewardSettings;
			// The list of outfits still waiting to be shown off; the finally block removes the
			// bought item from it.
			var clothes = MainManager.Instance.TutorialStateInfo.NewClothes;
			var saved = (Account.TamabuksCount, Info.AnimalDressType, daily.CurrentQuest, daily.GetDaylyQuestStatus(), daily[QuestType.ChangeCloth], daily.QuestUseDay);
			// Tutorial step 3 is saved because opening the menu in the room shows its tip.
			bool firstTip = Profile.Instance.TutorialSettings[TutorialStateType.T_3];
			var pets = new PetTests();
			var ui = new UiTests();
			ClothShopItem bought = null;
			try
			{
				var pet = pets.SpawnPet();
				VirtualRoom();
				// Reuses the window controller already running if one exists, and otherwise builds
				// one that Dispose removes.
				var windows = WindowController.runtime ?? Build<WindowController>();
				var menu = ui.Menu();
				(daily.CurrentQuest, daily[QuestType.ChangeCloth], daily.QuestUseDay) = (QuestType.ChangeCloth, false, DateTime.Now);
				Singleton<DailyQuestManager>.Instance.SetDaylyQuestStatus(DailyQuestStatus.Activate);
				// Coins are set to exactly 100 by adding the difference, so the price can be
				// checked as 100 - Price.
				Account.AddCoins(100 - Account.TamabuksCount, CoinSourceType.DailyReward);
				EngineHost.RunFrames(3);

				// Calls the menu's private click handler, as a tap on the shop button would.
				PetTests.Call(menu, "OnShopButtonClicked");
				var shop = (ShopPanel)windows.CurrentWindow;
				shop.OpenClothShopOnStart();
				EngineHost.RunFrames(3);
				var view = ShopTests.Get<ShopClothView>(shop, "m_clothView");
				// Unlike the class's Tap, this version reads a private button field and invokes
				// its onClick.
				void Tap(object owner, string button) => ShopTests.Get<UnityEngine.UI.Button>(owner, button).onClick.Invoke();
				// The BlueEars item from the shop's list of items to buy.
				bought = ShopTests.Get<List<ClothShopItem>>(view, "m_buyItems").Single(i => i.ItemType == AnimalDressType.BlueEars);
				Tap(bought, "m_button");
				Tap(view, "m_buyButton"); // bought and worn at once, not yet dressed by the player
				// The price is taken and the item is worn at once.
				Assert.Equal((bought.ItemType, 100 - bought.Price), (Info.AnimalDressType, Account.TamabuksCount));
				// Buying does not count toward the clothes quest.
				Assert.Equal(DailyQuestStatus.Activate, daily.GetDaylyQuestStatus());
				Tap(view, "m_undressButton");
				Tap(bought, "m_button");
				// Undressing, reselecting and dressing by hand is what completes the quest.
				Tap(view, "m_dressButton");
				Assert.Equal((bought.ItemType, DailyQuestStatus.NeedRewarded), (Info.AnimalDressType, daily.GetDaylyQuestStatus()));

				// The shop closed, the dog is back in the room and poses in its new outfit.
				Tap(shop, "m_backButton");
				// After the shop closes, the dog starts ClothPosing within 2.
				GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.ClothPosing, 2);
				// Posing removes the outfit from the list of new clothes.
				Assert.DoesNotContain(bought.ItemType, clothes);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Ownership of the bought item is cleared and it is removed from the new-clothes
				// list.
				if (bought != null) { Info[bought.ItemType] = false; clothes.Remove(bought.ItemType); }
				int coins;
				(coins, Info.AnimalDressType, daily.CurrentQuest, _, daily[QuestType.ChangeCloth], daily.QuestUseDay) = saved;
				// Coins are restored by the difference, as in Wallet.
				Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
				daily.SetDaylyQuestStatus(saved.Item4);
				// The menu's first tutorial tip, shown as it opened in the room, goes with the menu.
				foreach (var tip in UnityEngine.Object.FindObjectsOfType<TutorialManager>()) UnityEngine.Object.Destroy(tip.gameObject);
				// The first tip is destroyed in the loop above and its step is restored here.
				Profile.Instance.TutorialSettings[TutorialStateType.T_3] = firstTip;
				ui.Dispose();
				pets.Dispose();
			}
		}

		// ---- profile

		[Fact]
		public void TheOtherStoresKeepTheWholeProfileAcrossARestart()
		{
			// The file that PlayerPrefsEditorImpl writes, read back so saves can be compared byte
			// for byte.
			string file = Path.Combine(Application.persistentDataPath, "EditorPlayerPrefs.bin");
			// Clears the editor store, saves the profile into it and returns the bytes of the
			// file.
			byte[] Written(Profile profile)
			{
				PlayerPrefsEditorImpl.DeleteEditorData();
				profile.SaveTo(new PlayerPrefsEditorImpl());
				return File.ReadAllBytes(file);
			}
			// A fresh profile is reset to its defaults and then loaded from the given store, as at
			// startup.
			Profile Restarted(Func<PlayerPrefsImpl> store)
			{
				var restarted = new Profile();
				restarted.Reset();
				restarted.LoadFrom(store());
				return restarted;
			}
			// The saved game with values of every kind changed from their defaults.
			var game = Restarted(() => new PlayerPrefsUnityObfImpl());
			// Each kind of value is changed from its default so the round trip shows whether it is
			// lost.
			game.AccountSettings.TamabaksCount = 123;
			game.AccountSettings.Localization = "Russian";
			game.ApplicationSettings.MusicVolume = 0.25f;
			game.AnimalInfoSettings.AnimalBehaviourSettings.AnimalLevel = 7;
			game.AnimalInfoSettings.IsAgePermanent = true;
			game.DailyRewardSettings.FirstDayUse = new DateTime(2020, 2, 29, 13, 5, 0);
			game.TutorialSettings[TutorialStateType.T_3] = true;
			try
			{
				// The reference bytes for the changed profile.
				byte[] saved = Written(game);
				var fromFile = Restarted(() => new PlayerPrefsEditorImpl());
				Assert.Equal((123, "Russian"), (fromFile.AccountSettings.TamabaksCount, fromFile.AccountSettings.Localization));
				// A profile loaded from the file writes exactly the same bytes, so nothing was
				// lost.
				Assert.Equal(saved, Written(fromFile));

				// The same check is repeated through PlayerPrefsUnityImpl, reloading its store in
				// between.
				game.SaveTo(new PlayerPrefsUnityImpl());
				EngineHost.ReloadPlayerPrefs();
				Assert.Equal(saved, Written(Restarted(() => new PlayerPrefsUnityImpl())));
			}
			finally
			{
				// The editor file is removed and the game's own profile is saved again.
				PlayerPrefsEditorImpl.DeleteEditorData();
				Profile.Instance.Save(); // the game's own values back in its store
			}
		}
	}
}
