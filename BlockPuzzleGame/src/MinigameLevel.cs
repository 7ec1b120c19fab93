/*
 * Serializable settings for one minigame level: progress target and speed.
 */
using System;

[Serializable]
public class MinigameLevel
{
    public int Count = 30;
    public float Speed = 0.15f;
}
