/*
 * Shows a tutorial finger hint either as an Animator clip or as a looping coroutine motion. For
 * Rotate, Scale and Reposition, the animator plays the state named after the finger type. For any
 * other type, the animator is switched off, the finger is placed at the given local position, and
 * a coroutine slides it horizontally without end. Hide stops the running coroutine and hides the
 * finger.
 */
using UnityEngine;
using System.Collections;

public class FingerAnimatorUi : MonoBehaviour
{
    [SerializeField] private Animator m_FingerAnimator;
    [SerializeField] private RectTransform m_Finger;

    private Coroutine curentCoroutine;
    /// <summary>
    /// FingerTouch uses x as the smallest finger size and y as the largest; for rangeSlide, x is
    /// the distance to the left and y the distance to the right.
    /// </summary>
    private Vector2 rangeSize = new Vector2(250, 400);
    private Vector2 rangeSlide = new Vector2(200, 200);
    /// <summary>
    /// Speed in units per second, scaled by Time.deltaTime each frame.
    /// </summary>
    private float animSpeed = 250f;

    public void ShowAnimate(Vector2 position, TutorialManager.FingerType fingerType)
    {
        if (fingerType == TutorialManager.FingerType.Rotate || fingerType == TutorialManager.FingerType.Scale || fingerType == TutorialManager.FingerType.Reposition)
        {
            m_FingerAnimator.enabled = true;
            m_Finger.gameObject.SetActive(true);
            m_FingerAnimator.Play(fingerType.ToString());
            return;
        }

        // The animator stays off while a coroutine writes the RectTransform directly.
        m_FingerAnimator.enabled = false;

        m_Finger.gameObject.SetActive(true);
        m_Finger.localPosition = position;

        switch (fingerType)
        {
            case TutorialManager.FingerType.Scale:
                curentCoroutine = StartCoroutine(FingerTouch());
                break;
            default:
                curentCoroutine = StartCoroutine(FingerSlide());
                break;
        }
    }

    private IEnumerator FingerSlide()
    {
        RectTransform rect = m_Finger.GetComponent<RectTransform>();
        // The bounds are fixed from the position at start: with a start x of 0, the finger runs to
        // 200, then to -200, and then swings between them.
        Vector2 startPosition = rect.localPosition;
        float right = startPosition.x + rangeSlide.y;
        float left = startPosition.x - rangeSlide.x;
        while (true)
        {
            while (rect.localPosition.x != right)
            {
                float delta = rect.localPosition.x + Time.deltaTime * animSpeed;
                rect.localPosition = new Vector2(delta, startPosition.y);

                // Clamping to the exact bound lets the != test end the loop. At 250 units per
                // second, the first 200-unit leg takes 0.8 s and each later 400-unit leg takes 1.6
                // s.
                if (rect.localPosition.x >= right)
                {
                    rect.localPosition = new Vector2(right, startPosition.y);
                    break;
                }

                yield return null;
            }

            while (rect.localPosition.x != left)
            {
                float delta = rect.localPosition.x - Time.deltaTime * animSpeed;
                rect.localPosition = new Vector2(delta, startPosition.y);

                if (rect.localPosition.x <= left)
                {
                    rect.localPosition = new Vector2(left, startPosition.y);
                    break;
                }
                
                yield return null;
            }
            yield return null;
        }
    }

    private IEnumerator FingerTouch()
    {
        RectTransform rect = m_Finger.GetComponent<RectTransform>();
        while (true)
        {
            // Grows width and height together up to 400, then shrinks them back to 250; each
            // 150-unit leg takes 0.6 s.
            while (rect.sizeDelta.x != rangeSize.y)
            {
                float delta = rect.sizeDelta.x + Time.deltaTime * animSpeed;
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
                float delta = rect.sizeDelta.x - Time.deltaTime * animSpeed;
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


    public void Hide()
    {
        if (curentCoroutine != null)
        {
            StopCoroutine(curentCoroutine);
        }

        // Hiding the finger's GameObject ends the visible hint in both the animator and the
        // coroutine mode.
        m_Finger.gameObject.SetActive(false);
    }

}
