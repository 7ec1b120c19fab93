/*
 * One balance entry pairing an education institution type with the level at which it opens.
 */
using SysCollection = System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class EducationInstitutionBalance
{
    [SerializeField]
    private EducationInstitutionType m_intitutionType;
    /// <summary>
    /// Defaults to 1 for entries whose level is never set in the inspector.
    /// </summary>
    [SerializeField]
    private int m_openingLevel = 1;

    public EducationInstitutionType IntitutionType
    {
        get
        {
            return m_intitutionType;
        }
    }

    public int OpeningLevel
    {
        get
        {
            return m_openingLevel;
        }
    }
}
