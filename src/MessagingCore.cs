/*
 * Drives Android push-notification challenge invites through PlayFab. After login, a coroutine
 * registers the device with GCM and then with PlayFab, waiting each frame on flags that the
 * registration callbacks set. Incoming push messages are sorted into invites, which are stored in
 * PlayerPrefs for a later confirmation popup, and rejections, which get a popup only in the
 * friend-challenge loading scene. Answering a popup refetches invites through a cloud script, then
 * either joins the newest game or sends a rejection back. All sends go through cloud scripts and
 * report back through the three events; registration failures call StopAllCoroutines to end any
 * waiting coroutine.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using Elnovex;

public class MessagingCore : OnlineCoreElement
{
    public delegate void FailedSendInviteAction();
    public event FailedSendInviteAction OnFailedSendInvite;

    public delegate void SuccessSendInviteAction();
    public event SuccessSendInviteAction OnSuccessSendInvite;

    public delegate void ReceipientNotRegistered();
    public event ReceipientNotRegistered OnRecipientNotRegistered;

    /// <summary>
    /// Passed to registerAsync as the GCM sender id when the device is not yet registered.
    /// </summary>
    public string senderId = "YOUR_GCM_SENDER_ID";

    PushMessageChallenge currentInvite;

    /// <summary>
    /// Set only by OnGCMRegisterComplete and never reset, so after one success later waits on it
    /// pass at once.
    /// </summary>
    bool isFlagGCMRegistered;
    /// <summary>
    /// Set only by the PlayFab registration success callback and never reset, so later
    /// registrations within this object's life are not waited on.
    /// </summary>
    bool isFlagPlayFabRegistered;

    /// <summary>
    /// Lets CoRegister wait until Start has set up the plugin and message listener, since the login
    /// event may arrive first.
    /// </summary>
    bool isInitialized;

    /// <summary>
    /// Filled by OnFetchInvitesSuccess; ShowRecentChallenge treats the last entry as the newest
    /// invite.
    /// </summary>
    List<InviteData> invites;

    InviteData currentlyShownInvite;
    InviteData currentlySentInvite;

    /// <summary>
    /// True while a stored invite text is waiting; CheckShowInvite clears it once it shows the
    /// popup.
    /// </summary>
    public bool HasPendingInvite
    {
        get { return PlayerPrefs.GetString("challenge-invite", String.Empty) != String.Empty; }
    }

    void Start()
    {
        PlayFab.Internal.PlayFabPluginEventHandler.init();
        PlayFab.PlayFabAndroidPlugin.init();
        // Every received push message is routed to OnPushMessageReceived.
        PlayFab.PlayFabGoogleCloudMessaging.addMessageListener(OnPushMessageReceived);
        isInitialized = true;
    }

    void OnEnable()
    {
        // Removing before adding keeps a single subscription when the object is enabled more than
        // once.
        OnlineCore.instance.authenticationCore.OnLoginSequenceSucess -= OnLoginSucess;
        OnlineCore.instance.authenticationCore.OnLoginSequenceSucess += OnLoginSucess;
    }

    void OnDisable()
    {
        OnlineCore.instance.authenticationCore.OnLoginSequenceSucess -= OnLoginSucess;
    }

    public void OnLoginSucess()
    {
        Debug.Log("OnLoginSucess");

        // Registration runs after each successful login, not at startup.
        StartCoroutine(CoRegister());
    }

    void Update()
    {
    }

    void SaveChallengeInvite(string message)
    {
        PlayerPrefs.SetString("challenge-invite", message);
    }

    public void CheckShowInvite()
    {
        // Reads the text saved by SaveChallengeInvite. It returns without showing anything if
        // there is no text, if the scene is not the main menu, or if another popup is active, and
        // it leaves the text stored for a later call.
        string invite = PlayerPrefs.GetString("challenge-invite", String.Empty);

        if (invite == String.Empty)
        {
            return;
        }

        if (Application.loadedLevelName != Settings.instance.mainMenuScene)
        {
            return;
        }

        if (GoodPopupManager.instance.HasPopupActive)
        {
            return;
        }

        // Clearing before showing means each stored invite produces at most one popup.
        PlayerPrefs.SetString("challenge-invite", String.Empty);

        GoodPopupManager.instance.ShowConfirmationPopup(invite, "A Challenge", "Decline", "Accept", OnInviteButtonsPressed);
    }

    public void ShowRecentChallenge()
    {
        Debug.Log("Show Recent Challenge");

        if (invites.Count == 0)
        {
            Debug.Log("invites: " + invites.Count);
            return;
        }

        if (GoodPopupManager.instance.HasPopupActive)
        {
            Debug.Log("popup: ");
            return;
        }

        if (Application.loadedLevelName != Settings.instance.mainMenuScene)
        {
            Debug.Log("level name: " + Application.loadedLevelName);
            return;
        }

        // Uses only the last invite in the list, treated as the newest.
        InviteData invite = invites[invites.Count - 1];
        string name = invite.sender;

        currentlyShownInvite = invite;

        GoodPopupManager.instance.ShowConfirmationPopup(name + Settings.instance.GetString("push_msg_invite"), "A Challenge", "Decline", "Accept", OnInviteButtonsPressed);
        PlayerPrefs.SetInt("challenge-invite", -1);
    }

    string GetNameFromMessage(string message)
    {
        // Strips the invite phrase and keeps the rest as the sender name: for a message made of
        // "Sam" followed by the phrase, this returns "Sam".
        string name = message.Replace(Settings.instance.GetString("push_msg_invite"), String.Empty);
        return name;
    }

    void OnPushMessageReceived(string message)
    {
        Debug.Log("OnPushMessageReceived:" + message + " : " + Settings.instance.GetString("push_msg_reject"));

        // The invite check runs first, so a message containing both phrases is handled as an
        // invite.
        if (message.Contains(Settings.instance.GetString("push_msg_invite")))
        {
            Debug.Log("on receive invite message");

            // Only saves the text; the popup appears when CheckShowInvite is next called.
            SaveChallengeInvite(GetNameFromMessage(message) + " challenged you. Do you wish to play? ");
        }

        else if (message.Contains(Settings.instance.GetString("push_msg_reject")))
        {
            Debug.Log("on receive reject message");

            OnRejectedMessageReceived(message);
        }
    }

    void OnRejectedMessageReceived(string message)
    {
        // Rejections only produce a popup while the challenger waits in the friend challenge's
        // loading scene; elsewhere they are dropped.
        if (Application.loadedLevelName == "LoadingScene(Challenge_Friend)")
        {
            GoodPopupManager.instance.ShowErrorPopup(message, "Ok", OnRejectedButtonPressed);
        }
    }

    void OnRejectedButtonPressed(int responseIndex)
    {
        Debug.Log("OnRejectedButtonPressed");

        OnlineCore.instance.matchmakerCore.RunInviteRejected(string.Empty);
    }

    void OnInviteButtonsPressed(int responseIndex)
    {
        // Index 1 is Accept and 0 is Decline, matching the button order passed to
        // ShowConfirmationPopup; any other index does nothing.
        if (responseIndex == 1)
        {
            Debug.Log("challengeAccepted");

            // Starts the request timeout before the fetch; OnFetchInvitesAcceptSuccess stops it
            // and hides the loading popup.
            RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
            GoodPopupManager.instance.ShowLoadingPopup(string.Empty);

            RunFetchInvitesOnAccept();
        }

        else if (responseIndex == 0)
        {
            Debug.Log("challengeRejected");

            RunFetchInvitesOnDecline();
        }
    }

    public void RunSendPushChallengeInvite(string recipient, string gameId)
    {
        string sender = OnlineCore.instance.userPlayerData.DisplayName;
        InviteData inviteData = new InviteData();
        inviteData.gameId = gameId;
        inviteData.sender = recipient;
        // Kept on the instance; sending still goes through RunSendInvite with the display name as
        // the sender.
        currentlySentInvite = inviteData;
        RunSendInvite(recipient, sender, gameId);
    }

    public void RunSendPushChallengeRejection(string recipient, string gameId)
    {
        Debug.Log("RunSendPushChallengeRejection");

        string sender = OnlineCore.instance.userPlayerData.DisplayName;

        RunSendReject(recipient, sender, gameId);
    }

    public void RunSendPushNotification(string recipient, string message, string subject)
    {
        Debug.Log("RunSendPushNotification: " + recipient);

        // Stops every coroutine on this object, including a CoRegister still in progress, before
        // starting the send.
        StopAllCoroutines();
        StartCoroutine(CoRunSendPushNotification(recipient, message, subject));
    }

    public void RunSafeSendPushNotification(string recipient, string message, string subject)
    {
        Debug.Log("RunSafeSendPushNotification: " + recipient + "message: " + message);

        // The anonymous object's property names become the argument names the cloud script
        // receives.
        object input = new { recipient, message, subject };

        OnlineCore.instance.backend.RunCloudScript("sendPushNotification", OnSendPushNotificationSuccess, OnSendPushNotificationFailed, input);
    }

    public void RunSendInvite(string recipient, string senderName, string gameId)
    {
        Debug.Log("run-send-invite");

        object input = new { recipient, senderName, gameId };

        // Invites, rejections and plain notifications share the same callbacks, so
        // OnSuccessSendInvite also fires after a rejection is sent.
        OnlineCore.instance.backend.RunCloudScript("sendChallengeInvite", OnSendPushNotificationSuccess, OnSendPushNotificationFailed, input);
    }

    public void RunSendReject(string recipient, string senderName, string gameId)
    {
        Debug.Log("run-send-reject");

        object input = new { recipient, senderName, gameId };

        OnlineCore.instance.backend.RunCloudScript("sendChallengeReject", OnSendPushNotificationSuccess, OnSendPushNotificationFailed, input);
    }

    public void RunFetchInvites()
    {
        Debug.Log("run-fetch-invites");

        // The three fetch methods call the same cloud script and differ only in the success
        // callback that handles the result.
        OnlineCore.instance.backend.RunCloudScript("fetchInvites", OnFetchInvitesSuccess, OnRunCloudScriptFailed, null);
    }

    public void RunFetchInvitesOnAccept()
    {
        Debug.Log("run-fetch-invites-accept");

        OnlineCore.instance.backend.RunCloudScript("fetchInvites", OnFetchInvitesAcceptSuccess, OnRunCloudScriptFailed, null);
    }

    public void RunFetchInvitesOnDecline()
    {
        Debug.Log("run-fetch-invites-decline");

        OnlineCore.instance.backend.RunCloudScript("fetchInvites", OnFetchInvitesRejectSuccess, OnRunCloudScriptFailed, null);
    }

    public void RunStartInvitePolling()
    {
    }

    public void RunStopInvitePolling()
    {
    }

    IEnumerator CoRegister()
    {
        Debug.Log("IsGCMRegistered: " + PlayFabGoogleCloudMessaging.isRegistered());

        // Each wait loop yields one frame at a time and ends only when a callback sets its flag; a
        // failure callback ends the coroutine through StopAllCoroutines.
        while (!isInitialized)
        {
            yield return null;
        }


        // GCM registration is skipped if the plugin already reports the device as registered.
        if (!PlayFabGoogleCloudMessaging.isRegistered())
        {
            RunAndroidDeviceGCMRegistration();

            while (!isFlagGCMRegistered)
            {
                yield return null;
            }
        }

        // PlayFab registration runs every time, even when GCM was already registered, so the
        // backend receives the current registration id.
        RunAndroidDevicePushNotificationRegistration();

        while (!isFlagPlayFabRegistered)
        {
            yield return null;
        }

        Debug.Log("Registration-Complete");
    }

    IEnumerator CoRunSendPushNotification(string recipient, string message, string subject)
    {
        Debug.Log("CoRunSendPushNotification: " + recipient + " message: " + message);
        Debug.Log("IsGCMRegistered: " + PlayFabGoogleCloudMessaging.isRegistered());

        if (!PlayFabGoogleCloudMessaging.isRegistered())
        {
            RunAndroidDeviceGCMRegistration();

            while (!isFlagGCMRegistered)
            {
                yield return null;
            }
        }
        RunAndroidDevicePushNotificationRegistration();

        while (!isFlagPlayFabRegistered)
        {
            Debug.Log("playfab not registered looping");
            yield return null;
        }

        // The notification is sent only after both registration steps have finished.
        RunSafeSendPushNotification(recipient, message, subject);
    }

    void OnFetchInvitesSuccess(RunCloudScriptResult result)
    {
        Debug.Log("OnFetchInvitesSuccess: " + result.ResultsEncoded);

        OnRunCloudScriptSuccess(result);

        // The JSON result is read into InviteDataContainer, and its list replaces the cached
        // invites.
        InviteDataContainer data = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<InviteDataContainer>(result.ResultsEncoded);

        invites = data.invites;

        ShowRecentChallenge();
    }

    void OnFetchInvitesAcceptSuccess(RunCloudScriptResult result)
    {
        OnRunCloudScriptSuccess(result);

        GoodPopupManager.instance.HideLoadingPopup();
        RequestTimeout.Instance.Stop();

        // An empty result and an empty invite list both mean the game expired and show the same
        // popup.
        if (result.ResultsEncoded == string.Empty)
        {
            GoodPopupManager.instance.ShowErrorPopup("Game has expired.", "Ok", OnGameExpiredCallback);
            return;
        }

        InviteDataContainer data = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<InviteDataContainer>(result.ResultsEncoded);
        Debug.Log("OnFetchInvitesAcceptSuccess: " + data.invites.Count);
        if (data.invites.Count == 0)
        {
            GoodPopupManager.instance.ShowErrorPopup("Game has expired.", "Ok", OnGameExpiredCallback);
            return;
        }

        // The last invite is taken as the newest one to join.
        InviteData invite = data.invites[data.invites.Count - 1];

        // The game id goes into both matchmaker fields before the join scene loads.
        OnlineCore.instance.matchmakerCore.selectedGameId = OnlineCore.instance.matchmakerCore.battleIdCached = invite.gameId;
        
        Application.LoadLevel("LoadingScene(JoinInvite)");

        
    }

    void OnFetchInvitesAcceptFailed(PlayFabError error)
    {
        RunFetchInvitesOnAccept();
    }

    void OnGameExpiredCallback(int idx)
    {
    }

    void OnFetchInvitesRejectSuccess(RunCloudScriptResult result)
    {
        Debug.Log("OnFetchInvitesRejectSuccess");

        OnRunCloudScriptSuccess(result);

        InviteDataContainer data = PlayFab.Serialization.JsonFx.JsonReader.Deserialize<InviteDataContainer>(result.ResultsEncoded);

        // Declining with nothing to decline is silent; otherwise the rejection goes to the newest
        // invite's sender.
        if (data == null || data.invites.Count == 0)
        {
            return;
        }

        InviteData invite = data.invites[data.invites.Count - 1];

        RunSendPushChallengeRejection(invite.sender, invite.gameId);
    }

    void OnFetchInvitesFailed(PlayFabError error)
    {
        Debug.Log("OnFetchInvitesFailed");
        OnRunCloudScriptFailed(error);
    }

    void OnSendPushNotificationSuccess(RunCloudScriptResult result)
    {
        Debug.Log("OnSendPushNotificationSuccess");

        OnRunCloudScriptSuccess(result);

        if (OnSuccessSendInvite != null)
        {
            OnSuccessSendInvite();
        }
    }

    void OnSendPushNotificationFailed(PlayFabError error)
    {
        OnRunCloudScriptFailed(error);

        // A JavaScript exception from the cloud script is reported as the recipient not being
        // registered, and OnFailedSendInvite is not raised.
        if (error.Error == PlayFabErrorCode.JavascriptException)
        {
            if (OnRecipientNotRegistered != null)
            {
                OnRecipientNotRegistered();
            }
            return;
        }

        if (OnFailedSendInvite != null)
        {
            OnFailedSendInvite();
        }
    }

    public void RunAndroidDeviceGCMRegistration()
    {
        Debug.Log("RunAndroidDeviceGCMRegistration" + PlayFabGoogleCloudMessaging.isRegistered());

        // Calling again when already registered does nothing and never calls
        // OnGCMRegisterComplete, so callers check isRegistered themselves.
        if (PlayFabGoogleCloudMessaging.isRegistered())
        {
            Debug.Log("android device already registered to gcm");
            return;
        }

        PlayFabGoogleCloudMessaging.registerAsync(senderId, OnGCMRegisterComplete);
    }

    public void RunAndroidDeviceGCMUnregister()
    {
        Debug.Log("RunAndroidDeviceGCMUnregister");

        if (!PlayFabGoogleCloudMessaging.isRegistered())
        {
            Debug.Log("android device not registerd to gcm");
            return;
        }

        PlayFabGoogleCloudMessaging.unregister();
    }

    public void RunAndroidDevicePushNotificationRegistration()
    {
        Debug.Log("RunAndroidDevicePushNotificationRegistration");
        // The GCM registration id read here is what the backend links to the player for push
        // delivery.
        string registationId = PlayFabGoogleCloudMessaging.getRegistrationId();
        OnlineCore.instance.backend.RunAndroidDevicePushNotificationRegistration(registationId, OnAndroidDevicePushNotificationRegistrationSuccess, OnAndroidDevicePushNotificationRegistrationFailed);
    }

    void OnGCMRegisterComplete(string id, string error)
    {
        Debug.Log("OnGCMRegisterComplete:" + error);

        // An empty error string means success; any other value counts as failure.
        if (error == string.Empty)
        {
            isFlagGCMRegistered = true;
        }

        else
        {
            // Ends any coroutine waiting on isFlagGCMRegistered, since that flag will not be set.
            StopAllCoroutines();
        }
    }

    void OnAndroidDevicePushNotificationRegistrationSuccess(AndroidDevicePushNotificationRegistrationResult result)
    {
        Debug.Log("OnAndroidDevicePushNotificationRegistrationSuccess");
        isFlagPlayFabRegistered = true;
    }

    void OnAndroidDevicePushNotificationRegistrationFailed(PlayFabError error)
    {
        Debug.Log("OnAndroidDevicePushNotificationRegistrationFailed: " + error.ErrorMessage);

        OnRunCloudScriptFailed(error);
        
        // Ends any coroutine waiting on isFlagPlayFabRegistered, so a failed registration also
        // cancels a pending send.
        StopAllCoroutines();
    }

    void OnLevelWasLoaded(int level)
    {
    }
}
