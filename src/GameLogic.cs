using System;
using UnityEngine;
using PathologicalGames;

/// <summary>
/// The match flow (questions, moves, turns, results) is not driven from here yet.
/// </summary>
public class GameLogic : MonoBehaviour
{
	public static DateTime gameTimerEndTimestamp;

	// The display slot of the right answer.
	public int answerIndex;

	private int questionId;

	public int Coins
	{
		get { return OnlineCore.instance.userPlayerData.coins; }
		set { OnlineCore.instance.userPlayerData.coins = value; }
	}

	public void OnChoiceButtonInteraction(int slot, string text, bool isTap)
	{
		ChoiceButton button = PoolManager.Pools["ChoicesPool"][slot].GetComponent<ChoiceButton>();
		if (slot == answerIndex)
			button.ShowCorrectState();
		else
			button.ShowWrongState();
	}

	public void ForfeitGame()
	{
		OnlineCore.instance.networkingCore.RunCloseGame(true);
	}

	public void SendHalfItEvent()
	{
		GoogleAnalyticsHook.SendQuestionPowerupEvent(questionId, "HalfIt");
	}

	public void SendExtraTryEvent()
	{
		GoogleAnalyticsHook.SendQuestionPowerupEvent(questionId, "ExtraTry");
	}

	/// <summary>
	/// Reads a DateTime stored with ToBinary() under key; "0", empty or unreadable gives defaultValue.
	/// </summary>
	public static DateTime ReadTimestamp(string key, DateTime defaultValue)
	{
		long binary;
		if (!long.TryParse(PlayerPrefs.GetString(key), out binary) || binary == 0)
			return defaultValue;
		return DateTime.FromBinary(binary);
	}
}
