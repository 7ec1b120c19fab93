using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Информация о графе и прогрессе в туториале.
/// </summary>
public class TutorialSettings
{
    /// <summary>
    /// По умолчанию животного не существует.
    /// </summary>
    public const bool DefaultIsAnimalCreated = false;

    /// <summary>
    /// По умолчанию исследование слов не закончено.
    /// </summary>
    public const bool DefaultIsWordEducationCompleted = false;

    /// <summary>
    /// По умолчанию сообщение о болезни будет появляться при после исследований.
    /// </summary>
    public const bool DefaultShowPostDiseaseMessage = true;

    /// <summary>
    /// По умолчанию предупреждение о мертвом углу будет показано.
    /// </summary>
    public const bool DefaultIsNeedShowPhoneAngleWarning = true;

    /// <summary>
    ///  По умолчанию предупреждение об отсутвие слов должно появиться.
    /// </summary>
    public const bool DefaultIsNeedShowEducationWarning = true;

    /// <summary>
    ///  По умолчанию собщение с оценкой ставки нужно показать.
    /// </summary>
    public const bool DefaultIsNeedShowStoreRateMessage = true;

    /// <summary>
    /// По умолчанию счет неудачных попыток tail-flip равен 0.
    /// </summary>
    public const int DefaultSomersaultRateTriesCount = 0;

    /// <summary>
    /// По умолчанию счет неудачных попыток give-paw равен трем.
    /// </summary>
    public const int DefaultGivePawRateTriesCount = 3;

    /// <summary>
    /// По умолчанию счет неудачных попыток lick равен трем.
    /// </summary>
    public const int DefaultLickRateTriesCount = 3;

    /// <summary>
    /// По умолчанию выводить сообщение о отказе в ходе срочной тренировке разрешено.
    /// </summary>
    public const bool DefaultIsNeedShowEducationDenial = true;

    /// <summary>
    /// По умолчанию выводить сообщении о отказе в ходе строчного занятий разрешено.
    /// </summary>
    public const bool DefaultIsNeedShowPlayDenial = true;

    /// <summary>
    /// По умолчанию выводить сообщении о отказе в ходе включения оповещений разрешено.
    /// </summary>
    public const bool DefaultIsNeedShowNotificationDenial = true;

    /// <summary>
    /// По умолчанию выводить сообщении о отказе в ходе включения микрофона разрешено.
    /// </summary>
    public const bool DefaultIsNeedShowVideoPermissionDenial = true;

    /// <summary>
    /// По умолчанию выводить сообщении о отказе в ходе включения хранилища разрешено.
    /// </summary>
    public const bool DefaultIsNeedShowPhotoPermissionDenial = true;

    /// <summary>
    /// По умолчанию выводить сообщении о отказе в ходе включения камеры разрешено.
    /// </summary>
    public const bool DefaultIsNeedShowCameraPermissionDenial = true;

    /// <summary>
    /// По умолчанию счетчик заказов из еды пуст.
    /// </summary>
    public const int DefaultShopFoodOrderCount = 0;

    /// <summary>
    /// По умолчанию счетчик заказов из во одежде пуст.
    /// </summary>
    public const int DefaultShopClothOrderCount = 0;

    /// <summary>
    /// По умолчанию счетчик заказов из во снадобий пуст.
    /// </summary>
    public const int DefaultShopPotionOrderCount = 0;

    /// <summary>
    /// По умолчанию счетчик открытых предметов в магазине равен 0.
    /// </summary>
    public const int DefaultOpenedItemsCount = 0;

    /// <summary>
    /// По умолчанию во избежание спама количество показов за один левел равно 0.
    /// </summary>
    public const int DefaultSharesShownCount = 0;

    /// <summary>
    /// По умолчанию количество открытых предметов в комнате равно 0.
    /// </summary>
    public const int DefaultRoomItemCount = 0;

    /// <summary>
    /// Dictionaries are stored as index-paired keys, for example "SharesShownLevelKey0" holds the
    /// string key and "SharesShownLevelValue0" holds its value.
    /// </summary>
    private const string KeyPrefix = "Key";
    private const string ValuePrefix = "Value";

