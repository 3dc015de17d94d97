//--------------------------------------------------------------------------------
// NetworkingCore.cs
//--------------------------------------------------------------------------------
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using PlayFab;
using PlayFab.ClientModels;

using PlayFab.Json;
using ExitGames.Client.Photon;
using PlayFab.Serialization.JsonFx;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Connects a Photon room to the PlayFab cloud script backend for a two-player match. Match state
/// lives in room custom properties under short keys, and per-player values carry a slot suffix
/// (pd0, ps0, mc0, mt0, and so on). The Sync properties and GetBattleDataFromRoom read those keys,
/// while SendRoundData and AddBot write them. RunStartGame installs the game's callbacks,
/// OnPropertiesChangeEvent and OnCustomEvent raise them as the room changes, and CoRunCloseGame
/// clears them on exit. Moves go to cloud scripts through ProcessMove or ProcessAllMoves, and the
/// results reach listeners through the static OnSyncedMoveReceived and OnSyncedMoveFailed events.
/// </summary>
public class NetworkingCore : OnlineCoreElement {

    #region Public delegates

    public delegate void UpdatePlayerInfoAction(PlayerData data);

    /// <summary>
    /// The three dictionaries are keyed by player id, not by slot index.
    /// </summary>
    public delegate void UpdateRoundDataAction(string currentPlayerTurn, int currentRound,
                                               Dictionary<string, int> playerScores, Dictionary<string, int> movesCount,
                                               Dictionary<string, int> movesTime);

    public delegate void UpdatePlayerMoveAction(string playerId, PlayerMove move);

    /// <summary>
    /// These two events are static, so they are shared by every instance, and a subscriber hears
    /// results from any ProcessMove or ProcessAllMoves call.
    /// </summary>
    public delegate void OnSyncedMoveReceivedEvent(MoveSyncData moveSync);
    public delegate void SyncedMoveFailed();
    public static event OnSyncedMoveReceivedEvent OnSyncedMoveReceived;
    public static event SyncedMoveFailed OnSyncedMoveFailed;

    public delegate void UpdateBattleInfoAction(GameMode mode, OpponentType opponentType, long startTime);

   #endregion
    #region Events

    public event UpdateRoundDataAction OnUpdateRoundData;

    public event UpdateBattleInfoAction OnUpdateBattleInfo;

    public event UpdatePlayerInfoAction OnUpdatePlayerInfo;

    public event UpdatePlayerMoveAction OnUpdatePlayerMove;

    #endregion


    #region Public Constants

    /// <summary>
    /// Custom event code that OnCustomEvent treats as a player move; any other code is ignored.
    /// </summary>
    public const byte EvSendMove = 1;

    #endregion

    #region Public Variables

    /// <summary>
    /// Assigned the result each time GetBattleDataFromRoom gets past its player-count check.
    /// </summary>
    public BattleData debugBattleDataView;

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the current game mode syncrhonised with the room properties.
    /// </summary>
    public int SyncGameMode { get { return (int)OnlineCore.instance.multiplayer.RoomProperties["gm"]; } }

    /// <summary>
    /// Gets the generated questions for this match.
    /// </summary>
    public List<QuestionContainer> SyncQuestions
    {
        get
        {
            List<QuestionContainer> containers = new List<QuestionContainer>();
            // Scans qt0, qt1, and so on, stopping at the first missing key, so with qt0, qt1 and
            // qt3 present only two questions are returned. Each value is JSON-deserialized from
            // its string form.
            for (int i = 0; OnlineCore.instance.multiplayer.HasRoomProperty("qt" + i); i++)
            {
                QuestionContainer c = JsonReader.Deserialize<QuestionContainer>(OnlineCore.instance.multiplayer.RoomProperties["qt" + i].ToString());
                containers.Add(c);
            }
            return containers;
        }
    }

    public int SyncRoundNumber
    {
        get
        {
            // A room that has not yet set r# reports round 0 instead of throwing.
            if (!OnlineCore.instance.multiplayer.HasRoomProperty("r#"))
                return 0;
            return (int)OnlineCore.instance.multiplayer.RoomProperties["r#"];
        }
    }

    public float SyncTimeRemaining
    {
        get
        {
            if (!OnlineCore.instance.multiplayer.HasRoomProperty("tr"))
                return 0f;

            // The value is parsed from its string form, so any stored numeric type works, and a
            // missing key gives 0f.
            return float.Parse(OnlineCore.instance.multiplayer.RoomProperties["tr"].ToString());
        }
    }

