/*
 * Tracks the pet's level, experience and age, all stored on MainManager.Instance.AnimalInfo, and
 * keeps the level in step with a web service. AddExperience and OpenCompleteCurrentLevel both go
 * through SetExperience, which either holds experience at an age threshold or raises the level by
 * one. The AnimalLevel setter then flags the new level and starts an upload, and LevelChanged
 * advances the age, grants clothing and raises events. Init must run first, because every
 * experience path indexes the level table loaded there. A second coroutine fetches levels for a
 * list of ids and reports them through a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using MiniJSON;
using WelmeTix;
using UnityEngine;
using UnityEngine.Networking;

public class ExperienceManager : Singleton<ExperienceManager>
{
    public int AnimalLevel
    {
        get { return MainManager.Instance.AnimalInfo.AnimalLevel; }
        // Assigning the current level does nothing, so no upload starts. Otherwise the level is
        // flagged as unsent, MaxAnimalLevel is raised to it if lower (it never falls), and an
        // upload coroutine is started.
        private set
        {
            if (MainManager.Instance.AnimalInfo.AnimalLevel == value)
            {
                return;
            }

            MainManager.Instance.AnimalInfo.AnimalLevel = value;
            MainManager.Instance.AnimalInfo.NeedSendAnimalLevel = true;

            int maxAnimalLevel = MainManager.Instance.AnimalInfo.MaxAnimalLevel;
            maxAnimalLevel = maxAnimalLevel <= value ? value : maxAnimalLevel;
            MainManager.Instance.AnimalInfo.MaxAnimalLevel = maxAnimalLevel;
            UnityMainThread.CallCoroutine(SendAnimalLevel());
        }
    }

    public bool LevelChangedFlag
    {
        get { return Profile.Instance.AnimalInfoSettings.isLevelChangedFlag; }
        set { Profile.Instance.AnimalInfoSettings.isLevelChangedFlag = value; }
    }

    public int AnimalExperience
    {
        get { return MainManager.Instance.AnimalInfo.AnimalExperience; }
        private set { MainManager.Instance.AnimalInfo.AnimalExperience = value; }
    }

    private AnimalAge AnimalAge
    {
        get { return MainManager.Instance.AnimalInfo.AnimalAge; }
        set { MainManager.Instance.AnimalInfo.AnimalAge = value; }
    }

    public event Action EventExperienceChanged;
    public event Action EventLevelChanged;
    public event Action EventAgeChanged;
    public event Action EventAgeForceChanged;

    /// <summary>
    /// Per-level settings indexed directly by level number; each entry's LevelExp is the experience
    /// needed to finish that level.
    /// </summary>
    private AnimalLevel[] m_levels;
    /// <summary>
    /// Set while an upload coroutine runs, so any further start exits at once instead of sending in
    /// parallel.
    /// </summary>
    private bool m_isSendingLevel;

    /// <summary>
    /// Jumps straight to an age. Clothing is granted for the new age before the level moves to that
    /// age's minimum and experience restarts at zero. The level setter queues an upload, but
    /// LevelChanged is not called, so no analytics, save or age/level events happen here; only the
    /// experience and forced-age events fire.
    /// </summary>
    public void ForceSetAge(AnimalAge age)
    {
        if (AnimalAge == age)
        {
            return;
        }
        AnimalAge = age;
        TransferCloth(AnimalAge);

        AnimalLevel = GetMinLevelByAge(age);
        AnimalExperience = 0;
        LevelChangedFlag = true;
        EventExperienceChanged.SafeInvoke();
        EventAgeForceChanged.SafeInvoke();
    }

    public void AddExperience(ExperienceType experienceType)
    {
        int animalExperience = AnimalExperience + BalanceManager.Instance.GetExperienceValue(experienceType);
        SetExperience(animalExperience);
    }

    public void OpenCompleteCurrentLevel()
    {
        // Sets experience to exactly the current level's requirement, which then follows the same
        // hold or level-up rules as earned experience.
        SetExperience(m_levels[AnimalLevel].LevelExp);
    }

    public float GetCurrentExpPercent()
    {
        // Ratio of current experience to this level's requirement; for example 30 of 120 gives
        // 0.25.
        return (float) AnimalExperience/m_levels[AnimalLevel].LevelExp;
    }

    /// <summary>
    /// Thresholds come from BalanceManager; Puppy and any unlisted age map to level 1.
    /// </summary>
    public int GetMinLevelByAge(AnimalAge age)
    {
        switch (age)
        {
            case AnimalAge.Puppy:
                return 1;
            case AnimalAge.Teenager:
                return BalanceManager.Instance.PuppyToTeenagerLevel;
            case AnimalAge.Adult:
                return BalanceManager.Instance.TeenagerToAdultLevel;
            case AnimalAge.Old:
                return BalanceManager.Instance.AdultToOldLevel;
            default:
                return 1;
        }
    }

    /// <summary>
    /// The started enumerator is handed back through retrieval so the caller can later pass that
    /// same object to CancelRetrieval.
    /// </summary>
    public void RetrieveFacebookUserLevel(IList<string> fbIds, Action<Dictionary<string, int>> callback, out IEnumerator retrieval)
    {
        retrieval = RetrieveUser(fbIds, callback);
        UnityMainThread.CallCoroutine(retrieval);
    }

    public void CancelRetrieval(IEnumerator retrieval)
    {
        UnityMainThread.CancelCoroutine(retrieval);
    }

    protected override void Init()
    {
        base.Init();
        // Loads the level table before any experience call can index it, then retries an upload
        // still flagged as unsent.
        m_levels = BalanceManager.Instance.GetLevelSettings();
        UnityMainThread.CallCoroutine(SendAnimalLevel());
    }

    /// <summary>
    /// At most one level is gained per call, and any surplus becomes the new experience, even if it
    /// exceeds the next level's requirement. Example: a requirement of 100 at level 3 with 130
    /// experience gives level 4 with 30. If the next level starts a new age and the age is set as
    /// permanent, experience is instead held at the requirement and the level stays.
    /// </summary>
    private void SetExperience(int experience)
    {
        if (experience >= m_levels[AnimalLevel].LevelExp)
        {
            if (LevelChecker(AnimalLevel + 1) && Profile.Instance.AnimalInfoSettings.IsAgePermanent)
            {
                // Already at the cap: return without raising the experience event again.
                if (AnimalExperience == m_levels[AnimalLevel].LevelExp)
                {
                    return;
                }
                experience = m_levels[AnimalLevel].LevelExp;
            }
            else
            {
                // At the end of the table the level is pinned to the last index and experience
                // filled, with no level-up events.
                if (AnimalLevel + 1 >= m_levels.Length)
                {
                    AnimalLevel = m_levels.Length - 1;
                    AnimalExperience = m_levels[AnimalLevel].LevelExp;
                    return;
                }

                AnimalLevel++;
                Singleton<AnalyticsManager>.Instance.SendLevelUp(AnimalLevel);
                LevelChanged();
                // AnimalLevel is already incremented, so this subtracts the requirement of the
                // level just completed.
                experience = experience - m_levels[AnimalLevel - 1].LevelExp;
            }
        }
        
        AnimalExperience = experience;
        EventExperienceChanged.SafeInvoke();
    }

    /// <summary>
    /// Runs after each normal level-up. The shower time is reset when the level equals the disease
    /// threshold exactly. Age changes only on an exact match with a threshold, so a level that
    /// skips past one leaves the age as it was. The profile is saved before either the age event or
    /// the level event fires, never both.
    /// </summary>
    private void LevelChanged()
    {
        if (AnimalLevel == BalanceManager.Instance.MinLevelForDisease)
        {
            Profile.Instance.AnimalInfoSettings.AnimalBehaviourSettings.LastShowerDateTime = DateTime.UtcNow;
        }
        AnimalAge animalAgePrev = AnimalAge;

        if (AnimalLevel == BalanceManager.Instance.PuppyToTeenagerLevel)
        {
            AnimalAge = AnimalAge.Teenager;
        }
        else if (AnimalLevel == BalanceManager.Instance.TeenagerToAdultLevel)
        {
            AnimalAge = AnimalAge.Adult;
        }
        else if (AnimalLevel == BalanceManager.Instance.AdultToOldLevel)
        {
            AnimalAge = AnimalAge.Old;
        }

        LevelChangedFlag = true;
        if (animalAgePrev != AnimalAge)
        {
            TransferCloth(AnimalAge);
            Profile.Instance.Save();
            EventAgeChanged.SafeInvoke();
        }
        else
        {
            Profile.Instance.Save();
            EventLevelChanged.SafeInvoke();
        }
    }

    /// <summary>
    /// True when nextLevel is the first level of a new age.
    /// </summary>
    private bool LevelChecker(int nextLevel)
    {
        if (nextLevel == BalanceManager.Instance.PuppyToTeenagerLevel)
        {
            return true;
        }
        if (nextLevel == BalanceManager.Instance.TeenagerToAdultLevel)
        {
            return true;
        }
        if (nextLevel == BalanceManager.Instance.AdultToOldLevel)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Grants counterparts for owned clothing by shifting the enum value by 100, keeping the owned
    /// item. For Adult, owned items of the pet's sex marked IsOld in 801–815 or 300–315 unlock
    /// value minus 100, so 805 unlocks 705. For Old, IsAdult items in 700–715 or 200–215 unlock
    /// value plus 100. Other ages grant nothing.
    /// </summary>
    private void TransferCloth(AnimalAge newAge)
    {
        if (newAge == AnimalAge.Adult)
        {
            foreach (AnimalDressType type in BalanceManager.Instance.ClothTypes)
            {
                if (!type.IsOld())
                {
                    continue;
                }
                if (type.GetAnimalSex() != MainManager.Instance.AnimalInfo.AnimalSex)
                {
                    continue;
                }
                if (!MainManager.Instance.AnimalInfo[type])
                {
                    continue;
                }
                bool needTransfer = false;
                if ((int)type >= 801 && (int)type <= 815)
                {
                    needTransfer = true;
                }
                else if ((int)type >= 300 && (int)type <= 315)
                {
                    needTransfer = true;
                }

                if (needTransfer)
                {
                    MainManager.Instance.AnimalInfo[type - 100] = true;
                }
            }
        }
        else if (newAge == AnimalAge.Old)
        {
            foreach (AnimalDressType type in BalanceManager.Instance.ClothTypes)
            {
                if (!type.IsAdult())
                {
                    continue;
                }
                if (type.GetAnimalSex() != MainManager.Instance.AnimalInfo.AnimalSex)
                {
                    continue;
                }
                if (!MainManager.Instance.AnimalInfo[type])
                {
                    continue;
                }
                bool needTransfer = false;
                if ((int)type >= 700 && (int)type <= 715)
                {
                    needTransfer = true;
                }
                else if ((int)type >= 200 && (int)type <= 215)
                {
                    needTransfer = true;
                }

                if (needTransfer)
                {
                    MainManager.Instance.AnimalInfo[type + 100] = true;
                }
            }
        }
    }

    /// <summary>
    /// Posts the level as a form. It exits at once if nothing is flagged or another upload is
    /// running. Until login it polls once a minute, and the level is read only afterwards, so the
    /// latest value is sent. The unsent flag is cleared only when the request completes without a
    /// network error; otherwise it stays set for the next start from Init or the level setter.
    /// </summary>
    private IEnumerator SendAnimalLevel()
    {
        if (!MainManager.Instance.AnimalInfo.NeedSendAnimalLevel)
        {
            yield break;
        }

        if (m_isSendingLevel)
        {
            yield break;
        }

        m_isSendingLevel = true;

        while (!MainManager.Instance.FacebookController.IsLoggedIn)
        {
            yield return new WaitForSeconds(60);
        }

        var data = new Dictionary<string, string>();
        data.Add(FacebookIdName, MainManager.Instance.FacebookController.FacebookId);
        data.Add(FacebookTokenName, MainManager.Instance.FacebookController.FacebookToken);
        data.Add(LevelName, AnimalLevel.ToString());

        var uri = string.Format("http://{0}/{1}", ApiWebAddress, SetLevelPageName);
        var request = UnityWebRequest.Post(uri, data);
        var async = request.Send();

        yield return async;

        if (request.isDone && !request.isNetworkError)
        {
            MainManager.Instance.AnimalInfo.NeedSendAnimalLevel = false;
        }

        m_isSendingLevel = false;
    }

    /// <summary>
    /// Sends the ids as a JSON array in a PUT body and expects a JSON object mapping each id to its
    /// level, so {"42":7} yields 42 → 7. The callback gets null on a network error, an empty body,
    /// a reply that is not an object, or any value that fails the cast below; otherwise it gets the
    /// full map.
    /// </summary>
    private IEnumerator RetrieveUser(IList<string> fbIds, Action<Dictionary<string, int>> callback)
    {
        var idsJson = Json.Serialize(fbIds);
        
        var uri = string.Format("http://{0}/{1}", ApiWebAddress, GetLevelPageName);
        var request = UnityWebRequest.Put(uri, Encoding.UTF8.GetBytes(idsJson));
        request.SetRequestHeader("Content-Type", "application/json");
        var async = request.Send();

        yield return async;

        if (request.isNetworkError)
        {
            callback.SafeInvoke(null);
            yield break;
        }

        var response = request.downloadHandler.text;
        if (string.IsNullOrEmpty(response))
        {
            callback.SafeInvoke(null);
            yield break;
        }

        var desResult = Json.Deserialize(response);
        Dictionary<string, object> result = desResult as Dictionary<string, object>;
        if (result == null)
        {
            callback.SafeInvoke(null);
            yield break;
        }

        var levels = new Dictionary<string, int>();

        foreach (KeyValuePair<string, object> pair in result)
        {
            try
            {
                // The cast needs each value boxed as a long before it is narrowed to int; any
                // other value throws and discards the whole result.
                levels.Add(pair.Key, (int) (long) pair.Value);
            }
            catch
            {
                callback.SafeInvoke(null);
                yield break;
            }
        }

        callback.SafeInvoke(levels);
    }

    /// <summary>
    /// Host for both endpoints, joined with a plain http scheme and the page names below.
    /// </summary>
    private static readonly string ApiWebAddress = ServerAddress.Web("203.0.113.10");

    private const string SetLevelPageName = "user/set_level.php";
    private const string GetLevelPageName = "user/get_level.php";

    private const string FacebookIdName = "fb_id";
    private const string FacebookTokenName = "fb_token";
    private const string LevelName = "level";
}
