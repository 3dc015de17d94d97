using UnityEngine;

public static class PlayerPrefsExtensions
{
	public static bool GetBool(this PlayerPrefs prefs, string key)
	{
		// Only 1 counts as true. A missing key reads as 0 and so as false.
		return PlayerPrefs.GetInt(key) == 1;
	}
}
