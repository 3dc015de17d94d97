/*
 * Serializable record of one move's category, correctness and time value.
 */
using UnityEngine;
using System;

[Serializable]
public class GameMoves
{
	public string category;
	public bool correct;
	public int time;

	public GameMoves ()
	{
	}
}
