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
	public class ShopTests
	{
		public ShopTests()
		{
			GameWorld.Boot();
		}

		internal static T Get<T>(object o, string field)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null) return (T)f.GetValue(o);
			}
			throw new System.MissingFieldException(o.GetType().Name, field);
		}

		static AccountInfo Account => MainManager.Instance.AccountInfo;
		static AnimalInfo Animal => MainManager.Instance.AnimalInfo;

		static void SetCoins(int coins)
		{
			Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
		}

		/// <summary>Opens the shop window the way GameMenuUI.OpenFoodShop & co. do, and runs its first frames.</summary>
		static ShopPanel OpenShop(System.Action<ShopPanel> tab)
		{
			var controller = WindowController.runtime ?? GameWorld.Build<WindowController>();
			var panel = controller.ShowWindow(WindowName.ShopPanel).GetComponent<ShopPanel>();
			tab(panel);
			EngineHost.RunFrames(3);
			return panel;
		}

		static void Close(ShopPanel panel)
		{
			Get<Button>(panel, "m_backButton").onClick.Invoke();
			EngineHost.Frame();
		}

		static void Click(ShopItem item) => Get<Button>(item, "m_button").onClick.Invoke();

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

			Assert.Equal((burgers + 1, pizzas + 1, 30 - 5 - 8), (Animal[FoodType.Burger], Animal[FoodType.Pizza], Account.TamabuksCount));
			Assert.True(Animal.IsFoodSelected(FoodType.Pizza));
			Assert.Equal("17", Get<Text>(panel, "m_tamabucksCount").text);
			Close(panel);
			Assert.Null(WindowController.runtime.CurrentWindow);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
