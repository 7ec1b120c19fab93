/*
 * Exposes OnStartShowItems as a callback target; its body does nothing.
 */
using UnityEngine;


public class DailyRewardListener : MonoBehaviour
{
    public void OnStartShowItems()
    {
    }
}