    public string SyncCurrentPlayerTurn
    {
        get
        {
            if (!OnlineCore.instance.multiplayer.HasRoomProperty("ct"))
                return string.Empty;
            return OnlineCore.instance.multiplayer.RoomProperties["ct"].ToString();
        }
    }

    public List<string> SyncWinners
    {
        get
        {
            List<string> winnerContainer = new List<string>();
            
            // Same contiguous scan as SyncQuestions: wn0, wn1, and so on until the first gap.
            for(int i = 0; OnlineCore.instance.multiplayer.HasRoomProperty("wn" + i); i++)
            {
                string winnerContent = OnlineCore.instance.multiplayer.RoomProperties["wn" + i].ToString();

                winnerContainer.Add(winnerContent);
            }

            return winnerContainer;
        }
    }
    
    public List<PlayerData> SyncPlayers
    {
        get
        {
            List<PlayerData> playerInfos = new List<PlayerData>();
            
            int i = 0;
            while (OnlineCore.instance.multiplayer.HasRoomProperty("pd" + i))
            {
                // A pd key that is present but null is skipped, yet the scan continues. With pd0
                // null and pd1 set, the list holds one player.
                if(OnlineCore.instance.multiplayer.RoomProperties["pd" + i] == null)
                {
                    i++;
                    continue;
                }
                
                PlayerData playerInfoContent = JsonReader.Deserialize<PlayerData>(OnlineCore.instance.multiplayer.RoomProperties["pd" + i].ToString());

                playerInfos.Add(playerInfoContent);
                i++;
            }

            return playerInfos;
        }
    }

    public int SyncPlayerCount
    {
        get
        {
            int i = 0;
            // Counts contiguous pd keys, including null-valued ones, so it can be larger than
            // SyncPlayers.Count. AddBot uses it as the next free slot.
            for (; OnlineCore.instance.multiplayer.HasRoomProperty("pd" + i); i++)
            {
            }
            return i;
        }
    }

    public int SyncPlayerIndex(string id)
    {
        // Each call re-reads and deserializes every pd entry. The result is the player's position
        // in that list, or -1 if the id is absent.
        List<PlayerData> players = SyncPlayers;
        for(int i = 0; i < players.Count; i++)
        {
            if (players[i].playerId == id)
                return i;
        }
        return -1;
    }
    #endregion

    #region Initialization

    /// <summary>
    /// Subscribes in OnEnable and unsubscribes in OnDisable, so a re-enabled core hears the room again.
    /// </summary>
    void OnEnable()
    {
        // OnPlayerAdded also receives every PlayFabBackend cloud script result; its action-id
        // check ignores the others.
        PhotonClient.OnCustomEvent += OnCustomEvent;
        PhotonClient.OnPropertiesChangeEvent += OnPropertiesChangeEvent;
        PhotonClient.OnJoinEvent += OnJoinEvent;
        PhotonClient.OnLeaveEvent += OnLeaveEvent;

        PlayFabBackend.OnRunCloudScript += OnPlayerAdded;
    }
    void OnDisable()
    {
        PhotonClient.OnCustomEvent -= OnCustomEvent;
        PhotonClient.OnPropertiesChangeEvent -= OnPropertiesChangeEvent;
        PhotonClient.OnJoinEvent -= OnJoinEvent;
        PhotonClient.OnLeaveEvent -= OnLeaveEvent;
        
        PlayFabBackend.OnRunCloudScript -= OnPlayerAdded;
    }
    // Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update()
    {

    }
    #endregion


    #region DebugVariables

    public void DebugBattleData()
    {
    }

    #endregion


    #region Gameobject code

