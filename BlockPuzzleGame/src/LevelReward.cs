using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LevelReward
{
    public int LevelId;
    public List<Reward> Rewards;
    public AnimalSex RewardFor = AnimalSex.Unisex;

    /// <summary>
    /// Leaves Rewards null; RewardFor keeps its Unisex default.
    /// </summary>
    public LevelReward()
    {
    }

    /// <summary>
    /// The rewards list is stored as passed, not copied.
    /// </summary>
    public LevelReward(int level, List<Reward> rewards, AnimalSex animalSex = AnimalSex.Unisex)
    {
        RewardFor = animalSex;
        LevelId = level;
        Rewards = rewards;
    }
}
