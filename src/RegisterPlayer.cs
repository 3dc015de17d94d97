using System.Collections.Generic;
using UnityEngine;
using ExitGames.Client.Photon;

/// <summary>
/// Step that records the local player in the room custom properties. A client that is not the
/// master first registers through the backend.
/// </summary>
public class RegisterPlayer : MatchmakingCondition {

    #region MatchmakingCondition

    /// <summary>
    /// The is complete.
    /// </summary>
    public override bool IsComplete {
        get {
            // A room owner that has just created the game (CreatingGame) also waits for the second player's entry.
            return isRegistered && (OnlineCore.instance.currentBattleData == null || OnlineCore.instance.networkingCore.SyncPlayerCount == 2);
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
        loadingText = "Waiting for players";
        
        // Only a client that is not the master calls the "addPlayer" cloud script, and only under
        // a timeout. The master client writes straight to the room properties.
        if (OnlineCore.instance.multiplayer.photonClient.CurrentRoom.MasterClientId != OnlineCore.instance.multiplayer.photonClient.LocalPlayer.ID) {
            RequestTimeout.OnRequestTimedOut -= OnTimedOut;
            RequestTimeout.OnRequestTimedOut += OnTimedOut;
            RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
            AddDBPlayer();
        }
        else {
            AddPlayerPhoton();
        }
    }

	/// <summary>
	/// Complete the condition.
	/// </summary>
	public override void OnComplete() {
	}

	void Start() {
	}

	void Update() {
        // Only the random challenge's room owner adds a bot, once waitingtime_challenge_bot has passed.
        if (!isRegistered || IsComplete || bot != null || Application.loadedLevelName != "LoadingScene(Challenge_Random)")
            return;
        waitingTime += Time.deltaTime;
        if (waitingTime >= Settings.instance.GetInt("waitingtime_challenge_bot")) {
            bot = BotFactory.CreateBot(OnlineCore.instance.userPlayerData.playerLevel, OnlineCore.instance.UserID);
            OnlineCore.instance.multiplayer.photonClient.CurrentRoom.IsVisible = false;
            OnlineCore.instance.networkingCore.AddBot(bot);
            OnlineCore.instance.networkingCore.AddServerBot(OnlineCore.instance.matchmakerCore.battleIdCached, bot.playerId, bot.DisplayName);
        }
	}

	void OnEnable() {

    }

    void OnDisable() {

    }

    void OnDestroy() {
    }

	public override void Stop() {
	}
    
	void OnPropertiesChange(Hashtable properties) {
	}

	public void OnSecondsChanged(int seconds) {
	}

	public void OnTimeOut() {
    }


    /// <summary>
    /// Sends the cached battle id and the user id as an anonymous object. On failure
    /// OnAddedPlayerFailed calls this again until the timeout or the end of its scene.
    /// </summary>
    public void AddDBPlayer() {
        string battleId = OnlineCore.instance.matchmakerCore.battleIdCached;
        string playerId = OnlineCore.instance.UserID;

        object args = new { battleId, playerId };
        OnlineCore.instance.backend.RunCloudScript("addPlayer", OnAddedPlayerSuccess, OnAddedPlayerFailed, args);
    }

    void AddPlayerPhoton() {
        int count = OnlineCore.instance.networkingCore.SyncPlayerIndex(OnlineCore.instance.UserID);

        // SyncPlayerIndex gives -1 when the user is not listed yet. Only then is an entry
        // appended, so a repeat call adds no duplicate.
        if(count == -1) {
            // The new entry takes the next free slot. With one player already synced, the key
            // becomes "pd1".
            count = OnlineCore.instance.networkingCore.SyncPlayerCount;
            Hashtable addPlayerHash = appendPlayerToHashtable(new Hashtable(),count, OnlineCore.instance.userPlayerData);
            OnlineCore.instance.multiplayer.photonClient.OpSetCustomPropertiesOfRoom(addPlayerHash);
        }

        // isRegistered is set whether or not a property write happened.
        isRegistered = true;
    }

    void OnAddedPlayerSuccess(PlayFab.ClientModels.RunCloudScriptResult result) {
        Elnovex.GoodPopupManager.instance.HidePopup();

        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        RequestTimeout.Instance.Stop();
        AddPlayerPhoton();
    }

    /// <summary>
    /// Writes the player data as JSON under "pd" plus idx, and sets "ps" and "mc" to 0. Add throws
    /// on an existing key, so the hash passed in must not hold these keys.
    /// </summary>
    protected internal Hashtable appendPlayerToHashtable(Hashtable hash, int idx, PlayerData data) {
        string value = PlayFab.Serialization.JsonFx.JsonWriter.Serialize(data);
        hash.Add("pd" + idx, value);
        hash.Add("ps", 0);
        hash.Add("mc", 0);
        return hash;
    }

    void OnAddedPlayerFailed(PlayFab.PlayFabError error) {
        // A failure that arrives after the timeout popup or after this scene was left ends the retries.
        if (this == null || isTimedOut)
            return;
        AddDBPlayer();
    }

    
    void OnTimedOut(){
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        isTimedOut = true;
        Elnovex.GoodPopupManager.instance.ShowErrorPopup("No Internet Connection. Verify data connection and try again.", "Ok", OnNoInternetCallback);
    }
    
    void OnNoInternetCallback(int idx) {
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        OnlineCore.instance.multiplayer.AbandonGame();
        Application.LoadLevel(Settings.instance.mainMenuScene);
    }

    #endregion

    #region Variables

    private bool isRegistered = false;
    private bool isTimedOut;
    private float waitingTime;
    private PlayerData bot;

    #endregion

}
