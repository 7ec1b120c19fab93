/*
 * Wraps the pet's saved state in Profile.Instance (bones, level, age, disease, happiness,
 * inventories, selected slots and voice keywords) and raises change events when that state
 * changes. Apart from the keyword array and event subscribers, the data lives in the profile, so
 * several AnimalInfo instances would share it. Setters chain into one another: a food count
 * reaching zero deselects the food, feed overflow can set a disease, and leaving a disease grants
 * experience. Shop-order lists in the tutorial settings are updated as items are gained or lost.
 * The "new item" checks combine balance data with the player's maximum level and unlock history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeTix;
using UnityEngine;

public class AnimalInfo {
    /// <summary>
    /// Most setters below return early when the new value equals the stored one, so these events
    /// fire only on real changes.
    /// </summary>
    public event Action<DiseaseState> EventDiseaseValueChanged;

    public event Action<int> EventBonesCountChanged;

    public event Action<AnimalAge> EventAgeChanged;

    public event Action<bool> EventIsClothOwnChanged;

    public event Action<FoodType, int> EventFoodCountChanged;

    public event Action<ToyType, int> EventToyCountChanged;

    public event Action<FoodType> EventSelectedFoodAdded;

    public event Action<FoodType> EventSelectedFoodRemoved;

    public event Action<ToyType> EventSelectedToyAdded;

    public event Action<ToyType> EventSelectedToyRemoved;

    public event Action<PotionType, int> EventPotionCountChanged;

    public event Action<HappinessType, float> EventHappinessLevelChanged;

    public event Action<HappinessType> EventHappinessOverflow;

    /// <summary>
    /// Writing the same count is a no-op; any other value, including a negative one, is stored and
    /// announced.
    /// </summary>
    public int BonesCount {
        get { return Profile.Instance.AnimalInfoSettings.TamabonesCount; }
        set {
            var animalInfoSettings = Profile.Instance.AnimalInfoSettings;
            if (animalInfoSettings.TamabonesCount == value)
                return;

            animalInfoSettings.TamabonesCount = value;
            EventBonesCountChanged.SafeInvoke(value);
        }
    }

    public KeyWordInfo[] KeyWords { get; private set; }

    /// <summary>
    /// Level, max level, send flag, experience, sex, dress and skin below write straight to the
    /// profile and raise no events.
    /// </summary>
    public int AnimalLevel {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalLevel; }
        set { Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalLevel = value; }
    }

    /// <summary>
    /// The item-availability checks compare unlock levels against this value, not against the
    /// current AnimalLevel.
    /// </summary>
    public int MaxAnimalLevel {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.MaxAnimalLevel; }
        set { Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.MaxAnimalLevel = value; }
    }

    public bool NeedSendAnimalLevel {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.NeedSendAnimalLevel; }
        set { Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.NeedSendAnimalLevel = value; }
    }

    public int AnimalExperience {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.Experience; }
        set { Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.Experience = value; }
    }

    /// <summary>
    /// A real age change resets the dress to Base before the age event fires, so listeners already
    /// see the reset dress.
    /// </summary>
    public AnimalAge AnimalAge {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalAge; }
        set {
            var animalBehaviourSettings = Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings;
            if (animalBehaviourSettings.AnimalAge == value)
                return;

            animalBehaviourSettings.AnimalAge = value;
            AnimalDressType = AnimalDressType.Base;
            EventAgeChanged.SafeInvoke(value);
        }
    }

    public AnimalSex AnimalSex {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalSex; }
        set { Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalSex = value; }
    }

    public AnimalDressType AnimalDressType {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalDressType; }
        set { Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalDressType = value; }
    }

    public AnimalSkinType AnimalSkinType {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalSkinType; }
        set { Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.AnimalSkinType = value; }
    }

    /// <summary>
    /// Experience is granted only on a change from a state IsDisease treats as a disease to one it
    /// does not, for example Overeating to Healed; the disease event follows the experience grant.
    /// </summary>
    public DiseaseState DiseaseValue {
        get { return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.DiseaseValue; }
        set {
            var animalBehaviourSettings = Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings;
            if (animalBehaviourSettings.DiseaseValue == value)
                return;

            // Read before the assignment below, because afterwards the old state is gone.
            var wasDisease = animalBehaviourSettings.DiseaseValue.IsDisease();

            animalBehaviourSettings.DiseaseValue = value;

            if (wasDisease && !value.IsDisease()) {
                Singleton<ExperienceManager>.Instance.AddExperience(ExperienceType.Action);
            }
            EventDiseaseValueChanged.SafeInvoke(value);
        }
    }

    /// <summary>
    /// Gates OnHappinessOverflow, so below MinLevelForDisease overflow neither causes disease nor
    /// raises its event.
    /// </summary>
    public bool IsCanDisease {
        get { return AnimalLevel >= BalanceManager.Instance.MinLevelForDisease; }
    }

    /// <summary>
    /// True while at least one selection slot still holds None, meaning AddSelectedFood has a free
    /// slot to fill.
    /// </summary>
    public bool IsCanAddSelectedFood {
        get { return Profile.Instance.AnimalInfoSettings.SelectedFood.Any(t => t == FoodType.None); }
    }

    public bool IsCanAddSelectedToys {
        get { return Profile.Instance.AnimalInfoSettings.SelectedToys.Any(t => t == ToyType.None); }
    }

    /// <summary>
    /// Setting a food count also keeps ShopFoodOrder sorted most-recent-first and drops the food
    /// from the selection when its stock reaches zero.
    /// </summary>
    public int this[FoodType type] {
        get { return Profile.Instance.AnimalInfoSettings.FoodCount[type]; }
        set {
            var prevValue = Profile.Instance.AnimalInfoSettings.FoodCount[type];
            if (prevValue == value)
                return;

            Profile.Instance.AnimalInfoSettings.FoodCount[type] = value;
            var list = Profile.Instance.TutorialSettings.ShopFoodOrder;

            // A first purchase (0 to 3) puts the food at index 0; a count going to 0 removes it;
            // any other change (3 to 5, or 5 to 2) moves it back to index 0.
            if (prevValue == 0) {
                list.Insert(0, type);
            } else if (value == 0) {
                list.Remove(type);

                // Deselection happens before the count event, so listeners of
                // EventFoodCountChanged see the selection already updated.
                if (IsFoodSelected(type)) {
                    RemoveSelectedFood(type);
                }
            } else {
                list.Remove(type);
                list.Insert(0, type);
            }

            EventFoodCountChanged.SafeInvoke(type, value);
        }
    }

    /// <summary>
    /// Toys have no shop order list; the only side effect is deselecting a toy whose count reaches
    /// zero.
    /// </summary>
    public int this[ToyType type] {
        get { return Profile.Instance.AnimalInfoSettings.ToyCount[type]; }
        set {
            var prevValue = Profile.Instance.AnimalInfoSettings.ToyCount[type];
            if (prevValue == value)
                return;

            Profile.Instance.AnimalInfoSettings.ToyCount[type] = value;

            if (value == 0 && IsToySelected(type)) {
                RemoveSelectedToy(type);
            }

            EventToyCountChanged.SafeInvoke(type, value);
        }
    }

    /// <summary>
    /// Gaining a cloth puts it at the front of ShopClothOrder and losing it removes it; the event
    /// carries only the new flag, not which cloth changed.
    /// </summary>
    public bool this[AnimalDressType type] {
        get { return Profile.Instance.AnimalInfoSettings.OwnClothes[type]; }
        set {
            var prevValue = Profile.Instance.AnimalInfoSettings.OwnClothes[type];
            if (prevValue == value)
                return;

            Profile.Instance.AnimalInfoSettings.OwnClothes[type] = value;
            
            if (!prevValue) {
                Profile.Instance.TutorialSettings.ShopClothOrder.Insert(0, type);
            } else {
                Profile.Instance.TutorialSettings.ShopClothOrder.Remove(type);
            }

            EventIsClothOwnChanged.SafeInvoke(value);
        }
    }

    /// <summary>
    /// Potions enter ShopPotionOrder on the first unit and leave it at zero; a change between two
    /// non-zero counts leaves the order as it is.
    /// </summary>
    public int this[PotionType type] {
        get { return Profile.Instance.AnimalInfoSettings.PotionCount[type]; }
        set {
            var prevValue = Profile.Instance.AnimalInfoSettings.PotionCount[type];

            if (prevValue == value)
                return;

            Profile.Instance.AnimalInfoSettings.PotionCount[type] = value;

            if (prevValue == 0) {
                Profile.Instance.TutorialSettings.ShopPotionOrder.Insert(0, type);
            } else if (value == 0) {
                Profile.Instance.TutorialSettings.ShopPotionOrder.Remove(type);
            }

            EventPotionCountChanged.SafeInvoke(type, value);
        }
    }

    /// <summary>
    /// The constructor reads from Profile.Instance, not from the profile argument. The array is
    /// sized by KeyWordTypes.Length while slots 0 to 16 are filled by hand, so that length must be
    /// at least 17.
    /// </summary>
    public AnimalInfo(Profile profile) {
        var animalInfoSettings = Profile.Instance.AnimalInfoSettings;
        KeyWords = new KeyWordInfo[BalanceManager.Instance.KeyWordTypes.Length];
        KeyWords[0] = new KeyWordInfo { WordType = KeyWordType.Game, UserWord = animalInfoSettings.UserKeyWordGame };
        KeyWords[1] = new KeyWordInfo { WordType = KeyWordType.Night, UserWord = animalInfoSettings.UserKeyWordNight };
        KeyWords[2] = new KeyWordInfo { WordType = KeyWordType.WC, UserWord = animalInfoSettings.UserKeyWordWC };
        KeyWords[3] = new KeyWordInfo { WordType = KeyWordType.Eat, UserWord = animalInfoSettings.UserKeyWordEat };
        KeyWords[4] = new KeyWordInfo { WordType = KeyWordType.Name, UserWord = animalInfoSettings.UserKeyWordName };
        // The Games keyword is backed by the UserKeyWordWalk profile field, the same pairing
        // OnKeyWordChanged uses when saving it.
        KeyWords[5] = new KeyWordInfo { WordType = KeyWordType.Games, UserWord = animalInfoSettings.UserKeyWordWalk };
        KeyWords[6] = new KeyWordInfo { WordType = KeyWordType.Bark, UserWord = animalInfoSettings.UserKeyWordBark };
        KeyWords[7] = new KeyWordInfo { WordType = KeyWordType.SitDown, UserWord = animalInfoSettings.UserKeyWordSitDown };
        KeyWords[8] = new KeyWordInfo { WordType = KeyWordType.GivePaw, UserWord = animalInfoSettings.UserKeyWordGivePaw };
        KeyWords[9] = new KeyWordInfo { WordType = KeyWordType.Somersault, UserWord = animalInfoSettings.UserKeyWordSomersault };
        KeyWords[10] = new KeyWordInfo { WordType = KeyWordType.LieDown, UserWord = animalInfoSettings.UserKeyWordLieDown };
        KeyWords[11] = new KeyWordInfo { WordType = KeyWordType.Dance1, UserWord = animalInfoSettings.UserKeyWordDance1 };
        KeyWords[12] = new KeyWordInfo { WordType = KeyWordType.Dance2, UserWord = animalInfoSettings.UserKeyWordDance2 };
        KeyWords[13] = new KeyWordInfo { WordType = KeyWordType.Dance3, UserWord = animalInfoSettings.UserKeyWordDance3 };
        KeyWords[14] = new KeyWordInfo { WordType = KeyWordType.Dance4, UserWord = animalInfoSettings.UserKeyWordDance4 };
        KeyWords[15] = new KeyWordInfo { WordType = KeyWordType.Dance5, UserWord = animalInfoSettings.UserKeyWordDance5 };
        KeyWords[16] = new KeyWordInfo { WordType = KeyWordType.DanceFull, UserWord = animalInfoSettings.UserKeyWordDanceFull };

        // Each subscription routes user edits through OnKeyWordChanged, which charges bones and
        // saves the word to the profile.
        foreach (var keyWordInfo in KeyWords) {
            keyWordInfo.EventUserWordChanged += OnKeyWordChanged;
        }
    }

    /// <summary>
    /// Indexes by the enum's integer value, so it depends on each KeyWordType sitting at the slot
    /// whose number equals that value in the constructor.
    /// </summary>
    public KeyWordInfo GetKeyWord(KeyWordType keyWordType) {
        return KeyWords[(int)keyWordType];
    }

    /// <summary>
    /// Exact, case-sensitive string match on the first keyword with that user word; returns default
    /// when none matches.
    /// </summary>
    public KeyWordInfo TryGetKeyWord(string keyWord) {
        return KeyWords.FirstOrDefault(t => t.UserWord == keyWord);
    }

    /// <summary>
    /// Fills the first None slot and stops, so the selection order follows the order of additions.
    /// </summary>
    public void AddSelectedFood(FoodType foodType) {
        for (int i = 0; i < Profile.Instance.AnimalInfoSettings.SelectedFood.Length; i++) {
            if (Profile.Instance.AnimalInfoSettings.SelectedFood[i] != FoodType.None)
                continue;

            Profile.Instance.AnimalInfoSettings.SelectedFood[i] = foodType;
            break;
        }
        EventSelectedFoodAdded.SafeInvoke(foodType);
    }

    public void AddSelectedToy(ToyType toyType) {
        for (int i = 0; i < Profile.Instance.AnimalInfoSettings.SelectedToys.Length; i++) {
            if (Profile.Instance.AnimalInfoSettings.SelectedToys[i] != ToyType.None)
                continue;

            Profile.Instance.AnimalInfoSettings.SelectedToys[i] = toyType;
            break;
        }
        EventSelectedToyAdded.SafeInvoke(toyType);
    }

    /// <summary>
    /// Clears only the first slot holding this food and leaves any later duplicate in place.
    /// </summary>
    public void RemoveSelectedFood(FoodType foodType) {
        for (int i = 0; i < Profile.Instance.AnimalInfoSettings.SelectedFood.Length; i++) {
            if (Profile.Instance.AnimalInfoSettings.SelectedFood[i] != foodType)
                continue;
            Profile.Instance.AnimalInfoSettings.SelectedFood[i] = FoodType.None;
            break;
        }
        EventSelectedFoodRemoved.SafeInvoke(foodType);
    }

    public void RemoveSelectedToy(ToyType toyType) {
        for (int i = 0; i < Profile.Instance.AnimalInfoSettings.SelectedToys.Length; i++) {
            if (Profile.Instance.AnimalInfoSettings.SelectedToys[i] != toyType)
                continue;
            Profile.Instance.AnimalInfoSettings.SelectedToys[i] = ToyType.None;
            break;
        }
        EventSelectedToyRemoved.SafeInvoke(toyType);
    }

    /// <summary>
    /// True if any slot holds the food, whatever its position.
    /// </summary>
    public bool IsFoodSelected(FoodType foodType) {
        return Profile.Instance.AnimalInfoSettings.SelectedFood.Contains(foodType);
    }

    public bool IsToySelected(ToyType toyType) {
        return Profile.Instance.AnimalInfoSettings.SelectedToys.Contains(toyType);
    }

    /// <summary>
    /// Resets every slot to None without raising EventSelectedFoodRemoved.
    /// </summary>
    public void ClearSelectedFood() {
        for (int i = 0; i < Profile.Instance.AnimalInfoSettings.SelectedFood.Length; i++) {
            Profile.Instance.AnimalInfoSettings.SelectedFood[i] = FoodType.None;
        }
    }

    /// <summary>
    /// Index in ShopFoodOrder: 0 is the most recently changed food, and -1 means it is not in the
    /// list.
    /// </summary>
    public int GetFoodOrder(FoodType foodType) {
        return Profile.Instance.TutorialSettings.ShopFoodOrder.IndexOf(foodType);
    }

    /// <summary>
    /// Returns the slot index of the first slot holding the food, or -1 when it is not selected.
    /// </summary>
    public int GetSelectedFoodOrder(FoodType foodType) {
        for (int i = 0; i < Profile.Instance.AnimalInfoSettings.SelectedFood.Length; i++) {
            if (Profile.Instance.AnimalInfoSettings.SelectedFood[i] == foodType)
                return i;
        }

        return -1;
    }

    public int GetSelectedToyOrder(ToyType toyType) {
        for (int i = 0; i < Profile.Instance.AnimalInfoSettings.SelectedToys.Length; i++) {
            if (Profile.Instance.AnimalInfoSettings.SelectedToys[i] == toyType)
                return i;
        }

        return -1;
    }

    public int GetClothOrder(AnimalDressType clothType) {
        return Profile.Instance.TutorialSettings.ShopClothOrder.IndexOf(clothType);
    }

    public int GetPotionOrder(PotionType potionType) {
        return Profile.Instance.TutorialSettings.ShopPotionOrder.IndexOf(potionType);
    }

    public float GetHappinessValue(HappinessType hapType) {
        return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.GetHappinessValue(hapType);
    }

    /// <summary>
    /// Storing a value also stamps the time for that happiness type, so callers cannot set one
    /// without the other.
    /// </summary>
    public void SetHappinessValue(HappinessType hapType, float value) {
        Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.SetHappinessValue(hapType, value);
        SetHappinessDateTime(hapType);
    }

    /// <summary>
    /// Feed can be stored up to 2, so it is clamped to 1 here to keep the average in 0..1. Example:
    /// play 1, feed 1.6 becomes 1, sleep 0.5, toilet 0.5, giving 3/4 = 0.75.
    /// </summary>
    public float GetAllHapinessValue() {
        var playHap = GetHappinessValue(HappinessType.Play);
        var feedHap = Mathf.Clamp01(GetHappinessValue(HappinessType.Feed));
        var sleepHap = GetHappinessValue(HappinessType.Sleep);
        var toiletHap = GetHappinessValue(HappinessType.Toilet);
        return (playHap + feedHap + sleepHap + toiletHap) / 4;
    }

    public DateTime GetHappinessDateTime(HappinessType hapType) {
        return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.GetHappinessDateTime(hapType);
    }

    public void SetHappinessDateTime(HappinessType hapType) {
        Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.SetHappinessDateTime(hapType);
    }

    public bool IsSleep() {
        return Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.IsSleep;
    }

    public void SetSleep(bool isSleep) {
        Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.IsSleep = isSleep;
    }

    /// <summary>
    /// Curing overeating raises Feed to at least 1 and keeps any higher value; this path uses
    /// SetHappinessValue directly, so EventHappinessLevelChanged is not raised.
    /// </summary>
    public void HealDisease() {
        if (MainManager.Instance.AnimalInfo.DiseaseValue == DiseaseState.Overeating) {
            var feedValue = MainManager.Instance.AnimalInfo.GetHappinessValue(HappinessType.Feed);
            MainManager.Instance.AnimalInfo.SetHappinessValue(HappinessType.Feed, Mathf.Max(feedValue, 1));
        }
        // Going through the DiseaseValue setter grants experience if the previous state was a
        // disease and raises the disease event.
        MainManager.Instance.AnimalInfo.DiseaseValue = DiseaseState.Healed;
    }

    /// <summary>
    /// Does nothing below level 1. Feed is clamped to 0..2 and the other types to 0..1 before
    /// comparing with the stored value.
    /// </summary>
    public void ChangeHappiness(HappinessType type, float value) {
        if (AnimalLevel < 1)
            return;
        var isOverflow = false;
        switch (type) {
            case HappinessType.Feed:
                // Overflow is judged on the raw value before clamping: 2.5 is stored as 2 and
                // flagged as overflow, while exactly 2 is not.
                isOverflow = value > 2f;
                value = Mathf.Clamp(value, 0f, 2f);
                break;
            case HappinessType.Play:
                value = Mathf.Clamp01(value);
                break;
            case HappinessType.Sleep:
                value = Mathf.Clamp01(value);
                break;
            case HappinessType.Toilet:
                value = Mathf.Clamp01(value);
                break;
        }
        var prevValue = GetHappinessValue(type);
        // When the clamped value matches the stored one, nothing is written and no level event
        // fires, but an overflow still reaches OnHappinessOverflow; repeated overfeeding at 2
        // therefore still triggers overeating.
        if (prevValue == value) {
            if (isOverflow) {
                OnHappinessOverflow(type);
            }

            return;
        }
        SetHappinessValue(type, value);
        EventHappinessLevelChanged.SafeInvoke(type, value);
        if (isOverflow) {
            OnHappinessOverflow(type);
        }
    }

    /// <summary>
    /// Returns true at the first room item that is unlocked by level, within MaxAnimalLevel, not
    /// blocked by an inactive shares dependency, and not yet marked unlocked in the tutorial
    /// settings.
    /// </summary>
    public bool IsNewRoomItemAvailable() {
        var roomPropBalance = BalanceManager.Instance.RoomPropBalance;
        var shares = BalanceManager.Instance.SharesBalance;
        foreach (var roomItem in roomPropBalance.Items) {
            // Items with unlock level 0 are skipped, so they never count as new.
            if (roomItem.UnlockLevel == 0)
                continue;

            if (roomItem.UnlockLevel > MaxAnimalLevel)
                continue;

            if (roomItem.IsSharesDependent && !shares.IsSharesActive(roomItem.SharesDependency)) //check is shares active if needed
                continue;

            if (Profile.Instance.TutorialSettings.IsRoomItemUnlocked(roomItem.PropCategory, roomItem.Index)) //have user watched this animation
                continue;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Same checks as the overload above, limited to one category.
    /// </summary>
    public bool IsNewRoomItemAvailable(RoomPropCategory category) {
        var shares = BalanceManager.Instance.SharesBalance;
        foreach (var roomItem in BalanceManager.Instance.RoomPropBalance.Items) {
            if (roomItem.PropCategory != category)
                continue;

            if (roomItem.UnlockLevel == 0)
                continue;

            if (roomItem.UnlockLevel > MaxAnimalLevel)
                continue;

            if (roomItem.IsSharesDependent && !shares.IsSharesActive(roomItem.SharesDependency)) //check is shares active if needed
                continue;

            if (Profile.Instance.TutorialSettings.IsRoomItemUnlocked(roomItem.PropCategory, roomItem.Index)) //have user watched this animation
                continue;

            return true;
        }
        return false;
    }

    /// <summary>
    /// Same rules as for room items, with unlock levels and shares dependencies read from
    /// FoodBalance and unlock history from UnlockedFoodItems.
    /// </summary>
    public bool IsNewFoodItemAvailable() {
        var foodBalance = BalanceManager.Instance.FoodBalance;
        var shares = BalanceManager.Instance.SharesBalance;
        foreach (var foodType in BalanceManager.Instance.FoodTypes) {
            var unlockLevel = foodBalance.GetUnlockLevel(foodType);
            if (unlockLevel == 0)
                continue;

            if (unlockLevel > MaxAnimalLevel)
                continue;

            if (foodBalance.IsSharesDependent(foodType) && !shares.IsSharesActive(foodBalance.GetSharesDependency(foodType))) //check is shares active if needed
                continue;

            if (Profile.Instance.TutorialSettings.UnlockedFoodItems.Contains(foodType)) //have user watched this animation
                continue;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only clothes matching the current age and sex are considered, so an age change can change
    /// the result even with the same level.
    /// </summary>
    public bool IsNewClothItemAvailable() {
        var clothBalance = BalanceManager.Instance.ClothBalance;
        var shares = BalanceManager.Instance.SharesBalance;
        foreach (var clothType in BalanceManager.Instance.ClothTypes) {
            if (clothType.GetAnimalAge() != AnimalAge)
                continue;

            if (clothType.GetAnimalSex() != AnimalSex)
                continue;

            var unlockLevel = BalanceManager.Instance.ClothBalance.GetUnlockLevel(clothType);
            if (unlockLevel == 0)
                continue;

            if (unlockLevel > MaxAnimalLevel)
                continue;

            if (clothBalance.IsSharesDependent(clothType) && !shares.IsSharesActive(clothBalance.GetSharesDependency(clothType))) //check is shares active if needed
                continue;

            if (Profile.Instance.TutorialSettings.UnlockedClothItems.Contains(clothType)) //have user watched this animation
                continue;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Toys are checked only against unlock level and unlock history; no shares dependency is
    /// looked up.
    /// </summary>
    public bool IsNewToyItemAvailable() {
        foreach (var toyType in BalanceManager.Instance.ToyTypes) {
            var unlockLevel = BalanceManager.Instance.ToyBalance.GetUnlockLevel(toyType);
            if (unlockLevel == 0)
                continue;

            if (unlockLevel > MaxAnimalLevel)
                continue;

            if (Profile.Instance.TutorialSettings.UnlockedToyItems.Contains(toyType)) //have user watched this animation
                continue;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Only feed overflow sets a disease, and setting it through DiseaseValue raises the disease
    /// event before the overflow event; other types raise the overflow event alone.
    /// </summary>
    private void OnHappinessOverflow(HappinessType type) {
        if (!IsCanDisease)
            return;

        if (type == HappinessType.Feed) {
            DiseaseValue = DiseaseState.Overeating;
        }
        EventHappinessOverflow.SafeInvoke(type);
    }

    /// <summary>
    /// The keyword price is subtracted from bones first, which raises EventBonesCountChanged, and
    /// then the new word is written to the matching profile field.
    /// </summary>
    private void OnKeyWordChanged(KeyWordInfo info, string newWord) {
        BonesCount -= BalanceManager.Instance.Education.GetKeyWordPrice(info.WordType);
        switch (info.WordType) {
            case KeyWordType.Eat:
                Profile.Instance.AnimalInfoSettings.UserKeyWordEat = newWord;
                break;
            case KeyWordType.Name:
                Profile.Instance.AnimalInfoSettings.UserKeyWordName = newWord;
                break;
            case KeyWordType.Game:
                Profile.Instance.AnimalInfoSettings.UserKeyWordGame = newWord;
                break;
            case KeyWordType.Night:
                Profile.Instance.AnimalInfoSettings.UserKeyWordNight = newWord;
                break;
            case KeyWordType.WC:
                Profile.Instance.AnimalInfoSettings.UserKeyWordWC = newWord;
                break;
            // Games is saved into UserKeyWordWalk, matching the slot the constructor reads it
            // from.
            case KeyWordType.Games:
                Profile.Instance.AnimalInfoSettings.UserKeyWordWalk = newWord;
                break;
            case KeyWordType.Bark:
                Profile.Instance.AnimalInfoSettings.UserKeyWordBark = newWord;
                break;
            case KeyWordType.SitDown:
                Profile.Instance.AnimalInfoSettings.UserKeyWordSitDown = newWord;
                break;
            case KeyWordType.GivePaw:
                Profile.Instance.AnimalInfoSettings.UserKeyWordGivePaw = newWord;
                break;
            case KeyWordType.Somersault:
                Profile.Instance.AnimalInfoSettings.UserKeyWordSomersault =  newWord;
                break;
            case KeyWordType.LieDown:
                Profile.Instance.AnimalInfoSettings.UserKeyWordLieDown = newWord;
                break;
            case KeyWordType.Dance1:
                Profile.Instance.AnimalInfoSettings.UserKeyWordDance1 = newWord;
                break;
            case KeyWordType.Dance2:
                Profile.Instance.AnimalInfoSettings.UserKeyWordDance2 = newWord;
                break;
            case KeyWordType.Dance3:
                Profile.Instance.AnimalInfoSettings.UserKeyWordDance3 = newWord;
                break;
            case KeyWordType.Dance4:
                Profile.Instance.AnimalInfoSettings.UserKeyWordDance4 = newWord;
                break;
            case KeyWordType.Dance5:
                Profile.Instance.AnimalInfoSettings.UserKeyWordDance5 = newWord;
                break;
            case KeyWordType.DanceFull:
                Profile.Instance.AnimalInfoSettings.UserKeyWordDanceFull = newWord;
                break;
            // Reached only for a word type without a case here; by this point the bones have
            // already been deducted.
            default:
                throw new Exception("OnKeyWordChanged with unknown word type '" + info.WordType + "'");
        }
    }
}
