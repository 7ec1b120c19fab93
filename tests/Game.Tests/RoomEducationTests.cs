/*
 * Exercises the room designer, education, voice commands and the clothes change on ageing, wiring
 * each scene by hand because no scene asset is loaded. Scene<T> builds a component on an inactive
 * object, lets the caller link the references the scene would link, and AutoFill gives every other
 * serialized reference a fresh child object, down to three levels. The openers build these pieces,
 * link them to one another, and only then activate them, so their start-up code sees finished
 * wiring. Reflection helpers reach private fields and methods declared on any base type. Tests
 * that change profile state put it back in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The room designer, education and voice-command jobs, through the objects their scenes hold.</summary>
	public class RoomEducationTests
	{
		public RoomEducationTests()
		{
			GameWorld.Boot();
		}

		static AccountInfo Account => MainManager.Instance.AccountInfo;
		static AnimalInfo Animal => MainManager.Instance.AnimalInfo;
		static RoomSettings Room => Profile.Instance.RoomSettings;
		static string ActiveScene => SceneManager.GetActiveScene().name;

		static T Get<T>(object o, string field) => ShopTests.Get<T>(o, field);

		/// <summary>
		/// Walks from the runtime type up through its bases with DeclaredOnly, because GetField on
		/// a derived type does not return a private field declared in a base class. Throws
		/// MissingFieldException when no type in the chain declares the field.
		/// </summary>
		static void Set(object o, string field, object value)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(o, value); return; }
			}
			throw new MissingFieldException(o.GetType().Name, field);
		}

		static object Call(object o, string method, params object[] args)
		{
			// Searches the same base-type chain and invokes the first method with that name it
			// finds, ignoring parameter types.
			for (var t = o.GetType(); ; t = t.BaseType)
			{
				var m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (m != null) return m.Invoke(o, args);
			}
		}

		/// <summary>
		/// Calls the button's pointer-click handler directly, with no event data.
		/// </summary>
		internal static void Tap(Button button) => button.OnPointerClick(null);

		/// <summary>
		/// Adds the difference, which can be negative, so the balance ends at exactly the given
		/// value: with 150 coins, SetCoins(120) adds -30.
		/// </summary>
		static void SetCoins(int coins) => Account.AddCoins(coins - Account.TamabuksCount, CoinSourceType.DailyReward);

		/// <summary>
		/// A scene object as the scene holds it: built inactive, <paramref name="fill"/> sets the references the
		/// scene links, and the other serialized references get child objects (UI objects, so rect transforms).
		/// </summary>
		internal static T Scene<T>(string name, Action<T> fill = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			// The RectTransform must come first, since a UI component added after it keeps it
			// rather than a plain Transform.
			go.AddComponent<RectTransform>();
			var c = go.AddComponent<T>();
			fill?.Invoke(c);
			// Runs after fill, so the references fill set are already live and AutoFill leaves
			// them alone.
			AutoFill(c, 3);
			return c;
		}

		static void AutoFill(Component c, int depth)
		{
			// Stops at MonoBehaviour so Unity's own base fields are never touched.
			for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ft = f.FieldType;
					// A field is skipped when it is not serialized (neither public nor
					// [SerializeField]), already holds a live Unity object, the depth has run out,
					// its type is abstract, or it is neither a GameObject nor a Component.
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) is Object o && o || depth == 0 || ft.IsAbstract
						|| !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)))
						continue;
					// The child is named after the field without its m_ prefix: m_buyButton gives
					// a child named buyButton.
					var child = new GameObject(f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name);
					child.AddComponent<RectTransform>();
					child.transform.SetParent(c.transform, false);
					if (ft == typeof(GameObject)) { f.SetValue(c, child); continue; }
					// A Selectable gets an Image before it is added, so the Image can be its
					// target graphic, as in a scene.
					if (typeof(Selectable).IsAssignableFrom(ft)) child.AddComponent<Image>();
					var sub = child.AddComponent(ft);
					if (sub is Selectable selectable) selectable.targetGraphic = child.GetComponent<Image>();
					f.SetValue(c, sub);
					// The new component's own references are filled one level shallower, so depth
					// 3 reaches fields of fields of fields.
					AutoFill(sub, depth - 1);
				}
		}

		#region Room designer

		/// <summary>
		/// Handles to one opened designer; Previews, Buy and Apply read the view's fields at each
		/// call, so they see lists the view rebuilds.
		/// </summary>
		internal sealed class Designer
		{
			public RoomDesignerPanel Panel;
			public RoomDesignerView View;
			public RoomDesignApplyer Applyer;
			public GameObject Room;
			public List<RoomPropPreview> Previews => Get<List<RoomPropPreview>>(View, "m_propsPreviews");
			public Button Buy => Get<Button>(View, "m_buyButton");
			public Button Apply => Get<Button>(View, "m_applyButton");
			public void Tab(string tab) { Tap(Get<TabButton>(View, tab)); EngineHost.Frame(); }
			public void Pick(int index) => Tap(Get<Button>(Previews[index], "m_button"));
		}

		/// <summary>Opens the designer from the AR room's menu button and builds what its scene holds.</summary>
		internal static Designer OpenDesigner()
		{
			var menu = new GameObject("MainGameUI");
			menu.SetActive(false);
			// The menu component sits on an inactive object, and its click handler is called
			// through reflection.
			Call(menu.AddComponent<GameMenuUI>(), "OnDesignerButtonClicked");
			EngineHost.Frame();
			Assert.Equal(SceneNames.ARRoomDesigner.ToString(), ActiveScene);

			var d = new Designer { Room = new GameObject("Room") };
			d.Applyer = Scene<RoomDesignApplyer>("Applyer", a => Set(a, "m_roomRoot", d.Room));
			d.View = Scene<RoomDesignerView>("DesignerView", v => Set(v, "m_applyer", d.Applyer));
			// The preview prototype is only a template, so it is hidden as the scene keeps it.
			Get<RoomPropPreview>(d.View, "m_propPreviewPrototype").gameObject.SetActive(false);
			d.Panel = Scene<RoomDesignerPanel>("DesignerPanel", p =>
			{
				Set(p, "m_room", d.Room);
				Set(p, "m_applyer", d.Applyer);
				Set(p, "m_designerView", d.View);
			});
			// Activated only once all links are set, then given two frames to start.
			d.View.gameObject.SetActive(true);
			d.Applyer.gameObject.SetActive(true);
			d.Panel.gameObject.SetActive(true);
			EngineHost.RunFrames(2);
			return d;
		}

		static void RestoreRoom(Dictionary<RoomPropCategory, int> selected)
		{
			foreach (var kv in selected) Room.SelectedRoomProps[kv.Key] = kv.Value;
			// Keeps only the default item in each bought list, undoing every purchase the test
			// made.
			foreach (var bought in Room.BoughtRoomProps.Values) bought.RemoveAll(i => i != RoomSettings.DefaultSelectedRoomProp);
		}

		[Fact]
		public void DesignTheRoomAndSeeItInTheARRoom()
		{
			// The selection is copied before anything changes, and the finally block restores it
			// even when an assert fails.
			var selected = new Dictionary<RoomPropCategory, int>(Room.SelectedRoomProps);
			SetCoins(120);
			try
			{
				var d = OpenDesigner();
				Assert.True(d.View.gameObject.activeSelf && d.Room.activeSelf);
				Assert.Equal("Wall00", Get<MeshRenderer>(d.Applyer, "m_walls").material.name);

				d.Tab("m_wallButton");
				Assert.True(d.Apply.gameObject.activeSelf);
				Assert.False(d.Apply.interactable);
				// Picking a preview dresses the room before any purchase: the wall material turns
				// from Wall00 to Wall01.
				d.Pick(1);
				Assert.Equal("Wall01", Get<MeshRenderer>(d.Applyer, "m_walls").material.name);
				Tap(d.Buy);
				d.Tab("m_windowButton");
				d.Pick(1);
				Assert.Equal("60", Get<Text>(d.View, "m_priceText").text);
				Tap(d.Buy);
				// Spending runs 120 - 50 (wall) - 60 (window) = 10, and the coin text shows the
				// new balance.
				Assert.Equal((10, "10"), (Account.TamabuksCount, Get<Text>(d.View, "m_coinText").text));

				// Too dear now: the buy button stays off and a tap buys nothing.
				d.Tab("m_leftGroupButton");
				d.Pick(1);
				Assert.False(d.Buy.interactable);
				Tap(d.Buy);
				Assert.Equal(10, Account.TamabuksCount);
				// The wall list holds the default 0 and the bought 1. The left group stays at 0
				// because its item was never bought.
				Assert.Equal(new[] { 0, 1 }, Room.BoughtRoomProps[RoomPropCategory.Wall]);
				Assert.Equal((1, 1, 0), (Room.SelectedRoomProps[RoomPropCategory.Wall], Room.SelectedRoomProps[RoomPropCategory.Window], Room.SelectedRoomProps[RoomPropCategory.GroupLeft]));

				Tap(Get<Button>(d.View, "m_backButton"));
				GameWorld.RunUntil(() => ActiveScene == SceneNames.ARRoom.ToString());

				// The AR room dresses itself with the saved design.
				var applyer = Scene<RoomDesignApplyer>("Applyer");
				applyer.gameObject.SetActive(true);
				EngineHost.Frame();
				Assert.Equal("Wall01", Get<MeshRenderer>(applyer, "m_walls").material.name);
				Assert.Equal("Window01", Get<MeshFilter>(applyer, "m_windowFilter").mesh.name);
				Assert.Equal("Board", Get<MeshFilter>(applyer, "m_groupLeftFilter").mesh.name);
				Assert.True(Get<GameObject>(applyer, "m_roomRoot").activeSelf);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				RestoreRoom(selected);
			}
		}

		[Fact]
		public void ShopFromInsideTheDesignerAndComeBack()
		{
			var d = OpenDesigner();
			var windows = GameWorld.Build<WindowController>();
			// Three frames let the shop window open. While it is open, the designer view and the
			// room are hidden.
			Tap(Get<Button>(d.Panel, "m_shopButton"));
			EngineHost.RunFrames(3);
			var shop = (ShopPanel)windows.CurrentWindow;
			Assert.Equal(WindowName.ShopPanel, shop.WindowName);
			Assert.False(d.View.gameObject.activeSelf || d.Room.activeSelf);

			Tap(Get<Button>(shop, "m_backButton"));
			EngineHost.Frame();
			Assert.Null(windows.CurrentWindow);
			Assert.True(d.View.gameObject.activeSelf && d.Room.activeSelf);

			// The escape handler leaves the designer the same way the back button does, returning
			// to the AR room.
			Call(d.View, "OnEscapeButtonPressed");
			GameWorld.RunUntil(() => ActiveScene == SceneNames.ARRoom.ToString());
			Assert.Empty(EngineHost.Exceptions);
		}

		#endregion

		#region Education

		sealed class Education
		{
			public EducationPanel Panel;
			public AnimalSpeechRecognizer Mic;
			public EducationInstitutionView[] Views;
			/// <summary>
			/// Single throws unless exactly one sticker of the view carries the word.
			/// </summary>
			public EducationThing Thing(int view, KeyWordType word) =>
				Get<EducationThing[]>(Views[view], "m_stickers").Single(t => Get<KeyWordType>(t, "m_keyWord") == word);

			/// <summary>Taps a word card; its opening animation's end event follows.</summary>
			public void Open(EducationThing thing)
			{
				Tap(Get<Button>(thing, "m_button"));
				// No animator runs here, so the handler the animation event would call is invoked
				// directly.
				Call(thing, "OnSelectFinished");
			}

			/// <summary>The player says <paramref name="word"/> after a tap on the microphone.</summary>
			public void Say(string word)
			{
				// Text must be fed before the tap, because the tap starts recognition and the
				// following frame delivers the fed text.
				KKSpeech.SpeechRecognizer.FeedText(word);
				Tap(Mic.Button);
				EngineHost.Frame();
			}

			/// <summary>The view's back button closes the open card; its closing animation's end event follows.</summary>
			public void Close(int view, EducationThing thing)
			{
				Tap(Get<Button>(Views[view], "m_backButton"));
				Call(thing, "OnDeselectFinished");
			}
		}

		static T Institution<T>(AnimalSpeechRecognizer mic, int level, params KeyWordType[] words) where T : EducationInstitutionView
		{
			// Each word becomes its own active sticker child; the college also gets its last word
			// as the combo card, which here is DanceFull.
			return Scene<T>(typeof(T).Name, v =>
			{
				Set(v, "m_recognizer", mic);
				Set(v, "m_requiredLevel", level);
				var things = words.Select(w =>
				{
					var thing = Scene<EducationSticker>(w.ToString(), t => Set(t, "m_keyWord", w));
					thing.transform.SetParent(v.transform, false);
					thing.gameObject.SetActive(true);
					return (EducationThing)thing;
				}).ToArray();
				Set(v, "m_stickers", things);
				if (v is EducationCollegeView) Set(v, "m_comboThing", things.Last());
			});
		}

		/// <summary>Loads the education scene as the menu's button does and builds what the scene holds.</summary>
		static Education OpenEducation()
		{
			LoadManager.LoadLevelFromLoader(SceneNames.Education, 15f);
			GameWorld.RunUntil(() => ActiveScene == SceneNames.Education.ToString());
			// All three views share one microphone recognizer with the panel.
			var e = new Education { Mic = Scene<AnimalSpeechRecognizer>("Micro") };
			var college = Institution<EducationCollegeView>(e.Mic, 5, KeyWordType.Dance1, KeyWordType.DanceFull);
			e.Views = new EducationInstitutionView[]
			{
				Institution<EducationNurseryView>(e.Mic, 0, KeyWordType.Eat, KeyWordType.Night),
				Institution<EducationSchoolView>(e.Mic, 3, KeyWordType.Bark, KeyWordType.SitDown),
				college,
			};
			e.Panel = Scene<EducationPanel>("Education", p =>
			{
				Set(p, "m_recognizer", e.Mic);
				Set(p, "m_views", e.Views);
			});
			// Activated after every link is set: microphone, views, then panel, followed by one
			// frame.
			e.Mic.gameObject.SetActive(true);
			foreach (var view in e.Views) view.gameObject.SetActive(true);
			e.Panel.gameObject.SetActive(true);
			EngineHost.Frame();
			return e;
		}

		static void Forget(params KeyWordType[] words)
		{
			// The bone count is read before the words are cleared and written back after, so
			// clearing them leaves it as it was.
			int bones = Animal.BonesCount;
			foreach (var word in words) Animal.GetKeyWord(word).UserWord = string.Empty;
			Animal.BonesCount = bones;
		}

		[Fact]
		public void TeachTheDogWordsThroughTheMicrophone()
		{
			Animal.BonesCount = 5;
			try
			{
				var e = OpenEducation();
				Assert.Equal("5", Get<Text>(e.Panel, "m_bonesCount").text);
				var eat = e.Thing(0, KeyWordType.Eat);
				e.Open(eat);
				Assert.True(e.Mic.IsInteractable);
				e.Say("Food");
				Assert.True(Get<Image>(e.Views[0], "m_checkMark").gameObject.activeSelf);
				e.Close(0, eat);

				// A word another card already has is refused; a new one is taken.
				var night = e.Thing(0, KeyWordType.Night);
				e.Open(night);
				// Stored words are lower-cased ("Food" is kept as "food"), so "food" clashes with
				// the Eat card and is refused, and no check mark shows.
				e.Say("food");
				Assert.False(Get<Image>(e.Views[0], "m_checkMark").gameObject.activeSelf);
				e.Say("Sleep");
				e.Close(0, night);

				Assert.Equal(("food", "sleep"), (Animal.GetKeyWord(KeyWordType.Eat).UserWord, Animal.GetKeyWord(KeyWordType.Night).UserWord));
				Assert.Equal(("food", "sleep"), (Profile.Instance.AnimalInfoSettings.UserKeyWordEat, Profile.Instance.AnimalInfoSettings.UserKeyWordNight));
				// Learning the two words costs three bones in all, written as 5 - 1 - 2 = 2, and
				// the panel's counter shows it.
				Assert.Equal((5 - 1 - 2, "2"), (Animal.BonesCount, Get<Text>(e.Panel, "m_bonesCount").text));
				Assert.Equal("food", Get<Text>(eat, "m_userWord").text);

				Tap(Get<Button>(e.Views[0], "m_backButton"));
				GameWorld.RunUntil(() => ActiveScene == LoadManager.MainSceneName.ToString());
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Forget(KeyWordType.Eat, KeyWordType.Night);
			}
		}

		static void PressBoardOk()
		{
			var board = Get<GameObject>(MessageBoardManager.Instance, "m_activeView");
			Tap(Get<Button>(board.GetComponent<MessageBoardView>(), "m_okButton"));
		}

		[Fact]
		public void SchoolAndCollegeOpenAtTheirLevels()
		{
			int level = Animal.AnimalLevel;
			Animal.BonesCount = 10;
			try
			{
				// Level 2 is below the school's required 3 and the college's 5.
				Animal.AnimalLevel = 2;
				var e = OpenEducation();
				var left = Get<Button>(e.Panel, "m_leftButton");
				var right = Get<Button>(e.Panel, "m_rightButton");
				Assert.False(left.interactable);
				Tap(right);
				// Swiping right hides the nursery and waits for its disappearance event, which is
				// called by hand here.
				Call(e.Views[0], "OnDisapearenceFinished");
				EngineHost.Frame();
				Assert.True(e.Views[1].gameObject.activeSelf && !e.Views[0].gameObject.activeSelf);

				var bark = e.Thing(1, KeyWordType.Bark);
				Tap(Get<Button>(bark, "m_button"));
				Assert.Equal(MessageBoardType.EducationNotEnoughLevelSchool, MessageBoardManager.Instance.CurrentMsgType);
				// The level board shows, and no card is selected.
				Assert.Null(Get<EducationThing>(e.Views[1], "m_selectedSticker"));
				PressBoardOk();
				Animal.AnimalLevel = 5;
				e.Open(bark);
				Assert.Same(bark, Get<EducationThing>(e.Views[1], "m_selectedSticker"));
				e.Close(1, bark);

				Tap(right);
				Call(e.Views[1], "OnDisapearenceFinished");
				EngineHost.Frame();
				// The college is the last view, so the right button turns off.
				Assert.False(right.interactable);
				// The whole dance needs its parts first.
				Tap(Get<Button>(e.Thing(2, KeyWordType.DanceFull), "m_button"));
				Assert.Equal(MessageBoardType.EducationNeedLearnPrevious, MessageBoardManager.Instance.CurrentMsgType);
				PressBoardOk();
				Tap(Get<Button>(e.Thing(2, KeyWordType.Dance1), "m_button"));
				Assert.Equal(KeyWordType.Dance1, Get<EducationThing>(e.Views[2], "m_selectedSticker").KeyWordType);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Animal.AnimalLevel = level;
				// Education ends away from the main scene, so the main scene is reloaded here for
				// the following tests.
				LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName);
				GameWorld.RunUntil(() => ActiveScene == LoadManager.MainSceneName.ToString());
			}
		}

		[Fact]
		public void TheNurseryTutorialTeachesTheFirstWord()
		{
			var tutorial = MainManager.Instance.TutorialStateInfo;
			// Clearing the completed flag makes the tutorial run when its object is enabled.
			Profile.Instance.TutorialSettings.IsNurseryEducationCompleted = false;
			Animal.BonesCount = 3;
			try
			{
				var e = OpenEducation();
				var nursery = e.Views[0];
				var tutor = Scene<EducationNurseryTutorial>("NurseryTutorial", t =>
				{
					Set(t, "m_educPanel", e.Panel);
					Set(t, "m_nursery", nursery);
					Set(t, "m_backButton", Get<Button>(nursery, "m_backButton"));
					Set(t, "m_micro", (RectTransform)e.Mic.transform);
				});
				tutor.gameObject.SetActive(true);
				EngineHost.Frame();
				var sticker = Get<TutorialSticker>(tutor, "m_sticker");
				Func<string> says = () => Get<Text>(sticker, "m_stickerText").text;
				Func<string, string> phrase = key => LocalizationService.Instance.GetTextByKey(key);
				Assert.True(tutor.IsActive && sticker.gameObject.activeSelf);
				Assert.False(e.Panel.IsSwipeAvailable);
				Assert.Equal(phrase("educTutor_5"), says());

				e.Open(e.Thing(0, KeyWordType.Eat));
				Assert.Equal(phrase("educTutor_4"), says());
				// During the microphone step, the tutorial lifts the microphone under its
				// sticker's active-object root.
				Assert.Same(Get<RectTransform>(sticker, "m_activeObjectRoot"), e.Mic.transform.parent);
				// Silence: the microphone's spin runs out and the tutorial asks again.
				Tap(e.Mic.Button);
				// A tap with no fed text lets the microphone's spin run out, after which the
				// tutorial asks again.
				GameWorld.RunUntil(() => says() == phrase("educTutor_6"), 15);
				e.Say("Food");
				Assert.Equal(phrase("educTutor_3"), says());

				Tap(Get<Button>(sticker, "m_clickBackground"));
				GameWorld.RunUntil(() => ActiveScene == LoadManager.MainSceneName.ToString());
				Assert.Equal("food", Profile.Instance.AnimalInfoSettings.UserKeyWordEat);
				// The tutorial records the learnt word and spends one bone, 3 to 2.
				Assert.Equal((KeyWordType.Eat, false, 2), (tutorial.LearntEducationWordType, tutorial.IsNurseryEducationSkipped, Animal.BonesCount));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Forget(KeyWordType.Eat);
				tutorial.LearntEducationWordType = KeyWordType.None;
				Profile.Instance.TutorialSettings.IsNurseryEducationCompleted = true;
			}
		}

		#endregion

		#region Dressing

		[Fact]
		public void GrowingOldCarriesTheAdultClothesOver()
		{
			var (level, max, age, sex, exp) = (Animal.AnimalLevel, Animal.MaxAnimalLevel, Animal.AnimalAge, Animal.AnimalSex, Animal.AnimalExperience);
			var owned = new[] { AnimalDressType.BlueShirt, AnimalDressType.Leather, AnimalDressType.Heart };
			var carried = new[] { AnimalDressType.BlueShirtOld, AnimalDressType.LeatherOld, AnimalDressType.Heart + 100 };
			try
			{
				(Animal.AnimalLevel, Animal.AnimalAge, Animal.AnimalSex) = (29, AnimalAge.Adult, AnimalSex.Male);
				foreach (var dress in owned) Animal[dress] = true;
				// Experience is added until level 30, with a cap of 1000 calls.
				for (int i = 0; i < 1000 && Animal.AnimalLevel < 30; i++)
					ExperienceManager.Instance.AddExperience(ExperienceType.Action);

				Assert.Equal(AnimalAge.Old, Animal.AnimalAge);
				// A female dress a male dog happens to own is not carried over.
				Assert.Equal(new[] { true, true, false }, carried.Select(d => Animal[d]));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				// Clears the owned and the carried dresses alike, then restores the five animal
				// fields as one tuple.
				foreach (var dress in owned.Concat(carried)) Animal[dress] = false;
				(Animal.AnimalLevel, Animal.MaxAnimalLevel, Animal.AnimalAge, Animal.AnimalSex, Animal.AnimalExperience) = (level, max, age, sex, exp);
			}
		}

		#endregion
	}
}
