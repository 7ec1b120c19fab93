/*
 * Coordinates the animal's behaviour components. Initialize registers every AnimalBehaviourBase on
 * this GameObject, subscribes to their events and starts from idle; OnDestroy undoes those
 * subscriptions. A new behaviour normally starts only from an idle that is not transiting, after
 * its IsDenied check; otherwise it may wait in a single queue slot. ForceBehaviour skips these
 * checks and interrupts the current behaviour. Finish callbacks write happiness, stock and disease
 * changes into AnimalInfo, and each happiness change refreshes the animator's Happy parameter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelmeTix;

public class AnimalController : BaseAnimalController
{
    [SerializeField]
    private SoundObject m_soundObject;

    [SerializeField]
    private Light m_sceneLight;

    /// <summary>
    /// Set on enable, so the next positioning event turns the animal toward the camera. It is
    /// cleared once that turn is scheduled.
    /// </summary>
    private bool m_needRotate;
    /// <summary>
    /// True once a turn has run; while it is false, OnDisable keeps m_needRotate set.
    /// </summary>
    private bool m_rotated;
    /// <summary>
    /// Behaviour components found in Initialize and searched by type in list order. The list is
    /// cleared in OnDestroy.
    /// </summary>
    private readonly List<AnimalBehaviourBase> m_animalBehaviours = new List<AnimalBehaviourBase>();

    public readonly int HappyParamNameHash = Animator.StringToHash(AnimalBehaviourHappines.HappyParamName);

    public AnimalSoundCollection Sounds { get; private set; }

    public AnimalBehaviourBase ForceBehaviour
    {
        get
        {
            return m_currentBehaviour;
        }
        set
        {
            // Listeners are told about the request even when value is already the current
            // behaviour.
            OnTryStartNewBehaviour(value.BehaviourType);

            if (m_currentBehaviour == value)
            {
                return;
            }

            // Unlike CurrentBehaviour, this interrupts the running behaviour at once, with no
            // idle, denial or queue check.
            m_currentBehaviour.Interrupt();
            OnStartedBehaviour(value);
        }
    }

    public override AnimalBehaviourBase CurrentBehaviour
    {
        get
        {
            return m_currentBehaviour;
        }
        set
        {
            SetCurrentBehaviour(value);
        }
    }

    public override bool IsSceneLightActive
    {
        set { m_sceneLight.gameObject.SetActive(value); }
    }

    public void SetActiveSceneLight(bool isActive)
    {
        m_sceneLight.gameObject.SetActive(isActive);
    }

    public bool TryResetCurrentBehaviour(AnimalBehaviourType behType)
    {
        // Only a behaviour of the named type is reset. Setting null then starts the queued
        // behaviour, or idle.
        if (CurrentBehaviour.BehaviourType == behType)
        {
            CurrentBehaviour = null;

            return true;
        }

        return false;
    }

    public override T GetBehaviour<T>(AnimalBehaviourType behType)
    {
        // Returns the first behaviour of that type, or null if there is none. The cast throws if T
        // does not match the component.
        return (T)(object)m_animalBehaviours
            .Find(t => (t.BehaviourType == behType));
    }

    public override bool StartNewBehaviour(AnimalBehaviourType behaviourName)
    {
        foreach (var beh in m_animalBehaviours)
        {
            if (beh.BehaviourType == behaviourName)
            {
                // Only the first component of the type is tried. The result says whether it
                // started or was queued.
                return SetCurrentBehaviour(beh);
            }
        }

        // A type with no component is an error rather than a false result.
        throw new System.Exception("Try start new behaviour with unknown type '" + behaviourName + "'");
    }

    public override void ForceStartNewBehaviour(AnimalBehaviourType behaviourName)
    {
        foreach (var beh in m_animalBehaviours)
        {
            if (beh.BehaviourType == behaviourName)
            {
                ForceBehaviour = beh;

                return;
            }
        }

        throw new System.Exception("Try force start new behaviour with unknown type '" + behaviourName + "'");
    }

    public override void PlaySound(AudioClip clip)
    {
        m_soundObject.PlayAudioClip(clip);
    }

    public override void StopSound()
    {
        m_soundObject.StopCurrent();
    }

    #region Utils

    /// <summary>
    /// Calls to this method are removed at compile time unless DEBUG_ANIMAL_CONTROLLER is defined,
    /// and its body is empty.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG_ANIMAL_CONTROLLER")]
    private void Log(string msg)
    {

    }

    private bool SetCurrentBehaviour(AnimalBehaviourBase behBase)
    {
        // Null means the current behaviour is done: the queued behaviour starts if there is one,
        // otherwise idle.
        if (behBase == null)
        {
            if (m_nextBehaviour == null)
            {
                // Start default behaviour
                OnStartedBehaviour(IdleBehaviour);
            }
            else
            {
                // Start next behaviour from queue
                OnStartedBehaviour(m_nextBehaviour);
                // The slot is emptied, so a queued behaviour runs only once.
                m_nextBehaviour = null;
            }

            return true;
        }

        OnTryStartNewBehaviour(behBase.BehaviourType);

        // Asking for the running behaviour again changes nothing and returns false.
        if (m_currentBehaviour == behBase)
        {
            return false;
        }

        // New behaviours start directly only from an idle that is not in a transition.
        if (m_currentBehaviour.BehaviourType == AnimalBehaviourType.Idle &&
            IdleBehaviour.IsTransiting == false)
        {
            if (behBase.IsDenied())
            {
                // Starting Denied goes through this method again, and from the same idle it starts
                // unless Denied is itself denied. The original request still returns false.
                StartNewBehaviour(AnimalBehaviourType.Denied);

                return false;
            }
            else
            {
                OnStartedBehaviour(behBase);
                return true;
            }
        }

        // When busy, a behaviour that allows queuing takes the single slot and replaces anything
        // queued earlier. Other behaviours are dropped with false.
        if (behBase.IsCanQueue)
        {
            m_nextBehaviour = behBase;

            return true;
        }

        return false;
    }

    public void UpdateAnimatorHappiness()
    {
        // Skipped while the object is inactive; OnEnable runs it again.
        if(!gameObject.activeSelf)
        {
            return;
        }

        float happy = 0;

        bool isDiseased = MainManager.Instance.AnimalInfo.DiseaseValue.IsDisease();
        
        if (!isDiseased)
        {
            var happyLevel = GetHappinesLevel();

            // Maps the level to the parameter: below 0.35 gives 0, from 0.35 up to 0.75 gives 0.5,
            // and 0.75 or more gives 1. For example, 0.6 gives 0.5 and 0.8 gives 1. A diseased
            // animal always gets 0.
            if (happyLevel >= 0.35 && happyLevel < 0.75f)
            {
                happy = 0.5f;
            }
            else if (happyLevel >= 0.75f)
            {
                happy = 1;
            }
        }

        AnimalAnimator.SetFloat(HappyParamNameHash, happy);
    }

    public override void ReloadAnimalContent()
    {
        base.ReloadAnimalContent();

        var age = MainManager.Instance.AnimalInfo.AnimalAge;
        var sex = MainManager.Instance.AnimalInfo.AnimalSex;

        // Loads the sound set again for the age and sex now stored, then frees assets that are no
        // longer referenced.
        Sounds = SingletonGameObjectManual<BalanceManager>.Instance.LoadAnimalSoundCollection(age, sex);

        Resources.UnloadUnusedAssets();
    }
    #endregion

    #region Unity

    protected override void Initialize()
    {
        base.Initialize();

        var age = MainManager.Instance.AnimalInfo.AnimalAge;
        var sex = MainManager.Instance.AnimalInfo.AnimalSex;

        Sounds = SingletonGameObjectManual<BalanceManager>.Instance.LoadAnimalSoundCollection(age, sex);

        // Every AnimalBehaviourBase on this GameObject is initialised and subscribed. A component
        // of type Idle also becomes IdleBehaviour.
        var behaviours = GetComponents<AnimalBehaviourBase>();

        foreach (var behaviour in behaviours)
        {
            AddToBehaviourList(behaviour);
        }

        // Idle becomes current directly, without going through OnStartedBehaviour.
        m_currentBehaviour = IdleBehaviour;

        // The positioning event is only subscribed when an AR controller exists.
        if (MainManager.Instance.ARController != null)
        {
            MainManager.Instance.ARController.CameraController.EventPositionateObject += OnObjectPositionated;
        }

        MainManager.Instance.AnimalInfo.EventHappinessLevelChanged += OnHappinessLevelChanged;
    }

    protected override void Start()
    {
        base.Start();

        UpdateAnimatorHappiness();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        MainManager.Instance.AnimalInfo.EventHappinessLevelChanged -= OnHappinessLevelChanged;

        // Mirrors the subscriptions made in AddToBehaviourList, with the same cast for each type.
        foreach (var curBeh in m_animalBehaviours)
        {
            switch (curBeh.BehaviourType)
            {
                case AnimalBehaviourType.HappinesPlay:
                    {
                        var playBase = (AnimalBehaviourPlay)curBeh;
                        playBase.EventHappinessFinished -= OnHappinessFinished;
                        playBase.EventPlayFinished -= OnPlayFinished;
                    }
                    break;

                case AnimalBehaviourType.HappinesToilet:
                case AnimalBehaviourType.HappinesFeed:
                case AnimalBehaviourType.HappinesSleep:
                    {
                        var playBase = (AnimalBehaviourHappines)curBeh;
                        playBase.EventHappinessFinished -= OnHappinessFinished;
                    }
                    break;

                case AnimalBehaviourType.Food:
                    {
                        var foodBase = (AnimalBehaviourFood)curBeh;
                        foodBase.EventFoodFinished -= OnFoodFinished;
                    }
                    break;

                case AnimalBehaviourType.Stimulation:
                    {
                        var stimBase = (AnimalBehaviourStimulation)curBeh;
                        stimBase.EventStimlationFinished -= OnStimulationFinished;
                    }
                    break;

                case AnimalBehaviourType.Disease:
                    {
                        var disBase = (AnimalBehaviourDisease)curBeh;
                        disBase.EventDiseaseActivated -= OnDiseaseActivated;
                    }
                    break;
            }

            curBeh.EventBehaviourUpdated -= OnBehaviourUpdated;
            curBeh.EventAnimationFinished -= OnAnimationEnded;
            curBeh.EventAnimationStarted -= OnAnimationStarted;
            curBeh.EventBehaviourFinished -= OnBehaviourEnded;
            curBeh.EventBehaviourStarted -= OnBehaviourStarted;
        }

        m_animalBehaviours.Clear();

        Sounds = null;

        // NOTE: Subscriber can be already destroyed
        if (MainManager.Instance.ARController != null
            &&  MainManager.Instance.ARController.CameraController != null)
        {
            MainManager.Instance.ARController.CameraController.EventPositionateObject -= OnObjectPositionated;
        }

        // Clears the player reference that AnimalManager holds.
        MainManager.Instance.AnimalManager.Player = null;

        Resources.UnloadUnusedAssets();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Each enable allows one more turn toward the camera on the next positioning event.
        m_needRotate = true;
        m_rotated = false;

        UpdateAnimatorHappiness();

        // OnStartedBehaviour skips the animator while the object is inactive, so the current
        // behaviour is started again here. Because it is passed as both old and new, it first
        // receives OnBehaviourSwitched.
        if (CurrentBehaviour != null)
        {
            OnStartedBehaviour(CurrentBehaviour);
        }
    }

    protected void OnDisable()
    {
        // If no turn has run yet, the pending turn stays requested.
        if (!m_rotated)
        {
            m_needRotate = true;
        }

        // Falls back to idle directly, without calling OnBehaviourSwitched on the old behaviour.
        m_currentBehaviour = IdleBehaviour;
    }

    protected override void Reset()
    {
        base.Reset();

        m_soundObject = null;
        m_sceneLight = null;
    }

    protected override void AddToBehaviourList(AnimalBehaviourBase behaviour)
    {
        // Init receives this controller before any events are wired; the sleep behaviour
        // subscribes to EventTryStartNewBehaviour at that point.
        behaviour.Init(this);

        m_animalBehaviours.Add(behaviour);

        behaviour.EventBehaviourStarted += OnBehaviourStarted;
        behaviour.EventBehaviourFinished += OnBehaviourEnded;

        behaviour.EventAnimationStarted += OnAnimationStarted;
        behaviour.EventAnimationFinished += OnAnimationEnded;
        
        behaviour.EventBehaviourUpdated += OnBehaviourUpdated;

        // Each cast assumes the component's class matches its BehaviourType; a mismatch throws
        // InvalidCastException.
        switch (behaviour.BehaviourType)
        {
            case AnimalBehaviourType.Idle:
                IdleBehaviour = (AnimalBehaviourIdle)behaviour;
                break;
            case AnimalBehaviourType.HappinesPlay:
                {
                    var playBase = (AnimalBehaviourPlay)behaviour;
                    playBase.EventHappinessFinished += OnHappinessFinished;
                    playBase.EventPlayFinished += OnPlayFinished;
                }
                break;

            case AnimalBehaviourType.HappinesToilet:
            case AnimalBehaviourType.HappinesFeed:
            case AnimalBehaviourType.HappinesSleep:
                {
                    var playBase = (AnimalBehaviourHappines)behaviour;
                    playBase.EventHappinessFinished += OnHappinessFinished;
                }
                break;

            case AnimalBehaviourType.Food:
                {
                    var foodBase = (AnimalBehaviourFood)behaviour;
                    foodBase.EventFoodFinished += OnFoodFinished;
                }
                break;

            case AnimalBehaviourType.Stimulation:
                {
                    var stimBase = (AnimalBehaviourStimulation)behaviour;
                    stimBase.EventStimlationFinished += OnStimulationFinished;
                }
                break;

            case AnimalBehaviourType.Disease:
                {
                    var disBase = (AnimalBehaviourDisease)behaviour;
                    disBase.EventDiseaseActivated += OnDiseaseActivated;
                }
                break;
        }
    }

    #endregion

    #region Callbacks

    private void OnStartedBehaviour(AnimalBehaviourBase beh)
    {
        // The outgoing behaviour is notified first. The new one is recorded even while the object
        // is inactive.
        if (m_currentBehaviour != null)
        {
            m_currentBehaviour.OnBehaviourSwitched();
        }

        m_currentBehaviour = beh;

        // The animator index and StartBehaviour are applied only while the GameObject is active.
        if (gameObject.activeSelf)
        {
            AnimalAnimator.SetInteger(AnimalBehaviourBase.IndexParamName, CurrentBehaviour.BehaviourIndex);
            CurrentBehaviour.StartBehaviour();
        }
    }

    private IEnumerator SetAnimalRotationEnum()
    {
        // Cleared before the wait, so positioning events during the next 0.1 seconds do not start
        // a second coroutine.
        m_needRotate = false;

        yield return new WaitForSeconds(0.1f);

        m_rotated = true;

        Camera cam = MainManager.Instance.ARController.ARCamera;

        // LookAt points Root at the camera. Zeroing x and z then keeps only the turn around the
        // vertical axis.
        Root.LookAt(cam.transform.position);

        Vector3 rot = Root.localEulerAngles;

        rot.x = rot.z = 0;
        if(MainManager.Instance.ARController.IsNeedRotate)
        {
            // Adds 35 degrees of yaw when the AR controller asks for it.
            rot.y += 35;
        }
        Root.localEulerAngles = rot;
    }

    private void OnObjectPositionated()
    {
        if (!m_needRotate)
        {
            return;
        }

        StartCoroutine(SetAnimalRotationEnum());
    }

    private void OnHappinessFinished(HappinessType happyType, float happyValue)
    {
        var value = MainManager.Instance.AnimalInfo.GetHappinessValue(happyType);

        MainManager.Instance.AnimalInfo.ChangeHappiness(happyType, value + happyValue);

        // Experience follows one second later. Invoke finds AddExp by name, so the string must
        // match the method name.
        Invoke("AddExp", 1);

        if (happyType == HappinessType.Toilet)
        {
            Singleton<DailyQuestManager>.Instance.ApplyQuestAction(QuestType.ToiletToday, null);
        }
    }

    private void AddExp()
    {
        WelmeTix.Singleton<ExperienceManager>.Instance.AddExperience(ExperienceType.Action);
    }

    private void OnPlayFinished(ToyType toyType, float consume)
    {
        // One toy of this type is used up, and the play's consume value is subtracted from sleep.
        MainManager.Instance.AnimalInfo[toyType]--;

        var value = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);

        MainManager.Instance.AnimalInfo.ChangeHappiness(HappinessType.Sleep, value - consume);
    }

    private void OnFoodFinished(FoodType foodType, float foodValue)
    {
        // One food item of this type is used up, and its value is added to Feed.
        MainManager.Instance.AnimalInfo[foodType]--;

        var value = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Feed);

        MainManager.Instance.AnimalInfo.ChangeHappiness(HappinessType.Feed, value + foodValue);

        Singleton<DailyQuestManager>.Instance.ApplyQuestAction(QuestType.EatMeToday, foodType);
    }

    private void OnStimulationFinished(float foodValue)
    {
        // One bone is used up, and the stimulation's plus value is added to Feed, as with food.
        MainManager.Instance.AnimalInfo.BonesCount--;

        WelmeTix.Singleton<ExperienceManager>.Instance.AddExperience(ExperienceType.Bones);

        var value = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Feed);

        MainManager.Instance.AnimalInfo.ChangeHappiness(HappinessType.Feed, value + foodValue);
    }

    private void OnDiseaseActivated(DiseaseType disType)
    {
        // The disease type is converted to a disease state and stored on AnimalInfo.
        MainManager.Instance.AnimalInfo.DiseaseValue = disType.ToDiseaseState();
    }

    private void OnHappinessLevelChanged(HappinessType type, float newValue)
    {
        UpdateAnimatorHappiness();
    }

    #endregion
}
