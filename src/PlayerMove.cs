/*
 * Serializable record of one answered question; TypeOfQuestion casts the stored integer
 * questionType to the QuestionType enum.
 */
using UnityEngine;
using System;

[Serializable]
public class PlayerMove
{
	public string category;
	public int difficulty;
	public long time;
	public bool correct;
	public int questionType;
	public float timestamp;
    public int powerupUsed;

    public PlayerMove()
	{
	}

	public QuestionType TypeOfQuestion
	{
		get { return (QuestionType)questionType; }
	}
}
