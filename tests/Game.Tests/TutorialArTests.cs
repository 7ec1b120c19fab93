using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;
using static Game.Tests.UiTests;

namespace Game.Tests
{
	/// <summary>The tutorial groups after the care buttons, the first-purchase offer and moving the placed dog in AR.</summary>
	public class TutorialArTests : IDisposable
	{
		readonly UiTests ui = new UiTests();
		static TutorialSettings Tutorial => Profile.Instance.TutorialSettings;

		public void Dispose() => ui.Dispose();

		[Fact]
		public void Probe()
		{
			Console.WriteLine("scene " + LoadManager.CurrentScene + " pet " + (MainManager.Instance.PlayerAnimal != null) + " ar " + (MainManager.Instance.ARController != null)
				+ " level " + MainManager.Instance.AnimalInfo.AnimalLevel + " daily " + Profile.Instance.DailyRewardSettings.CheckDailyReward() + " payer " + Profile.Instance.AnalyticsSettings.PayerStatus
				+ " maxlevel " + BalanceManager.Instance.MaxAnimalLevel + " choose " + Profile.Instance.AnimalInfoSettings.IsPlayerChooseDog + " gameinput " + (SingletonGameObjectManual<GameInput>.Instance != null));
		}

		// ---- shares (§14)

		[Fact]
		public void FirstPurchaseOfferShowsOncePerLevelStepToPayersAndIsBoughtWhenPaid()
		{
			var info = MainManager.Instance.AnimalInfo;
			var analytics = Profile.Instance.AnalyticsSettings;
			var saved = (info.AnimalLevel, analytics.PayerStatus, analytics.PurchaseNum);
			WithOffer("{\"m_sharesType\":\"FirstPurchase\",\"m_sharesName\":\"FirstPurchase\",\"m_newPrice\":\"FirstPurchase\",\"m_condition\":{\"m_minLevel\":2,\"m_maxLevel\":9,\"m_levelRepeat\":3},"
				+ "\"m_bonus\":{\"m_coinCount\":40}}", "FirstPurchase", () =>
			{
				try
				{
					info.AnimalLevel = 3;
					var loader = ui.Scene<SharesBoardLoader>("SharesLoader");
					analytics.PayerStatus = PlayerStatus.payed_once;
					loader.OnMainHUDShowed();
					EngineHost.RunFrames(3);
					Assert.Null(loader.GetComponentInChildren<SharesBoard>());

					analytics.PayerStatus = PlayerStatus.payer;
					loader.OnMainHUDShowed();
					EngineHost.RunFrames(3);
					var board = loader.GetComponentInChildren<SharesBoard>();
					Assert.Equal(("A welcome pack for your first purchase!", "$0.99"), (Get<Text>(board, "m_headline").text, Get<Text>(board, "m_ordinalPrice").text));
					Assert.False(Get<Text>(board, "m_timer").gameObject.activeSelf);
					Assert.Equal(3, Tutorial.SharesShownLevel["FirstPurchase"]);

					int coins = MainManager.Instance.AccountInfo.TamabuksCount;
					UnityEngine.Purchasing.StandInStore.PayNextPurchases = true;
					Tap(Get<Button>(board, "m_buyButton"));
					GameWorld.RunUntil(() => !board, 2);
					Assert.Equal(coins + 40, MainManager.Instance.AccountInfo.TamabuksCount);
					Assert.False(Get<SharesNotification>(loader, "m_notification").gameObject.activeSelf);

					// Shown at level 3: not again before the next step (5); the purchase made the player a one-time payer.
					Assert.Equal(PlayerStatus.payed_once, analytics.PayerStatus);
					analytics.PayerStatus = PlayerStatus.payer;
					info.AnimalLevel = 4;
					loader.OnMainHUDShowed();
					EngineHost.RunFrames(3);
					Assert.Null(loader.GetComponentInChildren<SharesBoard>());
					info.AnimalLevel = 5;
					loader.OnMainHUDShowed();
					EngineHost.RunFrames(3);
					Assert.NotNull(loader.GetComponentInChildren<SharesBoard>());
					Assert.Empty(EngineHost.Exceptions);
				}
				finally
				{
					(info.AnimalLevel, analytics.PayerStatus, analytics.PurchaseNum) = saved;
				}
			});
		}
	}
}
