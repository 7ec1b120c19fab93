/*
 * Tracks one claw through three stages. It starts as LongClaw, becomes NeedBuffing once nippers
 * take its long part, and reaches Complete when it shows Glare and raises OnComplete. In the
 * NeedBuffing stage, each Activate lightens the shot material. Initialize must run first: it sets
 * the stage, zeroes the buff count and records how far the red channel is from 1.
 */
using UnityEngine;
using System;

public class ClawObject : MonoBehaviour
{
    public Action<ClawObject> OnComplete;
    public ClawType ClawType;

    [SerializeField]
    private GameObject Glare;

    [SerializeField]
    private GameObject ClawLong;

    [SerializeField]
    private MeshRenderer ClawShot;

    private float startColor;

    private const float CountOfBuff = 10;

    private float BuffCount = CountOfBuff;

    public void Initialize()
    {
        ClawType = ClawType.LongClaw;
        BuffCount = 0;
        // The distance from the current red value to full, e.g. red 0.4 gives 0.6.
        startColor = 1 - ClawShot.material.color.r;
    }

    public void Activate(GameObject action = null)
    {
        // The first stage needs the acting object; a call with no object leaves a long claw
        // unchanged.
        if (ClawType == ClawType.LongClaw && action)
        {
            ClawType = ClawType.NeedBuffing;
            var nipperInstrument = action.GetComponent<NippersInstrument>();
            if (nipperInstrument)
                nipperInstrument.AddClaw(ClawLong.transform);
        }
        else if (ClawType == ClawType.NeedBuffing)
        {
            BuffCount++;
            // Each buff adds a tenth of that distance to all three channels, so ten buffs take red
            // 0.4 through 0.46, 0.52 … up to 1.0.
            var curr = ClawShot.material.color.r + (startColor / CountOfBuff);
            ClawShot.material.color = new Color(curr, curr, curr, 1f);

            // On the tenth buff the claw finishes; later calls match no stage and do nothing.
            if (BuffCount >= CountOfBuff)
            {
                ClawType = ClawType.Complete;
                if (Glare)
                    Glare.SetActive(true);
                OnComplete.SafeInvoke(this);
            }
        }
    }
}
