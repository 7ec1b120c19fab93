using UnityEngine;

/// <summary>
/// refusing behaviour
/// </summary>
public class AnimalBehaviourReject : AnimalBehaviourBase
{

    /// <summary>
    /// initland
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        m_behaviourName = AnimalBehaviourType.Denied;
        // Behaviour index used by the base for this refusal animation.
        m_behaviourIndex = 9;
    }

    /// <summary>
    /// get playable audio clip
    /// </summary>
    /// <param name="animStateHash">animation
    /// state hash</param>
    /// <returns>audio clip</returns>
    protected override AudioClip GetCurrentAudioClip(int animStateHash)
    {
        return m_animalController.Sounds.RefusingBase;
    }
}
