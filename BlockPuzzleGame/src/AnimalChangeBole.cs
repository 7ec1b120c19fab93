/*
 * Shows one of two bowl objects depending on the feed need. NormalBole is destroyed when the
 * animal's HappinesFeed behaviour reports happy, and DeniedBole otherwise.
 */
using UnityEngine;
using WelmeTix;

public class AnimalChangeBole : MonoBehaviour {

	[SerializeField]
	private GameObject NormalBole;
	[SerializeField]
	private GameObject DeniedBole;


	// Use this for initialization
	private void Start ()
	{
		AnimalBehaviourHappines[] components = MainManager.Instance.PlayerAnimal.gameObject.GetComponents<AnimalBehaviourHappines>();
		AnimalBehaviourHappines feedHapinessInfo = null;

		foreach (var item in components)
		{
			// If several components match, the last one found is used.
			if (item.BehaviourType == AnimalBehaviourType.HappinesFeed)
				feedHapinessInfo = item;
		}

		// With no feed behaviour on the animal, both objects stay.
		if (feedHapinessInfo)
		{
			if (feedHapinessInfo.IsHappy())
				Destroy(NormalBole);
			else Destroy(DeniedBole);
		}
	}
}