    private const string IsAnimalCreatedName = "IsAnimalCreated";
    private const string IsWordEducationCompletedName = "IsNurseryEducationCompleted";
    public const string ShowPostDiseaseMessageName = "ShowPostDiseaseMessage";
    public const string IsNeedShowPhoneAngleWarningName = "IsNeedShowPhoneAngleWarning";
    public const string IsNeedShowEducationWarningName = "IsNeedShowEducationWarning";
    public const string IsNeedShowStoreRateMessageName = "IsNeedShowStoreRateMessage";
    public const string SomersaultRateTriesCountName = "SomersaultRateTriesCount";
    public const string GivePawRateTriesCountName = "GivePawRateTriesCount";
    public const string LickRateTriesCountName = "LickRateTriesCount";
    public const string IsNeedShowEducationDenialName = "IsNeedShowEducationDenial";
    public const string IsNeedShowPlayDenialName = "IsNeedShowPlayDenial";
    public const string IsNeedShowNotificationPermissionDenialName = "IsNeedShowNotificationPermissionDenial";
    public const string IsNeedShowVideoPermissionDenialName = "IsNeedShowVideoPermissionDenial";
    public const string IsNeedShowPhotoPermissionDenialName = "IsNeedShowPhotoPermissionDenial";
    public const string IsNeedShowCameraPermissionDenialName = "IsNeedShowCameraPermissionDenial";
    /// <summary>
    /// One boolean key per dress type, for example "NewAnimalDresses_&lt;dress&gt;".
    /// </summary>
    private const string NewAnimalDressesPrefix = "NewAnimalDresses_";
    /// <summary>
    /// List counts use prefix plus "Count", for example "ShopFoodOrderCount", and items use prefix
    /// plus index, for example "ShopFoodOrder0".
    /// </summary>
    private const string CountPostfix = "Count";
    private const string ShopFoodOrderPrefix = "ShopFoodOrder";
    private const string RoomItemPrefix = "RoomItem";
    private const string ShopClothOrderPrefix = "ShopClothOrder";
    private const string ShopPotionOrderPrefix = "ShopPotionOrder";
    private const string UnlockedFoodItemsPrefix = "UnlockedFoodItems";
    private const string UnlockedClothItemsPrefix = "UnlockedClothItems";
    private const string UnlockedToyItemsPrefix = "UnlockedToyItems";
    private const string SharesShownLevelPrefix = "SharesShownLevel";
    private const string SharesShownTimePrefix = "SharesShownTime";
    private const string SharesAcceptTimePrefix = "SharesAcceptTime";

    /// <summary>
    /// All collections start empty. TutorialInfos stays empty until Load fills it with every state.
    /// </summary>
    public TutorialSettings()
    {
        NewAnimalDresses = new List<AnimalDressType>();
        ShopFoodOrder = new List<FoodType>();
        ShopClothOrder = new List<AnimalDressType>();
        ShopPotionOrder = new List<PotionType>();
        TutorialInfos = new Dictionary<TutorialStateType, bool>();
        UnlockedFoodItems = new List<FoodType>();
        UnlockedClothItems = new List<AnimalDressType>();
        UnlockedToyItems = new List<ToyType>();
        SharesShownLevel = new Dictionary<string, int>();
        SharesShownTime = new Dictionary<string, DateTime>();
        SharesAcceptTime = new Dictionary<string, DateTime>();
        UnlockedRoomItems = new List<int>();
    }

    /// <summary>
    /// Создан ли зверушка, когда заходишь в игру. True - да, создан. False - нет не создан.
    /// Значние по умолчанию - ложь. 
    /// </summary>
    public bool IsAnimalCreated { get; set; }

    /// <summary>
    /// Завершил ли игрок процесс обучения слов? True - да, завершил. False - нет не завершил.
    /// Значние по умолчанию - ложь. 
    /// </summary>
    public bool IsNurseryEducationCompleted { get; set; }

    /// Спрашивали ли хоть раз при старте игры доступ к каналу звука?
    public bool IsAudioPermissionAsked { get; set; }

    /// <summary>
    /// Спрашивали ли хоть раз при старте игры доступ к хранилищу?
    /// </summary>
    public bool IsPhotoPermissionAsked { get; set; }

    /// <summary>
    /// Спрашивали ли хоть раз при старте игры доступ к камере?
    /// </summary>
    public bool IsCameraPermissionAsked { get; set; }

    /// <summary>
    /// Необходимо ли показывать сообщении о мертвом углу? True - да, нужно. False - нет, не нужно. По умолчанию - да.
    /// Таким образом, можно определить, что это первый запуск программы и необходимо вывести сообщение.
    /// </summary>
    public bool IsNeedShowPhoneAngleWarning { get; set; }

