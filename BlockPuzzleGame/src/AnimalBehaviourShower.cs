using UnityEngine;

/// <summary>
/// shower beh
/// </summary>
public class AnimalBehaviourShower : AnimalBehaviourBase
{

    /// <summary>
    /// call when animal behaviour is started
    /// </summary>
    protected override void StartBehaviourInner()
    {
    }
}
