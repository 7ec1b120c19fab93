/*
 * Holds per-player values used to tag analytics events, such as payer status, money spent,
 * purchase count, timestamps and visited scenes, and moves them to and from a PlayerPrefsImpl
 * store. Load must run before the scene indexer is used: the scene dictionary starts empty and is
 * filled only there, with one entry per SceneNames value. Save writes each value under the same
 * key Load reads, so a Save followed by a Load restores the same state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AnalyticsSettings
{
    public bool ScratchTummy;
    public bool DogCameraLick;

    public float SpendMoney { get; set; }
   
    public PlayerStatus PayerStatus { get; set; }

    public PlayerStatus GetPayerStatus
    {
        get
        {
            return PayerStatus;
        }
    }
    
    public DateTime LastLevelUpTime { get; set; }

    /// <summary>
    /// A new instance starts with this set to true. Load replaces it with the stored flag, which
    /// defaults to true when the key is absent.
    /// </summary>
    public bool FirstLaunch = true;

    public int PurchaseNum { get; set; }
    
    public DateTime MapUseTime { get; set; } 
    
    public int OpenBoxCount { get; set; }  

    public AnimalDressType UsedCloth { get; set; }
    
    public DateTime DressUpTime { get; set; }
    
    private Dictionary<SceneNames, bool> ScenesVisited { get; set; }

    public AnalyticsSettings()
    {
        ScenesVisited = new Dictionary<SceneNames, bool>();
    }

    /// <summary>
    /// Reading or writing a scene with no entry throws KeyNotFoundException. That holds for every
    /// scene until Load has filled the dictionary, because the setter also reads first.
    /// </summary>
    public bool this[SceneNames type]
    {
        get
        {
            return ScenesVisited[type];
        }
        set
        {
            var contains = ScenesVisited[type];
            // Setting the value the entry already holds returns without writing to the dictionary.
            if (contains == value)
            {
                return;
            }
            ScenesVisited[type] = value;
        }
    }

    public void Load(PlayerPrefsImpl prefsImpl)
    {
        // Missing timestamp keys fall back to the current time. Missing counters, money and enum
        // values fall back to zero.
        LastLevelUpTime = prefsImpl.GetDateTime("last_levelup_time", DateTime.Now);
        PurchaseNum = prefsImpl.GetInt32("purchase_num", 0);
        PayerStatus = (PlayerStatus)prefsImpl.GetInt32("payer_status", 0);
        SpendMoney = prefsImpl.GetFloat("spend_money", 0);
        MapUseTime = prefsImpl.GetDateTime("map_boxing_time", DateTime.Now);
        OpenBoxCount = prefsImpl.GetInt32("opened_box", 0);
        UsedCloth = (AnimalDressType)prefsImpl.GetInt32("used_cloth", 0);
        DressUpTime = prefsImpl.GetDateTime("last_dress_up", DateTime.Now);
        ScratchTummy = prefsImpl.GetBoolean("ScratchTummy", false);
        DogCameraLick = prefsImpl.GetBoolean("DogCameraLick", false);
        FirstLaunch = prefsImpl.GetBoolean("FirstLaunch", true);
        ScenesVisited.Clear();
        // Each scene is stored under its enum member name as key and defaults to not visited.
        var scenes = Enum.GetValues(typeof(SceneNames)) as SceneNames[];
        foreach (var scene in scenes)
        {
            var new_value = prefsImpl.GetBoolean(scene.ToString(), false);
            ScenesVisited.Add(scene, new_value);
        }
    }

    public void Save(PlayerPrefsImpl prefsImpl)
    {
        prefsImpl.SetFloat("spend_money", SpendMoney);
        prefsImpl.SetInt32("payer_status", (int)PayerStatus);
        prefsImpl.SetDateTime("last_levelup_time", LastLevelUpTime);
        prefsImpl.SetInt32("purchase_num", PurchaseNum);
        prefsImpl.SetInt32("used_cloth", (int)UsedCloth);
        prefsImpl.SetDateTime("last_dress_up", DressUpTime);
        prefsImpl.SetDateTime("map_boxing_time", MapUseTime);
        prefsImpl.SetInt32("opened_box", OpenBoxCount);
        prefsImpl.SetBoolean("ScratchTummy", ScratchTummy);
        prefsImpl.SetBoolean("DogCameraLick", DogCameraLick);
        prefsImpl.SetBoolean("FirstLaunch", FirstLaunch);

        // Only the scenes in the dictionary are written, so a Save before any Load writes no scene
        // keys.
        foreach (var scene in ScenesVisited)
        {
            prefsImpl.SetBoolean(scene.Key.ToString(), scene.Value);
        }
    }
}