    /// <summary>
    /// Необходимо ли показывать сообщения о пропущенных словах? True - да, нужно. False - нет, не нужно. По умолчанию - да.
    /// Таким образом, можно определить, что это первый запуск программы и необходимо вывести сообщение.
    /// </summary>
    public bool IsNeedShowEducationWarning { get; set; }

    /// <summary>
    /// Необходимо ли показывать сообщение с оценкой ставки? True - да, нужно. False - нет, не нужно. По умолчанию да.
    /// </summary>
    public bool IsNeedShowStoreRateMessage { get; set; }

    /// <summary>
    /// Счетчик попыток tail-flip.
    /// </summary>
    public int SomersaultRateTriesCount { get; set; }

    /// <summary>
    /// Счетчик попыток give-paw.
    /// </summary>
    public int GivePawRateTriesCount { get; set; }

    /// <summary>
    /// Счетчик попыток lick.
    /// </summary>
    public int LickRateTriesCount { get; set; }

    /// <summary>
    /// Выводить сообщение о препядствии в ходе срочной тренировке.
    /// </summary>
    public bool IsNeedShowEducationDenial { get; set; }

    /// <summary>
    /// Выводить сообщение о препядствии в ходе строчного занятий.
    /// </summary>
    public bool IsNeedShowPlayDenial { get; set; }

    /// <summary>
    /// Выводить сообщение о препядствии в ходе включения оповещений.
    /// </summary>
    public bool IsNeedShowNotificationPermissionDenial { get; set; }

    /// <summary>
    /// Выводить сообщение о препядствии в ходе включения микрофона.
    /// </summary>
    public bool IsNeedShowVideoPermissionDenial { get; set; }

    /// <summary>
    /// Выводить сообщение о препядствии в ходе включения хранилища.
    /// </summary>
    public bool IsNeedShowPhotoPermissionDenial { get; set; }

    /// <summary>
    /// Выводить сообщение о препядствии в ходе включения камеры.
    /// </summary>
    public bool IsNeedShowCameraPermissionDenial { get; set; }

    /// <summary>
    /// Активен ли шаг в туториале.
    /// </summary>
    /// <param name="type">Тип состояния в туториале.</param>
    /// <returns>True активен, False не активен.</returns>
    public bool this[TutorialStateType type]
    {
        get
        {
            // Throws KeyNotFoundException before Load has run, because only Load adds the states.
            return TutorialInfos[type];
        }

        set
        {
            // The current value is read first, so a state absent from TutorialInfos throws here
            // instead of being added.
            var isActive = TutorialInfos[type];

            if(isActive == value)
            {
                return;
            }

            TutorialInfos[type] = value;
        }
    }

    /// <summary>
    /// Все новые items, которые получит игрок.
    /// Важно знать! После обработки списка через контроллер он должен сделать Clear, чтобы в него не лез мусор.
    /// </summary>
    public List<AnimalDressType> NewAnimalDresses { get; private set; }

    /// <summary>
    /// Заказы за последнее время в порядке их размещения.
    /// </summary>
    public List<FoodType> ShopFoodOrder { get; private set; }
    public List<AnimalDressType> ShopClothOrder { get; private set; }
    public List<PotionType> ShopPotionOrder { get; private set; }

    /// <summary>
    /// Все разблокированные предметы в еде, одежде и игрушках.
    /// Только для показов.
    /// </summary>
    public List<FoodType> UnlockedFoodItems { get; private set; }
    public List<AnimalDressType> UnlockedClothItems { get; private set; }
    public List<ToyType> UnlockedToyItems { get; private set; }

    /// <summary>
    /// Сколько раз был показан конкретный методом левел в одной сессии. Сделано дабы пресечь спам.
    /// </summary>
    public Dictionary<string, int> SharesShownLevel { get; private set; }

    /// <summary>
    /// Когда конкретный левел был показан. Чтобы не было показа раз в 2 минуты, нужно знать
    /// и время в пределах сессии, когда показывался конкретный левел.
    /// </summary>
    public Dictionary<string, DateTime>  SharesShownTime { get; private set; }

    /// <summary>
    /// Когда был взят конкретный левел.
    /// </summary>
    public Dictionary<string, DateTime> SharesAcceptTime { get; private set; }

