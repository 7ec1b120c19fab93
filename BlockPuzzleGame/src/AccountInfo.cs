/*
 * Keeps the player's coin balance in Profile.Instance.AccountSettings and reports every change to
 * AnalyticsManager. AddCoins and SpendCoins change the balance through the TamabuksCount setter,
 * which raises EventTamabuksCountChanged. They also keep a separate RealCoins counter. SpendCoins
 * does not check the balance itself; CheckPayEnable is the separate affordability test.
 */
using System;
using UnityEngine;

public class AccountInfo {
    public event Action<int> EventTamabuksCountChanged;

    public int TamabuksCount {
        get { return Profile.Instance.AccountSettings.TamabaksCount; }
        // Skips the write and the event when the value is unchanged, so adding or spending zero
        // raises nothing.
        private set {
            if(Profile.Instance.AccountSettings.TamabaksCount == value) return;
            Profile.Instance.AccountSettings.TamabaksCount = value;
            EventTamabuksCountChanged.SafeInvoke(value);
        }
    }

    /// <summary>
    /// Checks wall, window, left group and right group in that order, and returns true at the first
    /// selected prop that ResourceManager says needs an asset bundle.
    /// </summary>
    public bool IsARRoomNeedAssetBundle {
        get {
            var wallId = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.Wall];
            if (ResourceManager.IsNeedLoadAssetBundleRoom(RoomPropCategory.Wall, wallId))
                return true;

            var windowsId = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.Window];
            if (ResourceManager.IsNeedLoadAssetBundleRoom(RoomPropCategory.Window, windowsId))
                return true;

            var leftGroupId = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.GroupLeft];
            if (ResourceManager.IsNeedLoadAssetBundleRoom(RoomPropCategory.GroupLeft, leftGroupId))
                return true;

            var rightGroupId = Profile.Instance.RoomSettings.SelectedRoomProps[RoomPropCategory.GroupRight];
            if (ResourceManager.IsNeedLoadAssetBundleRoom(RoomPropCategory.GroupRight, rightGroupId))
                return true;

            return false;
        }
    }

    public bool IsNeedLoadAssetBundleAge {
        get {
            // Only puppies skip the bundle; every other age needs one.
            if (MainManager.Instance.AnimalInfo.AnimalAge == AnimalAge.Puppy)
                return false;
            return true;
        }
    }

    public AccountInfo(Profile profile) {
    }

    public void AddCoins(int count, CoinSourceType sourceType, bool isRealCoins = false) {
        TamabuksCount += count;
        if(isRealCoins) {
            Profile.Instance.AccountSettings.RealCoins += count;
        }
        AnalyticsManager.Instance.AddCoins(count, sourceType);
    }

    public void SpendCoins(int count, CoinSpendType target, string targetType) {
        TamabuksCount -= count;
        // Decided before the deduction: with RealCoins at 30, spending 50 still counts as real,
        // and the clamp leaves RealCoins at 0.
        var isReal = Profile.Instance.AccountSettings.RealCoins > 0;

        if(isReal) {
            Profile.Instance.AccountSettings.RealCoins = Mathf.Max(0, Profile.Instance.AccountSettings.RealCoins - count);
        }
        AnalyticsManager.Instance.SpendCoins(count, target, targetType, isReal);
    }

    public bool CheckPayEnable(int price) {
        return (Profile.Instance.AccountSettings.TamabaksCount - price) >= 0;
    }
}
