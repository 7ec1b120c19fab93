using System;
using UnityEngine;

/// <summary>
/// Eating one human food from the food panel. The food model is built by a DogHumanFoodInstancer
/// spawned at the pet's root; at the end one piece of that food is used up for
/// BalanceManager.HumanFoodValue of feed.
/// </summary>
public class AnimalBehaviourFood : AnimalBehaviourBase
{
	[SerializeField]
	private DogHumanFoodInstancer m_foodInstancer;

	private FoodType m_foodType;

	private GameObject m_foodObject;

	public event Action<FoodType, float> EventFoodFinished;

	public void SetAnimalFood(FoodType type)
	{
		m_foodType = type;

		m_animalController.StartNewBehaviour(AnimalBehaviourType.Food);
	}

	protected override void StartBehaviourInner()
	{
		base.StartBehaviourInner();

		if (m_foodInstancer != null)
		{
			// Set before the instancer's Start, which loads the food model.
			DogHumanFoodInstancer food = Instantiate(m_foodInstancer, m_animalController.Root);
			food.CurrentFoodType = m_foodType;
			m_foodObject = food.gameObject;
		}
	}

	protected override void OnFinishBehaviourInner()
	{
		EventFoodFinished.SafeInvoke(m_foodType, BalanceManager.Instance.HumanFoodValue);

		base.OnFinishBehaviourInner();

		DestroyFood();
	}

	protected void OnDisable()
	{
		DestroyFood();
	}

	private void DestroyFood()
	{
		if (m_foodObject != null)
		{
			Destroy(m_foodObject);
		}

		m_foodObject = null;
	}
}
