using System;
using System.Linq;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Serialization.JsonFx;

/// <summary>
/// The OnlineCore backend: wraps PlayFabClientAPI and raises its static events.
/// </summary>
public class PlayFabBackend : MonoBehaviour
{
    public delegate void RunCloudScriptAction(string actionId, string resultsEncoded);
    public delegate void ErrorAction(PlayFabErrorCode code, string message);

    public static event RunCloudScriptAction OnRunCloudScript;
    public static event ErrorAction OnError;
    public static event Action OnRegister;
    public static event Action OnLogin;
    public static event Action OnUpdateUserStatistics;
    public static event Action<UserStatisticsData> OnGetUserStatistics;

    public string playfabId;

    /// <summary>
    /// Wraps a failure handler so every error is logged and raised on OnError before the caller's
    /// handler runs; that handler may be null.
    /// </summary>
    Action<PlayFabError> Fail(Action<PlayFabError> fail)
    {
        return error =>
        {
            Debug.Log("PlayFab error: " + error);
            if (OnError != null)
                OnError(error.Error, error.ErrorMessage);
            if (fail != null)
                fail(error);
        };
    }

    public void RunCloudScript(string action, Action<RunCloudScriptResult> ok, Action<PlayFabError> fail, object args = null)
    {
        // All arguments travel as one JSON string in ParamsEncoded.
        RunCloudScriptRequest request = new RunCloudScriptRequest { ActionId = action, ParamsEncoded = JsonWriter.Serialize(args) };
        PlayFabClientAPI.RunCloudScript(request, ok, Fail(fail));
    }

    public void RunCloudScript(string action, RunCloudScriptAction callback, object args, string paramsEncoded = null)
    {
        // Removing before adding keeps one subscription per callback across repeated calls.
        OnRunCloudScript -= callback;
        OnRunCloudScript += callback;
        // Every subscriber hears every result, including other actions' results; actionId tells
        // them apart. Failures reach only OnError, since no fail handler is passed.
        RunCloudScript(action, result =>
        {
            if (OnRunCloudScript != null)
                OnRunCloudScript(result.ActionId, result.ResultsEncoded);
        }, null, args);
    }

    public void RunLoginWithPlayFab(string username, string password, Action<LoginResult> ok, Action<PlayFabError> fail)
    {
        PlayFabClientAPI.LoginWithPlayFab(new LoginWithPlayFabRequest { Username = username, Password = password }, ok, Fail(fail));
    }

