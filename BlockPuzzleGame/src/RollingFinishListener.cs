/*
 * Republishes the start and finish of rolling as public events; OnRollingStarted and
 * OnRollingFinished each raise the matching event.
 */
using System;
using UnityEngine;

/// <summary>
/// Слушатель окончания прокрутки UISpinCycleLooping
/// </summary>
public class RollingFinishListener : MonoBehaviour
{
    public event Action EventRollingStarted;
    public event Action EventRollingFinished;

    private void OnRollingStarted()
    {
        EventRollingStarted.SafeInvoke();
    }

    private void OnRollingFinished()
    {
        EventRollingFinished.SafeInvoke();
    }
}
