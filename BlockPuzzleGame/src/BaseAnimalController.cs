/*
 * Base for the animal controllers. On Awake it builds the animal model through Initialize and then
 * lets subclasses drive the animator through SetAnimator; Start registers it as the AnimalManager
 * player until it is destroyed. The model comes from the age and sex in MainManager.AnimalInfo via
 * an AnimalIdentifierConfig and is parented under m_root, then dressed and skinned. The behaviour
 * members here are defaults for subclasses to override, and the protected On* helpers exist
 * because C# events can only be raised from their declaring class.
 */
using System;
using WelmeTix;
using TorroRo;
using UnityEngine;

public class BaseAnimalController : MonoBehaviour
{
    public event System.Action EventAnimalEnabled;

    public event System.Action<AnimalBehaviourType> EventTryStartNewBehaviour;

    public event System.Action<AnimalBehaviourType> EventBehaviourStarted;

    public event System.Action<AnimalBehaviourType> EventBehaviourEnded;

    public event System.Action EventBehaviorUpdated;

    public event System.Action<int> EventAnimationStarted;

    public event System.Action<int> EventAnimationEnded;

    public event System.Action<AnimalAge> EventAnimalAgeChanged;

    public event System.Action EventContentReloaded;

    [SerializeField]
    protected Transform m_root;

    protected AnimalBehaviourBase m_currentBehaviour;

    protected AnimalBehaviourBase m_nextBehaviour;

    public Transform Root
    {
        get { return m_root; }
    }

    public AnimalIdentifier Animal
    {
        get;
        protected set;
    }

    public AnimalBehaviourIdle IdleBehaviour
    {
        get;
        protected set;
    }

    /// <summary>
    /// Reads through Animal, so it is only usable once Initialize has created the model.
    /// </summary>
    public Animator AnimalAnimator
    {
        get { return Animal.Animator; }
    }

    public virtual AnimalBehaviourBase CurrentBehaviour
    {
        get { return m_currentBehaviour; }
        set { m_currentBehaviour = value; }
    }

    public virtual bool IsSceneLightActive
    {
        set { }
    }

    // Init

    public void Init(AnimalInfo animInfo)
    {

    }
   
    /// <summary>
    /// Base defaults: no behaviours, StartNewBehaviour reports failure and ForceStartNewBehaviour
    /// throws, so only overriding subclasses support behaviours.
    /// </summary>
    public virtual T GetBehaviour<T>(AnimalBehaviourType behType) where T : AnimalBehaviourBase
    {
        return null;
    }

    public virtual float GetHappinesLevel()
    {
        return MainManager.Instance.AnimalInfo.GetAllHapinessValue();
    }

    public virtual void PlaySound(AudioClip clip)
    {

    }

    public virtual void StopSound()
    {
   
    }

    public virtual bool StartNewBehaviour(AnimalBehaviourType behaviourName)
    {
        return false;
    }

    public virtual void ForceStartNewBehaviour(AnimalBehaviourType behaviourName)
    {
        throw new Exception("Try ForceStartNewBehaviour with '" + behaviourName + "' but base controller dont support that");
    }

    /// <summary>
    /// Replaces the model with a freshly built one for the current age and sex; Destroy takes
    /// effect at the end of the frame, so the old and new models briefly coexist.
    /// </summary>
    public virtual void ReloadAnimalContent()
    {
        if (Animal != null)
        {
            GameObject.Destroy(Animal.gameObject);
        }

        Animal = CreateAnimalIdentifier();

        DressingController.DressUpCurrent(Animal);
        DressingController.SkinUpCurrent(Animal);

        EventContentReloaded.SafeInvoke();
    }

    protected void Awake()
    {
        Initialize();
        SetAnimator();
    }

    protected virtual void Start()
    {
        MainManager.Instance.AnimalManager.Player = this;
    }

    protected virtual void OnEnable()
    {
        EventAnimalEnabled.SafeInvoke();
    }

    protected virtual void OnDestroy()
    {
        MainManager.Instance.AnimalInfo.EventAgeChanged -= OnAnimalAgeChanged;

        MainManager.Instance.AnimalManager.Player = null;
    }

    protected virtual void Reset()
    {
        m_root = null;
    }

    protected virtual void Initialize()
    {
        // Uses the AR controller's model scale when one exists, otherwise unit scale.
        Vector3 scale = MainManager.Instance.ARController != null ? MainManager.Instance.ARController.ModelScale : Vector3.one;
        transform.localScale = scale;

        Animal = CreateAnimalIdentifier();

        DressingController.DressUpCurrent(Animal);
        DressingController.SkinUpCurrent(Animal);

        // Paired with the removal in OnDestroy; subclasses that override Initialize without
        // calling the base skip both this scaling and this subscription.
        MainManager.Instance.AnimalInfo.EventAgeChanged += OnAnimalAgeChanged;
    }

    protected void OnTryStartNewBehaviour(AnimalBehaviourType newBeh)
    {
        EventTryStartNewBehaviour.SafeInvoke(newBeh);
    }

    protected void OnBehaviourStarted(AnimalBehaviourType newBeh)
    {
        EventBehaviourStarted.SafeInvoke(newBeh);
    }

    protected void OnBehaviourEnded(AnimalBehaviourType curBeh)
    {
        EventBehaviourEnded.SafeInvoke(curBeh);
    }

    protected void OnAnimationStarted(int shortHash)
    {
        EventAnimationStarted.SafeInvoke(shortHash);
    }

    protected void OnAnimationEnded(int shortHash)
    {
        EventAnimationEnded.SafeInvoke(shortHash);
    }

    protected virtual void AddToBehaviourList(AnimalBehaviourBase behaviour)
    {
        
    }

    protected virtual void SetAnimator()
    {
    }

    /// <summary>
    /// Builds the model from the config that matches the stored age and sex and parents it under
    /// m_root.
    /// </summary>
    protected AnimalIdentifier CreateAnimalIdentifier()
    {
        AnimalSex sex = MainManager.Instance.AnimalInfo.AnimalSex;
        AnimalAge age = MainManager.Instance.AnimalInfo.AnimalAge;

        {
            AnimalIdentifierConfig config = BalanceManager.Instance.LoadAnimalIDConfig(age, sex);
            AnimalIdentifier obj = GameObject.Instantiate(config.AnimalIdentifier, m_root);

            // The local transform is reset so the model sits exactly at m_root, whatever transform
            // the prefab was saved with.
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.localRotation = Quaternion.identity;

            // Asks Unity to release assets no longer referenced, such as those of a model
            // destroyed before this call.
            Resources.UnloadUnusedAssets();

            return obj;
        }
    }

    protected void OnAnimalAgeChanged(AnimalAge age)
    {
        EventAnimalAgeChanged.SafeInvoke(age);
    }

    protected void OnBehaviourUpdated()
    {
        EventBehaviorUpdated.SafeInvoke();
    }
}
