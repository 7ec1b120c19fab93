/*
 * Runs the flea minigame. Awake claims the static Instance only if none is set and starts the
 * music. Start spawns a random number of fleas at distinct positions, and each flea's own Start
 * adds one to fleasOnDog. FleasOnDog(true) subtracts one, and a count of zero or less loads the
 * congratulations prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class FleasGameControll : MonoBehaviour
{

	public static FleasGameControll Instance;

	[SerializeField]
	private SoundObject m_Sound;

	[SerializeField]
	private GameObject m_Dog;

	private Animator m_AnimatorDog;

	private int idFleas;
	private int idFleasPos;

	private int fleasOnDog;

	[SerializeField]
	private List<Transform> m_FleasPos = new List<Transform> ();
	[SerializeField]
	private List<Fleas> m_Fleas = new List<Fleas> ();

	private void Awake(){
		if (Instance == null) {
			Instance = this;
		}
		m_Sound.PlayMusic (0);
	}

	void Start () {
		m_AnimatorDog = m_Dog.GetComponent<Animator> ();
		// The dog's child count is the exclusive upper bound, e.g. 6 children give 3 to 5 fleas;
		// m_FleasPos must hold at least that many points.
		int count = UnityEngine.Random.Range (3, m_Dog.transform.childCount);
		for (int type = count; type > 0; type--) {
			idFleas = UnityEngine.Random.Range (0, m_Fleas.Count);
			idFleasPos = UnityEngine.Random.Range (0, m_FleasPos.Count);

			var instFleas = Instantiate (m_Fleas [idFleas].gameObject, m_FleasPos [idFleasPos].position, m_FleasPos [idFleasPos].rotation);

			instFleas.gameObject.transform.parent = m_FleasPos [idFleasPos];
			// The new flea's Start has not run yet, so this reads the state serialized in the
			// prefab.
			if (instFleas.GetComponent<Fleas> ().GetFleasType == Fleas.FleasType.activate) {
				m_FleasPos [idFleasPos].GetChild (0).gameObject.SetActive (true);
			}

			// Removing the used position means no two fleas share a spot.
			m_FleasPos.RemoveAt (idFleasPos);
		}
	}

	public void AnimGet () {
		m_AnimatorDog.Play ("UpSplinter");
	}

	/// <summary>
	/// With false the count rises to at least 1 unless it was negative, so only removals normally
	/// end the game.
	/// </summary>
	public void FleasOnDog(bool isGet = false) {
		if (isGet) {
			fleasOnDog --;
		} else {
			fleasOnDog ++;
		}

		if (fleasOnDog <= 0) {
			DoneHealing ();
		}
	}

	public void DoneHealing()
	{
		m_Sound.StopMusic ();
		var result = Resources.Load("MiniGames/HealingPaw/Congratulations");
		Instantiate(result);
	}

	public GameObject Paw {
		get {
			return m_Dog;
		}
	}

	/// <summary>
	/// The number of fleas still on the dog.
	/// </summary>
	public int WoundsInPow {
		get {
			return fleasOnDog;
		}
	}

	void OnDestroy()
	{
		m_Sound.StopMusic ();
		Instance = null;
	}
}
