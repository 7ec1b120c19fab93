/*
 * Shows one food slot: SetFood(info, count) fills and activates it, and SetInactive empties it
 * back to the plus icon. The parameterless SetFood is the click action. It feeds the slot's food
 * to the animal when the slot is active, or raises OnNeedOpenShop when it is empty. While enabled
 * it tracks food counts and empties itself when its food runs out.
 */
using WelmeTix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HumanFoodItemUI : MonoBehaviour
{
    [SerializeField]
    private GameObject m_plusIcon;

    [SerializeField]
    private Button m_actionButton;

    [SerializeField]
    private Image m_humanFood;

    [SerializeField]
    private Text m_humanFoodCount;

    public UnityEvent OnNeedOpenShop;

    /// <summary>
    /// True while the slot shows a food; gates both the click action and count updates.
    /// </summary>
    private bool m_isActivatedItem;

    /// <summary>
    /// Kept after SetInactive; HumanFoodPanelUI compares it to decide whether to unload assets.
    /// </summary>
    public FoodType FoodShopItemType { get; private set; }

    public void SetFood(FoodShopItemInfo info, int count)
    {
        FoodShopItemType = info.FoodType;
        m_humanFood.sprite = info.Icon;
        m_humanFoodCount.text = count.ToString();
        SetActive();
    }

    /// <summary>
    /// Clears only the sprite; the slot's active state and food type stay.
    /// </summary>
    public void ResetFood()
    {
        m_humanFood.sprite = null;
    }

    public void SetFood()
    {
        if (m_isActivatedItem)
        {
            SingletonManual<MainManager>.Instance.PlayerAnimal.GetBehaviour<AnimalBehaviourFood>(AnimalBehaviourType.Food).SetAnimalFood(FoodShopItemType);
        }
        else
        {
            // While VideoMaker.IsRecording is set, a click on an empty slot does nothing.
            if (VideoMaker.IsRecording)
            {
                return;
            }
            OnNeedOpenShop.Invoke();
        }
    }

    public void SetActive()
    {
        SetActiveInner(true);
    }

    public void SetInactive()
    {
        m_humanFood.sprite = null;
        SetActiveInner(false);
    }

    protected void OnEnable()
    {
        SingletonManual<MainManager>.Instance.AnimalInfo.EventFoodCountChanged += OnFoodChanged;
    }

    protected void OnDisable()
    {
        SingletonManual<MainManager>.Instance.AnimalInfo.EventFoodCountChanged -= OnFoodChanged;
    }

    private void SetActiveInner(bool isActive)
    {
        m_isActivatedItem = isActive;
        m_plusIcon.gameObject.SetActive(!isActive);
        m_humanFood.gameObject.SetActive(isActive);
        m_humanFoodCount.transform.parent.gameObject.SetActive(isActive);
    }

    private void OnFoodChanged(FoodType foodType, int count)
    {
        // Inactive slots ignore updates, even for the food type they last held.
        if (FoodShopItemType != foodType || !m_isActivatedItem)
        {
            return;
        }

        m_humanFoodCount.text = count.ToString();
        if (count <= 0)
        {
            SetInactive();
        }
    }
}
