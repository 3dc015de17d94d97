/*
 * Creates a two-player room tagged with the challenge game mode, and counts as done once the
 * Photon client reports it has joined a room. Execute sends the create request and arms the shared
 * RequestTimeout. The success callback disarms the timer, hides any popup and caches the room name
 * as the battle id that CreatingGame later sends to the backend. A timeout shows an error popup
 * whose button abandons the game and loads the main menu.
 */
using UnityEngine;

using ExitGames.Client.Photon.LoadBalancing;
using Elnovex;
using MatchmakingRooms;

public class CreateRoom : MatchmakingCondition
{
	public override bool IsComplete {
		get {
			// Completion is read from the client state rather than set by OnCreateRoomSuccess.
			return OnlineCore.instance.multiplayer.photonClient.State == ClientState.Joined;
		}
	}

	public override string LoadingText {
		get {
			return loadingText;
		}
	}

	public override void Execute ()
	{
		CreateARoom ();
		// Removing before adding keeps a single subscription when Execute runs more than once.
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.OnRequestTimedOut += OnTimedOut;
		RequestTimeout.Instance.SetTime (RequestTimeout.DEFAULT_TIME);
	}

	void OnTimedOut ()
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup ("No Internet Connection. Verify data connection and try again.", "Ok", OnNoInternetCallback);
	}

	void OnNoInternetCallback (int idx)
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		OnlineCore.instance.multiplayer.AbandonGame ();
		Application.LoadLevel (Settings.instance.mainMenuScene);
	}

	void CreateARoom ()
	{
		loadingText = "Creating Game";
		var properties = new ExitGames.Client.Photon.Hashtable ();
		properties.Add ("gm", (int)GameMode.Challenge);
		// Listing "gm" as a lobby property lets the mode be seen from the lobby, not only inside
		// the room.
		string[] lobbyProperties = { "gm"};
		OnlineCore.instance.multiplayer.CreateRoom (null, 2, false, properties, lobbyProperties);
	}

	public override void OnComplete ()
	{
	}

	void OnEnable ()
	{
		PhotonClient.OnOpCreateGame += OnCreateRoomSuccess;
		PhotonClient.OnOpError += OnCreateRoomFailed;
	}

	void OnDisable ()
	{
		PhotonClient.OnOpCreateGame -= OnCreateRoomSuccess;
		PhotonClient.OnOpError -= OnCreateRoomFailed;
	}

	void OnDestroy ()
	{
		PhotonClient.OnOpCreateGame -= OnCreateRoomSuccess;
		PhotonClient.OnOpError -= OnCreateRoomFailed;
	}

	void OnCreateRoomFailed ()
	{
		// Subscribed to the general OnOpError event, so any operation error, not only a failed
		// create, sends a new create request.
		CreateARoom ();
	}

	void OnCreateRoomSuccess ()
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.Instance.Stop ();
		ElnovexSingleton<GoodPopupManager>.instance.HidePopup ();
		// CreatingGame passes this cached room name as the first createGame parameter.
		OnlineCore.instance.matchmakerCore.battleIdCached = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
	}
}
