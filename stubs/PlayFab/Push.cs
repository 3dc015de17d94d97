// Stand-in for PlayFab's Android push plugin: Google Cloud Messaging registration of this device and received messages.
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabAndroidPlugin
    {
        /// <summary>
        /// Does nothing here, unlike the real plugin, which sets up PlayFab's Android side.
        /// </summary>
        public static void init() { }
    }

    public static class PlayFabGoogleCloudMessaging
    {
        public delegate void GCMRegisterComplete(string id, string error);
        public delegate void GCMMessageReceived(string message);

        static string registrationId;
        static GCMMessageReceived listener;

        public static void Reset()
        {
            registrationId = null;
        }

        public static bool isRegistered()
        {
            return registrationId != null;
        }

        public static string getRegistrationId()
        {
            return registrationId;
        }

        public static void registerAsync(string senderId, GCMRegisterComplete callback)
        {
            UnityHost.Post(() =>
            {
                // No request goes to Google. The id is built from this device's identifier, and
                // the error passed on is always empty.
                registrationId = "gcm-" + SystemInfo.deviceUniqueIdentifier;
                if (callback != null) callback(registrationId, string.Empty);
            });
        }

        public static void unregister()
        {
            registrationId = null;
        }

        public static void addMessageListener(GCMMessageReceived callback)
        {
            listener = callback;
        }

        // A message the backend sent to this device's registration id.
        internal static void Deliver(string toRegistrationId, string message)
        {
            if (toRegistrationId == registrationId && listener != null)
                UnityHost.Post(() => listener(message));
        }
    }
}

namespace PlayFab.Internal
{
    public static class PlayFabPluginEventHandler
    {
        public static void init() { }
    }
}
