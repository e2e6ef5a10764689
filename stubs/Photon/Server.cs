// Stand-in for Photon PUN 2: the in-process server (rooms, lobby) and each machine's client.
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    internal sealed class Client
    {
        public readonly Machine Machine;
        public readonly Player Player;
        public readonly List<MonoBehaviourPunCallbacks> Targets = new List<MonoBehaviourPunCallbacks>();
        public bool Connected, InLobby, AutoSync;
        public string GameVersion;
        public Room Room;

        private Client(Machine machine)
        {
            Machine = machine;
            Player = new Player(this);
        }

        public static Client Local => Of(Machine.Current);

        public static Client Of(Machine machine) => machine.Photon as Client ?? (Client) (machine.Photon = new Client(machine));

        public void Post(Action action, Room only = null)
        {
            Machine.Post(() =>
            {
                if (only == null || Room == only)
                    action();
            });
        }

        public void Tell(Action<MonoBehaviourPunCallbacks> callback, Room only = null) => Post(() => Call(callback), only);

        public void Call(Action<MonoBehaviourPunCallbacks> callback)
        {
            Targets.RemoveAll(t => t == null);
            foreach (var target in Targets.ToList())
                if (target != null && target.isActiveAndEnabled)
                    Machine.Guard(() => callback(target));
        }

        public void Drop(DisconnectCause cause)
        {
            if (!Connected)
                return;
            if (Room != null)
            {
                Server.Leave(this);
                Tell(t => t.OnLeftRoom());
            }

            Connected = InLobby = false;
            Server.Clients.Remove(this);
            Tell(t => t.OnDisconnected(cause));
        }
    }

    internal static class Server
    {
        public static readonly List<Room> Rooms = new List<Room>();
        public static readonly List<Client> Clients = new List<Client>();

        static Server()
        {
            Machine.Reset += () =>
            {
                Rooms.Clear();
                Clients.Clear();
            };
        }

        public static List<RoomInfo> Listed => Rooms.Where(r => r.Listed).Select(r => r.Info(false)).ToList();

        /// <summary>
        /// Join adds the player without checking IsOpen, MaxPlayers or whether the player is
        /// already in a room. The Photon server refuses a join to a closed or full room.
        /// </summary>
        public static void Join(Client client, Room room)
        {
            var player = client.Player;
            player.ActorNumber = room.NextActor++;
            if (room.Players.Count == 0)
                room.Master = player.ActorNumber;
            foreach (var other in room.Players.Values)
                other.Client.Tell(t => t.OnPlayerEnteredRoom(player), room);
            room.Players[player.ActorNumber] = player;
            room.PlayerCount = room.Players.Count;
            client.Room = room;
            client.InLobby = false;
            Changed(room);
        }

        public static void Leave(Client client)
        {
            var room = client.Room;
            var player = client.Player;
            room.Players.Remove(player.ActorNumber);
            room.PlayerCount = room.Players.Count;
            client.Room = null;
            if (room.PlayerCount == 0)
                Rooms.Remove(room);
            else
            {
                Player master = null;
                if (room.Master == player.ActorNumber)
                    master = room.Players[room.Master = room.Players.Keys.Min()];
                foreach (var other in room.Players.Values)
                    other.Client.Post(() =>
                    {
                        if (master != null)
                            other.Client.Call(t => t.OnMasterClientSwitched(master));
                        other.Client.Call(t => t.OnPlayerLeftRoom(player));
                    }, room);
            }

            Changed(room);
        }

        public static void Changed(Room room)
        {
            var listed = room.IsOpen && room.IsVisible && room.PlayerCount > 0 && Rooms.Contains(room);
            if (!listed && !room.Listed)
                return;
            room.Listed = listed;
            var info = room.Info(!listed);
            foreach (var client in Clients.Where(c => c.InLobby))
                client.Tell(t => t.OnRoomListUpdate(new List<RoomInfo> { info }));
        }
    }
}
