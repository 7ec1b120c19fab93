using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The servers' stand-in as the README starts it: a fresh data folder with no bundles of its own.</summary>
	public sealed class FreshGameServerProcess : GameServerProcess
	{
		public FreshGameServerProcess() : base(ownBundles: false) { }
	}

	/// <summary>A dog of every age and sex, from the content the game ships.</summary>
	public class AgeTests : IClassFixture<FreshGameServerProcess>, IDisposable
	{
		/// <summary>
		/// Objects built by the current test. xUnit makes a new instance for each test, so the list
		/// never carries over from one test to the next.
		/// </summary>
		readonly List<GameObject> built = new List<GameObject>();
		static AnimalInfo Animal => MainManager.Instance.AnimalInfo;
		static AccountInfo Account => MainManager.Instance.AccountInfo;
		static T Get<T>(object o, string field) => MiniScene.Get<T>(o, field);
		static void Tap(Button button) => UiTests.Tap(button);
		/// <summary>
		/// Compares the active scene's name with the name of the main scene enum value.
		/// </summary>
		static bool InMain => SceneManager.GetActiveScene().name == LoadManager.MainSceneName.ToString();

		public AgeTests(FreshGameServerProcess server)
		{
			// Runs before each test. The exceptions are cleared so that each test's closing
			// Assert.Empty sees only what that test raised.
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			MessageBoardManager.Instance.TryCloseMessage();
			Profile.Instance.AnimalInfoSettings.IsDogNannyActive = true;
			ExperienceManager.Instance.LevelChangedFlag = false;
		}

		public void Dispose()
		{
			// The window controller is not put in the list when it is built, so it is collected
			// here through its runtime instance.
			if (WindowController.runtime) built.Add(WindowController.runtime.gameObject);
			// Unity's bool conversion of an object is false once it is destroyed, so objects that
			// are already gone are skipped.
			foreach (var go in built.Where(go => go)) Object.Destroy(go);
			// Runs one frame so that the deferred Object.Destroy calls take effect before the next
			// test starts.
			EngineHost.Frame();
		}

		/// <summary>The pet the main scene's loader spawns, once its age content is loaded.</summary>
		AnimalController Pet()
		{
			var loader = GameWorld.Build<AnimalLoader>();
			built.Add(loader.gameObject);
			// Fills the loader's private prototype field by name with the controller loaded from
			// Resources.
			PetTests.Set(loader, "m_animalPrototype", Resources.Load<AnimalController>("Animal/AnimalController"));
			BaseAnimalController loaded = null;
			loader.EventAnimalLoaded += a => loaded = a;
			// The loader reports the spawned pet through its event, and the world is stepped until
			// that happens.
			GameWorld.RunUntil(() => loaded != null);
			built.Add(loaded.gameObject);
			return (AnimalController)loaded;
		}

		/// <summary>
		/// Names of the skinned meshes the pet has on. BuyAndWear expects exactly one, named after
		/// the bought dress type.
		/// </summary>
		static string[] Worn(AnimalController pet) => pet.Animal.SkinedMeshes.Select(m => m.name).ToArray();

		/// <summary>Buys the first cloth the shop's cloth tab offers that <paramref name="pick"/> takes, and wears it.</summary>
		static AnimalDressType BuyAndWear(ShopPanel panel, AnimalController pet, Func<AnimalDressType, bool> pick)
		{
			var view = Get<ShopClothView>(panel, "m_clothView");
			var items = Get<List<ClothShopItem>>(view, "m_buyItems").Concat(Get<List<ClothShopItem>>(view, "m_specialItems")).ToList();
			// Picks the first match that is not owned yet. First throws if the cloth tab offers no
			// such item.
			var item = items.First(i => pick(i.ItemType) && !Animal[i.ItemType]);
			// Sets the balance to exactly the price. For example, a price of 120 with 50 coins
			// adds 70, so the balance is 0 after buying, as asserted below.
			Account.AddCoins(item.Price - Account.TamabuksCount, CoinSourceType.DailyReward);
			ShopTests.Click(item);
			Tap(Get<Button>(view, "m_buyButton"));
			Assert.Equal((0, true, item.ItemType), (Account.TamabuksCount, Animal[item.ItemType], Animal.AnimalDressType));
			Assert.Equal(new[] { item.ItemType.ToString() }, Worn(pet));
			return item.ItemType;
		}

		[Fact]
		public void AFemalePuppyMadeInTheUnpackingWindowTakesABoneShopsOnEveryTabAndWearsAGirlsOutfit()
		{
			var (settings, tutorial) = (Profile.Instance.AnimalInfoSettings, Profile.Instance.TutorialSettings);
			var nameWord = Animal.GetKeyWord(KeyWordType.Name);
			var saved = (Animal.AnimalSex, Animal.AnimalSkinType, nameWord.UserWord, tutorial.IsAnimalCreated, settings.IsPlayerChooseDog, Animal.AnimalDressType);
			var care = (Animal.BonesCount, Animal.AnimalExperience, Animal.AnimalLevel);
			int coins = Account.TamabuksCount;
			// Stays Base unless a purchase happens, and the finally block revokes ownership only
			// in that case.
			AnimalDressType bought = AnimalDressType.Base;
			(Animal.AnimalSex, Animal.AnimalSkinType) = (AnimalSex.Male, AnimalSkinType.Skin1);
			// A player past the tutorial, so the menu shown again after the window starts no tutorial step.
			var steps = Enum.GetValues(typeof(TutorialStateType)).Cast<TutorialStateType>().ToDictionary(t => t, t => tutorial[t]);
			// Marks every tutorial step done. The old values are kept in steps and restored in the
			// finally block.
			foreach (var t in steps.Keys) tutorial[t] = true;
			try
			{
				var ar = RoomEducationTests.Scene<FakeKudanController>("ARController");
				built.Add(ar.gameObject);
				ar.gameObject.SetActive(true);
				// The main scene's menu, which the window hides while the pet is made.
				var menu = RoomEducationTests.Scene<GameMenuUI>("MainGameUI", m => m.gameObject.AddComponent<GraphicRaycaster>());
				built.Add(menu.gameObject);
				foreach (var e in new[] { "OnShowPanel", "OnHidePanel" })
					PetTests.Set(Get<PanelAnimationUI>(menu, "m_bonesInfo"), e, new UnityEngine.Events.UnityEvent());
				menu.gameObject.SetActive(true);
				var pet = Pet();
				var windows = GameWorld.Build<WindowController>();
				var panel = windows.ShowWindow(WindowName.UnpackingPanel).GetComponent<AnimalUnpackingPanel>();
				EngineHost.Frame();
				var view = Get<AnimalCustomisingSexSkinView>(panel, "m_skinView");
				// Selects the female tab before the skins are tried.
				Tap(Get<TabButton>(view, "m_femaleButton"));
				// Each of the six skins has its texture.
				foreach (int i in new[] { 1, 2, 5, 6, 3 })
				{
					// The last skin tapped is 3, which is why the assertion after Confirm expects
					// Skin3.
					Tap(Get<Button>(Get<SkinCustomizeItem>(view, "m_skin" + i), "m_button"));
					Assert.Equal("PuppySkin" + i, pet.Animal.BodyMesh.GetComponent<SkinnedMeshRenderer>().material.mainTexture?.name);
				}
				Get<InputField>(view, "m_nameInput").text = "Bella";
				Tap(Get<Button>(view, "m_confirmButton"));
				EngineHost.Frame();
				Assert.Equal((AnimalSex.Female, AnimalAge.Puppy, AnimalSkinType.Skin3), (pet.Animal.AnimalSex, pet.Animal.AnimalAge, Animal.AnimalSkinType));

				// Her bone treat, from the menu.
				Animal.BonesCount = 1;
				PetTests.Call(menu, "OnThrowBones");
				Assert.Equal(AnimalBehaviourType.Stimulation, pet.CurrentBehaviour.BehaviourType);
				// The bone first puts the pet into Stimulation, and the world is then stepped
				// until she is back to Idle.
				GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle);

				var shop = ShopTests.OpenShop(p => p.OpenFoodShopOnStart());
				// Visits every tab and ends on clothes, so the cloth view is the active one
				// afterwards.
				foreach (string tab in new[] { "m_potionsButton", "m_toysButton", "m_coinsButton", "m_foodButton", "m_clothesButton" })
				{
					Tap(Get<TabButton>(shop, tab));
					EngineHost.Frame();
				}
				Assert.True(Get<ShopClothView>(shop, "m_clothView").gameObject.activeSelf);
				// Only a female dress is accepted. The line after checks that it is also a puppy
				// dress.
				bought = BuyAndWear(shop, pet, d => d.GetAnimalSex() == AnimalSex.Female);
				Assert.Equal(AnimalAge.Puppy, bought.GetAnimalAge());
				ShopTests.Close(shop);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				if (bought != AnimalDressType.Base) Animal[bought] = false;
				MainManager.Instance.TutorialStateInfo.NewClothes.Remove(bought);
				foreach (var t in steps) tutorial[t.Key] = t.Value;
				(Animal.AnimalSex, Animal.AnimalSkinType, nameWord.UserWord, tutorial.IsAnimalCreated, settings.IsPlayerChooseDog, Animal.AnimalDressType) = saved;
				(Animal.BonesCount, Animal.AnimalExperience, Animal.AnimalLevel) = care;
				// Adds back the difference, which may be negative, to reach the saved balance. For
				// example, 0 coins now with 30 saved adds 30.
				Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
				Profile.Instance.Save();
			}
		}

		/// <summary>
		/// Path of the bundle's downloaded file inside the game's download folder.
		/// </summary>
		internal static string BundleFile(AssetBundleType type) => Path.Combine(ResourceManager.AssetBundleDownloadFolderPath, ResourceManager.GetAssetBundleName(type));

		/// <summary>Waits out the loader and downloader scenes until the main scene is active.</summary>
		internal static void RunUntilInMain() => GameWorld.RunUntil(() => { Thread.Sleep(1); return InMain; }, 600);

		/// <summary>Unloads the bundles and deletes their downloaded files, which other tests expect absent.</summary>
		internal static void DropBundles(IEnumerable<AssetBundleType> types)
		{
			// Only bundles that are loaded get unloaded, and only files that exist get deleted.
			// The sequence is enumerated twice, so it must give the same items each time.
			foreach (var type in types.Where(ResourceManager.Instance.IsAssetBundleLoaded)) ResourceManager.Instance.UnloadAssetBundle(type);
			foreach (var type in types.Where(t => File.Exists(BundleFile(t)))) File.Delete(BundleFile(type));
		}

		/// <summary>
		/// The dog in a fresh main scene earns the last level of its age; the board that follows is confirmed, the
		/// downloader scene (if the game goes there) fetches what is missing, and the older dog spawns in the main scene.
		/// </summary>
		AnimalController GrowUp(bool downloads)
		{
			AnimalAge age = Animal.AnimalAge;
			while (Animal.AnimalAge == age)
				ExperienceManager.Instance.AddExperience(ExperienceType.Action);
			// The board type tells whether the game will go to the downloader scene, which is what
			// the downloads argument expects.
			Assert.Equal(downloads ? MessageBoardType.AssetBundleAnimalAgeChanged : MessageBoardType.AssetBundleAnimalNextAgeChanged, MessageBoardManager.Instance.CurrentMsgType);
			Tap(UiTests.BoardButton("Ok"));
			EngineHost.Frame();
			if (downloads)
			{
				Assert.Equal(SceneNames.AssetBundleDownloader.ToString(), SceneManager.GetActiveScene().name);
				var view = RoomEducationTests.Scene<AssetBundleDownloadView>("AssetBundleDownloadView");
				// Activates the downloader's view so its download runs before control returns to
				// the main scene.
				view.gameObject.SetActive(true);
			}
			RunUntilInMain();
			EngineHost.Frame();
			return Pet();
		}

		[Fact]
		public void ADogGrownToTeenagerAdultAndOldDownloadsItsContentSpawnsShopsAndWearsClothesOfItsAgeAndGetsItsReward()
		{
			var saved = (Animal.AnimalLevel, Animal.MaxAnimalLevel, Animal.AnimalAge, Animal.AnimalSex, Animal.AnimalExperience, Animal.AnimalDressType, Animal.BonesCount);
			int coins = Account.TamabuksCount;
			// Clothes bought, rewarded and carried over to the next age.
			var owned = BalanceManager.Instance.ClothTypes.ToDictionary(d => d, d => Animal[d]);
			var ages = new[] { AssetBundleType.AgeTeenager, AssetBundleType.AgeAdult, AssetBundleType.AgeOld };
			try
			{
				(Animal.AnimalLevel, Animal.MaxAnimalLevel, Animal.AnimalAge, Animal.AnimalSex, Animal.AnimalDressType) = (9, 9, AnimalAge.Puppy, AnimalSex.Male, AnimalDressType.Base);
				// Reloads the main scene so that it starts from the level, age, sex and dress just
				// assigned. Pet then waits for the puppy to spawn.
				LoadManager.Load(LoadManager.MainSceneName);
				EngineHost.Frame();
				Pet();
				// The second value says whether the downloader scene is expected. After the
				// teenager step all three age files exist, as asserted below, so the adult step
				// downloads nothing. Deleting the old file makes the old step download again.
				foreach (var (age, downloads) in new[] { (AnimalAge.Teenager, true), (AnimalAge.Adult, false), (AnimalAge.Old, true) })
				{
					if (age == AnimalAge.Old)
						// A device that fetched the younger ages before the old one was queued.
						File.Delete(BundleFile(AssetBundleType.AgeOld));
					var pet = GrowUp(downloads);
					Assert.All(ages, t => Assert.True(File.Exists(BundleFile(t))));
					// Unity appends "(Clone)" to instantiated names. After it is stripped, a
					// teenager male is named "TeenagerMale".
					Assert.Equal((age, AnimalSex.Male, age + "Male"), (pet.Animal.AnimalAge, pet.Animal.AnimalSex, pet.Animal.name.Replace("(Clone)", "")));

					var shop = ShopTests.OpenShop(p => p.OpenClothShopOnStart());
					BuyAndWear(shop, pet, d => d.GetAnimalAge() == age);
					ShopTests.Close(shop);

					// The level's reward: bones, coins and, at 10 and 20, a cloth of the new age.
					int bones = Animal.BonesCount;
					// Reuses the window controller left from an earlier round if there is one.
					var windows = WindowController.runtime ?? GameWorld.Build<WindowController>();
					windows.ShowWindow(WindowName.LeveRewardPopup);
					var rewards = BalanceManager.Instance.LastApplyRewards;
					// Single throws unless exactly one bones reward was applied. The bone count
					// must rise by that reward's count.
					Assert.Equal(bones + rewards.Single(r => r.RewardType == RewardType.Bones).Count, Animal.BonesCount);
					var cloth = rewards.Where(r => r.RewardType == RewardType.Cloth).Select(r => (AnimalDressType)r.Index).ToArray();
					// The teenager and adult levels each give one cloth of the new age, and the
					// old level gives none.
					Assert.Equal(age == AnimalAge.Old ? new AnimalAge[0] : new[] { age }, cloth.Select(d => d.GetAnimalAge()));
					Assert.All(cloth, d => Assert.True(Animal[d]));
					windows.CloseCurrentWindow();
					Assert.Empty(EngineHost.Exceptions);
				}
			}
			finally
			{
				// Restores the ownership of every cloth type to what it was before the test.
				foreach (var dress in owned) Animal[dress.Key] = dress.Value;
				// Removes the age bundles and files so that later tests find them absent.
				DropBundles(ages);
				(Animal.AnimalLevel, Animal.MaxAnimalLevel, Animal.AnimalAge, Animal.AnimalSex, Animal.AnimalExperience, Animal.AnimalDressType, Animal.BonesCount) = saved;
				Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
				ExperienceManager.Instance.LevelChangedFlag = false;
				MessageBoardManager.Instance.TryCloseMessage();
				LoadManager.Load(LoadManager.MainSceneName);
				EngineHost.Frame();
			}
		}

		[Fact]
		public void TheRoomDesignersDownloadConfirmedFetchesTheRoomBundleAndItsPropsCanThenBeTriedOn()
		{
			var room = Profile.Instance.RoomSettings;
			// A copy, because the designer changes the live selections and the finally block
			// writes this copy back.
			var selected = new Dictionary<RoomPropCategory, int>(room.SelectedRoomProps);
			int coins = Account.TamabuksCount;
			string bundle = BundleFile(AssetBundleType.Room);
			try
			{
				var d = RoomEducationTests.OpenDesigner();
				d.Tab("m_leftGroupButton");
				// The left group shows three previews: the two default props and the lock tile.
				Assert.Equal(3, d.Previews.Count(p => p.gameObject.activeSelf));
				var backlight = Get<GameObject>(d.View, "m_previewBacklight").transform;
				var before = (backlight.parent, d.Apply.gameObject.activeSelf);
				// The lock tile after the two default props asks first; Cancel leaves the selection as it was.
				d.Pick(2);
				Assert.Equal((MessageBoardType.AssetBundleConfirmRoom, "More props for your room are ready. Download them now?"), (MessageBoardManager.Instance.CurrentMsgType, UiTests.BoardText("Message")));
				// The backlight moves to the lock tile, while the Buy and Apply buttons stay
				// hidden until the download is answered.
				Assert.Equal((d.Previews[2].transform, false, false), (backlight.parent, d.Buy.gameObject.activeSelf, d.Apply.gameObject.activeSelf));
				Tap(UiTests.BoardButton("Cancel"));
				Assert.False(MessageBoardManager.Instance.IsShowing);
				// After Cancel, the backlight and the Apply button are back where they were before
				// the pick.
				Assert.Equal(before, (backlight.parent, d.Apply.gameObject.activeSelf));
				d.Pick(2);
				// Picks the lock tile again, and this time the download is confirmed.
				Tap(UiTests.BoardButton("Ok"));
				EngineHost.Frame();
				Assert.Equal(SceneNames.AssetBundleDownloader.ToString(), SceneManager.GetActiveScene().name);
				RoomEducationTests.Scene<AssetBundleDownloadView>("AssetBundleDownloadView").gameObject.SetActive(true);
				EngineHost.Frame();
				// Not come from the main scene: the downloader asks first.
				Assert.Equal(MessageBoardType.NeedDownloadAssetBundlesLoadScreen, MessageBoardManager.Instance.CurrentMsgType);
				Tap(UiTests.BoardButton("Ok"));
				RunUntilInMain();
				Assert.True(File.Exists(bundle));

				// Back in the designer, the bundle's props follow the default ones, with no lock tile; one is bought and applied.
				d = RoomEducationTests.OpenDesigner();
				d.Tab("m_rightGroupButton");
				// With the bundle loaded, the right group lists one preview for each value of its
				// enum, indexed from 0 to count - 1.
				int count = Enum.GetValues(typeof(RoomGroupRightPropType)).Length;
				Assert.Equal(Enumerable.Range(0, count), Get<List<RoomPreviewInfo>>(d.View, "m_categoryInfos").Select(i => i.Index));
				Assert.Equal(count, d.Previews.Count(p => p.gameObject.activeSelf));
				// Sets the balance to exactly 80, the price of prop 8, so the purchase leaves 0.
				Account.AddCoins(80 - Account.TamabuksCount, CoinSourceType.DailyReward);
				d.Pick(8);
				Assert.Equal(("GhostChair", "80"), (Get<MeshFilter>(d.Applyer, "m_groupRightFilter").mesh.name, Get<Text>(d.View, "m_priceText").text));
				Tap(d.Buy);
				Assert.Equal((0, true, 8), (Account.TamabuksCount, room.BoughtRoomProps[RoomPropCategory.GroupRight].Contains(8), room.SelectedRoomProps[RoomPropCategory.GroupRight]));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				DropBundles(new[] { AssetBundleType.Room });
				foreach (var kv in selected) room.SelectedRoomProps[kv.Key] = kv.Value;
				// Revokes the prop bought in the test. The selections were restored from the copy
				// just above.
				room.BoughtRoomProps[RoomPropCategory.GroupRight].Remove(8);
				Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);
				// Clears the room's download-needed flag so that later tests start without it.
				room.IsNeedDownloadRoomProps = false;
				MessageBoardManager.Instance.TryCloseMessage();
				LoadManager.Load(LoadManager.MainSceneName);
				EngineHost.Frame();
			}
		}
	}
}
