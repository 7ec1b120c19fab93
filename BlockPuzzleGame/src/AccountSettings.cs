/*
 * Keeps the saved account fields and copies them to and from a PlayerPrefsImpl store under fixed
 * key strings. Load reads each field and supplies a fallback when no value is stored. Save writes
 * each field back under the same key. The two methods must keep matching key names and value
 * types, or a saved value would not be found on the next load.
 */
using System;

public class AccountSettings
{
    public const string DefaultAccountName = "";
    public const string DefaultAccountPasswordHash = "";
    public const int DefaultTamabaksCount = 50;
    public const bool DefaultIsARRoom = true;
    public const int DefaultFacebookNotifyStateName = 0;

    private const string LocalizationName = "LocalizeId";

    private const string AccountNameName = "AccountName";
    private const string AccountPasswordHashName = "AccountPasswordHash";
    private const string TamabaksCountName = "TamabaksCount";
    private const string IsARRoomName = "IsARRoom";
    public const string SetupDateName = "SetupDate";
    public const string FacebookNotifyStateName = "FacebookNotifyState";
    public const string RealCoinsName = "RealCoins";

    public string AccountName { get; set; }
    public string AccountPasswordHash { get; set; }
    public int TamabaksCount { get; set; }
    public string Localization { get; set; }
    public bool IsARRoom { get; set; }
    public DateTime SetupDate { get; set; }

    public int FacebookNotifyState { get; set; }

    public int RealCoins { get; set; }

    public void Load(PlayerPrefsImpl prefsImpl)
    {
        AccountName = prefsImpl.GetString(AccountNameName, string.Empty);
        AccountPasswordHash = prefsImpl.GetString(AccountPasswordHashName, string.Empty);
        // When nothing is stored, the account starts with DefaultTamabaksCount, which is 50.
        TamabaksCount = prefsImpl.GetInt32(TamabaksCountName, DefaultTamabaksCount);
        RealCoins = prefsImpl.GetInt32(RealCoinsName, 0);
        // With no saved value, this falls back to the name of the device language enum member, for
        // example "English".
        Localization = prefsImpl.GetString(LocalizationName, UnityEngine.Application.systemLanguage.ToString());
        IsARRoom = prefsImpl.GetBoolean(IsARRoomName, true);
        // With no saved date, the current UTC time is used, and a later Save persists it, so the
        // first load fixes the setup date.
        SetupDate = prefsImpl.GetDateTime(SetupDateName, DateTime.UtcNow);
        FacebookNotifyState = prefsImpl.GetInt32(FacebookNotifyStateName, 0);
    }

    /// <summary>
    /// Writes every field under the keys Load reads, including the current SetupDate.
    /// </summary>
    public void Save(PlayerPrefsImpl prefsImpl)
    {
        prefsImpl.SetString(AccountNameName, AccountName);
        prefsImpl.SetString(AccountPasswordHashName, AccountPasswordHash);
        prefsImpl.SetInt32(TamabaksCountName, TamabaksCount);
        prefsImpl.SetInt32(RealCoinsName, RealCoins);
        prefsImpl.SetString(LocalizationName, Localization);
        prefsImpl.SetBoolean(IsARRoomName, IsARRoom);
        prefsImpl.SetDateTime(SetupDateName, SetupDate);
        prefsImpl.SetInt32(FacebookNotifyStateName, FacebookNotifyState);
    }
}
