/*
 * Runs the sign-in and pre-lobby loading steps against the PlayFab backend held by OnlineCore.
 * Public Run methods pack their arguments into anonymous objects and hand a coroutine name to
 * RunSafeSequence. Each coroutine reads those values back by reflection, starts one backend
 * request, and then yields every frame until the matching success handler sets a flag. If a
 * request the coroutine is waiting on fails, its handler reports the error, raises a failure
 * delegate or event, and calls StopSafeSequence. Password and device-id logins then run the lobby
 * loader: game settings, player data, a Facebook link when needed, and finally a wait for the
 * Photon lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Serialization.JsonFx;

public class AuthenticationCore : OnlineCoreElement
{
	public delegate void StatusUpdateAction(string status);
	public delegate void LoginSequenceFailedAction();
	public delegate void LoginSequenceSucessAction();
	public delegate void PreLobbySequenceFailedAction();
	public delegate void PreLobbySequenceSucessAction();
	public delegate void FetchPlayerDataAction();
	public delegate void UpdatedSavedGamesAction();
	/// <summary>
	/// Receives the container deserialized from each successful saved-games fetch.
	/// </summary>
	public delegate void FetchSavedGamesAction(BattleDataContainer container);
	public delegate void FetchSavedGamesFailedAction();
		
	/// <summary>
	/// Static events are shared by every instance. In this class, OnStatusUpdate is raised only by
	/// a failed registration, and it carries the error message.
	/// </summary>
	public static event StatusUpdateAction OnStatusUpdate;
	public static event UpdatedSavedGamesAction OnUpdatedSavedGames;
    public static event FetchSavedGamesFailedAction OnSavedGamesFailed;

	/// <summary>
	/// Set by RunFetchSavedGames and cleared by StopFetchSavedGames. Each call replaces the
	/// previous callback, so only the latest caller receives fetched containers.
	/// </summary>
	FetchSavedGamesAction OnFetchSavedGameCallback;
	/// <summary>
	/// Invoked after the player data has been deserialized and its flag set, so a listener can read
	/// OnlineCore.instance.userPlayerData.
	/// </summary>
	public FetchPlayerDataAction OnFetchPlayerDataCallback;

	public LoginSequenceSucessAction OnLoginSequenceSucess;
	public LoginSequenceFailedAction OnLoginSequenceFailed;

	public PreLobbySequenceSucessAction OnPreLobbySequenceSucess;
	public PreLobbySequenceFailedAction OnPreLobbySequenceFailed;


	// Flags //
	bool isFlagLogin;

	/// <summary>
	/// Each completion flag is set to true by a success handler and polled by a coroutine wait
	/// loop. isFlagLogin is set by any of the three login success handlers.
	/// </summary>
	bool isFlagRegistered;

	bool isFlagPreLoadPlayerData;
	bool isFlagPreLoadSavedGames;

	bool isNewlyCreatedAccount;
	bool isFacebookAccountLinked;

	bool isFlagSettings;

	/// <summary>
	/// Set on every login success, but ResetAllFlags does not clear it.
	/// </summary>
	bool isAuthenticated;

    [SerializeField]
    private float serverPollRate = 60f;

    [SerializeField]
    private bool isRunningSavedGamesPoll;

    /// <summary>
    /// Receives every fetched saved-games container before the fetch callback runs.
    /// </summary>
    [SerializeField]
    private BattleDataView view;

	public string accessTokenCache;

    void  Awake()
	{
	}

    void OnDisable() {
    }

	void Start()
	{
	}

    void Update()
    {
    }

    /// <summary>
    /// Clears the completion flags. If they stayed true, a later sequence's wait loops would pass
    /// at once without waiting for their requests.
    /// </summary>
    protected override void ResetAllFlags()
    {
        isFacebookAccountLinked = isNewlyCreatedAccount = isFlagLogin = isFlagRegistered = isFlagPreLoadPlayerData = isFlagPreLoadSavedGames  = false;
        isFlagSettings = false;
        base.ResetAllFlags();
    }

    // PlayFab sequences

    public void OnFacebookLoggedIn(string accessToken)
    {
        // Registered as the Facebook login callback by the parameterless RunLoginWithFacebook, and
        // forwards the access token into the Facebook login sequence.
        RunLoginWithFacebook(accessToken);
    }

    public void RunLoginWithPlayFab(string username, string password) {
        // Property names here must match the names the coroutine reads by reflection. If "un" is
        // renamed on one side, GetProperty returns null and the coroutine throws a
        // NullReferenceException.
        var param = new { un = username, pw = password };
        // The string must name the coroutine method exactly.
        RunSafeSequence("CoRunLoginWithPlayFab", param);
    }

    public void RunLoginWithFacebook(string accessToken) {
        var param = new{ at = accessToken };
        RunSafeSequence("CoRunLoginWithFacebook", param);
    }

	public void RunLoginWithFacebook()
	{
		// Removing the handler before adding it means repeated calls do not stack duplicate copies
		// of it on the callback.
		SocialCore.instance.facebook.OnLoggedInCallback -= OnFacebookLoggedIn;
		SocialCore.instance.facebook.OnLoggedInCallback += OnFacebookLoggedIn;
		SocialCore.instance.facebook.RunLogin();
	}

    public void RunLoginWithAndroidDeviceId(string deviceId) {
        // The argument is replaced, so the id sent is always SystemInfo.deviceUniqueIdentifier,
        // whatever the caller passed.
        deviceId = SystemInfo.deviceUniqueIdentifier;
        var param = new { di = deviceId};
        RunSafeSequence("CoRunLoginWithAndroidDeviceId", param);
    }

	public void RunRegister(string username, string password, string email) {
	    var param = new { un = username, pw = password, em = email };
		RunSafeSequence("CoRunRegister", param);
	}

    public void RunLoaderLobby() {
        RunSafeSequence("CoRunLoaderLobby", null);
    }

    public void RunReconnect() {

    }

    public void RunFetchSavedGames(FetchSavedGamesAction callback)
    {
        // The fetch is started right away, and the callback is invoked from
        // OnFetchSavedGamesSuccess.
        OnFetchSavedGameCallback = callback;
        FetchSavedGames();
    }

    public void StopFetchSavedGames()
    {
        isRunningSavedGamesPoll = false;
        OnFetchSavedGameCallback = null;

    }

    void OnSequenceComplete() {
    }

    IEnumerator CoRunReconnect(object param) {
        yield return null;
    }

    IEnumerator CoRunRegister(object param) {
        // Reads the values packed by RunRegister; the names "un", "pw" and "em" must match that
        // anonymous object.
        string username = param.GetType().GetProperty("un").GetValue(param, null).ToString();
        string password = param.GetType().GetProperty("pw").GetValue(param, null).ToString();
        string email = param.GetType().GetProperty("em").GetValue(param, null).ToString();

        Register(username, password, email);

        // Only OnRegisterSuccess ends this loop. On failure, OnRegisterFailed calls
        // StopSafeSequence instead.
        while (!isFlagRegistered)
        {
            yield return null;
        }

        // The registration sequence is ended first, and then the same credentials start a login
        // sequence, so a new account is signed in immediately.
        EndSafeSequence();
        RunLoginWithPlayFab(username, password);
    }

    IEnumerator CoRunLoginWithPlayFab(object param) {
        string username = param.GetType().GetProperty("un").GetValue(param, null).ToString();
        string password = param.GetType().GetProperty("pw").GetValue(param, null).ToString();

        LoginWithPlayFab(username, password);
        
        while (!isFlagLogin)
        {
            yield return null;
        }

        if (Application.loadedLevelName != "BackendConsoleScene")
        {
            // Loads the loading scene unless we're in the backend console scene
            Application.LoadLevel(Settings.instance.loadingScene);
        }

        // After login, the lobby loader runs as a separate sequence.
        EndSafeSequence();
        RunLoaderLobby();
    }

    IEnumerator CoRunLoginWithAndroidDeviceId(object param)
    {
        string deviceId = param.GetType().GetProperty("di").GetValue(param, null).ToString();

        LoginWithAndroidDeviceId(deviceId);

        while (!isFlagLogin)
        {
            yield return null;
        }

        // Unlike the password login, this path loads the loading scene without checking for the
        // backend console scene.
        Application.LoadLevel(Settings.instance.loadingScene);
        EndSafeSequence();
        RunLoaderLobby();
    }

    IEnumerator CoRunLoginWithFacebook(object param)
    {
        string accessToken = param.GetType().GetProperty("at").GetValue(param, null).ToString();

        // Unlike the other login paths, Facebook login does not run the lobby loader; it loads the
        // loading scene and raises OnLoginSequenceSucess.
        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
        // The timeout is armed before the request and stopped once the login flag is set.
        LoginWithFacebook(accessToken);

        while (!isFlagLogin)
        {
            yield return null;
        }

        RequestTimeout.Instance.Stop();
        Application.LoadLevel(Settings.instance.loadingScene);
        EndSafeSequence();

        if (OnLoginSequenceSucess != null)
        {
            OnLoginSequenceSucess();
        }
    }

    IEnumerator CoRunLoginWithAndroidDevice(object param) {
        yield return null;
    }

    /// <summary>
    /// Each step re-arms the timeout, shows a loader label, and waits for its own flag. The order
    /// matters: later steps read data loaded by earlier ones.
    /// </summary>
    IEnumerator CoRunLoaderLobby() {
        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
        LoaderLabelAdapter.Instance.OnUpdateText("Loading Game Settings");
        FetchGameSettings();
        


        while (!isFlagSettings)
        {
            yield return null;
        }

        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
        // Requests data for OnlineCore.instance.UserID; the success handler stores it as
        // userPlayerData.
        FetchPlayerData();

        while (!isFlagPreLoadPlayerData)
        {
            yield return null;
        }


        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
        LoaderLabelAdapter.Instance.OnUpdateText("Loading Player Data");
        // This step reads userPlayerData, so it must come after the player-data wait. If the
        // account is already linked, the Facebook link step is skipped.
        if (!OnlineCore.instance.userPlayerData.IsLinkedFacebook)
        {
            // Uses the token held by SocialCore's Facebook wrapper, not accessTokenCache.
            LinkFacebookAccount(SocialCore.instance.facebook.UserAccessToken);

            // A failed link stops the sequence from its failure handler, as the other steps do.
            while (!isFacebookAccountLinked)
            {
                yield return null;
            }
        }

        RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
        LoaderLabelAdapter.Instance.OnUpdateText("Creating Game Lobby");
        // No request or flag is involved here: the loop polls the multiplayer lobby state directly
        // until it reports that the lobby has been joined.
        while (!OnlineCore.instance.multiplayer.HasJoinedLobby)
        {
            yield return null;
        }

        RequestTimeout.Instance.Stop();
        EndSafeSequence();

        if (OnPreLobbySequenceSucess != null)
        {
            OnPreLobbySequenceSucess();
        }
    }

    #region PlayFab authentication methods
    public void LoginWithPlayFab(string username, string password)
    {
        OnlineCore.instance.backend.RunLoginWithPlayFab(username, password, OnLoginSuccess, OnLoginFailed);
    }

    public void LoginWithFacebook(string accessToken)
    {
        OnlineCore.instance.backend.RunLoginWithFacebook(accessToken, OnLoginWithFacebookSuccess, OnLoginFailed);
    }

    public void LoginWithAndroidDeviceId(string deviceId) {
        OnlineCore.instance.backend.RunLoginWithAndroidDeviceID(deviceId, OnLoginWithAndroidDeviceIdSuccess, OnLoginWithAndroidDeviceIdFailed);
    }

    public void Register(string username, string password, string email)
    {
        // The backend call takes the email first, unlike this method's own parameter order.
        OnlineCore.instance.backend.RunRegister(email, username, password, OnRegisterSuccess, OnRegisterFailed);
    }

    public void LinkFacebookAccount(string accessToken)
    {
        OnlineCore.instance.backend.RunLinkFacebookAccount(accessToken, OnLinkFacebookAccountSuccess, OnLinkFacebookAccountFailed);
    }

    public void UnlinkFacebookAccount()
    {
        OnlineCore.instance.backend.RunUnlinkFacebookAccount(OnUnlinkFacebookAccountSuccess, OnUnlinkFacebookAccountFailed);
    }

    void OnLinkFacebookAccountSuccess(LinkFacebookAccountResult result)
    {
        isFacebookAccountLinked = true;
    }

    /// <summary>
    /// Besides ending the sequence, this raises the pre-lobby failure delegate, because linking
    /// only happens inside the lobby loader.
    /// </summary>
    void OnLinkFacebookAccountFailed(PlayFabError error)
    {
        OnRunCloudScriptFailed(error);
        if (OnPreLobbySequenceFailed != null)
        {
            OnPreLobbySequenceFailed();
        }
        StopSafeSequence();
    }

    void OnUnlinkFacebookAccountSuccess(UnlinkFacebookAccountResult result)
    {

    }

    void OnUnlinkFacebookAccountFailed(PlayFabError error)
    {
        OnRunCloudScriptFailed(error);
    }

    void OnLoginWithAndroidDeviceIdSuccess(LoginResult result) {
        // The PlayFab id is stored before AuthenticatePhoton is called, and the login flag is set
        // last.
        OnlineCore.instance.backend.playfabId = result.PlayFabId;
        OnlineCore.instance.backend.AuthenticatePhoton();
        isFlagLogin = true;
        isAuthenticated = true;
    }

    void OnLoginWithAndroidDeviceIdFailed(PlayFabError error) {
        OnLoginFailed(error);
    }

    public void FetchPlayerData(string _playerId)
    {
        var param = new { playerId = _playerId };
        OnlineCore.instance.backend.RunCloudScript("fetchPlayerData", OnFetchPlayerDataSuccess, OnFetchPlayerDataFailed, param);
    }

    public void FetchPlayerData()
    {
        var param = new { playerId = OnlineCore.instance.UserID };
        OnlineCore.instance.backend.RunCloudScript("fetchPlayerData", OnFetchPlayerDataSuccess, OnFetchPlayerDataFailed, param);
    }

    public void FetchSavedGames() {
        OnlineCore.instance.backend.RunCloudScript("fetchSavedGames", OnFetchSavedGamesSuccess, OnFetchSavedGamesFailed, null);
    }

    void OnLoginSuccess(LoginResult result)
    {
        // Save our results PlayFabId for future use;
        OnlineCore.instance.backend.playfabId = result.PlayFabId;
        OnlineCore.instance.backend.AuthenticatePhoton();
        isFlagLogin = true;
        isAuthenticated = true;
    }

    void OnLoginWithFacebookSuccess(LoginResult result)
    {
        Debug.Log(JsonWriter.Serialize(FacebookHolder.profile));
        // Copies the "name" entry of the Facebook profile into the Photon player name before
        // Photon authentication starts.
        OnlineCore.instance.multiplayer.photonClient.PlayerName = FacebookHolder.profile["name"];

        // Save our results PlayFabId for future use;
        OnlineCore.instance.backend.playfabId = result.PlayFabId;
        OnlineCore.instance.backend.AuthenticatePhoton();
        // NewlyCreated marks an account created by this login; the flag is only ever set, never
        // cleared, here.
        if (result.NewlyCreated)
        {
            isNewlyCreatedAccount = true;
        }
        isFlagLogin = isAuthenticated = true;
    }

    /// <summary>
    /// Shared by the password login and device-id login failures as well as the Facebook one, so
    /// every login path reports through OnLoginSequenceFailed.
    /// </summary>
    void OnLoginFailed(PlayFabError error)
    {
        OnRunCloudScriptFailed(error);

        if (OnLoginSequenceFailed != null)
        {
            OnLoginSequenceFailed();
        }
        
        StopSafeSequence();
    }

    void OnRegisterSuccess(RegisterPlayFabUserResult result)
    {
        Debug.Log("OnRegisterSuccess");

        isFlagRegistered = true;
    }

    void OnRegisterFailed(PlayFabError error)
    {
        Debug.Log("OnRegisterFailed");

        OnRunCloudScriptFailed(error);

        if (OnStatusUpdate != null)
        {
            OnStatusUpdate(error.ErrorMessage);
        }
        
        StopSafeSequence();
    }

    void OnFetchPlayerDataSuccess(RunCloudScriptResult result)
    {
        Debug.Log("OnFetchPlayerDataSuccess: " + result.ActionLog);

        // Call the generic callback from the OnlineCore::Backend
        OnRunCloudScriptSuccess(result);

        // The data is stored before the flag is set, so the lobby loader sees it once its wait
        // ends.
        OnlineCore.instance.userPlayerData = JsonReader.Deserialize<PlayerData>(result.ResultsEncoded);
        isFlagPreLoadPlayerData = true;

        // For example, if titleDisplayName is "" and fullName is "Player One", a display-name
        // update is sent with "Player One". If both are empty, nothing is sent. A null
        // titleDisplayName is not equal to string.Empty, so it does not trigger the update.
        if (OnlineCore.instance.userPlayerData.titleDisplayName == string.Empty && OnlineCore.instance.userPlayerData.fullName != string.Empty)
        {
            OnlineCore.instance.backend.RunUpdateTitleDisplayName(OnlineCore.instance.userPlayerData.fullName, OnUpdateTitleDisplayNameSuccess, OnUpdateTitleDisplayNameFailed);
        }

        if (OnFetchPlayerDataCallback != null)
        {
            OnFetchPlayerDataCallback();
        }
    }

    void OnUpdateTitleDisplayNameSuccess(UpdateUserTitleDisplayNameResult result)
    {
        Debug.Log("OnUpdateTitleDisplayNameSuccess");
    }

    void OnUpdateTitleDisplayNameFailed(PlayFabError error)
    {
        Debug.Log("OnUpdateTitleDisplayNameFailed");
        OnRunCloudScriptFailed(error);
    }

    void OnFetchPlayerDataFailed(PlayFabError error)
    {
        Debug.Log("OnFetchPlayerDataFailed");

        OnRunCloudScriptFailed(error);
        if (OnPreLobbySequenceFailed != null)
        {
            OnPreLobbySequenceFailed();
        }
        Debug.Log(error.ErrorMessage);

        StopSafeSequence();
    }

    void OnFetchSavedGamesSuccess(RunCloudScriptResult result)
    {
        // Call the generic callback from the OnlineCore::Backend
        OnRunCloudScriptSuccess(result);
        // The fetched container is stored on OnlineCore for later use and passed to the view and to
        // the callback given to RunFetchSavedGames.
        BattleDataContainer bc = JsonReader.Deserialize<BattleDataContainer>(result.ResultsEncoded);
       
        // Stored on OnlineCore for later use. Then the static event fires, the view loads the
        // container, the fetch callback runs, and finally the flag is set.
        OnlineCore.instance.preLoadedBattleDataContainer = bc;

        if (OnUpdatedSavedGames != null)
        {
            OnUpdatedSavedGames();
        }
        
        view.Load(bc);

        if (OnFetchSavedGameCallback != null)
        {
            OnFetchSavedGameCallback(bc);
        }

        isFlagPreLoadSavedGames = true;
    }

    /// <summary>
    /// Saved-games fetches run outside a safe sequence, so failure is only reported through the
    /// static event and nothing is stopped.
    /// </summary>
    void OnFetchSavedGamesFailed(PlayFabError error)
    {
        Debug.Log("OnFetchSavedGamesFailed");

        OnRunCloudScriptFailed(error);
        if (OnSavedGamesFailed != null)
        {
            OnSavedGamesFailed();
        }
    }
    #endregion

    /// <summary>
    /// Unity calls this after a scene load, including the loads started by the login coroutines.
    /// </summary>
    private void OnLevelWasLoaded(int level)
    {
        // set flag
        isLevelLoaded = true;
    }

    void OnFailedOnLogin()
    {
    }

    public void FetchGameSettings()
    {
        OnlineCore.instance.backend.RunCloudScript("fetchGameSettings", OnFetchGameSettingsSucess, OnFetchGameSettingsFailed, null);
    }

    void OnFetchGameSettingsSucess(RunCloudScriptResult result)
    {
        // The settings arrive as a flat map of string keys to string values.
        Dictionary<string, string> settings = JsonReader.Deserialize<Dictionary<string, string>>(result.ResultsEncoded);
            
        // Settings are loaded before the flag is set, so the lobby loader's next steps run with
        // them in place.
        Settings.instance.Load(settings);
        isFlagSettings = true;
    }

    /// <summary>
    /// Like the other lobby-loader failures, this raises OnPreLobbySequenceFailed and stops the
    /// sequence, so the loader never reaches the player-data step.
    /// </summary>
    void OnFetchGameSettingsFailed(PlayFabError error)
    {
        OnRunCloudScriptFailed(error);
        if (OnPreLobbySequenceFailed != null)
        {
            OnPreLobbySequenceFailed();
        }
        StopSafeSequence();
    }
	
}
