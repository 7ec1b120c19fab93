/*
 * Shows a radial progress indicator while an ARKitController is searching for tracking. Init must
 * be called first: it stores the controller and subscribes to its start and finish events. A start
 * event launches a coroutine that fills the spin image from 0 to 1 over the controller's
 * TrackSearchTime and shows the root. A finish event stops that coroutine and hides the root. The
 * running enumerator is kept in m_fillEnum so that the finish handler can stop that exact
 * coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ARTrackSearchingView : MonoBehaviour
{
    [SerializeField] private GameObject m_root;
    [SerializeField] private Image m_spinImage;

    private ARKitController m_controller;
    private IEnumerator m_fillEnum;
    private WaitForEndOfFrame m_endOfFrame = new WaitForEndOfFrame();

    public void Init(ARKitController controller)
    {
        m_controller = controller;
        m_controller.EventTrackingStarted += OnTrackingStarted;
        m_controller.EventTrackingFinished += OnTrackingFinished;
    }

    #region Unity_lifecycle
    protected void Awake()
    {
        // The root starts hidden and is shown only after a tracking start event arrives.
        m_root.gameObject.SetActive(false);
    }

    protected void OnDestroy()
    {
        // This guards the case where Init was never called, so there are no subscriptions to
        // remove.
        if (m_controller != null)
        {
            m_controller.EventTrackingFinished -= OnTrackingFinished;
            m_controller.EventTrackingStarted -= OnTrackingStarted;
        }
    }

    protected void Reset()
    {
        m_root = null;
        m_spinImage = null;
    }
    #endregion

    private IEnumerator FillImage()
    {
        float searchTime = m_controller.TrackSearchTime;
        float startTime = Time.time;
        float deltaTime = 0f;
        do
        {
            // The elapsed time is clamped to searchTime so the fill never goes past 1. For
            // example, with a searchTime of 4, fill is 0.5 after 2 seconds and stays at 1 from 4
            // seconds on.
            deltaTime = Mathf.Clamp(Time.time - startTime, 0f, searchTime);
            m_spinImage.fillAmount = deltaTime / searchTime;
            yield return m_endOfFrame;
        }
        while (deltaTime < searchTime);
        // After a natural finish the field is cleared, so OnTrackingFinished will not try to stop
        // a coroutine that has already ended.
        m_fillEnum = null;
    }

    #region Events
    private void OnTrackingStarted()
    {
        m_fillEnum = FillImage();
        StartCoroutine(m_fillEnum);
        m_root.SetActive(true);
    }

    private void OnTrackingFinished()
    {
        if (m_fillEnum != null)
        {
            StopCoroutine(m_fillEnum);
            m_fillEnum = null;
        }
        m_root.SetActive(false);
    }
    #endregion
}