    /// <summary>
    /// Инфо по всем состояниям в туториале.
    /// </summary>
    private Dictionary<TutorialStateType, bool> TutorialInfos { get; set; }

    /// <summary>
    /// Какие предметы для комнаты получил игрок.
    /// </summary>
    private List<int> UnlockedRoomItems { get; set; }

    /// <summary>
    /// Включить или выключить все состояния в Туториале.
    /// </summary>
    /// <param name="isActive">True - включить, False - выключить.</param>
    public void TutorialActive(bool isActive)
    {
        var types = (TutorialStateType[])Enum.GetValues(typeof(TutorialStateType));
        foreach(var type in types)
        {
            // Needs Load to have run, since the indexer setter reads the existing entry.
            this[type] = isActive;
        }
    }

    public bool IsRoomItemUnlocked(RoomPropCategory category, int index)
    {
        // The category goes into the upper 16 bits and the index into the lower 16. For example,
        // category 2 with index 5 gives 2 << 16 | 5 = 131077. Shift binds tighter than |. An index
        // outside 0..65535 spills into the category bits and can match another category.
        var kind = (int)category << 16 | index;
        return UnlockedRoomItems.Contains(kind);
    }

    public void SetRoomItemUnlocked(RoomPropCategory category, int index)
    {
        var kind = (int)category << 16 | index;
        // There is no duplicate check, so unlocking twice stores the packed value twice.
        // IsRoomItemUnlocked still returns true.
        UnlockedRoomItems.Add(kind);
    }

