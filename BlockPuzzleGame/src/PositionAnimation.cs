/*
 * Moves a UI element between two local Y positions and can pulse its size. Show toggles between
 * open and hidden and runs a coroutine that steps toward the target. Alarm grows and shrinks the
 * element five times. Each action stops its own previous coroutine before starting again. rect is
 * assigned in Start, so both actions need Start to have run.
 */
using System.Collections;
using UnityEngine;

public class PositionAnimation : MonoBehaviour
{
    private RectTransform rect;
    [SerializeField]
    private float m_hidePositionY;
    [SerializeField]
    private float m_openPositionY;
    private bool isOpen = false;
    private Coroutine runCoroutine;
    private Coroutine alarmCoroutine;
    /// <summary>
    /// Units per second; at 60 fps each step is about 83 units.
    /// </summary>
    private float speed = 5000;

    /// <summary>
    /// x is the smallest square size and y the largest.
    /// </summary>
    private Vector2 rangeSize = new Vector2(192, 250);
    private float animSpeed = 250;

    void Start()
    {
        rect = GetComponent<RectTransform>();
    }

    public void Show()
    {
        if (runCoroutine != null)
        {
            StopCoroutine(runCoroutine);
        }
        isOpen = !isOpen;
        runCoroutine = StartCoroutine(ToPosition(isOpen));
    }

    private IEnumerator ToPosition(bool isShow)
    {
        int delta = 1;
        float target = m_openPositionY;

        if (!isShow)
        {
            delta = -1;
            target = m_hidePositionY;
        }
        while (rect.position.y != target)
        {
            // Moves up when opening and down when hiding.
            rect.localPosition = new Vector3(rect.localPosition.x, rect.localPosition.y + delta * Time.deltaTime * speed);
            // Clamps an overshoot to exactly the target.
            if ((rect.localPosition.y > target && delta == 1) ||
                (rect.localPosition.y < target && delta == -1))
            {
                rect.localPosition = new Vector3(rect.localPosition.x, target);
            }
            yield return null;
        }
    }

    public void Alarm()
    {
        if (alarmCoroutine != null)
        {
            StopCoroutine(alarmCoroutine);
        }
        alarmCoroutine = StartCoroutine(AlarmAnimation());
    }

    private IEnumerator AlarmAnimation()
    {

        // Starting from 192, each grow takes (250-192)/250 ≈ 0.23 s at animSpeed and each shrink
        // the same, so five pulses last about 2.3 s.
        for (int i = 0; i < 5; i++)
        {
            while (rect.sizeDelta.x != rangeSize.y)
            {
                float delta = rect.sizeDelta.x + Time.deltaTime * animSpeed;
                // Width and height are set equal, keeping the element square.
                rect.sizeDelta = new Vector2(delta, delta);
                if (rect.sizeDelta.x >= rangeSize.y)
                {
                    rect.sizeDelta = new Vector2(rangeSize.y, rangeSize.y);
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
                }
                yield return null;
            }
        }
    }
}
