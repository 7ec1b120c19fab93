using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using WelmeTix;
using Xunit;
using Assert = Xunit.Assert;

namespace Game.Tests
{
	/// <summary>
	/// The pet of the main scene: spawned by the scene's AnimalLoader from the pet prefab, then cared for
	/// through the entry points the care buttons call.
	/// </summary>
	public class PetTests : IDisposable
	{
		readonly List<GameObject> built = new List<GameObject>();
		AnimalController pet;

		public PetTests()
		{
			GameWorld.Boot();
			EngineHost.Exceptions.Clear();
			Info.AnimalLevel = 2;
			foreach (HappinessType t in Enum.GetValues(typeof(HappinessType)))
				Info.SetHappinessValue(t, 0.5f);
		}

		public void Dispose()
		{
			foreach (var go in built) UnityEngine.Object.Destroy(go);
			if (pet) UnityEngine.Object.Destroy(pet.gameObject);
			EngineHost.Frame();
		}

		static AnimalInfo Info => MainManager.Instance.AnimalInfo;

		internal static void Set(object target, string field, object value)
		{
			for (var t = target.GetType(); t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, value); return; }
			}
			throw new MissingFieldException(target.GetType().Name, field);
		}

		internal static object Call(object target, string method, params object[] args) =>
			target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);

		T Build<T>() where T : Component
		{
			var c = GameWorld.Build<T>();
			built.Add(c.gameObject);
			return c;
		}

		/// <summary>The main scene's AnimalLoader, holding the pet prefab, spawns the pet on its Start.</summary>
		AnimalController SpawnPet()
		{
			var loader = Build<AnimalLoader>();
			Set(loader, "m_animalPrototype", Resources.Load<AnimalController>("Animal/AnimalController"));
			BaseAnimalController loaded = null;
			loader.EventAnimalLoaded += a => loaded = a;
			EngineHost.Frame();
			EngineHost.Frame();
			pet = (AnimalController)loaded;
			foreach (var e in EngineHost.Exceptions) Console.WriteLine("EXC " + e);
			return pet;
		}

		[Fact]
		public void BehavioursStartFinishQueueAndAreDeniedOrForced()
		{
			var pet = SpawnPet();
			Assert.Same(pet, MainManager.Instance.PlayerAnimal);
			var log = new List<string>();
			pet.EventBehaviourStarted += b => log.Add("+" + b);
			pet.EventBehaviourEnded += b => log.Add("-" + b);

			Assert.True(pet.StartNewBehaviour(AnimalBehaviourType.HappinesToilet));
			Assert.True(pet.StartNewBehaviour(AnimalBehaviourType.Bark)); // queued behind the toilet
			Assert.Equal(AnimalBehaviourType.HappinesToilet, pet.CurrentBehaviour.BehaviourType);
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 5);
			Assert.Equal(new[] { "-Idle", "+HappinesToilet", "-HappinesToilet", "+Bark", "-Bark", "+Idle" }, log);
			Assert.Equal(0.75f, Info.GetHappinessValue(HappinessType.Toilet), 3);

			log.Clear();
			Info.SetHappinessValue(HappinessType.Toilet, 1f);
			Assert.False(pet.StartNewBehaviour(AnimalBehaviourType.HappinesToilet)); // not needed: refused
			Assert.Equal(AnimalBehaviourType.Denied, pet.CurrentBehaviour.BehaviourType);
			EngineHost.RunFrames(20);
			pet.ForceStartNewBehaviour(AnimalBehaviourType.ClothPosing);
			Assert.Equal(AnimalBehaviourType.ClothPosing, pet.CurrentBehaviour.BehaviourType);
			GameWorld.RunUntil(() => pet.CurrentBehaviour.BehaviourType == AnimalBehaviourType.Idle, 5);
			Assert.Equal(new[] { "-Idle", "+Denied", "-Denied", "+ClothPosing", "-ClothPosing", "+Idle" }, log);
			Assert.Empty(EngineHost.Exceptions);
		}
	}
}
