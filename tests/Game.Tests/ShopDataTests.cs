/*
 * Tests drive the shop's foods, toys, potions, daily rewards and special offers through the game's
 * own UI components and singletons, and check the counts, behaviours and boards that result. Each
 * test first snapshots the profile state it will change, often through Wallet's restoring action,
 * and puts it back in a finally block, so later tests in the class start from the same data.
 * Spawned objects go into the built list, which Dispose destroys. Private fields are read and
 * written by name with Get and Set, and the engine is advanced with EngineHost.Frame, RunFrames
 * and GameWorld.RunUntil. Most tests end by asserting that EngineHost.Exceptions is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;
using static Game.Tests.UiTests;

namespace Game.Tests
{
	/// <summary>
	/// The foods, toys, potions, extras and special offers the balance offers, met the way a
	/// player meets them, from the project's own data.
	/// </summary>
	public class ShopDataTests : IClassFixture<FreshGameServerProcess>, IDisposable
	{
		/// <summary>
		/// Scene helper shared by every test; Dispose releases it last, after the objects built on
		/// top of it are destroyed.
		/// </summary>
		readonly UiTests ui = new UiTests();
		/// <summary>
		/// Every pet or object a test spawns through PetTests.SpawnPet is added here so Dispose can
		/// destroy it whether the test passed or not.
		/// </summary>
		readonly List<GameObject> built = new List<GameObject>();
		static AnimalInfo Info => MainManager.Instance.AnimalInfo;
		static AccountInfo Account => MainManager.Instance.AccountInfo;
		static TutorialSettings Tutorial => Profile.Instance.TutorialSettings;
		static MessageBoardManager Boards => MessageBoardManager.Instance;

		/// <summary>
		/// Destroys spawned objects first, then the runtime window controller's object only if one
		/// exists, then the UI helper.
		/// </summary>
		public void Dispose()
		{
			foreach (var go in built) UnityEngine.Object.Destroy(go);
			if (WindowController.runtime) UnityEngine.Object.Destroy(WindowController.runtime.gameObject);
			ui.Dispose();
		}

		/// <summary>
		/// Advances the world until the pet's current behaviour is Idle again, with 10 as the limit
		/// passed to RunUntil; tests call it after starting a play or feed so the item count and
		/// model are checked once the action has finished.
		/// </summary>
		static void RunUntilIdle(AnimalController pet) => GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 10);

		/// <summary>Coins, bones and every food, toy and potion count, put back by the returned action.</summary>
		static Action Wallet()
		{
			// Snapshot of every currency and item count a test can spend or be granted.
			var balance = BalanceManager.Instance;
			int coins = Account.TamabuksCount, bones = Info.BonesCount;
			// Counts are read per type from the balance lists, so types the balance does not list
			// are neither saved nor restored.
			var foods = balance.FoodTypes.ToDictionary(f => f, f => Info[f]);
			// ToyType.None is skipped, so the indexer is never read or written for it.
			var toys = balance.ToyTypes.Where(t => t != ToyType.None).ToDictionary(t => t, t => Info[t]);
			var potions = balance.PotionTypes.ToDictionary(p => p, p => Info[p]);
			return () =>
			{
				// Coins are restored through AddCoins with the difference rather than by
				// assignment; for example, 120 saved and 220 now adds -100.
				Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
				// Bones and item counts are written back directly; the for-loops replay each saved
				// dictionary entry.
				Info.BonesCount = bones;
				foreach (var f in foods) Info[f.Key] = f.Value;
				foreach (var t in toys) Info[t.Key] = t.Value;
				foreach (var p in potions) Info[p.Key] = p.Value;
			};
		}

		[Fact]
		public void AFreshProfilesPlayPanelOpensWithItsThreeDefaultToysAndEachPlays()
		{
			// A first launch: the pet's settings load from empty prefs; the player's own come back after.
			var saved = Profile.Instance.AnimalInfoSettings;
			// The current settings are written out before PlayerPrefs is wiped, and the in-memory
			// object stays held in saved for the finally block.
			Profile.Instance.Save();
			PlayerPrefs.DeleteAll();
			var fresh = new AnimalInfoSettings();
			// Loading from the just-emptied prefs gives the settings a first launch would get.
			fresh.Load(new PlayerPrefsUnityObfImpl());
			Profile.Instance.AnimalInfoSettings = fresh;
			try
			{
				var pet = PetTests.SpawnPet(built);
				// Three toy slots named Toy0 to Toy2 are wired into the panel's m_playButtons, and
				// one frame lets the panel fill them.
				var slots = Enumerable.Range(0, 3).Select(i => ui.Scene<HappinessToyItemUI>("Toy" + i)).ToArray();
				ui.Scene<HappinessPlayPanelUI>("PlayPanel", p => Set(p, "m_playButtons", slots));
				EngineHost.Frame();
				// A fresh profile offers Ball, Frisbee and Baloon in that slot order, with counts
				// 15, 10 and 20.
				Assert.Equal(new[] { ToyType.Ball, ToyType.Frisbee, ToyType.Baloon }, slots.Select(s => s.ToyShopItemType));
				Assert.Equal(new[] { "15", "10", "20" }, slots.Select(s => Get<Text>(s, "m_toysCount").text));
				foreach (var slot in slots)
				{
					// Sleep happiness is set to 1 before every tap so each toy is tried from the
					// same pet state.
					Info.SetHappinessValue(HappinessType.Sleep, 1f);
					int count = Info[slot.ToyShopItemType];
					Tap(Get<Button>(slot, "m_button"));
					Assert.Equal(AnimalBehaviourType.HappinesPlay, pet.CurrentBehaviour.BehaviourType);
					RunUntilIdle(pet);
					// Each tap consumes one toy; for Ball, 15 becomes 14.
					Assert.Equal(count - 1, Info[slot.ToyShopItemType]);
				}
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// The player's settings object goes back, and Save writes it into the prefs
				// DeleteAll cleared.
				Profile.Instance.AnimalInfoSettings = saved;
				Profile.Instance.Save();
			}
		}

		/// <summary>
		/// Builds a food slot whose m_humanFoodCount text is moved under a new Badge child, and
		/// gives OnNeedOpenShop a fresh UnityEvent.
		/// </summary>
		HumanFoodItemUI FoodSlot(int i) => ui.Scene<HumanFoodItemUI>("Food" + i, s =>
		{
			var badge = new GameObject("Badge").transform;
			badge.SetParent(s.transform, false);
			Get<Text>(s, "m_humanFoodCount").transform.SetParent(badge, false);
			s.OnNeedOpenShop = new UnityEngine.Events.UnityEvent();
		});

		[Fact]
		public void EveryFoodTheBalanceOffersIsFedFromASlot()
		{
			var foods = BalanceManager.Instance.FoodTypes;
			// The player's selected foods, kept in their selection order so the finally block can
			// add them back in the same order.
			var selected = foods.Where(Info.IsFoodSelected).OrderBy(Info.GetSelectedFoodOrder).ToArray();
			float feed = Info.GetHappinessValue(HappinessType.Feed);
			var restore = Wallet();
			try
			{
				var pet = PetTests.SpawnPet(built);
				var slots = Enumerable.Range(0, 3).Select(FoodSlot).ToArray();
				var panel = ui.Scene<HumanFoodPanelUI>("HumanFoodPanel", p => Set(p, "m_humanFoodItems", slots));
				foreach (var food in foods)
				{
					// For each food the selection is reduced to just that food, with one item
					// owned.
					Info.ClearSelectedFood();
					Info[food] = 1;
					Info.AddSelectedFood(food);
					// Deactivating and reactivating the panel makes it fill its slots again from
					// the new selection, which slot 0's type then confirms.
					panel.gameObject.SetActive(false);
					panel.gameObject.SetActive(true);
					Assert.Equal(food, slots[0].FoodShopItemType);
					// Feed happiness is set to 0 before feeding.
					Info.SetHappinessValue(HappinessType.Feed, 0f);
					slots[0].SetFood();
					Assert.Equal(AnimalBehaviourType.Food, pet.CurrentBehaviour.BehaviourType);
					EngineHost.Frame();
					// The food model is looked up after one frame; its first child is the food's
					// prefab clone, so for SalmonSteak the child name is SalmonSteak(Clone).
					var model = pet.Root.GetComponentInChildren<DogHumanFoodInstancer>();
					Assert.Equal((food, food + "(Clone)"), (model.CurrentFoodType, model.transform.GetChild(0).name));
					RunUntilIdle(pet);
					// Once idle the single item has been eaten and the model object destroyed,
					// which Unity's bool conversion on the destroyed object reports as false.
					Assert.Equal(0, Info[food]);
					Assert.False(model);
				}
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				restore();
				Info.SetHappinessValue(HappinessType.Feed, feed);
				// The original selection is rebuilt by clearing it and adding the saved foods in
				// their old order.
				Info.ClearSelectedFood();
				foreach (var food in selected) Info.AddSelectedFood(food);
			}
		}

		[Fact]
		public void DailyRewardsOfWeeksTwoAndThreeAndEveryQuestsRewardOpenAndGrant()
		{
			var daily = Profile.Instance.DailyRewardSettings;
			// Every daily-reward and quest field the test overwrites, restored together in the
			// finally block.
			var saved = (daily.DayNum, daily.WeekNum, daily.FirstDayUse, daily.LastCompleteDay, daily.CurrentQuest, daily.QuestUseDay);
			var status = daily.GetDaylyQuestStatus();
			var restore = Wallet();
			var windows = ui.Windows();
			try
			{
				// Week 2's third day gives five salmon steaks, week 3's last day a cancel potion.
				foreach (var (week, day, granted, count) in new (int, int, Func<int>, int)[] { (2, 2, () => Info[FoodType.SalmonSteak], 5), (3, 4, () => Info[PotionType.TransformCancel], 1) })
				{
					(daily.WeekNum, daily.DayNum, daily.FirstDayUse, daily.LastCompleteDay) = (week, day, DateTime.Now.AddDays(-day), DateTime.Now.AddDays(-1));
					// granted reads the count of the reward's item, so the same check works for a
					// food and a potion.
					int before = granted();
					// Opening the panel grants the day's reward at once; for week 2 the salmon
					// count rises by 5.
					windows.ShowWindow(WindowName.DailyRewardPanel);
					EngineHost.Frame();
					Assert.Equal(before + count, granted());
					windows.CloseCurrentWindow();
				}

				// Marks the quest as taken today before every quest type is tried in turn.
				daily.QuestUseDay = DateTime.Now;
				foreach (QuestType quest in Enum.GetValues(typeof(QuestType)))
				{
					daily.CurrentQuest = quest;
					// The status is forced to NeedRewarded so that opening the panel pays the
					// reward and moves the status to Complete.
					Singleton<DailyQuestManager>.Instance.SetDaylyQuestStatus(DailyQuestStatus.NeedRewarded);
					var rewards = BalanceManager.Instance.GetQuestRewards((int)quest);
					var potion = rewards.FirstOrDefault(r => r.RewardType == RewardType.Potion);
					// Only a potion reward is counted; quests whose rewards hold no potion skip
					// the final count check.
					int potions = potion == null ? 0 : Info[(PotionType)potion.Index];
					windows.ShowWindow(WindowName.DailyQuestPanel);
					EngineHost.Frame();
					Assert.Equal(DailyQuestStatus.Complete, daily.GetDaylyQuestStatus());
					// The task text shown for the quest must not contain the string DailyQuest.
					Assert.DoesNotContain("DailyQuest", Get<Text>(windows.CurrentWindow, "m_TaskText").text);
					windows.CloseCurrentWindow();
					// The potion count is compared after the window closes; for a reward of 2 from
					// 1 owned the count must be 3.
					if (potion != null) Assert.Equal(potions + potion.Count, Info[(PotionType)potion.Index]);
				}
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				(daily.DayNum, daily.WeekNum, daily.FirstDayUse, daily.LastCompleteDay, daily.CurrentQuest, daily.QuestUseDay) = saved;
				// The quest status is put back through the manager rather than the settings tuple.
				Singleton<DailyQuestManager>.Instance.SetDaylyQuestStatus(status);
				restore();
			}
		}

		/// <summary>
		/// The extra-item view on the message board, and its title and message texts, read for the
		/// permanent-age boards.
		/// </summary>
		static MessageBoardExtraItemView ExtraBoard => Board.GetComponent<MessageBoardExtraItemView>();
		static (string, string) ExtraBoardTexts => (Get<Text>(ExtraBoard, "m_titleText").text, Get<Text>(ExtraBoard, "m_messageText").text);

		[Fact]
		public void EveryPotionOnceOwnedIsListedInThePotionTabAndUsedAsItsCodeSays()
		{
			var settings = Profile.Instance.AnimalInfoSettings;
			// Permanent-age flag, skin and sleep happiness are the profile fields this test
			// changes beyond the wallet.
			var saved = (settings.IsAgePermanent, Info.AnimalSkinType, Info.GetHappinessValue(HappinessType.Sleep));
			var restore = Wallet();
			try
			{
				var pet = PetTests.SpawnPet(built);
				// One of every potion, so each appears in the owned list and each Use ends at
				// zero.
				foreach (var potion in BalanceManager.Instance.PotionTypes) Info[potion] = 1;
				var panel = ShopTests.OpenShop(p => p.OpenPotionShopOnStart());
				var view = Get<ShopPotionView>(panel, "m_potionView");
				var own = Get<List<PotionShopItem>>(view, "m_ownItems");
				Assert.Equal(BalanceManager.Instance.PotionTypes.OrderBy(t => t), own.Select(i => i.PotionType).OrderBy(t => t));
				// No item's caption ends in Caption and no description ends in Des.
				Assert.DoesNotContain(own, i => i.DescriptionCaption.EndsWith("Caption") || i.Description.EndsWith("Des"));
				var use = Get<Button>(view, "m_selectButton");
				// Selects the potion, expects the use button enabled, uses it, confirms the age
				// board for age potions, and checks the single potion is gone.
				void Use(PotionType potion)
				{
					ShopTests.Click(own.Single(i => i.PotionType == potion));
					Assert.True(use.interactable);
					use.onClick.Invoke();
					if (potion.IsAgeTransform())
					{
						Assert.Equal(MessageBoardType.ConfirmAge, Boards.CurrentMsgType);
						Tap(BoardButton("Ok"));
					}
					Assert.Equal(0, Info[potion]);
				}

				Info.SetHappinessValue(HappinessType.Sleep, 0.2f);
				Use(PotionType.HappinessFull);
				Assert.Equal(1f, Info.GetHappinessValue(HappinessType.Sleep));
				var skin = Info.AnimalSkinType;
				Use(PotionType.ChangeSkin);
				Assert.NotEqual(skin, Info.AnimalSkinType);
				// The body material's texture name follows the new skin's number, so skin 3 must
				// show PuppySkin3.
				Assert.Equal("PuppySkin" + (int)Info.AnimalSkinType, pet.Animal.BodyMesh.GetComponent<SkinnedMeshRenderer>().material.mainTexture?.name);

				// The puppy's age made permanent: the age potions are refused with a board offering the cancel potion.
				Use(PotionType.TransformAgePermanentPuppy);
				Assert.Equal((true, AnimalAge.Puppy), (settings.IsAgePermanent, Info.AnimalAge));
				// Selecting the already active permanent potion again opens the
				// PotionPermanentActive board.
				ShopTests.Click(own.Single(i => i.PotionType == PotionType.TransformAgePermanentPuppy));
				Assert.Equal(MessageBoardType.PotionPermanentActive, Boards.CurrentMsgType);
				Assert.Equal(("Age is fixed", "Your pet already has this fixed age. Use the cancel potion to change it."), ExtraBoardTexts);
				Boards.TryCloseMessage();
				ShopTests.Click(own.Single(i => i.PotionType == PotionType.TransformAgeUp));
				Assert.Equal(MessageBoardType.PotionPermanentCancel, Boards.CurrentMsgType);
				Assert.Equal(("Age is fixed", "Your pet's age is fixed. Use the cancel potion before this one."), ExtraBoardTexts);
				// While the age is fixed the use button stays disabled for the age-up potion.
				Assert.False(use.interactable);
				Boards.TryCloseMessage();
				Use(PotionType.TransformCancel);
				Assert.False(settings.IsAgePermanent);

				// With a healthy pet the cure leaves the use button disabled.
				ShopTests.Click(own.Single(i => i.PotionType == PotionType.HealDisease)); // a healthy pet needs no cure
				Assert.False(use.interactable);
				ShopTests.Close(panel);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				(settings.IsAgePermanent, Info.AnimalSkinType) = (saved.Item1, saved.Item2);
				Info.SetHappinessValue(HappinessType.Sleep, saved.Item3);
				restore();
			}
		}

		/// <summary>
		/// The age potions drunk from the potion tab of the main scene: the pet's loader reloads the level, through the
		/// downloader scene (the servers' stand-in answering) when the new age's content is not yet on the device.
		/// </summary>
		[Fact]
		public void TheAgePotionsGrowHerWithHerDownloadedContentBringHerBackAndFixTheAdultAge()
		{
			var settings = Profile.Instance.AnimalInfoSettings;
			// Level, maximum level, age, sex, experience, dress and permanent flag all change as
			// the pet grows, so all are saved.
			var saved = (Info.AnimalLevel, Info.MaxAnimalLevel, Info.AnimalAge, Info.AnimalSex, Info.AnimalExperience, Info.AnimalDressType, settings.IsAgePermanent);
			// Owned clothes are saved as well and written back in the finally block.
			var clothes = BalanceManager.Instance.ClothTypes.ToDictionary(d => d, d => Info[d]);
			var bundles = new[] { AssetBundleType.AgeTeenager, AssetBundleType.AgeAdult, AssetBundleType.AgeOld };
			var restore = Wallet();
			try
			{
				(Info.AnimalLevel, Info.AnimalAge, Info.AnimalSex, Info.AnimalDressType, settings.IsAgePermanent) = (3, AnimalAge.Puppy, AnimalSex.Female, AnimalDressType.Base, false);
				LoadManager.Load(LoadManager.MainSceneName);
				EngineHost.Frame();
				PetTests.SpawnPet(built);
				// Teenager content is fetched after the AssetBundleConfirmAge board; the other two
				// steps only confirm the age.
				foreach (var (potion, board, age) in new[] {
					(PotionType.TransformAgeUp, MessageBoardType.AssetBundleConfirmAge, AnimalAge.Teenager),
					(PotionType.TransformAgeDown, MessageBoardType.ConfirmAge, AnimalAge.Puppy),
					(PotionType.TransformAgePermanentAdult, MessageBoardType.ConfirmAge, AnimalAge.Adult) })
				{
					Info[potion] = 1;
					// Each step opens a fresh potion shop in the reloaded scene, selects the
					// potion and uses it.
					var view = Get<ShopPotionView>(ShopTests.OpenShop(p => p.OpenPotionShopOnStart()), "m_potionView");
					ShopTests.Click(Get<List<PotionShopItem>>(view, "m_ownItems").Single(i => i.PotionType == potion));
					Get<Button>(view, "m_selectButton").onClick.Invoke();
					Assert.Equal(board, Boards.CurrentMsgType);
					Tap(BoardButton("Ok"));
					EngineHost.Frame();
					if (board == MessageBoardType.AssetBundleConfirmAge) // the new age's content is fetched first
						RoomEducationTests.Scene<AssetBundleDownloadView>("AssetBundleDownloadView").gameObject.SetActive(true);
					AgeTests.RunUntilInMain();
					EngineHost.Frame();
					PetTests.SpawnPet(built);
					// Waits for the new scene's player animal, since the pet is replaced by the
					// reload.
					GameWorld.RunUntil(() => MainManager.Instance.PlayerAnimal);
					var pet = (AnimalController)MainManager.Instance.PlayerAnimal;
					// Level is reset to the new age's minimum and the single potion is used up.
					Assert.Equal((age, ExperienceManager.Instance.GetMinLevelByAge(age), 0), (Info.AnimalAge, Info.AnimalLevel, Info[potion]));
					Assert.Equal((age, age + "Female"), (pet.Animal.AnimalAge, pet.Animal.name.Replace("(Clone)", "")));
					// Checked after every step, including the first, so the first download leaves
					// all three age bundles on disk.
					Assert.All(bundles, b => Assert.True(File.Exists(AgeTests.BundleFile(b))));
				}
				// Only the last potion, the permanent adult one, fixes the age.
				Assert.True(settings.IsAgePermanent);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				foreach (var dress in clothes) Info[dress.Key] = dress.Value;
				// Downloaded bundles are removed so later tests see the content missing again.
				AgeTests.DropBundles(bundles);
				(Info.AnimalLevel, Info.MaxAnimalLevel, Info.AnimalAge, Info.AnimalSex, Info.AnimalExperience, Info.AnimalDressType, settings.IsAgePermanent) = saved;
				restore();
				// The level-changed flag is cleared and any open board closed before the main
				// scene is reloaded with the restored profile.
				ExperienceManager.Instance.LevelChangedFlag = false;
				Boards.TryCloseMessage();
				LoadManager.Load(LoadManager.MainSceneName);
				EngineHost.Frame();
			}
		}

		// ---- special offers: the project's own balance and store catalogue

		static SharesTypeInfo Offer(SharesType type) => BalanceManager.Instance.SharesBalance.Infos.Single(i => i.SharesType == type);

		[Fact]
		public void TheFirstPurchaseOfferShowsOncePerLevelStepToPayersAndIsBoughtWhenPaid()
		{
			var analytics = Profile.Instance.AnalyticsSettings;
			// Level, payer status and purchase count decide whether the offer shows, so all three
			// are restored.
			var saved = (Info.AnimalLevel, analytics.PayerStatus, analytics.PurchaseNum);
			var restore = Wallet();
			// The offer's name keys the shown-level and accept-time records removed in the finally
			// block.
			string name = Offer(SharesType.FirstPurchase).Name;
			try
			{
				(Info.AnimalLevel, analytics.PurchaseNum) = (3, 0);
				var loader = ui.Scene<SharesBoardLoader>("SharesLoader");
				analytics.PayerStatus = PlayerStatus.payed_once;
				// A one-time payer gets no board even at level 3; each showing is given three
				// frames.
				loader.OnMainHUDShowed();
				EngineHost.RunFrames(3);
				Assert.Null(loader.GetComponentInChildren<SharesBoard>());

				analytics.PayerStatus = PlayerStatus.payer;
				loader.OnMainHUDShowed();
				EngineHost.RunFrames(3);
				var board = loader.GetComponentInChildren<SharesBoard>();
				Assert.Equal(("A welcome pack for your first purchase!", "$0.99"), (Get<Text>(board, "m_headline").text, Get<Text>(board, "m_ordinalPrice").text));
				Assert.False(Get<Text>(board, "m_timer").gameObject.activeSelf);
				// Showing records the level it was shown at, 3, under the offer's name.
				Assert.Equal(3, Tutorial.SharesShownLevel[name]);

				var buy = Get<Button>(board, "m_buyButton");
				int coins = Account.TamabuksCount, burgers = Info[FoodType.Burger];
				Tap(buy);
				EngineHost.Frame();
				// Without PayNextPurchases the tap grants nothing and the board stays.
				Assert.True(board && coins == Account.TamabuksCount);
				StandInStore.PayNextPurchases = true;
				Tap(buy);
				GameWorld.RunUntil(() => !board, 2);
				// A paid purchase adds 100 coins and 3 burgers, closes the board and hides the
				// notification.
				Assert.Equal((coins + 100, burgers + 3), (Account.TamabuksCount, Info[FoodType.Burger]));
				Assert.False(Get<SharesNotification>(loader, "m_notification").gameObject.activeSelf);

				// Shown at level 3: not again before the next step (5); the purchase made the player a one-time payer.
				Assert.Equal(PlayerStatus.payed_once, analytics.PayerStatus);
				analytics.PayerStatus = PlayerStatus.payer;
				Info.AnimalLevel = 4;
				loader.OnMainHUDShowed();
				EngineHost.RunFrames(3);
				Assert.Null(loader.GetComponentInChildren<SharesBoard>());
				// At level 5 the next step is reached and the board shows again.
				Info.AnimalLevel = 5;
				loader.OnMainHUDShowed();
				EngineHost.RunFrames(3);
				Assert.NotNull(loader.GetComponentInChildren<SharesBoard>());
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				StandInStore.PayNextPurchases = false;
				(Info.AnimalLevel, analytics.PayerStatus, analytics.PurchaseNum) = saved;
				restore();
				// Removing the records lets the offer show again in later runs.
				Tutorial.SharesShownLevel.Remove(name);
				Tutorial.SharesAcceptTime.Remove(name);
			}
		}

		[Fact]
		public void TheHalloweenOfferShowsInItsDatesKeepsAReminderAndIsBoughtOnlyWhenPaid()
		{
			var offer = Offer(SharesType.Holiday);
			var date = Get<SharesDate>(offer, "m_startDate");
			var savedDate = (Get<int>(date, "m_day"), Get<int>(date, "m_month"));
			var span = Get<SharesTimeSpan>(offer, "m_duration");
			long savedSpan = Get<long>(span, "m_seconds");
			// Only bonus clothes the player does not yet own, so the finally block takes back just
			// those granted here.
			var clothes = offer.Bonus.Cloth.Where(c => !Info[c]).ToArray();
			var saved = (Info.AnimalAge, Info.AnimalSex, Info.AnimalDressType);
			var restore = Wallet();
			var now = DateTime.Now;
			try
			{
				(Info.AnimalAge, Info.AnimalSex, Info.AnimalDressType) = (AnimalAge.Adult, AnimalSex.Male, AnimalDressType.Base);
				var loader = ui.Scene<SharesBoardLoader>("SharesLoader");
				var badge = Get<SharesNotification>(loader, "m_notification");
				EngineHost.Frame();
				Assert.False(badge.gameObject.activeSelf);
				// When today lies outside the configured dates no board opens.
				if (now < offer.StartDate || now > offer.StartDate + offer.Duration)
				{
					loader.OnMainHUDShowed();
					EngineHost.RunFrames(3);
					Assert.Null(loader.GetComponentInChildren<SharesBoard>());
				}

				// An offer from New Year's Eve that still runs today is active: it started last year.
				Set(date, "m_day", 30);
				Set(date, "m_month", 11);
				// The duration is set to the seconds since last Dec 31 plus 604800 more; on Jan 10
				// at noon that is 820800 + 604800 = 1425600, so the window spans today.
				Set(span, "m_seconds", (long)(now - new DateTime(now.Year - 1, 12, 31)).TotalSeconds + 604800);
				Assert.True(BalanceManager.Instance.SharesBalance.IsHolidayActive(offer));
				Set(span, "m_seconds", savedSpan);

				// The clock can't be moved: the offer's dates are, to start today.
				Set(date, "m_day", now.Day - 1);
				Set(date, "m_month", now.Month - 1);
				loader.OnMainHUDShowed();
				EngineHost.RunFrames(3);
				var board = loader.GetComponentInChildren<SharesBoard>();
				Assert.Equal("Halloween treats for your pet!", Get<Text>(board, "m_headline").text);
				Assert.StartsWith("06d:", Get<Text>(board, "m_timer").text);
				// Showing the board records its shown time under the offer's name.
				Assert.True(Tutorial.SharesShownTime.ContainsKey(offer.Name));

				Tap(Get<Button>(board, "m_buyButton"));
				EngineHost.Frame();
				// An unpaid tap leaves the board open and records no acceptance.
				Assert.True(board && !Tutorial.SharesAcceptTime.ContainsKey(offer.Name));
				Tap(Get<Button>(board, "m_closeButton"));
				EngineHost.Frame();
				Assert.False(board);
				// Closing without buying leaves the reminder badge on.
				Assert.True(badge.gameObject.activeSelf);

				// A restart within two days keeps the reminder; tapping it reopens the board.
				UnityEngine.Object.Destroy(loader.gameObject);
				EngineHost.Frame();
				loader = ui.Scene<SharesBoardLoader>("SharesLoader");
				badge = Get<SharesNotification>(loader, "m_notification");
				EngineHost.Frame();
				Assert.True(badge.gameObject.activeSelf);
				Tap(Get<Button>(badge, "m_button"));
				EngineHost.RunFrames(3);
				board = loader.GetComponentInChildren<SharesBoard>();

				int coins = Account.TamabuksCount, pies = Info[FoodType.HalloweenPie];
				StandInStore.PayNextPurchases = true;
				Tap(Get<Button>(board, "m_buyButton"));
				GameWorld.RunUntil(() => !board, 2);
				Assert.True(Tutorial.SharesAcceptTime.ContainsKey(offer.Name));
				// Paying grants 50 coins, 5 Halloween pies and the adult pumpkin, and hides the
				// badge.
				Assert.Equal((coins + 50, pies + 5), (Account.TamabuksCount, Info[FoodType.HalloweenPie]));
				Assert.True(Info[AnimalDressType.PumpkinAdult]);
				Assert.False(badge.gameObject.activeSelf);

				// The adult dog wears his pumpkin from the shop's cloth tab.
				var pet = PetTests.SpawnPet(built);
				var shop = ShopTests.OpenShop(p => p.OpenClothShopOnStart());
				var view = Get<ShopClothView>(shop, "m_clothView");
				ShopTests.Click(view.OwnItems.Single(i => i.ItemType == AnimalDressType.PumpkinAdult));
				Tap(Get<Button>(view, "m_dressButton"));
				Assert.Equal(AnimalDressType.PumpkinAdult, Info.AnimalDressType);
				// Wearing it leaves PumpkinAdult as the pet's only skinned mesh.
				Assert.Equal(new[] { "PumpkinAdult" }, pet.Animal.SkinedMeshes.Select(m => m.name));
				ShopTests.Close(shop);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				StandInStore.PayNextPurchases = false;
				Set(date, "m_day", savedDate.Item1);
				Set(date, "m_month", savedDate.Item2);
				Set(span, "m_seconds", savedSpan);
				(Info.AnimalAge, Info.AnimalSex, Info.AnimalDressType) = saved;
				restore();
				// Bonus clothes the player lacked at the start are taken back; ones owned before
				// stay owned.
				foreach (var cloth in clothes) Info[cloth] = false;
				Tutorial.SharesShownTime.Remove(offer.Name);
				Tutorial.SharesAcceptTime.Remove(offer.Name);
			}
		}
	}
}
