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

		static AnimalInfo Pet => MainManager.Instance.AnimalInfo;

		static void Enter(SceneNames scene, SceneNames from = SceneNames.MainGame)
		{
			MiniScene.Enter(scene, from == SceneNames.MainGame ? LoadManager.MainSceneName : from);
			MiniScene.Make<Camera>("Camera").tag = "MainCamera";
		}

		/// <summary>The congratulations panel shows, closes by itself and the loader takes the game back.</summary>
		static void Congratulated(SceneNames back)
		{
			GameWorld.RunUntil(() => MiniScene.Live<Telsanor.MiniGameHomePanel>().Length > 0, 10);
			GameWorld.RunUntil(() => LoadManager.CurrentScene == back, 4);
			GameWorld.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == back.ToString(), 10);
			if (back != LoadManager.MainSceneName) MiniScene.Leave();
			Assert.Empty(EngineHost.Exceptions);
		}

		static T Tool<T>(string name, params object[] fields) where T : Instrument
		{
			var tool = MiniScene.Make<T>(name, fields);
			MiniScene.Collider(tool.gameObject);
			return tool;
		}

		/// <summary>The pet's model (the pets area's data) stood in by an identifier with an Animator, on a controller kept asleep.</summary>
		static T Pet3D<T>() where T : BaseAnimalController
		{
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
			var dog = MiniScene.Make<HealingPillsDog>("Dog", "animalController", animal,
				"m_Termometr", Enumerable.Range(0, 4).Select(i => MiniScene.Go()).ToArray(), "m_Compress", Enumerable.Range(0, 4).Select(i => MiniScene.Go()).ToArray());
			MiniScene.Make<HealingPillsController>("Controller", "m_SoundObject", MiniScene.Sound(), "m_Dog", dog, "m_Animal", animal,
				"m_ColorPanel", new GameObject().AddComponent<Image>(), "m_Progress", Bar(1));
			var thermometer = Tool<TermometrInstrument>("Thermometer");
			var compress = Tool<ComptressInstrument>("Compress");
			var cup = Tool<WaterCupInstrument>("Cup", "CubAnimator", new GameObject().AddComponent<Animator>());
			var pills = Enumerable.Range(0, 3).Select(i => Tool<PillsInstrument>("Pill")).ToArray();
			EngineHost.Frame();

			MiniScene.Drop(compress, dog);
			Assert.True(compress);
			MiniScene.Drop(thermometer, dog);
			EngineHost.RunSeconds(2.2f);
			MiniScene.Drop(compress, dog);
			EngineHost.RunSeconds(2.2f);
			Assert.True(HealingPillsController.runtime.PillsReady && !compress);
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
	}
}
