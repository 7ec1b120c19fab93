/*
 * Shop slot for a potion, built on ExtraShopItem with a coin price and ExtraType Potion. As a
 * sellable item Buy spends coins and adds one to the potion count. As an owned item Select applies
 * the potion's effect to the animal and then removes one from the count. CanSelect and
 * IsAvailableForAnimal decide which potions fit the animal's age state. The "age is permanent"
 * flag in the profile lets the permanent-age potions and TransformCancel lock and unlock age
 * changes. When an unavailable potion is clicked, ClickSelect explains why on a message board. The
 * count badge follows EventPotionCountChanged, subscribed in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeTix;
using System;

public class PotionShopItem : ExtraShopItem
{
    [SerializeField]
    private GameObject m_countRoot = null;

    [SerializeField]
    private Text m_countText = null;

    private int m_count = 0;
    
    public PotionType PotionType { get; private set; }

    public Sprite Sprite
    {
        get
        {
            return m_icon.overrideSprite;
        }
    }

    public int Count
    {
        get
        {
            return m_count;
        }
        set
        {
            // The badge is hidden when the count is 0 and otherwise shows the number.
            m_count = value;
            if (value != 0)
            {
                m_countText.text = value.ToString();
                m_countRoot.SetActive(true);
            } else {
                m_countRoot.SetActive(false);
            }
        }
    }

    public string DescriptionCaption { get; private set; }
    public string Description { get; private set; }
    
    public override bool IsItemAvailable
    {
        get
        {
            return base.IsItemAvailable;
        }
        set
        {
            base.IsItemAvailable = value;
            // The button stays clickable even when unavailable, so ClickSelect can still run and
            // show its message; only the icon is dimmed.
            m_button.interactable = true;
        }
    }

    public override bool IsAvailable()
    {
        // Sellable potions can always be bought; the age rules below apply only to owned ones.
        if (IsSellable)
        {
            return true;
        }

        return IsAvailableForAnimal();
    }

    public bool IsAvailableForAnimal()
    {
        // With age not fixed, every potion fits. With age fixed, a non-permanent age transform
        // doesn't fit. A permanent one fits only if it targets an age other than the current one.
        if (!Profile.Instance.AnimalInfoSettings.IsAgePermanent)
        {
            return true;
        }
        if (!PotionType.IsAgeTransform())
        {
            return true;
        }
        if (!PotionType.IsPermanentAgeTransform())
        {
            return false;
        }

        AnimalAge needAge = PotionType.PermanentToAge();
        return needAge != MainManager.Instance.AnimalInfo.AnimalAge;
    }

    public void Init(Sprite icon, bool isSellable, int count, int price, string caption, string description, PotionType potionType)
    {
        // This passes through the coin-price overload, which sets IsSellable true; the next line
        // then replaces it with the caller's value.
        Init(icon, price, ExtraItemType.Potion);

        IsSellable = isSellable;
        Count = count;

        PotionType = potionType;

        DescriptionCaption = caption;
        Description = description;
    }

    public override void Buy()
    {
        base.Buy();

        // Base Buy does nothing; coins are spent, then the owned count rises, which fires
        // EventPotionCountChanged.
        MainManager.Instance.AccountInfo.SpendCoins(Price, CoinSpendType.BuyPotion, PotionType.ToString());

        MainManager.Instance.AnimalInfo[PotionType] = MainManager.Instance.AnimalInfo[PotionType] + 1;
    }

    public override void Select()
    {
        switch (PotionType)
        {
            case PotionType.HappinessHalf:
                float sleepHappiness = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Sleep);
                // Example: sleep happiness 0.7 plus 0.5 is clamped to 1.0.
                sleepHappiness = Mathf.Clamp(sleepHappiness + 0.5f, 0.0f, 1.0f);
                MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, sleepHappiness);
                break;
            case PotionType.HappinessFull:
                MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Sleep, 1.0f);
                break;
            case PotionType.TransformAgeUp:
                Singleton<ExperienceManager>.Instance.ForceSetAge(GetTransformAge());
                break;
            case PotionType.TransformAgeDown:
                Singleton<ExperienceManager>.Instance.ForceSetAge(GetTransformAge());
                break;
            case PotionType.TransformAgePermanentPuppy:
            case PotionType.TransformAgePermanentTeenager:
            case PotionType.TransformAgePermanentAdult:
            case PotionType.TransformAgePermanentOld:
                // The age is forced only when it differs from the target, but the age is marked
                // permanent in every case, even if it already matched.
                if (MainManager.Instance.AnimalInfo.AnimalAge != PotionType.PermanentToAge())
                {
                    Singleton<ExperienceManager>.Instance.ForceSetAge(GetTransformAge());
                }
                Profile.Instance.AnimalInfoSettings.IsAgePermanent = true;
                break;
            case PotionType.TransformCancel:
                Profile.Instance.AnimalInfoSettings.IsAgePermanent = false;
                break;
            case PotionType.ChangeSkin:
                AnimalInfo animalInfo = MainManager.Instance.AnimalInfo;
                AnimalSkinType newSkin;
                int rnd;
                // Keeps drawing random skins until one differs from the current skin, so SkinTypes
                // must hold at least one other skin for the loop to end.
                do {
                    rnd = RandomUtils.GetRangeEx(0, SingletonGameObjectManual<BalanceManager>.Instance.SkinTypes.Length);
                    newSkin = SingletonGameObjectManual<BalanceManager>.Instance.SkinTypes[rnd];
                } while (newSkin == MainManager.Instance.AnimalInfo.AnimalSkinType);

                AnimalIdentifier animal = MainManager.Instance.PlayerAnimal.Animal;
                // The model is re-dressed with the new skin before the stored skin type changes.
                DressingController.ChangeSkin(animalInfo.AnimalAge, newSkin, animal);

                MainManager.Instance.AnimalInfo.AnimalSkinType = newSkin;
                break;
            case PotionType.HealDisease:
                MainManager.Instance.AnimalInfo.HealDisease();
                break;
        }

        // Each use consumes one potion whatever the type, including types with no case above.
        MainManager.Instance.AnimalInfo[PotionType] = MainManager.Instance.AnimalInfo[PotionType] - 1;
    }

    public void ClickSelect()
    {
        // Runs only for unavailable potions, to explain why the click did nothing. Permanent-age
        // potions show the "permanent active" board; up and down potions show the "cancel" board.
        // Both boards point to TransformCancel.
        if (IsItemAvailable)
        {
            return;
        }

        switch (PotionType)
        {
            case PotionType.TransformAgePermanentPuppy:
            case PotionType.TransformAgePermanentTeenager:
            case PotionType.TransformAgePermanentAdult:
            case PotionType.TransformAgePermanentOld:
                SingletonManual<MessageBoardManager>.Instance.Show(
                    MessageBoardType.PotionPermanentActive, (System.Action)null, null
                    , string.Empty, false, true
                    , PotionType.TransformCancel
                    );
                break;
            case PotionType.TransformAgeUp:
            case PotionType.TransformAgeDown:
                SingletonManual<MessageBoardManager>.Instance.Show(
                    MessageBoardType.PotionPermanentCancel, (System.Action)null, null,
                    string.Empty, false, true, 
                    PotionType.TransformCancel
                    );
                break;
        }
    }

    public override bool CanSelect()
    {
        switch (PotionType)
        {
            case PotionType.HappinessHalf:
            case PotionType.HappinessFull:
            case PotionType.ChangeSkin:
                return true;
            case PotionType.TransformAgePermanentPuppy:
            case PotionType.TransformAgePermanentTeenager:
            case PotionType.TransformAgePermanentAdult:
            case PotionType.TransformAgePermanentOld:
                // A permanent potion can be used when age isn't fixed yet, or when it would move
                // the animal to a different age.
                return !Profile.Instance.AnimalInfoSettings.IsAgePermanent || 
                    MainManager.Instance.AnimalInfo.AnimalAge != GetTransformAge();
            case PotionType.TransformAgeUp:
                {
                    // Stepping up or down is blocked while age is fixed, and also at the oldest or
                    // youngest age.
                    if (Profile.Instance.AnimalInfoSettings.IsAgePermanent)
                    {
                        return false;
                    }
                    return !MainManager.Instance.AnimalInfo.AnimalAge.IsOldest();
                }
            case PotionType.TransformAgeDown:
                {
                    if (Profile.Instance.AnimalInfoSettings.IsAgePermanent)
                    {
                        return false;
                    }
                    return !MainManager.Instance.AnimalInfo.AnimalAge.IsYoungest();
                }
            case PotionType.TransformCancel:
                return Profile.Instance.AnimalInfoSettings.IsAgePermanent;
            case PotionType.HealDisease:
                return MainManager.Instance.AnimalInfo.DiseaseValue.IsDisease();
            default:
                return false;
        }
    }

    public AnimalAge GetTransformAge()
    {
        switch (PotionType)
        {
            case PotionType.TransformAgeUp:
                return MainManager.Instance.AnimalInfo.AnimalAge.NextAge();
            case PotionType.TransformAgeDown:
                return MainManager.Instance.AnimalInfo.AnimalAge.PrevAge();
            case PotionType.TransformAgePermanentPuppy:
            case PotionType.TransformAgePermanentTeenager:
            case PotionType.TransformAgePermanentAdult:
            case PotionType.TransformAgePermanentOld:
                return PotionType.PermanentToAge();
            default:
                // Reached only for potions without an age target; Select and CanSelect call this
                // only for age potions.
                throw new Exception("Try get transform age for non age transformmation potion '" + PotionType + "'");
        }
    }

    protected override void Awake()
    {
        base.Awake();
        MainManager.Instance.AnimalInfo.EventPotionCountChanged += OnPotionCountChanged;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MainManager.Instance.AnimalInfo.EventPotionCountChanged -= OnPotionCountChanged;
    }

    protected override void Reset()
    {
        base.Reset();
        m_countRoot = null;
        m_countText = null;
    }

    /// <summary>
    /// Sellable slots keep their own display, so only owned slots follow count changes.
    /// </summary>
    private void OnPotionCountChanged(PotionType potionType, int newCount)
    {
        if (potionType != PotionType)
            return;
        
        if (IsSellable)
            return;

        Count = newCount;
    }
}
