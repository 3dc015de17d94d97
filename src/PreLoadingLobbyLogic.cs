/*
 * Drives the loading screen through a fixed chain of startup steps before the main menu: game
 * settings, player data, lobby game preparation, Facebook account linking, GCM device
 * registration, then PlayFab push registration. Load picks the first unfinished step, moves the
 * progress bar and starts that step's asynchronous request. The step's success callback records
 * completion and calls Load again, so the steps run strictly one after another. Each step
 * subscribes its own handler to the shared RequestTimeout event and arms the timer; success
 * unsubscribes it and stops the timer, failures resend the same request without limit, and a
 * timeout shows an error popup whose button leaves the scene.
 */
using System.Collections;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Serialization.JsonFx;
using Elnovex;
using System.Collections.Generic;

public class PreLoadingLobbyLogic : MonoBehaviour
{
	/// <summary>
	/// Marks the PlayFab push registration step as done; its success handler and its failure
	/// handler both set it, and only Load reads it.
	/// </summary>
	private bool playfabGCMChecked = false;
	/// <summary>
	/// Set only when the prepareGames cloud script succeeds; without it Load would run PrepareGames
	/// again on every call.
	/// </summary>
	private bool gamesPrepared = false;
	
	[SerializeField]
	private LoadingLogic loading;

	/// <summary>
	/// Sender id passed to every GCM registerAsync call; as a public MonoBehaviour field it is
	/// serialized, so a value set in the scene overrides this default.
	/// </summary>
	public string senderId = "YOUR_GCM_SENDER_ID";

	/// <summary>
	/// Starts the step chain once when the scene begins; the success callbacks drive every later
	/// step.
	/// </summary>
	void Start()
	{
		Load();
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void OnDestroy()
	{
	}

	/// <summary>
	/// Each call runs only the first unmet step and then returns, so the chain advances only when a
	/// callback calls Load again. From a cold start, uninitialised settings move the bar from 0 to
	/// 0.35 and fetch settings. When that succeeds, Load sees an empty playerId and moves the bar
	/// from 0.35 to 0.55. This repeats until every check passes, the bar is set to 1 and the main
	/// menu loads.
	/// </summary>
	public void Load()
	{
		// An answer that arrives after this scene was left (a match set up meanwhile) ends the chain.
		if (this == null)
			return;
		// Settings come first because every exit path reads a scene name from Settings.instance.
		if (!Settings.instance.IsInited)
		{
			loading.ChangeValue(0, 0.35f);
			StartCoroutine(CoSettingsLoad());
		}
		else if (OnlineCore.instance.userPlayerData.playerId == string.Empty)
		{
			loading.ChangeValue(0.35f, 0.55f);
			StartCoroutine(CoPlayerDataLoad());
		}
		else if (!gamesPrepared)
		{
			loading.ChangeValue(0.5f, 0.75f);
			PrepareGames();
		}
		else if (!OnlineCore.instance.userPlayerData.IsLinkedFacebook)
		{
			loading.ChangeValue(0.75f, 0.85f);
			StartCoroutine(CoLinkAccount());
		}
		else if (!PlayFabGoogleCloudMessaging.isRegistered())
		{
			loading.ChangeValue(0.85f, 0.9f);
			RunAndroidDeviceGCMRegistration();
		}
		else if (PlayFabGoogleCloudMessaging.isRegistered() && !playfabGCMChecked)
		{
			loading.ChangeValue(0.9f, 0.95f);
			RegisterPlayfabPush();
		}
		else
		{
			loading.ChangeValue(1, 1);
			Application.LoadLevel(Settings.instance.mainMenuScene);
		}
	}

	public void PrepareGames()
	{
		Debug.Log("RunAndroidDeviceGCMRegistration" + PlayFabGoogleCloudMessaging.isRegistered());
		LoaderLabelAdapter.Instance.OnUpdateText("Preparing Lobby");
		// Removing the handler before adding it keeps a single subscription even if this step runs
		// more than once.
		RequestTimeout.OnRequestTimedOut -= OnPrepareGamesTimedOut;
		RequestTimeout.OnRequestTimedOut += OnPrepareGamesTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);

		// No parameters are sent, and the success handler ignores the result payload.
		OnlineCore.instance.backend.RunCloudScript
		(
			"prepareGames", OnPrepareGamesSuccess, OnPrepareGamesFailed, null
		);
	}