    public  BattleData GetBattleDataFromRoom()
    {
        BattleData battleData = new BattleData();
        // The gm value must be stored as an int for this unboxing cast to work.
        battleData.gameMode = (int)OnlineCore.instance.multiplayer.photonClient.CurrentRoom.CustomProperties["gm"];
        battleData.playerInfos = SyncPlayers;
        // Anything other than exactly two players shows the return-to-lobby popup and returns
        // null, so callers such as RunStartGame must handle null.
        if(battleData.playerInfos.Count != 2)
        {
            OnlineCore.instance.popupCore.ShowReturnToLobbyPopup();
            return null;
        }

        battleData.currentPlayerTurn = SyncCurrentPlayerTurn;
        battleData.roundNumber = SyncRoundNumber;

        Dictionary<string, int> scoresContainer = new Dictionary<string, int>();
        Dictionary<string, int> movesContainer = new Dictionary<string, int>();
        Dictionary<string, int> timesContainer = new Dictionary<string, int>();

        // For each slot i, the keys psi, mci and mti fill both the id-keyed dictionaries and the
        // parallel lists in slot order. A missing key becomes 0. Duplicate player ids would make
        // Dictionary.Add throw.
        for (int i = 0; i < battleData.playerInfos.Count; i++)
        {
            if (OnlineCore.instance.multiplayer.photonClient.CurrentRoom.CustomProperties.ContainsKey("ps" + i))
            {
                scoresContainer.Add(battleData.playerInfos[i].playerId, (int)OnlineCore.instance.multiplayer.RoomProperties["ps" +i]);
                battleData.scores.Add((int)OnlineCore.instance.multiplayer.RoomProperties["ps" +i]);
            }
            else
            {
                scoresContainer.Add(battleData.playerInfos[i].playerId, 0);
                battleData.scores.Add(0);
            }

            if (OnlineCore.instance.multiplayer.photonClient.CurrentRoom.CustomProperties.ContainsKey("mc" + i))
            {
                movesContainer.Add(battleData.playerInfos[i].playerId, (int)OnlineCore.instance.multiplayer.RoomProperties["mc" + i]);
                battleData.movesCount.Add((int)OnlineCore.instance.multiplayer.RoomProperties["mc" + i]);
            }
            else
            {
                movesContainer.Add(battleData.playerInfos[i].playerId, 0);
                battleData.movesCount.Add(0);
            }


            if (OnlineCore.instance.multiplayer.photonClient.CurrentRoom.CustomProperties.ContainsKey("mt" + i))
            {
                timesContainer.Add(battleData.playerInfos[i].playerId, (int)OnlineCore.instance.multiplayer.RoomProperties["mt" + i]);
                battleData.movesTime.Add((int)OnlineCore.instance.multiplayer.RoomProperties["mt" + i]);
            }
            else
            {
                timesContainer.Add(battleData.playerInfos[i].playerId, 0);
                battleData.movesTime.Add(0);
            }
        }

        battleData.playerMovesCount = movesContainer;
        battleData.playerScores = scoresContainer;
        battleData.playerMovesTime = timesContainer;

        // Convert.ToInt64 accepts st whether it was stored as an int or a long.
        battleData.startTime = System.Convert.ToInt64(OnlineCore.instance.multiplayer.photonClient.CurrentRoom.CustomProperties["st"]);
        battleData.questions = SyncQuestions;
        battleData.winner = SyncWinners;
        // The float is truncated toward zero, so 12.7 seconds remaining becomes 12.
        battleData.timeRemaining = (long)SyncTimeRemaining;
        debugBattleDataView = battleData;
        return battleData;
    }

    /// <summary>
    /// Rebuilds the id-keyed dictionaries from the parallel lists of
    /// OnlineCore.instance.currentBattleData, changes that shared object in place, and returns it.
    /// </summary>
    public BattleData GetCurrentBattleData()
    {
        BattleData battleData = OnlineCore.instance.currentBattleData;
        Dictionary<string, int> s = new Dictionary<string, int>();
        Dictionary<string, int> m = new Dictionary<string, int>();
        Dictionary<string, int> t = new Dictionary<string, int>();

        for(int i = 0; i < battleData.playerInfos.Count; i++)
        {
            // scores is indexed directly, so it needs an entry for every player. movesCount and
            // movesTime fall back to 0 when they are shorter than playerInfos.
            s.Add(battleData.playerInfos[i].playerId, battleData.scores[i]);
            m.Add(battleData.playerInfos[i].playerId, i < battleData.movesCount.Count ? battleData.movesCount[i] : 0);
            t.Add(battleData.playerInfos[i].playerId, i < battleData.movesTime.Count ? battleData.movesTime[i] : 0);
        }

        battleData.playerScores = s;
        battleData.playerMovesCount = m;
        battleData.playerMovesTime = t;

        return battleData;
    }

    /// <summary>
    /// The callbacks are set even when the returned battle data is null.
    /// </summary>
    public BattleData RunStartGame(UpdatePlayerInfoAction playerInfoCallback, UpdateRoundDataAction roundDataCallback, UpdatePlayerMoveAction playerMoveCallback)
    {
        BattleData battleData = GetBattleDataFromRoom();

        // Plain assignment replaces any earlier subscribers instead of adding to them.
        OnUpdatePlayerInfo = playerInfoCallback;
        OnUpdateRoundData = roundDataCallback;
        OnUpdatePlayerMove = playerMoveCallback;
        return battleData;
    }

