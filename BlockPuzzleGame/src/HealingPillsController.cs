/*
 * Drives the pill-healing mini-game. A static runtime instance holds the step flags that the tools
 * read, and each finished action sets a target fill and a speed for a progress bar, which a
 * coroutine animates. The tools check these flags so the steps run in order: the thermometer
 * drains the bar to 0 and sets CompressReady; the compress fills it to 0.2 and sets PillsReady;
 * then pill and water steps alternate, each adding (0.8 - 0.2) / 6 = 0.1. IsLock stays true while
 * a bar animation runs. Reaching six steps or a 0.8 target plays the end prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;

public class HealingPillsController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy. The tool scripts and the dog reach the controller
    /// through this field.
    /// </summary>
    public static HealingPillsController runtime;

    [SerializeField] private SoundObject m_SoundObject;
    [SerializeField] private HealingPillsDog m_Dog;
    [SerializeField] private HealingPillAnimalController m_Animal;

    [SerializeField] private Image m_ColorPanel;
    [SerializeField] private Image m_Progress;

    public bool IsLock { get; private set; }
    public bool PillsActive { get; set; }
    public bool PillsReady { get; set; }
    public bool CompressReady { get; set; }

    private float speed = 0.0f;
    private float progressView = 0.0f;

    /// <summary>
    /// This is the bar layout: the compress fills it to 0.2, and the remaining 0.6 is split evenly
    /// across NeedSteps.
    /// </summary>
    private float MaxProgress = 0.8f;
    private float CompressValue = 0.2f;

    private int NeedSteps = 6;

    private int currentStep { get; set; }

    void Awake()
    {
        runtime = this;
        currentStep = 0;
        m_SoundObject.PlayMusic(0);
    }

    void OnDestroy()
    {
        m_SoundObject.StopMusic();
        runtime = null;
    }

    private void OnHealingEnd()
    {
        m_SoundObject.StopMusic();
        Instantiate(Resources.Load("MiniGames/HealingPaw/Congratulations"));
    }

    public void PillComplete()
    {
        currentStep++;
        PillsActive = true;
        speed = 0.05f;
        // Each pill or water step adds (0.8 - 0.2) / 6 = 0.1 to the target fill.
        progressView += (MaxProgress - CompressValue) / NeedSteps;
        StartCoroutine(ChangeProgressUp(null));
    }

    public void WaterComplete()
    {
        // Water counts only after a pill. Clearing PillsActive here lets the next pill be given.
        if (!PillsActive)
        {
            return;
        }

        currentStep++;
        PillsActive = false;
        speed = 0.05f;
        progressView += (MaxProgress - CompressValue) / NeedSteps;
        // The sixth step passes OnHealingEnd as the callback, so the end runs once the bar reaches
        // 0.8.
        if (currentStep < NeedSteps)
        {
            StartCoroutine(ChangeProgressUp(null));
        }
        else
        {
            StartCoroutine(ChangeProgressUp(OnHealingEnd));
        }
    }

    public void SetCompressComplete()
    {
        speed = 0.1f;
        // Sets an absolute target instead of adding to it, so the bar rises from the thermometer's
        // 0 to 0.2.
        progressView = CompressValue;
        StartCoroutine(ChangeProgressUp(SetPillsReady));
    }

    private void SetPillsReady()
    {
        PillsReady = true;
        m_Dog.UnsetCompress();
    }

    public void SetTermometrComplete()
    {
        progressView = 0f;
        speed = 0.5f;
        CompressReady = true;
        // Drains the bar down to 0 at 0.5 per second, then hides the thermometer through the dog.
        StartCoroutine(ChangeProgress(m_Dog.UnsetTermometr));
    }


    IEnumerator ChangeProgressUp(Action eventAction)
    {
        IsLock = true;
        // This exact float comparison ends the loop because the overshoot branch below snaps
        // fillAmount to progressView.
        while (m_Progress.fillAmount != progressView)
        {
            // At speed 0.05, a 0.1 step takes about 2 seconds.
            SetProgress(m_Progress.fillAmount + speed * Time.deltaTime);
            if (m_Progress.fillAmount >= progressView)
            {
                SetProgress(progressView);
                IsLock = false;

                if (eventAction != null)
                {
                    eventAction();
                }
                else if (currentStep >= NeedSteps || progressView >= MaxProgress)
                {
                    OnHealingEnd();
                }
            }

            yield return null;
        }
    }


    IEnumerator ChangeProgress(Action eventAction)
    {
        IsLock = true;
        while (m_Progress.fillAmount != progressView)
        {
            SetProgress(m_Progress.fillAmount - speed * Time.deltaTime);
            if (m_Progress.fillAmount <= progressView)
            {
                SetProgress(progressView);
                IsLock = false;
                // eventAction is called without a null check, so callers must pass one.
                eventAction();
            }

            yield return null;
        }
    }

    void SetProgress(float value)
    {
        m_Progress.fillAmount = value;
        // The green channel follows the fill scaled by 0.8, so a fill of 0.5 gives green 0.4. The
        // other channels are kept.
        m_ColorPanel.color = new Color(m_ColorPanel.color.r, value * MaxProgress, m_ColorPanel.color.b, m_ColorPanel.color.a);
    }
}
