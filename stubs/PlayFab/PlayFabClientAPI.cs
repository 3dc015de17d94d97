// Stand-in for PlayFab's client API: each call is answered by the in-process PlayFabServer on a later frame.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabClientAPI
    {
        // The signed-in player's PlayFab id (the session); null before login.
        public static string SessionPlayerId;

        /// <summary>
        /// Every call is answered by the in-process PlayFabServer through UnityHost.Post instead of
        /// an HTTP request to PlayFab, so the result or error arrives on a later frame.
        /// </summary>
        static void Call<T>(bool needsSession, Func<T> work, Action<T> ok, Action<PlayFabError> fail)
        {
            UnityHost.Post(() =>
            {
                T result;
                try
                {
                    if (needsSession && SessionPlayerId == null)
                        throw new PlayFabException(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
                    result = work();
                }
                catch (PlayFabException e)
                {
                    if (fail != null) fail(e.Error);
                    return;
                }
                if (ok != null) ok(result);
            });
        }

        static LoginResult Session(string id, bool created)
        {
            SessionPlayerId = id;
            // Only PlayFabId and NewlyCreated are filled in. PlayFab's own LoginResult also
            // carries a SessionTicket; here the session is only the static SessionPlayerId, and
            // every later call acts as that player.
            return new LoginResult { PlayFabId = id, NewlyCreated = created };
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> ok, Action<PlayFabError> fail)
        {
            Call(false, () => Session(PlayFabServer.Login(request.Username, request.Password), false), ok, fail);
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> ok, Action<PlayFabError> fail)
        {
            Call(false, () => Session(PlayFabServer.LoginWithEmail(request.Email, request.Password), false), ok, fail);
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> ok, Action<PlayFabError> fail)
        {
            Call(false, () =>
            {
                bool created;
                string id = PlayFabServer.LoginWithDevice(request.AndroidDeviceId, request.CreateAccount, out created);
                return Session(id, created);
            }, ok, fail);
        }

        public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> ok, Action<PlayFabError> fail)
        {
            Call(false, () =>
            {
                bool created;
                string id = PlayFabServer.LoginWithFacebook(request.AccessToken, request.CreateAccount, out created);
                return Session(id, created);
            }, ok, fail);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> ok, Action<PlayFabError> fail)
        {
            Call(false, () =>
            {
                string id = PlayFabServer.Register(request.Username, request.Email, request.Password);
                Session(id, true);
                return new RegisterPlayFabUserResult();
            }, ok, fail);
        }

        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => { PlayFabServer.LinkFacebook(SessionPlayerId, request.AccessToken, request.ForceLink); return new LinkFacebookAccountResult(); }, ok, fail);
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => { PlayFabServer.LinkFacebook(SessionPlayerId, null, false); return new UnlinkFacebookAccountResult(); }, ok, fail);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => { PlayFabServer.SetDisplayName(SessionPlayerId, request.DisplayName); return new UpdateUserTitleDisplayNameResult(); }, ok, fail);
        }

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => new GetFriendsListResult { Friends = PlayFabServer.Friends(SessionPlayerId) }, ok, fail);
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => new GetLeaderboardResult { Leaderboard = PlayFabServer.Leaderboard(null, request.StatisticName, request.StartPosition, request.MaxResultsCount) }, ok, fail);
        }

        public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => new GetLeaderboardResult { Leaderboard = PlayFabServer.Leaderboard(SessionPlayerId, request.StatisticName, request.StartPosition, request.MaxResultsCount) }, ok, fail);
        }

        public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => { PlayFabServer.RegisterPush(SessionPlayerId, request.DeviceToken); return new AndroidDevicePushNotificationRegistrationResult(); }, ok, fail);
        }

        public static void GetUserStatistics(GetUserStatisticsRequest request, Action<GetUserStatisticsResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => new GetUserStatisticsResult { UserStatistics = PlayFabServer.Statistics(SessionPlayerId) }, ok, fail);
        }

        public static void UpdateUserStatistics(UpdateUserStatisticsRequest request, Action<UpdateUserStatisticsResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () =>
            {
                foreach (KeyValuePair<string, int> stat in request.UserStatistics)
                    PlayFabServer.SetStatistic(SessionPlayerId, stat.Key, stat.Value);
                return new UpdateUserStatisticsResult();
            }, ok, fail);
        }

        public static void RunCloudScript(RunCloudScriptRequest request, Action<RunCloudScriptResult> ok, Action<PlayFabError> fail)
        {
            Call(true, () => new RunCloudScriptResult
            {
                ActionId = request.ActionId,
                ResultsEncoded = PlayFabServer.RunCloudScript(SessionPlayerId, request.ActionId, request.ParamsEncoded),
                ActionLog = ""
            }, ok, fail);
        }
    }
}
