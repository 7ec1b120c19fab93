/*
 * Runs the cut-treatment minigame. Start initializes each DogCut and subscribes to it, and iodine
 * events play a sound and a dog animation for that cut. Each finished cut is unsubscribed and
 * removed from the list. When the list is empty, the congratulations prefab appears and the music
 * stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DogCutGameController : MonoBehaviour
{
	[SerializeField]
	private SoundObject m_Sound;

    [SerializeField]
    private List<DogCut> m_dogCuts = new List<DogCut>();

    [SerializeField]
	private Animator DogAnimator;

	/// <summary>
	/// Starts at 0, so a cut with CutId 0 gets no sound or animation on its first iodine step.
	/// </summary>
	private int lastAction;

    private void Awake()
    {
		m_Sound.PlayMusic (0);
    }

    void Start()
    {
        foreach (var item in m_dogCuts)
        {
            item.Initialize();
            item.OnComplete += OnCutComplete;
			item.OnAction += OnAction;
        }
    }

    private void OnAction(int obj)
    {
		// Repeats from the same cut are ignored, e.g. two iodine events from cut 2 in a row play
		// "Cut2" only once.
		if (lastAction == obj)
			return;
		
		m_Sound.PlaySound (1);
		lastAction = obj;
		// The state name is built from the id, e.g. CutId 3 plays "Cut3"; one second later the
		// animator's CutIndex is set back to 0.
		DogAnimator.Play("Cut" + obj);
		StartCoroutine (SetDefault ());
    }

    private IEnumerator SetDefault()
    {
        yield return new WaitForSeconds(1);
        DogAnimator.SetInteger("CutIndex", 0);
    }

    private void DoneHealing()
    {
		m_Sound.StopMusic();
		var result = Resources.Load("MiniGames/HealingPaw/Congratulations");
        Instantiate(result);
    }


    private void OnCutComplete(DogCut obj)
    {
        obj.OnComplete -= OnCutComplete;
		obj.OnAction -= OnAction;

        // The serialized list also serves as the set of unfinished cuts.
        m_dogCuts.Remove(obj);
        if (m_dogCuts.Count == 0)
        {
            DoneHealing();
        }
    }

	void OnDestroy()
	{
		m_Sound.StopMusic ();
	}
}
