/*
 * A ScriptableObject asset, made from the Configs menu, holding the animal's audio clips. One-off
 * actions have a single clip exposed through a read-only property. Animations with several
 * variants store arrays of entries looked up by animation index, and some also by Animator state.
 * Each lookup returns the clip of the first matching entry, or null when none matches, so callers
 * must handle a missing sound. AnimationSound and AnimationStateSound are the serializable entry
 * types edited in the inspector.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "AnimalCollection", menuName = "Configs/Sound Animal Collection")]
public class AnimalSoundCollection : ScriptableObject
{
    [SerializeField]
    private AudioClip m_commandBark;
    [SerializeField]
    private AudioClip m_commandGiveHand;
    [SerializeField]
    private AudioClip m_commandLay;
    [SerializeField]
    private AudioClip m_commandRoll;
    [SerializeField]
    private AudioClip m_commandSit;
    [SerializeField]
    private AudioClip m_danceFull;
    /// <summary>
    /// Variant arrays start empty rather than null, so the FirstOrDefault scans in the lookups have
    /// a sequence to walk.
    /// </summary>
    [SerializeField]
    private AnimationSound[] m_feed = new AnimationSound[0];
    [SerializeField]
    private AnimationSound[] m_idleExcited = new AnimationSound[0];
    [SerializeField]
    private AnimationSound[] m_idleJoy = new AnimationSound[0];
    [SerializeField]
    private AnimationSound[] m_idleSad = new AnimationSound[0];
    [SerializeField]
    private AudioClip m_levelUp;
    [SerializeField]
    private AudioClip m_lick;
    [SerializeField]
    private AudioClip m_newCloth;
    [SerializeField]
    private AudioClip m_pee;
    [SerializeField]
    private AnimationSound[] m_play = new AnimationSound[0];
    [SerializeField]
    private AudioClip m_refusingBase;
    [SerializeField]
    private AudioClip m_refusingEat;
    /// <summary>
    /// State-sound arrays are matched on both animation index and Animator state name.
    /// </summary>
    [SerializeField]
    private AnimationStateSound[] m_reward = new AnimationStateSound[0];
    [SerializeField]
    private AudioClip m_selfie;
    [SerializeField]
    private AnimationStateSound[] m_sleep = new AnimationStateSound[0];
    [SerializeField]
    private AnimationStateSound[] m_superExcited = new AnimationStateSound[0];

    #region Properties
    public AudioClip CommandBark
    {
        get
        {
            return m_commandBark;
        }
    }

    public AudioClip CommandGiveHand
    {
        get
        {
            return m_commandGiveHand;
        }
    }

    public AudioClip CommandLay
    {
        get
        {
            return m_commandLay;
        }
    }

    public AudioClip CommandRoll
    {
        get
        {
            return m_commandRoll;
        }
    }

    public AudioClip CommandSit
    {
        get
        {
            return m_commandSit;
        }
    }

    public AudioClip DanceFull
    {
        get
        {
            return m_danceFull;
        }
    }

    public AudioClip LevelUp
    {
        get
        {
            return m_levelUp;
        }
    }

    /// <summary>
    /// Returns the m_lick clip under the CameraLick name.
    /// </summary>
    public AudioClip CameraLick
    {
        get
        {
            return m_lick;
        }
    }

    public AudioClip NewCloth
    {
        get
        {
            return m_newCloth;
        }
    }

    public AudioClip Pee
    {
        get
        {
            return m_pee;
        }
    }

    public AudioClip RefusingBase
    {
        get
        {
            return m_refusingBase;
        }
    }

    public AudioClip RefusingEat
    {
        get
        {
            return m_refusingEat;
        }
    }

    public AudioClip Selfie
    {
        get
        {
            return m_selfie;
        }
    }
    #endregion

    public AudioClip GetFeedByIndex(int animIndex)
    {
        return TryGetAnimationSoundByIndex(m_feed, animIndex);
    }

    public AudioClip GetIdleExcitedByIndex(int animIndex)
    {
        return TryGetAnimationSoundByIndex(m_idleExcited, animIndex);
    }

    public AudioClip GetIdleJoyByIndex(int animIndex)
    {
        return TryGetAnimationSoundByIndex(m_idleJoy, animIndex);
    }

    public AudioClip GetIdleSadByIndex(int animIndex)
    {
        return TryGetAnimationSoundByIndex(m_idleSad, animIndex);
    }

    public AudioClip GetPlayByIndex(int animIndex)
    {
        return TryGetAnimationSoundByIndex(m_play, animIndex);
    }

    /// <summary>
    /// Reward and super-excited lookups fix the index at 0, so only entries with AnimationIndex 0
    /// can match; animHash must be an Animator state hash, as entries are compared through
    /// Animator.StringToHash.
    /// </summary>
    public AudioClip GetRewardByState(int animHash)
    {
        return TryGetAnimationStateSoundByHash(m_reward, 0, animHash);
    }

    /// <summary>
    /// Sleep entries need both the variant index and the state hash to match.
    /// </summary>
    public AudioClip GetSleepByIndexState(int animIndex, int animHash)
    {
        return TryGetAnimationStateSoundByHash(m_sleep, animIndex, animHash);
    }

    public AudioClip GetSuperExcitedByState(int animHash)
    {
        return TryGetAnimationStateSoundByHash(m_superExcited, 0, animHash);
    }

    /// <summary>
    /// Called by the Unity editor on reset; restores null clips and empty arrays.
    /// </summary>
    protected void Reset()
    {
        m_commandBark = null;
        m_commandGiveHand = null;
        m_commandLay = null;
        m_commandRoll = null;
        m_commandSit = null;
        m_feed = new AnimationSound[0];
        m_idleExcited = new AnimationSound[0];
        m_idleJoy = new AnimationSound[0];
        m_idleSad = new AnimationSound[0];
        m_danceFull = null;
        m_levelUp = null;
        m_lick = null;
        m_newCloth = null;
        m_pee = null;
        m_play = new AnimationSound[0];
        m_refusingBase = null;
        m_refusingEat = null;
        m_reward = new AnimationStateSound[0];
        m_selfie = null;
        m_sleep = new AnimationStateSound[0];
        m_superExcited = new AnimationStateSound[0];
    }

    /// <summary>
    /// Scans in order and returns the clip of the first entry whose AnimationIndex equals
    /// animIndex, so later duplicates are ignored; e.g. entries for 0, 1 and 2 give null for index
    /// 3.
    /// </summary>
    private AudioClip TryGetAnimationSoundByIndex(AnimationSound[] arr, int animIndex)
    {
        var s = arr.FirstOrDefault(t => t.AnimationIndex == animIndex);
        if (s == null)
        {
            return null;
        }

        return s.AudioClip;
    }

    /// <summary>
    /// Hashes each entry's state name with Animator.StringToHash on every call; an entry matches
    /// only when both its index and that hash equal the arguments, otherwise the result is null.
    /// </summary>
    private AudioClip TryGetAnimationStateSoundByHash(AnimationStateSound[] arr, int animIndex, int animStateHash)
    {
        var s = arr.FirstOrDefault(t => (t.AnimationIndex == animIndex) && (Animator.StringToHash(t.AnimationStateName) == animStateHash));
        if (s == null)
        {
            return null;
        }

        return s.AudioClip;
    }
}

/// <summary>
/// One entry pairing an animation variant index with the clip to play for it.
/// </summary>
[System.Serializable]
public class AnimationSound
{
    [SerializeField]
    private int m_animationIndex;
    [SerializeField]
    private AudioClip m_clip;

    #region Properties
    public int AnimationIndex
    {
        get
        {
            return m_animationIndex;
        }
    }

    public AudioClip AudioClip
    {
        get
        {
            return m_clip;
        }
    }
    #endregion
}

/// <summary>
/// Adds an Animator state name to the entry; the name is hashed at lookup time, not stored as a
/// hash.
/// </summary>
[System.Serializable]
public class AnimationStateSound : AnimationSound
{
    [SerializeField]
    private string m_animationStateName;

    #region Properties
    public string AnimationStateName
    {
        get
        {
            return m_animationStateName;
        }
    }
    #endregion
}
