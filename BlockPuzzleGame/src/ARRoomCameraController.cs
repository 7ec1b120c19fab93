using System;
using System.Collections;

using WelmeTix;

using UnityEngine;

/// <summary>
/// Camera controller for the AR room: it has no placement step of its own and mirrors the pet's
/// animator state into its own animator to drive camera animations.
/// </summary>
public class ARRoomCameraController : MonoBehaviour, IGameCameraController
{
    #region Enums

    /// <summary>
    /// Special cases
    /// </summary>
    public enum SpecialAnimation
    {
        /// <summary>
        /// Default state
        /// </summary>
        Default,
        /// <summary>
        /// On show room
        /// </summary>
        RoomDesign,
        /// <summary>
        /// On back to default state
        /// </summary>
        FromRoomDesign
    }

    #endregion

    #region Events

    /// <summary>
    /// On dog placed on tracking object
    /// </summary>
    public event Action EventPositionateObject;
    /// <summary>
    /// On room design placed
    /// </summary>
    public event Action EventRoomDesignPlaced;
    /// <summary>
    /// On room design unplaced
    /// </summary>
    public event Action EventRoomDesignUnplaced;

    #endregion

    #region Variables

    #region Editor

    /// <summary>
    /// Camera animator; its Age, Behaviour, Param, Break, Sex and Force parameters must match the
    /// constants below.
    /// </summary>
    [SerializeField]
    private Animator m_animator;

    #endregion

    #region Constants

    /// <summary>
    /// Animator parameter names; renaming one in the controller without changing it here makes the
    /// setters quietly do nothing.
    /// </summary>
    private const string AnimationAgeName = "Age";
    private const string AnimationBehaviourName = "Behaviour";
    private const string AnimationBehaviourParamName = "Param";
    private const string AnimationBehaviourBreakName = "Break";
    private const string AnimationBehaviourSexName = "Sex";
    /// <summary>
    /// Written by name rather than hash; it takes SpecialAnimation values cast to int.
    /// </summary>
    private const string AnimationSpecialName = "Force";

    #endregion

    #region Animator parameters

    /// <summary>
    /// Hashes are computed once per instance so the frequent Set calls avoid hashing strings.
    /// </summary>
    private readonly int AnimationAgeNameHash =
        Animator.StringToHash(AnimationAgeName);
    private readonly int AnimationBehaviourNameHash =
        Animator.StringToHash(AnimationBehaviourName);
    private readonly int AnimationBehaviourParamNameHash =
        Animator.StringToHash(AnimationBehaviourParamName);
    private readonly int AnimationBehaviourBreakNameHash =
        Animator.StringToHash(AnimationBehaviourBreakName);
    private readonly int AnimationBehaviourSexNameHash =
        Animator.StringToHash(AnimationBehaviourSexName);

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Is user can click on game screen?
    /// </summary>
    public bool IsScreenClickEnabled { get; set; }

    #endregion

    #region Methods

    #region Main

    /// <summary>
    /// Forse place dog instantly
    /// </summary>
    /// <returns>Is dog is placed</returns>
    public bool ForcePlaceDog()
    {
        // Always reports the dog as placed, because in the AR room the marker is always at the
        // centre of the scene.
        return true;
    }

    /// <summary>
    /// Play room design placement animation
    /// </summary>
    public void PlaceCameraRoomDesign()
    {
        // Play room design animation
        m_animator.SetInteger(AnimationSpecialName, (int)SpecialAnimation.RoomDesign);
    }

    /// <summary>
    /// Play room design unplacement animation
    /// </summary>
    public void UnplaceCameraRoomDesign()
    {
        // Play from room design animation
        m_animator.SetInteger(AnimationSpecialName, (int)SpecialAnimation.FromRoomDesign);
    }

    #endregion
    #endregion

    #region MonoBehaviour

    #region Main

    protected void Awake()
    {
        // On animal instantiated
        MainManager.Instance.AnimalManager.EventPlayerAnimalSet += OnAnimalSet;
    }

    protected void Start()
    {
        // On tracking object placed
        MainManager.Instance.ARController.EventTrackingObjectPlaced += OnTrackingObjectPlaced;
    }

    protected void OnDestroy()
    {
        // On animal instantiated
        MainManager.Instance.AnimalManager.EventPlayerAnimalSet -= OnAnimalSet;

        // The AR controller may already be gone during teardown, so it is checked before
        // unsubscribing.
        if (MainManager.Instance.ARController != null)
        {
            // On tracking object placed
            MainManager.Instance.ARController.EventTrackingObjectPlaced -= OnTrackingObjectPlaced;
        }
    }

