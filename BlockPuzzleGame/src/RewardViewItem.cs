/*
 * Drives one reward slot: it shows the count text and plays the slot's appear animation after a
 * delay.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardViewItem : MonoBehaviour
{
    [SerializeField]
    private GameObject m_RewardView;

    [SerializeField]
    private Text m_RewardCount;

    private Animator anmimator;

    private void Awake()
    {
        anmimator = gameObject.GetComponent<Animator>();
    }

    public void StartAnimator(float time = 2.0f)
    {
        // Invoke looks up the method by name, so renaming PlayAnimation would stop the delayed
        // start without a compile error.
        Invoke("PlayAnimation", time);
    }

    private void PlayAnimation()
    {
        anmimator.SetBool("Start", true);
        anmimator.Play("RewardPopupItem");
    }

    public void SetReward(int count, string prefix = "")
    {
        // Counts of 0 or 1 hide the count view. A count of 3 with prefix "+" shows "+3".
        if (count <= 1)
        {
            m_RewardView.SetActive(false);
        }
        else
        {
            m_RewardView.SetActive(true);
            m_RewardCount.text = prefix + count.ToString();
        }
    }
}
