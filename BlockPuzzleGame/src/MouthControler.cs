/*
 * One half of the mouth being brushed. Start shows the yellow tooth overlay fully and hides every
 * Clares object. Initialize enables brushing with 50 strokes to go, and each Activate fades the
 * overlay by one stroke. The last stroke hides the overlay and shows the Clares objects one by one
 * before raising OnComplete.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class MouthControler : MonoBehaviour
{
	public Action<MouthControler> OnComplete;

	[SerializeField]
	private SpriteRenderer YellowTooth;

	[SerializeField]
	private GameObject[] Clares;

	public bool isActivate {get; private set;}

	private float curCount;

	/// <summary>
	/// The number of strokes needed to clean this half.
	/// </summary>
	private float ActionCount = 50f;

	void Start(){
		YellowTooth.color = new Color (YellowTooth.color.r, YellowTooth.color.g, YellowTooth.color.b, 1);
	    foreach (var clare in Clares)
	    {
	        clare.SetActive(false);
	    }
	}

	public void Initialize(){
		isActivate = true;
		curCount = ActionCount;
	}

	public void Activate()
	{
		// Strokes do nothing before Initialize, which DentistGameController calls once every
		// microbe is gone.
		if (!isActivate)
			return;
		
		curCount--;
		SetProgress ();
		// Once the count reaches zero, later strokes are ignored and ShowClaw runs only once.
		if (curCount <= 0) {
			isActivate = false;
			YellowTooth.color = new Color (YellowTooth.color.r, YellowTooth.color.g, YellowTooth.color.b, 0);
			StartCoroutine (ShowClaw ());
		}
	}

    private IEnumerator ShowClaw()
    {
        foreach (var clare in Clares)
        {
            clare.SetActive(true);
			// A random pause of 0.5 to 1.3 seconds follows each object, so OnComplete comes only
			// after the last pause.
			yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f, 1.3f));
        }

        OnComplete.SafeInvoke(this);
    }


    private void SetProgress()
	{
		// Alpha is the share of strokes left, e.g. 20 of 50 left gives 0.4.
		var process = curCount/ ActionCount;
		YellowTooth.color = new Color (YellowTooth.color.r, YellowTooth.color.g, YellowTooth.color.b, process);
	}

}
