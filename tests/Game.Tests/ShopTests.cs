/*
 * Drives the shop window through its real buttons and checks coins, stock and analytics after each
 * purchase path: coins for food, toys, potions and bones, a free toy for an ad, coin packs and the
 * food pack through the store, the nanny through a confirmation board, ad coins, and level locks.
 * Each test sets its own balance with SetCoins, opens one tab with OpenShop, reaches private
 * fields by name through Get, and clicks with Click. Every test ends with Close and checks that
 * EngineHost recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	public class ShopTests : System.IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so the world is booted again before every
		/// test.
		/// </summary>
		public ShopTests()
		{
			GameWorld.Boot();
		}

		/// <summary>The window controller OpenShop uses goes: left in the scene, it would start the main menu's tutorials in later tests.</summary>
		public void Dispose()
		{
			if (WindowController.runtime) Object.Destroy(WindowController.runtime.gameObject);
			// Unity runs Object.Destroy at the end of the frame, so a frame is run here to let the
			// controller go before the next test.
			EngineHost.Frame();
		}

		internal static T Get<T>(object o, string field) => MiniScene.Get<T>(o, field);

		/// <summary>
		/// Finds the property whether public or not, so settings without a public setter can be
		/// forced into a state.
		/// </summary>
		internal static void SetProperty(object o, string name, object value) =>
			o.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);

		static AccountInfo Account => MainManager.Instance.AccountInfo;
		static AnimalInfo Animal => MainManager.Instance.AnimalInfo;

		static void SetCoins(int coins)
		{
			// Passes the difference from the current balance, which is negative when lowering it;
			// with 50 coins and a target of 30, AddCoins gets -20.
			Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
		}

		/// <summary>Opens the shop window the way GameMenuUI.OpenFoodShop & co. do, and runs its first frames.</summary>
		internal static ShopPanel OpenShop(System.Action<ShopPanel> tab)
		{
			// Reuses the controller already in the scene, so repeated openings in one test share a
			// single window stack.
			var controller = WindowController.runtime ?? GameWorld.Build<WindowController>();
			var panel = controller.ShowWindow(WindowName.ShopPanel).GetComponent<ShopPanel>();
			// The tab is chosen before any frame runs, so the panel's start-up code sees the
			// chosen tab.
			tab(panel);
			EngineHost.RunFrames(3);
			return panel;
		}

		internal static void Close(ShopPanel panel)
		{
			// Leaves through the panel's own back button, so the tests cover its closing path,
			// then runs a frame to finish it.
			Get<Button>(panel, "m_backButton").onClick.Invoke();
			EngineHost.Frame();
		}

		internal static void Click(ShopItem item) => Get<Button>(item, "m_button").onClick.Invoke();

		[Fact]
		public void BuyFoodWithCoinsPutsItOnThePlates()
		{
			SetCoins(30);
			int burgers = Animal[FoodType.Burger], pizzas = Animal[FoodType.Pizza];
			var panel = OpenShop(p => p.OpenFoodShopOnStart());
			var view = Get<ShopFoodView>(panel, "m_foodView");
			Assert.True(view.gameObject.activeSelf);
			var items = Get<List<FoodShopItem>>(view, "m_buyItems");
			var buy = Get<Button>(view, "m_buyButton");

			Click(items.First(i => i.ItemType == FoodType.Burger));
			buy.onClick.Invoke();
			Click(items.First(i => i.ItemType == FoodType.Pizza));
			buy.onClick.Invoke();

			// The balance traces 30 - 5 (burger) - 8 (pizza) = 17, matching the label checked
			// below.
			Assert.Equal((burgers + 1, pizzas + 1, 30 - 5 - 8), (Animal[FoodType.Burger], Animal[FoodType.Pizza], Account.TamabuksCount));
			// The last food bought is expected to be the selected one.
			Assert.True(Animal.IsFoodSelected(FoodType.Pizza));
			Assert.Equal("17", Get<Text>(panel, "m_tamabucksCount").text);
			Close(panel);
			Assert.Null(WindowController.runtime.CurrentWindow);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BuyToysAndOneFreeByWatchingAnAd()
		{
			SetCoins(12);
			// The level is raised so that the ball and frisbee are not level-locked.
			Animal.MaxAnimalLevel = 5;
			Profile.Instance.ApplicationSettings.FreeToysLeft = 1;
			int balls = Animal[ToyType.Ball], frisbees = Animal[ToyType.Frisbee];
			var panel = OpenShop(p => p.OpenToyShopOnStart());
			var view = Get<ShopToyView>(panel, "m_toyView");
			var items = Get<List<ToyShopItem>>(view, "m_buyItems");
			var buy = Get<Button>(view, "m_buyButton");
			Click(items.First(i => i.ItemType == ToyType.Ball));
			buy.onClick.Invoke();
			Click(items.First(i => i.ItemType == ToyType.Frisbee));
			// After the ball, 2 coins are left, too few for the frisbee, so Buy must be disabled.
			Assert.False(buy.interactable);

			// The toy offered for an ad is read back from the view, so the counts below allow for
			// it being a ball or a frisbee.
			ToyType featured = Get<ToyType>(view, "m_advertiseToyType");
			Click(items.First(i => i.ItemType == featured));
			Get<Button>(view, "m_advertiseButton").onClick.Invoke();
			EngineHost.Frame();

			Assert.Equal(balls + 1 + (featured == ToyType.Ball ? 1 : 0), Animal[ToyType.Ball]);
			Assert.Equal(frisbees + (featured == ToyType.Frisbee ? 1 : 0), Animal[ToyType.Frisbee]);
			// 12 - 10 for the ball leaves 2; the ad toy costs nothing and uses up the single free
			// toy.
			Assert.Equal((2, 0), (Account.TamabuksCount, Profile.Instance.ApplicationSettings.FreeToysLeft));
			Assert.False(Get<Button>(view, "m_advertiseButton").gameObject.activeSelf);
			Close(panel);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BuyAndUsePotions()
		{
			SetCoins(25);
			Animal.SetHappinessValue(HappinessType.Sleep, 0.2f);
			var panel = OpenShop(p => p.OpenPotionShopOnStart());
			var view = Get<ShopPotionView>(panel, "m_potionView");
			var items = Get<List<PotionShopItem>>(view, "m_sellableItems");
			var buy = Get<Button>(view, "m_buyButton");
			var use = Get<Button>(view, "m_selectButton");
			int heal = Animal[PotionType.HealDisease];

			Click(items.First(i => i.PotionType == PotionType.HealDisease));
			buy.onClick.Invoke();
			// With HealDisease selected, Use is expected to stay disabled although one was just
			// bought.
			Assert.False(use.interactable);
			Click(items.First(i => i.PotionType == PotionType.HappinessHalf));
			buy.onClick.Invoke();
			Assert.True(use.interactable);
			use.onClick.Invoke();

			// Sleep starts at 0.2 and the happiness potion is expected to raise it to 0.7; the
			// check allows three decimal places.
			Assert.Equal(0.7f, Animal.GetHappinessValue(HappinessType.Sleep), 3);
			// The 25 coins are spent on the two potions, and the happiness potion is used right
			// after purchase, so its count returns to 0.
			Assert.Equal((heal + 1, 0, 0), (Animal[PotionType.HealDisease], Animal[PotionType.HappinessHalf], Account.TamabuksCount));
			Close(panel);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BuyBonesWithCoins()
		{
			SetCoins(40);
			int bones = Animal.BonesCount;
			var panel = OpenShop(p => p.OpenCoinShopOnStart());
			var view = Get<ShopCoinView>(panel, "m_coinView");
			var items = Get<List<TamabonesShopItem>>(view, "m_bonesList");
			var buy = Get<Button>(view, "m_boneBuyButton");
			Click(items[1]);
			// The second bone pack is expected to be unaffordable with 40 coins.
			Assert.False(buy.interactable);
			Click(items[0]);
			buy.onClick.Invoke();
			// After one purchase of the first pack, the rest still covers a second.
			Assert.True(buy.interactable);
			buy.onClick.Invoke();
			// The two purchases of the first pack together give 100 bones and use up all 40 coins.
			Assert.Equal((bones + 100, 0), (Animal.BonesCount, Account.TamabuksCount));
			Close(panel);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BuyCoinsThroughTheStoreOnlyWhenPaidAndOncePerTransaction()
		{
			SetCoins(3);
			int purchases = Profile.Instance.AnalyticsSettings.PurchaseNum;
			var panel = OpenShop(p => p.OpenCoinShopOnStart());
			var view = Get<ShopCoinView>(panel, "m_coinView");
			var elbi = Get<ShopElbi>(view, "m_elbiView");
			var item = Get<List<CoinsShopItem>>(view, "m_coinsList").First(i => i.PurchaseProductType == PurchaseProductType.Small1Package);
			Click(item);
			EngineHost.Frame();
			Assert.True(elbi.gameObject.activeSelf);
			var buy = Get<Button>(elbi, "m_buyButton");
			Assert.True(buy.interactable);

			buy.onClick.Invoke();
			// The store has not paid, so nothing is credited or counted, and neither the
			// in-progress flag nor the wait view may be left on.
			Assert.Equal((3, purchases), (Account.TamabuksCount, Profile.Instance.AnalyticsSettings.PurchaseNum));
			Assert.False(SingletonGameObjectManual<PurchaseManager>.Instance.IsPurchaseInProgress);
			Assert.False(Get<WaitView>(view, "m_waitView").gameObject.activeSelf);

			StandInStore.PayNextPurchases = true;
			// The flag is reset in finally, so a failing purchase does not leave payments on for
			// later tests.
			try { buy.onClick.Invoke(); }
			finally { StandInStore.PayNextPurchases = false; }
			// The small pack adds 100 coins: 3 + 100 = 103.
			Assert.Equal(103, Account.TamabuksCount);
			Assert.Equal(purchases + 1, Profile.Instance.AnalyticsSettings.PurchaseNum);

			var manager = SingletonGameObjectManual<PurchaseManager>.Instance;
			var product = Get<IStoreController>(manager, "m_controller").products.WithID("coins_small1");
			// PurchaseEventArgs has no public constructor, so the same product's purchase event is
			// built by reflection to replay the transaction.
			var again = (PurchaseEventArgs)System.Activator.CreateInstance(typeof(PurchaseEventArgs), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { product }, null);
			manager.ProcessPurchase(again);
			// The replayed transaction must not credit the pack a second time.
			Assert.Equal(103, Account.TamabuksCount);
			Close(panel);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void BuyTheNannyWithCoinsAndTheFoodPackThroughTheStoreOnlyWhenPaid()
		{
			// Closes any board left open, so CurrentMsgType below reflects only this test's
			// confirmations.
			MessageBoardManager.Instance.TryCloseMessage();
			int coins = Account.TamabuksCount;
			SetCoins(120);
			var settings = Profile.Instance.AnimalInfoSettings;
			bool nanny = settings.IsDogNannyActive;
			settings.IsDogNannyActive = false;
			var foods = SingletonGameObjectManual<BalanceManager>.Instance.FoodTypes;
			var before = foods.Select(f => Animal[f]).ToArray();
			try
			{
				var panel = OpenShop(p => p.OpenCoinShopOnStart());
				var view = Get<ShopCoinView>(panel, "m_coinView");
				var extras = Get<List<ExtraShopItem>>(view, "m_extrasList");
				var pack = Get<List<ExtraShopItem>>(view, "m_packageList").Single(i => i.ExtraType == ExtraItemType.FoodPack);
				// Clicks an item, expects the given confirmation board, and presses its Buy
				// button, then runs a frame.
				void Confirm(ExtraShopItem item, MessageBoardType board)
				{
					Click(item);
					Assert.Equal(board, MessageBoardManager.Instance.CurrentMsgType);
					var buy = Get<Button>(Get<GameObject>(MessageBoardManager.Instance, "m_activeView").GetComponent<MessageBoardExtraItemView>(), "m_buyButton");
					Assert.True(buy.interactable);
					buy.onClick.Invoke();
					EngineHost.Frame();
				}

				var nannyItem = extras.Single(i => i.ExtraType == ExtraItemType.DogNanny);
				Confirm(nannyItem, MessageBoardType.ExtraItemBuyConfirmation);
				// The nanny costs 100 coins: 120 - 100 = 20.
				Assert.Equal((true, 20), (settings.IsDogNannyActive, Account.TamabuksCount));
				// The bought nanny is taken out of the extras list and marked unavailable.
				Assert.DoesNotContain(nannyItem, extras);
				Assert.False(nannyItem.IsItemAvailable);

				Confirm(pack, MessageBoardType.FoodPackBuyConfirmation);
				// Without payment, no food is added.
				Assert.Equal(before, foods.Select(f => Animal[f]));
				Assert.False(SingletonGameObjectManual<PurchaseManager>.Instance.IsPurchaseInProgress);
				Assert.False(Get<WaitView>(view, "m_waitView").gameObject.activeSelf);
				StandInStore.PayNextPurchases = true;
				Confirm(pack, MessageBoardType.FoodPackBuyConfirmation);
				// A paid food pack adds 5 of every food type, and the pack stays available for
				// buying again.
				Assert.Equal(before.Select(n => n + 5), foods.Select(f => Animal[f]));
				Assert.True(pack.IsItemAvailable);
				Close(panel);
			}
			finally
			{
				StandInStore.PayNextPurchases = false;
				settings.IsDogNannyActive = nanny;
				SetCoins(coins);
				for (int i = 0; i < foods.Length; i++) Animal[foods[i]] = before[i];
				MessageBoardManager.Instance.TryCloseMessage();
			}
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void WatchAnAdForCoinsWhileTodaysAllowanceLasts()
		{
			SetCoins(0);
			var settings = Profile.Instance.AnimalInfoSettings;
			// One ad is marked as already watched today; LastShopAdsTime set to now keeps that
			// count on today.
			SetProperty(settings, "ShopWatchADS", 1);
			SetProperty(settings, "LastShopAdsTime", System.DateTime.Now);
			var panel = OpenShop(p => p.OpenCoinShopOnStart());
			var tv = panel.GetComponentInChildren<TVWatchItem>();
			var watch = Get<Button>(tv, "m_button");
			watch.onClick.Invoke();
			EngineHost.Frame();
			watch.onClick.Invoke();
			EngineHost.Frame();
			// Starting from 0, the balance is expected to reach 2 after the two presses.
			Assert.Equal(2, Account.TamabuksCount);
			// The TV item is then expected to show its white-noise state.
			Assert.True(Get<GameObject>(tv, "m_whiteNoise").activeSelf);
			Close(panel);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void NewItemBadgesAndLevelLocks()
		{
			SetCoins(50);
			// At level 2 the sushi special is expected to be locked.
			Animal.MaxAnimalLevel = 2;
			// With the frisbee removed from the unlocked toys, the toy tab gets a new-item badge
			// while the food tab gets none.
			Profile.Instance.TutorialSettings.UnlockedToyItems.Remove(ToyType.Frisbee);
			var panel = OpenShop(p => p.OpenFoodShopOnStart());
			Assert.True(Get<Animator>(panel, "m_toyExclaim").gameObject.activeSelf);
			Assert.False(Get<Animator>(panel, "m_foodExclaim").gameObject.activeSelf);
			var view = Get<ShopFoodView>(panel, "m_foodView");
			var sushi = Get<List<FoodShopItem>>(view, "m_specialItems").Single(i => i.ItemType == FoodType.Sushi);
			Assert.False(sushi.IsAvailable);
			Click(sushi);
			// Choosing a locked item hides the Buy button rather than just disabling it.
			Assert.False(Get<Button>(view, "m_buyButton").gameObject.activeSelf);
			Close(panel);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
