/*
 * Fills fixed reward slots by reward type after hiding all of them. When the coin slot is unused,
 * the panel moves to PosWithoutMoney. EnableRewardInfo then starts each visible slot's animation
 * with a staggered delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RewardViewPanel : MonoBehaviour
{
    [Serializable]
    public class RewardImage
    {
        public RewardType RewardType;
        public Sprite Icon;
    }

    [SerializeField]
    private GameObject InfoText;
    [SerializeField]
    private RewardViewItem[] rewardItems;
    public float PosWithoutMoney = -728;

    public void ShowRewardInfo(Reward[] rewards)
    {
        InfoText.SetActive(false);
        // Every slot is hidden and set to zero scale first, so only slots matched by a reward are
        // shown.
        for (int i = 0; i < rewardItems.Length; i++)
        {
            rewardItems[i].gameObject.SetActive(false);
            rewardItems[i].transform.localScale = Vector3.zero;
        }

        for (int i = 0; i < rewards.Length; i++)
        {
            InitRewardImages(rewards[i]);
        }
        // Slot 0 holds coins. When no coin reward turned it on, the panel's y is set to
        // PosWithoutMoney, which defaults to -728.
        if (!rewardItems[0].gameObject.activeSelf)
        {
            transform.localPosition = new Vector3(transform.localPosition.x, PosWithoutMoney, transform.localPosition.z);
        }
    }

    public void EnableRewardInfo()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }
        InfoText.SetActive(true);
        // The delay grows by 0.2 seconds per visible slot, so three active slots start at 0.1, 0.3
        // and 0.5 seconds.
        float time = 0.1f;
        for (int i = 0; i < rewardItems.Length; i++)
        {
            if (rewardItems[i].gameObject.activeSelf)
            {        
                rewardItems[i].StartAnimator(time);
                time += 0.2f;
            }
        }
    }

    /// <summary>
    /// Slot 0 is coin (with a "+" prefix), 1 is bones, 2 is potion, 3 is human eats and 4 is cloth;
    /// other types are ignored. At least five items are needed, and a repeated type reuses its slot
    /// with the last count.
    /// </summary>
    private void InitRewardImages(Reward reward)
    {
        switch (reward.RewardType)
        {
            case RewardType.Bones:
                rewardItems[1].gameObject.SetActive(true);
                rewardItems[1].SetReward(reward.Count);
                break;
            case RewardType.Coin:
                rewardItems[0].gameObject.SetActive(true);
                rewardItems[0].SetReward(reward.Count,"+");
                break;
            case RewardType.Cloth:
                rewardItems[4].gameObject.SetActive(true);
                rewardItems[4].SetReward(reward.Count);
                break;
            case RewardType.HumanEats:
                rewardItems[3].gameObject.SetActive(true);
                rewardItems[3].SetReward(reward.Count);
                break; 
            case RewardType.Potion:
                rewardItems[2].gameObject.SetActive(true);
                rewardItems[2].SetReward(reward.Count);
                break;
        }
    }
}
