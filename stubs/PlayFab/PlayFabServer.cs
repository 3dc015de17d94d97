// Stand-in for the PlayFab title's servers: the in-process backend state (accounts, statistics, friends, push) behind PlayFabClientAPI.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayFab.ClientModels;
using PlayFab.Serialization.JsonFx;
using UnityEngine;

namespace PlayFab
{
    public static partial class PlayFabServer
    {
        public class Account
        {
            public string id, username, email, password, facebook, push;
            public string displayName = "", fullName = "";
            public bool bot;
            public int coins = 100, tickets = 3, gamesFinished;
            public List<string> devices = new List<string>(), friends = new List<string>();
            public Dictionary<string, int> stats = new Dictionary<string, int>();
        }

        public static Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        public static Dictionary<string, string> titleData;
        // Every push the backend sent: { playerId, message }.
        public static List<string[]> sentPushes = new List<string[]>();
        static System.Random random = new System.Random(1);
        static long startTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        static PlayFabServer()
        {
            Reset();
        }

        public static void Reset()
        {
            accounts.Clear();
            battles.Clear();
            invites.Clear();
            sentPushes.Clear();
            random = new System.Random(1);
            startTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            // Title data comes from a JSON file next to the running program and is read again on
            // each Reset, not fetched from a PlayFab title.
            titleData = JsonReader.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayFab", "TitleData.json")));
            PlayFabClientAPI.SessionPlayerId = null;
            PlayFabGoogleCloudMessaging.Reset();
        }

        // Server time in milliseconds; it runs with game time.
        public static long Now
        {
            get { return startTime + (long)(Time.time * 1000); }
        }

        static PlayFabException Fail(PlayFabErrorCode code, string message)
        {
            return new PlayFabException(code, message);
        }

        public static Account Get(string playerId)
        {
            Account a;
            if (playerId == null || !accounts.TryGetValue(playerId, out a))
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            return a;
        }

        static Account Create()
        {
            Account a = new Account();
            // Each id is 16 hex digits: 8 from a Random seeded with 1 (Reset reseeds it) and 8
            // from the account count. The same sequence of creations therefore gives the same ids
            // after every Reset, which PlayFab's own ids do not.
            a.id = random.Next(0x10000000, int.MaxValue).ToString("X8") + accounts.Count.ToString("X8");
            a.stats["player_level"] = 0;
            accounts[a.id] = a;
            return a;
        }

