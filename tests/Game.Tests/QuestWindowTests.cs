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
	/// The daily quests done by what their names say (eating a food, taking a photo), and the windows the game loads
	/// for them and for the shop's tabs.
	/// </summary>
	public class QuestWindowTests : IDisposable
	{
		readonly List<GameObject> built = new List<GameObject>();
		readonly DailyRewardSettings daily;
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
			EngineHost.Frame();
		}

		[Fact]
		public void TappingTheShopsTabsInTurnShowsOneViewAtATime()
		{
			var panel = ShopTests.OpenShop(p => p.OpenFoodShopOnStart());
			var tabs = new[] { "m_foodButton", "m_clothesButton", "m_potionsButton", "m_toysButton", "m_coinsButton" };
			var views = new[] { "m_foodView", "m_clothView", "m_potionView", "m_toyView", "m_coinView" };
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
