/*
 * Drives a happiness bar and a pulsing ball tip from the animal's overall happiness value. On
 * enable and on each happiness-level change, Animated reads the total and starts or stops the tip
 * around 0.75. It starts an easing coroutine only if none is running; that coroutine reads the
 * latest total every frame, so later changes just retarget it. The tip pulses the icon on a
 * repeating 15 second timer.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;

/// <summary>
/// Общий индикатор оценки счастья для уровня Sleep
/// </summary>
public class AllHappinessUI : MonoBehaviour
{
    [SerializeField]
    private Indicator m_SliderImage;
    [SerializeField]
    private RectTransform m_GamesTip;

    private Coroutine currentTip;
    private float m_allHapiness;
    private bool m_isAnimated;
    private bool isShowTip;
    private Vector2 rangeSize = new Vector2(200, 250);
    private float animSpeed = 100;

    protected void OnEnable()
    {
        MainManager.Instance.AnimalInfo.EventHappinessLevelChanged += OnChangedHappinesLevel;
        // Cleared before Animated so that a ChangeSliderValue stopped before finishing cannot
        // leave the flag set and block later animation.
        m_isAnimated = false;
        Animated();
    }

    protected void OnDisable()
    {
        MainManager.Instance.AnimalInfo.EventHappinessLevelChanged -= OnChangedHappinesLevel;
        CloseTip();
    }

    private void OnChangedHappinesLevel(HappinessType hapType, float value)
    {
        Animated();
    }

    private void Animated()
    {
        m_allHapiness = MainManager.Instance.AnimalInfo.GetAllHapinessValue();
        // Если показатели собачского счастья замечательные, значит пора требовать мяч!
        if (m_allHapiness >= .75f)
        {
            StartTip();
        }
        else
        {
            CloseTip();
        }
        
        if (m_isAnimated)
        {
            return;
        }
        StartCoroutine(ChangeSliderValue());
    }

    private IEnumerator ChangeSliderValue()
    {
        m_isAnimated = true;
        // Each frame closes 10 × deltaTime of the remaining gap, about a sixth at 60 fps, and the
        // loop ends once the bar is within 0.001 of the target.
        while (Mathf.Abs(m_allHapiness - m_SliderImage.GetCurrent()) > 0.001f)
        {
            m_SliderImage.SetProgress(Mathf.Lerp(m_SliderImage.GetCurrent(), m_allHapiness, Time.deltaTime * 10));
            yield return null;
        }
        m_isAnimated = false;
    }

    // Начинает анимацию увеличения иконки с мячом тогда, когда собака очень счастлива!
    // Мы надеемся, что это будет верно трактоваться как "Дай мне мой мячик!"
    private void StartTip()
    {
        isShowTip = true;
        CancelInvoke("ShowTip");
        // The first pulse comes 15 seconds after the call and then every 15 seconds; cancelling
        // first keeps repeated calls from stacking timers.
        InvokeRepeating("ShowTip", 15f, 15f);
    }

    private void ShowTip()
    {
        currentTip = StartCoroutine(GamesTouch());
    }

    private void CloseTip()
    {
        isShowTip = false;
        if (currentTip != null)
        {
            StopCoroutine(currentTip);
        }

        CancelInvoke();
        if (m_GamesTip != null)
        {
            m_GamesTip.sizeDelta = new Vector2(rangeSize.x, rangeSize.x);
        }
    }

    private IEnumerator GamesTouch()
    {
        RectTransform rect = m_GamesTip.GetComponent<RectTransform>();
        int times = 3;
        while (times > 0)
        {
            // Grows the square icon from 200 to 250 at 100 units per second, about half a second.
            // It clamps to the bound so the exact comparison ends the loop. The shrink loop
            // mirrors this, and the pulse runs three times.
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
            times--;
            yield return null;
        }
    }

    private void Update()
    {
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began && isShowTip)
            {
                // A touch that begins while the tip is active restarts the countdown, so the next
                // pulse comes 15 seconds after that touch.
                CancelInvoke();
                StartTip();
            }
        }
    }
}
