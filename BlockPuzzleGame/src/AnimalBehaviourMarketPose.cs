using UnityEngine;

/// <summary>
/// market pose
/// </summary>
public class AnimalBehaviourMarketPose : AnimalBehaviourBase
{

    /// <summary>
    /// call when animal behaviour is started
    /// </summary>
    protected override void StartBehaviourInner()
    {
    }
}
