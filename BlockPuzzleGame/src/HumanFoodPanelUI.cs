/*
 * Rebuilds the human food panel each time it is enabled. Every slot is emptied, then up to three
 * food types that the animal owns and has selected fill the slots, in BalanceManager order.
 * SetDogFood starts the animal's feed behaviour. Unused assets are unloaded after a rebuild that
 * changed a slot's food or left a slot empty, except before Start has run.
 */
using WelmeTix;
using UnityEngine;

public class HumanFoodPanelUI : MonoBehaviour
{

    [SerializeField]
    private HumanFoodItemUI[] m_humanFoodItems;

    /// <summary>
    /// Set in Start; on first activation OnEnable runs before Start, so that first rebuild skips
    /// unloading.
    /// </summary>
    private bool m_isStarted;

    public void SetDogFood()
    {
        SingletonManual<MainManager>.Instance.PlayerAnimal.StartNewBehaviour(AnimalBehaviourType.HappinesFeed);
    }

    protected void Start()
    {
        m_isStarted = true;
    }

    protected void OnEnable()
    {
        Initialize();
    }

    private void ResetView()
    {
        foreach (var item in m_humanFoodItems)
        {
            item.SetInactive();
        }
    }

    private void Initialize()
    {
        ResetView();
        var index = 0;
        var isNeedReloadResources = false;

        var animInfo = SingletonManual<MainManager>.Instance.AnimalInfo;
        foreach (FoodType type in SingletonGameObjectManual<BalanceManager>.Instance.FoodTypes)
        {
            var count = animInfo[type];
            if (count <= 0)
            {
                continue;
            }
            
            if (!SingletonManual<MainManager>.Instance.AnimalInfo.IsFoodSelected(type))
            {
                continue;
            }

            // index stays below 3 here, so m_humanFoodItems needs at least three entries.
            var item = m_humanFoodItems[index];

            // A slot that held a different food type, kept from before SetInactive, means its old
            // icon may now be unused.
            isNeedReloadResources |= item.FoodShopItemType != type;
            var foodItemInfo = SingletonGameObjectManual<BalanceManager>.Instance.ShopBalance.LoadFoodShopInfo(type);
            item.SetFood(foodItemInfo, count);
            index++;
            // With all three slots filled, the method returns here and never reaches the unload
            // step.
            if (index >= 3)
            {
                return;
            }
        }
        // Fewer than three foods leave a slot empty, so its old icon may be unused. Example: two
        // eligible foods give index 2 and force the unload.
        isNeedReloadResources |= index < 3;

        if (m_isStarted)
        {
            if (isNeedReloadResources)
            {
                Resources.UnloadUnusedAssets();
            }
        }
    }

    private void CheckTutorial()
    {
        if (TutorialManager.GetFirstStateNotComplete(TutorialGroupType.MainButtons) !=
            TutorialStateType.None)
        {
            return;
        }

        if (!TutorialManager.CheckStateComplete(TutorialStateType.T_12_1) ||
            !TutorialManager.CheckStateComplete(TutorialStateType.T_12_2))
        {
            return;
        }

        var state = TutorialManager.GetFirstStateNotComplete(TutorialGroupType.HumanFood);
        if (state == TutorialStateType.None)
        {
            return;
        }

        if (state == TutorialStateType.T_13)
        {
            gameObject.GetComponent<PanelAnimationUI>().ShowAndFixed();

            TutorialManager.TutorialTarget = m_humanFoodItems[0].transform;
        }

        TutorialManager.LoadTutorialState(TutorialGroupType.HumanFood, CheckTutorial);
    }
}