    public void RunLoginWithFacebook(string accessToken, Action<LoginResult> ok, Action<PlayFabError> fail)
    {
        // With CreateAccount set, an unknown Facebook user gets a new account instead of an error.
        PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest { AccessToken = accessToken, CreateAccount = true }, ok, Fail(fail));
    }

    public void RunLoginWithAndroidDeviceID(string deviceId, Action<LoginResult> ok, Action<PlayFabError> fail)
    {
        // With CreateAccount set, an unknown device id gets a new account instead of an error.
        PlayFabClientAPI.LoginWithAndroidDeviceID(new LoginWithAndroidDeviceIDRequest { AndroidDeviceId = deviceId, CreateAccount = true }, ok, Fail(fail));
    }

    public void RunRegister(string email, string username, string password, Action<RegisterPlayFabUserResult> ok, Action<PlayFabError> fail)
    {
        RegisterPlayFabUserRequest request = new RegisterPlayFabUserRequest { Email = email, Username = username, Password = password };
        PlayFabClientAPI.RegisterPlayFabUser(request, result =>
        {
            // OnRegister is raised before the caller's ok handler, which may be null.
            if (OnRegister != null)
                OnRegister();
            if (ok != null)
                ok(result);
        }, Fail(fail));
    }

    public void RunLinkFacebookAccount(string accessToken, Action<LinkFacebookAccountResult> ok, Action<PlayFabError> fail)
    {
        // ForceLink takes over the Facebook account even when another player has it linked.
        PlayFabClientAPI.LinkFacebookAccount(new LinkFacebookAccountRequest { AccessToken = accessToken, ForceLink = true }, ok, Fail(fail));
    }

    public void RunUnlinkFacebookAccount(Action<UnlinkFacebookAccountResult> ok, Action<PlayFabError> fail)
    {
        PlayFabClientAPI.UnlinkFacebookAccount(new UnlinkFacebookAccountRequest(), ok, Fail(fail));
    }

    public void RunUpdateTitleDisplayName(string displayName, Action<UpdateUserTitleDisplayNameResult> ok, Action<PlayFabError> fail)
    {
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = displayName }, ok, Fail(fail));
    }

    public void RunGetFriendsList(Action<GetFriendsListResult> ok, Action<PlayFabError> fail)
    {
        // The list includes Facebook friends as well as PlayFab friends.
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest { IncludeFacebookFriends = true }, ok, Fail(fail));
    }

    public void RunGetLeaderboard(string statisticName, int max, Action<GetLeaderboardResult> ok, Action<PlayFabError> fail)
    {
        PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statisticName, MaxResultsCount = max }, ok, Fail(fail));
    }

    public void RunGetFriendLeaderboard(string statisticName, int max, Action<GetLeaderboardResult> ok, Action<PlayFabError> fail)
    {
        // Facebook friends are included in the friend leaderboard.
        GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest { StatisticName = statisticName, MaxResultsCount = max, IncludeFacebookFriends = true };
        PlayFabClientAPI.GetFriendLeaderboard(request, ok, Fail(fail));
    }

    public void RunAndroidDevicePushNotificationRegistration(string registrationId, Action<AndroidDevicePushNotificationRegistrationResult> ok, Action<PlayFabError> fail)
    {
        PlayFabClientAPI.AndroidDevicePushNotificationRegistration(new AndroidDevicePushNotificationRegistrationRequest { DeviceToken = registrationId }, ok, Fail(fail));
    }

    /// <summary>
    /// Connects the Photon client as the signed-in player; the lobby loader waits for it to join the lobby.
    /// </summary>
    public void AuthenticatePhoton()
    {
        // Needs OnlineCore.instance with multiplayer set, and playfabId set first, because it
        // becomes the Photon user id.
        PhotonClient client = OnlineCore.instance.multiplayer.photonClient;
        client.UserId = playfabId;
        client.ConnectToRegionMaster("us");
    }

    /// <summary>
    /// Signs in by email; an unknown email is registered first (username from the address) and
    /// OnRegister tells the caller to log in again. Signed in, it runs the lobby loader (settings,
    /// player data, lobby) as the console's login sequence does in AuthenticationCore.
    /// </summary>
    public void LoginWithEmail(string email, string password)
    {
        PlayFabClientAPI.LoginWithEmailAddress(new LoginWithEmailAddressRequest { Email = email, Password = password }, result =>
        {
            // playfabId is stored before AuthenticatePhoton, which reads it as the Photon user id.
            playfabId = result.PlayFabId;
            AuthenticatePhoton();
            if (OnLogin != null)
                OnLogin();
            GetUserStatistics();
            OnlineCore.instance.authenticationCore.RunLoaderLobby();
        }, Fail(error =>
        {
            if (error.Error == PlayFabErrorCode.AccountNotFound)
                RunRegister(email, new string(email.Split('@')[0].Where(char.IsLetterOrDigit).ToArray()), password, null, null);
        }));
    }

    public void GetUserStatistics()
    {
        // A failure is only logged and raised on OnError.
        PlayFabClientAPI.GetUserStatistics(new GetUserStatisticsRequest(), result =>
        {
            UserStatisticsData data = new UserStatisticsData();
            data.Create(result.UserStatistics);
            if (OnGetUserStatistics != null)
                OnGetUserStatistics(data);
        }, Fail(null));
    }

    public void UpdateUserStatistics(UserStatisticsData data)
    {
        // OnUpdateUserStatistics fires only on success.
        PlayFabClientAPI.UpdateUserStatistics(new UpdateUserStatisticsRequest { UserStatistics = data.Get() }, result =>
        {
            if (OnUpdateUserStatistics != null)
                OnUpdateUserStatistics();
        }, Fail(null));
    }
}