	/// <summary>
	/// Unsubscribing and stopping the timer first means a later timeout cannot show an error for
	/// this finished step. The flag must be set before Load, or Load would choose PrepareGames
	/// again.
	/// </summary>
	void OnPrepareGamesSuccess(RunCloudScriptResult result)
	{
		ElnovexSingleton<GoodPopupManager>.instance.HidePopup();
		
		RequestTimeout.OnRequestTimedOut -= OnPrepareGamesTimedOut;
		RequestTimeout.Instance.Stop();

		gamesPrepared = true; 
		
		Load();
	}

	/// <summary>
	/// Retries at once and without limit; the timer armed in PrepareGames is not restarted, so it
	/// keeps counting across retries.
	/// </summary>
	void OnPrepareGamesFailed(PlayFabError error)
	{
		Debug.Log(error.ErrorMessage);
		OnlineCore.instance.backend.RunCloudScript
		(
			"prepareGames", OnPrepareGamesSuccess, OnPrepareGamesFailed, null
		);
	}
	
	/// <summary>
	/// Unsubscribes so the popup appears only once; its Ok button goes to OnLoadingTimedOut and the
	/// authentication scene.
	/// </summary>
	void OnPrepareGamesTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnPrepareGamesTimedOut;

		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Connection Timed Out.", "Ok", OnLoadingTimedOut);
	}

	public void RunAndroidDeviceGCMRegistration()
	{
		Debug.Log("RunAndroidDeviceGCMRegistration" + PlayFabGoogleCloudMessaging.isRegistered());
		LoaderLabelAdapter.Instance.OnUpdateText("Registering Device");

		RequestTimeout.OnRequestTimedOut -= OnGCMTimedOut;
		RequestTimeout.OnRequestTimedOut += OnGCMTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);

		PlayFabGoogleCloudMessaging.registerAsync(senderId, OnGCMRegisterComplete);
	}

	/// <summary>
	/// Decides by isRegistered, not by the error argument. If the device is still unregistered it
	/// asks again on the running timer; otherwise it finishes the step and lets Load move on to the
	/// PlayFab push step.
	/// </summary>
	void OnGCMRegisterComplete(string id, string error)
	{
		Debug.Log("OnGCMRegisterComplete:" + error);

		if (!PlayFabGoogleCloudMessaging.isRegistered())
		{
			PlayFabGoogleCloudMessaging.registerAsync(senderId, OnGCMRegisterComplete);
		}
		else
		{
			ElnovexSingleton<GoodPopupManager>.instance.HidePopup();

			RequestTimeout.OnRequestTimedOut -= OnGCMTimedOut;
			 RequestTimeout.Instance.Stop();
			   
 			Load();
		}
	}

	/// <summary>
	/// Unlike the data steps, a GCM timeout leads to the main menu instead of back to login, so the
	/// rest of push setup is skipped.
	/// </summary>
	void OnGCMTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnGCMTimedOut;

		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("There was a problem registering push notification.", "Ok", OnGCMError);
	}

	/// <summary>
	/// The button index is ignored; any press loads the main menu.
	/// </summary>
	void OnGCMError(int idx)
	{
		Application.LoadLevel(Settings.instance.mainMenuScene);
	}

	/// <summary>
	/// The timer is armed here rather than in RunAndroidDevicePushNotificationRegistration, so
	/// retries from the failure handler don't restart it.
	/// </summary>
	public void RegisterPlayfabPush()
	{
		RequestTimeout.OnRequestTimedOut -= OnPushTimedOut;
		RequestTimeout.OnRequestTimedOut += OnPushTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);

		LoaderLabelAdapter.Instance.OnUpdateText("Configuring for Push Notification");
		RunAndroidDevicePushNotificationRegistration();
	}

	public void RunAndroidDevicePushNotificationRegistration()
	{
		Debug.Log("RunAndroidDevicePushNotificationRegistration");
		// This needs an earlier GCM registration, which Load's branch order ensures before it
		// picks this step.
		string registrationId = PlayFabGoogleCloudMessaging.getRegistrationId();
		
		OnlineCore.instance.backend.RunAndroidDevicePushNotificationRegistration
		(
			registrationId, OnAndroidDevicePushNotificationRegistrationSuccess, OnAndroidDevicePushNotificationRegistrationFailed
		);
	}

	void OnAndroidDevicePushNotificationRegistrationSuccess(AndroidDevicePushNotificationRegistrationResult result)
	{
		Debug.Log("OnAndroidDevicePushNotificationRegistrationSuccess");
		ElnovexSingleton<GoodPopupManager>.instance.HidePopup();
		
		RequestTimeout.OnRequestTimedOut -= OnPushTimedOut;
		RequestTimeout.Instance.Stop();

		playfabGCMChecked = true;
		Load();
	}

	/// <summary>
	/// Sends the request again and then marks the step as checked; the flag only takes effect at
	/// the next Load call, which this handler does not make.
	/// </summary>
	void OnAndroidDevicePushNotificationRegistrationFailed(PlayFabError error)
	{
		Debug.Log("OnAndroidDevicePushNotificationRegistrationFailed: " + error.ErrorMessage);
		RunAndroidDevicePushNotificationRegistration();
		playfabGCMChecked = true;
	}

	void OnPushTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnPushTimedOut;
		
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("There was a problem registering push notification.", "Ok", OnPushErrorCallback);
	}

	void OnPushErrorCallback(int idx)
	{
		Application.LoadLevel(Settings.instance.mainMenuScene);
	}

	/// <summary>
	/// The first yield delays the request by one frame, so Load returns before anything is sent;
	/// the last yield only ends the coroutine.
	/// </summary>
	IEnumerator CoSettingsLoad()
	{
		yield return null;

		RequestTimeout.OnRequestTimedOut -= OnSettingsLoadTimedOut;
		RequestTimeout.OnRequestTimedOut += OnSettingsLoadTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
		
		LoaderLabelAdapter.Instance.OnUpdateText("Loading Settings");
		OnlineCore.instance.backend.RunCloudScript
		(
			"fetchGameSettings", OnSettingsLoadSuccess, OnSettingsLoadFailed, null
		);
		
		yield return null;
	}

	void OnSettingsLoadSuccess(RunCloudScriptResult result)
	{
		Debug.Log("OnSettingsLoadSuccess");
		ElnovexSingleton<GoodPopupManager>.instance.HidePopup();

		RequestTimeout.OnRequestTimedOut -= OnSettingsLoadTimedOut;
		RequestTimeout.Instance.Stop();

		// The cloud script result is read as a flat JSON object of string keys and string values.
		Dictionary<string, string> dict = JsonReader.Deserialize<Dictionary<string, string>>(result.ResultsEncoded);
		Settings.instance.Load(dict);
		// If Settings.instance.IsInited is still false after Settings.Load, Load will choose this
		// step again.
		Load();
	}

	void OnSettingsLoadFailed(PlayFabError error)
	{
		Debug.Log(error.ErrorMessage);
		OnlineCore.instance.backend.RunCloudScript
		(
			"fetchGameSettings", OnSettingsLoadSuccess, OnSettingsLoadFailed, null
		);
	}
	
	void OnSettingsLoadTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnSettingsLoadTimedOut;
		
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Connection Timed Out.", "Ok", OnLoadingTimedOut);
	}

	IEnumerator CoPlayerDataLoad()
	{
		Debug.Log("CoPlayerDataLoad");
		yield return null;
		
		RequestTimeout.OnRequestTimedOut -= OnPlayerDataTimedOut;
		RequestTimeout.OnRequestTimedOut += OnPlayerDataTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
		
		LoaderLabelAdapter.Instance.OnUpdateText("Loading Player Data");
		
		// Any non-empty stored value counts as subscribed: a missing key gives the empty default
		// and 0, and any other text gives 1.
		int sub = PlayerPrefs.GetString("IsSubscribed", string.Empty) != string.Empty ? 1 : 0;
		// Sent as the cloud script parameters: the user id and the 0-or-1 subscription flag.
		object paramObj = new { PlayFabId = OnlineCore.instance.UserID, Subscription = sub};
		
		OnlineCore.instance.backend.RunCloudScript
		(
			"fetchPlayerData", OnPlayerDataSuccess, OnPlayerDataFailed, paramObj
		);
		
		yield return null;
	}

	void OnPlayerDataSuccess(RunCloudScriptResult result)
	{
		Debug.Log("OnPlayerDataSuccess: " + result.ActionLog);

		ElnovexSingleton<GoodPopupManager>.instance.HidePopup();

		RequestTimeout.OnRequestTimedOut -= OnPlayerDataTimedOut;
		RequestTimeout.Instance.Stop();

		// Replaces the whole cached player record with the decoded result.
		OnlineCore.instance.userPlayerData = JsonReader.Deserialize<PlayerData>(result.ResultsEncoded);

		// With an empty title display name and a non-empty full name, the full name is sent as the
		// display name. Load runs straight after, without waiting for that answer.
		if (OnlineCore.instance.userPlayerData.titleDisplayName == string.Empty &&
		    OnlineCore.instance.userPlayerData.fullName != string.Empty)
			OnlineCore.instance.backend.RunUpdateTitleDisplayName
		(
			OnlineCore.instance.userPlayerData.fullName, OnUpdateTitleDisplayNameSuccess, OnUpdateTitleDisplayNameFailed
		);

		Load();
	}

	void OnPlayerDataFailed(PlayFabError error)
	{
		Debug.Log(error.ErrorMessage);
		// The retry sends only PlayFabId, without the Subscription value that the first request
		// carried.
		object paramObj = new { PlayFabId = OnlineCore.instance.UserID};
		OnlineCore.instance.backend.RunCloudScript
		(
			"fetchPlayerData", OnPlayerDataSuccess, OnPlayerDataFailed, paramObj
		);
	}
	
	void OnPlayerDataTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnPlayerDataTimedOut;
		
		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("Connection Timed Out.", "Ok", OnLoadingTimedOut);
	}

	/// <summary>
	/// Both display-name callbacks are empty, so the result of that update has no effect here.
	/// </summary>
	void OnUpdateTitleDisplayNameSuccess(UpdateUserTitleDisplayNameResult result)
	{
	}

	void OnUpdateTitleDisplayNameFailed(PlayFabError error)
	{
	}

	/// <summary>
	/// Unlike the other steps, this one sets no loader text, so the label keeps the previous step's
	/// text.
	/// </summary>
	IEnumerator CoLinkAccount()
	{
		yield return null;
		
		RequestTimeout.OnRequestTimedOut -= OnLinkAccountTimedOut;
		RequestTimeout.OnRequestTimedOut += OnLinkAccountTimedOut;
		RequestTimeout.Instance.SetTime(RequestTimeout.DEFAULT_TIME);
		
		OnlineCore.instance.backend.RunLinkFacebookAccount
		(
			SocialCore.instance.facebook.UserAccessToken,
			OnLinkAccountSuccess,
			OnLinkAccountFailed
		);
		
		yield return null;
	}

	void OnLinkAccountSuccess(LinkFacebookAccountResult result)
	{
		ElnovexSingleton<GoodPopupManager>.instance.HidePopup();
		
		RequestTimeout.OnRequestTimedOut -= OnLinkAccountTimedOut;
		RequestTimeout.Instance.Stop();
		
		// facebookId is filled from the Facebook profile before Load checks IsLinkedFacebook
		// again.
		OnlineCore.instance.userPlayerData.facebookId = FacebookHolder.profile["id"];
		Load();
	}
	
	void OnLinkAccountFailed(PlayFabError error)
	{
		Debug.Log(error.ErrorMessage);
		// Retries with the same Facebook access token, on the timer already running.
		OnlineCore.instance.backend.RunLinkFacebookAccount
		(
			SocialCore.instance.facebook.UserAccessToken,
			OnLinkAccountSuccess,
			OnLinkAccountFailed
		);
	}
	
	/// <summary>
	/// Shows a connection message instead of the timeout one, but its button leads to the same
	/// authentication scene.
	/// </summary>
	void OnLinkAccountTimedOut()
	{
		RequestTimeout.OnRequestTimedOut -= OnLinkAccountTimedOut;

		ElnovexSingleton<GoodPopupManager>.instance.ShowErrorPopup("No Internet Connection. Verify data connection and try again.", "Ok", OnLoadingTimedOut);
	}

	/// <summary>
	/// Shared Ok-button handler for the settings, player data, prepare-games and link timeouts. The
	/// index is ignored and the player is sent to the authentication scene.
	/// </summary>
	void OnLoadingTimedOut(int idx)
	{
		Debug.Log("OnLoadingTimedOut-ButtonCallback");
		Application.LoadLevel(Settings.instance.authenticationScene);
	}

	public void OnRequestTimedOut() 
	{	
		OnlineCore.instance.popupCore.ShowReturnToLoginPopup(); 
	}
	
	void OnPreLobbySequenceSucess()
	{
		Application.LoadLevel(Settings.instance.mainMenuScene);
	}
	
	void OnPreLobbySequenceFailed()
	{
		OnlineCore.instance.popupCore.ShowReturnToLoginPopup();
	}
	
	/// <summary>
	/// The error code and message are ignored; every error leads to the same popup.
	/// </summary>
	public void OnError(PlayFabErrorCode code, string message)
	{
		OnlineCore.instance.popupCore.ShowReturnToLoginPopup();
	}
	
	public void OnDisconnected()
	{
		OnlineCore.instance.popupCore.ShowReturnToLoginPopup();
	}
	
	void Update()
	{
	}
	
	void OnAndroidBack()
	{
	}
}
