/*
 * Thin static wrapper that sends a message to Unity's console log.
 */
using UnityEngine;

public class DebugLog
{
    public static void Print(string log)
    {
        Debug.Log(log);
    }
}
