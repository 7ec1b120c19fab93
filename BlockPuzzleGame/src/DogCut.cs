/*
 * Models one cut on the dog as a state machine that moves through Wipe, Iodine, Patch and
 * Complete. CutStates needs at least three sprites, one for each treatment stage. Tools call
 * Activate repeatedly after checking Status, and the current Status decides what each call does.
 * OnAction reports the cut id when iodine goes on, and OnComplete fires after the patch.
 */
using System;
using System.Collections;
using UnityEngine;

public class DogCut : MonoBehaviour
{
    public int CutId;

    public Action<DogCut> OnComplete;
    public Action<int> OnAction;
    public SpriteRenderer[] CutStates;
    public DogCutStatus Status { get; private set; }

    /// <summary>
    /// Each wipe lowers the wipe sprite's alpha by a tenth, e.g. after 3 of the 10 wipes the alpha
    /// is 0.7.
    /// </summary>
    private int WipeActions;

    public void Initialize()
    {
        Status = DogCutStatus.Wipe;
        SetActiveCutStatus();

        WipeActions = 10;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows only the sprite for the current Status; Complete matches no case, so the sprites stay
    /// as they are.
    /// </summary>
    private void SetActiveCutStatus()
    {
        switch (Status)
        {
            case DogCutStatus.Wipe:
                CutStates[0].gameObject.SetActive(true);
                CutStates[1].gameObject.SetActive(false);
                CutStates[2].gameObject.SetActive(false);
                break;
            case DogCutStatus.Iodine:
                CutStates[0].gameObject.SetActive(false);
                CutStates[1].gameObject.SetActive(true);
                CutStates[2].gameObject.SetActive(false);
                break;
            case DogCutStatus.Patch:
                CutStates[0].gameObject.SetActive(false);
                CutStates[1].gameObject.SetActive(false);
                CutStates[2].gameObject.SetActive(true);
                break;
        }
    }

    public void Activate()
    {
        switch (Status)
        {
            case DogCutStatus.Wipe:
                WipeActions--;
                var wipeColor = CutStates[0].color;
                CutStates[0].color = new Color(wipeColor.r, wipeColor.g, wipeColor.b, WipeActions / 10.0f);
                if (WipeActions <= 0)
                {
                    Status = DogCutStatus.Iodine;
                    // Only the wipe sprite is hidden here; the iodine sprite appears on the next
                    // Activate, when SetActiveCutStatus runs with Iodine.
                    CutStates[0].gameObject.SetActive(false);
                }
                break;
            case DogCutStatus.Iodine:
                // The iodine sprite is shown before its fade-in starts. Status then moves straight
                // to Patch, so the next call is treated as the patch step.
                SetActiveCutStatus();
                OnAction.SafeInvoke(CutId);
                StartCoroutine(AnimateIodine());
                Status = DogCutStatus.Patch;
                break;
            case DogCutStatus.Patch:
                // Shows the patch sprite while Status is still Patch, then marks the cut complete.
                SetActiveCutStatus();
                SetComplete();
                break;
        }
    }

    private IEnumerator AnimateIodine()
    {
        // Raises the iodine sprite's alpha by 0.1 every 0.1 seconds, so it reaches full in about a
        // second.
        var iodine = 0f;
        while (iodine < 1.0f)
        {
            iodine += 0.1f;
            CutStates[1].color = new Color(CutStates[1].color.r, CutStates[1].color.g, CutStates[1].color.b, iodine);
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void SetComplete()
    {
        Status = DogCutStatus.Complete;
        OnComplete.SafeInvoke(this);
    }
}
