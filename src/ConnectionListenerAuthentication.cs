/*
 * Keeps this component subscribed to the multiplayer disconnect event and the PlayFabBackend error
 * event only while it is enabled.
 */
using UnityEngine;

public class ConnectionListenerAuthentication : MonoBehaviour {

    void OnEnable() {

        // Removing before adding keeps a repeated enable from registering a handler twice, so each
        // event calls it once.
        OnlineCore.instance.multiplayer.OnDisconnected -= OnDisconnected;
        OnlineCore.instance.multiplayer.OnDisconnected += OnDisconnected;
        
        PlayFabBackend.OnError -= OnError;
        PlayFabBackend.OnError += OnError;
    }

    void OnDisable() {
        OnlineCore.instance.multiplayer.OnDisconnected -= OnDisconnected;
        PlayFabBackend.OnError -= OnError;
    }

    void OnDestory() {
        
    }

    public void OnError(PlayFab.PlayFabErrorCode code, string message) {

    }

    public void OnDisconnected() {
    }

}
