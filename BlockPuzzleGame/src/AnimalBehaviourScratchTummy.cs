using System;

using UnityEngine;

/// <summary>
/// SCRATCH HIS TUMMY
/// </summary>
public class AnimalBehaviourScratchTummy : AnimalBehaviourBase
{
    /// <summary>
    /// event represents current progress value
    /// </summary>
    public event Action<float> EventFillValueChanged = delegate { };

    /// <summary>
    /// relayion animator animation
    /// </summary>
    private const string RelationAnimName = "Relation";

    /// <summary>
    /// relayion animator animation
    /// </summary>
    private const string PauseAnimName = "Pause";

    /// <summary>
    /// relayon threshold
    /// </summary>
    private const float RelationThreshold = 0.01f;

    /// <summary>
    /// relayon threshold
    /// </summary>
    private const float StartDecreaseTime = 3f;

    /// <summary>
    /// relayon threshold
    /// </summary>
    private const float StartPauseTime = 0.3f;

    /// <summary>
    /// last relation
    /// </summary>
    private float m_relation;

    /// <summary>
    /// last scratch time
    /// </summary>
    private float m_lastScratchTime;

    /// <summary>
    /// magnitude WxH
    /// </summary>
    private float m_sqrDeltaMagnitude;

    /// <summary>
    /// duration
    /// </summary>
    [SerializeField, Tooltip("In seconds")]
    private float m_scratchTime = 6f;

    /// <summary>
    /// decrese speed
    /// </summary>
    [Tooltip("Fraction in seconds"), SerializeField]
    private float m_decreaseSpeed = 0.85f;

    /// <summary>
    /// min magnitude
    /// </summary>
    [SerializeField]
    private float m_minSqrDeltaMagnitude = 0.75f;

    /// <summary>
    /// is behaviour finished once
    /// </summary>
    private bool isFinishedOnce = false;

    /// <summary>
    /// is finished
    /// </summary>
    private bool isFinished = false;

    /// <summary>
    /// set magnitude
    /// </summary>
    /// <param name="value">value</param>
    public void SetMagnitude(float value)
    {
        m_minSqrDeltaMagnitude = value;
        m_sqrDeltaMagnitude = Screen.height * m_minSqrDeltaMagnitude;
        m_sqrDeltaMagnitude *= m_sqrDeltaMagnitude;
    }

    /// <summary>
    /// relation getter
    /// </summary>
    private float Relation
    {
        get
        {
            return m_relation;
        }

        set
        {
            // Unchanged values raise no event and do not reset the finished flag.
            if(m_relation == value)
            {
                return;
            }

            float oldRelation = m_relation;
            m_relation = value;

            // While inactive only decreases are reported, so a fill below the activation threshold
            // stays hidden.
            if (m_isActive)
            {
                EventFillValueChanged(value);
            }
            else if(oldRelation > value)
            {
                EventFillValueChanged(value);
            }
            
            // try to complete, if relation greater than 0.95
            if (m_relation > 0.95 && isFinished == false)
            {
                if(!isFinished)
                {
                    isFinished = true;

                    if (!isFinishedOnce)
                    {
                        WelmeTix.Singleton<DailyQuestManager>.Instance.ApplyQuestAction(QuestType.RubMyBelly);
                    }

                    isFinishedOnce = true;
                }
            }
            else
            {
                isFinished = false;
            }
        }
    }

