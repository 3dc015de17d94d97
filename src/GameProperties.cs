/*
 * Serializable settings holding a board size and a choice count.
 */
using UnityEngine;
using System;

[Serializable]
public class GameProperties {
    public uint boardSize;
    public uint choices;

	public GameProperties ()
	{
	}
}
