/*
 * Holds the configured offer list and tells whether a holiday offer is currently running.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class SharesInfoBalance
{
#region editor
    [SerializeField]
    private SharesTypeInfo[] m_infos = new SharesTypeInfo[0];
#endregion

    public SharesTypeInfo[] Infos
    {
        get
        {
            return m_infos;
        }
    }

    public bool IsSharesActive(string sharesName)
    {
        // First throws if no offer has this name. After that, only Holiday offers are supported
        // and any other type throws.
        var info = m_infos.First(t => t.Name == sharesName);
        switch (info.SharesType)
        {
            case SharesType.Holiday:
                return IsHolidayActive(info);
            default:
                throw new Exception("Unsupported shares type '" + info.SharesType + "'");
        }
    }

    /// <summary>
    /// Active means StartDate &lt;= now &lt;= StartDate + Duration, with both ends inclusive.
    /// StartDate is resolved against the current year.
    /// </summary>
    public bool IsHolidayActive(SharesTypeInfo info)
    {
        var startTime = info.StartDate;
        if (DateTime.Now < startTime)
        {
            return false;
        }
        var interval = info.Duration;
        var endTime = startTime.Add(interval);
        if (DateTime.Now > endTime)
        {
            return false;
        }
        return true;
    }
}
