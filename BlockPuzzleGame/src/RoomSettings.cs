/*
 * Keeps, for each room-prop category, the list of owned prop ids and the selected prop id, and
 * moves both to and from a PlayerPrefsImpl store. Load walks every RoomPropCategory value, reading
 * a count key and then that many indexed keys, and Save writes the same key layout back, so the
 * key formats in both methods must stay in step. The constructor only makes empty dictionaries, so
 * Load must fill them before Save can run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Класс был распределен между RoomController и StoreController
/// </summary>
public class RoomSettings
{
    /// <summary>
    /// Выбранный предмет в комнате по умолчанию.
    /// Выбирается без предметов.
    /// </summary>
    public const int DefaultSelectedRoomProp = 0;
    /// <summary>
    /// Keys are a prefix plus the category's enum name, e.g. the third owned prop of a category is
    /// stored under "RoomProp_" + category + "_2".
    /// </summary>
    public const string RoomPropCountName = "RoomPropCount_";
    public const string RoomPropPrefixName = "RoomProp_";
    public const string SelectedRoomPropPrefixName = "SelectedRoomProp_";

    /// <summary>
    /// Нужно ли из asset bundle загружать предметы.
    /// </summary>
    public bool IsNeedDownloadRoomProps { get; set; }

    /// <summary>
    /// Список допустимых предметов, которые можно юзать в комнате.
    /// </summary>
    public Dictionary<RoomPropCategory, List<int>> BoughtRoomProps { get; private set; }

    /// <summary>
    /// Выбранный предмет в категории.
    /// </summary>
    public Dictionary<RoomPropCategory, int> SelectedRoomProps { get; set; }

    public RoomSettings()
    {
        BoughtRoomProps = new Dictionary<RoomPropCategory, List<int>>();
        SelectedRoomProps = new Dictionary<RoomPropCategory, int>();
    }

    public void Load(PlayerPrefsImpl prefsImpl)
    {
        RoomPropCategory[] categories = (RoomPropCategory[])System.Enum.GetValues(typeof(RoomPropCategory));

        for(int i = 0; i < categories.Length; ++i)
        {
            BoughtRoomProps[categories[i]] = new List<int>();

            string roomPropCategoryCountKeyName = RoomPropCountName + categories[i];
            // A missing count key reads as 0, because the default prop id doubles as the count
            // default, so nothing is read for that category.
            var length = prefsImpl.GetInt32(roomPropCategoryCountKeyName, DefaultSelectedRoomProp);

            for(int j = 0; j < length; j++)
            {
                var boughtRoomPropToSave = RoomPropPrefixName + categories[i] + "_" + j;


                var roomPropKey = prefsImpl.GetInt32(boughtRoomPropToSave, DefaultSelectedRoomProp);
                BoughtRoomProps[categories[i]].Add(roomPropKey);
            }

            // An empty category gets prop 0, so every category owns at least the default; a later
            // Save then stores a count of 1.
            if(BoughtRoomProps[categories[i]].Count == 0)
            {
                BoughtRoomProps[categories[i]].Add(DefaultSelectedRoomProp);
            }

            var selectedRoomPropToSave = SelectedRoomPropPrefixName + categories[i];
            var selectedRoomProp = prefsImpl.GetInt32(selectedRoomPropToSave, DefaultSelectedRoomProp);
            SelectedRoomProps[categories[i]] = selectedRoomProp;
        }
    }

    public void Save(PlayerPrefsImpl prefsImpl)
    {
        RoomPropCategory[] categories = (RoomPropCategory[])Enum.GetValues(typeof(RoomPropCategory));
        for(int i = 0; i < categories.Length; ++i)
        {
            // Throws KeyNotFoundException if Load never filled this category, e.g. on a freshly
            // constructed instance.
            List<int> boughtRoomProps = BoughtRoomProps[categories[i]];

            var roomPropCategoryCountKeyValuePair = RoomPropCountName + categories[i];
            var roomPropCategoryCountValue = boughtRoomProps.Count;
            prefsImpl.SetInt32(roomPropCategoryCountKeyValuePair, roomPropCategoryCountValue);

            for(int j = 0; j < boughtRoomProps.Count; j++)
            {
                var boughtRoomPropKeyValuePair = RoomPropPrefixName + categories[i] + "_" + j;
                var boughtRoomPropValue = boughtRoomProps[j];
                prefsImpl.SetInt32(boughtRoomPropKeyValuePair, boughtRoomPropValue);
            }
        }

        // Only categories present in the dictionary are written; any others read back as 0 on the
        // next Load.
        foreach(var selectedRoomProp in SelectedRoomProps)
        {
            prefsImpl.SetInt32(SelectedRoomPropPrefixName + selectedRoomProp.Key, selectedRoomProp.Value);
        }
    }
}
