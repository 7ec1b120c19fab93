using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ExperienceViewControll : MonoBehaviour
{
    [Header("Experience Bar")]
    [SerializeField] private Image m_ExpBack;
    [SerializeField] private Image m_ExpProgress;

    [SerializeField] private Text m_Level;

    [SerializeField] private float m_AddedTime;

    private bool m_isAnimated = false;

    protected void Start()
    {
        m_ExpProgress.fillAmount = m_ExpBack.fillAmount = 0;
        m_ExpBack.fillAmount = m_ExpProgress.fillAmount = ExperienceManager.Instance.GetCurrentExpPercent();
    }

    protected void OnEnable()
    {
        m_ExpBack.fillAmount = m_ExpProgress.fillAmount = ExperienceManager.Instance.GetCurrentExpPercent();

        if (m_isAnimated)
            StartCoroutine(AnimatedAddedExp());

        m_Level.text = ExperienceManager.Instance.AnimalLevel.ToString();
        ExperienceManager.Instance.EventExperienceChanged += ExperienceChanged;
        ExperienceManager.Instance.EventLevelChanged += ExperienceChanged;
    }

    protected void OnDisable()
    {
        ExperienceManager.Instance.EventExperienceChanged -= ExperienceChanged;
        ExperienceManager.Instance.EventLevelChanged -= ExperienceChanged;
    }


    private void ExperienceChanged()
    {
        m_Level.text = ExperienceManager.Instance.AnimalLevel.ToString();
        m_ExpBack.fillAmount = ExperienceManager.Instance.GetCurrentExpPercent();
        if (!m_isAnimated && gameObject.activeSelf)
            StartCoroutine(AnimatedAddedExp());
    }
    
    /// <summary>
    /// Eases the progress fill toward the back fill over roughly m_AddedTime. Each frame covers a
    /// share of the gap that is left, so it slows as it closes in. The fill snaps to the target
    /// when it passes it in either direction or stops moving.
    /// </summary>
    private IEnumerator AnimatedAddedExp()
    {
        m_isAnimated = true;
        // Exact float equality ends the loop once the fill snaps to the target.
        while (m_ExpBack.fillAmount != m_ExpProgress.fillAmount)
        {
            float step = (m_ExpBack.fillAmount - m_ExpProgress.fillAmount) / m_AddedTime;
            float previous = m_ExpProgress.fillAmount;

            m_ExpProgress.fillAmount += step * Time.deltaTime;

            if ((step > 0f) == (m_ExpProgress.fillAmount > m_ExpBack.fillAmount) || (Time.deltaTime > 0f && m_ExpProgress.fillAmount == previous))
                m_ExpProgress.fillAmount = m_ExpBack.fillAmount;
            yield return null;
        }
        m_isAnimated = false;
    }
}
