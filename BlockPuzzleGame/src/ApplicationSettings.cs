/*
 * Holds app-wide settings and moves them to and from PlayerPrefsImpl: music and sound volumes, a
 * server version string, a three-state flag, free-toy data and one on/off switch per ShareTarget.
 * Load must run before the indexer is used, because Load fills the ShareTarget dictionary with one
 * entry per enum value and the indexer reads that dictionary directly.
 */
using System;
using System.Collections.Generic;
using System.Text;

public class ApplicationSettings
{
	public const float DefaultMusicVolume = 1f;
	public const float DefaultSoundVolume = 1f;
	public const string DefaultServerVersion = "";
	public const int DefaultIsShouldUseKudan = 0;
	public const int DefaultFreeToyRandomIndex = 0;
	public const int DefaultFreeToysLeft = 4;

	public const string MusicVolumeName = "MusicVolume";
	public const string SoundVolumeName = "SoundVolume";
	public const string ServerVersionName = "ServerVersion";
	public const string IsShouldUseKudanName = "IsShouldUseKudan";
    public const string FreeToyRandomDateName = "FreeToyRandomDate";
    public const string FreeToyRandomIndexName = "FreeToyRandomIndex";
	public const string FreeToysLeftName = "FreeToysLeft";

	/// <summary>
	/// One flag per ShareTarget value, stored under the member name as key. It is empty until Load,
	/// so the indexer throws KeyNotFoundException before then.
	/// </summary>
	private Dictionary<ShareTarget, bool> ShareTarget = new Dictionary<ShareTarget, bool>();

	public ApplicationSettings()
	{
    }
    
    public Single MusicVolume
	{
		get;
		set;
	}

	public Single SoundVolume
	{
		get;
		set;
	}

	public string ServerVersion
	{
		get;
		set;
	}

	public bool? IsShouldUseKudan
	{
		get;
		set;
	}

    public DateTime FreeToyRandomDate
    {
        get;
        set;
    }

    public Int32 FreeToyRandomIndex
    {
        get;
        set;
    }

	public int FreeToysLeft
	{
		get;
		set;
	}

	public void Load(PlayerPrefsImpl prefsImpl)
	{
		MusicVolume = prefsImpl.GetFloat(MusicVolumeName, DefaultMusicVolume);
		SoundVolume = prefsImpl.GetFloat(SoundVolumeName, DefaultSoundVolume);
		ServerVersion = prefsImpl.GetString(ServerVersionName, DefaultServerVersion);
		// The nullable flag is stored as an int: 0 gives null, 1 gives false, and any other number
		// gives true.
		int rawValue = prefsImpl.GetInt32(IsShouldUseKudanName, DefaultIsShouldUseKudan);
		if(rawValue == 0)
		{
			IsShouldUseKudan = null;
		}
		else
		{
			IsShouldUseKudan = rawValue == 1 ? false : true;
		}
		// A missing date reads as DateTime.MinValue.
		FreeToyRandomDate = prefsImpl.GetDateTime(FreeToyRandomDateName, DateTime.MinValue);
		FreeToyRandomIndex = prefsImpl.GetInt32(FreeToyRandomIndexName, DefaultFreeToyRandomIndex);
		FreeToysLeft = prefsImpl.GetInt32(FreeToysLeftName, DefaultFreeToysLeft);

        ShareTarget.Clear();
        ShareTarget[] targets = (ShareTarget[])Enum.GetValues(typeof(ShareTarget));
        foreach (ShareTarget target in targets)
        {
            // Each switch defaults to false when no value is stored under its name.
            bool settings = prefsImpl.GetBoolean(target.ToString(), false);
            ShareTarget.Add(target, settings);
        }
	}

	public void Save(PlayerPrefsImpl prefsImpl)
	{
		prefsImpl.SetFloat(MusicVolumeName, MusicVolume);
		prefsImpl.SetFloat(SoundVolumeName, SoundVolume);
		prefsImpl.SetString(ServerVersionName, ServerVersion);
		int rawValue = 0;
		if(IsShouldUseKudan.HasValue)
		{
			// Inverse of the mapping in Load: null is written as 0, false as 1 and true as 2.
			rawValue = IsShouldUseKudan.Value == false ? 1 : 2;
		}
		prefsImpl.SetInt32(IsShouldUseKudanName, rawValue);
		prefsImpl.SetDateTime(FreeToyRandomDateName, FreeToyRandomDate);
		prefsImpl.SetInt32(FreeToyRandomIndexName, FreeToyRandomIndex);
		prefsImpl.SetInt32(FreeToysLeftName, FreeToysLeft);

        foreach (var share in ShareTarget)
        {
            prefsImpl.SetBoolean(share.Key.ToString(), share.Value);
        }
	}

    public bool this[ShareTarget type]
    {
        get
        {
            return ShareTarget[type];
        }
        set
        {
            // The old value is read first, so setting a type missing from the dictionary also
            // throws. An unchanged value returns without writing.
            bool oldValue = ShareTarget[type];
            if (oldValue == value) return;

            ShareTarget[type] = value;
        }
    }
}
