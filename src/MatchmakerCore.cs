/*
 * Drives matchmaking for two game modes by chaining PlayFab cloud-script calls and Photon room
 * operations inside coroutines. Public Run methods either load a named loading scene or start a
 * coroutine through RunSafeSequence, passing an anonymous object whose properties the coroutine
 * reads back by reflection. Each asynchronous step sends a request, and its callback stores the
 * result in shared fields such as selectedGameId, updatedServerTime or OnlineCore's
 * currentBattleData and then raises a flag. The coroutine checks that flag once per frame and
 * issues the next step only after it is true. A sequence that runs to completion ends with
 * CoTransition into the core game scene and then EndSafeSequence.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using PlayFab;
using PlayFab.Serialization.JsonFx;
using Facebook;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MatchmakerCore : OnlineCoreElement
{	
	[SerializeField] private GameMode selectedGameMode;
	[SerializeField] private OpponentType selectedOpponentType;
	/// <summary>
	/// Holds the current game or room id. OnCreateGame sets it from the cloud-script result,
	/// OnCreateRoom from the Photon room name, and RunJoinGame directly. CreateClassicRoom uses it
	/// as the room name, and ChallengeOpponent and the friend invite send it.
	/// </summary>
	[SerializeField] public string selectedGameId;
	/// <summary>
	/// Server time string returned by the createGame cloud script. Both the classic room setup and
	/// the challenge question upload write it into the room under "st".
	/// </summary>
	[SerializeField] public string updatedServerTime;
	[SerializeField] private int selectedActorNumber;
	[SerializeField] private BattleData currentBattleData;
	[SerializeField] public PlayerData selectedOpponent;
	/// <summary>
	/// Set from the createGame result, and set again from the room name near the end of the
	/// challenge sequence.
	/// </summary>
	public string battleIdCached;
	
	/// <summary>
	/// Completion flags, one per asynchronous step. Each is set true only by its callback and
	/// polled by the coroutines.
	/// </summary>
	private bool isFlagChallengeOpponent;
    private bool isFlagCreateGame;
    private bool isFlagFindOpponent;
    private bool isFlagCreateRoom;
    private bool isFlagJoinRoom;
    private bool isFlagFetchBattleData;

    /// <summary>
    /// When true, the challenge sequence skips waiting for a second player and calls ValidateGame
    /// after adding the player.
    /// </summary>
    [SerializeField] private bool debugChallenge = false;

	void Awake()
	{
        // Photon callbacks are hooked once in Awake. Each one sets a flag or reacts to a failure
        // for whichever sequence is running.
        PhotonClient.OnOpCreateGame += new PhotonClient.OpCreateGameAction(OnCreateRoom);
        PhotonClient.OnOpJoinGame += new PhotonClient.OpJoinGameAction(OnJoinRoom);
        PhotonClient.OnOpError += new PhotonClient.OpErrorAction(OnOpError);
        PhotonClient.OnOpJoinRandomGameFail += new PhotonClient.OpJoinRandomGameFailAction(OnJoinRandomGameFail);
        PhotonClient.OnOpJoinGameFail += new PhotonClient.OpJoinGameFailAction(OnJoinGameFail);
        PhotonClient.OnJoinEvent += new PhotonClient.JointEventAction(OnJoinEvent);
	}

	void OnDisable()
	{
        // Removing with new delegate instances works because two delegates compare equal when
        // their target and method match.
        PhotonClient.OnOpCreateGame -= new PhotonClient.OpCreateGameAction(OnCreateRoom);
        PhotonClient.OnOpJoinGame -= new PhotonClient.OpJoinGameAction(OnJoinRoom);
        PhotonClient.OnOpError -= new PhotonClient.OpErrorAction(OnOpError);
        PhotonClient.OnOpJoinRandomGameFail -= new PhotonClient.OpJoinRandomGameFailAction(OnJoinRandomGameFail);
        PhotonClient.OnOpJoinGameFail -= new PhotonClient.OpJoinGameFailAction(OnJoinGameFail);
        PhotonClient.OnJoinEvent -= new PhotonClient.JointEventAction(OnJoinEvent);

        PlayFabBackend.OnRunCloudScript -= new PlayFabBackend.RunCloudScriptAction(OnCreateGame);
        PlayFabBackend.OnRunCloudScript -= new PlayFabBackend.RunCloudScriptAction(OnFetchRandomOpponent);
        PlayFabBackend.OnRunCloudScript -= new PlayFabBackend.RunCloudScriptAction(OnChallengeOpponent);
        PlayFabBackend.OnRunCloudScript -= new PlayFabBackend.RunCloudScriptAction(OnFetchBattleData);
        PlayFabBackend.OnError -= new PlayFabBackend.ErrorAction(OnError);
	}

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{
	}

	protected override void ResetAllFlags()
	{
        // Clears every completion flag so the polling loops wait for fresh callbacks. Otherwise a
        // flag left true by a previous sequence would let a wait pass at once.
        isFlagCreateGame = false;
		isFlagChallengeOpponent = false;
        isFlagFindOpponent = false;
        isFlagCreateRoom = false;
        isFlagJoinRoom = false;
        isFlagFetchBattleData = false;

        base.ResetAllFlags();
	}


	public void RunNewGame(GameMode gameMode, OpponentType opponentType, PlayerData opponent=null)
	{
		// Classic starts its coroutine here. Challenge only records a chosen friend and loads a
		// named loading scene: the friend scene if an opponent was passed, the random scene if
		// not.
		if (gameMode == GameMode.Classic)
		{
			RunNewClassicGame(opponentType, opponent);
		}
		if (gameMode == GameMode.Challenge)
		{
            if (opponent != null)
            {
                selectedOpponent = opponent;
                Application.LoadLevel("LoadingScene(Challenge_Friend)");
            }
            else
            {
                Application.LoadLevel("LoadingScene(Challenge_Random)");
            }
		}
	}

	public void RunNewChallengeGame(PlayerData opponent=null) // null for random
	{		
        // The property name "op" must match the one CoRunNewChallengeGame reads by reflection, or
        // reading it there fails.
        object param = new {op = opponent};
		RunSafeSequence("CoRunNewChallengeGame", param);
	}

	public void RunNewClassicGame(OpponentType type, PlayerData opponent=null)
	{
        // The names "ot" and "op" must match the reflection reads in CoRunNewClassicGame.
        object param = new {ot = type, op = opponent};
		RunSafeSequence("CoRunNewClassicGame", param);
	}
    

	public void RunJoinGame(string gameId, int actorNumber)
	{        
		// Records the game id and hands the rejoin over to the named loading scene.
		selectedGameId = gameId;
		Application.LoadLevel("LoadingScene(ReJoin)");
	}
	
	public void RunJoinInvitedGame(string gameId, int actorNumber)
	{
        object param = new {id = gameId, an = actorNumber};
        selectedGameId = gameId;
		Application.LoadLevel("LoadingScene(JoinInvite)");
	}

    public void RunInviteRejected(string gameId)
    {
        // Stops the running sequence first, so no pending wait loop carries on after the game is
        // abandoned and the main menu loads.
        StopSafeSequence();
       
        OnlineCore.instance.multiplayer.AbandonGame();
        Application.LoadLevel(Settings.instance.mainMenuScene);
    }

	public void RunNewChallengeRandom()
	{
	}

	public void RunNewChallengeFriend(PlayerData opponent)
	{
	}
	

	System.Collections.IEnumerator CoRunNewChallengeGame(object param)
	{
        // A null "op" marks a random challenge. A non-null one is a friend to invite.
        PlayerData opponent = (PlayerData)param.GetType().GetProperty("op").GetValue(param, null);

        bool isFriendChallenge = (opponent != null);

        PlayerData bot = null;

		// In the backend console scene no scene is loaded. Elsewhere a friend challenge shows the
		// waiting scene and a random one shows the loading scene.
		if(Application.loadedLevelName != "BackendConsoleScene")
		{
            if (isFriendChallenge)
                Application.LoadLevel(Settings.instance.waitingForOpponentScene);
            else
                Application.LoadLevel(Settings.instance.loadingScene);
		}

        if (!isFriendChallenge)
        {
            // Random matching retries JoinRandomRoom this many times through OnJoinRandomGameFail
            // and then creates its own room. The loop below therefore ends on either a join or a
            // create.
            numberOfTriesRandom = Settings.instance.GetInt("numberoftries_joinrandomgame");
            JoinChallengeRoom();

            while (!isFlagJoinRoom && !isFlagCreateRoom)
            {
                yield return null;
            }
        }
        else
        {
            // A friend room is created hidden from random matching.
            CreateChallengeRoom(false);
            while (!isFlagCreateRoom)
            {
                yield return null;
            }
        }

        // Either side puts its own player data in the next free "pd" slot, which SyncPlayerCount counts.
        OnlineCore.instance.networkingCore.AddBot(OnlineCore.instance.userPlayerData);

        if (isFriendChallenge)
        {
            // selectedGameId holds the room name here, set by OnCreateRoom, so the friend's invite
            // points at this room.
            OnlineCore.instance.messagingCore.RunSendPushChallengeInvite(opponent.playerId, selectedGameId);
        }
        
        if (!debugChallenge)
        {
            float waitingTime = 0;
            // Waits for a second synced player. A friend challenge waits with no limit. A random
            // one adds a single bot once waitingtime_challenge_bot seconds of frame time have
            // passed: with a setting of 20, about 20 seconds after this loop starts.
            while (OnlineCore.instance.networkingCore.SyncPlayerCount < 2)
            {
                yield return null;
                if (!isFriendChallenge)
                {
                    waitingTime += Time.deltaTime;
                    if (waitingTime >= Settings.instance.GetInt("waitingtime_challenge_bot") && bot == null)
                    {
                        bot = BotFactory.CreateBot(OnlineCore.instance.userPlayerData.playerLevel, OnlineCore.instance.UserID);

                        OnlineCore.instance.networkingCore.AddBot(bot);
                    }    
                }
            }
        }

        // Once two players are present, the room is hidden so random joins no longer find it.
        OnlineCore.instance.multiplayer.photonClient.CurrentRoom.IsVisible = false;

		// Only the client that created the room generates the questions and registers the game. A
		// client that joined skips ahead to waiting for them.
		if (isFlagCreateRoom)
		{
			List<QuestionContainer> questions = LocalDatabase.instance.questionFactory.GenerateQuestions(Settings.instance.GetInt("numquestions_challenge"));
			
			Hashtable hash = new Hashtable();
			// Each question goes in as its own "qt<i>" property, for example qt0 and qt1 for two
			// questions. The full list goes to the cloud script as one JSON array.
			for (int i = 0; i < questions.Count; i++)
				hash.Add("qt" + i, JsonWriter.Serialize(questions[i]));
						
			CreateGameChallenge(OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name, JsonWriter.Serialize(questions));
			
			// Room properties are written only after createGame returns, so "st" carries the
			// server time that OnCreateGame stored.
			while (!isFlagCreateGame)
			{
                yield return null;
			}

			hash.Add("st", updatedServerTime);
            // "tr" is the challenge expiry setting converted from minutes to milliseconds.
            hash.Add("tr", Settings.MinutesToMilliseconds(Settings.instance.GetInt("expiretime_challenge")));
			OnlineCore.instance.multiplayer.photonClient.OpSetCustomPropertiesOfRoom(hash);

            if (bot != null)
            {
                // A bot added while waiting is also registered with the server under this room
                // name.
                OnlineCore.instance.networkingCore.AddServerBot(OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name, bot.playerId, bot.DisplayName);
            }
        }
		
        // Both sides wait here until "qt0" is in the room, so it appears only when at least one
        // question was written.
        while (!OnlineCore.instance.multiplayer.HasRoomProperty("qt0"))
        {
            yield return null;
        }
        OnlineCore.instance.networkingCore.AddPlayer();
        
        if (debugChallenge)
        {
            OnlineCore.instance.networkingCore.ValidateGame();
        }


        // The match reads the game id, the battle data and its timer, built here from the room, as the loading scenes leave them.
        battleIdCached = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
        OnlineCore.instance.currentBattleData = OnlineCore.instance.networkingCore.GetBattleDataFromRoom();
        // A room that filled past two players has shown the return-to-lobby popup instead.
        if (OnlineCore.instance.currentBattleData == null)
            yield break;
        // timeRemaining is in milliseconds and the end time is based on local time: 90000 gives
        // now plus 90 seconds.
        GameLogic.gameTimerEndTimestamp = System.DateTime.Now.AddMilliseconds(OnlineCore.instance.currentBattleData.timeRemaining);

        yield return StartCoroutine(CoTransition(Settings.instance.mainMenuScene, Settings.instance.coreGameScene));
		EndSafeSequence();
	}
	
	System.Collections.IEnumerator CoRunNewClassicGame(object param)
	{
		Debug.Log("CoRunNewClassicGame");

		if(Application.loadedLevelName != "BackendConsoleScene")
		{
			Application.LoadLevel(Settings.instance.loadingScene);
		}
		
		// The boxed enum and the PlayerData come back as object and are cast to their types.
		OpponentType opponentType = (OpponentType)param.GetType().GetProperty("ot").GetValue(param, null);
        PlayerData opponent = (PlayerData)param.GetType().GetProperty("op").GetValue(param, null);

        // A null opponent means a random one is fetched; when none comes back, the callback shows
        // the return-to-lobby popup and the sequence goes no further.
        if (opponent == null)
        {
		    FetchRandomOpponent();
		
		    while(!isFlagFindOpponent)
		    {
			    yield return null;
		    }
		}
        else
        {
            selectedOpponent = opponent;
        }

		// createGame must return before the room is made, because CreateClassicRoom names the room
		// with selectedGameId and stamps "st" with updatedServerTime. OnCreateGame stores both.
		CreateGame(GameMode.Classic, opponentType);
		
		while(!isFlagCreateGame)
		{
			yield return null;
		}

		CreateClassicRoom(GameMode.Classic, opponentType);

		while(!isFlagCreateRoom)
		{
			yield return null;
		}

        // Sends the game id and the opponent's player id. The callback replaces OnlineCore's
        // currentBattleData with the returned battle data.
        ChallengeOpponent();

        while (!isFlagChallengeOpponent)
		{
            yield return null;
		}

        // Waits until Photon reports the client as joined before switching scenes.
        while (OnlineCore.instance.multiplayer.photonClient.State != ClientState.Joined)
        {
            yield return null;
        }

		yield return StartCoroutine(CoTransition(Settings.instance.mainMenuScene, Settings.instance.coreGameScene));
		EndSafeSequence();
	}

	System.Collections.IEnumerator CoRunJoinInvitedGame(object param)
	{
		Debug.Log("CoRunJoinInvitedGame");		

        // Both values come back as object and are parsed through their string form, so "an" must
        // print as an integer.
        string gameId = param.GetType().GetProperty("id").GetValue(param, null).ToString();
		int actorNumber = int.Parse(param.GetType().GetProperty("an").GetValue(param, null).ToString()); 

		if(Application.loadedLevelName != "BackendConsoleScene")
		{
			Application.LoadLevel(Settings.instance.loadingScene);
		}
		
		JoinInvitedRoom(gameId, actorNumber);
		while(!isFlagJoinRoom)
		{
			yield return null;
		}

        // A room with one player at most is reported as expired, and the sequence ends there.
        if (OnlineCore.instance.multiplayer.photonClient.CurrentRoom.PlayerCount <= 1)
        {
            OnJoinGameFail();
            yield break;
        }
		
        //wait while the room is being filled with round data

        float wait = Settings.instance.GetInt("invitechallenge_timeout");
        // wait counts down in seconds of frame time from invitechallenge_timeout. With 30, the
        // join gives up through OnJoinGameFail after about 30 seconds without "qt0".
        while (!OnlineCore.instance.multiplayer.HasRoomProperty("qt0"))
        {
            wait -= Time.deltaTime;
            if (wait <= 0)
            {
                OnJoinGameFail();
                yield break;
            }
            yield return null;
        }
        OnlineCore.instance.networkingCore.AddPlayer();

        // Unlike the challenge creator's check for at least two, this waits for exactly two synced
        // players.
        while (OnlineCore.instance.networkingCore.SyncPlayerCount != 2)
        {   
            yield return null;
        }

        while (OnlineCore.instance.multiplayer.photonClient.State != ClientState.Joined)
        {
            yield return null;
        }


		yield return StartCoroutine(CoTransition(Settings.instance.mainMenuScene, Settings.instance.coreGameScene));
		EndSafeSequence();
	}

	System.Collections.IEnumerator CoRunJoinGame(object param)
	{
		string gameId = param.GetType().GetProperty("id").GetValue(param, null).ToString();
		int actorNumber = int.Parse(param.GetType().GetProperty("an").GetValue(param, null).ToString()); 

		if (Application.loadedLevelName != "BackendConsoleScene")
		{
			Application.LoadLevel(Settings.instance.loadingScene);
		}

		// The battle data must arrive first, because JoinOrCreateRoom uses currentBattleData's
		// hashtable as the properties of a room it may need to create.
		FetchBattleData(gameId);
		
		while (!isFlagFetchBattleData)
		{
			yield return null;
		}

		JoinOrCreateRoom(gameId, actorNumber);
		// Either callback ends the wait, depending on whether the room still existed.
		while (!isFlagJoinRoom && !isFlagCreateRoom)
		{
			yield return null;
		}

        while (OnlineCore.instance.multiplayer.photonClient.State != ClientState.Joined)
        {
            yield return null;
        }

		yield return StartCoroutine(CoTransition(Settings.instance.mainMenuScene, Settings.instance.coreGameScene));
		EndSafeSequence();
	}

	public void CreateChallengeRoom(bool isVisible = true)
	{
        Debug.Log("CreateChallengeRoom");
		Hashtable ht = new Hashtable();
		ht.Add("gm", (int)GameMode.Challenge);

        string[] keysForLobby = new string[] { "gm" };

        // Setting the challenge "gm" and listing it as a lobby key lets JoinRandomRoom in JoinChallengeRoom
        // match on it; a friend room is passed isVisible false to keep it out of random matching.
        OnlineCore.instance.multiplayer.CreateRoom(null, 5, isVisible, ht, keysForLobby);
    }

	public void JoinChallengeRoom()
	{
        Debug.Log("JoinChallengeRoom");
		Hashtable ht = new Hashtable();
		ht.Add("gm", (int)GameMode.Challenge);

		OnlineCore.instance.multiplayer.JoinRandomRoom(ht, 5);
	}
	
	public void CreateClassicRoom(GameMode mode, OpponentType type)
	{
        Debug.Log("CreateClassicRoom");
		// Builds the full starting state of a classic room. It holds both players' data, the
		// server time, the expiry, zeroed mc, mt and ps entries for slots 0 and 1, the creator id
		// under "ct", and "r#" set to 0.
		Hashtable ht = new Hashtable();
		ht.Add("gm", (int)mode);
		ht.Add("ot", (int)type);
		
		//Adding player data
		
		PlayerData player0 = OnlineCore.instance.userPlayerData;
		PlayerData player1 = selectedOpponent;

		// Slot 0 is the local user and slot 1 the selected opponent.
		ht.Add("pd" + 0, JsonWriter.Serialize(player0));
		ht.Add("pd" + 1, JsonWriter.Serialize(player1));
		ht.Add("st", updatedServerTime);
        // "tr" uses the normal expiry setting, converted from minutes to milliseconds.
        ht.Add("tr", Settings.MinutesToMilliseconds(Settings.instance.GetInt("expiretime_normal")));
		ht.Add("mc" + 0, 0);
		ht.Add("mc" + 1, 0);		
		ht.Add("mt" + 0, 0);		
		ht.Add("mt" + 1, 0);		
		ht.Add("ps" + 0, 0);		
		ht.Add("ps" + 1, 0);		
		ht.Add("ct", player0.playerId);
		ht.Add("r#", 0);
		
		// gm and ot are listed as lobby keys, so lobby matching can filter classic rooms by mode
		// and opponent type.
		OnlineCore.instance.multiplayer.CreateRoom(selectedGameId, 5, ht, new string[] { "gm", "ot" });
	}

	public void JoinOrCreateRoom(string gameId, int actorNumber)
	{
        Debug.Log("JoinRoom " + gameId + " " + actorNumber);
		BattleData data = OnlineCore.instance.currentBattleData;

		// Needs currentBattleData already set, as FetchBattleData's callback does. Its hashtable
		// becomes the room properties.
		OnlineCore.instance.multiplayer.JoinOrCreateRoom(gameId, actorNumber, 5, data.GetHashtable(), 
			new string[] { "gm", "ot" });		
	}

	public void JoinInvitedRoom(string gameId, int actorNumber)
	{
        Debug.Log("JoinInvitedRoom " + gameId);
		OnlineCore.instance.multiplayer.JoinRoom(gameId, actorNumber);		
	}

	public void CreateGame(GameMode mode, OpponentType type, string questions="")
	{
        Debug.Log("CreateGame");
		int gm = (int)mode;
		int ot = (int)type;
				
		// Cloud-script parameters are sent as an anonymous object with the mode and opponent type
		// as integers.
		object param = new { _gm = gm, _ot = ot};				
		OnlineCore.instance.backend.RunCloudScript("createGame", new PlayFabBackend.RunCloudScriptAction(OnCreateGame), param, null);
	}

	public void CreateGameChallenge(string _gameId, string _questions)
	{
        Debug.Log("CreateGameChallenge");
		int gm = (int)GameMode.Challenge;
		// The challenge call fixes ot at 0 and sends the room name as the game id, together with
		// the questions JSON.
		int ot = 0;
				
		object param = new { _gameId = _gameId, _gm = gm, _ot = ot, _questions = _questions };				
		OnlineCore.instance.backend.RunCloudScript("createGame", new PlayFabBackend.RunCloudScriptAction(OnCreateGame), param, null);
	}

	public void FetchRandomOpponent()
	{
        Debug.Log("FetchRandomOpponent");
		string level_key = UserStatisticsData.LEVEL;
		// Sends the level statistic key and an opponent count of 10 to the fetchRandomOpponent
		// script.
		int num_opponents = 10;
				
		object param = new {lk = level_key, no = num_opponents};

        OnlineCore.instance.backend.RunCloudScript("fetchRandomOpponent", new PlayFabBackend.RunCloudScriptAction(OnFetchRandomOpponent), param, null);
	}

	public void FetchBattleData(string game_id)
	{
		Debug.Log("FetchCompleteBattleData");
		
		object param = new { gi = game_id };
		
        OnlineCore.instance.backend.RunCloudScript("fetchBattleData", new PlayFabBackend.RunCloudScriptAction(OnFetchBattleData), param, null);
	}
	

	public void ChallengeOpponent()
	{
        Debug.Log("ChallengeOpponent");
		// Needs selectedGameId and selectedOpponent set first. In the classic sequence, createGame
		// and the opponent fetch or choice supply them.
		object param = new { gi = selectedGameId, dev_uid = selectedOpponent.playerId};
		
		OnlineCore.instance.backend.RunCloudScript("challengeOpponent", new PlayFabBackend.RunCloudScriptAction(OnChallengeOpponent), param, null);
	}

	
	void OnFetchBattleData(string actionId, string resultsEncoded)
	{
		// Each cloud-script handler returns unless actionId names its own script, so a result
		// meant for another call is ignored.
		if (actionId != "fetchBattleData") return;
		Debug.Log("OnFetchBattleData");
		BattleData data = JsonReader.Deserialize<BattleData>(resultsEncoded);	
		OnlineCore.instance.currentBattleData = data;
        isFlagFetchBattleData = true;
	}

	void OnCreateGame(string actionId, string resultsEncoded)
	{
        if (actionId != "createGame") return;
		Debug.Log("OnCreateGame");	
		// The result must hold both gameId and updatedServerTime. A missing key makes the
		// dictionary indexer throw, and the flag then stays false.
		Dictionary<string, string> res = JsonReader.Deserialize<Dictionary<string, string>>(resultsEncoded);
		selectedGameId = battleIdCached = res["gameId"];
		updatedServerTime = res["updatedServerTime"];		
		isFlagCreateGame = true;
	}

	void OnFetchRandomOpponent(string actionId, string resultsEncoded)
	{
        if (actionId != "fetchRandomOpponent") return;
		Debug.Log("OnFetchRandomOpponent");
		selectedOpponent = JsonReader.Deserialize<PlayerData>(resultsEncoded);
        if (selectedOpponent == null)
        {
            Debug.Log("No opponent found!");
            OnlineCore.instance.popupCore.ShowReturnToLobbyPopup();
            return;
        }
        isFlagFindOpponent = true;
	}	

	void OnChallengeOpponent(string actionId, string resultsEncoded)
	{
        if (actionId != "challengeOpponent") return;
		Debug.Log("OnChallengeOpponent");		
		BattleData data = JsonReader.Deserialize<BattleData>(resultsEncoded);
		OnlineCore.instance.currentBattleData = data;
		isFlagChallengeOpponent = true;
	}

	void OnCreateRoom()
	{
        Debug.Log("OnCreateRoom: " + OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name);
		// The room name becomes the game id. For a challenge room created with a null name, this
		// is where selectedGameId gets its value.
		selectedGameId = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
        isFlagCreateRoom = true;
    }

	void OnJoinRoom()
	{
        Debug.Log("OnJoinRoom: " + OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name);
        isFlagJoinRoom = true;
	}

    /// <summary>
    /// Retries left for random joins, set from settings at the start of a random challenge.
    /// </summary>
    float numberOfTriesRandom = 0;
	void OnJoinRandomGameFail()
	{
        // The loading scenes' own join steps fail through this event too; only a running sequence acts on it.
        if (IsSafe) return;
        Debug.Log("OnJoinRandomGameFail: " + numberOfTriesRandom);
        // Starting from 3, three failures bring it down to 2, 1 and 0, each followed by a new
        // join. The fourth failure creates a visible challenge room, which OnCreateRoom then
        // reports.
        if (numberOfTriesRandom <= 0)
        {
            CreateChallengeRoom();
        }
        else
        {
            numberOfTriesRandom--;
            JoinChallengeRoom();
        }
	}

	void OnJoinEvent()
	{
    }

    void OnError(PlayFabErrorCode code, string message)
    {
    }

    /// <summary>
    /// Any Photon operation error shows the return-to-lobby popup, whether or not a sequence is
    /// running.
    /// </summary>
    void OnOpError()
    {
        Debug.Log("OnError");
        OnlineCore.instance.popupCore.ShowReturnToLobbyPopup();
    }


    /// <summary>
    /// Reached from Photon's join failure and from the invite sequence's expiry checks. The expired
    /// popup shows only when IsSafe is false.
    /// </summary>
    void OnJoinGameFail()
    {
        if (IsSafe) return;
        OnlineCore.instance.popupCore.ShowGameExpiredPopup();
    }

    void OnLevelWasLoaded(int level)
    {
    	// Unity calls this after each scene load, and it sets the inherited isLevelLoaded flag.
    	isLevelLoaded = true;
    }
}

public class InviteData
{
    public string sender;
    public string gameId;
    public float startTime;
}
