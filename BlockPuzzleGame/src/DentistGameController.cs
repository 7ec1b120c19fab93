/*
 * Runs the tooth-cleaning minigame in two phases. Start spawns a random set of microbes at
 * distinct spawn points and drops each one from the microbs list as it finishes. When that list is
 * empty, both mouth halves are initialized so brushing can begin. Each half reports once, and
 * after the second report the congratulations prefab is loaded and the music stops.
 */
using System.Collections.Generic;
using UnityEngine;


public class DentistGameController : MonoBehaviour {

	[SerializeField]
	private SoundObject m_Sound;

	[SerializeField]
	private MouthControler m_MouthUp;

	[SerializeField]
	private MouthControler m_MouthDown;

	private int CompleteMouth;

    [SerializeField]
    private List<Transform> m_microbPos = new List<Transform>();

	[SerializeField]
	private List<DogMicrob> m_microbInst = new List<DogMicrob>();

    private List<DogMicrob> microbs = new List<DogMicrob>();

    /// <summary>
    /// Assigned in Start and cleared in OnDestroy; DogMicrob calls through it to play the removal
    /// sound.
    /// </summary>
    public static DentistGameController instance;

	private void Awake(){
		m_Sound.PlayMusic (0);
	}

	void Start () {
        m_MouthUp.OnComplete += OnGameCompleteUp;
        m_MouthDown.OnComplete += OnGameCompleteDown;
        instance = this;
        // The integer Range excludes its upper bound, so 8 spawn points give 5 to 7 microbes.
        var count = UnityEngine.Random.Range(5, m_microbPos.Count);
        for (var i = count; i > 0; i--)
        {
            // Prefabs may repeat, while positions are drawn only from the points still unused.
            var id = UnityEngine.Random.Range(0, m_microbInst.Count);
            var pos = UnityEngine.Random.Range(0, m_microbPos.Count);

            var instMicrob = Instantiate(m_microbInst[id].gameObject, m_microbPos[pos].position, m_microbPos[pos].rotation);

            instMicrob.gameObject.transform.parent = m_microbPos[pos];
            // The scale is reset after parenting, so each microbe shows at unit scale under its
            // spot.
            instMicrob.gameObject.transform.localScale = new Vector3(1f, 1f, 1f);

            var dogMicrob = instMicrob.gameObject.GetComponent<DogMicrob>();
            dogMicrob.OnComplete += OnCutComplete;
            dogMicrob.gameObject.SetActive(true);
			microbs.Add(dogMicrob);

            // Removing the used point keeps each microbe on its own spot and shrinks the pool for
            // the next draw.
            m_microbPos.RemoveAt(pos);
        }
    }

	private void OnGameCompleteDown(MouthControler obj)
	{
		obj.OnComplete -= OnGameCompleteDown;
		CompleteMouth ++;
		if (CompleteMouth >= 2)
		{
			DoneHealing();
		}

	}

	private void OnGameCompleteUp(MouthControler obj)
	{
		obj.OnComplete -= OnGameCompleteUp;
		CompleteMouth ++;
		if (CompleteMouth >= 2)
		{
			// If the upper half finishes second, the ending waits 2.5 seconds; if the lower half
			// finishes second, DoneHealing runs at once.
			Invoke("DoneHealing", 2.5f);
		}
	}

    public void PlaySound()
    {
        if (m_Sound)
            m_Sound.PlaySound(1);
    }

    private void OnCutComplete(DogMicrob obj)
    {
        obj.OnComplete -= OnCutComplete;

        microbs.Remove(obj);
        // Brushing is only enabled once every spawned microbe has been cleared.
        if (microbs.Count == 0)
        {
            m_MouthUp.Initialize();
            m_MouthDown.Initialize();
        }
    }

	public void DoneHealing()
	{
		m_Sound.StopMusic();
		var result = Resources.Load("MiniGames/HealingPaw/Congratulations");
		Instantiate(result);
	}

	void OnDestroy()
	{
	    instance = null;
		m_Sound.StopMusic ();
	}
}
