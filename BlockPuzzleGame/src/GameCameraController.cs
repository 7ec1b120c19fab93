using System;
using System.Collections;
using System.Diagnostics;

using WelmeTix;

using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Non-room camera controller: it keeps the pet on the AR track root, lets the player turn the idle
/// pet by dragging in a set area, and only starts tracking when the phone points down steeply
/// enough.
/// </summary>
public class GameCameraController : MonoBehaviour, IGameCameraController
{
    #region Events

    /// <summary>
    /// On dog placed on tracking object
    /// </summary>
    public event Action EventPositionateObject;

    #endregion

    #region Variables

    #region Editor serialized

    [SerializeField]
    private RectTransform m_rotateRect;

    #endregion

    #region Constants

    // Angel for possibility of placing dog using device gyroscope
    private const float DogPlacingAngel = 70f;
    // Animal collider tag
    private const string BlockTag = "KudanBlock";

    #endregion

    #region Private fields

    /// <summary>
    /// Rotation angle before dog is placed
    /// </summary>
    private float m_rotationAngle;
    /// <summary>
    /// Rotation direction before dog is placed
    /// </summary>
    private float m_rotationDir;
    /// <summary>
    /// Is user dragging mouse on rotate area?
    /// </summary>
    private bool m_shouldRotate;

