/*
 * Runs the claw minigame. Start starts the music, initializes every claw and subscribes to it.
 * Each completed claw is removed from Claws, and when the list is empty DoneHealing runs 2.5
 * seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class HealingClawsController : MonoBehaviour
{
	[SerializeField]
	private SoundObject m_Sound;

	[SerializeField]
    private List<ClawObject> Claws;

    [SerializeField]
    private Animator PawAnuimator;

    void Start ()
    {
		m_Sound.PlayMusic (1);
		foreach(var claw in Claws)
        {
            claw.Initialize();
            claw.OnComplete += OnCompleteClaw;
        }
	}

    private void OnCompleteClaw(ClawObject clawObject)
    {
        clawObject.OnComplete += OnCompleteClaw;
        // The serialized list also serves as the set of unfinished claws.
        Claws.Remove(clawObject);

        if(Claws.Count == 0)
        {
            // Invoke finds the method by its name, so DoneHealing must keep that name.
            Invoke("DoneHealing", 2.5f);
        }
    }

    private void DoneHealing()
    {
		m_Sound.StopMusic();
		var result = Resources.Load("MiniGames/HealingPaw/Congratulations");
        Instantiate(result);
    }

	void OnDestroy()
	{
		m_Sound.StopMusic ();
	}
}
