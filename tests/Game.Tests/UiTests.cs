using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>
	/// Tutorial, message board, settings panel, shares and navigation, run through the objects their
	/// scene holds (built here with their serialized fields) and the handlers a tap calls.
	/// </summary>
	public class UiTests : IDisposable
	{
		const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
		readonly List<GameObject> built = new List<GameObject>();
		static MessageBoardManager Boards => MessageBoardManager.Instance;
		static TutorialSettings Tutorial => Profile.Instance.TutorialSettings;

		public UiTests()
		{
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			UnityDefaults(BalanceManager.Instance, 2);
			if (Get<Array>(BalanceManager.Instance.FoodBalance, "m_foodItems").Length == 0)
			{
				// No balance file in this tree: every food, toy and cloth open from the start.
				string Rows(Type e, string field) => string.Join(",", Enum.GetNames(e).Select(n => "{\"" + field + "\":\"" + n + "\"}"));
				JsonUtility.FromJsonOverwrite("{\"m_foodBalance\":{\"m_foodItems\":[" + Rows(typeof(FoodType), "m_foodType") + "]},\"m_toyBalance\":{\"m_toyItems\":["
					+ Rows(typeof(ToyType), "m_toyType") + "]},\"m_clothBalance\":{\"m_foodItems\":[" + Rows(typeof(AnimalDressType), "m_clothType") + "]}}", BalanceManager.Instance);
			}
		}

		/// <summary>
		/// What Unity's serializer gives a data asset whose file lacks a field: empty arrays and
		/// lists, and a new object for a serializable class.
		/// </summary>
		static void UnityDefaults(object o, int depth)
		{
			for (var t = o.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					var ft = f.FieldType;
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || typeof(Object).IsAssignableFrom(ft) || ft == typeof(string)) continue;
					object v = f.GetValue(o);
					if (v == null && ft.IsArray) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (v == null && ft.IsClass && ft.IsSerializable && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(o, v = Activator.CreateInstance(ft));
					if (v != null && depth > 0 && ft.IsClass && !ft.IsArray && ft.IsSerializable) UnityDefaults(v, depth - 1);
				}
		}

		public void Dispose()
		{
			Boards.TryCloseMessage();
			foreach (var go in built) Object.Destroy(go);
			EngineHost.Frame();
		}

		// ---- building what a scene holds

		static FieldInfo FieldOf(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, Any | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			throw new MissingFieldException(name);
		}
		static T Get<T>(object o, string field) => (T)FieldOf(o.GetType(), field).GetValue(o);
		static void Set(object o, string field, object value) => FieldOf(o.GetType(), field).SetValue(o, value);
		static object Call(object o, string method, params object[] args) =>
			o.GetType().GetMethods(Any).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(o, args);

		/// <summary>
		/// An inactive object with T whose empty serialized references get child objects of their own
		/// (filled the same way, three levels down); fill sets the rest, then it is activated.
		/// </summary>
		T Scene<T>(string name, Action<T> fill = null, Transform parent = null) where T : Component
		{
			var go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			else built.Add(go);
			var c = go.AddComponent<T>();
			AutoFill(c, 3);
			fill?.Invoke(c);
			go.SetActive(true);
			return c;
		}

		static void AutoFill(Component c, int depth)
		{
			for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(c) is Object o && o) continue;
					var ft = f.FieldType;
					if (ft.IsArray && typeof(Object).IsAssignableFrom(ft.GetElementType()))
					{
						if (f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
						continue;
					}
					if (depth == 0 || ft.IsAbstract || !(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) continue;
					var child = new GameObject(f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name);
					child.transform.SetParent(c.transform, false);
					if (ft == typeof(GameObject)) { f.SetValue(c, child); continue; }
					if (typeof(Selectable).IsAssignableFrom(ft)) child.AddComponent<Image>();
					var sub = child.AddComponent(ft);
					if (sub is Selectable button) button.targetGraphic = child.GetComponent<Image>();
					f.SetValue(c, sub);
					AutoFill(sub, depth - 1);
				}
		}

		static T Child<T>(Component root, string path) where T : Component
		{
			Transform at = root.transform;
			foreach (var part in path.Split('/'))
			{
				var next = at.Find(part);
				if (next == null) { next = new GameObject(part).transform; next.SetParent(at, false); }
				at = next;
			}
			return at.GetComponent<T>() ?? at.gameObject.AddComponent<T>();
		}

		static void Tap(Button button) => button.OnPointerClick(null);

		static GameObject Board => (GameObject)FieldOf(typeof(MessageBoardManager), "m_activeView").GetValue(Boards);
		static string BoardText(string path) => Board.transform.Find(path).GetComponent<Text>().text;
		static Button BoardButton(string path) => Board.transform.Find(path).GetComponent<Button>();

		/// <summary>The main scene's menu, shown as OnAnimalSet shows it once the player animal is set.</summary>
		GameMenuUI Menu(Action<GameMenuUI> fill = null)
		{
			var menu = Scene<GameMenuUI>("MainGameUI", m =>
			{
				m.gameObject.AddComponent<GraphicRaycaster>();
				Child<Button>(m, "DownPanel/MainHappines");
				fill?.Invoke(m);
			});
			menu.gameObject.SetActive(true);
			EngineHost.Frame();
			return menu;
		}

		WindowController Windows() => Scene<WindowController>("WindowController");

		static void ResetQuit() => typeof(Application).GetField("quitRequested", Any).SetValue(null, false);

		// ---- navigation (§1)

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
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Assert.False(Boards.IsShowing || EngineHost.QuitRequested);

			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Tutorial.IsNeedShowPhoneAngleWarning = false;
			try
			{
				Tap(BoardButton("Ok"));
				Assert.True(EngineHost.QuitRequested);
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

		// ---- message board (§15)

		[Fact]
		public void DenialBoardKeepsItsDontShowAgainCheck()
		{
			// The Denied behaviour's end shows this board (GameMenuUI.OnBehaviourEnded, which needs a
			// live pet); its Ok goes to the menu's own handler.
			var menu = Menu();
			var accept = (Action<bool>)Delegate.CreateDelegate(typeof(Action<bool>), menu, "OnEducationDenialAccepted");
			Tutorial.IsNeedShowEducationDenial = true;
			Boards.Show(MessageBoardType.EducationDenial, accept);
			Assert.Equal(MessageBoardType.EducationDenial, Boards.CurrentMsgType);
			Assert.Equal(("Your pet is too sad to study. Cheer it up first!", "Don't show again"), (BoardText("Message"), BoardText("CheckMark/Text")));
			Assert.False(BoardButton("Additional").gameObject.activeSelf);

			// The back button leaves a one-button board open; Ok unticked keeps the warning.
			Input.KeysDown.Add(KeyCode.Escape);
			EngineHost.Frame();
			Assert.True(Boards.IsShowing);
			Tap(BoardButton("Ok"));
			Assert.False(Boards.IsShowing);
			Assert.True(Tutorial.IsNeedShowEducationDenial);

			Boards.Show(MessageBoardType.EducationDenial, accept);
			Board.transform.Find("CheckMark").GetComponent<Toggle>().isOn = true;
			Tap(BoardButton("Ok"));
			Assert.False(Tutorial.IsNeedShowEducationDenial);
			Tutorial.IsNeedShowEducationDenial = true;
			Assert.Empty(EngineHost.Exceptions);
		}

		[Fact]
		public void RateUsPromptComesAfterItsCountersAndOpensTheStore()
		{
			Menu();
			var pets = MainManager.Instance.AnimalManager;
			Tutorial.IsNeedShowStoreRateMessage = true;
			Tutorial.GivePawRateTriesCount = 2;
			Tutorial.SomersaultRateTriesCount = 5;
			Application.OpenedUrls.Clear();
			try
			{
				Call(pets, "OnAnimalBehaviourEnded", AnimalBehaviourType.GivePaw);
				Call(pets, "OnAnimalBehaviourEnded", AnimalBehaviourType.Somersault);
				Assert.False(Boards.IsShowing);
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
				Board.GetComponent<MessageBoardRateUsView>().SetActiveStars(4);
				EngineHost.RunSeconds(1.1f);
				Assert.Equal(new[] { "market://details?id=com.ixnetix.tmg" }, Application.OpenedUrls);
				Assert.False(Tutorial.IsNeedShowStoreRateMessage);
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
	}
}
