/*
 * Runs the selfie camera screen: a NatCam preview with tap-to-focus, a dog overlay scaled and
 * masked for the animal's current age, and per-orientation UI sets that follow the device's
 * rotation. Start wires the orientation listener, the share component and the Android back button.
 * OnDestroy removes the listener and the back-button handler again. While the share component is
 * busy, an orientation change only retargets the share UI and the dog rotation. Returning from
 * pause or focus loss restarts the camera after one second. Leaving the screen releases the camera
 * before loading the main scene.
 */
using NatCamU.Core;
using NatCamU.Core.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeTix;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One configured UI layout for a single device orientation, set up in the inspector.
/// </summary>
[Serializable]
public class Orientation
{
    [SerializeField] private DeviceOrientation m_DeviceOrientation;
    [SerializeField] private GameObject[] m_Elements;
    [SerializeField] private GameObject m_Watermark;
    [SerializeField] private Vector3 m_RotateFactor;
    /// <summary>
    /// Tracks whether this layout's elements are currently shown; SelfieController uses it to find
    /// the active layout.
    /// </summary>
    public bool IsActive { get; private set; }
    public Vector3 GetUIRotation()
    {
        return m_RotateFactor;
    }
    public DeviceOrientation GetSetOrientation()
    {
        return m_DeviceOrientation;
    }
    public GameObject GetWatermark()
    {
        return m_Watermark;
    }
    public GameObject[] GetUIElements()
    {
        return m_Elements;
    }
    public void SetActive(bool isActivate)
    {
        IsActive = isActivate;
        for (int i=0; i < m_Elements.Length; i++) {
            m_Elements[i].SetActive(isActivate);
        }
        // The watermark is hidden on both activation and deactivation.
        m_Watermark.SetActive(false);
    }
}

public class SelfieController : NatCamBehaviour {
    [Header("Animal Instance")]
    [SerializeField] Transform Animal;

    [SerializeField] private NatCamPreview m_natCamPreview;
    [SerializeField] private NatCamFocuser m_natCamFocuser;
    [SerializeField] private RectTransform m_DogTransform;
    [SerializeField] private Image m_DogMaskImage;
    [SerializeField] private GameObject m_CrossIcon;

    [SerializeField] private Orientation[] m_Orientations;
    [SerializeField] private UniShare m_UniShare;

    private const string SelfieMaskPattern = "Animal/Selfie/selfie{0}Mask";
    private Vector3 startPos;

    public override void Start()
    {
        // Stored before anything else so OnOrientationChanged can return the dog to this position.
        startPos = m_DogTransform.localPosition;
        base.Start();
        DeviceOrientationListener.OnOrientationChange += OnOrientationChanged;
        Orientation currentOrientation = this.GetCurrentUIOrientation();
        // The share component starts with whichever layout is active, or the first one if none is.
        m_UniShare.SetUiElements(currentOrientation.GetUIElements(), currentOrientation.GetWatermark());

        AnimalAge currentAge = MainManager.Instance.AnimalInfo.AnimalAge;

        // Puppy and Teenager get 0.4 scale, Adult and Old 0.3333. Any other age leaves the scale
        // as authored.
        switch (MainManager.Instance.AnimalInfo.AnimalAge)
        {
            case AnimalAge.Puppy:
                Animal.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                break;
            case AnimalAge.Adult:
                Animal.localScale = new Vector3(0.3333f, 0.3333f, 0.3333f);
                break;
            case AnimalAge.Teenager:
                Animal.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                break;
            case AnimalAge.Old:
                Animal.localScale = new Vector3(0.3333f, 0.3333f, 0.3333f);
                break;
        }



        // For example, AnimalAge.Puppy gives "Animal/Selfie/selfiePuppyMask".
        string maskPath = string.Format(SelfieMaskPattern, currentAge.ToString());
        m_DogMaskImage.sprite = ResourceManager.Instance.LoadAgeImage(currentAge, maskPath);
        SingletonGameObject<AndroidBackButtonListener>.Instance.AddListener(OnEscapeButtonPressed);
        StartTutorial();
    }

    public override void OnStart()
    {
        // Fills the preview with no extra rotation.
        m_natCamPreview.Apply(NatCam.Preview, NatCamU.Core.Orientation.Rotation_0, NatCamU.Core.ScaleMode.Fill);
        m_natCamFocuser.StartTracking(FocusMode.TapToFocus);
    }