    /// <summary>
    /// awake
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // Threshold is a fraction of screen height, squared to compare with sqrMagnitude; with
        // 0.75 and 1000 px height it is 562500.
        m_sqrDeltaMagnitude = Screen.height * m_minSqrDeltaMagnitude;
        m_sqrDeltaMagnitude *= m_sqrDeltaMagnitude;
    }

    /// <summary>
    /// on enable
    /// </summary>
    protected void OnEnable()
    {
        GameInput.EventCursorDeltaAnimalTouch += ScratchHisTummy;
    }

    /// <summary>
    /// on disable
    /// </summary>
    protected void OnDisable()
    {
        GameInput.EventCursorDeltaAnimalTouch -= ScratchHisTummy;

        m_isActive = false;
        Relation = 0f;
    }

    /// <summary>
    /// call when animal behaviour is
    /// started
    /// </summary>
    protected override void StartBehaviourInner()
    {
        base.StartBehaviourInner();

        isFinishedOnce = false;
    }

    /// <summary>
    /// update
    /// </summary>
    protected void Update()
    {
        if (m_isActive)
        {
            bool isStop = false;

            float delta = Time.time - m_lastScratchTime;
            // After 3 seconds without a valid scratch the fill drains at m_decreaseSpeed per
            // second.
            if (delta > StartDecreaseTime)
            {
                float val = Mathf.Clamp01(Relation - m_decreaseSpeed * Time.deltaTime);
                // Values under 0.01 snap to zero and end the behaviour through OnBehaviourUpdated.
                if (val < RelationThreshold)
                {
                    val = 0f;
                    isStop = true;
                }

                Relation = val;
            }

            // After 0.3 seconds without scratching the animation switches to its pause pose.
            if (delta > StartPauseTime)
            {
                Animator.SetBool(PauseAnimName, true);
            }

            Animator.SetFloat(RelationAnimName, Relation);

            if (isStop)
            {
                OnBehaviourUpdated();
            }
        }
    }

    /// <summary>
    /// initialize
    /// </summary>
    protected override void Reset()
    {
        base.Reset();

        m_scratchTime = 4f;
        m_decreaseSpeed = 0.85f;
        m_minSqrDeltaMagnitude = 0.75f;
    }

    /// <summary>
    /// get playable audio clip
    /// </summary>
    /// <param name="animStateHash">animation
    /// state hash</param>
    /// <returns>audio clip</returns>
    protected override AudioClip GetCurrentAudioClip(int animStateHash)
    {
        return m_animalController.Sounds.GetSuperExcitedByState(animStateHash);
    }

    /// <summary>
    /// call when animal behaviour is finished
    /// </summary>
    protected override void OnFinishBehaviourInner()
    {
        base.OnFinishBehaviourInner();

        Relation = 0f;
    }

    /// <summary>
    /// scratch him tummy
    /// </summary>
    /// <param name="vec">offset</param>
    private void ScratchHisTummy(Vector2 vec)
    {
		// Belly rubbing is ignored before the animal reaches level 1.
		if(WelmeTix.Singleton<ExperienceManager>.Instance.AnimalLevel == 0)
			return;
		
        // Only an inactive animal that is idle or sleeping is switched to this behaviour once the
        // fill reaches the threshold.
        if (!m_isActive && Relation >= RelationThreshold)
        {
            AnimalBehaviourType type = m_animalController.CurrentBehaviour.BehaviourType;

            if(type == AnimalBehaviourType.Idle || type == AnimalBehaviourType.HappinesSleep)
            {
                m_animalController.CurrentBehaviour = this;
            }
        }

        // Converts a per-frame cursor delta to speed per second, scaled down by 10.
        Vector2 vel = vec / Time.deltaTime / 10f;
        float sqrMagnitude = vel.sqrMagnitude;

        if (sqrMagnitude > m_sqrDeltaMagnitude)
        {

            // With m_scratchTime 6, continuous fast rubbing fills from 0 to 1 in about 6 seconds.
            float value = Mathf.Clamp01(Relation + Time.deltaTime / m_scratchTime);
            if (!m_isActive)
            {
                // While inactive the fill is capped at the threshold so only the switch is
                // triggered, not progress.
                value = Mathf.Clamp(value, 0f, RelationThreshold);
            }

            Relation = value;

            m_lastScratchTime = Time.time;

            Animator.SetBool(PauseAnimName, false);
        }
    }
}
