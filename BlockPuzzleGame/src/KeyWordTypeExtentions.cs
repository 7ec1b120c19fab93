/*
 * Extension methods on KeyWordType: simple equality predicates, a test for the dance parts, and a
 * mapping of each key word to the animal behaviour it triggers.
 */
using System;

using UnityEngine;


public static class KeyWordTypeExtentions
{
    public static bool IsNone(this KeyWordType _this)
    {
        return _this == KeyWordType.None;
    }

    public static bool IsGame(this KeyWordType _this)
    {
        return _this == KeyWordType.Game;
    }

    public static bool IsNight(this KeyWordType _this)
    {
        return _this == KeyWordType.Night;
    }

    public static bool IsWC(this KeyWordType _this)
    {
        return _this == KeyWordType.WC;
    }

    public static bool IsEat(this KeyWordType _this)
    {
        return _this == KeyWordType.Eat;
    }

    public static bool IsName(this KeyWordType _this)
    {
        return _this == KeyWordType.Name;
    }

    /// <summary>
    /// Only Dance1 to Dance5 count as parts; DanceFull is not one.
    /// </summary>
    public static bool IsDancePart(this KeyWordType _this)
    {
        switch (_this)
        {
            case KeyWordType.Dance1:
            case KeyWordType.Dance2:
            case KeyWordType.Dance3:
            case KeyWordType.Dance4:
            case KeyWordType.Dance5:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Each listed key word maps to one behaviour, for example Name → HeadTracking and Eat →
    /// HappinesFeed.
    /// </summary>
    public static AnimalBehaviourType ToAnimalBehaviourType(this KeyWordType _this)
    {
        switch (_this)
        {
            case KeyWordType.Eat       : return AnimalBehaviourType.HappinesFeed;
            case KeyWordType.Game      : return AnimalBehaviourType.HappinesPlay;
            case KeyWordType.Name      : return AnimalBehaviourType.HeadTracking;
            case KeyWordType.Night     : return AnimalBehaviourType.HappinesSleep;
            case KeyWordType.WC        : return AnimalBehaviourType.HappinesToilet;
            case KeyWordType.Bark      : return AnimalBehaviourType.Bark;
            case KeyWordType.SitDown   : return AnimalBehaviourType.SitDown;
            case KeyWordType.GivePaw   : return AnimalBehaviourType.GivePaw;
            case KeyWordType.Somersault: return AnimalBehaviourType.Somersault;
            case KeyWordType.LieDown     : return AnimalBehaviourType.LieDown;
            case KeyWordType.Dance1    : return AnimalBehaviourType.Dance1;
            case KeyWordType.Dance2    : return AnimalBehaviourType.Dance2;
            case KeyWordType.Dance3    : return AnimalBehaviourType.Dance3;
            case KeyWordType.Dance4    : return AnimalBehaviourType.Dance4;
            case KeyWordType.Dance5    : return AnimalBehaviourType.Dance5;
            case KeyWordType.DanceFull : return AnimalBehaviourType.DanceFull;
        }

        // Any value without a case, including None, throws with that value's name in the message.
        throw new Exception("Unknown KeyWordType '" + _this + "'");
    }
}
