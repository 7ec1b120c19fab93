/*
 * Builds each healing mini-scene by hand with MiniScene helpers: objects, components with private
 * fields set by name, colliders and prefabs. Each test plays the scene by dropping tools onto
 * targets in the order that game demands. Timed steps are followed by EngineHost.RunSeconds before
 * the next drop. Most tests first set the disease to Overeating so the end can check for Healed;
 * the shower test checks that the disease is left alone. Congratulated then waits for the panel
 * and the load back to the scene the game was entered from.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	/// <summary>Healing mini-scenes: tools dragged onto their targets until the congratulations panel heals and leaves.</summary>
	public class HealingTests
	{
		public HealingTests()
		{
			GameWorld.Boot();
		}

		/// <summary>
		/// The shared pet data from the booted MainManager, whose disease the scenes read and
		/// change.
		/// </summary>
		static AnimalInfo Pet => MainManager.Instance.AnimalInfo;

		static void Enter(SceneNames scene, SceneNames from = SceneNames.MainGame)
		{
			// Callers say MainGame for the main scene; it is mapped to LoadManager.MainSceneName,
			// the scene the game really returns to.
			MiniScene.Enter(scene, from == SceneNames.MainGame ? LoadManager.MainSceneName : from);
			// A camera tagged MainCamera is what Unity's Camera.main finds.
			MiniScene.Make<Camera>("Camera").tag = "MainCamera";
		}

		/// <summary>The congratulations panel shows, closes by itself and the loader takes the game back.</summary>
		static void Congratulated(SceneNames back)
		{
			// Three waits in order: the panel appears within 10 s, LoadManager switches within 4
			// s, then the engine's active scene follows within 10 s.
			GameWorld.RunUntil(() => MiniScene.Live<Telsanor.MiniGameHomePanel>().Length > 0, 10);
			GameWorld.RunUntil(() => LoadManager.CurrentScene == back, 4);
			GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == back.ToString(), 10);
			// When the target is another mini-game menu rather than the main scene, the mini scene
			// is left by hand.
			if (back != LoadManager.MainSceneName) MiniScene.Leave();
			Assert.Empty(EngineHost.Exceptions);
		}

		static T Tool<T>(string name, params object[] fields) where T : Instrument
		{
			var tool = MiniScene.Make<T>(name, fields);
			// Tools get a collider, so drops onto targets can register.
			MiniScene.Collider(tool.gameObject);
			return tool;
		}

		/// <summary>The pet's model (the pets area's data) stood in by an identifier with an Animator, on a controller kept asleep.</summary>
		static T Pet3D<T>() where T : BaseAnimalController
		{
			// The model holds its own Animator in m_animator and is assigned to the controller's
			// Animal field.
			var model = new GameObject("Model").AddComponent<AnimalIdentifier>();
			MiniScene.Set(model, "m_animator", model.gameObject.AddComponent<Animator>());
			var animal = MiniScene.Go("Animal").AddComponent<T>();
			MiniScene.Set(animal, "Animal", model);
			return animal;
		}

		static Image Bar(float fill) { var bar = new GameObject("Bar").AddComponent<Image>(); bar.fillAmount = fill; return bar; }

		[Fact]
		public void PillsCureOvereatingAfterThermometerCompressAndPillsWithWater()
		{
			Enter(SceneNames.HealingPills);
			Pet.DiseaseValue = DiseaseState.Overeating;
			var animal = Pet3D<HealingPillAnimalController>();
			// The dog gets four thermometer objects and four compress objects.
			var dog = MiniScene.Make<HealingPillsDog>("Dog", "animalController", animal,
				"m_Termometr", Enumerable.Range(0, 4).Select(i => MiniScene.Go()).ToArray(), "m_Compress", Enumerable.Range(0, 4).Select(i => MiniScene.Go()).ToArray());
			MiniScene.Make<HealingPillsController>("Controller", "m_SoundObject", MiniScene.Sound(), "m_Dog", dog, "m_Animal", animal,
				"m_ColorPanel", new GameObject().AddComponent<Image>(), "m_Progress", Bar(1));
			var thermometer = Tool<TermometrInstrument>("Thermometer");
			var compress = Tool<ComptressInstrument>("Compress");
			var cup = Tool<WaterCupInstrument>("Cup", "CubAnimator", new GameObject().AddComponent<Animator>());
			var pills = Enumerable.Range(0, 3).Select(i => Tool<PillsInstrument>("Pill")).ToArray();
			EngineHost.Frame();

			// A compress dropped before the thermometer is refused, so it still exists.
			MiniScene.Drop(compress, dog);
			Assert.True(compress);
			MiniScene.Drop(thermometer, dog);
			EngineHost.RunSeconds(2.2f);
			MiniScene.Drop(compress, dog);
			EngineHost.RunSeconds(2.2f);
			// Thermometer then compress, each given 2.2 s, make the pills ready and use the
			// compress up.
			Assert.True(HealingPillsController.runtime.PillsReady && !compress);
			// Water comes first, then each of the three pills is followed by water.
			MiniScene.Drop(cup, dog);
			foreach (var pill in pills)
			{
				MiniScene.Drop(pill, dog);
				EngineHost.RunSeconds(2.2f);
				MiniScene.Drop(cup, dog);
				EngineHost.RunSeconds(2.2f);
			}
			Congratulated(LoadManager.MainSceneName);
			Assert.Equal(DiseaseState.Healed, Pet.DiseaseValue);
		}
			/// <summary>
			/// Creates a named object and parents the children under it with worldPositionStays
			/// false, so they keep their local positions.
			/// </summary>
			static GameObject Spot(string name, params GameObject[] children)
		{
			var go = MiniScene.Go(name, true);
			foreach (var c in children) c.transform.SetParent(go.transform, false);
			return go;
		}

		[Fact]
		public void PawWoundsArePulledAndWipedThenAnAdPlaysAndTheGameReturnsToTheMenu()
		{
			// Entered from MiniGames, so the game must return there rather than to the main scene.
			Enter(SceneNames.HealingPaw, SceneNames.MiniGames);
			Pet.DiseaseValue = DiseaseState.Overeating;
			var paw = Spot("Paw", MiniScene.Go(), MiniScene.Go(), MiniScene.Go(), MiniScene.Go());
			paw.AddComponent<Animator>();
			GameObject RedPoint() { var go = MiniScene.Go("RedPoint"); go.AddComponent<SpriteRenderer>(); MiniScene.Collider(go); go.AddComponent<RedPoint>(); return go; }
			// Three spots, each holding a red point with a sprite, a collider and a RedPoint
			// component.
			var spots = Enumerable.Range(0, 3).Select(i => Spot("Spot", RedPoint()).transform).ToList();
			// A wound prefab of the given kind: m_IsWound is set, and the name comes from the enum
			// member.
			Wound Kind(Wound.Wounds kind) { var go = MiniScene.Prefab(kind.ToString(), "Untagged", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Wound)); MiniScene.Set(go.GetComponent<Wound>(), "m_IsWound", kind); return go.GetComponent<Wound>(); }
			var game = MiniScene.Make<GameControll>("GameControll", "m_Paw", paw, "m_Sound", MiniScene.Sound(), "m_WoundsPos", spots,
				"m_Wounds", new System.Collections.Generic.List<Wound> { Kind(Wound.Wounds.splinter), Kind(Wound.Wounds.mud) });
			var tweezers = Tool<TweezersInstrument>("Tweezers");
			new GameObject("Grip").transform.SetParent(tweezers.transform, false);
			var plate = MiniScene.Make<Plate>("Plate");
			var wadding = Tool<WaddingInstrument>("Wadding");
			// Two frames let the controller place its wounds on the spots.
			EngineHost.Frame();
			EngineHost.Frame();
			var wounds = MiniScene.Live<Wound>();
			Assert.Equal(3, wounds.Length);
			// Each spot gets one wound, and splinters add one to the count: one splinter and two
			// mud give 4.
			Assert.Equal(3 + wounds.Count(w => w.IsWound == Wound.Wounds.splinter), game.WoundsInPow);

			foreach (var wound in wounds)
			{
				if (wound.IsWound == Wound.Wounds.mud)
				{
					// Mud only needs wiping, eight times.
					for (int i = 0; i < 8; i++) MiniScene.Drop(wadding, wound);
					continue;
				}
				var point = wound.transform.parent.GetComponentInChildren<RedPoint>();
				// A splinter's red point is wiped, the splinter is pulled with the tweezers and
				// dropped on the plate, and the point is wiped five more times.
				MiniScene.Drop(wadding, point);
				MiniScene.Drop(tweezers, wound);
				MiniScene.Drop(tweezers, plate);
				Assert.Equal(plate.transform, wound.transform.parent);
				for (int i = 0; i < 5; i++) MiniScene.Drop(wadding, point);
			}
			EngineHost.Frame();
			// Only wounds lying on the plate may remain.
			Assert.Empty(MiniScene.Live<Wound>().Where(w => w.transform.parent != plate.transform));
			Congratulated(SceneNames.MiniGames);
			Assert.Equal(DiseaseState.Healed, Pet.DiseaseValue);
		}

		[Fact]
		public void FleasSeenThroughTheLensAreCaughtIntoTheBottle()
		{
			Enter(SceneNames.HealingFleas);
			var dog = Spot("Dog", MiniScene.Go(), MiniScene.Go(), MiniScene.Go(), MiniScene.Go());
			dog.AddComponent<Animator>();
			// Three spots with markers, where the controller places the three fleas.
			var spots = Enumerable.Range(0, 3).Select(i => Spot("Spot", MiniScene.Go("Marker")).transform).ToList();
			var flea = MiniScene.Prefab("Flea", "Untagged", typeof(Animator), typeof(CircleCollider2D), typeof(Fleas));
			flea.GetComponent<Fleas>().fleasAnimator = flea.GetComponent<Animator>();
			MiniScene.Make<FleasGameControll>("FleasGameControll", "m_Sound", MiniScene.Sound(), "m_Dog", dog, "m_FleasPos", spots,
				"m_Fleas", new System.Collections.Generic.List<Fleas> { flea.GetComponent<Fleas>() });
			var lens = Tool<ArmLensInstrument>("Lens");
			var catcher = Tool<FleasCatcherInstrument>("Catcher");
			// The catcher's first child is where a caught flea hangs.
			new GameObject("Grip").transform.SetParent(catcher.transform, false);
			var bottle = MiniScene.Go("Bottle");
			bottle.AddComponent<Animator>();
			bottle.AddComponent<Bottle>().Target = bottle.transform;
			bottle.SetActive(true);
			EngineHost.Frame();
			EngineHost.Frame();
			var fleas = MiniScene.Live<Fleas>();
			Assert.Equal(3, fleas.Length);

			foreach (var f in fleas)
			{
				MiniScene.Drop(catcher, f);
				// The catcher cannot take a flea that the lens has not revealed.
				Assert.NotEqual(catcher.transform.GetChild(0), f.transform.parent);
				MiniScene.Drop(lens, f);
				MiniScene.Drop(catcher, f);
				MiniScene.Drop(catcher, bottle.GetComponent<Bottle>());
				// A caught flea dropped on the bottle ends up parented to the bottle.
				Assert.Equal(bottle.transform, f.transform.parent);
			}
			Congratulated(LoadManager.MainSceneName);
		}

		[Fact]
		public void CutsAreWipedPaintedWithIodineAndPatched()
		{
			Enter(SceneNames.HealingCut);
			Pet.DiseaseValue = DiseaseState.Overeating;
			DogCut Cut(int id)
			{
				var cut = MiniScene.Go("Cut").AddComponent<DogCut>();
				cut.CutId = id;
				// Each cut has three state sprites.
				cut.CutStates = Enumerable.Range(0, 3).Select(i => new GameObject("State").AddComponent<SpriteRenderer>()).ToArray();
				MiniScene.Collider(cut.gameObject);
				return cut;
			}
			var cuts = new[] { Cut(1), Cut(2) };
			MiniScene.Make<DogCutGameController>("Controller", "m_Sound", MiniScene.Sound(), "m_dogCuts", cuts.ToList(), "DogAnimator", new GameObject().AddComponent<Animator>());
			var napkin = Tool<Napkin>("Napkin");
			var iodine = Tool<IodineStick>("Iodine");
			var patches = cuts.Select(c => Tool<Patch>("Patch")).ToArray();
			EngineHost.Frame();

			for (int c = 0; c < cuts.Length; c++)
			{
				MiniScene.Drop(patches[c], cuts[c]);
				// A patch dropped too early is refused: it still exists and the cut stays at the
				// wiping stage.
				Assert.True(patches[c] && cuts[c].Status == DogCutStatus.Wipe);
				// Ten wipes, then iodine with 1.2 s to act, and then the patch completes the cut.
				for (int i = 0; i < 10; i++) MiniScene.Drop(napkin, cuts[c]);
				MiniScene.Drop(iodine, cuts[c]);
				EngineHost.RunSeconds(1.2f);
				MiniScene.Drop(patches[c], cuts[c]);
				Assert.Equal(DogCutStatus.Complete, cuts[c].Status);
			}
			Congratulated(LoadManager.MainSceneName);
			Assert.Equal(DiseaseState.Healed, Pet.DiseaseValue);
		}

		[Fact]
		public void ClawsAreCutLaidOnThePlateAndBuffed()
		{
			Enter(SceneNames.HealingClaws);
			ClawObject Claw()
			{
				var claw = MiniScene.Make<ClawObject>("Claw", "Glare", MiniScene.Go(), "ClawLong", MiniScene.Go("Long", true), "ClawShot", new GameObject().AddComponent<MeshRenderer>());
				MiniScene.Collider(claw.gameObject);
				return claw;
			}
			var claws = new[] { Claw(), Claw() };
			MiniScene.Make<HealingClawsController>("Controller", "m_Sound", MiniScene.Sound(), "Claws", claws.ToList(), "PawAnuimator", new GameObject().AddComponent<Animator>());
			var nippers = Tool<NippersInstrument>("Nippers", "NipperAnimator", new GameObject().AddComponent<Animator>(), "ClawPin", new GameObject("Pin").transform);
			var block = Tool<BuffingBlockInstrument>("Block");
			var plate = MiniScene.Make<PlateClaw>("Plate");
			EngineHost.Frame();

			MiniScene.Drop(block, claws[0]);
			// Buffing before cutting leaves the claw long.
			Assert.Equal(ClawType.LongClaw, claws[0].ClawType);
			MiniScene.Drop(nippers, claws[0]);
			MiniScene.Drop(nippers, claws[1]);
			// While the first cut claw is held, the second cannot be cut.
			Assert.Equal((ClawType.NeedBuffing, ClawType.LongClaw), (claws[0].ClawType, claws[1].ClawType));
			MiniScene.Drop(nippers, plate);
			MiniScene.Drop(nippers, claws[1]);
			MiniScene.Drop(nippers, plate);
			// Both cut claws must lie on the plate.
			Assert.Equal(2, plate.transform.childCount);
			foreach (var claw in claws)
				for (int i = 0; i < 10; i++) MiniScene.Drop(block, claw);
			Assert.All(claws, c => Assert.True(c.ClawType == ClawType.Complete && MiniScene.Get<GameObject>(c, "Glare").activeSelf));
			Congratulated(LoadManager.MainSceneName);
		}

		[Fact]
		public void DentistClearsTheGermsThenBothJawsAreBrushed()
		{
			Enter(SceneNames.HealingDentist);
			// A jaw with a yellow-tooth sprite, two glare objects and a collider for drops and
			// brushing.
			MouthControler Jaw() { var jaw = MiniScene.Make<MouthControler>("Jaw", "YellowTooth", new GameObject().AddComponent<SpriteRenderer>(), "Clares", new[] { MiniScene.Go(), MiniScene.Go() }); MiniScene.Collider(jaw.gameObject); return jaw; }
			MouthControler up = Jaw(), down = Jaw();
			var germ = MiniScene.Prefab("Germ", "Untagged", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(DogMicrob));
			MiniScene.Make<DentistGameController>("Controller", "m_Sound", MiniScene.Sound(), "m_MouthUp", up, "m_MouthDown", down,
				"m_microbPos", Enumerable.Range(0, 6).Select(i => MiniScene.Go("Spot", true).transform).ToList(),
				"m_microbInst", new System.Collections.Generic.List<DogMicrob> { germ.GetComponent<DogMicrob>() });
			var tube = Tool<ClearTube>("Tube", "Vapor", MiniScene.Go());
			var brush = Tool<Toothbrush>("Brush", "Paste", MiniScene.Go("Paste", true), "UsedPaste", MiniScene.Go(), "Bubles", new GameObject().AddComponent<ParticleSystem>());
			brush.OnDragEvent = new UnityEngine.Events.UnityEvent();
			// The brush's drag event is wired to its own StartParticles.
			brush.OnDragEvent.AddListener(brush.StartParticles);
			EngineHost.Frame();

			void Brush(MouthControler jaw, int strokes)
			{
				// Simulates one brushing: mouse down, entering the jaw's trigger, strokes that
				// each move the mouse one unit right, leaving the trigger and mouse up.
				MiniScene.Send(brush, "OnMouseDown");
				MiniScene.Send(brush, "OnTriggerEnter2D", MiniScene.Collider(jaw.gameObject));
				for (int i = 0; i < strokes; i++) { Input.mousePosition += Vector3.right; MiniScene.Send(brush, "OnMouseDrag"); }
				MiniScene.Send(brush, "OnTriggerExit2D", MiniScene.Collider(jaw.gameObject));
				MiniScene.Send(brush, "OnMouseUp");
			}
			Brush(up, 3);
			// Brushing before the germs are cleared does not activate the jaw.
			Assert.False(up.isActivate);
			var germs = MiniScene.Live<DogMicrob>();
			// Five germs are spawned although six positions are given.
			Assert.Equal(5, germs.Length);
			foreach (var g in germs)
			{
				// The tube plus 0.3 s hides each germ.
				MiniScene.Drop(tube, g);
				EngineHost.RunSeconds(0.3f);
				Assert.False(g.gameObject.activeSelf);
			}
			// Both jaws activate once every germ is gone, and 50 strokes each then finish the
			// game.
			Assert.True(up.isActivate && down.isActivate);
			Brush(up, 50);
			Brush(down, 50);
			Congratulated(LoadManager.MainSceneName);
		}

		[Fact]
		public void ShowerWetsSoapsRinsesAndTowelsWithoutHealing()
		{
			Enter(SceneNames.HealingShower);
			var tutorial = Profile.Instance.TutorialSettings;
			// Cleared so the end can show that the bath set it.
			tutorial[TutorialStateType.T_20_6] = false;
			Pet.DiseaseValue = DiseaseState.Overeating;
			// The last shower time is kept so the end can check that the bath updated it.
			var before = Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.LastShowerDateTime;
			var showerDog = MiniScene.Make<ShowerDog>("ShowerDog", "bubles", new AlphaAnimator[0]);
			MiniScene.Collider(showerDog.gameObject);
			T Step<T>(params object[] fields) where T : Instrument2D
			{
				// Every tool gets fresh OnStartAction and OnComplete events.
				var tool = Tool<T>(typeof(T).Name, fields.Concat(new object[] { "OnStartAction", new InstumentEvent(), "OnComplete", new InstumentEvent() }).ToArray());
				return tool;
			}
			SoundObject Loud() => MiniScene.Make<SoundObject>("Sound", "m_audioSource", new GameObject().AddComponent<AudioSource>(), "m_AudioClips", new AudioClip[3]);
			ShowerInstrument Shower() => Step<ShowerInstrument>("m_Sound", Loud(), "m_ShowerPoints", new[] { MiniScene.Go() }, "m_ShowerDog", showerDog);
			// The order is shower, soap, shower and towel; ShowerGameController.currentStep
			// indexes this array.
			var tools = new Instrument2D[] { Shower(), Step<SoapInstrument>(), Shower(), Step<TowelInstrument>() };
			var controller = MiniScene.Make<ShowerGameController>("Controller", "m_Sound", MiniScene.Sound(), "m_Animal", Pet3D<ShowerAnimalController>(),
				"m_Instruments", tools, "m_Progress", Bar(0), "m_Marker", new GameObject().AddComponent<RectTransform>(),
				"m_StepIcons", Enumerable.Range(0, 4).Select(i => new GameObject().AddComponent<RectTransform>()).ToArray(),
				"OnInstumentAction", new InstumentEvent());
			EngineHost.Frame();

			void Rinse(Instrument2D shower)
			{
				// The shower runs from one mouse-down to the next, 4.2 s apart.
				MiniScene.Send(shower, "OnMouseDown");
				EngineHost.RunSeconds(4.2f);
				MiniScene.Send(shower, "OnMouseDown");
			}
			// Drops the tool up to six times, stopping as soon as its step is no longer the
			// current one.
			void Rub(Instrument2D tool) { for (int i = 0; i < 6 && ShowerGameController.currentStep < 4 && tools[ShowerGameController.currentStep] == tool; i++) MiniScene.Drop(tool, showerDog); }
			// The first bath's hints (shower, soap, shower again) are completed by using their tools; no towel hint comes.
			MiniScene.Drop(tools[3], showerDog);
			Rinse(tools[0]);
			// The towel dropped out of order did nothing; the first rinse alone moves the step to
			// 1.
			Assert.Equal(1, ShowerGameController.currentStep);
			Assert.True(tutorial[TutorialStateType.T_20_1]);
			EngineHost.Frame();
			Rub(tools[1]);
			Assert.True(tutorial[TutorialStateType.T_20_3]);
			EngineHost.RunSeconds(2);
			Rinse(tools[2]);
			Assert.True(tutorial[TutorialStateType.T_20_2]);
			Rub(tools[3]);
			// All four steps are done.
			Assert.Equal(4, ShowerGameController.currentStep);
			Congratulated(LoadManager.MainSceneName);
			// A bath does not heal, but it records the shower time and sets the T_20_6 state.
			Assert.Equal(DiseaseState.Overeating, Pet.DiseaseValue);
			Assert.NotEqual(before, Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.LastShowerDateTime);
			Assert.True(Profile.Instance.TutorialSettings[TutorialStateType.T_20_6]);
			// Sets the disease to Normal for later tests.
			Pet.DiseaseValue = DiseaseState.Normal;
		}
	}
}