    protected void OnEnable()
    {
        // On dog behaviour started
        MainManager.Instance.AnimalManager.EventPlayerBehaviourStarted += OnPlayerAnimalBehaviourStarted;
        MainManager.Instance.AnimalManager.EventBehaviourUpdated += OnBehaviourUpdated;
        // Place dog, cause for ARRoom marker is always in a center of scene
        StartCoroutine(PlaceDog());

        // Scene lighting is turned off for the pet while this controller is active and turned back
        // on in OnDisable.
        if (MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.IsSceneLightActive = false;
        }
    }

    protected void OnDisable()
    {
        if (MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.IsSceneLightActive = true;
        }

        MainManager.Instance.AnimalManager.EventBehaviourUpdated -= OnBehaviourUpdated;
        MainManager.Instance.AnimalManager.EventPlayerBehaviourStarted -= OnPlayerAnimalBehaviourStarted;
    }

    protected void Reset()
    {
        m_animator = null;
    }

    #endregion
    #endregion

    #region Methods

    #region Coroutiens

    /// <summary>
    /// Start tracking with a little delay
    /// </summary>
    /// <returns>Yield instruction</returns>
    private IEnumerator PlaceDog()
    {
        // Tracking starts one frame late so it begins after the enable-time setup has run.
        yield return new WaitForEndOfFrame();
        MainManager.Instance.ARController.StartTracking();
    }

    #endregion

    #region Event handlers

    /// <summary>
    /// On animal was instantiate
    /// </summary>
    private void OnAnimalSet()
    {
        // Refresh camera
        if (isActiveAndEnabled)
        {
            MainManager.Instance.PlayerAnimal.IsSceneLightActive = false;
        }
        // Syncs the camera animator at once for a newly set animal instead of waiting for its next
        // behaviour change.
        OnPlayerAnimalBehaviourStarted(MainManager.Instance.PlayerAnimal.CurrentBehaviour.BehaviourType);
    }

    /// <summary>
    /// On main tracking object placed
    /// </summary>
    private void OnTrackingObjectPlaced()
    {
        EventPositionateObject.SafeInvoke();
    }

    /// <summary>
    /// On animal start new behaviour
    /// </summary>
    /// <param name="type">Behaviour type</param>
    private void OnPlayerAnimalBehaviourStarted(AnimalBehaviourType type)
    {
        var age = MainManager.Instance.AnimalInfo.AnimalAge;
        // Reads the pet animator's own Index and Random parameters so the camera plays the
        // matching animation.
        var behaviourIndex = MainManager.Instance.PlayerAnimal.AnimalAnimator.GetInteger(AnimalBehaviourBase.IndexParamName);
        var behaviourRandom = MainManager.Instance.PlayerAnimal.AnimalAnimator.GetFloat(AnimalBehaviourBase.RandomParamName);
        // Rounds the float to the nearest int, with halves going to the even number, so 1.5 and
        // 2.5 both become 2.
        var behaviourParam = Convert.ToInt32(behaviourRandom);
        var behaviourBreak = MainManager.Instance.AnimalManager.Player.AnimalAnimator.GetBool(AnimationBehaviourBreakName);
        var behaviuorSex = MainManager.Instance.AnimalInfo.AnimalSex == AnimalSex.Male;

        m_animator.SetInteger(AnimationAgeNameHash, (int)age);
        m_animator.SetInteger(AnimationBehaviourNameHash, behaviourIndex);
        m_animator.SetInteger(AnimationBehaviourParamNameHash, behaviourParam);
        m_animator.SetBool(AnimationBehaviourBreakNameHash, behaviourBreak);
        m_animator.SetBool(AnimationBehaviourSexNameHash, behaviuorSex);
    }

    /// <summary>
    /// On animal behaviour updated
    /// </summary>
    private void OnBehaviourUpdated()
    {
        // An update inside a behaviour is handled like a new start so the camera parameters stay
        // current.
        OnPlayerAnimalBehaviourStarted(MainManager.Instance.PlayerAnimal.CurrentBehaviour.BehaviourType);
    }

    /// <summary>
    /// On room design placed
    /// </summary>
    public void OnRoomDesignPlaced()
    {
        EventRoomDesignPlaced.SafeInvoke();
    }

    /// <summary>
    /// On room design unplaced
    /// </summary>
    public void OnRoomDesignUnplaced()
    {
        EventRoomDesignUnplaced.SafeInvoke();
    }
    #endregion
    #endregion

}
