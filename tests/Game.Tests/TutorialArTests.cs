/*
 * Tests that drive the tutorial steps coming after the care buttons, and the turning of the placed
 * dog in AR, by building scene objects through UiTests and PetTests, tapping tutorial buttons and
 * stepping engine frames. AfterCareButtons marks the earlier care steps done and sets the level
 * and the food and nursery flags. It then runs a test body, checks that the engine logged no
 * exceptions, and puts the profile back. Tutorial progress lives in the shared Profile singleton,
 * so each test resets the flags it sets in a finally block. Later tests in the run then start from
 * the same state.
 */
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
	/// <summary>The tutorial groups after the care buttons and moving the placed dog in AR.</summary>
	public class TutorialArTests : IDisposable
	{
		/// <summary>
		/// One UiTests per test instance: its constructor boots the game world and clears what
		/// earlier tests left, and Dispose destroys the root objects it built.
		/// </summary>
		readonly UiTests ui = new UiTests();
		/// <summary>
		/// Shorthand for the shared tutorial flags, indexed by TutorialStateType, which both this
		/// class and UiTests read and write.
		/// </summary>
		static TutorialSettings Tutorial => Profile.Instance.TutorialSettings;

		public void Dispose() => ui.Dispose();

		// ---- tutorial

		/// <summary>
		/// Runs body with the care-button tutorial done at the given level, no food view pending and the nursery
		/// not finished; the tutorial flags set are put back.
		/// </summary>
		static void AfterCareButtons(int level, Action body, params TutorialStateType[] touched)
		{
			var info = MainManager.Instance.AnimalInfo;
			var state = MainManager.Instance.TutorialStateInfo;
			// Only these values and the two below are restored directly; the tutorial steps are
			// undone in the finally through the group reset and the touched list.
			var saved = (info.AnimalLevel, Profile.Instance.AnimalInfoSettings.IsPlayerChooseDog, Profile.Instance.DailyRewardSettings.LastCompleteDay);
			var savedState = (state.NeedShowFoodView, Tutorial.IsNurseryEducationCompleted);
			// These four care steps are not in the touched list; the finally relies on resetting
			// the MainButtons group and T_3 rather than clearing them one by one.
			foreach (var step in new[] { TutorialStateType.T_4, TutorialStateType.T_5, TutorialStateType.T_6, TutorialStateType.T_7 })
				Tutorial[step] = true;
			(info.AnimalLevel, state.NeedShowFoodView, Tutorial.IsNurseryEducationCompleted) = (level, false, false);
			try
			{
				body();
				// Checked inside the try so that a body failing here still reaches the restoring
				// finally.
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				TutorialManager.SetTutorialUnComplete(TutorialGroupType.MainButtons);
				// touched names the steps a body may complete; T_3 is appended because it is
				// cleared on its own, as in the UiTests tutorial tests.
				foreach (var step in touched.Append(TutorialStateType.T_3)) Tutorial[step] = false;
				(info.AnimalLevel, Profile.Instance.AnimalInfoSettings.IsPlayerChooseDog, Profile.Instance.DailyRewardSettings.LastCompleteDay) = saved;
				(state.NeedShowFoodView, Tutorial.IsNurseryEducationCompleted) = savedState;
			}
		}

		/// <summary>
		/// First throws if the shown tutorial holds no button of that name, so a step that
		/// highlights the wrong control fails here.
		/// </summary>
		static Button TutorialButton(string name) => ShownTutorial.GetComponentsInChildren<Button>().First(b => b.name == name);

		[Fact]
		public void AtLevelOneThePetIsCreatedThenTheArSwitchAndTheHappinessButtonLeadToTheDailyReward()
		{
			// Spawns the pet and destroys the objects it lists when disposed, which is why the AR
			// controller is added to pets.built below.
			var pets = new PetTests();
			var windows = ui.Windows();
			var name = MainManager.Instance.AnimalInfo.GetKeyWord(KeyWordType.Name);
			// The unpacking window names the pet and marks it created, so both are saved here and
			// put back in the finally.
			var saved = (name.UserWord, Tutorial.IsAnimalCreated);
			try
			{
				AfterCareButtons(1, () =>
				{
					pets.SpawnPet();
					// The menu gets an ARSwitcher child so the AR tutorial step has a real button
					// to point at.
					var menu = ui.Menu(m => Child<Button>(m, "UpPanel/ARSwitcher"));
					Assert.Equal("Choose your pet", Get<Text>(ShownTutorial, "m_TutorialText").text);
					var ar = RoomEducationTests.Scene<FakeKudanController>("ARController"); // which the unpacking window switches off
					pets.built.Add(ar.gameObject);
					ar.gameObject.SetActive(true);
					// Backing out of the choose-pet step completes T_21 and opens the unpacking
					// window.
					Tap(Get<Button>(ShownTutorial, "m_TutorialBack"));
					EngineHost.Frame();
					Assert.True(Tutorial[TutorialStateType.T_21]);
					Assert.Equal(WindowName.UnpackingPanel, windows.CurrentWindow.WindowName);

					// The pet named and made in the unpacking window; the menu it shows again points at the AR switch.
					var view = Get<AnimalCustomisingSexSkinView>(windows.CurrentWindow, "m_skinView");
					Get<InputField>(view, "m_nameInput").text = "Rex";
					Tap(Get<Button>(view, "m_confirmButton"));
					GameWorld.RunUntil(() => ShownTutorial != null); // after the level-up celebration in AR
					EngineHost.Frame();
					Assert.Equal("Try your pet in the camera view here", Get<Text>(ShownTutorial, "m_TutorialText").text);
					// The menu's raycaster is off while the step is shown, so only the tutorial's
					// copy of the button can be hit.
					Assert.False(menu.GetComponent<GraphicRaycaster>().enabled);
					Tap(TutorialButton("ARSwitcher"));
					EngineHost.Frame();
					Assert.True(Tutorial[TutorialStateType.T_22]);
					Assert.True(menu.GetComponent<GraphicRaycaster>().enabled);
					// After the step the switch is found again at its own path under the menu
					// root, so the tutorial has given the button back.
					Assert.NotNull(GameObject.Find("/MainGameUI/UpPanel/ARSwitcher"));

					Assert.Equal("Keep your pet happy every day!", Get<Text>(ShownTutorial, "m_TutorialText").text);
					// The happiness step shows while the pet is idle; a tap on it ends the
					// tutorial and opens the daily reward window.
					Assert.Equal(AnimalBehaviourType.Idle, MainManager.Instance.PlayerAnimal.CurrentBehaviour.BehaviourType);
					Tap(TutorialButton("MainHappines"));
					EngineHost.Frame();
					Assert.True(Tutorial[TutorialStateType.T_23]);
					Assert.False(TutorialManager.IsTutorialShowNow);
					Assert.Equal(WindowName.DailyRewardPanel, windows.CurrentWindow.WindowName);
				}, TutorialStateType.T_21, TutorialStateType.T_22, TutorialStateType.T_23);
			}
			finally
			{
				(name.UserWord, Tutorial.IsAnimalCreated) = saved;
				pets.Dispose();
			}
		}

		[Fact]
		public void ThePlayStepInArGivesTheMainMenuItsClicksBackWhenTheFrisbeeGameEnds()
		{
			var pets = new PetTests();
			ui.Windows();
			try
			{
				AfterCareButtons(0, () =>
				{
					var pet = pets.SpawnPet();
					var ar = RoomEducationTests.Scene<FakeKudanController>("ARController"); // tracking on
					pets.built.Add(ar.gameObject);
					ar.gameObject.SetActive(true);
					// Set inside the menu's fill callback, which runs before the menu is activated
					// and returned.
					PanelAnimationUI needs = null;
					var menu = ui.Menu(m =>
					{
						// The needs panel carries the Play button that the tutorial step
						// highlights; the PlayPanel with Frisbee is what Play leads to.
						needs = Panel(m, "DownPanel/HappinesPanel", "Play");
						Panel(m, "DownPanel/PlayPanel", "Frisbee");
					});
					// AfterCareButtons marked T_6 done, so it is cleared again to let
					// ActivateTutorial show the play step.
					Tutorial[TutorialStateType.T_6] = false;
					needs.ActivateTutorial();
					EngineHost.RunSeconds(0.4f);
					Tap(TutorialButton("Play"));
					// The menu stays unclickable for as long as the frisbee game runs.
					Assert.False(menu.GetComponent<GraphicRaycaster>().enabled);
					Assert.Equal(AnimalBehaviourType.HappinesPlay, pet.CurrentBehaviour.BehaviourType);
					GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType != AnimalBehaviourType.HappinesPlay);
					// Once the behaviour changes from HappinesPlay the raycaster is back on, which
					// is the behaviour this test name describes.
					Assert.True(menu.GetComponent<GraphicRaycaster>().enabled);
				}, TutorialStateType.T_6);
			}
			finally
			{
				pets.Dispose();
			}
		}

		[Fact]
		public void InTheCameraSceneATapThenASlidePlaceTheDogBeforeTheCareButtons()
		{
			KudanController kudan = null;
			try
			{
				// This test needs the main game scene itself, so it loads it here and reloads the
				// AR room scene in the finally.
				LoadManager.Load(SceneNames.MainGame);
				EngineHost.Frame();
				kudan = Object.Instantiate(ServiceTests.BuildKudanPrototype());
				EngineHost.Frame();
				ui.Windows();
				var menu = ui.Menu();
				Assert.Equal("Point the camera at the floor and tap", Get<Text>(ShownTutorial, "m_TutorialText").text);
				Assert.False(menu.GetComponent<GraphicRaycaster>().enabled);
				// A single press completes the tap step T_1.
				Input.KeysDown.Add(KeyCode.Mouse0);
				EngineHost.Frame();
				Assert.True(Tutorial[TutorialStateType.T_1]);

				// The slide step: a press, then 200 pixels sideways.
				EngineHost.Frame();
				// Slide trace: press at x 500, then 650 is 150 pixels, which leaves T_2 open; 710
				// is 210 pixels, which passes the 200 and completes it.
				Input.mousePosition = new Vector3(500, 800);
				Input.KeysDown.Add(KeyCode.Mouse0);
				EngineHost.Frame();
				Input.mousePosition = new Vector3(650, 800);
				EngineHost.Frame();
				Assert.False(Tutorial[TutorialStateType.T_2]);
				Input.mousePosition = new Vector3(710, 800);
				EngineHost.Frame();
				Assert.True(Tutorial[TutorialStateType.T_2]);
				Assert.True(menu.GetComponent<GraphicRaycaster>().enabled);
				EngineHost.Frame();
				Assert.Equal("Tap here to see what your pet needs", Get<Text>(ShownTutorial, "m_TutorialText").text);
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Input.mousePosition = Vector3.zero;
				// T_3 is cleared too, because finishing the slide moves the tutorial on to the
				// needs step asserted above.
				Tutorial[TutorialStateType.T_1] = Tutorial[TutorialStateType.T_2] = Tutorial[TutorialStateType.T_3] = false;
				if (kudan != null) Object.Destroy(kudan.gameObject);
				// Reloading ARRoom returns the scene the other tests expect.
				LoadManager.Load(SceneNames.ARRoom);
				EngineHost.Frame();
			}
		}

		/// <summary>
		/// Splits a two-part path such as "DownPanel/HappinesPanel" into the menu child "DownPanel"
		/// as parent and "HappinesPanel" as the panel name; any further parts are ignored. The
		/// CanvasGroup and the two empty events are given to the panel before activation, and the
		/// named button is made its child.
		/// </summary>
		PanelAnimationUI Panel(GameMenuUI menu, string path, string button)
		{
			var parts = path.Split('/');
			var panel = ui.Scene<PanelAnimationUI>(parts[1], p =>
			{
				p.gameObject.AddComponent<CanvasGroup>();
				Set(p, "OnShowPanel", new UnityEngine.Events.UnityEvent());
				Set(p, "OnHidePanel", new UnityEngine.Events.UnityEvent());
				Child<Button>(p, button);
			}, Child<RectTransform>(menu, parts[0]));
			return panel;
		}

		/// <summary>
		/// True when layer 0 of the panel's animator is currently in the state named "Show".
		/// </summary>
		static bool Shown(PanelAnimationUI panel) => Get<Animator>(panel, "UiAnimator").GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash("Show");

		[Fact]
		public void AtLevelFiveTheMenuPointsAtTheSelfieThenAtEducation()
		{
			ui.Windows();
			AfterCareButtons(5, () =>
			{
				// The pet made, the AR switch and daily reward shown, today's reward taken.
				Tutorial[TutorialStateType.T_21] = Tutorial[TutorialStateType.T_22] = Tutorial[TutorialStateType.T_23] = true;
				// The chosen dog and today's reward already taken keep the pet creation and daily
				// reward steps from opening first.
				Profile.Instance.AnimalInfoSettings.IsPlayerChooseDog = true;
				Profile.Instance.DailyRewardSettings.LastCompleteDay = DateTime.Now;
				PanelAnimationUI photo = null, entertainment = null;
				var menu = ui.Menu(m =>
				{
					photo = Panel(m, "RightPanel/PhotoPanel", "Selfie");
					entertainment = Panel(m, "LeftPanel/EntertainmentPanel", "Agility");
				});
				// The photo panel is shown at once, but the tutorial only appears after the 1.6
				// seconds run below.
				Assert.True(Shown(photo));
				Assert.False(TutorialManager.IsTutorialShowNow);
				EngineHost.RunSeconds(1.6f);
				Assert.Equal("Tap here to take a selfie with your pet", Get<Text>(ShownTutorial, "m_TutorialText").text);
				// While the tutorial points at the selfie button, the photo panel's CanvasGroup
				// stops raycasts.
				Assert.False(photo.GetComponent<CanvasGroup>().blocksRaycasts);
				Tap(TutorialButton("Selfie"));
				EngineHost.Frame();
				Assert.True(Tutorial[TutorialStateType.T_17]);
				Assert.False(Shown(photo));

				// Turning the menu off and on again makes it start the next step, the education
				// one, after the same delay.
				menu.gameObject.SetActive(false);
				menu.gameObject.SetActive(true);
				EngineHost.RunSeconds(1.6f);
				Assert.True(Shown(entertainment));
				Assert.Equal("Your pet is ready to learn! Tap here to go to school", Get<Text>(ShownTutorial, "m_TutorialText").text);
				Tap(TutorialButton("Agility"));
				EngineHost.Frame();
				Assert.True(Tutorial[TutorialStateType.T_15]);
				Assert.False(Shown(entertainment));
				Assert.NotNull(GameObject.Find("/MainGameUI/LeftPanel/EntertainmentPanel/Agility"));
			}, TutorialStateType.T_21, TutorialStateType.T_22, TutorialStateType.T_23, TutorialStateType.T_17, TutorialStateType.T_15);
		}

		// ---- AR

		[Fact]
		public void ADragOnTheRotateAreaTurnsThePlacedIdleDogWhichFollowsTheTrackRoot()
		{
			var pets = new PetTests();
			KudanController kudan = null;
			try
			{
				var pet = pets.SpawnPet();
				// Gravity along -z counts as the phone facing down, which lets the dog be placed;
				// the finally puts it back to -y.
				Input.gyro.gravity = new Vector3(0, 0, -1); // the phone looks down: the dog is placed
				kudan = Object.Instantiate(ServiceTests.BuildKudanPrototype());
				GameWorld.RunUntil(() => pet.gameObject.activeSelf && pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle);
				var root = kudan.TrackRoot;
				// Kudan works at a hundredfold scale.
				root.position = new Vector3(30, -100, 200);
				EngineHost.Frame();
				// Trace: a root at (30, -100, 200) gives the pet (0.3, -1, 2).
				Assert.Equal(root.position / 100, pet.transform.position);

				// Presses at fromX, holds for 0.35 seconds, sends one Moved touch at toX and
				// releases, then returns the pet's signed yaw change; DeltaAngle keeps it within
				// -180 to 180 so a wrap past 0 still reads small.
				float Drag(float fromX, float toX)
				{
					float before = pet.transform.eulerAngles.y;
					Input.mousePosition = new Vector3(fromX, 960);
					Input.KeysDown.Add(KeyCode.Mouse0);
					Input.KeysHeld.Add(KeyCode.Mouse0);
					EngineHost.RunSeconds(0.35f);
					Input.TouchList.Add(ServiceTests.Finger(0, toX, 960, TouchPhase.Moved));
					EngineHost.Frame();
					Input.TouchList.Clear();
					Input.KeysHeld.Clear();
					EngineHost.Frame();
					return Mathf.DeltaAngle(before, pet.transform.eulerAngles.y);
				}
				// A 100-pixel drag right turns the dog by 3 to 6 degrees the negative way and the
				// same drag left turns it back; starting at x 1200 is outside the rotate area and
				// leaves it unturned.
				Assert.InRange(Drag(540, 640), -6f, -3f);
				Assert.InRange(Drag(640, 540), 3f, 6f);
				Assert.Equal(0f, Drag(1200, 1300));
				Assert.Empty(EngineHost.Exceptions);
			}
			finally
			{
				Input.gyro.gravity = new Vector3(0, -1, 0);
				Input.TouchList.Clear();
				Input.KeysHeld.Clear();
				Input.mousePosition = Vector3.zero;
				if (kudan != null) Object.Destroy(kudan.gameObject);
				pets.Dispose();
			}
		}
	}
}