    public void RunCloseGame(bool goToMainMenu)
    {
        StartCoroutine(CoRunCloseGame(goToMainMenu));
      
    }
    /// <summary>
    /// Leaves the room and shows the loading scene unless the current scene is BackendConsoleScene.
    /// It then drops the game callbacks so later room events reach no one, refreshes player data,
    /// and polls every frame until the client is back in the lobby. Only then does it move on to
    /// the main menu or the mystery box scene. There is no timeout on the lobby wait.
    /// </summary>
    IEnumerator CoRunCloseGame(bool goToMainMenu)
    {
        LeaveRoom();
        if (UnityEngine.Application.loadedLevelName != "BackendConsoleScene")
            Application.LoadLevel(Settings.instance.loadingScene);
        
        OnUpdatePlayerInfo = null;
        OnUpdateRoundData = null;
        OnUpdatePlayerMove = null;

        OnlineCore.instance.authenticationCore.FetchPlayerData();

        while (OnlineCore.instance.multiplayer.photonClient.State != ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby)
        {
            yield return null;
        }
        
        if (goToMainMenu)
            yield return StartCoroutine(CoTransition(Settings.instance.coreGameScene, Settings.instance.mainMenuScene));
        else
            yield return StartCoroutine(CoTransition(Settings.instance.coreGameScene, Settings.instance.mysteryBoxScene));
    }

    #endregion
    
    #region Public Functions

    public void SendPlayerMove(PlayerMove move, string playerId, PlayerMove botMove){
     
            Hashtable content = new Hashtable();    
            // An empty playerId means the local user, so bots or others must pass their own id.
            string id = playerId == string.Empty ? OnlineCore.instance.UserID : playerId;
            content["id"] = id;
            content["dt"] = JsonWriter.Serialize(move);
        
             // The move is resolved by the processMove cloud script, and its result comes back
             // through OnSyncedMoveReceived.
             ProcessMove(move, id, botMove);
    }
    
    /// <summary>
    /// Writes ct and r# for everyone, plus only the local player's slot-indexed mc, ps and mt. The
    /// slot comes from the local user's position in SyncPlayers.
    /// </summary>
    public void SendRoundData(string currentTurn, int roundNumber, int score, int movesCount, int movesTime )
    {
        Hashtable hash = new Hashtable();
        hash["ct"] = currentTurn;
        hash["r#"] = roundNumber;

       
        int idx = SyncPlayerIndex(OnlineCore.instance.UserID);
        hash["mc" + idx] = movesCount;
        hash["ps" + idx] = score;
        hash["mt" + idx] = movesTime;
        OnlineCore.instance.multiplayer.photonClient.OpSetCustomPropertiesOfRoom(hash, true);
    }

    #endregion


    #region Private/Protected Eventing

    void OnCustomEvent(byte code, Hashtable content)
    {
        switch (code)
        {
            case EvSendMove:
                InternalUpdatePlayerMove(content);
                break;
        }
    }

    /// <summary>
    /// Expects id and dt entries, where dt is a JSON-serialized PlayerMove. Listeners are called
    /// only if RunStartGame has installed one.
    /// </summary>
    protected internal void InternalUpdatePlayerMove(Hashtable content)
    {
        string playerId = content["id"].ToString();
        PlayerMove move = JsonReader.Deserialize<PlayerMove>(content["dt"].ToString());

        if (OnUpdatePlayerMove != null)
            OnUpdatePlayerMove(playerId, move);
    }

