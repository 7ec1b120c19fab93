/*
 * Tracks the dog's soap, rinse and towel state for the shower game, gated by
 * ShowerGameController.currentStep: 1 is soap, 2 is shower, 3 is towel. Soap calls show bubbles
 * and return a total that grows by 0.2. Towel calls return their own total in 0.2 steps. Clearing
 * fades all the bubbles out one at a time.
 */
using UnityEngine;
using System.Collections;

public class ShowerDog : MonoBehaviour {

	
    [SerializeField] private AlphaAnimator[] bubles;

	private float makeSoap = 0;
    private float makeTowel = 0;

    private int bubbleIndex = 0;

	// Use this for initialization
	void Start () {
        for (int i = 0; i < bubles.Length; i++)
        {
            // Every bubble starts with a fade-out, so each one is hidden after about a second.
            bubles[i].AnimateView(false);
        }
        makeTowel = 0;
        makeSoap = 0;
        bubbleIndex = 0;
    }

	public float ToMakeSoap ()
    {
        if (ShowerGameController.currentStep != 1)
        {
            return 0;
        }

        // Each soap call shows the bubbles at bubbleIndex and bubbleIndex + 1, then moves ahead by
        // 4. With 10 bubbles, the calls show 0-1, then 4-5, then 8-9.
        if (bubbleIndex + 1 < bubles.Length)
        {
            bubles[bubbleIndex + 1].AnimateView(true);
            bubles[bubbleIndex].AnimateView(true);
        }

        bubbleIndex += 4;
        // Returns the new total, which reaches about 1 after five calls. That is the threshold the
        // soap tool uses for completion.
        return makeSoap += 0.2f;
    }

    public float ToMakeTowel()
    {
        if (ShowerGameController.currentStep != 3)
        {
            return 0;
        }
        return makeTowel += 0.2f;
    }

    public void ClearDog()
    {
        if (ShowerGameController.currentStep != 2)
        {
            return;
        }
        StartCoroutine(ShowerClear(0.2f));
    }

    IEnumerator ShowerClear(float timeStep)
    {
        // Hides the bubbles from the last one backward, 0.2 seconds apart.
        for (int i = bubles.Length - 1; i >= 0; i--)
        {
            bubles[i].AnimateView(false);
            yield return new WaitForSeconds(timeStep);
        }
    }
}