    /// <summary>
    /// Is tracking object placed?
    /// </summary>
    private bool m_isTrackingObjectPlaced;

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
        // If the pet is already placed this returns true without starting tracking again.
        return m_isTrackingObjectPlaced || TryPlaceDog();
    }

    #endregion
    #endregion

    #region MonoBehaviour

    #region Main

    protected void Awake()
    {
        GameInput.EventClick += OnScreenClicked;
        GameInput.EventCursorDeltaActionStarted += OnCursorDeltaActionStarted;
        GameInput.EventCursorDeltaAction += OnCursorDeltaAction;
        IsScreenClickEnabled = true;
    }

    protected void Start()
    {
        // The gyroscope must be on so TryPlaceDog can read gravity when the camera is static.
        Input.gyro.enabled = true;
        MainManager.Instance.ARController.EventTrackingObjectPlaced += OnTrackingObjectPlaced;
        MainManager.Instance.ARController.EventTrackingObjectLost += OnTrackingObjectLost;

        if (MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.gameObject.SetActive(false);
        }
    }

    protected void OnEnable()
    {
        // If ARController exist at all
        if (MainManager.Instance.ARController == null)
        {
            return;
        }

        // Starting track object
        if (MainManager.Instance.ARController.IsTrackingNow)
        {
            // Tracking already exist and no new object is found
            return;
        }

        #region Marker search

        MainManager.Instance.AnimalManager.EventPlayerAnimalSet +=
            OnPlayerAnimalSet;

        // Hide animal
        var isExist = MainManager.Instance.AnimalManager.SetPlayerActive(false);

        // Show animal on plane try
        if (isExist)
        {
            StartCoroutine(StartMarkerlessCotoutine());
        }

        #endregion
    }

    protected void OnDisable()
    {
        MainManager.Instance.AnimalManager.EventPlayerAnimalSet -= OnPlayerAnimalSet;
    }

    protected void Update()
    {
        if (!MainManager.Instance.ARController.IsAREnabled)
        {
            return;
        }

        if (MainManager.Instance.PlayerAnimal == null)
        {
            return;
        }

        var arController = MainManager.Instance.ARController;
        var arRoot = arController.TrackRoot;

        // CamController also drive track root = fix position while AR resize actor (for faster animations)
        var arScale = arController.IsScale ? 100f : 1f;
        MainManager.Instance.PlayerAnimal.transform.position = arRoot.position / arScale;

        MainManager.Instance.PlayerAnimal.transform.rotation = arRoot.rotation;

        // Multiple angle for nice smooth rotation
        m_rotationAngle += 360f * Time.deltaTime * m_rotationDir * .75f;
        m_rotationDir = 0f;
        MainManager.Instance.PlayerAnimal.transform.Rotate(0f, m_rotationAngle, 0f, Space.Self);
    }

    protected void OnDestroy()
    {
        if (MainManager.Instance.ARController != null)
        {
            MainManager.Instance.ARController.EventTrackingObjectLost -= OnTrackingObjectLost;
            MainManager.Instance.ARController.EventTrackingObjectPlaced -= OnTrackingObjectPlaced;
        }

        GameInput.EventClick -= OnScreenClicked;
        GameInput.EventCursorDeltaAction -= OnCursorDeltaAction;
        GameInput.EventCursorDeltaActionStarted -= OnCursorDeltaActionStarted;
    }

    protected void Reset()
    {
        m_rotateRect = null;
    }

    #endregion
    #endregion

    #region Methods

    #region Logger

    /// <summary>
    /// Calls are removed from the build unless GAME_CAMERA_CONTROLLER is defined.
    /// </summary>
    [Conditional("GAME_CAMERA_CONTROLLER")]
    [DebuggerStepThrough]
    private void Log(string msg)
    {

    }

    #endregion

    #region Event handlers

    /// <summary>
    /// On main tracking object placed
    /// </summary>
    private void OnTrackingObjectPlaced()
    {
        if (MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.gameObject.SetActive(true);
        }

        StartCoroutine(PositionateObject());
    }

    /// <summary>
    /// Wrapper for event position dog
    /// </summary>
    /// <returns>Coroutine</returns>
    private IEnumerator PositionateObject()
    {
        // The placed flag and event wait until the end of the frame, after the animal has been
        // shown again.
        yield return new WaitForEndOfFrame();
        m_isTrackingObjectPlaced = true;
        EventPositionateObject.SafeInvoke();
    }

    /// <summary>
    /// On main tracking object lost
    /// </summary>
    private void OnTrackingObjectLost()
    {
        m_isTrackingObjectPlaced = false;

        if (MainManager.Instance.PlayerAnimal != null)
        {
            MainManager.Instance.PlayerAnimal.gameObject.SetActive(false);
        }
    }

    // Mouse delta action started
    private void OnCursorDeltaActionStarted(Vector2 mousePos)
    {
        // Whether rotation happens is settled once, where the drag starts; a drag that leaves the
        // area keeps rotating.
        m_shouldRotate = RectTransformUtility.RectangleContainsScreenPoint(m_rotateRect, mousePos);
    }

    /// <summary>
    /// Changing animal rotation using mouse
    /// </summary>
    /// <param name="cursorDelta">Cursor delta</param>
    private void OnCursorDeltaAction(Vector2 cursorDelta)
    {
        if (!m_shouldRotate)
        {
            // Rotate only using this field
            return;
        }

        // Check player animal
        if (MainManager.Instance.PlayerAnimal == null)
        {
            return;
        }

        // Only in idle performed
        var beh = MainManager.Instance.PlayerAnimal.CurrentBehaviour;

        if (beh.BehaviourType != AnimalBehaviourType.Idle)
        {
            return;
        }

        var xMove = cursorDelta.x;
        // Only the sign of the horizontal delta matters: a drag to the left turns one way, a drag
        // to the right the other, and zero gives no turn.
        m_rotationDir = xMove;

        if (xMove < 0f)
        {
            m_rotationDir = 1f;
        }

        if (xMove > 0f)
        {
            m_rotationDir = -1f;
        }
    }

    /// <summary>
    /// Starting markerless tracking with a small delay for animal to initialize
    /// </summary>
    /// <returns>Yield instruction</returns>
    private IEnumerator StartMarkerlessCotoutine()
    {
        // Half a second lets the freshly set animal finish starting up before placement is tried.
        yield return new WaitForSeconds(.5f);
        TryPlaceDog();
    }

    /// <summary>
    /// Checks camera angle and places dog
    /// </summary>
    /// <returns>Is dog placed</returns>
    private bool TryPlaceDog()
    {
        // Try start tracking
        bool trackingAllows = true;

        if (MainManager.Instance.ARController.IsCameraStatic)
        {
            // With a static camera, gravity from the gyro stands in for down; 180 minus the angle
            // measures how far forward points from straight down.
            var cameraAngle = 180 - Vector3.Angle(Input.gyro.gravity, transform.forward);
            trackingAllows = cameraAngle <= DogPlacingAngel;
        }
        else
        {
            var cameraAngle = Vector3.Angle(Vector3.down, transform.forward);
            trackingAllows = cameraAngle <= DogPlacingAngel;
        }
        
        if (!trackingAllows)
        {
            return false;
        }

        MainManager.Instance.ARController.StartTracking();

        if (MainManager.Instance.ARController.IsTrackingNow)
        {
            if (m_isTrackingObjectPlaced)
            {
                EventPositionateObject.SafeInvoke();
            }
        }

        // Returns true once the angle check passes, even if tracking did not begin.
        return true;
    }

    /// <summary>
    /// Is screen point hit some 3d object
    /// </summary>
    /// <param name="clickPos">Click position</param>
    /// <returns>Is click on object</returns>
    private bool IsClickedOnObject(Vector2 clickPos)
    {
        var camera = MainManager.Instance.ARController.ARCamera;
        var ray = camera.ScreenPointToRay(clickPos);
        RaycastHit hit;

        if (!Physics.Raycast(ray, out hit))
        {
            return false;
        }

        // Only hits on objects tagged KudanBlock count; other hits fall through to placing.
        return hit.transform.tag == BlockTag;
    }

    /// <summary>
    /// On screenbraoard clicked
    /// </summary>
    /// <param name="clickPos">Click position</param>
    private void OnScreenClicked(Vector2 clickPos)
    {
        if (!IsScreenClickEnabled)
        {
            return;
        }

        if (!MainManager.Instance.ARController.IsAREnabled)
        {
            return;
        }

        // Touch on rotate area
        var isAreaClick = RectTransformUtility.RectangleContainsScreenPoint(m_rotateRect, clickPos);

        if (!isAreaClick)
        {
            return;
        }

        // Don't touch object
        if (IsClickedOnObject(clickPos))
        {
            return;
        }

        var isPlaced = TryPlaceDog();
        // The warning shows only when placement failed, nothing is placed yet, the player has not
        // turned it off, and no other message is showing.
        var isShowAngleWarning = !isPlaced && !m_isTrackingObjectPlaced &&
            Profile.Instance.TutorialSettings.IsNeedShowPhoneAngleWarning &&
            !MessageBoardManager.Instance.IsShowing;

        // Show warning
        if (isShowAngleWarning)
        {
            MessageBoardManager.Instance.Show(MessageBoardType.PhoneRotationIsTooHigh, OnPhoneAgnleAccepted, null, new object[0]);
        }
    }

    /// <summary>
    /// On player animal instantiated
    /// </summary>
    private void OnPlayerAnimalSet()
    {
        // Hide animal
        MainManager.Instance.AnimalManager.SetPlayerActive(false);
        StartCoroutine(StartMarkerlessCotoutine());
    }

    /// <summary>
    /// On phone angel warning accepted
    /// </summary>
    /// <param name="isChecked">Is "don't show again" checked</param>
    private void OnPhoneAgnleAccepted(bool isChecked)
    {
        if (isChecked)
        {
            Profile.Instance.TutorialSettings.IsNeedShowPhoneAngleWarning = false;
        }
    }

    #endregion

    #endregion
}
