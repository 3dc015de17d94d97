/*
 * A component that holds only a player id string set on the object.
 */
using UnityEngine;

public class FriendDemoEntry : MonoBehaviour 
{
	public string playerId;
}
