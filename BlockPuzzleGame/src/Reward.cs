using UnityEngine;

[System.Serializable]
public class Reward
{
    public RewardType RewardType { get; private set; }
    public int Count { get; private set; }
    public int Index { get; private set; }
    public Sprite Icon { get; set; }

    /// <summary>
    /// A single reward with count 1 and index 0.
    /// </summary>
    public Reward(RewardType rewardType)
    {
        RewardType = rewardType;
        Count = 1;
        Index = 0;
    }

    public Reward(RewardType rewardType, int count)
    {
        RewardType = rewardType;
        Count = count;
        Index = 0;
    }

    /// <summary>
    /// Index comes before count here, so swapped arguments still compile.
    /// </summary>
    public Reward(RewardType rewardType, int index, int count)
    {
        RewardType = rewardType;
        Index = index;
        Count = count;
    }
}
