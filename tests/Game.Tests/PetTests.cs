/*
 * Drives the main scene's pet through a headless engine host. GameWorld builds components,
 * EngineHost runs frames and seconds and collects exceptions, and the pet is spawned by the
 * AnimalLoader just as the scene does it. Game state lives in shared singletons such as
 * MainManager and Profile. The constructor therefore resets the pet's level, experience and every
 * need to 0.5 before each test, and tests that change more save and restore it in finally blocks.
 * UI components are added to inactive objects, their private fields filled by reflection, then
 * activated, so their enable-time logic sees a complete setup.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	/// <summary>
	/// The pet of the main scene: spawned by the scene's AnimalLoader from the pet prefab, then cared for
	/// through the entry points the care buttons call.
	/// </summary>
	public class PetTests : IDisposable
	{
		/// <summary>
		/// Every object a test creates goes here so Dispose can destroy it. SpawnPet and other test
		/// classes append to the same list.
		/// </summary>
		internal readonly List<GameObject> built = new List<GameObject>();
		AnimalController pet;

		public PetTests()
		{
			// xUnit builds a new instance per test, so this reset runs before each one. Level 2
			// and needs at 0.5 are the baseline that the worked values in the tests start from.
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			Info.AnimalLevel = 2;
			Info.AnimalExperience = 0;
			foreach (HappinessType t in Enum.GetValues(typeof(HappinessType)))
				Info.SetHappinessValue(t, 0.5f);
		}

		public void Dispose()
		{
			foreach (var go in built) UnityEngine.Object.Destroy(go);
			if (pet) UnityEngine.Object.Destroy(pet.gameObject);
			// Unity carries out Destroy at the end of a frame, so one frame is run to remove the
			// objects before the next test.
			EngineHost.Frame();
		}

		static AnimalInfo Info => MainManager.Instance.AnimalInfo;

		internal static void Set(object target, string field, object value) => MiniScene.Set(target, field, value);

		/// <summary>
		/// Finds an instance method, public or not, by name and invokes it, which lets tests call
		/// private handlers such as OnThrowBones.
		/// </summary>
		internal static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

		T Build<T>() where T : Component
		{
			var c = GameWorld.Build<T>();
			built.Add(c.gameObject);
			return c;
		}

		/// <summary>The main scene's AnimalLoader, holding the pet prefab, spawns the pet on its Start.</summary>
		internal AnimalController SpawnPet() => pet = SpawnPet(built);

		/// <summary>
		/// The private prototype field receives the pet prefab from Resources before any frame
		/// runs, so the loader's Start finds it. The two frames give Start and the spawn time to
		/// happen. If the event never fired, the cast of null returns null.
		/// </summary>
		internal static AnimalController SpawnPet(List<GameObject> built)
		{
			var loader = GameWorld.Build<AnimalLoader>();
			built.Add(loader.gameObject);
			Set(loader, "m_animalPrototype", Resources.Load<AnimalController>("Animal/AnimalController"));
			BaseAnimalController loaded = null;
			loader.EventAnimalLoaded += a => loaded = a;
			EngineHost.Frame();
			EngineHost.Frame();
			return (AnimalController)loaded;
		}

		/// <summary>
		/// Components added to an inactive object are not awakened until it is activated, so fields
		/// set in the meantime are in place when Awake and OnEnable run.
		/// </summary>
		GameObject Inactive(string name)
		{
			var go = new GameObject(name);
			go.SetActive(false);
			built.Add(go);
			return go;
		}

		/// <summary>
		/// fields holds name and value pairs, read two at a time, for example ("m_Price", text).
		/// </summary>
		static T Add<T>(GameObject go, params object[] fields) where T : Component
		{
			var c = go.AddComponent<T>();
			for (int i = 0; i < fields.Length; i += 2) Set(c, (string)fields[i], fields[i + 1]);
			return c;
		}

		/// <summary>A need button of the main menu with its bar.</summary>
		HappinessUI NeedButton(AnimalBehaviourType need, out Indicator bar)
		{
			var go = Inactive(need + "Button");
			// The bar gets its own Image and three empty sprites, so it can show progress without
			// real art.
			bar = Add<Indicator>(go, "Progress", go.AddComponent<UnityEngine.UI.Image>(), "ProgressImages", new Sprite[3]);
			var ui = Add<HappinessUI>(go, "m_HappinessName", need, "m_SliderImage", bar);
			go.SetActive(true);
			return ui;
		}

		/// <summary>
		/// Runs the world until the pet is back to Idle, with 10 as the limit.
		/// </summary>
		static void RunUntilIdle(AnimalController pet)
			=> GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 10);

		/// <summary>
		/// Moves the need's private last-update time back by the given minutes, so the next pause
		/// or resume counts that much time as passed; for example, 120 gives two hours.
		/// </summary>
		static void StampAgo(HappinessType need, double minutes)
		{
			var settings = Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings;
			var dates = (Dictionary<HappinessType, DateTime>)typeof(AnimalBehaviourSettings).GetField("LastHappinessDateTime", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(settings);
			dates[need] = DateTime.Now.AddMinutes(-minutes);
		}

		static float Need(HappinessType need) => Info.GetHappinessValue(need);

		[Fact]
		public void BehavioursStartFinishQueueAndAreDeniedOrForced()
		{
			var pet = SpawnPet();
			Assert.Same(pet, MainManager.Instance.PlayerAnimal);
			var log = new List<string>();
			pet.EventBehaviourStarted += b => log.Add("+" + b);
			pet.EventBehaviourEnded += b => log.Add("-" + b);

			// Both calls succeed: the toilet starts at once, and the bark waits in the queue.
			Assert.True(pet.StartNewBehaviour(AnimalBehaviourType.HappinesToilet));
			Assert.True(pet.StartNewBehaviour(AnimalBehaviourType.Bark)); // queued behind the toilet
			Assert.Equal(AnimalBehaviourType.HappinesToilet, pet.CurrentBehaviour.BehaviourType);
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 5);
			// The log shows Idle ending before each new behaviour starts, the queued bark running
			// only after the toilet, and Idle returning last.
			Assert.Equal(new[] { "-Idle", "+HappinesToilet", "-HappinesToilet", "+Bark", "-Bark", "+Idle" }, log);
			// The toilet need starts at 0.5 from the constructor, and the behaviour adds a
			// quarter: 0.5 + 0.25 = 0.75.
			Assert.Equal(0.75f, Info.GetHappinessValue(HappinessType.Toilet), 3);

			log.Clear();
			Info.SetHappinessValue(HappinessType.Toilet, 1f);
			Assert.False(pet.StartNewBehaviour(AnimalBehaviourType.HappinesToilet)); // not needed: refused
			Assert.Equal(AnimalBehaviourType.Denied, pet.CurrentBehaviour.BehaviourType);
			// The refusal plays for twenty frames, then ForceStartNewBehaviour replaces it at
			// once, as the next assertion shows.
			EngineHost.RunFrames(20);
			pet.ForceStartNewBehaviour(AnimalBehaviourType.ClothPosing);
			Assert.Equal(AnimalBehaviourType.ClothPosing, pet.CurrentBehaviour.BehaviourType);
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 5);
			Assert.Equal(new[] { "-Idle", "+Denied", "-Denied", "+ClothPosing", "-ClothPosing", "+Idle" }, log);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void NeedsFallWhileAwayButAreFrozenBeforeLevelOne()
		{
			SpawnPet();
			Info.SetHappinessValue(HappinessType.Play, 0.6f);
			// Two hours away take Play from 0.6 to 0.35 on pause, a fall of 0.25.
			StampAgo(HappinessType.Play, 120);
			EngineHost.ApplicationPause(true);
			Assert.Equal(0.35f, Need(HappinessType.Play), 2);

			// At level 0 the same two hours leave Play at 0.35 when the game resumes.
			Info.AnimalLevel = 0;
			StampAgo(HappinessType.Play, 120);
			EngineHost.ApplicationPause(false);
			Assert.Equal(0.35f, Need(HappinessType.Play), 2);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void DogFoodFillsFeedAndGivesExperienceUnlessTheDogIsFull()
		{
			var pet = SpawnPet();
			var feed = NeedButton(AnimalBehaviourType.HappinesFeed, out var bar);
			feed.StartHappines();
			RunUntilIdle(pet);
			// After another 1.1 seconds, the need, the experience and the bar are checked
			// together. Feed goes from 0.5 to 0.75 and experience from 0 to 10.
			EngineHost.RunSeconds(1.1f);
			Assert.Equal(0.75f, Need(HappinessType.Feed), 3);
			Assert.Equal(10, Info.AnimalExperience);
			Assert.Equal(0.75f, bar.GetCurrent(), 2);

			Info.SetHappinessValue(HappinessType.Feed, 1f);
			feed.StartHappines(); // full: the dog turns the bowl down
			RunUntilIdle(pet);
			Assert.Equal(1f, Need(HappinessType.Feed));
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void HumanFoodFromASlotIsEatenAndAnEmptySlotOpensTheFoodShop()
		{
			var pet = SpawnPet();
			// The inventory holds two burgers and a pizza, and those two are the selected foods,
			// so enabling the panel fills slots 0 and 1 and leaves slot 2 empty.
			Info[FoodType.Burger] = 2;
			Info[FoodType.Pizza] = 1;
			Info.ClearSelectedFood();
			Info.AddSelectedFood(FoodType.Burger);
			Info.AddSelectedFood(FoodType.Pizza);
			var panelGo = Inactive("HumanFoodPanel");
			int shopOpened = 0;
			var slots = new HumanFoodItemUI[3];
			for (int i = 0; i < 3; i++)
			{
				var slot = new GameObject("Slot" + i);
				slot.transform.SetParent(panelGo.transform);
				var badge = new GameObject("Badge");
				badge.transform.SetParent(slot.transform);
				var count = new GameObject("Count").AddComponent<UnityEngine.UI.Text>();
				count.transform.SetParent(badge.transform);
				slots[i] = Add<HumanFoodItemUI>(slot, "m_plusIcon", new GameObject("Plus"), "m_humanFood", new GameObject("Icon").AddComponent<UnityEngine.UI.Image>(), "m_humanFoodCount", count);
				slots[i].OnNeedOpenShop = new UnityEngine.Events.UnityEvent();
				slots[i].OnNeedOpenShop.AddListener(() => shopOpened++);
			}
			Add<HumanFoodPanelUI>(panelGo, "m_humanFoodItems", slots);
			panelGo.SetActive(true);
			Assert.Equal((FoodType.Burger, FoodType.Pizza), (slots[0].FoodShopItemType, slots[1].FoodShopItemType));

			// The empty slot raises OnNeedOpenShop instead of feeding.
			slots[2].SetFood();
			Assert.Equal(1, shopOpened);
			slots[0].SetFood();
			Assert.Equal(AnimalBehaviourType.Food, pet.CurrentBehaviour.BehaviourType);
			RunUntilIdle(pet);
			// One burger is used, leaving 1 of 2, and Feed rises from 0.5 to 1.
			Assert.Equal(1, Info[FoodType.Burger]);
			Assert.Equal(1f, Need(HappinessType.Feed), 3);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SleepShowsTheWakeTimerAndAnotherActionWakesTheDog()
		{
			var pet = SpawnPet();
			var timer = Build<SleepTimerController>();
			string shown = null;
			timer.OnTimerChanged = t => shown = t;
			var sleep = NeedButton(AnimalBehaviourType.HappinesSleep, out _);
			// One frame lets the timer start before the dog falls asleep.
			EngineHost.Frame();
			sleep.StartHappines();
			EngineHost.RunSeconds(1.5f);
			Assert.True(Info.IsSleep());
			Assert.True(timer.isShowTimer);
			Assert.StartsWith("01:59", shown); // half rested: 2 h to wake

			// A new behaviour wakes the dog, and the timer hides again.
			pet.StartNewBehaviour(AnimalBehaviourType.HappinesToilet);
			RunUntilIdle(pet);
			Assert.False(Info.IsSleep());
			Assert.False(timer.isShowTimer);
			Assert.Empty(EngineHost.Exceptions);
		}

		SleepAddController SleepPotionButton()
		{
			var go = Inactive("SleepAdd");
			var button = go.AddComponent<UnityEngine.UI.Button>();
			return Add<SleepAddController>(go, "m_Icons", new Sprite[2], "m_PotionIcon", go.AddComponent<UnityEngine.UI.Image>(), "m_PricePanel", new GameObject("Price"),
				"m_Price", new GameObject("PriceText").AddComponent<UnityEngine.UI.Text>(), "m_CountPanel", new GameObject("Count"),
				"m_Count", new GameObject("CountText").AddComponent<UnityEngine.UI.Text>(), "m_Action", button);
		}

		[Fact]
		public void SleepPotionIsUsedWhenOwnedOrBoughtWithCoins()
		{
			var pet = SpawnPet();
			Info[PotionType.HappinessHalf] = 1;
			Info[PotionType.HappinessFull] = 0;
			var potion = SleepPotionButton();
			var account = MainManager.Instance.AccountInfo;
			// Adds the difference between 25 and the current balance, whichever sign it has, so
			// the account holds exactly 25 coins.
			account.AddCoins(25 - account.TamabuksCount, CoinSourceType.DailyReward);
			potion.gameObject.SetActive(true);
			var button = potion.GetComponent<UnityEngine.UI.Button>();

			// With a half potion owned, the tap uses it: Sleep goes from 0.5 to 1 and the count
			// drops to 0.
			button.onClick.Invoke(); // the owned half potion
			Assert.Equal(1f, Need(HappinessType.Sleep), 3);
			Assert.Equal(0, Info[PotionType.HappinessHalf]);

			Info.SetHappinessValue(HappinessType.Sleep, 0.2f);
			// The button is switched off and on again so it is enabled anew after the need change.
			potion.gameObject.SetActive(false);
			potion.gameObject.SetActive(true);
			pet.StartNewBehaviour(AnimalBehaviourType.HappinesSleep);
			EngineHost.RunSeconds(1.5f);
			// The price is read from the balance: 25 - 20 = 5 coins remain.
			button.onClick.Invoke(); // none owned: a full potion bought for 20 coins wakes the dog
			Assert.Equal(5, account.TamabuksCount);
			Assert.Equal(1f, Need(HappinessType.Sleep), 3);
			Assert.False(Info.IsSleep());
			Assert.Equal(AnimalBehaviourType.Idle, pet.CurrentBehaviour.BehaviourType);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheSleepTimersAdOfferAddsAQuarterOfSleepAfterAFinishedAdOnly()
		{
			var pet = SpawnPet();
			var windows = Build<WindowController>();
			var settings = Profile.Instance.AnimalInfoSettings;
			// The choose-dog flag is saved and set true, and restored in finally. The ad-used flag
			// starts false so the offer is available.
			bool chose = settings.IsPlayerChooseDog;
			(settings.IsPlayerChooseDog, settings.IsSleepRestoreAdsUsed) = (true, false);
			try
			{
				Build<SleepTimerController>();
				EngineHost.Frame();
				pet.StartNewBehaviour(AnimalBehaviourType.HappinesSleep);
				EngineHost.RunSeconds(1.5f); // the timer offers the ad a second after the dog falls asleep
				Assert.Equal(WindowName.SleepRestoreAds, windows.CurrentWindow.WindowName);
				var watch = windows.CurrentWindow.transform.Find("WatchVideo").GetComponent<UnityEngine.UI.Button>();

				// A skipped ad closes the window but adds nothing: Sleep stays 0.5 and the offer
				// is not marked used.
				UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Skipped;
				UiTests.Tap(watch);
				Assert.Null(windows.CurrentWindow);
				Assert.Equal(0.5f, Need(HappinessType.Sleep), 3);
				Assert.False(settings.IsSleepRestoreAdsUsed);

				UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
				Info.ChangeHappiness(HappinessType.Sleep, 0.4f); // the timer offers it again on a change of sleep
				EngineHost.RunSeconds(1.5f);
				UiTests.Tap(windows.CurrentWindow.transform.Find("WatchVideo").GetComponent<UnityEngine.UI.Button>());
				Assert.Null(windows.CurrentWindow);
				// The finished ad adds its quarter, so Sleep ends at 0.65 and the offer is marked
				// used.
				Assert.Equal(0.65f, Need(HappinessType.Sleep), 3);
				Assert.True(settings.IsSleepRestoreAdsUsed);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// The ad result and the choose-dog flag are reset, and the dog is woken, so later
				// tests do not start from a sleeping pet.
				UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
				settings.IsPlayerChooseDog = chose;
				Info.SetSleep(false);
			}
		}

		HappinessToyItemUI ToySlot(out int[] shopOpened)
		{
			var go = Inactive("ToySlot");
			var badge = new GameObject("Badge");
			badge.transform.SetParent(go.transform);
			var count = new GameObject("Count").AddComponent<UnityEngine.UI.Text>();
			count.transform.SetParent(badge.transform);
			// An out parameter cannot be captured by a lambda, so the counter is a one-element
			// array shared through the local opened.
			var opened = shopOpened = new int[1];
			var onShop = new UnityEngine.Events.UnityEvent();
			onShop.AddListener(() => opened[0]++);
			var slot = Add<HappinessToyItemUI>(go, "m_plusIcon", new GameObject("Plus"), "m_button", go.AddComponent<UnityEngine.UI.Button>(),
				"m_toyIcon", new GameObject("Icon").AddComponent<UnityEngine.UI.Image>(), "m_toysCount", count, "OnNeedOpenShop", onShop);
			go.SetActive(true);
			// One frame after activation lets the slot finish setting itself up before it is
			// tapped.
			EngineHost.Frame();
			return slot;
		}

		[Fact]
		public void PlayingUsesAToyAndATiredDogRefusesWithANotice()
		{
			var pet = SpawnPet();
			Info[ToyType.Ball] = 2;
			Info.AddSelectedToy(ToyType.Ball);
			var slot = ToySlot(out var shopOpened);
			var button = slot.GetComponent<UnityEngine.UI.Button>();
			// Without a toy set, the tap opens the shop instead of playing.
			button.onClick.Invoke(); // no toy set in the slot yet
			Assert.Equal(1, shopOpened[0]);

			slot.SetToy(BalanceManager.Instance.ShopBalance.LoadToyShopInfo(ToyType.Ball), 2);
			button.onClick.Invoke();
			Assert.Equal(AnimalBehaviourType.HappinesPlay, pet.CurrentBehaviour.BehaviourType);
			RunUntilIdle(pet);
			Assert.Equal(1, Info[ToyType.Ball]);
			// Playing uses one ball (2 to 1), raises Play from 0.5 to 0.75 and costs Sleep 0.05
			// (0.5 to 0.45).
			Assert.Equal(0.75f, Need(HappinessType.Play), 3);
			Assert.Equal(0.45f, Need(HappinessType.Sleep), 3);

			// With Sleep at 0.01 the dog refuses to play. The notice flag is switched on so the
			// refusal shows its board, and the ball is not used.
			Info.SetHappinessValue(HappinessType.Sleep, 0.01f);
			Profile.Instance.TutorialSettings.IsNeedShowPlayDenial = true;
			button.onClick.Invoke();
			Assert.Equal(AnimalBehaviourType.Denied, pet.CurrentBehaviour.BehaviourType);
			Assert.Empty(EngineHost.Exceptions);
			// At the refusal's end the PlayDenial check board shows; its "don't show again" box,
			// ticked, turns the notice off.
			GameWorld.RunUntil(() => MessageBoardManager.Instance.IsShowing, 5);
			Assert.Equal(MessageBoardType.PlayDenial, MessageBoardManager.Instance.CurrentMsgType);
			Assert.Equal(1, Info[ToyType.Ball]);
			// The board's view is private, so it is read by reflection to reach its checkbox and
			// Ok button.
			var board = (GameObject)typeof(MessageBoardManager).GetField("m_activeView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(MessageBoardManager.Instance);
			board.transform.Find("CheckMark").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
			board.transform.Find("Ok").GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
			Assert.False(MessageBoardManager.Instance.IsShowing);
			Assert.False(Profile.Instance.TutorialSettings.IsNeedShowPlayDenial);
		}

		[Fact]
		public void ABoneTreatIsEatenOnlyWhenThereAreBones()
		{
			var pet = SpawnPet();
			// Added to an inactive object, so the menu's enable-time logic does not run; only the
			// private handler is called.
			var menu = Inactive("MainGameUI").AddComponent<GameMenuUI>();
			Info.BonesCount = 0;
			Call(menu, "OnThrowBones");
			Assert.Equal(AnimalBehaviourType.Idle, pet.CurrentBehaviour.BehaviourType);

			Info.BonesCount = 2;
			Call(menu, "OnThrowBones");
			Assert.Equal(AnimalBehaviourType.Stimulation, pet.CurrentBehaviour.BehaviourType);
			RunUntilIdle(pet);
			// A bone treat uses one of two bones, gives 1 experience and raises Feed from 0.5 to
			// 0.55.
			Assert.Equal((1, 1), (Info.BonesCount, Info.AnimalExperience));
			Assert.Equal(0.55f, Need(HappinessType.Feed), 3);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void OvereatingMakesTheDogIllFromItsDiseaseLevel()
		{
			var pet = SpawnPet();
			Info.AnimalLevel = 3;
			Info.DiseaseValue = DiseaseState.Normal;
			Info[FoodType.Burger] = 1;
			// Feed starts at 1.9, and a burger raised Feed by 0.5 in the human-food test. Eating
			// pushes the dog into Overeating, and Feed reads 2 afterwards.
			Info.SetHappinessValue(HappinessType.Feed, 1.9f);
			pet.GetBehaviour<AnimalBehaviourFood>(AnimalBehaviourType.Food).SetAnimalFood(FoodType.Burger);
			GameWorld.RunUntil(() => Info.DiseaseValue == DiseaseState.Overeating, 10);
			Assert.Equal(2f, Need(HappinessType.Feed));
			// The disease state is shared, so it is reset to Normal for later tests.
			Info.DiseaseValue = DiseaseState.Normal;
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheOvereatingBoardUsesAnOwnedPotionInTheShopOrSendsTheDogToHealing()
		{
			var pet = SpawnPet();
			var ui = new UiTests();
			// The potion count, burger count and level are saved here and restored in finally.
			int potions = Info[PotionType.HealDisease], burgers = Info[FoodType.Burger], level = Info.AnimalLevel;
			// Feeds a burger from Feed 1.9 until the board shows, then checks that it is the
			// Overeating board.
			void Overeat()
			{
				Info[FoodType.Burger] = 1;
				Info.SetHappinessValue(HappinessType.Feed, 1.9f);
				pet.GetBehaviour<AnimalBehaviourFood>(AnimalBehaviourType.Food).SetAnimalFood(FoodType.Burger);
				GameWorld.RunUntil(() => MessageBoardManager.Instance.IsShowing, 10);
				Assert.Equal((DiseaseState.Overeating, MessageBoardType.DiseaseOvereatInfo), (Info.DiseaseValue, MessageBoardManager.Instance.CurrentMsgType));
			}
			try
			{
				var menu = ui.Menu(); // no window controller yet: no tutorial tip over the menu
				var windows = ui.Windows();
				var ar = Inactive("ARController");
				// The AR controller has its own camera and roots. StartTracking is called on it
				// later to place the dog again after the shop.
				var room = Add<FakeKudanController>(ar, "m_camera", ar.AddComponent<Camera>(), "m_cameraRoot", new GameObject("CameraRoot"), "m_roomRoot", new GameObject("Room"));
				ar.SetActive(true);
				Info.AnimalLevel = 3;
				Info.DiseaseValue = DiseaseState.Normal;
				Info[PotionType.HealDisease] = 1;
				Overeat();
				var board = UiTests.Board.GetComponent<MessageBoardDiseaseView>();
				Assert.NotNull(board);
				Assert.Equal(("Your pet ate too much! Heal it, or give it a potion.", "Heal", "Potion"),
					(Child("Message"), Child("Ok/Text"), Child("Cancel/Text")));
				string Child(string path) => board.transform.Find(path).GetComponent<UnityEngine.UI.Text>().text;

				// Cancel opens the potion shop with the owned cure selected. Three frames let the
				// shop build its views before the select button is pressed.
				UiTests.Tap(UiTests.BoardButton("Cancel")); // the potion shop, the owned cure picked
				var shop = (ShopPanel)windows.CurrentWindow;
				EngineHost.RunFrames(3);
				ShopTests.Get<UnityEngine.UI.Button>(ShopTests.Get<ShopPotionView>(shop, "m_potionView"), "m_selectButton").onClick.Invoke();
				// The owned potion is used: the disease becomes Healed and the potion count drops
				// to 0.
				Assert.Equal((DiseaseState.Healed, 0), (Info.DiseaseValue, Info[PotionType.HealDisease]));
				// Out of the shop (without the AR room and window controller, which would start the level-up
				// and tutorials) the dog is placed again and the menu, back on, turns Healed to Normal.
				room.StartTracking();
				UnityEngine.Object.Destroy(ar);
				UnityEngine.Object.Destroy(windows.gameObject);
				EngineHost.Frame();
				menu.gameObject.SetActive(true);
				Assert.Equal(DiseaseState.Normal, Info.DiseaseValue);

				Overeat();
				UiTests.Tap(UiTests.BoardButton("Ok"));
				// The Ok button loads the HealingPills scene, so the finally block loads the main
				// scene again for later tests.
				GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneNames.HealingPills.ToString(), 10);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Info.DiseaseValue = DiseaseState.Normal;
				(Info[PotionType.HealDisease], Info[FoodType.Burger], Info.AnimalLevel) = (potions, burgers, level);
				ui.Dispose();
				LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName);
				GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == LoadManager.MainSceneName.ToString());
			}
		}

		static void Text(out UnityEngine.UI.Text text) => text = new GameObject("Text").AddComponent<UnityEngine.UI.Text>();

		[Fact]
		public void AFreshProfilesQuestOfTheDayIsShownInWordsDoneByItsPhotoAndCollectedOnce()
		{
			var pet = SpawnPet();
			var daily = Profile.Instance.DailyRewardSettings;
			// A fresh profile: no quest day yet, the first quest stored, none done.
			(daily.QuestUseDay, daily.CurrentQuest) = (new DateTime(), QuestType.PhotoWhenEat);
			foreach (QuestType quest in Enum.GetValues(typeof(QuestType))) daily[quest] = false;
			daily.SetDaylyQuestStatus(DailyQuestStatus.NeedActivate);
			// The menu's quest button: shown with its animation while a quest waits, then counting down.
			var windows = Build<WindowController>();
			var badgeGo = Inactive("DailyQuestButton");
			Text(out var countdown);
			countdown.transform.SetParent(badgeGo.transform, false);
			var badge = Add<DailyQuestLeftTimer>(badgeGo, "ButtonRoot", countdown.gameObject, "leftTime", countdown, "Animator", countdown.gameObject.AddComponent<Animator>());
			badgeGo.SetActive(true);
			// While a quest waits to be given, the badge's animator plays and the countdown object
			// is shown.
			Assert.True(badge.Animator.enabled && badge.Animator.GetBool("Play") && countdown.gameObject.activeSelf);
			var window = windows.ShowWindow(WindowName.DailyQuestPanel); // the quest button: today's quest is given
			Assert.Equal((DailyQuestStatus.Activate, QuestType.PhotoWhenEat), (daily.GetDaylyQuestStatus(), daily.CurrentQuest));
			Assert.Equal("Take a photo of your pet while it eats", window.transform.Find("TaskText").GetComponent<UnityEngine.UI.Text>().text);
			Transform Reward(int i, string part) => window.transform.Find("Rewards/Reward" + i + "/" + part);
			// 3 coins, 5 bones and a chicken: their icons, the count shown where more than one.
			Assert.Equal(new[] { "Coin", "Bones", "Chicken" }, Array.ConvertAll(new[] { 1, 2, 3 }, i => Reward(i, "Icon").GetComponent<UnityEngine.UI.Image>().sprite.name));
			Assert.Equal(new[] { true, true, false }, Array.ConvertAll(new[] { 1, 2, 3 }, i => Reward(i, "CountView").gameObject.activeSelf));
			Assert.Equal(("3", "5"), (Reward(1, "CountView/Count").GetComponent<UnityEngine.UI.Text>().text, Reward(2, "CountView/Count").GetComponent<UnityEngine.UI.Text>().text));
			// After one frame the badge stops animating and shows the manager's time left,
			// formatted as hh:mm:ss.
			EngineHost.Frame();
			Assert.Matches(@"^\d\d:\d\d:\d\d$", Singleton<DailyQuestManager>.Instance.GetLeftQuestTime());
			Assert.False(badge.Animator.enabled);
			Assert.Equal(Singleton<DailyQuestManager>.Instance.GetLeftQuestTime(), countdown.text);
			UiTests.Tap(window.transform.Find("Close").GetComponent<UnityEngine.UI.Button>());
			Assert.Null(windows.CurrentWindow);

			// An action of a different quest leaves the status at Activate.
			Singleton<DailyQuestManager>.Instance.ApplyQuestAction(QuestType.RubMyBelly); // another quest's action counts for nothing
			Assert.Equal(DailyQuestStatus.Activate, daily.GetDaylyQuestStatus());
			var shooter = QuestWindowTests.Shooter(built);
			// Feed is set to 0.5 so the dog eats; a full dog refuses the bowl, as the dog-food
			// test shows.
			Info.SetHappinessValue(HappinessType.Feed, 0.5f);
			NeedButton(AnimalBehaviourType.HappinesFeed, out _).StartHappines();
			QuestWindowTests.Shoot(shooter); // a photo of the eating dog
			Assert.Equal(DailyQuestStatus.NeedRewarded, daily.GetDaylyQuestStatus());
			RunUntilIdle(pet);
			badgeGo.SetActive(false);
			int coins = MainManager.Instance.AccountInfo.TamabuksCount, bones = Info.BonesCount, chickens = Info[FoodType.Chicken];
			// Toggling the badge off and on opens the quest panel, which pays 3 coins, 5 bones and
			// 1 chicken and marks the quest Complete.
			badgeGo.SetActive(true); // the menu shown again opens the quest panel, which gives the reward
			Assert.Equal(WindowName.DailyQuestPanel, windows.CurrentWindow.WindowName);
			Assert.Equal((coins + 3, bones + 5, chickens + 1), (MainManager.Instance.AccountInfo.TamabuksCount, Info.BonesCount, Info[FoodType.Chicken]));
			Assert.Equal(DailyQuestStatus.Complete, daily.GetDaylyQuestStatus());
			Assert.False(countdown.gameObject.activeSelf);
			UiTests.Tap(windows.CurrentWindow.transform.Find("RewardView/Collect").GetComponent<UnityEngine.UI.Button>());
			Assert.Null(windows.CurrentWindow);
			badgeGo.SetActive(false);
			// Once the reward is collected, toggling the badge again opens no window and pays
			// nothing more.
			badgeGo.SetActive(true); // collected once: the menu opens nothing more
			Assert.Null(windows.CurrentWindow);
			Assert.Equal(chickens + 1, Info[FoodType.Chicken]);
			// The coins, bones and chickens are put back to their earlier values, since the
			// profile is shared.
			MainManager.Instance.AccountInfo.AddCoins(coins - MainManager.Instance.AccountInfo.TamabuksCount, CoinSourceType.DailyReward);
			(Info.BonesCount, Info[FoodType.Chicken]) = (bones, chickens);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void TheDogLicksAnARCameraCloseInFrontOfItsHeadThenWaitsOutTheCooldown()
		{
			var pet = SpawnPet();
			var arGo = Inactive("ARController");
			var cam = new GameObject("ARCamera").AddComponent<Camera>();
			built.Add(cam.gameObject);
			Add<FakeKudanController>(arGo, "m_camera", cam);
			arGo.SetActive(true);
			GameObject face = new GameObject("LickAnimator"), lickCamera = new GameObject("LickCamera");
			built.Add(face); built.Add(lickCamera);
			var lickGo = Inactive("CameraLicking");
			// The lick face and lick camera start inactive and are shown only while a lick plays.
			// The cooldown is 5 seconds.
			Add<CameraLickingController>(lickGo, "m_animatorObject", face, "m_lickCamera", lickCamera, "m_lickCooldown", 5f);
			lickGo.SetActive(true);
			var rate = new StoreRateController(); // the main menu's rate-us counter
			rate.Init();
			var tutorial = Profile.Instance.TutorialSettings;
			int tries = tutorial.LickRateTriesCount;
			bool prompt = tutorial.IsNeedShowStoreRateMessage;
			tutorial.IsNeedShowStoreRateMessage = true;
			// With one try left and the prompt enabled, the first lick should bring up the rate-us
			// board. The tries count and prompt flag are saved above and restored in finally.
			tutorial.LickRateTriesCount = 1;
			MessageBoardManager.Instance.TryCloseMessage();
			var log = new List<AnimalBehaviourType>();
			pet.EventBehaviourStarted += log.Add;
			var body = pet.Animal.transform;
			// Places the camera at the given distance ahead of the body and height above it, aims
			// it at the head, and runs three frames for the lick check.
			void CameraAt(float ahead, float up)
			{
				cam.transform.position = body.position + body.forward * ahead + Vector3.up * up;
				cam.transform.LookAt(pet.Animal.HeadTransform);
				EngineHost.RunFrames(3);
			}
			try
			{
				Assert.False(face.activeSelf || lickCamera.activeSelf);
				CameraAt(100, 100); // too far
				CameraAt(-10, 10); // behind the dog
				// Too far, behind the dog, or level with the head: none of these positions starts
				// a lick.
				CameraAt(10, 0); // level with the head
				Assert.Empty(log);
				CameraAt(10, 10);
				Assert.Equal(new[] { AnimalBehaviourType.CameraLick }, log);
				Assert.True(face.activeSelf && lickCamera.activeSelf);
				RunUntilIdle(pet);
				Assert.False(face.activeSelf || lickCamera.activeSelf);
				Assert.Equal(MessageBoardType.RateOnStore, MessageBoardManager.Instance.CurrentMsgType);
				// After the lick the rate board shows, and the tries counter reads 10.
				Assert.Equal(10, tutorial.LickRateTriesCount);
				MessageBoardManager.Instance.TryCloseMessage();
				// The camera stays in place: no second lick during the 5 second cooldown, and one
				// more after it.
				CameraAt(10, 10); // still cooling down
				Assert.Single(log, AnimalBehaviourType.CameraLick);
				EngineHost.RunSeconds(5);
				Assert.Equal(2, log.FindAll(b => b == AnimalBehaviourType.CameraLick).Count);
				RunUntilIdle(pet);
			}
			finally
			{
				rate.DeInit();
				tutorial.LickRateTriesCount = tries;
				tutorial.IsNeedShowStoreRateMessage = prompt;
				MessageBoardManager.Instance.TryCloseMessage();
			}
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
