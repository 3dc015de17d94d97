/*
 * Holds one question's id, text, category, difficulty, choices and an answer index, with defaults
 * for id, category and difficulty.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestionData : DataObj
{
	public int id = -1;
	public string text;
	public string category = "category-default";
	public int difficulty = 1;
	public int answerIndex;
	public List<ChoiceData> choices;

    public QuestionData()
    {
    }

    public string ChoicesIdToString()
    {
        return string.Empty;
    }
}