    /// <summary>
    /// Ignores which properties changed and rebuilds from the full room state each time. The local
    /// player is left out, so with the local user in slot 0 and ps1 = 30, playerScores holds only
    /// {opponentId: 30}.
    /// </summary>
    void OnPropertiesChangeEvent(Hashtable properties)
    {
        string currentTurn = SyncCurrentPlayerTurn;
        int roundNumber = SyncRoundNumber;


        Dictionary<string, int> playerScores = new Dictionary<string, int>();
        Dictionary<string, int> movesCount =  new Dictionary<string, int>();
        Dictionary<string, int> movesTime =  new Dictionary<string, int>();

        List<PlayerData> players = SyncPlayers;
        for(int i = 0; i < players.Count; i++ )
        {
            if (players[i].playerId == OnlineCore.instance.UserID)
                continue;

            int s = 0;
            if (OnlineCore.instance.multiplayer.HasRoomProperty("ps" + i))
                s = (int)OnlineCore.instance.multiplayer.RoomProperties["ps" + i];

            int m = 0;
            if (OnlineCore.instance.multiplayer.HasRoomProperty("mc" + i))
                m = (int)OnlineCore.instance.multiplayer.RoomProperties["mc" + i];

            int t = 0;
            if (OnlineCore.instance.multiplayer.HasRoomProperty("mt" + i))
                t = (int)OnlineCore.instance.multiplayer.RoomProperties["mt" + i];

            playerScores.Add(players[i].playerId, s);
            movesCount.Add(players[i].playerId, m);
            movesTime.Add(players[i].playerId, t);
        }
        if (OnUpdateRoundData != null)
            OnUpdateRoundData(currentTurn, roundNumber, playerScores, movesCount, movesTime);
    }

    void OnJoinEvent()
    {
        Debug.Log("OnJoinEvent");
    }

    /// <summary>
    /// Adds the bot only when its id is not already present, in the next free slot.
    /// </summary>
    public void AddBot(PlayerData data)
    {
        int idx = SyncPlayerIndex(data.playerId);
        if(idx == -1)
        {
            // With only pd0 present the bot lands in pd1, because SyncPlayerCount counts
            // contiguous pd keys.
            idx = SyncPlayerCount;
            Hashtable h = appendPlayerToHashtable(new Hashtable(), idx, data);
            OnlineCore.instance.multiplayer.photonClient.OpSetCustomPropertiesOfRoom(h);
        }
    }
    /// <summary>
    /// Writes the player JSON under pd plus the slot index, and writes ps and mc without an index.
    /// Hashtable.Add throws if the given hash already holds any of these keys.
    /// </summary>
    protected internal Hashtable appendPlayerToHashtable(Hashtable hash, int idx, PlayerData data)
    {
        hash.Add("pd" + idx, JsonWriter.Serialize(data));
        hash.Add("ps", 0);
        hash.Add("mc", 0);

        return hash;
    }

    void OnLeaveEvent()
    {
        Debug.Log("On Leave Event");
    }

    protected internal void saveplayerprops()
    {
    }

    #endregion

    #region Private/Protected Backend CloudScript

    /// <summary>
    /// Run current cloudscript for the game. Syncs the state.
    /// </summary>
    /// <param name="game_id">Id of the Game</param>
    public void ProcessGame(string game_id)
    {
        // The result is handled by OnProcessGame, which only logs when the action id is
        // processGame.
        OnlineCore.instance.backend.RunCloudScript("processGame", OnProcessGame, new { _gameId = game_id }, "");
    }

    /// <summary>
    /// Orchestrates the process of clouscript, passes the data from client to backend then back to the client in formatted form.
    /// </summary>
    /// <param name="move">Move from the client.</param>
    /// <param name="playerId">The player id.</param>
    /// <param name="botMove">The bot move.</param>
    public void ProcessMove(PlayerMove move, string playerId, PlayerMove botMove = null)
    {
        string moveJson = JsonWriter.Serialize(move);
        string botMoveJson = JsonWriter.Serialize(botMove);

        // The battle id is whatever the matchmaker last cached, so this must run after matchmaking
        // has set it.
        string battleId = OnlineCore.instance.matchmakerCore.battleIdCached;

        var humanPlayerData = new {
            _battleId = battleId,
            _playerId = playerId,
            _playerMove = moveJson,
            _aiMove = botMoveJson
        };

        // On success the result is decoded as MoveSyncData and broadcast. On failure it is logged
        // and OnSyncedMoveFailed is raised.
        OnlineCore.instance.backend.RunCloudScript("processMove",
            OnProcessMoveSuccess,
            OnProcessMoveFailed, 
            humanPlayerData);
    }

    public void ProcessAllMoves(List<PlayerMove> playerMoves, string playerId, List<PlayerMove> botMoves = null)
    {
        string moveJson = JsonWriter.Serialize(playerMoves);
        string botMovesJson = JsonWriter.Serialize(botMoves);

        string battleId = OnlineCore.instance.matchmakerCore.battleIdCached;

        var args = new
        {
            _battleId = battleId,
            _playerId = playerId,
            _playerMoves = moveJson,
            _aiMoves = botMovesJson,
        };

        OnlineCore.instance.backend.RunCloudScript("processAllMoves",
            OnProcessAllMovesSuccess,
            OnProccessAllMovesFailed,
            args
            );
    }

