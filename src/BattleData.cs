/*
 * Holds one saved game as the backend stores it and derives the signed-in player's view of it: the
 * opponent, both scores, a status label and the time left as hours and minutes. Build turns the
 * parallel per-player lists into dictionaries keyed by player id, and GetHashtable flattens the
 * game into short keys for room properties. Missing list entries read as 0 through At, so lists
 * shorter than playerInfos never throw.
 */
using System;
using System.Collections.Generic;
using PlayFab.Serialization.JsonFx;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// Per-player lists (scores, movesCount, movesTime) follow the order of playerInfos;
// times are in milliseconds, startTime since the Unix epoch.
[Serializable]
public class BattleData : DataObj
{
	public string gameId;
	public int gameMode;
	public List<PlayerData> playerInfos = new List<PlayerData>();
	public string currentPlayerTurn = string.Empty;
	public int roundNumber;
	public List<int> scores = new List<int>();
	public List<int> movesCount = new List<int>();
	public List<int> movesTime = new List<int>();
	public Dictionary<string, int> playerScores;
	public Dictionary<string, int> playerMovesCount;
	public Dictionary<string, int> playerMovesTime;
	public long startTime;
	public List<QuestionContainer> questions = new List<QuestionContainer>();
	public List<string> winner = new List<string>();
	public long timeRemaining;

	[JsonIgnore]
	public PlayerData OpponentData
	{
		// The first player whose id isn't the signed-in user's; null when there is none, which
		// TheirScore turns into 0.
		get { return playerInfos.Find(p => p.playerId != OnlineCore.instance.UserID); }
	}

	[JsonIgnore]
	public int YourScore
	{
		get { return ScoreOf(OnlineCore.instance.UserID); }
	}

	[JsonIgnore]
	public int TheirScore
	{
		get { return OpponentData == null ? 0 : ScoreOf(OpponentData.playerId); }
	}

	[JsonIgnore]
	public string StatusString
	{
		get
		{
			if (winner.Count > 0)
				return "Finished";
			// Checked after the winner, so a finished game never reads as expired.
			if (timeRemaining <= 0)
				return "Expired";
			return currentPlayerTurn == OnlineCore.instance.UserID ? "Your Turn" : "Their Turn";
		}
	}

	[JsonIgnore]
	public string StatusTime
	{
		get
		{
			// Negative times clamp to 0; for example 5,400,000 ms gives 90 minutes, shown as "1h
			// 30m".
			long minutes = Math.Max(0, timeRemaining) / 60000;
			return minutes / 60 + "h " + minutes % 60 + "m";
		}
	}

	[JsonIgnore]
	public string FinishedGameStatus
	{
		get
		{
			// No winner reads as expired, and two or more winners as a draw.
			if (winner.Count == 0)
				return "Expired";
			if (winner.Count > 1)
				return "Draw";
			return winner.Contains(OnlineCore.instance.UserID) ? "You Won" : "You Lost";
		}
	}

	int ScoreOf(string id)
	{
		int i = playerInfos.FindIndex(p => p.playerId == id);
		return At(scores, i);
	}

	static int At(List<int> list, int i)
	{
		// An index of -1 (player not found), a null list or an index past the end all read as 0.
		return i >= 0 && list != null && i < list.Count ? list[i] : 0;
	}

	/// <summary>
	/// Must run before the dictionaries are read; each call replaces them, and a duplicate player
	/// id keeps the values of its last index.
	/// </summary>
	public void Build()
	{
		playerScores = new Dictionary<string, int>();
		playerMovesCount = new Dictionary<string, int>();
		playerMovesTime = new Dictionary<string, int>();
		for (int i = 0; i < playerInfos.Count; i++)
		{
			string id = playerInfos[i].playerId;
			playerScores[id] = At(scores, i);
			playerMovesCount[id] = At(movesCount, i);
			playerMovesTime[id] = At(movesTime, i);
		}
	}

	public Hashtable GetHashtable()
	{
		Hashtable hash = new Hashtable();
		hash["gm"] = gameMode;
		for (int i = 0; i < playerInfos.Count; i++)
		{
			// The index ties keys together, so pd0, ps0, mc0 and mt0 all belong to the first
			// player; player data and questions go in as JSON strings.
			hash["pd" + i] = JsonWriter.Serialize(playerInfos[i]);
			hash["ps" + i] = At(scores, i);
			hash["mc" + i] = At(movesCount, i);
			hash["mt" + i] = At(movesTime, i);
		}
		for (int i = 0; i < questions.Count; i++)
			hash["qt" + i] = JsonWriter.Serialize(questions[i]);
		for (int i = 0; i < winner.Count; i++)
			hash["wn" + i] = winner[i];
		// A null turn is stored as an empty string.
		hash["ct"] = currentPlayerTurn ?? string.Empty;
		hash["r#"] = roundNumber;
		hash["st"] = startTime;
		hash["tr"] = timeRemaining;
		return hash;
	}
}
