/*
 * Fades out the first two child objects in turn when the player animal raises HideFoodStep1 and
 * then HideFoodStep2, and deactivates each one once faded. The listener is attached in Awake and
 * removed when step 2 arrives.
 */
using System.Collections;
using UnityEngine;

public class HumanFoodEating : MonoBehaviour
{
    Transform first;
    Transform second;

    private void Awake()
    {
        // Needs at least two children: index 0 is faded on step 1 and index 1 on step 2.
        first = transform.GetChild(0);
        second = transform.GetChild(1);
        
        WelmeTix.SingletonManual<MainManager>.Instance.PlayerAnimal.Animal.AnimalEvents.Listener.AddListener(HideFood);
    }

    void HideFood(AnimalEventType animEvent)
    {
        if (animEvent == AnimalEventType.HideFoodStep1)
        {
            HideFirst();
        }
        else if (animEvent == AnimalEventType.HideFoodStep2)
        {
            HideSecond();
        }
    }

    void HideFirst()
    {
        StartCoroutine(FadeTo(first, 0.0f, 1.0f));
    }

    void HideSecond()
    {
        WelmeTix.SingletonManual<MainManager>.Instance.PlayerAnimal.Animal.AnimalEvents.Listener.RemoveListener(HideFood);
        StartCoroutine(FadeTo(second, 0.0f, 1.0f));
    }

    /// <summary>
    /// Lerps the material alpha from its current value toward aValue over about aTime seconds and
    /// forces RGB to white. With aTime 1 and 0.02 s frames, t reaches 1 after 50 frames; the last
    /// alpha set stays just above aValue, and then the object is deactivated.
    /// </summary>
    IEnumerator FadeTo(Transform hideObject, float aValue, float aTime)
    {
        Renderer renderer = hideObject.GetComponent<Renderer>();
        float alpha = renderer.material.color.a;
        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / aTime)
        {
            Color newColor = new Color(1, 1, 1, Mathf.Lerp(alpha, aValue, t));
            renderer.material.color = newColor;
            yield return null;
        }

        hideObject.gameObject.SetActive(false);
    }
}
