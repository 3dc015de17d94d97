/*
 * Receives a game ID from a clicked entry and asks LobbyHook to join it, with no overtime
 * referrer.
 */
using UnityEngine;

public class GameHolder : MonoBehaviour 
{

	[SerializeField]
	protected LobbyHook lobbyHook;

    void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void OnPopulateGameEntries(string gameID) 
    {
		lobbyHook.OnClickJoinGame (gameID, (int)LobbyHook.OvertimeReferrer.NONE);
    }
}
