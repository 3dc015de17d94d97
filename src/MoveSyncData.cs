/*
 * The backend's game state after a move: whose turn it is, the round, per-player scores, move
 * counts and move times keyed by player id, and the winners.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class MoveSyncData : DataObj
{
	public string currentPlayerTurn = string.Empty;
	public int roundNumber;
	public Dictionary<string, int> playerScores = new Dictionary<string, int>();
	public Dictionary<string, int> playerMovesCount = new Dictionary<string, int>();
	public Dictionary<string, int> playerMovesTime = new Dictionary<string, int>();
	public List<string> winner = new List<string>();
}
