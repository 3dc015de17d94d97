// Stand-in for the Facebook SDK: sign-in for this device's user, the user's profile and profile pictures.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
    public static class FB
    {
        public static string AccessToken;

        static string UserId()
        {
            long hash = 0;
            foreach (char c in SystemInfo.deviceUniqueIdentifier)
                hash = (hash * 31 + c) % 1000000007;
            return "10" + hash.ToString("D10");
        }

        public static void Init(Action onInitComplete)
        {
            UnityHost.Post(() =>
            {
                AccessToken = "fb-" + UserId();
                onInitComplete();
            });
        }

        public static void Login(Action<string> callback)
        {
            UnityHost.Post(() =>
            {
                AccessToken = "fb-" + UserId();
                callback(AccessToken);
            });
        }

        public static Dictionary<string, string> Me(string accessToken)
        {
            if (accessToken == null || accessToken != AccessToken)
                return null;
            string id = accessToken.Substring(3);
            Dictionary<string, string> profile = new Dictionary<string, string>();
            profile["id"] = id;
            profile["name"] = "Facebook User " + id.Substring(id.Length - 4);
            return profile;
        }

        public static void Picture(string id, Action<Texture> callback)
        {
            UnityHost.Post(() => callback(new Texture2D(50, 50) { name = "picture " + id }));
        }

        public static void Reset()
        {
            AccessToken = null;
        }
    }
}