    protected void OnDestroy()
    {
        // Mirrors the registrations in Start so no handler outlives this object.
        SingletonGameObject<AndroidBackButtonListener>.Instance.PopListener(OnEscapeButtonPressed);
        DeviceOrientationListener.OnOrientationChange -= OnOrientationChanged;
    }

    private void StartTutorial()
    {
        StartCoroutine(CheckTutorialProgress());
    }
    private IEnumerator CheckTutorialProgress()
    {
        // Waiting one frame lets the scene finish setting up before the tutorial reads
        // TutorialTarget.
        yield return new WaitForEndOfFrame();
        CheckTutorial();
    }
    private void CheckTutorial()
    {
        // Returns None once every Selfie tutorial state is complete, which ends the loop.
        TutorialStateType nextState = TutorialManager.GetFirstStateNotComplete(TutorialGroupType.Selfie);
        if (nextState == TutorialStateType.None)
            return;
        TutorialManager.TutorialTarget = m_DogTransform.transform;
        // Passing StartTutorial as the callback re-checks after each state, stepping through the
        // Selfie group one state at a time.
        TutorialManager.LoadTutorialState(TutorialGroupType.Selfie, StartTutorial);
    }

    #region orientation
    private Orientation GetCurrentUIOrientation()
    {
        for(int i = 0;i < m_Orientations.Length; i++)
        {
            if(m_Orientations[i].IsActive)
            {
                return m_Orientations[i];
            }
        }
        // Falls back to the first layout, so m_Orientations must not be empty.
        return m_Orientations[0];
    }
    private void OnOrientationChanged(DeviceOrientation orientation)
    {
        m_DogTransform.localPosition = startPos;
        this.ChangeOrientation(orientation);
    }
    private Orientation GetOrientation(DeviceOrientation orientation)
    {
        for(int i = 0;i < m_Orientations.Length; i++)
        {
            // Returns the first layout configured for this orientation, else the first layout.
            if (m_Orientations[i].GetSetOrientation() != orientation)
                continue;
            return m_Orientations[i];
        }
        return m_Orientations[0];
    }

    private void ResetOrientationUI()
    {
        for(int i = 0;i < m_Orientations.Length; i++)
        {
            m_Orientations[i].SetActive(false);
        }
    }
    private void ChangeOrientation(DeviceOrientation orientation)
    {

        Orientation currentOrientation;
        // During a share, the visible elements are left as they are; only the share's element set
        // and the dog rotation follow the device.
        if (m_UniShare.IsBusy)
        {
            currentOrientation = this.GetOrientation(orientation);

            m_UniShare.SetUiElements(currentOrientation.GetUIElements(), currentOrientation.GetWatermark());
            m_DogTransform.rotation = Quaternion.Euler(currentOrientation.GetUIRotation());
            return;
        }
        m_CrossIcon.SetActive(true);
        // Hides every layout first so only one is active afterwards.
        this.ResetOrientationUI();

        currentOrientation = this.GetOrientation(orientation);
        currentOrientation.SetActive(true);

        m_UniShare.SetUiElements(currentOrientation.GetUIElements(), currentOrientation.GetWatermark());
        m_DogTransform.rotation = Quaternion.Euler(currentOrientation.GetUIRotation());
    }
    #endregion

    private void OnApplicationFocus(bool hasFocus)
    {
        // A restart is scheduled only on the transition out of a paused state, not on every focus
        // event.
        if (isPaused)
            if (hasFocus)
                Invoke("RestartNatCam", 1f);
        isPaused = !hasFocus;
    }
    private void OnApplicationPause(bool pauseStatus)
    {
        if (isPaused)
            if (!pauseStatus)
                Invoke("RestartNatCam", 1f);
        isPaused = pauseStatus;
    }
    private void RestartNatCam()
    {
        NatCam.Release();
        // Re-runs the base start-up to acquire the camera again after releasing it.
        base.Start();
    }

    public void OpenMainScene()
    {
        // The camera is released before the scene load begins.
        NatCam.Release();
        LoadManager.LoadLevelFromLoader(LoadManager.MainSceneName, 20f);
    }

    private void OnEscapeButtonPressed()
    {
        OpenMainScene();
    }
    /// <summary>
    /// Shared by OnApplicationFocus and OnApplicationPause, so either one can trigger the restart.
    /// </summary>
    private bool isPaused;
}
