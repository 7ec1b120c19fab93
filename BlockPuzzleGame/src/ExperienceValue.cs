/*
 * A serializable pair of an experience type and an integer amount; the constructor sets both, but
 * the fields stay public and mutable.
 */
using SysCollection = System.Collections.Generic;
using System;

[Serializable]
public class ExperienceValue
{
    public ExperienceType Type;
    public int Value;

    public ExperienceValue(ExperienceType type, int value)
    {
        Type = type;
        Value = value;
    }
}
