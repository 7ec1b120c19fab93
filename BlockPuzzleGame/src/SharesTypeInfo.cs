/*
 * Serializable configuration for one offer: its type, level condition, yearly start date,
 * duration, repeat interval, bonus, two product types and name. StartDate, Duration and
 * RepeatInterval are recomputed on every read. StartDate also depends on the current clock, so
 * repeated reads can differ.
 */
using System;
using UnityEngine;

[Serializable]
public class SharesTypeInfo
{
    #region editor
    [SerializeField]
    private SharesType m_sharesType;
    [SerializeField]
    private SharesCondition m_condition;

    [SerializeField]
    private SharesDate m_startDate;
    [SerializeField]
    private SharesTimeSpan m_duration;
    [SerializeField]
    private SharesTimeSpan m_repeatInterval;

    [SerializeField]
    private SharesBonus m_bonus;
    [SerializeField]
    private PurchaseProductType m_originalPrice;
    [SerializeField]
    private PurchaseProductType m_newPrice;
    /// <summary>
    /// The name is the key in the profile's shown and accepted records and is part of the item
    /// asset path.
    /// </summary>
    [SerializeField]
    private string m_sharesName = string.Empty;
    #endregion

    public string Name
    {
        get
        {
            return m_sharesName;
        }
    }

    public SharesType SharesType
    {
        get
        {
            return m_sharesType;
        }
    }

    public SharesCondition Condition
    {
        get
        {
            return m_condition;
        }
    }
        
    /// <summary>
    /// The stored month and day are placed in the current year, so the offer recurs yearly; an
    /// offer whose span crosses New Year resolves to last year's start while that span is still running.
    /// </summary>
    public DateTime StartDate
    {
        get
        {
            DateTime now = DateTime.Now;
            DateTime start = new DateTime(now.Year, m_startDate.Month, m_startDate.Day);
            // Example: a stored date of 25 Dec with a 14-day duration. On 3 Jan, this year's 25
            // Dec is still ahead, and last year's 25 Dec plus 14 days is 8 Jan, which is later
            // than 3 Jan, so last year's start is returned. On 10 Jan the coming 25 Dec is
            // returned, and the offer counts as inactive.
            if (start > now && start.AddYears(-1) + Duration > now)
            {
                return start.AddYears(-1);
            }
            return start;
        }
    }

    public TimeSpan Duration
    {
        get
        {
            return TimeSpan.FromSeconds(m_duration.TotalSeconds);
        }
    }

    public TimeSpan RepeatInterval
    {
        get
        {
            return TimeSpan.FromSeconds(m_repeatInterval.TotalSeconds);
        }
    }

    public SharesBonus Bonus
    {
        get
        {
            return m_bonus;
        }
    }

    public PurchaseProductType OriginalPrice
    {
        get
        {
            return m_originalPrice;
        }
    }

    /// <summary>
    /// The board buys this product for first-purchase offers and OriginalPrice for all others.
    /// </summary>
    public PurchaseProductType NewPrice
    {
        get
        {
            return m_newPrice;
        }
    }
}
