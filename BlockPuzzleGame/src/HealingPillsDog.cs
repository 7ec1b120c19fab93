/*
 * The dog-side receiver for the pill-healing tools. It plays the mouth animations and shows or
 * hides the thermometer and compress objects picked by the animal's age. It then reports to
 * HealingPillsController so the progress bar moves.
 */
using UnityEngine;

public class HealingPillsDog : MonoBehaviour
{
    [SerializeField] private HealingPillAnimalController animalController;

    [SerializeField] private GameObject[] m_Termometr = null;
    [SerializeField] private GameObject[] m_Compress = null;

    private int index = 0;

    // Use this for initialization
    private void Awake()
    {
        // The integer value of the age enum indexes m_Termometr and m_Compress, so each array
        // needs an entry for every age value.
        index = (int) SingletonManual<MainManager>.Instance.AnimalInfo.AnimalAge;
    }

    public void OpenMouth()
    {
        animalController.AnimalAnimator.SetBool("Start", true);
        animalController.AnimalAnimator.SetBool("Stop", false);
        animalController.AnimalAnimator.Play("Pill_OpenMouth");
    }

    public void CloseMouth()
    {
        animalController.AnimalAnimator.SetBool("Start", false);
        animalController.AnimalAnimator.SetBool("Stop", true);
        animalController.AnimalAnimator.Play("Pill_CloseMouth");
    }

    public void SetCompress()
    {
        m_Compress[index].SetActive(true);
        // Showing the compress starts the bar fill to 0.2. The controller hides the compress again
        // through UnsetCompress when that fill ends.
        HealingPillsController.runtime.SetCompressComplete();
    }

    public void UnsetCompress()
    {
        m_Compress[index].SetActive(false);
    }



    public void SetTermometr()
    {
        m_Termometr[index].SetActive(true);
        HealingPillsController.runtime.SetTermometrComplete();
    }

    public void UnsetTermometr()
    {
        m_Termometr[index].SetActive(false);
    }


}
