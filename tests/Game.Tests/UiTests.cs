/*
 * Tests for the message boards, the window queue, the tutorial's start, the settings panel and
 * back-button exit, plus static helpers that other test classes import with using static. Scene
 * objects are built by reflection. Scene makes an inactive object, AutoFill gives its empty
 * serialized references child objects, the fill callback sets particular fields, and activation
 * then runs the component's startup. The constructor boots the game world and clears boards,
 * windows and back-button listeners that earlier tests left. Dispose closes any board, destroys
 * the root objects this instance built and runs a frame so the destruction takes effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// Tutorial, message board, settings panel and navigation, run through the objects their
	/// scene holds (built here with their serialized fields) and the handlers a tap calls.
	/// </summary>
	public class UiTests : IDisposable
	{
		/// <summary>
		/// Includes Static, so Call and FieldOf also reach static members.
		/// </summary>
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		/// <summary>
		/// Only root objects are listed; objects built under a parent are destroyed with that
		/// parent.
		/// </summary>
		readonly List<GameObject> built = new List<GameObject>();
		static MessageBoardManager Boards => MessageBoardManager.Instance;
		static TutorialSettings Tutorial => Profile.Instance.TutorialSettings;

		public UiTests()
		{
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			// A board, window controller or back-button listener another test left is closed; the returning player's nanny message
			// counts as seen and no level-up reward waits, so the menus built here show what the test is about.
			Boards.TryCloseMessage();
			// The implicit bool test on a Unity object is false for a destroyed one, so only a
			// live controller is destroyed, and the frame lets Destroy complete.
			if (WindowController.runtime)
			{
				Object.Destroy(WindowController.runtime.gameObject);
				EngineHost.Frame();
			}
			Get<List<Action>>(AndroidBackButtonListener.Instance, "m_listeners").Clear(); // those of windows other tests dropped
			Profile.Instance.AnimalInfoSettings.IsDogNannyActive = true;
			ExperienceManager.Instance.LevelChangedFlag = false;
			// Depth 2 fills the manager's fields and two levels of fields below them.
			UnityDefaults(BalanceManager.Instance, 2);
		}

		/// <summary>
		/// What Unity's serializer gives a data asset whose file lacks a field: empty arrays and
		/// lists, and a new object for a serializable class.
		/// </summary>
		static void UnityDefaults(object o, int depth)
		{
			// Walks from the runtime type up to, but not into, MonoBehaviour or object;
			// DeclaredOnly makes each level list only its own fields, so each field is visited
			// once.
			for (var t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ft = f.FieldType;
					// Only public or SerializeField fields count, as with Unity's serializer;
					// Unity objects and strings are left as they are.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || typeof(Object).IsAssignableFrom(ft) || ft == typeof(string)) continue;
					object v = f.GetValue(o);
					// A null array becomes a zero-length one; a null serializable class with a
					// parameterless constructor becomes a new instance, and v is updated so it is
					// recursed into.
					if (v == null && ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (v == null && ft.IsClass && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(o, v = Activator.CreateInstance(ft));
					// Structs and arrays are not recursed into; at depth 0 the fields are still
					// filled but the walk stops there.
					if (v != null && depth > 0 && ft.IsClass && !ft.IsArray && ft.IsSerializable) UnityDefaults(v, depth - 1);
				}
		}

		public void Dispose()
		{
			Boards.TryCloseMessage();
			foreach (var go in built) Object.Destroy(go);
			// Unity's Destroy takes effect at the end of a frame, so one frame is run before the
			// next test starts.
			EngineHost.Frame();
		}

		// ---- building what a scene holds

		internal static FieldInfo FieldOf(Type t, string name)
		{
			// Searches each base type in turn because DeclaredOnly hides a private field declared
			// higher up; a name found nowhere throws MissingFieldException.
			for (; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(name);
		}
		internal static T Get<T>(object o, string field) => (T)FieldOf(o.GetType(), field).GetValue(o);
		internal static void Set(object o, string field, object value) => FieldOf(o.GetType(), field).SetValue(o, value);
		/// <summary>
		/// Picks the first method with the name and argument count, so overloads differing only in
		/// parameter types are not told apart; none throws InvalidOperationException.
		/// </summary>
		internal static object Call(object o, string method, params object[] args) =>
			o.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(o, args);

		/// <summary>
		/// An inactive object with T whose empty serialized references get child objects of their own
		/// (filled the same way, three levels down); fill sets the rest, then it is activated.
		/// </summary>
		internal T Scene<T>(string name, Action<T> fill = null, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			// Kept inactive so Awake and OnEnable only run after AutoFill and fill have set the
			// fields.
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			else built.Add(go);
			var c = go.AddComponent<T>();
			AutoFill(c, 3);
			fill?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		internal static void AutoFill(Component c, int depth)
		{
			// Same walk as UnityDefaults, but for scene references.
			for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A field already holding a live Unity object is skipped; the second o uses
					// Unity's bool operator, so a destroyed object counts as empty and is
					// replaced.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) is Object o && o) continue;
					var ft = f.FieldType;
					// Arrays of Unity objects only get a zero-length array and no elements.
					if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
					{
						if (f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
						continue;
					}
					// Nothing more is built at depth 0, for abstract types, or for field types
					// other than GameObject and Component types.
					if (depth == 0 || ft.IsAbstract || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) continue;
					// The child is named after the field without an "m_" prefix, so m_TutorialText
					// makes a child called TutorialText.
					var child = new GameObject(f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name);
					child.transform.SetParent(c.transform, false);
					if (ft == typeof(GameObject)) { f.SetValue(c, child); continue; }
					// A Selectable gets an Image first so its targetGraphic can be set to it.
					if (typeof(Selectable).IsAssignableFrom(ft)) child.AddComponent<Image>();
					var sub = child.AddComponent(ft);
					if (sub is Selectable button) button.targetGraphic = child.GetComponent<Image>();
					f.SetValue(c, sub);
					// Scene starts at 3, so references are built up to three levels below the
					// component.
					AutoFill(sub, depth - 1);
				}
		}

		internal static T Child<T>(Component root, string path) where T : Component
		{
			Transform at = root.transform;
			// Each segment is found among direct children or created, so the call both looks up
			// existing paths and builds new ones.
			foreach (var part in path.Split('/'))
			{
				var next = at.Find(part);
				if (next == null) { next = new GameObject(part).transform; next.SetParent(at, false); }
				at = next;
			}
			return at.GetComponent<T>() ?? at.gameObject.AddComponent<T>();
		}

		/// <summary>
		/// Calls the click handler directly, with no event system or raycast, so a disabled
		/// GraphicRaycaster does not stop the tap.
		/// </summary>
		internal static void Tap(Button button) => button.OnPointerClick(null);

		/// <summary>
		/// The board view the manager currently shows, read from its private field; BoardText and
		/// BoardButton look below it and throw if the path is missing.
		/// </summary>
		internal static GameObject Board => (GameObject)FieldOf(typeof(MessageBoardManager), "m_activeView").GetValue(Boards);
		internal static string BoardText(string path) => Board.transform.Find(path).GetComponent<Text>().text;
		internal static Button BoardButton(string path) => Board.transform.Find(path).GetComponent<Button>();

		/// <summary>The main scene's menu, shown as OnAnimalSet shows it once the player animal is set.</summary>
		internal GameMenuUI Menu(Action<GameMenuUI> fill = null)
		{
			// Named MainGameUI so the tests' GameObject.Find("/MainGameUI/...") paths reach it;
			// the raycaster is added so tests can check when the tutorial switches clicks off.
			var menu = Scene<GameMenuUI>("MainGameUI", m =>
			{
				m.gameObject.AddComponent<GraphicRaycaster>();
				Child<Button>(m, "DownPanel/MainHappines");
				fill?.Invoke(m);
			});
			menu.gameObject.SetActive(true);
			// One frame lets the menu's startup run, and with it any window or tutorial it opens.
			EngineHost.Frame();
			return menu;
		}

		internal WindowController Windows() => Scene<WindowController>("WindowController");

		/// <summary>
		/// Clears the static quitRequested field on Application so a quit from one test is not seen
		/// by the next.
		/// </summary>
		static void ResetQuit() => typeof(Application).GetField("quitRequested", Any).SetValue(null, false);

		// ---- navigation

		[Fact]
		public void BackOnTheMenuAsksToExitAndYesSavesAndQuits()
		{
			Menu();
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Assert.Equal(MessageBoardType.ExitGame, Boards.CurrentMsgType);
			Assert.Equal("Do you really want to leave?", BoardText("Message"));
			Assert.Equal(("Yes", "No"), (BoardText("Ok/Text"), BoardText("Cancel/Text")));

			Tap(BoardButton("Cancel"));
			Assert.False(Boards.IsShowing);
			// The first Escape opens the exit board again and the second closes it, so afterwards
			// neither a board nor a quit remains.
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Assert.False(Boards.IsShowing || EngineHost.QuitRequested);

			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			// Cleared before Ok so that the save made on quitting holds it; the reload below
			// checks the stored value.
			Tutorial.IsNeedShowPhoneAngleWarning = false;
			try
			{
				Tap(BoardButton("Ok"));
				Assert.True(EngineHost.QuitRequested);
				// A fresh Profile loaded from the reloaded prefs shows what was saved, apart from
				// the live instance.
				EngineHost.ReloadPlayerPrefs();
				var restarted = new Profile();
				restarted.Reset();
				restarted.LoadFrom(new PlayerPrefsUnityObfImpl());
				Assert.False(restarted.TutorialSettings.IsNeedShowPhoneAngleWarning);
			}
			finally
			{
				ResetQuit();
				Tutorial.IsNeedShowPhoneAngleWarning = true;
			}
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- message board

		[Fact]
		public void DenialBoardKeepsItsDontShowAgainCheck()
		{
			// The Denied behaviour's end shows this board (GameMenuUI.OnBehaviourEnded, which needs a
			// live pet); its Ok goes to the menu's own handler.
			var menu = Menu();
			// Binds the menu's private handler by name, so the board's Ok calls the same method
			// the game passes it.
			var accept = (Action<bool>)Delegate.CreateDelegate(typeof(Action<bool>), menu, "OnEducationDenialAccepted");
			Tutorial.IsNeedShowEducationDenial = true;
			Boards.Show(MessageBoardType.EducationDenial, accept);
			Assert.Equal(MessageBoardType.EducationDenial, Boards.CurrentMsgType);
			Assert.Equal(("Your pet is too sad to study. Cheer it up first!", "Don't show again"), (BoardText("Message"), BoardText("CheckMark/Text")));
			// The Additional button is hidden on this board type.
			Assert.False(BoardButton("Additional").gameObject.activeSelf);

			// The back button leaves a one-button board open; Ok unticked keeps the warning.
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Assert.True(Boards.IsShowing);
			Tap(BoardButton("Ok"));
			Assert.False(Boards.IsShowing);
			Assert.True(Tutorial.IsNeedShowEducationDenial);

			Boards.Show(MessageBoardType.EducationDenial, accept);
			// With the check ticked, Ok turns the denial warning off.
			Board.transform.Find("CheckMark").GetComponent<Toggle>().isOn = true;
			Tap(BoardButton("Ok"));
			Assert.False(Tutorial.IsNeedShowEducationDenial);
			Tutorial.IsNeedShowEducationDenial = true;
			Boards.Show(MessageBoardType.PlayDenial, accept); // the next check board comes unticked
			Assert.False(Board.transform.Find("CheckMark").GetComponent<Toggle>().isOn);
			Boards.TryCloseMessage();
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void RateUsPromptComesAfterItsCountersAndOpensTheStore()
		{
			Menu();
			var pets = MainManager.Instance.AnimalManager;
			Tutorial.IsNeedShowStoreRateMessage = true;
			// Trace: the first GivePaw end brings its counter from 2 to 1 and the Somersault end
			// brings its own from 5 to 4, so no board shows; the second GivePaw reaches the
			// prompt, and its counter starts again at 5.
			Tutorial.GivePawRateTriesCount = 2;
			Tutorial.SomersaultRateTriesCount = 5;
			Application.OpenedUrls.Clear();
			try
			{
				Call(pets, "OnAnimalBehaviourEnded", AnimalBehaviourType.GivePaw);
				Call(pets, "OnAnimalBehaviourEnded", AnimalBehaviourType.Somersault);
				Assert.Equal(MessageBoardType.Unknown, Boards.CurrentMsgType);
				Call(pets, "OnAnimalBehaviourEnded", AnimalBehaviourType.GivePaw);
				Assert.Equal(MessageBoardType.RateOnStore, Boards.CurrentMsgType);
				Assert.Equal(5, Tutorial.GivePawRateTriesCount);

				// Two stars: later, the prompt stays on.
				Board.GetComponent<MessageBoardRateUsView>().SetActiveStars(1);
				EngineHost.Frame();
				Assert.False(Boards.IsShowing);
				Assert.True(Tutorial.IsNeedShowStoreRateMessage);

				Tutorial.GivePawRateTriesCount = 1;
				Call(pets, "OnAnimalBehaviourEnded", AnimalBehaviourType.GivePaw);
				// Index 4 rates with five stars; after a little over a second the store page is
				// opened and the prompt is switched off for good.
				Board.GetComponent<MessageBoardRateUsView>().SetActiveStars(4);
				EngineHost.RunSeconds(1.1f);
				Assert.Equal(new[] { "market://details?id=com.ixnetix.tmg" }, Application.OpenedUrls);
				Assert.False(Tutorial.IsNeedShowStoreRateMessage);
				// With the prompt off, a counter run out still shows no board.
				Tutorial.GivePawRateTriesCount = 1;
				Call(pets, "OnAnimalBehaviourEnded", AnimalBehaviourType.GivePaw);
				Assert.False(Boards.IsShowing);

				// The closed rating board no longer holds the back button.
				EngineHost.Frame();
				Input.KeysDown.Add(KeyCode.Escape);
				EngineHost.Frame();
				Assert.Equal(MessageBoardType.ExitGame, Boards.CurrentMsgType);
			}
			finally
			{
				Tutorial.IsNeedShowStoreRateMessage = true;
			}
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- navigation: windows

		[Fact]
		public void WindowControllerOpensTheQueuedWindowWhenTheCurrentOneCloses()
		{
			var windows = Windows();
			int closed = 0;
			// The close callback is tied to the first window; the queued DailyQuestPanel waits
			// until that window closes.
			windows.ShowWindow(WindowName.SleepRestoreAds);
			windows.SubscrideOnWindowClose(WindowName.SleepRestoreAds, () => closed++);
			windows.ShowNextWindow(WindowName.DailyQuestPanel);
			var map = windows.CurrentWindow;
			map.HideWindow();
			Assert.Equal((1, WindowName.DailyQuestPanel), (closed, windows.CurrentWindow.WindowName));
			EngineHost.Frame();
			// The closed window's object is destroyed after the frame, and Unity's bool operator
			// reads a destroyed object as false.
			Assert.False(map);

			// The close list is emptied by a close; a direct ShowWindow drops a queued one.
			windows.ShowNextWindow(WindowName.SleepRestoreAds);
			windows.ShowWindow(WindowName.DailyQuestPanel);
			windows.CloseCurrentWindow();
			windows.CloseCurrentWindow();
			Assert.Equal(1, closed);
			Assert.Null(windows.CurrentWindow);
			Assert.Empty(EngineHost.Exceptions);
		}

		// ---- tutorial

		internal static TutorialManager ShownTutorial => Object.FindObjectOfType<TutorialManager>();

		[Fact]
		public void OnboardingShowsTheDailyRewardBeforeTheFirstUnfinishedTutorialWhichATapCompletes()
		{
			var windows = Windows();
			var daily = Profile.Instance.DailyRewardSettings;
			var saved = (daily.DayNum, daily.LastCompleteDay);
			Tutorial[TutorialStateType.T_23] = true;
			(daily.DayNum, daily.LastCompleteDay) = (0, DateTime.Now.AddDays(-1)); // today's reward not yet taken
			GameMenuUI menu;
			try
			{
				menu = Menu();
				Assert.Equal(WindowName.DailyRewardPanel, windows.CurrentWindow.WindowName);
				Assert.False(TutorialManager.IsTutorialShowNow);
			}
			finally
			{
				Tutorial[TutorialStateType.T_23] = false;
				(daily.DayNum, daily.LastCompleteDay) = saved;
			}
			windows.CloseCurrentWindow();
			// Reactivating the menu after the reward window closes makes it start the first
			// unfinished step.
			menu.gameObject.SetActive(false);
			menu.gameObject.SetActive(true);
			EngineHost.Frame();
			Assert.True(TutorialManager.IsTutorialShowNow);
			var tutorial = ShownTutorial;
			Assert.Equal("Tap here to see what your pet needs", Get<Text>(tutorial, "m_TutorialText").text);
			var happiness = GameObject.Find("/MainGameUI/DownPanel/MainHappines");
			// While the step is shown, the happiness button is no longer at its path under the
			// menu; after the tap it is back there.
			Assert.Null(happiness);

			Tap(tutorial.GetComponentsInChildren<Button>().First(b => b.name == "MainHappines"));
			EngineHost.Frame();
			Assert.True(Tutorial[TutorialStateType.T_3]);
			Assert.False(TutorialManager.IsTutorialShowNow);
			Assert.NotNull(GameObject.Find("/MainGameUI/DownPanel/MainHappines"));
			// The menu's clicks stay off after the tap completes T_3.
			Assert.False(menu.GetComponent<GraphicRaycaster>().enabled);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SkippingTheMainButtonsTutorialCompletesItsGroupAndSetsTheNeeds()
		{
			var info = MainManager.Instance.AnimalInfo;
			var saved = (info.AnimalLevel, info.AnimalExperience, ExperienceManager.Instance.LevelChangedFlag);
			Windows();
			var menu = Menu();
			try
			{
				var tutorial = ShownTutorial;
				var skip = Get<Button>(tutorial, "m_SkipButton");
				// The skip button starts hidden and is tapped after 5.1 seconds, once it is on
				// screen.
				Assert.False(skip.gameObject.activeSelf);
				EngineHost.RunSeconds(5.1f);
				Tap(skip);
				EngineHost.Frame();
				Assert.False(TutorialManager.IsTutorialShowNow);
				Assert.Equal(TutorialStateType.None, TutorialManager.GetFirstStateNotComplete(TutorialGroupType.MainButtons));
				// Skipping sets the needs to sleep 1, toilet 0.5, and play and feed 0.25 each, and
				// raises the level-changed flag.
				Assert.Equal((1f, 0.5f, 0.25f, 0.25f), (info.GetHappinessValue(HappinessType.Sleep), info.GetHappinessValue(HappinessType.Toilet),
					info.GetHappinessValue(HappinessType.Play), info.GetHappinessValue(HappinessType.Feed)));
				Assert.True(ExperienceManager.Instance.LevelChangedFlag);
				Assert.True(menu.GetComponent<GraphicRaycaster>().enabled);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				TutorialManager.SetTutorialUnComplete(TutorialGroupType.MainButtons);
				Tutorial[TutorialStateType.T_3] = false;
				(info.AnimalLevel, info.AnimalExperience, ExperienceManager.Instance.LevelChangedFlag) = saved;
			}
		}

		[Fact]
		public void APendingLevelRewardHoldsTheTutorialUntilItsPopupCloses()
		{
			var windows = Windows();
			// A pending level reward keeps the menu from starting the tutorial.
			ExperienceManager.Instance.LevelChangedFlag = true;
			try
			{
				Menu();
				Assert.False(TutorialManager.IsTutorialShowNow);
				ExperienceManager.Instance.LevelChangedFlag = false; // the reward taken by the popup
				windows.ShowWindow(WindowName.LeveRewardPopup);
				windows.CloseCurrentWindow();
				// Two frames pass after the popup closes before the tutorial text is checked.
				EngineHost.Frame();
				EngineHost.Frame();
				Assert.Equal("Tap here to see what your pet needs", Get<Text>(ShownTutorial, "m_TutorialText").text);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				ExperienceManager.Instance.LevelChangedFlag = false;
				// Destroyed so a leftover tutorial is not what ShownTutorial finds in a later
				// test.
				if (ShownTutorial != null) Object.Destroy(ShownTutorial.gameObject);
			}
		}

		// ---- settings panel

		SettingsPanel Settings()
		{
			Menu();
			var panel = Scene<SettingsPanel>("SettingsPanel", p =>
				Set(p, "m_panels", Enumerable.Range(0, 5).Select(i => Child<RectTransform>(p, "Panel" + i).gameObject).ToArray()));
			EngineHost.Frame();
			return panel;
		}

		[Fact]
		public void SettingsPanelSwitchesPanelsSoundMusicAndLanguage()
		{
			var panel = Settings();
			var panels = Get<GameObject[]>(panel, "m_panels");
			var app = Profile.Instance.ApplicationSettings;
			// SetSettingPanel shows index 2 and dims the map canvas to 0.5; SetProfilePanel shows
			// index 0, and calling it again while it is open closes every panel and brings the
			// alpha back to 1.
			panel.SetSettingPanel();
			Assert.Equal(new[] { false, false, true, false, false }, panels.Select(p => p.activeSelf));
			Assert.Equal(0.5f, Get<CanvasGroup>(panel, "MapCanvas").alpha);
			panel.SetProfilePanel();
			Assert.True(panels[0].activeSelf && !panels[2].activeSelf);
			Assert.Equal("Puppy", Get<Text>(panel, "Age").text);
			panel.SetProfilePanel();
			Assert.True(panels.All(p => !p.activeSelf));
			Assert.Equal(1f, Get<CanvasGroup>(panel, "MapCanvas").alpha);

			Assert.True(Get<Toggle>(panel, "SoundToggle").isOn && Get<Toggle>(panel, "MusicToggle").isOn);
			Get<Toggle>(panel, "SoundToggle").isOn = false;
			Get<Toggle>(panel, "MusicToggle").isOn = false;
			// Turning a toggle off sets its volume to 0, and turning it on sets it to 1.
			Assert.Equal((0f, 0f), (app.SoundVolume, app.MusicVolume));
			Get<Toggle>(panel, "SoundToggle").isOn = true;
			Get<Toggle>(panel, "MusicToggle").isOn = true;
			Assert.Equal((1f, 1f), (app.SoundVolume, app.MusicVolume));
			// A music button loaded with the scene shows the saved setting and leaves it as it is.
			var button = Scene<SoundToggle>("MusicButton");
			EngineHost.Frame();
			Assert.Equal((1f, false), (app.MusicVolume, Get<Image>(button, "DisabledImage").enabled));

			Assert.True(Get<Toggle>(panel, "EnglishToggle").isOn);
			try
			{
				Get<Toggle>(panel, "RussianToggle").isOn = true;
				Assert.Equal(("Russian", "Да", "Забрать"), (Profile.Instance.AccountSettings.Localization, "Yes".Translate(), "Collect".Translate()));
				// Each table holds the same keys, each text with the same placeholders.
				Func<string, IEnumerable<string>> keys = language => JsonConvert.DeserializeObject<Dictionary<string, string>>(Resources.Load<TextAsset>("Localization/" + language).text)
					.Select(t => t.Key + string.Concat(Regex.Matches(t.Value, @"\{\d+").Cast<Match>().Select(m => m.Value).Distinct().OrderBy(m => m))).OrderBy(k => k);
				Assert.Equal(keys("English"), keys("Russian"));
				Get<Toggle>(panel, "GermanToggle").isOn = true;
				// With German chosen, "Yes" comes back as the English text.
				Assert.Equal("Yes", "Yes".Translate());
			}
			finally
			{
				// The language toggles' group would turn English off when another went on.
				Get<Toggle>(panel, "EnglishToggle").isOn = false;
				Get<Toggle>(panel, "EnglishToggle").isOn = true;
			}
			Assert.Equal("English", Profile.Instance.AccountSettings.Localization);
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void SettingsPanelLogsInRenamesAndOpensSupportPages()
		{
			var panel = Settings();
			var facebook = Get<Toggle>(panel, "FacebookToggle");
			Assert.False(facebook.isOn);
			Facebook.Unity.FB.TestUserId = "1001";
			try
			{
				// Turning the toggle on logs in within a frame; turning it off logs out at once.
				facebook.isOn = true;
				EngineHost.Frame();
				Assert.True(MainManager.Instance.FacebookController.IsLoggedIn);
				facebook.isOn = false;
				Assert.False(MainManager.Instance.FacebookController.IsLoggedIn);
			}
			finally
			{
				Facebook.Unity.FB.TestUserId = null;
			}

			var name = MainManager.Instance.AnimalInfo.KeyWords.First(k => k.WordType == KeyWordType.Name);
			string old = name.UserWord;
			Assert.Equal(old, Get<InputField>(panel, "AnimalName").text);
			var pet = MainManager.Instance.AnimalInfo;
			int bones = pet.BonesCount;
			// The new name is taken when the panel is destroyed, which also sets the profile's
			// name word and costs one bone; both are put back below.
			Get<InputField>(panel, "AnimalName").text = "Rex";
			Object.Destroy(panel.gameObject);
			EngineHost.Frame();
			Assert.Equal(("Rex", "Rex", bones - 1), (name.UserWord, Profile.Instance.AnimalInfoSettings.UserKeyWordName, pet.BonesCount));
			name.UserWord = old;
			pet.BonesCount = bones;

			Application.OpenedUrls.Clear();
			panel = Settings();
			// Each call opens one address, in call order, so the mail link is at index 0 and the
			// site page at index 1.
			panel.SendSupportMail();
			panel.OpenSitePage();
			Assert.StartsWith("mailto:support@game-support.example?subject=Question%20to%20Dalrerio%20Team&body=", Application.OpenedUrls[0]);
			Assert.Equal("https://facebook.com/DalrerioGame", Application.OpenedUrls[1]);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
