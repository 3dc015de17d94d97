// Stand-in for PlayFab's client SDK: errors, error codes and the client request/result models.
using System;
using System.Collections.Generic;

namespace PlayFab
{
    /// <summary>
    /// The members are numbered from zero in order, so their integer values differ from the PlayFab
    /// SDK enum, where InvalidParams is 1000 and AccountNotFound 1001. Compare these codes by name,
    /// not by number.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Success,
        InvalidParams,
        AccountNotFound,
        InvalidUsernameOrPassword,
        UsernameNotAvailable,
        EmailAddressNotAvailable,
        InvalidFacebookToken,
        LinkedAccountAlreadyClaimed,
        AccountAlreadyLinked,
        NotAuthenticated,
        CloudScriptNotFound,
        JavascriptException
    }

    /// <summary>
    /// This stub has no HttpCode or HttpStatus, unlike the SDK's PlayFabError. The constructor
    /// leaves ErrorDetails null.
    /// </summary>
    public class PlayFabError
    {
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public PlayFabError(PlayFabErrorCode error, string message)
        {
            Error = error;
            ErrorMessage = message;
        }

        public override string ToString()
        {
            return Error + ": " + ErrorMessage;
        }
    }

    public class PlayFabException : Exception
    {
        public PlayFabError Error;

        public PlayFabException(PlayFabErrorCode code, string message) : base(message)
        {
            Error = new PlayFabError(code, message);
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithPlayFabRequest { public string Username, Password; }
    public class LoginWithEmailAddressRequest { public string Email, Password; }
    public class LoginWithAndroidDeviceIDRequest { public string AndroidDeviceId; public bool CreateAccount; }
    public class LoginWithFacebookRequest { public string AccessToken; public bool CreateAccount; }
    public class LoginResult { public string PlayFabId; public bool NewlyCreated; }

    public class RegisterPlayFabUserRequest { public string Username, Email, Password; }
    public class RegisterPlayFabUserResult { }

    public class LinkFacebookAccountRequest { public string AccessToken; public bool ForceLink; }
    public class LinkFacebookAccountResult { }
    public class UnlinkFacebookAccountRequest { }
    public class UnlinkFacebookAccountResult { }

    public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
    public class UpdateUserTitleDisplayNameResult { }

    public class GetFriendsListRequest { public bool IncludeFacebookFriends; }
    public class GetFriendsListResult { public List<FriendInfo> Friends; }
    public class FriendInfo { public string FriendPlayFabId, Username, TitleDisplayName; }

    public class GetLeaderboardRequest { public string StatisticName; public int StartPosition, MaxResultsCount; }
    public class GetFriendLeaderboardRequest { public string StatisticName; public int StartPosition, MaxResultsCount; public bool IncludeFacebookFriends; }
    public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
    public class PlayerLeaderboardEntry { public string PlayFabId, DisplayName; public int StatValue, Position; }

    public class AndroidDevicePushNotificationRegistrationRequest { public string DeviceToken; }
    public class AndroidDevicePushNotificationRegistrationResult { }

    public class RunCloudScriptRequest { public string ActionId, ParamsEncoded; }
    public class RunCloudScriptResult { public string ActionId, ResultsEncoded, ActionLog; }

    public class GetUserStatisticsRequest { }
    public class GetUserStatisticsResult { public Dictionary<string, int> UserStatistics; }
    public class UpdateUserStatisticsRequest { public Dictionary<string, int> UserStatistics; }
    public class UpdateUserStatisticsResult { }
}
