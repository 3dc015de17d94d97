/*
 * Matchmaking step that joins the specific room held in selectedGameId and retries on each
 * join-fail callback until it succeeds or the shared timeout fires. Success stops the timeout,
 * hides the popup and copies the chosen id into battleIdCached. A timeout shows an error popup
 * whose button abandons the game and returns to the main menu.
 */
using UnityEngine;

using ExitGames.Client.Photon.LoadBalancing;

public class JoinRoom : MatchmakingCondition {

	bool isTimedOut;

	public override bool IsComplete { get {return OnlineCore.instance.multiplayer.photonClient.State == ClientState.Joined;}}

	public override string LoadingText {
		get {
			return loadingText;
		}
	}
	
	public override void Execute()
	{
		loadingText = "Joining Game";
		JoinRoomFast();
		
		// Unsubscribing first keeps one handler if Execute runs again.
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.OnRequestTimedOut += OnTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
	}
	
	
	void JoinRoomFast()
	{
		OnlineCore.instance.multiplayer.JoinRoom(OnlineCore.instance.matchmakerCore.selectedGameId);
	}
	
	
	public override void OnComplete()
	{
		
	}
	
	void OnEnable()
	{
		PhotonClient.OnOpJoinGame += OnJoinRoomSuccess;
		PhotonClient.OnOpJoinRandomGameFail += OnJoinRoomFailed;
	}
	
	void OnDisable()
	{
		PhotonClient.OnOpJoinGame -= OnJoinRoomSuccess;
		PhotonClient.OnOpJoinRandomGameFail -= OnJoinRoomFailed;
	}

	void OnDestroy()
	{
		PhotonClient.OnOpJoinGame -= OnJoinRoomSuccess;
		PhotonClient.OnOpJoinRandomGameFail -= OnJoinRoomFailed;
	}
	
	void OnJoinRoomFailed() //error callback
	{
		UnityEngine.Debug.Log("Join-Room-Failed");
		// Retries at once with no delay or count; only the timeout flag ends the loop.
		if (!isTimedOut)
			JoinRoomFast();
	}
	
	void OnJoinRoomSuccess()
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.Instance.Stop();
		
		ElnovexSingleton<Elnovex.GoodPopupManager>.instance.HidePopup();

		// Stores the requested id, not the joined room's name as the random-join step does.
		OnlineCore.instance.matchmakerCore.battleIdCached = OnlineCore.instance.matchmakerCore.selectedGameId;

	}
	
	void OnTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		isTimedOut = true;

		//show popup

		ElnovexSingleton<Elnovex.GoodPopupManager>.instance.ShowErrorPopup(
			"No Internet Connection. Verify data connection and try again.", 
			"Ok", OnNoInternetCallback);
	}

	void OnNoInternetCallback(int idx)
	{

		OnlineCore.instance.multiplayer.AbandonGame();
		UnityEngine.Application.LoadLevel(Settings.instance.mainMenuScene);
		
	}
}
