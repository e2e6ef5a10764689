// Stand-in for Photon PUN 2 (Photon.Realtime, ExitGames.Client.Photon), with an in-process server instead of the cloud.
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
    public class Hashtable : System.Collections.Hashtable
    {
    }
}

namespace Photon.Realtime
{
    public enum DisconnectCause
    {
        DisconnectByClientLogic,
        DisconnectByServerLogic
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public bool PublishUserId;
        public bool IsVisible = true;
    }

    public class Player
    {
        internal readonly Client Client;

        internal Player(Client client)
        {
            Client = client;
        }

        public string NickName { get; set; } = "";
        public string UserId { get; } = Guid.NewGuid().ToString();
        public int ActorNumber { get; internal set; } = -1;
        public bool IsMasterClient => Client.Room?.Master == ActorNumber;
        public Hashtable CustomProperties { get; } = new Hashtable();
    }

    public class RoomInfo
    {
        protected byte _maxPlayers;

        internal RoomInfo(string name, byte maxPlayers, int playerCount = 0, bool removed = false)
        {
            Name = name;
            _maxPlayers = maxPlayers;
            PlayerCount = playerCount;
            RemovedFromList = removed;
        }

        public string Name { get; }
        public int PlayerCount { get; internal set; }
        public byte MaxPlayers => _maxPlayers;
        public bool RemovedFromList { get; }
    }

    public class Room : RoomInfo
    {
        internal int Master, NextActor = 1, Level = -1;
        internal bool Listed;
        private bool _isOpen = true, _isVisible;

        internal Room(string name, RoomOptions options) : base(name, options.MaxPlayers)
        {
            _isVisible = options.IsVisible;
        }

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public Hashtable CustomProperties { get; } = new Hashtable();

        public new byte MaxPlayers
        {
            get => _maxPlayers;
            set => Set(ref _maxPlayers, value, 255);
        }

        public bool IsOpen
        {
            get => _isOpen;
            set => Set(ref _isOpen, value, 253);
        }

        public bool IsVisible
        {
            get => _isVisible;
            set => Set(ref _isVisible, value, 254);
        }

        /// <summary>
        /// Changes are written to CustomProperties at once and nothing is returned. PUN's
        /// SetCustomProperties returns a bool and can take expected properties for a
        /// compare-and-set, which this stub does not support.
        /// </summary>
        public void SetCustomProperties(Hashtable propertiesToSet)
        {
            var changed = new Hashtable();
            foreach (DictionaryEntry entry in propertiesToSet)
                CustomProperties[entry.Key] = changed[entry.Key] = entry.Value;
            Tell(changed);
        }

        // A built-in property goes under its byte code (GamePropertyKey: MaxPlayers 255, IsVisible 254, IsOpen 253)
        // to OnRoomPropertiesUpdate only when it changes, as in PUN; the lobby hears of every set.
        private void Set<T>(ref T field, T value, byte key)
        {
            if (!Equals(field, value))
                Tell(new Hashtable { { key, value } });
            field = value;
            Server.Changed(this);
        }

        // A change reaches every player's OnRoomPropertiesUpdate.
        private void Tell(Hashtable changed)
        {
            foreach (var player in Players.Values)
                player.Client.Tell(t => t.OnRoomPropertiesUpdate(changed), this);
        }

        internal RoomInfo Info(bool removed) => new RoomInfo(Name, _maxPlayers, PlayerCount, removed);
    }
}
