using System;
using PlayFab.ClientModels;
using PlayFab.Serialization.JsonFx;

[Serializable]
public class PlayerData : DataObj
{
	public string playerId = string.Empty;
	public string userName = string.Empty;
	public string fullName = string.Empty;
	public string titleDisplayName = string.Empty;
	public string facebookId = string.Empty;
	public int playerLevel;
	public int coins;
	public int tickets;
	public int leaderboardPosition;

	[JsonIgnore]
	public string DisplayName
	{
		// Falls back from title display name to full name to user name; empty strings count as
		// missing.
		get
		{
			if (!string.IsNullOrEmpty(titleDisplayName))
				return titleDisplayName;
			if (!string.IsNullOrEmpty(fullName))
				return fullName;
			return userName;
		}
	}

	[JsonIgnore]
	public bool IsLinkedFacebook
	{
		get { return !string.IsNullOrEmpty(facebookId); }
	}

	[JsonIgnore]
	public bool HasTickets
	{
		get { return tickets > 0; }
	}

	public void UpdateFromPlayerLeaderboardEntry(PlayerLeaderboardEntry entry)
	{
		playerId = entry.PlayFabId;
		titleDisplayName = entry.DisplayName;
		// playerLevel takes the value of whichever statistic the leaderboard was queried for.
		playerLevel = entry.StatValue;
		leaderboardPosition = entry.Position;
	}

	public void UpdateFromFriendInfo(FriendInfo info)
	{
		// Only these three fields are overwritten; the rest keep their earlier values.
		playerId = info.FriendPlayFabId;
		userName = info.Username;
		titleDisplayName = info.TitleDisplayName;
	}
}
