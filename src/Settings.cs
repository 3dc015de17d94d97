using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Settings
{
	/// <summary>
	/// Throws NullReferenceException while OnlineCore.instance is unset.
	/// </summary>
	public static Settings instance
	{
		get { return OnlineCore.instance.settings; }
	}

	public string loadingScene = "PreLoadingLobbyScene";
	public string mainMenuScene = "LobbyScene";
	public string coreGameScene = "GameScene";
	public string mysteryBoxScene = "MysteryBoxScene";
	public string authenticationScene = "AndroidLoginScene";
	public string waitingForOpponentScene = "WaitingForOpponentScene";

	Dictionary<string, string> values;

	public bool IsInited
	{
		get { return values != null; }
	}

	public void Load(Dictionary<string, string> settings)
	{
		values = settings;
	}

	public string GetString(string key)
	{
		// Throws for a missing key, and before Load has run.
		return values[key];
	}

	public int GetInt(string key)
	{
		// int.Parse throws on a non-numeric value.
		return int.Parse(values[key]);
	}

	public static long MinutesToMilliseconds(int minutes)
	{
		// The multiplication is done in long, e.g. 5 minutes gives 300000.
		return minutes * 60000L;
	}

	public static long GetServerTimeNow()
	{
		// Reads the device clock as Unix milliseconds in UTC.
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		Debug.Log("Server time: " + now);
		return now;
	}
}
