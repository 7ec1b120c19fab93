/*
 * Shows a pulsing finger asking the user to place the dog whenever AR tracking of the placed
 * object is lost. Initialize waits for MainManager and its AR controller, then subscribes to the
 * placed and lost events. A loss outside the tutorial starts ShowAnimation. It waits
 * WaitToShowSeconds, then until no window or share panel is open, and then runs the endless
 * FingerTouch pulse. A placement hides the finger and stops both coroutines.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;

/// <summary>
/// Подсказка для установки собаки.
/// </summary>
public class DogPlaceTip : MonoBehaviour
{

    [SerializeField]
    private RectTransform m_Finger;
    [SerializeField]
    private float WaitToShowSeconds = 3f;

    private Vector2 rangeSize = new Vector2(250, 400);
    private float animSpeed = 250;
    [SerializeField]
    private SharePanel SharePanel;
    private Coroutine curentAnination;
    private Coroutine curentState;

    private void OnEnable()
    {
        StartCoroutine(Initialize());
    }

    private IEnumerator Initialize()
    {
        // Polls once per frame because the managers may not exist yet when this object is enabled.
        while (MainManager.Instance == null || MainManager.Instance.ARController == null)
        {
            yield return new WaitForEndOfFrame();
        }
        m_Finger.gameObject.SetActive(false);
        MainManager.Instance.ARController.EventTrackingObjectPlaced += OnTackingStarted;
        MainManager.Instance.ARController.EventTrackingObjectLost += OnTackingEnded;
    }

    private void OnDisable()
    {
        // Reuses the placement handler to hide the finger and stop both coroutines before
        // unsubscribing.
        OnTackingStarted();
        if (MainManager.Instance == null || MainManager.Instance.ARController == null)
        {
            return;
        }
        // Removing a handler that was never added, as when disabled before Initialize finished,
        // does nothing.
        MainManager.Instance.ARController.EventTrackingObjectPlaced -= OnTackingStarted;
        MainManager.Instance.ARController.EventTrackingObjectLost -= OnTackingEnded;
    }

    private void OnTackingStarted()
    {
        m_Finger.gameObject.SetActive(false);
        if (curentAnination != null)
        {
            StopCoroutine(curentAnination);
        }
        
        if (curentState != null)
        {
            StopCoroutine(curentState);
        }
    }

    private void OnTackingEnded()
    {
        if (TutorialManager.IsTutorialShowNow)
        {
            return;
        }
        curentState = StartCoroutine(ShowAnimation());
    }

    private IEnumerator ShowAnimation()
    {
        yield return new WaitForSeconds(WaitToShowSeconds);
        while (WindowController.runtime.CurrentWindow != null || SharePanel.IsOpenSharePanel())
        {
            yield return new WaitForEndOfFrame();
        }
        m_Finger.gameObject.SetActive(true);
        curentAnination = StartCoroutine(FingerTouch());
    }

    private IEnumerator FingerTouch()
    {
        RectTransform rect = m_Finger.GetComponent<RectTransform>();
        while (true)
        {
            // Grows the square finger from 250 to 400 at 250 units per second, 0.6 seconds. It
            // clamps to the bound so the exact comparison ends the loop. The shrink loop mirrors
            // it, and the cycle runs until the coroutine is stopped.
            while (rect.sizeDelta.x != rangeSize.y)
            {
                var delta = rect.sizeDelta.x + Time.deltaTime * animSpeed;
                rect.sizeDelta = new Vector2(delta, delta);
                if (rect.sizeDelta.x >= rangeSize.y)
                {
                    rect.sizeDelta = new Vector2(rangeSize.y, rangeSize.y);
                    break;
                }
                yield return null;
            }

            while (rect.sizeDelta.x != rangeSize.x)
            {
                var delta = rect.sizeDelta.x - Time.deltaTime * animSpeed;
                rect.sizeDelta = new Vector2(delta, delta);
                if (rect.sizeDelta.x <= rangeSize.x)
                {
                    rect.sizeDelta = new Vector2(rangeSize.x, rangeSize.x);
                    break;
                }
                yield return null;
            }
            yield return null;
        }
    }
}
