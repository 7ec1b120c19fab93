/*
 * Keeps the player profile in sync with a cloud-backed preferences store. Auth initialises the
 * store. SyncToCloud stamps the store with the current time and device id, then saves the profile
 * into it. The two load methods either read back only that time stamp or replace the local profile
 * with the cloud copy. Each asynchronous operation stores the caller's callback in a field and
 * subscribes a success and a failure handler to the store's events, and whichever handler fires
 * detaches both before reporting.
 */
using System;
using WelmeTix;
using UnityEngine;

public class CloudSync
{
    /// <summary>
    /// SyncToCloud stores the save time under this key. The load check and IsHasContent treat a
    /// value of DateTime.MinValue as an empty cloud store.
    /// </summary>
    private const string DateKeyName = "CloudSyncTime";
    /// <summary>
    /// Holds the id of the device that last saved, which IsOtherDevice compares against this
    /// device.
    /// </summary>
    private const string DeviceIdKeyName = "UniqueDeviceId"; 
    private const int SyncWaitTime = 5;
    private readonly PlayerPrefsGoogleCloudImpl m_cloudImpl;
    private Action<bool> m_authCallback;
    private Action<bool> m_saveCallback;
    private Action<bool> m_loadCallback;
    private Action<DateTime> m_checkCallback;

    public CloudSync() {
        m_cloudImpl = new PlayerPrefsGoogleCloudImpl();
    }

    public void Auth(Action<bool> callback)
    {
        m_authCallback = callback;
        m_cloudImpl.EventInited += OnInited;
        m_cloudImpl.EventInitFailed += OnInitFailed;
        m_cloudImpl.Init();
    }

    public void SyncToCloud(Action<bool> callback)
    {
        // The time stamp and device id are written into the same store the profile is then saved
        // into, before SaveTo runs.
        m_cloudImpl.SetDateTime(DateKeyName, DateTime.Now);
        m_cloudImpl.SetString(DeviceIdKeyName, SystemInfo.deviceUniqueIdentifier);
        m_saveCallback = callback;
        m_cloudImpl.EventDataSaved += OnDataSaved;
        m_cloudImpl.EventDataSaveFailed += OnDataSaveFailed;
        Profile.Instance.SaveTo(m_cloudImpl); 
    }

    public void CheckSyncFromCloud(Action<DateTime> callback)
    {
        m_checkCallback = callback;
        m_cloudImpl.EventDataLoaded += OnCheckDataLoaded;
        m_cloudImpl.EventDataLoadFailed += OnCheckDataLoadFailed;
        m_cloudImpl.LoadData();
    }

    public void SyncFromCloud(Action<bool> callback)
    {
        m_loadCallback = callback;
        m_cloudImpl.EventDataLoaded += OnDataLoaded;
        m_cloudImpl.EventDataLoadFailed += OnDataLoadFailed;
        m_cloudImpl.LoadData();
    }

    public void OpenSettings()
    {
    }

    private void OnInited()
    {
        // Both handlers are removed whichever one fires, so a later operation's events are not
        // routed to this operation's callback.
        m_cloudImpl.EventInitFailed -= OnInitFailed;
        m_cloudImpl.EventInited -= OnInited;
        m_authCallback.SafeInvoke(true);
    }

    private void OnInitFailed()
    {
        m_cloudImpl.EventInitFailed -= OnInitFailed;
        m_cloudImpl.EventInited -= OnInited;
        m_authCallback.SafeInvoke(false);
    }

    private void OnDataSaved()
    {
        m_cloudImpl.EventDataSaveFailed -= OnDataSaveFailed;
        m_cloudImpl.EventDataSaved -= OnDataSaved;
        m_saveCallback.SafeInvoke(true);
    }

    private void OnDataSaveFailed()
    {
        m_cloudImpl.EventDataSaveFailed -= OnDataSaveFailed;
        m_cloudImpl.EventDataSaved -= OnDataSaved;
        m_saveCallback.SafeInvoke(false);
    }

    private void OnDataLoaded()
    { 
        m_cloudImpl.EventDataLoadFailed -= OnDataLoadFailed;
        m_cloudImpl.EventDataLoaded -= OnDataLoaded;
        // Reset runs before LoadFrom, so the local profile starts empty before the cloud values
        // are read into it. Save runs only after loading finishes.
        Profile.Instance.Reset(); 
        Profile.Instance.LoadFrom(m_cloudImpl);
        Profile.Instance.Save();
        m_loadCallback.SafeInvoke(true); 
    }

    private void OnDataLoadFailed()
    {
        m_cloudImpl.EventDataLoadFailed -= OnDataLoadFailed;
        m_cloudImpl.EventDataLoaded -= OnDataLoaded;
        m_loadCallback.SafeInvoke(false);
    }

    private void OnCheckDataLoaded()
    {
        // Shares the store's load events with SyncFromCloud but detaches only its own handlers and
        // reports just the stored save time. A missing key and a failed load both yield
        // DateTime.MinValue.
        m_cloudImpl.EventDataLoadFailed -= OnCheckDataLoadFailed;
        m_cloudImpl.EventDataLoaded -= OnCheckDataLoaded;
        DateTime date = m_cloudImpl.GetDateTime(DateKeyName, DateTime.MinValue);
        m_checkCallback.SafeInvoke(date);
    }

    private void OnCheckDataLoadFailed()
    {
        m_cloudImpl.EventDataLoadFailed -= OnCheckDataLoadFailed;
        m_cloudImpl.EventDataLoaded -= OnCheckDataLoaded; 
        m_checkCallback.SafeInvoke(DateTime.MinValue);
    }

    public bool IsHasContent {
        get {
            var cloudDate = m_cloudImpl.GetDateTime(DateKeyName, DateTime.MinValue);
            return cloudDate != DateTime.MinValue;
        }
    }

    public bool IsOtherDevice {
        get {
            // A missing id reads as an empty string, which differs from this device's id, so an
            // unstamped store counts as another device.
            string ourDeviceId = m_cloudImpl.GetString(DeviceIdKeyName, string.Empty);
            if (ourDeviceId != SystemInfo.deviceUniqueIdentifier)
                return true;

            // Even when the device id matches, a differing account setup date also counts as
            // another device. default(DateTime) equals DateTime.MinValue.
            var date = m_cloudImpl.GetDateTime(AccountSettings.SetupDateName, default(DateTime));
            if (date != Profile.Instance.AccountSettings.SetupDate)
                return true;

            return false;
        }
    }

    public CloudStatus CloudStatus
    {
        get
        {
            // Authentication is checked first, so an unauthenticated device with no network
            // reports Unauthed rather than NoInternet.
            if (!GoogleCloudController.Authenticated)
                return global::CloudStatus.Unauthed;
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return global::CloudStatus.NoInternet;
            return global::CloudStatus.Available;
        }
    }
}
