/*
 * Drives the daily quests and the shop's tabs in a booted game world, then checks the quest status
 * and the open window after each action. The constructor snapshots the daily-reward settings, and
 * Dispose puts them back, destroys every object the test built and the runtime window controller,
 * then runs one frame. Each quest test calls StartQuest first and then acts through the pet or the
 * screenshot button. It then checks that the status stays Activate for the wrong action and moves
 * to NeedRewarded for the right one. Shooter and Shoot are internal static so other test classes
 * can reuse them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	/// <summary>
	/// The daily quests done by what their names say (eating a food, the toilet, taking a photo), and the windows the game loads
	/// for them and for the shop's tabs.
	/// </summary>
	public class QuestWindowTests : IDisposable
	{
		readonly List<GameObject> built = new List<GameObject>();
		readonly DailyRewardSettings daily;
		/// <summary>
		/// Snapshot in the order quest, status, item index, use day; Dispose restores the three
		/// plain fields as a tuple and the status through its setter.
		/// </summary>
		readonly (QuestType, DailyQuestStatus, int, DateTime) saved;

		public QuestWindowTests()
		{
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			daily = Profile.Instance.DailyRewardSettings;
			saved = (daily.CurrentQuest, daily.GetDaylyQuestStatus(), daily.ItemIndex, daily.QuestUseDay);
		}

		public void Dispose()
		{
			(daily.CurrentQuest, daily.ItemIndex, daily.QuestUseDay) = (saved.Item1, saved.Item3, saved.Item4);
			daily.SetDaylyQuestStatus(saved.Item2);
			foreach (var go in built) UnityEngine.Object.Destroy(go);
			if (WindowController.runtime) UnityEngine.Object.Destroy(WindowController.runtime.gameObject);
			// Object.Destroy only takes effect at the end of a frame, so this frame removes the
			// objects before the next test boots.
			EngineHost.Frame();
		}

		static AnimalInfo Info => MainManager.Instance.AnimalInfo;

		void StartQuest(QuestType quest)
		{
			(daily.CurrentQuest, daily[quest], daily.QuestUseDay) = (quest, false, DateTime.Now);
			daily.SetDaylyQuestStatus(DailyQuestStatus.Activate);
		}

		AnimalController Pet()
		{
			var pet = PetTests.SpawnPet(built);
			// Registered so Dispose destroys the pet.
			built.Add(pet.gameObject);
			return pet;
		}

		[Fact]
		public void TheEatQuestIsDoneByEatingTheFoodItNamesOnlyAndTheToiletQuestByTheToilet()
		{
			var pet = Pet();
			var food = pet.GetComponentInChildren<AnimalBehaviourFood>();
			(Info[FoodType.Burger], Info[FoodType.Pizza]) = (1, 1);
			StartQuest(QuestType.EatMeToday);
			// The eat quest names the pizza, so the burger meal below must leave the quest
			// Activate.
			daily.ItemIndex = (int)FoodType.Pizza;

			// Feed happiness is set to 0.2 before each meal. The burger count dropping to 0 shows
			// the meal happened, yet the status is still Activate.
			Info.SetHappinessValue(HappinessType.Feed, 0.2f);
			food.SetAnimalFood(FoodType.Burger);
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle);
			Assert.Equal((0, DailyQuestStatus.Activate), (Info[FoodType.Burger], daily.GetDaylyQuestStatus()));

			Info.SetHappinessValue(HappinessType.Feed, 0.2f);
			food.SetAnimalFood(FoodType.Pizza);
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle);
			Assert.Equal(DailyQuestStatus.NeedRewarded, daily.GetDaylyQuestStatus());

			StartQuest(QuestType.ToiletToday);
			Info.SetHappinessValue(HappinessType.Toilet, 0.2f);
			// The toilet quest is done by running the toilet behaviour to its end, when the pet is
			// back to Idle.
			pet.StartNewBehaviour(AnimalBehaviourType.HappinesToilet);
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle);
			Assert.Equal(DailyQuestStatus.NeedRewarded, daily.GetDaylyQuestStatus());
			Assert.Empty(EngineHost.Exceptions);
		}

		/// <summary>The main scene's screenshot button.</summary>
		internal static Button Shooter(List<GameObject> built)
		{
			// Built inactive so every serialized reference is set before the component's enable
			// code runs; activating it at the end starts it.
			var go = new GameObject("ScreenShooter");
			go.SetActive(false);
			built.Add(go);
			var shooter = go.AddComponent<ScreenShooter>();
			var sound = shooter.gameObject.AddComponent<SoundObject>();
			PetTests.Set(sound, "m_AudioClips", new[] { new AudioClip() });
			var button = shooter.gameObject.AddComponent<Button>();
			PetTests.Set(shooter, "m_uniShare", shooter.gameObject.AddComponent<UniShare>());
			PetTests.Set(shooter, "m_button", button);
			PetTests.Set(shooter, "m_soundObject", sound);
			shooter.gameObject.SetActive(true);
			return button;
		}

		internal static void Shoot(Button shooter)
		{
			// Exactly one new share per tap and frame, counted against the share count before the
			// tap.
			int shots = UniShare.Shares.Count;
			UiTests.Tap(shooter);
			EngineHost.Frame();
			Assert.Equal(shots + 1, UniShare.Shares.Count);
		}

		[Fact]
		public void APhotoOfWhatTheQuestNamesDoesItAndTheSharePanelThenOpensItsRewardOnce()
		{
			var pet = Pet();
			var windows = GameWorld.Build<WindowController>();
			var shooter = Shooter(built);
			var share = ServiceTests.BuildSharePanel();
			built.Add(share.gameObject);
			// One bone in stock and full sleep happiness, so the play animation with the bone can
			// run.
			Info[ToyType.Bone] = 1;
			Info.SetHappinessValue(HappinessType.Sleep, 1f);
			var toys = Profile.Instance.AnimalInfoSettings.SelectedToys;
			// The selected toys are cloned before slot 0 is replaced with the bone, and the clone
			// is copied back after the play animation.
			var selected = (ToyType[])toys.Clone();
			toys[0] = ToyType.Bone;
			StartQuest(QuestType.PhotoWhenPlayBone);

			// A shot of the pet doing nothing leaves the quest Activate; only the shot taken
			// during bone play completes it.
			Shoot(shooter); // the dog idles
			Assert.Equal(DailyQuestStatus.Activate, daily.GetDaylyQuestStatus());
			pet.GetComponentInChildren<AnimalBehaviourPlay>().RunPlayAnimation(ToyType.Bone);
			EngineHost.Frame();
			selected.CopyTo(toys, 0);
			Shoot(shooter);
			Assert.Equal(DailyQuestStatus.NeedRewarded, daily.GetDaylyQuestStatus());

			// Balances taken before the reward, so the next asserts read it as the deltas 3 coins,
			// 5 bones and 1 burger.
			int coins = MainManager.Instance.AccountInfo.TamabuksCount, bones = Info.BonesCount, burgers = Info[FoodType.Burger];
			UiTests.Tap(MiniScene.Get<Button>(share, "m_Close"));
			Assert.Equal(WindowName.DailyQuestPanel, windows.CurrentWindow.WindowName);
			Assert.Equal((coins + 3, bones + 5, burgers + 1), (MainManager.Instance.AccountInfo.TamabuksCount, Info.BonesCount, Info[FoodType.Burger]));
			Assert.Equal("Task complete!", windows.CurrentWindow.transform.Find("RewardView/CollectText").GetComponent<Text>().text);
			// Collect closes the quest panel. A second close of the share panel then opens no
			// window and leaves coins at +3, so the reward is paid once.
			UiTests.Tap(windows.CurrentWindow.transform.Find("RewardView/Collect").GetComponent<Button>());
			Assert.Null(windows.CurrentWindow);
			UiTests.Tap(MiniScene.Get<Button>(share, "m_Close"));
			Assert.Null(windows.CurrentWindow);
			Assert.Equal(coins + 3, MainManager.Instance.AccountInfo.TamabuksCount);

			// A place: the AR room the game starts in.
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle);
			Assert.Equal(SceneNames.ARRoom, LoadManager.CurrentScene);
			// The AR-photo quest is done by any shot taken while the AR room is the current scene.
			StartQuest(QuestType.PhotoinAr);
			Shoot(shooter);
			Assert.Equal(DailyQuestStatus.NeedRewarded, daily.GetDaylyQuestStatus());
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TappingTheShopsTabsInTurnShowsOneViewAtATime()
		{
			var panel = ShopTests.OpenShop(p => p.OpenFoodShopOnStart());
			var tabs = new[] { "m_foodButton", "m_clothesButton", "m_potionsButton", "m_toysButton", "m_coinsButton" };
			var views = new[] { "m_foodView", "m_clothView", "m_potionView", "m_toyView", "m_coinView" };
			// Tabs are visited 1, 2, 3, 4 and then 0, so every tap changes the view and the run
			// ends back on food, the tab the shop opened on.
			foreach (int tab in new[] { 1, 2, 3, 4, 0 })
			{
				UiTests.Tap(MiniScene.Get<TabButton>(panel, tabs[tab]));
				EngineHost.Frame();
				for (int i = 0; i < views.Length; i++)
					Assert.Equal(i == tab, MiniScene.Get<Component>(panel, views[i]).gameObject.activeSelf);
			}
			ShopTests.Close(panel);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
