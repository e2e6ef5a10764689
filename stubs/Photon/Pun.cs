// Stand-in for Photon PUN 2 (Photon.Pun), with an in-process server instead of the cloud.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Photon.Pun
{
    /// <summary>
    /// Only four targets exist in this stub. PUN also offers buffered targets (AllBuffered,
    /// OthersBuffered, AllBufferedViaServer), which replay calls to players who join later.
    /// </summary>
    public enum RpcTarget
    {
        All,
        Others,
        MasterClient,
        AllViaServer
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute
    {
    }

    public struct PhotonMessageInfo
    {
        public Player Sender;
    }

    public static class PhotonNetwork
    {
        private static Client Me => Client.Local;

        public static bool IsConnected => Me.Connected;
        public static bool InLobby => Me.InLobby;
        public static bool InRoom => Me.Room != null;
        public static bool IsMasterClient => Me.Player.IsMasterClient;
        public static Player LocalPlayer => Me.Player;
        public static Room CurrentRoom => Me.Room;
        public static Player[] PlayerList => Me.Room?.Players.Values.OrderBy(p => p.ActorNumber).ToArray() ?? new Player[0];
        public static int CountOfPlayers => Server.Clients.Count;

        public static string NickName
        {
            get => Me.Player.NickName;
            set => Me.Player.NickName = value;
        }

        public static string GameVersion
        {
            get => Me.GameVersion;
            set => Me.GameVersion = value;
        }

        public static bool AutomaticallySyncScene
        {
            get => Me.AutoSync;
            set => Me.AutoSync = value;
        }

        public static bool ConnectUsingSettings()
        {
            var me = Me;
            if (me.Connected)
                return false;
            me.Connected = true;
            Server.Clients.Add(me);
            me.Tell(t => t.OnConnectedToMaster());
            return true;
        }

        public static void Disconnect() => Me.Drop(DisconnectCause.DisconnectByClientLogic);

        public static bool JoinLobby()
        {
            var me = Me;
            if (!me.Connected || me.InLobby || me.Room != null)
                return false;
            me.InLobby = true;
            var rooms = Server.Listed;
            me.Post(() =>
            {
                me.Call(t => t.OnJoinedLobby());
                me.Call(t => t.OnRoomListUpdate(rooms));
            });
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            var me = Me;
            if (!me.Connected || me.Room != null)
                return false;
            if (Server.Rooms.Exists(r => r.Name == roomName))
            {
                me.Tell(t => t.OnCreateRoomFailed(32766, "A game with the specified id already exist."));
                return true;
            }

            var room = new Room(roomName, roomOptions);
            Server.Rooms.Add(room);
            Server.Join(me, room);
            me.Post(() =>
            {
                me.Call(t => t.OnCreatedRoom());
                me.Call(t => t.OnJoinedRoom());
            }, room);
            return true;
        }

        public static bool JoinRoom(string roomName)
        {
            var me = Me;
            if (!me.Connected || me.Room != null || string.IsNullOrEmpty(roomName))
                return false;
            var room = Server.Rooms.Find(r => r.Name == roomName);
            var message = room == null ? "Game does not exist" : !room.IsOpen ? "Game closed" :
                room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers ? "Game full" : null;
            if (message != null)
            {
                var code = (short) (room == null ? 32758 : room.IsOpen ? 32765 : 32764);
                me.Tell(t => t.OnJoinRoomFailed(code, message));
                return true;
            }

            Server.Join(me, room);
            me.Post(() =>
            {
                if (me.AutoSync && room.Level >= 0 && me.Machine.Scene != room.Level)
                    me.Machine.LoadScene(room.Level);
                me.Call(t => t.OnJoinedRoom());
            }, room);
            return true;
        }

        public static bool LeaveRoom()
        {
            var me = Me;
            if (me.Room == null)
                return false;
            Server.Leave(me);
            me.Post(() =>
            {
                me.Call(t => t.OnLeftRoom());
                me.Tell(t => t.OnConnectedToMaster());
            });
            return true;
        }

        public static bool CloseConnection(Player kickPlayer)
        {
            var me = Me;
            if (!me.Player.IsMasterClient || kickPlayer.Client.Room != me.Room)
                return false;
            kickPlayer.Client.Drop(DisconnectCause.DisconnectByServerLogic);
            return true;
        }

        public static void LoadLevel(int levelNumber)
        {
            var me = Me;
            var room = me.Room;
            me.Post(() => me.Machine.LoadScene(levelNumber));
            if (room == null || !me.AutoSync || !me.Player.IsMasterClient)
                return;
            room.Level = levelNumber;
            foreach (var player in room.Players.Values.Where(p => p.Client != me))
                player.Client.Post(() =>
                {
                    if (player.Client.AutoSync)
                        player.Client.Machine.LoadScene(levelNumber);
                }, room);
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnEnable()
        {
            var targets = Client.Of(gameObject.Machine).Targets;
            if (!targets.Contains(this))
                targets.Add(this);
        }

        public virtual void OnDisable() => Client.Of(gameObject.Machine).Targets.Remove(this);

        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID { get; private set; }

        private void Awake()
        {
            // In this stub a view's ID is its 1-based place among the scene's views, so IDs agree
            // across clients only when their scenes hold the same views in the same order. PUN
            // instead keeps scene view IDs assigned in the editor.
            ViewID = gameObject.Machine.FindAll<PhotonView>(true).TakeWhile(v => v != this).Count() + 1;
        }

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            var me = Client.Local;
            var room = me.Room;
            var id = ViewID;
            var sent = Copy(parameters);
            if (room != null)
                foreach (var player in room.Players.Values)
                    if (target == RpcTarget.MasterClient ? player.IsMasterClient : target == RpcTarget.AllViaServer || player.Client != me)
                        player.Client.Post(() => Execute(id, methodName, sent, me.Player), room);
            if (target == RpcTarget.All)
                Execute(id, methodName, sent, me.Player);
        }

        private static object[] Copy(object[] args) => args.Select(a => a is Array array ? array.Clone() : a).ToArray();

        private static void Execute(int id, string method, object[] args, Player sender)
        {
            var view = Machine.Current.FindAll<PhotonView>(true).FirstOrDefault(v => v.ViewID == id);
            if (view == null)
            {
                Debug.LogWarning($"RPC {method}: no PhotonView {id} here.");
                return;
            }

            var found = false;
            foreach (var component in view.gameObject.Components.OfType<MonoBehaviour>().ToList())
                for (var type = component.GetType(); type != null; type = type.BaseType)
                {
                    var rpc = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.IsDefined(typeof(PunRPC), false));
                    if (rpc == null)
                        continue;
                    var parameters = rpc.GetParameters();
                    var values = Copy(args);
                    if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
                        values = new object[] { values };
                    else if (parameters.Length > 0 && parameters[^1].ParameterType == typeof(PhotonMessageInfo))
                        values = values.Append(new PhotonMessageInfo { Sender = sender }).ToArray();
                    rpc.Invoke(component, BindingFlags.DoNotWrapExceptions, null, values, null);
                    found = true;
                    break;
                }

            if (!found)
                Debug.LogError($"RPC {method}: no [PunRPC] method on PhotonView {id}.");
        }
    }
}
