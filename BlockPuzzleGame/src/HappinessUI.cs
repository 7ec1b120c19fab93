/*
 * Animates one happiness bar for the need chosen in the inspector. On enable it subscribes to
 * happiness changes and pushes the current value at once. Each matching change restarts a
 * coroutine that eases the bar toward the new value. StartHappines starts the behaviour of the
 * same type on the player's animal.
 */
using System.Collections;
using WelmeTix;
using UnityEngine;

public class HappinessUI : MonoBehaviour
{
    [SerializeField]
    private AnimalBehaviourType m_HappinessName;

    [SerializeField]
    private Indicator m_SliderImage;

    private Coroutine m_coroutine;

    public void StartHappines()
    {
        SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(m_HappinessName);
    }

    protected void OnEnable()
    {
        SingletonManual<MainManager>.Instance.AnimalInfo.EventHappinessLevelChanged += OnHappinesLevelChanged;
        var value = SingletonManual<MainManager>.Instance.AnimalInfo.GetHappinessValue(m_HappinessName.ToHappinessType());

        OnHappinesLevelChanged(m_HappinessName.ToHappinessType(), value);
    }

    protected void OnDisable()
    {
        SingletonManual<MainManager>.Instance.AnimalInfo.EventHappinessLevelChanged -= OnHappinesLevelChanged;
    }

    private void OnHappinesLevelChanged(HappinessType hapType, float value)
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (hapType == m_HappinessName.ToHappinessType())
        {
            // Values outside 0–1 are clamped so the bar's target stays in range.
            value = Mathf.Clamp01(value);
            if (m_coroutine != null)
            {
                // Stops the previous easing so two coroutines don't pull the bar toward different
                // targets.
                StopCoroutine(m_coroutine);
            }
            m_coroutine = StartCoroutine(ChangeSliderValue(value));
        }
    }

    private IEnumerator ChangeSliderValue(float value)
    {
        while (Mathf.Abs(value - m_SliderImage.GetCurrent()) > 0.001f)
        {
            // Moves a fraction deltaTime*10 of the remaining gap each frame, about one sixth at 60
            // fps, and stops once within 0.001.
            m_SliderImage.SetProgress(Mathf.Lerp(m_SliderImage.GetCurrent(), value, Time.deltaTime * 10f));
            yield return null;
        }
        yield return null;
    }
}
