// Stand-in for the Photon cloud: the room registry shared by every LoadBalancingClient in the process.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public static class PhotonServer
    {
        public static List<Room> rooms = new List<Room>();

        public static void Reset()
        {
            rooms.Clear();
        }

        public static Room Find(string name)
        {
            return rooms.Find(r => r.Name == name);
        }

        internal static Room Create(string name, RoomOptions options)
        {
            Room room = new Room { Name = name, MaxPlayers = options.MaxPlayers, IsVisible = options.IsVisible };
            if (options.CustomRoomProperties != null)
                room.CustomProperties = new Hashtable(options.CustomRoomProperties);
            if (options.CustomRoomPropertiesForLobby != null)
                room.PropsListedInLobby = options.CustomRoomPropertiesForLobby;
            rooms.Add(room);
            return room;
        }

        internal static Room FindRandom(Hashtable expected, byte maxPlayers)
        {
            return rooms.Find(r => r.IsVisible && r.IsOpen && !r.IsFull && (maxPlayers == 0 || r.MaxPlayers == maxPlayers)
                && (expected == null || expected.All(kv => r.PropsListedInLobby.Contains(kv.Key) && Equals(r.CustomProperties[kv.Key], kv.Value))));
        }

        internal static void Join(Room room, LoadBalancingClient client, int actorNumber, OperationResponse response)
        {
            response.ReturnCode = !room.IsOpen ? ErrorCode.GameClosed : room.IsFull ? ErrorCode.GameFull : ErrorCode.Ok;
            if (response.ReturnCode != ErrorCode.Ok)
                return;
            int nr = actorNumber > 0 && !room.Players.ContainsKey(actorNumber) ? actorNumber : room.lastActor + 1;
            room.lastActor = Math.Max(room.lastActor, nr);
            EventData join = new EventData { Code = EventCode.Join };
            join[ParameterCode.ActorNr] = nr;
            join[ParameterCode.PlayerName] = client.PlayerName;
            // The Join event goes out before the joiner is added to Players, so the joining client
            // never gets its own Join, and the event carries no actor list. On Photon's servers
            // the joiner does receive its own Join, with the room's actor list.
            Send(room, join);
            room.Players[nr] = new Player(client.PlayerName, nr) { client = client };
            response[ParameterCode.RoomName] = room.Name;
            response[ParameterCode.ActorNr] = nr;
        }

        internal static void Leave(LoadBalancingClient client)
        {
            Room room = RoomOf(client);
            if (room == null)
                return;
            int nr = room.Players.Values.First(p => p.client == client).ID;
            room.Players.Remove(nr);
            if (room.Players.Count == 0)
                rooms.Remove(room);
            EventData leave = new EventData { Code = EventCode.Leave };
            leave[ParameterCode.ActorNr] = nr;
            Send(room, leave);
        }

        internal static void SetProperties(LoadBalancingClient client, Hashtable properties)
        {
            Room room = RoomOf(client);
            if (room == null)
                return;
            foreach (KeyValuePair<object, object> kv in properties)
                room.CustomProperties[kv.Key] = kv.Value;
            EventData changed = new EventData { Code = EventCode.PropertiesChanged };
            changed[ParameterCode.Properties] = new Hashtable(properties);
            Send(room, changed);
        }

        static Room RoomOf(LoadBalancingClient client)
        {
            return rooms.Find(r => r.Players.Values.Any(p => p.client == client));
        }

        static void Send(Room room, EventData photonEvent)
        {
            foreach (Player p in room.Players.Values)
                p.client.Post(() => p.client.OnEvent(photonEvent));
        }
    }
}
