using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;
using static Game.Tests.UiTests;

namespace Game.Tests
{
	/// <summary>
	/// Issue 20: the foods, toys, potions, extras and special offers the balance offers, met the way a
	/// player meets them, from the project's own data.
	/// </summary>
	public class ShopDataTests : IDisposable
	{
		readonly UiTests ui = new UiTests();
		readonly List<GameObject> built = new List<GameObject>();
		static AnimalInfo Info => MainManager.Instance.AnimalInfo;
		static AccountInfo Account => MainManager.Instance.AccountInfo;
		static MessageBoardManager Boards => MessageBoardManager.Instance;

		public void Dispose()
		{
			foreach (var go in built) UnityEngine.Object.Destroy(go);
			if (WindowController.runtime) UnityEngine.Object.Destroy(WindowController.runtime.gameObject);
			ui.Dispose();
		}

		static void RunUntilIdle(AnimalController pet) => GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 10);

		/// <summary>Coins, bones and every food, toy and potion count, put back by the returned action.</summary>
		static Action Wallet()
		{
			var balance = BalanceManager.Instance;
			int coins = Account.TamabuksCount, bones = Info.BonesCount;
			var foods = balance.FoodTypes.ToDictionary(f => f, f => Info[f]);
			var toys = balance.ToyTypes.Where(t => t != ToyType.None).ToDictionary(t => t, t => Info[t]);
			var potions = balance.PotionTypes.ToDictionary(p => p, p => Info[p]);
			return () =>
			{
				Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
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
			Profile.Instance.Save();
			PlayerPrefs.DeleteAll();
			var fresh = new AnimalInfoSettings();
			fresh.Load(new PlayerPrefsUnityObfImpl());
			Profile.Instance.AnimalInfoSettings = fresh;
			try
			{
				var pet = PetTests.SpawnPet(built);
				var slots = Enumerable.Range(0, 3).Select(i => ui.Scene<HappinessToyItemUI>("Toy" + i)).ToArray();
				ui.Scene<HappinessPlayPanelUI>("PlayPanel", p => Set(p, "m_playButtons", slots));
				EngineHost.Frame();
				Assert.Equal(new[] { ToyType.Ball, ToyType.Frisbee, ToyType.Baloon }, slots.Select(s => s.ToyShopItemType));
				Assert.Equal(new[] { "15", "10", "20" }, slots.Select(s => Get<Text>(s, "m_toysCount").text));
				foreach (var slot in slots)
				{
					Info.SetHappinessValue(HappinessType.Sleep, 1f);
					int count = Info[slot.ToyShopItemType];
					Tap(Get<Button>(slot, "m_button"));
					Assert.Equal(AnimalBehaviourType.HappinesPlay, pet.CurrentBehaviour.BehaviourType);
					RunUntilIdle(pet);
					Assert.Equal(count - 1, Info[slot.ToyShopItemType]);
				}
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Profile.Instance.AnimalInfoSettings = saved;
				Profile.Instance.Save();
			}
		}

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
					Info.ClearSelectedFood();
					Info[food] = 1;
					Info.AddSelectedFood(food);
					panel.gameObject.SetActive(false);
					panel.gameObject.SetActive(true);
					Assert.Equal(food, slots[0].FoodShopItemType);
					Info.SetHappinessValue(HappinessType.Feed, 0f);
					slots[0].SetFood();
					Assert.Equal(AnimalBehaviourType.Food, pet.CurrentBehaviour.BehaviourType);
					RunUntilIdle(pet);
					Assert.Equal(0, Info[food]);
				}
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				restore();
				Info.SetHappinessValue(HappinessType.Feed, feed);
				Info.ClearSelectedFood();
				foreach (var food in selected) Info.AddSelectedFood(food);
			}
		}

		DailyQuestUI QuestWindow() => ui.Scene<DailyQuestUI>("DailyQuestPanel", w =>
		{
			Set(w, "m_Rewards", Enumerable.Range(0, 3).Select(i => ui.Scene<DailyQuestRewardUi>("Reward" + i, null, w.transform)).ToArray());
			Set(w, "m_RewardSprites", new Sprite[2]);
			Set(Get<SoundObject>(w, "m_Sound"), "m_AudioClips", new[] { new AudioClip() });
		});

		[Fact]
		public void DailyRewardsOfWeeksTwoAndThreeAndEveryQuestsRewardOpenAndGrant()
		{
			var daily = Profile.Instance.DailyRewardSettings;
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
					int before = granted();
					windows.ShowWindow(WindowName.DailyRewardPanel);
					EngineHost.Frame();
					Assert.Equal(before + count, granted());
					windows.CloseCurrentWindow();
				}

				daily.QuestUseDay = DateTime.Now;
				foreach (QuestType quest in Enum.GetValues(typeof(QuestType)))
				{
					daily.CurrentQuest = quest;
					Singleton<DailyQuestManager>.Instance.SetDaylyQuestStatus(DailyQuestStatus.NeedRewarded);
					var rewards = BalanceManager.Instance.GetQuestRewards((int)quest);
					var potion = rewards.FirstOrDefault(r => r.RewardType == RewardType.Potion);
					int potions = potion == null ? 0 : Info[(PotionType)potion.Index];
					QuestWindow();
					Assert.Equal(DailyQuestStatus.Complete, daily.GetDaylyQuestStatus());
					if (potion != null) Assert.Equal(potions + potion.Count, Info[(PotionType)potion.Index]);
				}
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				(daily.DayNum, daily.WeekNum, daily.FirstDayUse, daily.LastCompleteDay, daily.CurrentQuest, daily.QuestUseDay) = saved;
				Singleton<DailyQuestManager>.Instance.SetDaylyQuestStatus(status);
				restore();
			}
		}

		static MessageBoardExtraItemView ExtraBoard => Board.GetComponent<MessageBoardExtraItemView>();
		static (string, string) ExtraBoardTexts => (Get<Text>(ExtraBoard, "m_titleText").text, Get<Text>(ExtraBoard, "m_messageText").text);

		[Fact]
		public void EveryPotionOnceOwnedIsListedInThePotionTabAndUsedAsItsCodeSays()
		{
			var settings = Profile.Instance.AnimalInfoSettings;
			var saved = (settings.IsAgePermanent, Info.AnimalSkinType, Info.GetHappinessValue(HappinessType.Sleep));
			var restore = Wallet();
			try
			{
				PetTests.SpawnPet(built);
				foreach (var potion in BalanceManager.Instance.PotionTypes) Info[potion] = 1;
				var panel = ShopTests.OpenShop(p => p.OpenPotionShopOnStart());
				var view = Get<ShopPotionView>(panel, "m_potionView");
				var own = Get<List<PotionShopItem>>(view, "m_ownItems");
				Assert.Equal(BalanceManager.Instance.PotionTypes.OrderBy(t => t), own.Select(i => i.PotionType).OrderBy(t => t));
				Assert.DoesNotContain(own, i => i.DescriptionCaption.EndsWith("Caption") || i.Description.EndsWith("Des"));
				var use = Get<Button>(view, "m_selectButton");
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

				// The puppy's age made permanent: the age potions are refused with a board offering the cancel potion.
				Use(PotionType.TransformAgePermanentPuppy);
				Assert.Equal((true, AnimalAge.Puppy), (settings.IsAgePermanent, Info.AnimalAge));
				ShopTests.Click(own.Single(i => i.PotionType == PotionType.TransformAgePermanentPuppy));
				Assert.Equal(MessageBoardType.PotionPermanentActive, Boards.CurrentMsgType);
				Assert.Equal(("Age is fixed", "Your pet already has this fixed age. Use the cancel potion to change it."), ExtraBoardTexts);
				Boards.TryCloseMessage();
				ShopTests.Click(own.Single(i => i.PotionType == PotionType.TransformAgeUp));
				Assert.Equal(MessageBoardType.PotionPermanentCancel, Boards.CurrentMsgType);
				Assert.Equal(("Age is fixed", "Your pet's age is fixed. Use the cancel potion before this one."), ExtraBoardTexts);
				Assert.False(use.interactable);
				Boards.TryCloseMessage();
				Use(PotionType.TransformCancel);
				Assert.False(settings.IsAgePermanent);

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
	}
}