    public void OnProcessAllMovesSuccess(RunCloudScriptResult result)
    {
        // Reuses the single-move handler, so processAllMoves must return JSON that decodes as
        // MoveSyncData.
        OnProcessMoveSuccess(result);
    }

    public void OnProccessAllMovesFailed(PlayFabError error)
    {
        // Unlike OnProcessMoveFailed, this only logs and does not raise OnSyncedMoveFailed.
        UnityEngine.Debug.Log(error.ErrorDetails);
    }

    /// <summary>
    /// Runs the cloudscript to add player data on the server via the backend.
    /// </summary>
    public void AddPlayer()
    {
        // The Photon room name serves as the backend game id.
        string roomName = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
        string playerId = OnlineCore.instance.UserID;

        var battleDictionary = new
        {
           _gameId = roomName,
           _playerId = playerId
        };

        OnlineCore.instance.backend.RunCloudScript("addPlayer", OnPlayerAdded, battleDictionary);
    }

    /// <summary>
    /// Adds the server bot to the game.
    /// </summary>
    /// <param name="_gameId">Game id.</param>
    /// <param name="_playerId">Player id.</param>
    /// <param name="_displayName">Display name to be used by the battle data.</param>
    public void AddServerBot(string _gameId, string _playerId, string _displayName)
    {
        var battleDictionary = new
        {
            _gameId = _gameId,
            _playerId = _playerId,
            _displayName = _displayName
        };

        OnlineCore.instance.backend.RunCloudScript("addBot", OnBotAdded, battleDictionary);
    }

    /// <summary>
    /// Validates the game.
    /// </summary>
    public void ValidateGame()
    {
        Debug.Log("ValidateGame");
        string roomName = OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name;
        string playerId = OnlineCore.instance.UserID;

        var battleDictionary = new
        {
            _gameId = roomName,
            _playerId = playerId
        };

        // Takes the same room-name and user-id arguments as AddPlayer and shares its OnPlayerAdded
        // handler.
        OnlineCore.instance.backend.RunCloudScript("validateGame", OnPlayerAdded, battleDictionary);
    }


    void OnProcessMoveSuccess(RunCloudScriptResult result)
    {
        OnRunCloudScriptSuccess(result);
        // ResultsEncoded is deserialized after logging, and listeners get the decoded
        // MoveSyncData.
        MoveSyncData moveSyncData = JsonReader.Deserialize<MoveSyncData>(result.ResultsEncoded);
        if (OnSyncedMoveReceived != null)
            OnSyncedMoveReceived(moveSyncData);
    }
    void OnProcessMoveFailed(PlayFabError error)
    {
        OnRunCloudScriptFailed(error);
        if (OnSyncedMoveFailed != null)
            OnSyncedMoveFailed();
    }

    void OnProcessMove(string actionId, string resultsEncoded)
    {
        if (actionId != "processMove") return;
        Debug.Log("OnProcessMove");


    }

    void OnPlayerAdded(string actionId, string resultsEncoded)
    {
        if (actionId != "addPlayer") return;
        Debug.Log("OnPlayerAdded");

    }
    void OnBotAdded(string actionId, string resultsEncoded)
    {
        // Returns early unless the action id is exactly addServerBot.
        if (actionId != "addServerBot") return;
        Debug.Log("OnBotAdded");

    }
    void OnProcessGame(string actionId, string resultsEncoded)
    {
        if (actionId != "processGame") return;
        Debug.Log("OnProcessGame");

    }

    void OnCreateRoom()
    {
        Debug.Log("[NetworkingCore]OnCreateGame: ");
    }
    void OnJoinRoom()
    {
        Debug.Log("[NetworkingCore]OnJoinRoom: ");
    }

    /// <summary>
    /// Unity calls this after a scene load. CoTransition polls the flag it sets to know the new
    /// scene is ready.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        isLevelLoaded = true;
    }

    public void LeaveRoom()
    {
        Debug.Log("LeaveRoom");
        OnlineCore.instance.multiplayer.LeaveGame();
    }
    public void AbandonRoom()
    {
        Debug.Log("AbandonRoom");
        OnlineCore.instance.multiplayer.AbandonGame();
    }

    #endregion

}
