/*
 * Drives pet customisation, the cloth shop, the education button and spoken commands through their
 * real UI components. These components are built from scene objects and wired by reflection
 * helpers borrowed from other test classes. The constructor resets state that each test depends
 * on, and Dispose destroys every GameObject collected in built. The booted world and its Profile
 * persist across tests, so each test saves the pet and profile values it alters and puts them back
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	/// <summary>Dressing and voice commands, with the main scene's menu and the pet its AnimalLoader spawns.</summary>
	public class DressingVoiceTests : IDisposable
	{
		/// <summary>
		/// Every GameObject a test creates is added here, so Dispose can destroy it and the next
		/// test starts without stray menus, pets or windows.
		/// </summary>
		readonly List<GameObject> built = new List<GameObject>();

		public DressingVoiceTests()
		{
			GameWorld.Boot();
			// Cleared so the closing Assert.Empty sees only this test's exceptions.
			EngineHost.Exceptions.Clear();
			// Closes any message left open, so CheckBoard reads the board this test shows.
			MessageBoardManager.Instance.TryCloseMessage();
			Profile.Instance.AnimalInfoSettings.IsDogNannyActive = true;
			ExperienceManager.Instance.LevelChangedFlag = false;
			// No window controller another test left: the menu's tutorial chain, which needs one, stays off.
			if (WindowController.runtime) UnityEngine.Object.Destroy(WindowController.runtime.gameObject);
			// Unity destroys objects at the end of the frame, so one frame makes the removed
			// window controller really gone.
			EngineHost.Frame();
		}

		public void Dispose()
		{
			// The cloth shop test creates its WindowController during the test, so it is collected
			// here to be destroyed as well.
			if (WindowController.runtime) built.Add(WindowController.runtime.gameObject); // the cloth shop's
			foreach (var go in built) UnityEngine.Object.Destroy(go);
			// Lets the queued destructions complete before the next test boots.
			EngineHost.Frame();
		}

		static AnimalInfo Animal => MainManager.Instance.AnimalInfo;
		static T Get<T>(object o, string field) => ShopTests.Get<T>(o, field);
		static void Tap(Button button) => RoomEducationTests.Tap(button);

		/// <summary>The main scene's menu, then the pet; the menu shows itself once the pet is set.</summary>
		AnimalController MenuAndPet(out GameMenuUI menu)
		{
			menu = RoomEducationTests.Scene<GameMenuUI>("MainGameUI", m => m.gameObject.AddComponent<GraphicRaycaster>());
			built.Add(menu.gameObject);
			var bonesInfo = Get<PanelAnimationUI>(menu, "m_bonesInfo");
			// Gives the bones panel fresh UnityEvents with no listeners, so showing or hiding it
			// calls nothing from the scene.
			foreach (var e in new[] { "OnShowPanel", "OnHidePanel" }) PetTests.Set(bonesInfo, e, new UnityEngine.Events.UnityEvent());
			menu.gameObject.SetActive(true);
			var pet = PetTests.SpawnPet(built);
			built.Add(pet.gameObject);
			// The menu must still be active after the pet is spawned.
			Assert.True(menu.gameObject.activeSelf);
			return pet;
		}

		/// <summary>
		/// Reads the message board's private active view; it only works while a message with a
		/// check view is open.
		/// </summary>
		static MessageBoardCheckView CheckBoard() => Get<GameObject>(MessageBoardManager.Instance, "m_activeView").GetComponent<MessageBoardCheckView>();

		/// <summary>The player taps the menu's microphone and says <paramref name="words"/>.</summary>
		static void Say(AnimalSpeechRecognizer mic, string words)
		{
			// The words are set before the tap, so the recognition the tap starts returns them,
			// and one frame lets the result be handled.
			KKSpeech.SpeechRecognizer.FeedText(words);
			Tap(mic.Button);
			EngineHost.Frame();
		}

		/// <summary>
		/// Waits up to 10 seconds of game time (600 frames of 1/60 s) for the pet to go idle;
		/// otherwise GameWorld.RunUntil throws a TimeoutException.
		/// </summary>
		static void RunUntilIdle(AnimalController pet)
			=> GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 10);

		[Fact]
		public void CreateThePetInTheUnpackingWindow()
		{
			var (settings, tutorial) = (Profile.Instance.AnimalInfoSettings, Profile.Instance.TutorialSettings);
			var nameWord = Animal.GetKeyWord(KeyWordType.Name);
			// Six values are saved here; the finally block restores them and saves the profile.
			var saved = (Animal.AnimalSex, Animal.AnimalSkinType, nameWord.UserWord, tutorial.IsAnimalCreated, settings.IsPlayerChooseDog, Animal.BonesCount);
			(Animal.AnimalSex, Animal.AnimalSkinType) = (AnimalSex.Male, AnimalSkinType.Skin1);
			try
			{
				// An active AR controller lets the test see the panel turn AR off and back on.
				var ar = RoomEducationTests.Scene<FakeKudanController>("ARController");
				built.Add(ar.gameObject);
				ar.gameObject.SetActive(true);
				var pet = MenuAndPet(out var menu);
				var windows = GameWorld.Build<WindowController>();
				var panel = windows.ShowWindow(WindowName.UnpackingPanel).GetComponent<AnimalUnpackingPanel>();
				EngineHost.Frame();
				// Opening the unpacking panel hides the menu and disables AR, and the pet stands
				// in its market pose.
				Assert.False(menu.gameObject.activeSelf || ar.IsAREnabled);
				Assert.Equal(AnimalBehaviourType.MarketPose, pet.CurrentBehaviour.BehaviourType);
				var view = Get<AnimalCustomisingSexSkinView>(panel, "m_skinView");
				// Null when the body material has no texture, which would fail the name
				// comparison.
				string Skin() => pet.Animal.BodyMesh.GetComponent<SkinnedMeshRenderer>().material.mainTexture?.name;
				void PickSkin(int i) => Tap(Get<Button>(Get<SkinCustomizeItem>(view, "m_skin" + i), "m_button"));

				// The female tab is chosen first, so the confirmed sex must be Female although the
				// pet started Male.
				Tap(Get<TabButton>(view, "m_femaleButton"));
				PickSkin(3);
				Assert.Equal("PuppySkin3", Skin());
				PickSkin(4);
				Assert.Equal("PuppySkin4", Skin());
				// No name, no confirming.
				var (name, confirm) = (Get<InputField>(view, "m_nameInput"), Get<Button>(view, "m_confirmButton"));
				// Typing a letter and then clearing the field checks that the confirm button turns
				// off again on an empty name.
				name.text = "R";
				name.text = "";
				Assert.False(confirm.interactable);
				name.text = "Rex";
				Tap(confirm);
				EngineHost.Frame();

				// Confirming writes sex, skin, name, the animal-created flag and the dog-choice
				// flag all at once.
				Assert.Equal((AnimalSex.Female, AnimalSkinType.Skin4, "Rex", true, true), (Animal.AnimalSex, Animal.AnimalSkinType, nameWord.UserWord, tutorial.IsAnimalCreated, settings.IsPlayerChooseDog));
				Assert.Equal((AnimalSex.Female, "PuppySkin4"), (pet.Animal.AnimalSex, Skin()));
				Assert.True(menu.gameObject.activeSelf && ar.IsAREnabled && pet.gameObject.activeSelf);
				// Confirming closes the window and brings back the menu, AR and the pet.
				Assert.Null(windows.CurrentWindow);
				// The reread from reloaded prefs proves that confirming also stored the choice.
				EngineHost.ReloadPlayerPrefs();
				var restarted = new Profile();
				restarted.Reset();
				restarted.LoadFrom(new PlayerPrefsUnityObfImpl());
				Assert.Equal((AnimalSex.Female, AnimalSkinType.Skin4, "Rex"), (restarted.AnimalInfoSettings.AnimalBehaviourSettings.AnimalSex, restarted.AnimalInfoSettings.AnimalBehaviourSettings.AnimalSkinType, restarted.AnimalInfoSettings.UserKeyWordName));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				(Animal.AnimalSex, Animal.AnimalSkinType, nameWord.UserWord, tutorial.IsAnimalCreated, settings.IsPlayerChooseDog) = (saved.Item1, saved.Item2, saved.Item3, saved.Item4, saved.Item5);
				// Saving after the restore keeps the stored prefs in line with the restored
				// values, so later rereads do not see "Rex".
				Animal.BonesCount = saved.Item6;
				Profile.Instance.Save();
			}
		}

		/// <summary>The names of the cloth meshes the pet model wears.</summary>
		static string[] Worn(AnimalController pet) => pet.Animal.SkinedMeshes.Select(m => m.name).ToArray();

		[Fact]
		public void BuyDressAndUndressClothesOnThePet()
		{
			var account = MainManager.Instance.AccountInfo;
			// The level values are saved for the finally block; the test sets both to 2.
			var (level, max) = (Animal.AnimalLevel, Animal.MaxAnimalLevel);
			(Animal.AnimalLevel, Animal.MaxAnimalLevel) = (2, 2);
			// Adding 50 minus the balance sets it to exactly 50: a balance of 72 gets -22.
			account.AddCoins(50 - account.TamabuksCount, CoinSourceType.DailyReward);
			Animal.AnimalDressType = AnimalDressType.Base;
			// Neither item is owned, so both have to be paid for.
			Animal[AnimalDressType.Sailor] = Animal[AnimalDressType.BlueEars] = false; // neither bought before
			try
			{
				var pet = PetTests.SpawnPet(built);
				built.Add(pet.gameObject);
				var panel = ShopTests.OpenShop(p => p.OpenClothShopOnStart());
				var view = Get<ShopClothView>(panel, "m_clothView");
				Assert.Equal(AnimalBehaviourType.MarketPose, pet.CurrentBehaviour.BehaviourType);
				// Items can sit in either list, so both are joined before Single looks up each
				// item type.
				var items = Get<List<ClothShopItem>>(view, "m_buyItems").Concat(Get<List<ClothShopItem>>(view, "m_specialItems")).ToList();
				var sailor = items.Single(i => i.ItemType == AnimalDressType.Sailor);
				var ears = items.Single(i => i.ItemType == AnimalDressType.BlueEars);
				Button buy = Get<Button>(view, "m_buyButton"), dress = Get<Button>(view, "m_dressButton"), undress = Get<Button>(view, "m_undressButton");

				// A click only tries the item on; nothing is paid yet.
				ShopTests.Click(sailor); // tried on
				Assert.Equal(new[] { "Sailor" }, Worn(pet));
				Tap(buy);
				// Buying takes the balance from 50 to 10, marks Sailor as owned and dresses the
				// pet in it.
				Assert.Equal((10, true, AnimalDressType.Sailor), (account.TamabuksCount, Animal[AnimalDressType.Sailor], Animal.AnimalDressType));

				// Too dear now: tried on, but not bought.
				ShopTests.Click(ears);
				Assert.Equal(new[] { "BlueEars" }, Worn(pet));
				// With 10 left, BlueEars cannot be afforded: the buy button is off and a tap on it
				// changes nothing.
				Assert.False(buy.interactable);
				Tap(buy);
				Assert.Equal((10, false), (account.TamabuksCount, Animal[AnimalDressType.BlueEars]));

				ShopTests.Click(sailor);
				// Sailor is owned and already worn, so dress is off until undress takes the
				// clothes away.
				Assert.False(dress.interactable);
				Tap(undress);
				Assert.Equal((AnimalDressType.Base, 0), (Animal.AnimalDressType, Worn(pet).Length));
				Assert.True(dress.interactable);
				Tap(dress);
				ShopTests.Close(panel);
				// After closing the shop the pet wears the owned Sailor, not the BlueEars it only
				// tried on.
				Assert.Equal(AnimalDressType.Sailor, Animal.AnimalDressType);
				Assert.Equal(new[] { "Sailor" }, Worn(pet));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Ownership, the new-clothes mark, the worn dress and the levels are all put back.
				Animal[AnimalDressType.Sailor] = false;
				MainManager.Instance.TutorialStateInfo.NewClothes.Remove(AnimalDressType.Sailor);
				Animal.AnimalDressType = AnimalDressType.Base;
				(Animal.AnimalLevel, Animal.MaxAnimalLevel) = (level, max);
			}
		}

		[Fact]
		public void EducationOpensFromTheMenuUnlessTheDogIsSad()
		{
			var tutorial = Profile.Instance.TutorialSettings;
			// Forces the education denial notice to be due.
			tutorial.IsNeedShowEducationDenial = true;
			// Every happiness value at 0.2 makes the dog sad enough to refuse.
			foreach (HappinessType t in Enum.GetValues(typeof(HappinessType))) Animal.SetHappinessValue(t, 0.2f);
			try
			{
				var pet = MenuAndPet(out var menu);
				// Earlier, "don't show again" was ticked on another notice.
				MessageBoardManager.Instance.Show(MessageBoardType.PlayDenial, (Action<bool>)null);
				CheckBoard().IsCheckMarkChecked = true;
				Tap(Get<Button>(CheckBoard(), "m_okButton"));

				var education = Get<Button>(menu, "m_educationButton");
				Tap(education);
				// The dog plays its refusal first; the notice comes once it is idle again.
				Assert.Equal(AnimalBehaviourType.Denied, pet.CurrentBehaviour.BehaviourType);
				RunUntilIdle(pet);
				Assert.Equal(MessageBoardType.EducationDenial, MessageBoardManager.Instance.CurrentMsgType);
				Assert.Equal(LoadManager.MainSceneName.ToString(), UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
				Tap(Get<Button>(CheckBoard(), "m_okButton"));
				// Dismissing the notice leaves the flag on, so it will show again next time.
				Assert.True(tutorial.IsNeedShowEducationDenial);

				// Cheered up, the dog is woken and goes to school.
				foreach (HappinessType t in Enum.GetValues(typeof(HappinessType))) Animal.SetHappinessValue(t, 0.5f);
				// The dog is put to sleep to show that tapping education wakes it.
				Animal.SetSleep(true);
				Tap(education);
				Assert.False(Animal.IsSleep());
				GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == SceneNames.Education.ToString());
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Returns through the loader to the main scene, which later tests expect.
				LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName);
				GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == LoadManager.MainSceneName.ToString());
			}
		}

		[Fact]
		public void ALearntWordSaidToTheMicrophoneStartsItsCommand()
		{
			var tutorial = MainManager.Instance.TutorialStateInfo;
			var (learnt, warning, level, exp) = (tutorial.LearntEducationWordType, Profile.Instance.TutorialSettings.IsNeedShowEducationWarning, Animal.AnimalLevel, Animal.AnimalExperience);
			// Commands are tried at level 2.
			Animal.AnimalLevel = 2;
			// Cleared so the speech commands run outside the nursery tutorial, unlike the next
			// test, which sets this field.
			tutorial.LearntEducationWordType = KeyWordType.None;
			Profile.Instance.TutorialSettings.IsNeedShowEducationWarning = false;
			Animal.GetKeyWord(KeyWordType.SitDown).UserWord = "sit";
			Animal.GetKeyWord(KeyWordType.Bark).UserWord = "voice";
			// Each obeyed command costs one bone: 3 after setup, then 2 after sit, then 1 after
			// bark.
			Animal.BonesCount = 3;
			// The sleep value starts at 0.5 so the drop to 0.45 after a command can be seen.
			Animal.SetHappinessValue(HappinessType.Sleep, 0.5f);
			try
			{
				var pet = MenuAndPet(out var menu);
				var mic = Get<AnimalSpeechRecognizer>(menu, "m_recognizer");
				void Say(string words) => DressingVoiceTests.Say(mic, words);

				// The learnt word "sit" is matched inside a longer phrase with different letter
				// case.
				Say("Sit down please");
				EngineHost.RunSeconds(1.1f); // the dog acts a second after the word
				Assert.Equal(AnimalBehaviourType.SitDown, pet.CurrentBehaviour.BehaviourType);
				Assert.Equal(2, Animal.BonesCount);
				Assert.Equal(0.45f, Animal.GetHappinessValue(HappinessType.Sleep), 3);
				RunUntilIdle(pet);
				Say("voice");
				EngineHost.RunSeconds(1.1f);
				Assert.Equal(AnimalBehaviourType.Bark, pet.CurrentBehaviour.BehaviourType);
				RunUntilIdle(pet);
				Assert.Equal(1, Animal.BonesCount);

				// A word the dog never learnt does nothing; a tired dog refuses and keeps its bones.
				Say("give paw");
				EngineHost.RunSeconds(1.1f);
				Assert.Equal(AnimalBehaviourType.Idle, pet.CurrentBehaviour.BehaviourType);
				// At 0.05 sleep the dog refuses at once, without the one-second delay, and no bone
				// is taken.
				Animal.SetHappinessValue(HappinessType.Sleep, 0.05f);
				Say("sit");
				Assert.Equal(AnimalBehaviourType.Denied, pet.CurrentBehaviour.BehaviourType);
				Assert.Equal(1, Animal.BonesCount);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				int bones = Animal.BonesCount;
				Animal.GetKeyWord(KeyWordType.SitDown).UserWord = Animal.GetKeyWord(KeyWordType.Bark).UserWord = string.Empty;
				(Animal.BonesCount, Animal.AnimalLevel, Animal.AnimalExperience) = (bones, level, exp);
				(tutorial.LearntEducationWordType, Profile.Instance.TutorialSettings.IsNeedShowEducationWarning) = (learnt, warning);
			}
		}

		[Fact]
		public void TheSpeechCommandTutorialWaitsForTheWordLearntInTheNursery()
		{
			var info = MainManager.Instance.TutorialStateInfo;
			var tutorial = Profile.Instance.TutorialSettings;
			// Saved as one tuple so the finally block can restore the values with a single
			// deconstruction.
			var saved = (info.LearntEducationWordType, tutorial.IsNurseryEducationCompleted, tutorial.IsNeedShowEducationWarning, Animal.AnimalLevel, Animal.BonesCount);
			(info.LearntEducationWordType, info.IsNurseryEducationSkipped, tutorial.IsNurseryEducationCompleted, tutorial.IsNeedShowEducationWarning) = (KeyWordType.Eat, false, false, false);
			// "food" is the word the tutorial waits for; "sit" is a learnt word that is not the
			// awaited one.
			Animal.GetKeyWord(KeyWordType.Eat).UserWord = "food";
			Animal.GetKeyWord(KeyWordType.SitDown).UserWord = "sit";
			(Animal.AnimalLevel, Animal.BonesCount) = (2, 1);
			// A feed value of 0.5 leaves room for the feeding behaviour.
			Animal.SetHappinessValue(HappinessType.Feed, 0.5f);
			Animal.SetHappinessValue(HappinessType.Sleep, 0.02f); // too tired for a command outside the tutorial
			try
			{
				var pet = MenuAndPet(out var menu);
				var mic = Get<AnimalSpeechRecognizer>(menu, "m_recognizer");
				// The tutorial is wired to the same microphone and menu the player uses, so its
				// words reach it.
				var tutor = RoomEducationTests.Scene<EducationGameTutorial>("EducationGameTutorial", t =>
				{
					PetTests.Set(t, "m_recognizer", mic);
					PetTests.Set(t, "m_gameMenu", menu);
					PetTests.Set(t, "m_micro", (RectTransform)mic.transform);
				});
				built.Add(tutor.gameObject);
				tutor.gameObject.SetActive(true);
				EngineHost.Frame();
				var sticker = Get<TutorialSticker>(tutor, "m_sticker");
				string Says() => Get<Text>(sticker, "m_stickerText").text;
				// Each sticker line is the localised text with the awaited word filled in.
				string Phrase(string key) => string.Format(LocalizationService.Instance.GetTextByKey(key), "food");
				Assert.Equal(Phrase("educTutor_1"), Says());

				// A word other than "food" only makes the tutorial repeat its request.
				Say(mic, "sit"); // another word: asked again
				Assert.Equal(Phrase("educTutor_2"), Says());
				EngineHost.RunSeconds(1.1f);
				// Any behaviour the sit word started must finish before the next word is said.
				RunUntilIdle(pet);
				Say(mic, "food");
				Assert.Equal(Phrase("educTutor_3"), Says());
				EngineHost.RunSeconds(1.1f);
				Assert.Equal(AnimalBehaviourType.HappinesFeed, pet.CurrentBehaviour.BehaviourType);
				// The bone count stays at 1 and the sleep value stays at 0.02, so a tutorial
				// command costs nothing.
				Assert.Equal(1, Animal.BonesCount); // free in the tutorial
				Assert.Equal(0.02f, Animal.GetHappinessValue(HappinessType.Sleep), 3);

				// Tapping the sticker ends the tutorial, clears the awaited word and marks the
				// nursery education completed.
				Tap(Get<Button>(sticker, "m_clickBackground"));
				Assert.False(tutor.gameObject.activeSelf);
				Assert.Equal((KeyWordType.None, true), (info.LearntEducationWordType, tutorial.IsNurseryEducationCompleted));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Animal.GetKeyWord(KeyWordType.Eat).UserWord = Animal.GetKeyWord(KeyWordType.SitDown).UserWord = string.Empty;
				(info.LearntEducationWordType, tutorial.IsNurseryEducationCompleted, tutorial.IsNeedShowEducationWarning, Animal.AnimalLevel, Animal.BonesCount) = saved;
			}
		}
	}
}
