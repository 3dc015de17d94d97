/*
 * A matchmaking step that sends a push challenge invite to the selected opponent, naming the
 * current Photon room. It completes once the messaging core reports success. Execute arms
 * RequestTimeout before sending. A failure resends at once, while an unregistered recipient or a
 * timeout shows an error popup whose button abandons the game and returns to the main menu scene.
 * Messaging events are attached in OnEnable and detached in OnDisable and OnDestroy.
 */
using UnityEngine;
using ExitGames.Client.Photon;

public class SendInvite : MatchmakingCondition {

    #region MatchmakingCondition

    /// <summary>
    /// The is complete.
    /// </summary>
    public override bool IsComplete {
        get {
            // isLoaded becomes true only in OnSuccess, and nothing here sets it back.
            return isLoaded;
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

        loadingText = "Sending Invite";
        // The timeout is armed before the send, so a request that never gets an answer still ends
        // with the error popup.
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        RequestTimeout.OnRequestTimedOut += OnTimedOut;
        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
        SendAInvite();

    }

    /// <summary>
    /// Complete the condition.
    /// </summary>
    public override void OnComplete() {
    }

    void Start() {
    }

    void Update() {

    }

    void OnEnable() {
        // These are instance events on messagingCore, so OnlineCore.instance must exist when the
        // component is enabled; removing before adding prevents a second subscription.
        OnlineCore.instance.messagingCore.OnFailedSendInvite -= OnLoadFailed;
        OnlineCore.instance.messagingCore.OnFailedSendInvite += OnLoadFailed;

        OnlineCore.instance.messagingCore.OnSuccessSendInvite -= OnSuccess;
        OnlineCore.instance.messagingCore.OnSuccessSendInvite += OnSuccess;

        OnlineCore.instance.messagingCore.OnRecipientNotRegistered -= OnNotRegistered;
        OnlineCore.instance.messagingCore.OnRecipientNotRegistered += OnNotRegistered;
    }
    

    void OnDisable() {
        OnlineCore.instance.messagingCore.OnFailedSendInvite -= OnLoadFailed;
		OnlineCore.instance.messagingCore.OnSuccessSendInvite -= OnSuccess;
        OnlineCore.instance.messagingCore.OnRecipientNotRegistered -= OnNotRegistered;
	}
    
    void OnDestroy() {
        OnlineCore.instance.messagingCore.OnFailedSendInvite -= OnLoadFailed;
        OnlineCore.instance.messagingCore.OnSuccessSendInvite -= OnSuccess;
        OnlineCore.instance.messagingCore.OnRecipientNotRegistered -= OnNotRegistered;
	}

	public override void Stop() {
	}

	void OnPropertiesChange(Hashtable properties) {
	}

    /// <summary>
    /// Send invite to quick battle
    /// </summary>
    public void SendAInvite() {

        // The opponent id comes from matchmakerCore.selectedOpponent and the room name from the
        // current Photon room, so a room must already be joined when this runs.
        OnlineCore.instance.messagingCore.RunSendPushChallengeInvite(
            OnlineCore.instance.matchmakerCore.selectedOpponent.playerId,
            OnlineCore.instance.multiplayer.photonClient.CurrentRoom.Name);
    }

    /// <summary>
    /// Detaches and stops the timeout before marking the step complete, so the timeout handler is
    /// no longer called through the event.
    /// </summary>
    void OnSuccess() {
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        RequestTimeout.Instance.Stop();
        isLoaded = true;
    }

    /// <summary>
    /// Resends at once with no attempt limit; only the armed timeout or an unregistered recipient
    /// ends the resending.
    /// </summary>
    void OnLoadFailed() {
        SendAInvite();
    }
    /// <summary>
    /// Stops the timeout first so only this popup is shown, then reuses the no-internet callback to
    /// leave the game.
    /// </summary>
    void OnNotRegistered() {

        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        RequestTimeout.Instance.Stop();

        Elnovex.GoodPopupManager.instance.ShowErrorPopup("Push notification is disabled for opponent.", "Ok", OnNoInternetCallback);
    }

    /// <summary>
    /// Unsubscribes before showing the popup so one timeout produces one popup.
    /// </summary>
    void OnTimedOut() {
        RequestTimeout.OnRequestTimedOut -= OnTimedOut;
        Elnovex.GoodPopupManager.instance.ShowErrorPopup("No Internet Connection. Verify data connection and try again.", "Ok", OnNoInternetCallback);
    }

    /// <summary>
    /// Ignores idx; abandons the game, then loads the main menu scene named in Settings.
    /// </summary>
    void OnNoInternetCallback(int idx) {
        OnlineCore.instance.multiplayer.AbandonGame();
        Application.LoadLevel(Settings.instance.mainMenuScene);
    }

    #endregion

    #region Variables

    /// <summary>
    /// Read by IsComplete; set only by OnSuccess.
    /// </summary>
    private bool isLoaded = false;

    #endregion
}
