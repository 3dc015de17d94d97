/*
 * Keeps a player's statistics as a string-to-int dictionary keyed by the constants below and by
 * per-category keys made from a category plus _correct or _total. New or Create must set up the
 * dictionary first; OnQuestionAnswered then increments a category's counters and Recompute
 * rebuilds the total answered count and the level from the sums over the pool's categories.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class UserStatisticsData : DataObj
{
	public static string TOTAL_ANSWERED = "total_answered";
	public static string CORRECT_ANSWERED = "correct_answered";
    
	public static string LEVEL = "player_level";

	// Postfixes
	public static string POST_CORRECT = "_correct";
	public static string POST_TOTAL = "_total";

	// Achievements
	public static string WON_GAMES = "won_games";
    public static string WON_GAMES_BLITZ = "won_games_blitz";
	public static string PS_CLASSIC = "perfect_score_classic";
	public static string PS_BLITZ = "perfect_score_blitz";
	public static string STREAK_CLASSIC = "highest_streak_classic";
	public static string STREAK_BLITZ = "highest_streak_blitz";
	public static string STREAK_CORRECT = "highest_streak_correct";

	// Powerup
	public static string HALFIT_USE = "halfit_use";
	public static string EXTRATRY_USE = "extratry_use";

    public static string TOTAL_GAMES = "total_games";

    /// <summary>
    /// Create stores the caller's dictionary itself, and Get() returns this same object, so changes
    /// through either are shared.
    /// </summary>
    [SerializeField]
	public Dictionary<string, int> stats;

    public void Create(Dictionary<string, int> userStats)
    {
    	stats = userStats;
    }

    public int Get (string key)
    {
    	// A missing key is logged and read as 0 instead of throwing.
    	if (!stats.ContainsKey (key)) {
    		Debug.Log ("stat: " + key + " does not exist!");
    		return 0;
    	}
    	return stats [key];
    }

	public Dictionary<string, int> Get ()
	{
		return stats;
	}

	protected internal string stringCorrect (string category)
	{
		return variablelize (category) + POST_CORRECT;
	}

	protected internal string stringTotal (string category)
	{
		return variablelize (category) + POST_TOTAL;
	}

	public void New()
	{
		stats = new Dictionary<string, int>();
		stats.Add(LEVEL, 0);
		stats.Add(TOTAL_ANSWERED, 0);
		List<string> categories = LocalDatabase.instance.multipleChoiceDataPool.GetCategories();
		for (int i = 0; i < categories.Count; i++)
		{
			// Add throws if two categories produce the same key.
			stats.Add(stringCorrect(categories[i]), 0);
			stats.Add(stringTotal(categories[i]), 0);
		}
	}
	
	public void print ()
	{
		foreach (KeyValuePair<string, int> pair in stats)
		{
			Debug.Log ("userstats:  " + pair.Key + " = " + pair.Value);
		}
	}

	public void OnQuestionAnswered (string category, bool isCorrect)
	{
		// The indexer throws if the category's keys were never created, so the category must exist
		// in the stats.
		if(isCorrect)
			stats[stringCorrect(category)]++;
		stats[stringTotal(category)]++;

		Recompute ();
	}

	public void Recompute ()
	{			
		List<string> categories = LocalDatabase.instance.multipleChoiceDataPool.GetCategories();
		int totalCorrect = 0;
		int totalAnswered = 0;
		// Every pool category needs both keys present, or the indexer throws.
		for (int i = 0; i < categories.Count; i++) {
			totalCorrect += stats [stringCorrect (categories [i])];
			totalAnswered += stats [stringTotal (categories [i])];
		}
		// TOTAL_ANSWERED is set to the sum of all answers across categories.
		stats [TOTAL_ANSWERED] = totalAnswered;
		// The level is recomputed from the correct answers each time, so it never needs its own increment.
		stats [LEVEL] = GetLevel (totalCorrect);
	}

    public float GetPercent(string category)
    {
		return 0;
    }

	protected internal int GetLevel (int correctAnswers)
	{
		// Integer division: 12 correct answers give level 2, 4 give level 0.
		return correctAnswers / 5;
	}
}
