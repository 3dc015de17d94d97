/*
 * Wraps one PhotonClient, which is serviced each frame in Update and raises OnDisconnected when
 * the client enters the disconnected state. Room creation, joining and leaving are forwarded to
 * the client's operations, and Options turns the plain arguments into RoomOptions.
 */
using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;

/// <summary>
/// The multiplayer core: serves the Photon client each frame and runs its room operations.
/// </summary>
public class MultiplayerService : MonoBehaviour {

    public PhotonClient photonClient = new PhotonClient();

    public event System.Action OnDisconnected;

    /// <summary>
    /// Reads CurrentRoom directly, so use it only while in a room; HasRoomProperty checks for no
    /// room first.
    /// </summary>
    public Hashtable RoomProperties { get { return photonClient.CurrentRoom.CustomProperties; } }

    public bool HasJoinedLobby { get { return photonClient.State == ClientState.JoinedLobby; } }

    void Update() {
        // Comparing the state before and after Service fires OnDisconnected once per transition,
        // not every frame while disconnected.
        ClientState before = photonClient.State;
        photonClient.Service();
        if (before != ClientState.Disconnected && photonClient.State == ClientState.Disconnected && OnDisconnected != null)
            OnDisconnected();
    }

    public bool HasRoomProperty(string key) {
        // Returns false when there is no current room, instead of failing.
        return photonClient.CurrentRoom != null && photonClient.CurrentRoom.CustomProperties.ContainsKey(key);
    }

    public void CreateRoom(string roomName, int maxPlayers, Hashtable properties, string[] lobbyProperties) {
        // This overload always makes the room visible.
        CreateRoom(roomName, maxPlayers, true, properties, lobbyProperties);
    }

    public void CreateRoom(string roomName, int maxPlayers, bool isVisible, Hashtable properties, string[] lobbyProperties) {
        photonClient.OpCreateRoom(roomName, Options(maxPlayers, isVisible, properties, lobbyProperties));
    }

    public void JoinRandomRoom(Hashtable filter, int maxPlayers) {
        // maxPlayers is cast to a byte, so it must be from 0 to 255.
        photonClient.OpJoinRandomRoom(filter, (byte)maxPlayers);
    }

    public void JoinRoom(string roomName, int actorNumber = 0) {
        photonClient.OpJoinRoom(roomName, actorNumber);
    }

    public void JoinOrCreateRoom(string roomName, int actorNumber, int maxPlayers, Hashtable properties, string[] lobbyProperties) {
        photonClient.OpJoinOrCreateRoom(roomName, actorNumber, Options(maxPlayers, true, properties, lobbyProperties));
    }

    public void LeaveGame() {
        photonClient.OpLeaveRoom();
    }

    /// <summary>
    /// Does the same as LeaveGame: both call OpLeaveRoom.
    /// </summary>
    public void AbandonGame() {
        photonClient.OpLeaveRoom();
    }

    RoomOptions Options(int maxPlayers, bool isVisible, Hashtable properties, string[] lobbyProperties) {
        // MaxPlayers is cast to a byte, so maxPlayers must be from 0 to 255. Properties become
        // custom room properties, and lobbyProperties lists which keys are shown in the lobby.
        return new RoomOptions { MaxPlayers = (byte)maxPlayers, IsVisible = isVisible, CustomRoomProperties = properties, CustomRoomPropertiesForLobby = lobbyProperties };
    }
}
