/*
 * Serializable push message about a challenge, exposing its integer type as a
 * PushMessageChallengeType value.
 */
using UnityEngine;
using System;

[Serializable]
public class PushMessageChallenge : DataObj
{
	public string gameId;
	public string opponent;
	public int type;

	public PushMessageChallenge ()
	{

	}

	public PushMessageChallengeType MessageType
    {
        get { return (PushMessageChallengeType) type; }
    }
}
