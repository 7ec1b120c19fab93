using UnityEngine;
using UnityEngine.UI;

public class RewardInfo : MonoBehaviour
{
    [SerializeField]
    RewardInfoItem[] m_RewardItems;

    /// <summary>
    /// Rewards beyond the slot count are dropped, and slots with no reward stay hidden.
    /// </summary>
    public void ShowRewardInfo(Reward[] rewards)
    {
        int itemCount = Mathf.Min(m_RewardItems.Length, rewards.Length);
        // Hide every slot first so slots filled by a longer earlier list do not stay visible.
        for (int i = 0; i < m_RewardItems.Length; i++)
        {
            m_RewardItems[i].Root.gameObject.SetActive(false);
        }

        for (int j = 0; j < itemCount; j++)
        {
            m_RewardItems[j].Root.gameObject.SetActive(true);
            m_RewardItems[j].RewardIco.sprite = rewards[j].Icon;
            m_RewardItems[j].RewardCount.text = rewards[j].Count.ToString();
            // The count badge shows only for counts of 2 or more.
            m_RewardItems[j].RewardCountBackground.SetActive(rewards[j].Count > 1);
        }
    }
}

[System.Serializable]
public class RewardInfoItem
{
    public GameObject Root;
    public Image RewardIco;
    public Text RewardCount;
    public GameObject RewardCountBackground;
}
