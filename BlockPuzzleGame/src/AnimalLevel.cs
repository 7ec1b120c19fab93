/*
 * A serializable record that pairs a level's index with its experience amount.
 */
using UnityEngine;

using System;

[Serializable]
public class AnimalLevel {
    public int Index;
    public int LevelExp;

    public AnimalLevel(int index, int levelExp)
    {
        Index = index;
        LevelExp = levelExp;
    }
}
