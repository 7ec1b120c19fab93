/*
 * Runs the paw-wound minigame. Awake sets a static Instance only if none exists and starts the
 * music, and Start places a random number of wounds at distinct points. A counter changes through
 * WoundsInPaw, and reaching zero loads the congratulations prefab and stops the music. AnimGet
 * plays a sound and the paw's UpSplinter animation.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;


public class GameControll : MonoBehaviour {

    public static GameControll Instance;

	[SerializeField]
	private GameObject m_Paw;

	[SerializeField]
	private SoundObject m_Sound;

    private Animator m_AnimatorPaw;

    private int idWound;
    private int idWoundPos;

    private int woundsInPaw;

    [SerializeField]
    private List<Transform> m_WoundsPos = new List<Transform>();
    [SerializeField]
    private List<Wound> m_Wounds = new List<Wound>();

    private void Awake()
    {
        // A second controller keeps the first one as Instance but still plays its own music.
        if (Instance == null)
        {
            Instance = this;
        }
        m_Sound.PlayMusic(1);
    }

    void Start () {
        m_AnimatorPaw = m_Paw.GetComponent<Animator>();
        // The paw's child count is the exclusive upper bound, e.g. 7 children give 3 to 6 wounds;
        // m_WoundsPos must hold at least that many points.
        var count = UnityEngine.Random.Range(3, m_Paw.transform.childCount);
        for (var i = count; i > 0; i--)
        {
            idWound = UnityEngine.Random.Range(0, m_Wounds.Count);
            idWoundPos = UnityEngine.Random.Range(0, m_WoundsPos.Count);

            var instWound = Instantiate(m_Wounds[idWound].gameObject, m_WoundsPos[idWoundPos].position, m_WoundsPos[idWoundPos].rotation);

            instWound.gameObject.transform.parent = m_WoundsPos[idWoundPos];
            // Only splinter wounds turn on their spot's first child.
            if (instWound.GetComponent<Wound>().IsWound == Wound.Wounds.splinter)
            {
                m_WoundsPos[idWoundPos].GetChild(0).gameObject.SetActive(true);
            }

            // Removing the used point means each wound gets its own spot.
            m_WoundsPos.RemoveAt(idWoundPos);
        }
    }

    public void AnimGet()
    {
		m_Sound.PlaySound (0);
        m_AnimatorPaw.Play("UpSplinter");
    }

    /// <summary>
    /// False adds a wound and true removes one; the game ends when a call leaves the count at zero
    /// or below.
    /// </summary>
    public void WoundsInPaw(bool isGet = false)
    {
        if (isGet)
        {
            woundsInPaw--;
        }
        else
        {
            woundsInPaw++;
        }
        
        if(woundsInPaw <= 0)
        {
			DoneHealing();
        }
    }

	public void DoneHealing()
	{
		m_Sound.StopMusic();
		var result = Resources.Load("MiniGames/HealingPaw/Congratulations");
        Instantiate(result);
    }

    public GameObject Paw {
        get {
            return m_Paw;
        }
    }

    public int WoundsInPow {
        get {
            return woundsInPaw;
        }
    }

	void OnDestroy()
	{
		m_Sound.StopMusic();
        // Clearing the static reference stops callers from reaching a destroyed controller.
        Instance = null;
	}
}
