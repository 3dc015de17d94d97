/*
 * A reward of coins and tickets; the two flags are left out of JSON and are true only for positive
 * counts.
 */
using System;
using PlayFab.Serialization.JsonFx;

[Serializable]
public class MysteryRewardData : DataObj
{
	public int coins;
	public int tickets;

	[JsonIgnore]
	public bool HasCoinsReward
	{
		get { return coins > 0; }
	}

	[JsonIgnore]
	public bool HasTicketsReward
	{
		get { return tickets > 0; }
	}
}
