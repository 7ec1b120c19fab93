/// <summary>
/// Maps the four Happines* behaviour types to happiness needs. IsHappines is true only for
/// HappinesPlay, HappinesToilet, HappinesFeed and HappinesSleep, and ToHappinessType returns the
/// matching HappinessType for each of them.
/// </summary>
public static class AnimalBehaviourTypeExtentions
{
    public static bool IsHappines(this AnimalBehaviourType _this)
    {
        switch (_this)
        {
            case AnimalBehaviourType.HappinesPlay:
            case AnimalBehaviourType.HappinesToilet:
            case AnimalBehaviourType.HappinesFeed:
            case AnimalBehaviourType.HappinesSleep:
                return true;
        }

        return false;
    }

    public static HappinessType ToHappinessType(this AnimalBehaviourType _this)
    {
        switch (_this)
        {
            case AnimalBehaviourType.HappinesPlay:
                return HappinessType.Play;
            case AnimalBehaviourType.HappinesToilet:
                return HappinessType.Toilet;
            case AnimalBehaviourType.HappinesFeed:
                return HappinessType.Feed;
            case AnimalBehaviourType.HappinesSleep:
                return HappinessType.Sleep;
        }

        // Any other behaviour type has no happiness need and throws, so callers check IsHappines
        // first.
        throw new System.Exception(string.Format("Unsupported anim behaviour type '{0}'", _this));
    }
}
