using System.Globalization;
using UnityEngine;

/// <summary>
/// Extra PlayerPrefs value types, each stored under a single key.
/// </summary>
public static class PlayerPrefsX
{
    /// <summary>
    /// Stored as one string "x;y;z" (invariant culture).
    /// </summary>
    public static Vector3 GetVector3(string key, Vector3 defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }

        var parts = PlayerPrefs.GetString(key).Split(';');
        return new Vector3(Parse(parts[0]), Parse(parts[1]), Parse(parts[2]));
    }

    public static void SetVector3(string key, Vector3 value)
    {
        PlayerPrefs.SetString(key, string.Format(CultureInfo.InvariantCulture, "{0:R};{1:R};{2:R}", value.x, value.y, value.z));
    }

    private static float Parse(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }
}
