/*
 * Sound and vibration read as 1, and the best score as 0, until their keys have been stored.
 */
using UnityEngine;

/// <summary>
/// The game's stored values over PlayerPrefs. Save writes at once.
/// </summary>
public static class Storage {
    public static int sound {
        get { return PlayerPrefs.GetInt("sound", 1); }
    }

    public static int vibration {
        get { return PlayerPrefs.GetInt("vibration", 1); }
    }

    public static int bestScore {
        get { return PlayerPrefs.GetInt("bestScore", 0); }
    }

    /// <summary>
    /// Only a stored 1 counts as true, and a missing key reads as 0, so it gives false.
    /// </summary>
    public static bool GetBool (string key) {
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    public static void Save (string key, int value) {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
