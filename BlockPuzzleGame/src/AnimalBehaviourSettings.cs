/*
 * Holds one animal's saved state and copies it to and from a PlayerPrefsImpl store: level,
 * appearance, disease, sleep and shower data, plus four happiness values and the last-update time
 * for each. Load reads every field, passing a default for each key, and replaces the timestamp
 * dictionary. Load must run before GetHappinessDateTime, which indexes that dictionary directly.
 * Save writes the same keys back. The four happiness floats are private fields, reached only
 * through GetHappinessValue and SetHappinessValue, which map each HappinessType to its field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AnimalBehaviourSettings
{
	#region Constant Fields

	public const AnimalSkinType DefaultAnimalSkinType = AnimalSkinType.Skin1;
	public const DiseaseState DefaultDeseaseValue = DiseaseState.Normal;
	public const float DefaultPlayValue = 0.5f;
	public const float DefaultToiletValue = 0.5f;
	public const float DefaultFeedValue = 0.5f;
	public const float DefaultSleepValue = 0.5f;
	public const int DefaultUnwashWalkTimes = 0;
	/// <summary>
	/// Load compares the stored max against this value, so a stored -1 is handled the same way as
	/// no stored value at all.
	/// </summary>
	public const int DefaultMaxAnimalLevel = -1;

	private const string NeedSendAnimalLevelName = "NeedSendAnimalLevel";
	private const string DeseaseValueName = "DiseaseValue";
	private const string LastShowerDateTimeName = "LastShowerDateTime";
	private const string UnwashWalkTimesName = "UnwashWalkTimes";

	#endregion

	#region Fields

	/// <summary>
	/// One timestamp per HappinessType, filled by Load. Before Load it is empty, so
	/// GetHappinessDateTime would throw KeyNotFoundException.
	/// </summary>
	private Dictionary<HappinessType, DateTime> LastHappinessDateTime = new Dictionary<HappinessType, DateTime>();

	private float m_play = DefaultPlayValue;
	private float m_toilet = DefaultToiletValue;
	private float m_feed = DefaultFeedValue;
	private float m_sleep = DefaultSleepValue;

	#endregion

	#region Properties

	public int AnimalLevel
	{
		get;
		set;
	}

	public int MaxAnimalLevel
	{
		get;
		set;
	}

	public bool NeedSendAnimalLevel
	{
		get;
		set;
	}

	public int Experience
	{
		get;
		set;
	}

	public AnimalSex AnimalSex
	{
		get;
		set;
	}

	public AnimalAge AnimalAge
	{
		get;
		set;
	}

	public AnimalDressType AnimalDressType
	{
		get;
		set;
	}

	public AnimalSkinType AnimalSkinType
	{
		get;
		set;
	}

    public DiseaseState DiseaseValue
    {
        get;
        set;
    }

	public bool IsSleep
	{
		get;
		set;
	}

	public DateTime LastShowerDateTime
	{
		get;
		set;
	}

	public int UnwashWalkTimes
	{
		get;
		set;
	}

	#endregion

	#region Methods

	public void Load(PlayerPrefsImpl prefsImpl)
	{
		LastHappinessDateTime = new Dictionary<HappinessType, DateTime>();

		// Concatenating an enum uses its member name, so this key is "AnimalBehaviourType" +
		// "HappinesPlay" = "AnimalBehaviourTypeHappinesPlay". Save builds the same four keys.
		m_play = prefsImpl.GetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesPlay, DefaultPlayValue);
		m_toilet = prefsImpl.GetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesToilet, DefaultToiletValue);
		m_feed = prefsImpl.GetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesFeed, DefaultFeedValue);
		m_sleep = prefsImpl.GetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesSleep, DefaultSleepValue);
        DiseaseValue = (DiseaseState)prefsImpl.GetInt32(DeseaseValueName, (int)DefaultDeseaseValue);
        IsSleep = prefsImpl.GetBoolean("IsSleep", false);
        AnimalSex = (AnimalSex)prefsImpl.GetInt32("AnimalSex", 0);
        AnimalAge = (AnimalAge)prefsImpl.GetInt32("AnimalAge", 0);
        AnimalDressType = (AnimalDressType)prefsImpl.GetInt32("AnimalDressType", 0);
        AnimalSkinType = (AnimalSkinType)prefsImpl.GetInt32("AnimalSkinType", (int)DefaultAnimalSkinType);
        AnimalLevel = prefsImpl.GetInt32("AnimalLevel", 0);
        MaxAnimalLevel = prefsImpl.GetInt32("MaxAnimalLevel", DefaultMaxAnimalLevel);
        if(MaxAnimalLevel == DefaultMaxAnimalLevel)
        {
            // When this variable is first read from file, its value
            // is set to AnimalLevel.
            MaxAnimalLevel = AnimalLevel;
        }
		NeedSendAnimalLevel = prefsImpl.GetBoolean(NeedSendAnimalLevelName, false);
		Experience = prefsImpl.GetInt32("Experience", 0);
		// When nothing is stored, this defaults to the current UTC time, so the shower clock
		// starts at the first load.
		LastShowerDateTime = prefsImpl.GetDateTime(LastShowerDateTimeName, DateTime.UtcNow);
		UnwashWalkTimes = prefsImpl.GetInt32(UnwashWalkTimesName, DefaultUnwashWalkTimes);

        // Each HappinessType value gets an entry keyed by its name plus "DateTime" (Play gives
        // "PlayDateTime"), defaulting to the local current time. Add is used on the dictionary
        // replaced at the top of Load.
        HappinessType[] typies = (HappinessType[])Enum.GetValues(typeof(HappinessType));
        foreach (HappinessType type in typies)
        {
            DateTime dateTime = prefsImpl.GetDateTime(type.ToString() + "DateTime", System.DateTime.Now);
            LastHappinessDateTime.Add(type, dateTime);
        }
	}

	public void Save(PlayerPrefsImpl prefsImpl)
	{
		prefsImpl.SetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesPlay, m_play);
		prefsImpl.SetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesToilet, m_toilet);
		prefsImpl.SetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesFeed, m_feed);
		prefsImpl.SetFloat(typeof(AnimalBehaviourType).Name + AnimalBehaviourType.HappinesSleep, m_sleep);
        prefsImpl.SetInt32(DeseaseValueName, (int)DiseaseValue);
        prefsImpl.SetBoolean("IsSleep", IsSleep);
        prefsImpl.SetInt32("AnimalSex", (int)AnimalSex);
        prefsImpl.SetInt32("AnimalAge", (int)AnimalAge);
        prefsImpl.SetInt32("AnimalDressType", (int)AnimalDressType);
        prefsImpl.SetInt32("AnimalSkinType", (int)AnimalSkinType);
        prefsImpl.SetInt32("AnimalLevel", AnimalLevel);
        prefsImpl.SetInt32("MaxAnimalLevel", MaxAnimalLevel);
        prefsImpl.SetBoolean(NeedSendAnimalLevelName, NeedSendAnimalLevel);
        prefsImpl.SetInt32("Experience", Experience);
		prefsImpl.SetDateTime(LastShowerDateTimeName, LastShowerDateTime);
		prefsImpl.SetInt32(UnwashWalkTimesName, UnwashWalkTimes);
  
        // Writes only the types present in the dictionary, so a Save before any Load writes no
        // timestamps.
        foreach(HappinessType type in LastHappinessDateTime.Keys)
        {
            prefsImpl.SetDateTime(type.ToString() + "DateTime", LastHappinessDateTime[type]);
        }
	}

	public void SetHappinessDateTime(HappinessType hapType)
	{
		// Stamps local time, the same kind of clock Load uses as the default for these entries.
		LastHappinessDateTime[hapType] = DateTime.Now;
	}

	public DateTime GetHappinessDateTime(HappinessType hapType)
	{
		return LastHappinessDateTime[hapType];
	}

	/// <summary>
	/// Any type other than the four handled here returns 0.
	/// </summary>
	public float GetHappinessValue(HappinessType hapType)
	{
		switch (hapType)
		{
			case HappinessType.Play: return m_play;
			case HappinessType.Toilet: return m_toilet;
			case HappinessType.Feed: return m_feed;
			case HappinessType.Sleep: return m_sleep;
			default: return 0;
		}
	}

	/// <summary>
	/// Stores the value as given, with no range check. Unhandled types are ignored without error.
	/// </summary>
	public void SetHappinessValue(HappinessType hapType, float value)
	{
		switch (hapType)
		{
			case HappinessType.Play: m_play = value; break;
			case HappinessType.Toilet: m_toilet = value; break;
			case HappinessType.Feed: m_feed = value; break;
			case HappinessType.Sleep: m_sleep = value; break;
		}
	}

	#endregion
}
