// Stand-in for Photon's LoadBalancing client: rooms live in the in-process PhotonServer, results come on Service().
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public enum ClientState { Uninitialized, ConnectingToNameServer, JoinedLobby, Joining, Joined, Leaving, Disconnecting, Disconnected }

    public static class OperationCode
    {
        public const byte JoinLobby = 229, JoinGame = 226, CreateGame = 227, JoinRandomGame = 225, Leave = 254;
    }

    public static class EventCode
    {
        public const byte Join = 255, Leave = 254, PropertiesChanged = 253;
    }

    public static class ParameterCode
    {
        public const byte RoomName = 255, ActorNr = 254, Properties = 251, PlayerName = 249;
    }

    public static class ErrorCode
    {
        public const short Ok = 0, GameIdAlreadyExists = 32766, GameFull = 32765, GameClosed = 32764, NoRandomMatchFound = 32760, GameDoesNotExist = 32758;
    }

    public class RoomOptions
    {
        public bool IsVisible = true;
        public byte MaxPlayers;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class Player
    {
        public int ID;
        public string Name;
        internal LoadBalancingClient client;

        public Player(string name, int id)
        {
            Name = name;
            ID = id;
        }
    }

    public class Room
    {
        public string Name;
        public byte MaxPlayers;
        public Hashtable CustomProperties = new Hashtable();
        public string[] PropsListedInLobby = new string[0];
        public Dictionary<int, Player> Players = new Dictionary<int, Player>();
        internal int lastActor;
        Room server;
        bool visible = true, open = true;

        public bool IsVisible { get { return visible; } set { visible = value; if (server != null) server.visible = value; } }
        public bool IsOpen { get { return open; } set { open = value; if (server != null) server.open = value; } }
        public int PlayerCount { get { return Players.Count; } }
        public int MasterClientId { get { return Players.Count == 0 ? 0 : Players.Keys.Min(); } }
        internal bool IsFull { get { return MaxPlayers > 0 && Players.Count >= MaxPlayers; } }

        internal Room View(Player local)
        {
            Room r = new Room { Name = Name, MaxPlayers = MaxPlayers, CustomProperties = new Hashtable(CustomProperties),
                PropsListedInLobby = PropsListedInLobby, visible = visible, open = open, server = this };
            foreach (Player p in Players.Values)
                r.Players[p.ID] = p.ID == local.ID ? local : new Player(p.Name, p.ID);
            return r;
        }
    }

    public class LoadBalancingClient
    {
        public ClientState State { get; set; }
        public Room CurrentRoom { get; set; }
        public Player LocalPlayer { get; private set; }
        public string UserId;
        readonly Queue<Action> inbox = new Queue<Action>();

        public LoadBalancingClient()
        {
            LocalPlayer = new Player(null, -1);
        }

        public string PlayerName { get { return LocalPlayer.Name; } set { LocalPlayer.Name = value; } }

        internal void Post(Action action)
        {
            inbox.Enqueue(action);
        }

        void Respond(OperationResponse response)
        {
            Post(() => OnOperationResponse(response));
        }

        public void Service()
        {
            for (int n = inbox.Count; n > 0 && inbox.Count > 0; n--)
                inbox.Dequeue()();
        }

        public bool ConnectToRegionMaster(string region)
        {
            if (State != ClientState.Uninitialized && State != ClientState.Disconnected)
                return false;
            State = ClientState.ConnectingToNameServer;
            Respond(new OperationResponse { OperationCode = OperationCode.JoinLobby });
            return true;
        }

        public void Disconnect()
        {
            PhotonServer.Leave(this);
            inbox.Clear();
            State = ClientState.Disconnecting;
            Post(() => { CurrentRoom = null; State = ClientState.Disconnected; });
        }

        public bool OpCreateRoom(string roomName, RoomOptions options)
        {
            if (State != ClientState.JoinedLobby)
                return false;
            bool taken = roomName != null && PhotonServer.Find(roomName) != null;
            return Join(OperationCode.CreateGame, taken ? null : PhotonServer.Create(roomName ?? Guid.NewGuid().ToString(), options), 0, ErrorCode.GameIdAlreadyExists);
        }

        public bool OpJoinRoom(string roomName, int actorNumber = 0)
        {
            return Join(OperationCode.JoinGame, PhotonServer.Find(roomName), actorNumber, ErrorCode.GameDoesNotExist);
        }

        public bool OpJoinOrCreateRoom(string roomName, int actorNumber, RoomOptions options)
        {
            if (State == ClientState.JoinedLobby && PhotonServer.Find(roomName) == null)
                PhotonServer.Create(roomName, options);
            return OpJoinRoom(roomName, actorNumber);
        }

        public bool OpJoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            return Join(OperationCode.JoinRandomGame, PhotonServer.FindRandom(expectedCustomRoomProperties, expectedMaxPlayers), 0, ErrorCode.NoRandomMatchFound);
        }

        bool Join(byte operation, Room room, int actorNumber, short missing)
        {
            if (State != ClientState.JoinedLobby)
                return false;
            State = ClientState.Joining;
            OperationResponse response = new OperationResponse { OperationCode = operation, ReturnCode = missing };
            if (room != null)
                PhotonServer.Join(room, this, actorNumber, response);
            Respond(response);
            return true;
        }

        public bool OpLeaveRoom()
        {
            if (CurrentRoom == null)
                return false;
            PhotonServer.Leave(this);
            State = ClientState.Leaving;
            Respond(new OperationResponse { OperationCode = OperationCode.Leave });
            return true;
        }

        public bool OpSetCustomPropertiesOfRoom(Hashtable propertiesToSet, bool webForward = false)
        {
            if (CurrentRoom == null)
                return false;
            PhotonServer.SetProperties(this, propertiesToSet);
            return true;
        }

        public virtual void OnOperationResponse(OperationResponse response)
        {
            if (response.OperationCode == OperationCode.JoinLobby || response.OperationCode == OperationCode.Leave || response.ReturnCode != ErrorCode.Ok)
            {
                CurrentRoom = null;
                State = ClientState.JoinedLobby;
                return;
            }
            LocalPlayer.ID = (int)response[ParameterCode.ActorNr];
            CurrentRoom = PhotonServer.Find((string)response[ParameterCode.RoomName]).View(LocalPlayer);
            State = ClientState.Joined;
        }

        public virtual void OnEvent(EventData photonEvent)
        {
            if (CurrentRoom == null)
                return;
            switch (photonEvent.Code)
            {
                case EventCode.Join:
                    int nr = (int)photonEvent[ParameterCode.ActorNr];
                    CurrentRoom.Players[nr] = new Player((string)photonEvent[ParameterCode.PlayerName], nr);
                    break;
                case EventCode.Leave:
                    CurrentRoom.Players.Remove((int)photonEvent[ParameterCode.ActorNr]);
                    break;
                case EventCode.PropertiesChanged:
                    foreach (KeyValuePair<object, object> kv in (Hashtable)photonEvent[ParameterCode.Properties])
                        CurrentRoom.CustomProperties[kv.Key] = kv.Value;
                    break;
            }
        }
    }
}
