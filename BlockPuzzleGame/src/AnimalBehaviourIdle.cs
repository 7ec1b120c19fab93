using System;
using UnityEngine;

using Random = UnityEngine.Random;

/// <summary>
/// idle behaviour
/// </summary>
public class AnimalBehaviourIdle : AnimalBehaviourBase
{
    /// <summary>
    /// idle pose animator param name
    /// </summary>
    public const string IdlePoseParamName = "IdlePose";

    /// <summary>
    /// idle animator param name hash
    /// </summary>
    protected readonly int IdlePoseParamNameHash = Animator.StringToHash(IdlePoseParamName);

    /// <summary>
    /// is random skip in state
    /// </summary>
    private bool m_isSkipPose = true;

    /// <summary>
    /// current random var
    /// </summary>
    private float m_currentRandom;

    /// <summary>
    /// check is it
    /// </summary>
    /// <returns>result</returns>
    public bool IsTransiting
    {
        get
        {
            return IsThisNextBehaviour();
        }
    }

    /// <summary>
    /// call when animal behaviour is started
    /// </summary>
    protected override void StartBehaviourInner()
    {
        m_isSkipPose = true;
        m_isActive = true;

        m_animalController.UpdateAnimatorHappiness();
     
        m_processCoroutine = StartCoroutine(BehaviourProcess());
    }

    /// <summary>
    /// get playable audio clip
    /// </summary>
    /// <param name="animStateHash">animation
    /// state hash</param>
    /// <returns>audio clip</returns>
    protected override AudioClip GetCurrentAudioClip(int animStateHash)
    {
        float happyValue = Animator.GetFloat(m_animalController.HappyParamNameHash);
        // The idle pose value doubles as the clip index within the mood set.
        int animHash = (int)Animator.GetFloat(IdlePoseParamNameHash);

        AudioClip clip;
        // Mood bands: below 0.35 sad, below 0.75 joyful, otherwise excited; for example 0.5 plays
        // a joyful clip.
        if (happyValue < 0.35)
        {
            clip = m_animalController.Sounds.GetIdleSadByIndex(animHash);
        }
        else if(happyValue < 0.75f)
        {
            clip = m_animalController.Sounds.GetIdleJoyByIndex(animHash);
        }
        else
        {
            clip = m_animalController.Sounds.GetIdleExcitedByIndex(animHash);
        }

        return clip;
    }

    /// <summary>
    /// when animal behaviour is finished idle pose behaviour
    /// </summary>
    protected override void OnFinishBehaviourInner()
    {
    }

    /// <summary>
    /// when state animation is started
    /// </summary>
    /// <param name="oldNameHash">old state hashcode</param>
    /// <param name="newNameHash">new state
    /// hashcode</param>
    protected override void OnStartedCurrentAnimation(int oldNameHash, int newNameHash)
    {
        // The first animation after start keeps the current pose; only later loops pick a new one.
        if(!m_isSkipPose)
        {
            SetRandom();
        }

        m_isSkipPose = false;
        base.OnStartedCurrentAnimation(oldNameHash, newNameHash);
    }

    /// <summary>
    /// is t chance
    /// </summary>
    /// <param name="chance">chance</param>
    /// <returns>result</returns>
    private bool IsChance(int chance)
    {
        // Range is 0..100 inclusive, so a chance of 25 is true for 25 of 101 values.
        return Random.Range(0, 101) < chance;
    }

    /// <summary>
    /// set random idle pose
    /// </summary>
    private void SetRandom()
    {
        // Only rerolls while idle is the active behaviour so other behaviours keep their animator
        // parameter.
        if (m_animalController.CurrentBehaviour == this)
        {
            // Pose request changes
            if (m_currentRandom != 0f)
            {
                // pose request = idle
                if (IsChance(25))
                {
                    // calm idle
                    m_currentRandom = Random.Range(1, m_maxRandom + 1);
                }
                else
                {
                    // normal idle
                    m_currentRandom = 0f;
                }
            }
            else
            {
                // pose request = ambient
                if (IsChance(20))
                {
                    // ambient
                    m_currentRandom = 0f;
                }
                else
                {
                    // calm idle
                    m_currentRandom = Random.Range(1, m_maxRandom + 1);
                }
            }

            Animator.SetFloat(IdlePoseParamNameHash, m_currentRandom);
        }
    }
}
