/*
 * Serialized balance data for education: opening levels per institution type and prices per key
 * word type. Both arrays are exposed as they are, and two lookup methods search them linearly by
 * type.
 */
using SysCollection = System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class EducationBalance
{
    [SerializeField]
    private EducationInstitutionBalance[] m_institutionBalances = new EducationInstitutionBalance[0];
    [SerializeField]
    private EducationWordBalance[] m_wordBalances = new EducationWordBalance[0];

    public EducationInstitutionBalance[] InstitutionBalances
    {
        get
        {
            return m_institutionBalances;
        }
    }

    public EducationWordBalance[] WordBalances
    {
        get
        {
            return m_wordBalances;
        }
    }

    /// <summary>
    /// First makes the earliest matching entry win, and a type that is not listed throws
    /// InvalidOperationException; no fallback level is returned.
    /// </summary>
    public int GetInstitutionOpenLevel(EducationInstitutionType type)
    {
        var item = m_institutionBalances.First(t => t.IntitutionType == type);
        return item.OpeningLevel;
    }

    public int GetKeyWordPrice(KeyWordType type)
    {
        var item = m_wordBalances.First(t => t.WordType == type);
        return item.Price;
    }
}