    public void Load(PlayerPrefsImpl prefsImpl)
    {
        // These three keys are literal strings equal to the property names, not constants.
        IsAudioPermissionAsked = prefsImpl.GetBoolean("IsAudioPermissionAsked", false);
        IsPhotoPermissionAsked = prefsImpl.GetBoolean("IsPhotoPermissionAsked", false);
        IsCameraPermissionAsked = prefsImpl.GetBoolean("IsCameraPermissionAsked", false);

        IsAnimalCreated = prefsImpl.GetBoolean(IsAnimalCreatedName, DefaultIsAnimalCreated);

        IsNurseryEducationCompleted = prefsImpl.GetBoolean(IsWordEducationCompletedName, DefaultIsWordEducationCompleted);

        IsNeedShowPhoneAngleWarning = prefsImpl.GetBoolean(IsNeedShowPhoneAngleWarningName, DefaultIsNeedShowPhoneAngleWarning);

        IsNeedShowEducationWarning = prefsImpl.GetBoolean(IsNeedShowEducationWarningName, DefaultIsNeedShowEducationWarning);

        IsNeedShowStoreRateMessage = prefsImpl.GetBoolean(IsNeedShowStoreRateMessageName, DefaultIsNeedShowStoreRateMessage);

        SomersaultRateTriesCount = prefsImpl.GetInt32(SomersaultRateTriesCountName, DefaultSomersaultRateTriesCount);

        GivePawRateTriesCount = prefsImpl.GetInt32(GivePawRateTriesCountName, DefaultGivePawRateTriesCount);

        LickRateTriesCount = prefsImpl.GetInt32(LickRateTriesCountName, DefaultLickRateTriesCount);

        IsNeedShowEducationDenial = prefsImpl.GetBoolean(IsNeedShowEducationDenialName, DefaultIsNeedShowEducationDenial);

        IsNeedShowPlayDenial = prefsImpl.GetBoolean(IsNeedShowPlayDenialName, DefaultIsNeedShowPlayDenial);

        IsNeedShowNotificationPermissionDenial = prefsImpl.GetBoolean(IsNeedShowNotificationPermissionDenialName, DefaultIsNeedShowNotificationDenial);

        IsNeedShowVideoPermissionDenial = prefsImpl.GetBoolean(IsNeedShowVideoPermissionDenialName, DefaultIsNeedShowVideoPermissionDenial);

        IsNeedShowPhotoPermissionDenial = prefsImpl.GetBoolean(IsNeedShowPhotoPermissionDenialName, DefaultIsNeedShowPhotoPermissionDenial);

        IsNeedShowCameraPermissionDenial = prefsImpl.GetBoolean(IsNeedShowCameraPermissionDenialName, DefaultIsNeedShowCameraPermissionDenial);

        // Only dress types whose flag is true are restored. Save writes only true flags, so a
        // dress removed from the list stays absent only because Profile.Save deletes all keys
        // first.
        NewAnimalDresses.Clear();
        var animalDressTypes = (AnimalDressType[])Enum.GetValues(typeof(AnimalDressType));
        for(int i = 0; i < animalDressTypes.Length; ++i)
        {
            var keyName = NewAnimalDressesPrefix + animalDressTypes[i];

            if(prefsImpl.GetBoolean(keyName, false))
            {
                NewAnimalDresses.Add(animalDressTypes[i]);
            }
        }

        ShopFoodOrder.Clear();
        var shopFoodOrderCount = prefsImpl.GetInt32(ShopFoodOrderPrefix + CountPostfix, DefaultShopFoodOrderCount);
        for(int i = 0; i < shopFoodOrderCount; i++)
        {
            // A missing entry reads as 0 and is cast to the enum value 0. The same applies to the
            // other typed lists below.
            var intType = prefsImpl.GetInt32(ShopFoodOrderPrefix + i, 0);
            var type = (FoodType)intType;

            ShopFoodOrder.Add(type);
        }

        ShopClothOrder.Clear();
        var shopClothOrderCount = prefsImpl.GetInt32(ShopClothOrderPrefix + CountPostfix, DefaultShopClothOrderCount);
        for(int i = 0; i < shopClothOrderCount; ++i)
        {
            var intType = prefsImpl.GetInt32(ShopClothOrderPrefix + i, 0);
            var type = (AnimalDressType)intType;

            ShopClothOrder.Add(type);
        }

        ShopPotionOrder.Clear();
        var shopPotionOrderCount = prefsImpl.GetInt32(ShopPotionOrderPrefix + CountPostfix, DefaultShopPotionOrderCount);
        for(int i = 0; i < shopPotionOrderCount; ++i)
        {
            var intType = prefsImpl.GetInt32(ShopPotionOrderPrefix + i, 0);
            var type = (PotionType)intType;

            ShopPotionOrder.Add(type);
        }

        UnlockedFoodItems.Clear();
        var unlockedFoodItemsCount = prefsImpl.GetInt32(UnlockedFoodItemsPrefix + CountPostfix, 0);
        for(int i = 0; i < unlockedFoodItemsCount; ++i)
        {
            var intType = prefsImpl.GetInt32(UnlockedFoodItemsPrefix + i, 0);
            var type = (FoodType)intType;

            UnlockedFoodItems.Add(type);
        }

        UnlockedClothItems.Clear();
        var unlockedClothItemsCount = prefsImpl.GetInt32(UnlockedClothItemsPrefix + CountPostfix, 0);
        for(int i = 0; i < unlockedClothItemsCount; ++i)
        {
            var intType = prefsImpl.GetInt32(UnlockedClothItemsPrefix + i, 0);
            var type = (AnimalDressType)intType;

            UnlockedClothItems.Add(type);
        }

        UnlockedToyItems.Clear();
        var unlockedToyItemsCount = prefsImpl.GetInt32(UnlockedToyItemsPrefix + CountPostfix, 0);
        for(int i = 0; i < unlockedToyItemsCount; ++i)
        {
            var intType = prefsImpl.GetInt32(UnlockedToyItemsPrefix + i, 0);
            var type = (ToyType)intType;

            UnlockedToyItems.Add(type);
        }

        SharesShownLevel.Clear();
        var sharesShownLevelCount = prefsImpl.GetInt32(SharesShownLevelPrefix + CountPostfix, DefaultSharesShownCount);
        for(int i = 0; i < sharesShownLevelCount; ++i)
        {
            // A missing key reads as an empty string. Dictionary.Add throws on duplicates, so two
            // missing or equal stored keys make Load throw.
            var key = prefsImpl.GetString(SharesShownLevelPrefix + KeyPrefix + i, string.Empty);
            var value = prefsImpl.GetInt32(SharesShownLevelPrefix + ValuePrefix + i, DefaultSharesShownCount);
            SharesShownLevel.Add(key, value);
        }

        SharesShownTime.Clear();
        sharesShownLevelCount = prefsImpl.GetInt32(SharesShownTimePrefix + CountPostfix, DefaultSharesShownCount);
        for(int i = 0; i < sharesShownLevelCount; ++i)
        {
            var key = prefsImpl.GetString(SharesShownTimePrefix + KeyPrefix + i, string.Empty);
            // A missing time becomes default(DateTime), which is DateTime.MinValue.
            var value = prefsImpl.GetDateTime(SharesShownTimePrefix + ValuePrefix + i, default(DateTime));
            SharesShownTime.Add(key, value);
        }

        SharesAcceptTime.Clear();
        sharesShownLevelCount = prefsImpl.GetInt32(SharesAcceptTimePrefix + CountPostfix, DefaultSharesShownCount);
        for(int i = 0; i < sharesShownLevelCount; ++i)
        {
            var key = prefsImpl.GetString(SharesAcceptTimePrefix + KeyPrefix + i, string.Empty);
            var value = prefsImpl.GetDateTime(SharesAcceptTimePrefix + ValuePrefix + i, default(DateTime));
            SharesAcceptTime.Add(key, value);
        }

        TutorialInfos.Clear();
        var states = (TutorialStateType[])Enum.GetValues(typeof(TutorialStateType));
        foreach(var state in states)
        {
            // The storage key is the enum member name itself, so renaming a member loses its
            // stored state, which then reads as false.
            var tutorialState = prefsImpl.GetBoolean(state.ToString(), false);
            TutorialInfos.Add(state, tutorialState);
        }

        UnlockedRoomItems.Clear();
        var unlockedRoomItemsCount = prefsImpl.GetInt32(RoomItemPrefix + CountPostfix, DefaultRoomItemCount);
        for(int i = 0; i < unlockedRoomItemsCount; ++i)
        {
            // Values are the packed category and index numbers produced by SetRoomItemUnlocked.
            var index = prefsImpl.GetInt32(RoomItemPrefix + i, DefaultRoomItemCount);
            UnlockedRoomItems.Add(index);
        }
    }

