/*
 * Matchmaking step that tries to join a random open Challenge-mode room for two players, retries
 * after each join failure up to a set count, then creates such a room itself. Execute resets the
 * attempt count, starts the first join and arms the shared request timeout, and the PhotonClient
 * callbacks wired in OnEnable drive the rest. Either success hides the popup, stops the timeout
 * and caches the room name as the battle id. A timeout shows an error popup whose button abandons
 * the game and loads the main menu.
 */
using System.Collections;
using ExitGames.Client.Photon.LoadBalancing;
using PlayFab.ClientModels;

public class JoinOrCreateRandomRoom : MatchmakingCondition {

	/// <summary>
	/// Completion is read live from the Photon client state, not from a flag set by the callbacks.
	/// </summary>
	public override bool IsComplete { get {return OnlineCore.instance.multiplayer.photonClient.State == ClientState.Joined;}}
	public override string LoadingText {
		get {
			return loadingText;
		}
	}

	[UnityEngine.SerializeField]
	int joinRoomAttempts = 5;
	[UnityEngine.SerializeField]
	float waitTimeHost = 10.0f;
	[UnityEngine.SerializeField]
	float attemptDelay;

	int currentJoinRoomAttempts;
	bool isRandomWait;
	bool isTimedOut;


	public override void Execute()
	{
		currentJoinRoomAttempts = 0;
		if(isRandomWait)
		{
			// Random.Range with int bounds excludes the upper bound, so this adds 0 or 1, and it
			// adds to the serialized field itself, so the increase stays for later Execute calls.
			joinRoomAttempts += UnityEngine.Random.Range(0,2);
		}
		JoinRandomRoom();

		// Removing before adding keeps a single subscription when Execute runs more than once.
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.OnRequestTimedOut += OnTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);

	}
	
	void JoinRandomRoom()
	{
		loadingText = "Attempting to Join Existing Games ";
		UnityEngine.Debug.Log("JoinRandomRoom - Attempt: " +currentJoinRoomAttempts);

		ExitGames.Client.Photon.Hashtable filter  = new ExitGames.Client.Photon.Hashtable();
		// The "gm" key must match the lobby property that CreateRoom exposes, or random joins will
		// not find rooms made here.
		filter.Add("gm", (int)GameMode.Challenge);

		OnlineCore.instance.multiplayer.JoinRandomRoom(filter, 2); 

	}

	void CreateRoom()
	{
		loadingText = "No Active Games Found , Creating Game";

		var properties = new ExitGames.Client.Photon.Hashtable();
		properties.Add("gm", (int)GameMode.Challenge);
		
		// Only listed keys are visible in the lobby, which is what lets the "gm" filter in
		// JoinRandomRoom match this room.
		string[] propertiesOfInterestInLobby = new string[] { "gm" };

		OnlineCore.instance.multiplayer.CreateRoom(null,
		                                           2,
		                                           true,
		                                           properties,
		                                           propertiesOfInterestInLobby);
	}
	
	public override void OnComplete()
	{

	}
	
	void OnEnable()
	{
		PhotonClient.OnOpCreateGame += OnCreateRoomSuccess;
		PhotonClient.OnOpJoinGame += OnJoinRoomSuccess;
		PhotonClient.OnOpError += OnCreateRoomFailed;
		PhotonClient.OnOpJoinRandomGameFail += OnJoinRoomFailed;
	}
	
	void OnDisable()
	{
		PhotonClient.OnOpCreateGame -= OnCreateRoomSuccess;
		PhotonClient.OnOpJoinGame -= OnJoinRoomSuccess;
		PhotonClient.OnOpError -= OnCreateRoomFailed;
		PhotonClient.OnOpJoinRandomGameFail -= OnJoinRoomFailed;
	}
	
	void OnDestroy()
	{
		PhotonClient.OnOpCreateGame -= OnCreateRoomSuccess;
		PhotonClient.OnOpJoinGame -= OnJoinRoomSuccess;
		PhotonClient.OnOpError -= OnCreateRoomFailed;
		PhotonClient.OnOpJoinRandomGameFail -= OnJoinRoomFailed;
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
	}
	
	void OnJoinRoomFailed() //error callback
	{
		// Each failed join restarts the timeout, so the timer runs from the latest failure rather
		// than from Execute.
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);


		if (currentJoinRoomAttempts < joinRoomAttempts)
		{
			currentJoinRoomAttempts++;
			// Invoke finds the method by its name string, so renaming JoinRandomRoom would stop
			// the retries without a compile error.
			Invoke("JoinRandomRoom",  attemptDelay);
			
		}
		else
		{
			//joining room failed - set up game
			CreateRoom();
		}

	}
	
	void OnCreateRoomFailed() //error callback
	{
		
		// Any error reported through OnOpError starts a new create, not only a failed create,
		// until the timeout.
		if (!isTimedOut)
			CreateRoom();
	}
	
	void OnJoinRoomSuccess()
	{
		ElnovexSingleton<Elnovex.GoodPopupManager>.instance.HidePopup();
		
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.Instance.Stop();
		
		// The room name becomes the battle id that LoadBattleData later sends to the backend.
		OnlineCore.instance.matchmakerCore.battleIdCached = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
	}

	void OnCreateRoomSuccess()
	{
		ElnovexSingleton<Elnovex.GoodPopupManager>.instance.HidePopup();
		
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		RequestTimeout.Instance.Stop();
		
		OnlineCore.instance.matchmakerCore.battleIdCached = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
	}
	
	void OnTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnTimedOut;
		// The flag stops OnCreateRoomFailed from starting further creates once the popup shows.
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
