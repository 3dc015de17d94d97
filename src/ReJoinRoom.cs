/*
 * A matchmaking step that rejoins or recreates the Photon room of the selected game. It counts as
 * complete once the Photon client reports the Joined state. Execute sends the join-or-create
 * request and arms RequestTimeout. A Photon create or join success disarms the timeout, an
 * operation error retries the request after a delay up to a limit, and a timeout shows an error
 * popup whose button abandons the game and loads the main menu scene. Photon event handlers are
 * attached in OnEnable and removed in OnDisable and OnDestroy.
 */
using UnityEngine;

public class ReJoinRoom : MatchmakingCondition {

	#region MatchmakingCondition

	/// <summary>
	/// The is complete.
	/// </summary>
	public override bool IsComplete {
		get {
			// Checked again each time the property is read; only ClientState.Joined counts, so the
			// states on the way there keep the step incomplete.
			return OnlineCore.instance.multiplayer.photonClient.State == ExitGames.Client.Photon.LoadBalancing.ClientState.Joined;
		}
	}

	/// <summary>
	/// The loading text.
	/// </summary>
	public override string LoadingText {
		get {
			return loadingText;
		}
	}

    /// <summary>
    /// Execute the condition.
    /// </summary>
    public override void Execute() {
        // The request is sent before the timeout is armed; removing OnTimedOut before adding it
        // keeps repeated Execute calls from stacking handlers.
        JoinOrCreateRoom();
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        RequestTimeout.OnRequestTimedOut += OnTimedOut;
        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
	}

    /// <summary>
    /// Caps the retries in OnCreateRoomFailed. With 5, errors one to five each send a new request,
    /// and the sixth error sends none, which leaves the timeout to end the step.
    /// </summary>
    [SerializeField]
    private int joinRoomAttempts = 5;
    /// <summary>
    /// Seconds that Invoke waits before each retry; this is 0 unless it is set in the inspector.
    /// </summary>
    [SerializeField]
    private float attemptDelay;
    [SerializeField]
    private float waitTimeHost = 10;
    private int currentJoinRoomAttempts = 0;
    private bool isRandomWait = false;
    private void JoinOrCreateRoom()
    {
        // Sets the text returned by LoadingText; each retry sets it again.
        loadingText = "Joining Game";
        // Copies the selected game id into battleIdCached, which then serves as both the room name
        // and the key for finding the saved battle.
        OnlineCore.instance.matchmakerCore.battleIdCached = OnlineCore.instance.matchmakerCore.selectedGameId;
        // A room made again holds the saved game's state (the lobby's list has it), as MatchmakerCore.JoinOrCreateRoom does.
        BattleData saved = OnlineCore.instance.preLoadedBattleDataContainer.battles.Find(b => b.gameId == OnlineCore.instance.matchmakerCore.battleIdCached);
        // The room name, 0, 2, the saved battle's hashtable and the single key "gm" are built the
        // same way on every retry.
        OnlineCore.instance.multiplayer.JoinOrCreateRoom(OnlineCore.instance.matchmakerCore.battleIdCached, 0, 2, saved.GetHashtable(), new string[] { "gm" });
    }

	/// <summary>
	/// Complete the condition.
	/// </summary>
	public override void OnComplete() {

    }

    public GameMode gameMode = GameMode.Challenge;
    /// <summary>
    /// All four events are static on PhotonClient; removing each handler before adding it keeps a
    /// re-enable from subscribing twice.
    /// </summary>
    void OnEnable() {
        PhotonClient.OnOpCreateGame -= OnCreateRoomSuccess;
        PhotonClient.OnOpCreateGame += OnCreateRoomSuccess;

        PhotonClient.OnOpJoinGame -= OnJoinRoomSuccess;
        PhotonClient.OnOpJoinGame += OnJoinRoomSuccess;

        // Errors raised through OnOpError go to OnCreateRoomFailed and so start a retry.
        PhotonClient.OnOpError -= OnCreateRoomFailed;
        PhotonClient.OnOpError += OnCreateRoomFailed;

        PhotonClient.OnOpJoinRandomGameFail -= OnJoinRoomFailed;
        PhotonClient.OnOpJoinRandomGameFail += OnJoinRoomFailed;
    }


    void OnDisable() {
        PhotonClient.OnOpCreateGame -= OnCreateRoomSuccess;
        PhotonClient.OnOpJoinGame -= OnJoinRoomSuccess;
        PhotonClient.OnOpError -= OnCreateRoomFailed;
        PhotonClient.OnOpJoinRandomGameFail -= OnJoinRoomFailed;
    }
    /// <summary>
    /// Repeats the removals in OnDisable, because the static events would otherwise keep calling
    /// into this destroyed component.
    /// </summary>
    void OnDestroy() {
        PhotonClient.OnOpCreateGame -= OnCreateRoomSuccess;
        PhotonClient.OnOpJoinGame -= OnJoinRoomSuccess;
        PhotonClient.OnOpError -= OnCreateRoomFailed;
        PhotonClient.OnOpJoinRandomGameFail -= OnJoinRoomFailed;
    }

    void OnJoinRoomFailed() {

    }

    /// <summary>
    /// A Photon operation error sends the join-or-create request again with the same room name,
    /// joinRoomAttempts times at most and attemptDelay apart, and the timeout stays armed.
    /// </summary>
    void OnCreateRoomFailed() {
        if (currentJoinRoomAttempts < joinRoomAttempts) {
            currentJoinRoomAttempts++;
            // Invoke calls the private JoinOrCreateRoom by name after attemptDelay seconds, so
            // this string must match that method's name.
            Invoke("JoinOrCreateRoom", attemptDelay);
        }
    }

    /// <summary>
    /// A join success and a create success disarm the timeout in the same way; IsComplete still
    /// depends only on the client state.
    /// </summary>
    void OnJoinRoomSuccess() {
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
            RequestTimeout.Instance.Stop();

    }

    void OnCreateRoomSuccess() {
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        RequestTimeout.Instance.Stop();
	
    }

    /// <summary>
    /// Unsubscribes first so the popup appears once for each armed timeout.
    /// </summary>
    void OnTimedOut() {
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        Elnovex.GoodPopupManager.instance.ShowErrorPopup("No Internet Connection. Verify data connection and try again.", "Ok", OnNoInternetCallback);
    }
    
    /// <summary>
    /// idx, the pressed button, is ignored; the game is abandoned before the main menu scene from
    /// Settings is loaded.
    /// </summary>
    void OnNoInternetCallback(int idx) {
        OnlineCore.instance.multiplayer.AbandonGame();
        Application.LoadLevel(Settings.instance.mainMenuScene);
    }

    #endregion
}