    public void Save(PlayerPrefsImpl prefsImpl)
    {
        prefsImpl.SetBoolean("IsAudioPermissionAsked", IsAudioPermissionAsked);
        prefsImpl.SetBoolean("IsPhotoPermissionAsked", IsPhotoPermissionAsked);
        prefsImpl.SetBoolean("IsCameraPermissionAsked", IsCameraPermissionAsked);

        prefsImpl.SetBoolean(IsAnimalCreatedName, IsAnimalCreated);

        prefsImpl.SetBoolean(IsWordEducationCompletedName, IsNurseryEducationCompleted);

        prefsImpl.SetBoolean(IsNeedShowPhoneAngleWarningName, IsNeedShowPhoneAngleWarning);

        prefsImpl.SetBoolean(IsNeedShowEducationWarningName, IsNeedShowEducationWarning);

        prefsImpl.SetBoolean(IsNeedShowStoreRateMessageName, IsNeedShowStoreRateMessage);

        prefsImpl.SetInt32(SomersaultRateTriesCountName, SomersaultRateTriesCount);

        prefsImpl.SetInt32(GivePawRateTriesCountName, GivePawRateTriesCount);

        prefsImpl.SetInt32(LickRateTriesCountName, LickRateTriesCount);

        prefsImpl.SetBoolean(IsNeedShowEducationDenialName, IsNeedShowEducationDenial);

        prefsImpl.SetBoolean(IsNeedShowPlayDenialName, IsNeedShowPlayDenial);

        prefsImpl.SetBoolean(IsNeedShowNotificationPermissionDenialName, IsNeedShowNotificationPermissionDenial);

        prefsImpl.SetBoolean(IsNeedShowVideoPermissionDenialName, IsNeedShowVideoPermissionDenial);

        prefsImpl.SetBoolean(IsNeedShowPhotoPermissionDenialName, IsNeedShowPhotoPermissionDenial);

        prefsImpl.SetBoolean(IsNeedShowCameraPermissionDenialName, IsNeedShowCameraPermissionDenial);

        // Only true flags are written; see the matching note in Load.
        foreach(var newAnimalDress in NewAnimalDresses)
        {
            var keyName = NewAnimalDressesPrefix + newAnimalDress;

            prefsImpl.SetBoolean(keyName, true);
        }

        var shopFoodOrderCount = ShopFoodOrder.Count;
        prefsImpl.SetInt32(ShopFoodOrderPrefix + CountPostfix, shopFoodOrderCount);
        for(int i = 0; i < shopFoodOrderCount; ++i)
        {
            var intType = (int)ShopFoodOrder[i];
            prefsImpl.SetInt32(ShopFoodOrderPrefix + i, intType);
        }

        var shopClothOrderCount = ShopClothOrder.Count;
        prefsImpl.SetInt32(ShopClothOrderPrefix + CountPostfix, shopClothOrderCount);
        for(int i = 0; i < shopClothOrderCount; ++i)
        {
            var intType = (int)ShopClothOrder[i];
            prefsImpl.SetInt32(ShopClothOrderPrefix + i, intType);
        }

        var shopPotionOrderCount = ShopPotionOrder.Count;
        prefsImpl.SetInt32(ShopPotionOrderPrefix + CountPostfix, shopPotionOrderCount);
        for(int i = 0; i < shopPotionOrderCount; ++i)
        {
            var intType = (int)ShopPotionOrder[i];
            prefsImpl.SetInt32(ShopPotionOrderPrefix + i, intType);
        }

        var unlockedFoodItemsCount = UnlockedFoodItems.Count;
        prefsImpl.SetInt32(UnlockedFoodItemsPrefix + CountPostfix, unlockedFoodItemsCount);
        for(int i = 0; i < unlockedFoodItemsCount; ++i)
        {
            var intType = (int)UnlockedFoodItems[i];
            prefsImpl.SetInt32(UnlockedFoodItemsPrefix + i, intType);
        }

        var unlockedClothItemsCount = UnlockedClothItems.Count;
        prefsImpl.SetInt32(UnlockedClothItemsPrefix + CountPostfix, unlockedClothItemsCount);
        for(int i = 0; i < unlockedClothItemsCount; ++i)
        {
            var intType = (int)UnlockedClothItems[i];
            prefsImpl.SetInt32(UnlockedClothItemsPrefix + i, intType);
        }

        var unlockedToyItemsCount = UnlockedToyItems.Count;
        prefsImpl.SetInt32(UnlockedToyItemsPrefix + CountPostfix, unlockedToyItemsCount);
        for(int i = 0; i < unlockedToyItemsCount; ++i)
        {
            var intType = (int)UnlockedToyItems[i];
            prefsImpl.SetInt32(UnlockedToyItemsPrefix + i, intType);
        }

        var sharesShownLevel = SharesShownLevel.Count;
        prefsImpl.SetInt32(SharesShownLevelPrefix + CountPostfix, sharesShownLevel);
        var index = 0;
        // Key i and value i are written together, so pairing is kept whatever order the dictionary
        // enumerates in.
        foreach(var keyValuePair in SharesShownLevel)
        {
            prefsImpl.SetString(SharesShownLevelPrefix + KeyPrefix + index, keyValuePair.Key);
            prefsImpl.SetInt32(SharesShownLevelPrefix + ValuePrefix + index, keyValuePair.Value);
            index++;
        }

        sharesShownLevel = SharesShownTime.Count;
        prefsImpl.SetInt32(SharesShownTimePrefix + CountPostfix, sharesShownLevel);
        index = 0;
        foreach(var keyValuePair in SharesShownTime)
        {
            prefsImpl.SetString(SharesShownTimePrefix + KeyPrefix + index, keyValuePair.Key);
            prefsImpl.SetDateTime(SharesShownTimePrefix + ValuePrefix + index, keyValuePair.Value);
            index++;
        }

        sharesShownLevel = SharesAcceptTime.Count;
        prefsImpl.SetInt32(SharesAcceptTimePrefix + CountPostfix, sharesShownLevel);
        index = 0;
        foreach(var keyValuePair in SharesAcceptTime)
        {
            prefsImpl.SetString(SharesAcceptTimePrefix + KeyPrefix + index, keyValuePair.Key);
            prefsImpl.SetDateTime(SharesAcceptTimePrefix + ValuePrefix + index, keyValuePair.Value);
            index++;
        }

        // Saved under the enum member name, matching the key Load reads.
        foreach(var tutorialInfo in TutorialInfos)
        {
            prefsImpl.SetBoolean(tutorialInfo.Key.ToString(), tutorialInfo.Value);
        }

        // Packed values are stored as-is, including any duplicates.
        prefsImpl.SetInt32(RoomItemPrefix + CountPostfix, UnlockedRoomItems.Count);

        for(int i = 0; i < UnlockedRoomItems.Count; ++i)
        {
            prefsImpl.SetInt32(RoomItemPrefix + i, UnlockedRoomItems[i]);
        }
    }
}
