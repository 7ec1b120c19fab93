using UnityEngine;

/// <summary>
/// seflie shoot behaviour
/// </summary>
public class AnimalBehaviourSelfiePose : AnimalBehaviourBase
{

    /// <summary>
    /// call when animal behaviour is started
    /// </summary>
    protected override void StartBehaviourInner()
    {
    }

    /// <summary>
    /// get playable audio clip
    /// </summary>
    /// <param name="animStateHash">animation
    /// state hash</param>
    /// <returns>audio clip</returns>
    protected override AudioClip GetCurrentAudioClip(int animStateHash)
    {
        // Selfie pose always plays the same clip regardless of animation state.
        return m_animalController.Sounds.Selfie;
    }
}
