/*
 * A countdown badge for one offer. Init loads localized suffixes, sets the sprite, end time and
 * offer name, and starts the timer. The badge destroys its own GameObject once the end time
 * passes. A click raises EventButtonClicked with the offer name, which the loader uses to reopen
 * that offer's board. The button listener is added in Start and removed in OnDestroy.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SharesNotification : MonoBehaviour
{
    #region events
    /// <summary>
    /// Carries the offer name given to Init.
    /// </summary>
    public event Action<string> EventButtonClicked;
    #endregion

    #region editor
    [SerializeField]
    private Button m_button = null;
    [SerializeField]
    private Image m_image = null;
    [SerializeField]
    private Text m_text = null;
    #endregion

    #region variables
    private DateTime m_endTime;
    private string m_sharesName;

    private readonly WaitForSeconds m_waitForSecond = new WaitForSeconds(1);
    private readonly WaitForSeconds m_waitForMinute = new WaitForSeconds(60);

    private string m_daysText = string.Empty;
    private string m_hoursText = string.Empty;
    private string m_minutesText = string.Empty;
    private string m_secondsText = string.Empty;
    #endregion

    public void Init(Sprite sprite, DateTime endTime, string sharesName)
    {
        m_daysText = "DaysShort".Translate();
        m_hoursText = "HoursShort".Translate();
        m_minutesText = "MinutesShort".Translate();
        m_secondsText = "SecondsShort".Translate();

        // A null sprite clears the override, so the Image falls back to its own sprite.
        m_image.overrideSprite = sprite;
        m_endTime = endTime;
        m_sharesName = sharesName;
        StartCoroutine(UpdateTimer());
    }

    #region unity
    protected void Awake()
    {
    }

    protected void Start()
    {
        m_button.onClick.AddListener(OnButtonClicked);
    }

    protected void OnDestroy()
    {
        m_button.onClick.RemoveListener(OnButtonClicked);
    }

    protected void Reset()
    {
        m_button = null;
        m_image = null;
        m_text = null;
    }
    #endregion

    /// <summary>
    /// Uses the same rules as the board timer: days, hours and minutes refreshed each minute while
    /// more than a day remains, then hours, minutes and seconds each second.
    /// </summary>
    protected IEnumerator UpdateTimer()
    {
        while (true)
        {
            var timeLeft = m_endTime - System.DateTime.Now;
            if (timeLeft.TotalSeconds < 0)
            {
                Destroy(gameObject);
                yield break;
            }

            if (timeLeft.Days > 0)
            {
                m_text.text = string.Format("{0:00}{3}:{1:00}{4}:{2:00}{5}", timeLeft.Days, timeLeft.Hours, timeLeft.Minutes, m_daysText, m_hoursText, m_minutesText);
                yield return m_waitForMinute;
            }
            else
            {
                m_text.text = string.Format("{0:00}{3}:{1:00}{4}:{2:00}{5}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds, m_hoursText, m_minutesText, m_secondsText);
                yield return m_waitForSecond;
            }
        }
    }

    private void OnButtonClicked()
    {
        EventButtonClicked.SafeInvoke(m_sharesName);
    }
}
