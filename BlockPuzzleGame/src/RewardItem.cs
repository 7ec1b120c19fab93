using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour
{
    [SerializeField]
    Image m_rewardIcon;

    public System.Action<RewardItem> OnAnimationEnded;

    [SerializeField]
    float m_speed = 100f;
    RectTransform Target;
    bool IsLeft;

    public void ShowReward(Reward reward, RectTransform target, bool isLeft)
    {
        Target = target;
        // Animator parameter "left" is 1 for the left side and 2 otherwise.
        GetComponent<Animator>().SetInteger("left", isLeft ? 1 : 2);
        m_rewardIcon.sprite = reward.Icon;
    }

    IEnumerator Movement(RectTransform moveObject, float speed)
    {
        // MoveTowards never overshoots, so the loop ends once within 0.05 units; Target is reread
        // each frame, so a moving target is followed.
        while (Vector3.Distance(moveObject.localPosition, Target.localPosition) > 0.05f)
        {
            moveObject.localPosition = Vector3.MoveTowards(moveObject.localPosition, Target.localPosition, speed * Time.deltaTime);
            yield return null;
        }

        OnAnimationEnded.SafeInvoke(this);
        // Destroyed 0.2 s after the callback, so listeners still receive a live object.
        Destroy(moveObject.gameObject, 0.2f);
    }

    /// <summary>
    /// ShowReward must run first, since Movement reads Target.
    /// </summary>
    public void OnExtract()
    {
        StartCoroutine(Movement(gameObject.GetComponent<RectTransform>(), m_speed));
    }
}
