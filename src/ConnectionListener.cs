using UnityEngine;

/// <summary>
/// Subscribes to the multiplayer disconnect event while enabled; a disconnect shows the return-to-login popup.
/// </summary>
public class ConnectionListener : MonoBehaviour {

    void Start() {
    }

    void Update() {

    }

    void OnEnable() {

        // Removing first keeps a single subscription across repeated enables.
        OnlineCore.instance.multiplayer.OnDisconnected -= OnDisconnected;
        OnlineCore.instance.multiplayer.OnDisconnected += OnDisconnected;
    }

    void OnDisable() {
        OnlineCore.instance.multiplayer.OnDisconnected -= OnDisconnected;
    }

    void OnDestroy() {
        OnlineCore.instance.multiplayer.OnDisconnected -= OnDisconnected;
    }

    public void OnRequestTimedOut() {
    }

    public void OnError(PlayFab.PlayFabErrorCode code, string message) {

    }

    public void OnDisconnected() {
        OnlineCore.instance.popupCore.ShowReturnToLoginPopup();
    }

}
