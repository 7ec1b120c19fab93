/*
 * Lets the user tap the screen to drop a dance floor one unit in front of the AR camera on a new
 * user anchor, then start a recorded dance and go back to the first level. Each tap creates an
 * anchor, moves the floor under it and destroys the previous anchor, but only the first tap
 * reveals the floor, shows the dance button and starts the colour coroutine. The dance button
 * starts recording and the full dance, and recording stops when the animal's behaviour next
 * becomes idle, which also shows the back button.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.iOS;

public class DanceFloorSpawner : MonoBehaviour
{
    #region Variables

    #region Editor

    [SerializeField]
    private Camera m_camera;
    [SerializeField]
    private UnityARUserAnchorComponent m_anchor;
    [SerializeField]
    private Transform m_danceFloorRoot;
    [SerializeField]
    private SkinnedMeshRenderer m_danceFloorMesh;
    [SerializeField]
    private BaseAnimalController m_animalController;
    [SerializeField]
    private VideoMaker m_videoMaker;
    [SerializeField]
    private GameObject m_finger;
    [SerializeField]
    private Button m_clickArea;
    [SerializeField]
    private Button m_danceButton;
    [SerializeField]
    private Button m_backButton;

    #endregion

    #region Private fields

    /// <summary>
    /// Is floor already created
    /// </summary>
    private bool m_isPlaced = false;
    /// <summary>
    /// Old created anchor
    /// </summary>
    private GameObject m_oldAnchor;

    /// <summary>
    /// Wait value
    /// </summary>
    private readonly WaitForEndOfFrame m_waitValue = new WaitForEndOfFrame();

    #endregion

    #endregion

    #region MonoBehaviour

    #region Main

    /// <summary>
    /// The floor and both buttons start hidden; only the tap handler and the idle handler make them
    /// visible.
    /// </summary>
    protected void Awake()
    {
        // Hide floor
        m_danceFloorRoot.gameObject.SetActive(false);
        m_danceButton.gameObject.SetActive(false);
        m_backButton.gameObject.SetActive(false);
    }

    protected void Start()
    {
        m_clickArea.onClick.AddListener(OnScreenClicked);
        m_danceButton.onClick.AddListener(OnDanceButtonClicked);
        m_backButton.onClick.AddListener(OnBackButtonClicked);
    }

    protected void OnDestroy()
    {
        m_backButton.onClick.RemoveListener(OnBackButtonClicked);
        m_danceButton.onClick.RemoveListener(OnDanceButtonClicked);
        m_clickArea.onClick.RemoveListener(OnScreenClicked);
        // Destroying this spawner also stops the native AR session.
        UnityARSessionNativeInterface.StopSession();
    }

    protected void Reset()
    {
        m_camera = null;
        m_anchor = null;
        m_danceFloorRoot = null;
        m_danceFloorMesh = null;
        m_animalController = null;
        m_finger = null;
        m_danceButton = null;
        m_backButton = null;
    }

    #endregion
    #endregion

    #region Methods

    #region Main

    private IEnumerator SetDanceFloorColor()
    {
        // The hue is kept on a 0 to 359 scale and divided by 359 for the 0 to 1 range HSVToRGB
        // expects; at 120 per second, 60 fps adds 2 per frame, so a full cycle takes about three
        // seconds before wrapping to 0.
        float unrormalized = Random.Range(0f, 359f);

        while (true)
        {
            yield return m_waitValue;

            var emission = Color.HSVToRGB(unrormalized / 359f, .5f, .5f);
            // Reading material gives this renderer its own material instance.
            m_danceFloorMesh.material.SetColor("_EmissionColor", emission);
            unrormalized += Time.deltaTime * 120f;

            if (unrormalized > 359f) unrormalized = 0f;
        }
    }

    private void OnScreenClicked()
    {
        // Create anchor
        var go = Instantiate(m_anchor, m_camera.transform.position + 1 * m_camera.transform.forward, Quaternion.identity)
            .gameObject;

        // Set new anchor as parent
        m_danceFloorRoot.SetParent(go.transform, false);

        // Dance floor look at camera
        m_danceFloorRoot.transform.localPosition = Vector3.zero;
        // LookAt turns the floor toward the camera, then zeroing the x angle removes the pitch so
        // the floor stays level and only yaws.
        m_danceFloorRoot.LookAt(m_camera.transform);
        var rot = m_danceFloorRoot.transform.localRotation.eulerAngles;
        rot.x = 0;
        m_danceFloorRoot.transform.localRotation = Quaternion.Euler(rot);

        // Destroy old anchor
        if (m_oldAnchor != null)
        {
            // The old anchor is destroyed only after the floor has been moved under the new one,
            // so the floor is not destroyed with it.
            Destroy(m_oldAnchor);
        }

        m_oldAnchor = go;

        // If dance floor already exist don't do nithing (just move anchor)
        if (m_isPlaced) return;

        // Dancing floor create only one time, now you can move it
        m_finger.SetActive(false);
        m_animalController.Animal.SetAvtiveShadowPlane(false);
        m_danceFloorRoot.gameObject.SetActive(true);
        m_danceButton.gameObject.SetActive(true);

        // Started once, because later taps return above while m_isPlaced is true.
        StartCoroutine(SetDanceFloorColor());

        m_isPlaced = true;
    }

    private void OnDanceButtonClicked()
    {
        m_videoMaker.StartRec();
        // Hiding the button stops a second press while a dance is running.
        m_danceButton.gameObject.SetActive(false);
        MainManager.Instance.AnimalManager.StartPlayerBehaviour(AnimalBehaviourType.DanceFull);
        MainManager.Instance.AnimalManager.EventPlayerBehaviourStarted += OnNewBahaviourStarted;
    }

    private void OnBackButtonClicked()
    {
        LoadManager.LoadFirstLevel(15f);
    }

    private void OnNewBahaviourStarted(AnimalBehaviourType behType)
    {
        if (behType == AnimalBehaviourType.Idle)
        {
            // Now dog idle, so animation ended
            m_videoMaker.StopRec();
            // The handler removes itself at the first idle start, so each dance press waits for
            // one return to idle.
            MainManager.Instance.AnimalManager.EventPlayerBehaviourStarted -= OnNewBahaviourStarted;
            m_backButton.gameObject.SetActive(true);
        }
    }

    #endregion

    #endregion
}