        public static string Register(string username, string email, string password)
        {
            if (username == null || username.Length < 3 || username.Length > 20 || !username.All(char.IsLetterOrDigit))
                throw Fail(PlayFabErrorCode.InvalidParams, "Username must be 3 to 20 letters or digits.");
            if (password == null || password.Length < 6)
                throw Fail(PlayFabErrorCode.InvalidParams, "Password must be at least 6 characters.");
            if (email == null || !email.Contains("@"))
                throw Fail(PlayFabErrorCode.InvalidParams, "Email address is not valid.");
            if (accounts.Values.Any(x => string.Equals(x.username, username, StringComparison.OrdinalIgnoreCase)))
                throw Fail(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
            if (accounts.Values.Any(x => string.Equals(x.email, email, StringComparison.OrdinalIgnoreCase)))
                throw Fail(PlayFabErrorCode.EmailAddressNotAvailable, "Email address not available");
            Account a = Create();
            a.username = username;
            a.email = email;
            a.password = password;
            return a.id;
        }

        static string CheckPassword(Account a, string password)
        {
            if (a == null)
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
            if (a.password != password)
                throw Fail(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
            return a.id;
        }

        public static string Login(string username, string password)
        {
            return CheckPassword(accounts.Values.FirstOrDefault(x => username != null && string.Equals(x.username, username, StringComparison.OrdinalIgnoreCase)), password);
        }

        public static string LoginWithEmail(string email, string password)
        {
            return CheckPassword(accounts.Values.FirstOrDefault(x => email != null && string.Equals(x.email, email, StringComparison.OrdinalIgnoreCase)), password);
        }

        public static string LoginWithDevice(string deviceId, bool create, out bool created)
        {
            if (string.IsNullOrEmpty(deviceId))
                throw Fail(PlayFabErrorCode.InvalidParams, "AndroidDeviceId is required.");
            Account a = accounts.Values.FirstOrDefault(x => x.devices.Contains(deviceId));
            created = a == null;
            if (a == null)
            {
                if (!create)
                    throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                a = Create();
                a.devices.Add(deviceId);
            }
            return a.id;
        }

        // The Facebook profile ({ id, name }) behind an access token.
        static Dictionary<string, string> FacebookProfile(string accessToken)
        {
            Dictionary<string, string> me = Facebook.FB.Me(accessToken);
            if (me == null)
                throw Fail(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook access token.");
            return me;
        }

        public static string LoginWithFacebook(string accessToken, bool create, out bool created)
        {
            Dictionary<string, string> me = FacebookProfile(accessToken);
            Account a = accounts.Values.FirstOrDefault(x => x.facebook == me["id"]);
            created = a == null;
            if (a == null)
            {
                if (!create)
                    throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                a = Create();
                a.facebook = me["id"];
                a.fullName = me["name"];
            }
            return a.id;
        }

        // A null token unlinks; force takes the Facebook account over from another player.
        public static void LinkFacebook(string playerId, string accessToken, bool force)
        {
            Account a = Get(playerId);
            if (accessToken == null)
            {
                a.facebook = null;
                return;
            }
            Dictionary<string, string> me = FacebookProfile(accessToken);
            Account other = accounts.Values.FirstOrDefault(x => x != a && x.facebook == me["id"]);
            if (other != null && force)
                other.facebook = null;
            else if (other != null)
                throw Fail(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "Facebook account already linked to another player.");
            if (a.facebook != null && a.facebook != me["id"])
                throw Fail(PlayFabErrorCode.AccountAlreadyLinked, "This player is already linked to a Facebook account.");
            a.facebook = me["id"];
            a.fullName = me["name"];
        }

        public static void SetDisplayName(string playerId, string name)
        {
            if (string.IsNullOrEmpty(name) || name.Length > 25)
                throw Fail(PlayFabErrorCode.InvalidParams, "Display name must be 1 to 25 characters.");
            Get(playerId).displayName = name;
        }

        public static void AddFriend(string playerId, string friendId)
        {
            Account a = Get(playerId);
            Get(friendId);
            if (!a.friends.Contains(friendId))
                a.friends.Add(friendId);
        }

        public static List<FriendInfo> Friends(string playerId)
        {
            return Get(playerId).friends.Select(Get).Select(f => new FriendInfo
            {
                FriendPlayFabId = f.id,
                Username = f.username,
                TitleDisplayName = f.displayName
            }).ToList();
        }

        public static void SetStatistic(string playerId, string name, int value)
        {
            Get(playerId).stats[name] = value;
        }

        public static Dictionary<string, int> Statistics(string playerId)
        {
            return new Dictionary<string, int>(Get(playerId).stats);
        }

        // The board of every player holding the statistic, or of a player's friends and the player.
        public static List<PlayerLeaderboardEntry> Leaderboard(string friendsOf, string stat, int start, int max)
        {
            IEnumerable<Account> who = accounts.Values;
            if (friendsOf != null)
            {
                Account a = Get(friendsOf);
                who = a.friends.Select(Get).Concat(new[] { a });
            }
            return who.Where(x => !x.bot && x.stats.ContainsKey(stat))
                .OrderByDescending(x => x.stats[stat]).ThenBy(x => x.id)
                .Select((x, i) => new PlayerLeaderboardEntry { PlayFabId = x.id, DisplayName = x.displayName, StatValue = x.stats[stat], Position = i })
                .Skip(start).Take(max).ToList();
        }

        public static void RegisterPush(string playerId, string deviceToken)
        {
            if (string.IsNullOrEmpty(deviceToken))
                throw Fail(PlayFabErrorCode.InvalidParams, "DeviceToken is required.");
            Get(playerId).push = deviceToken;
        }

        // Sends a push to a player; it reaches this device's listener while that player is signed in here.
        static void Push(string playerId, string message)
        {
            Account a = Get(playerId);
            if (a.push == null)
                throw Fail(PlayFabErrorCode.JavascriptException, "Push notification is not registered for " + playerId);
            sentPushes.Add(new[] { playerId, message });
            if (playerId == PlayFabClientAPI.SessionPlayerId)
                PlayFabGoogleCloudMessaging.Deliver(a.push, message);
        }
    }
}
