// Stand-in for Photon PUN 2 (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon) and its cloud server: an
// in-process server with rooms and scene sync, the local client and other clients that the host and tests drive.
// Callbacks reach every active, enabled MonoBehaviourPunCallbacks in order, each 0.1 s of game time after the last.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        public string NickName { get; set; }
        public int ActorNumber { get; internal set; }
    }

    public class RoomInfo
    {
        internal int lastActor;
        public string Name { get; internal set; }
        public int MaxPlayers { get; set; }
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public int PlayerCount => Players.Count;
    }

    public class Room : RoomInfo
    {
        public Hashtable CustomProperties { get; } = new Hashtable();
        /// <summary>The first player in join order.</summary>
        public Player MasterClient => Players.Values.OrderBy(p => p.ActorNumber).FirstOrDefault();

        /// <summary>Sends OnRoomPropertiesUpdate to everyone in the room, the sender too.</summary>
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            Photon.Pun.PhotonNetwork.Send(() =>
            {
                foreach (var p in propertiesToSet) CustomProperties[p.Key] = p.Value;
                if (Photon.Pun.PhotonNetwork.CurrentRoom == this) Photon.Pun.PhotonNetwork.Call(c => c.OnRoomPropertiesUpdate(propertiesToSet));
            });
            return true;
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }

    public class TypedLobbyInfo : TypedLobby { }
}

namespace Photon.Pun
{
    public enum RpcTarget { All }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute { }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnLobbyStatisticsUpdate(List<TypedLobbyInfo> lobbyStatistics) { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
        public virtual void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) { }
    }

    public class PhotonView : MonoBehaviour
    {
        internal Player creator;
        public Player Owner { get; internal set; }
        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;
        public void TransferOwnership(Player newOwner) => Owner = newOwner;

        /// <summary>Calls the [PunRPC] methods of that name on this object.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            foreach (var b in GetComponents<MonoBehaviour>())
            {
                var m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null && m.IsDefined(typeof(PunRPC))) m.Invoke(b, parameters);
            }
        }
    }

    /// <summary>A player's client: the local one, or another that the host and tests drive.</summary>
    public class Client
    {
        public readonly Player player = new Player();
        internal bool connected;
        internal Room room;

        /// <summary>Connects, then joins the room or makes it for four.</summary>
        public void Join(string roomName) => PhotonNetwork.Send(() =>
        {
            connected = true;
            PhotonNetwork.Enter(this, roomName, new RoomOptions { MaxPlayers = 4 }, true, true);
        });
        public void Leave() => PhotonNetwork.Send(() => PhotonNetwork.Leave(this));
        public void Spawn(string prefabName, Vector3 position) =>
            PhotonNetwork.Send(() => PhotonNetwork.Spawn(prefabName, position, player, player));
        /// <summary>Calls an RPC with RpcTarget.All on the object this client owns.</summary>
        public void Rpc(string methodName, object parameter) => PhotonNetwork.Send(() =>
            Runtime.Active<PhotonView>().First(v => v.Owner == player).RPC(methodName, RpcTarget.All, parameter));
        public void Set(string key, object value) => room?.SetCustomProperties(new Hashtable { [key] = value });
    }

    public static class PhotonNetwork
    {
        static readonly Client local = new Client();
        static readonly Dictionary<string, Client> others = new Dictionary<string, Client>();
        static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
        static bool inLobby;
        static float last;
        /// <summary>The prefabs that Instantiate builds, by name, as the host registers them.</summary>
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();

        public static Player LocalPlayer => local.player;
        public static bool IsConnected => local.connected;
        public static bool AutomaticallySyncScene { get; set; }
        public static Room CurrentRoom => local.room;
        public static bool IsMasterClient => CurrentRoom != null && CurrentRoom.MasterClient == LocalPlayer;
        public static Player[] PlayerList => CurrentRoom?.Players.Values.OrderBy(p => p.ActorNumber).ToArray() ?? new Player[0];
        public static int CountOfPlayers => others.Values.Append(local).Count(c => c.connected);

        /// <summary>Another player's client, by nickname.</summary>
        public static Client Other(string nickName)
        {
            if (!others.TryGetValue(nickName, out var c)) others[nickName] = c = new Client { player = { NickName = nickName } };
            return c;
        }

        public static void Reset()
        {
            local.connected = false;
            local.room = null;
            local.player.NickName = null;
            others.Clear();
            rooms.Clear();
            inLobby = false;
            last = 0;
        }

        /// <summary>Delivers a server message 0.1 s of game time after the one before.</summary>
        internal static void Send(Action message)
        {
            last = Math.Max(last, Time.time) + 0.1f;
            Runtime.At(last, message);
        }

        internal static void Call(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var c in Runtime.Active<MonoBehaviourPunCallbacks>()) Runtime.Try(() => callback(c));
        }

        public static void ConnectUsingSettings() => Send(() =>
        {
            local.connected = true;
            Call(c => c.OnConnectedToMaster());
        });

        public static void JoinLobby() => Send(() =>
        {
            inLobby = true;
            Call(c => c.OnJoinedLobby());
            ListRooms();
        });

        static void ListRooms()
        {
            if (inLobby) Call(c => c.OnRoomListUpdate(rooms.Values.ToList<RoomInfo>()));
        }

        public static void CreateRoom(string roomName) => Send(() => Enter(local, roomName, new RoomOptions(), true, false));
        public static void JoinRoom(string roomName) => Send(() => Enter(local, roomName, null, false, true));
        public static void JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby) =>
            Send(() => Enter(local, roomName, roomOptions, true, true));

        internal static void Enter(Client client, string roomName, RoomOptions options, bool create, bool join)
        {
            rooms.TryGetValue(roomName, out var room);
            if (room == null ? !create : !join || room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers)
            {
                Debug.Log($"Photon: {client.player.NickName} cannot enter room '{roomName}': {(room == null ? "no such room" : join ? "room full" : "room exists")}");
                return;
            }
            bool made = room == null;
            if (made) rooms[roomName] = room = new Room { Name = roomName, MaxPlayers = options.MaxPlayers };
            client.player.ActorNumber = ++room.lastActor;
            room.Players[client.player.ActorNumber] = client.player;
            client.room = room;
            if (client == local)
            {
                inLobby = false;
                if (made) Call(c => c.OnCreatedRoom());
                Call(c => c.OnJoinedRoom());
            }
            else if (local.room == room) Call(c => c.OnPlayerEnteredRoom(client.player));
            ListRooms();
        }

        public static void LeaveRoom() => Send(() => Leave(local));

        internal static void Leave(Client client)
        {
            var room = client.room;
            if (room == null) return;
            var master = room.MasterClient;
            room.Players.Remove(client.player.ActorNumber);
            client.room = null;
            if (room.PlayerCount == 0) rooms.Remove(room.Name);
            if (client == local)
            {
                Call(c => c.OnLeftRoom());
                Send(() => Call(c => c.OnConnectedToMaster()));
            }
            else if (local.room == room)
            {
                // The objects that the leaving player made go with it; then the room hears of it.
                foreach (var v in Runtime.Active<PhotonView>().Where(v => v.creator == client.player)) Object.Destroy(v.gameObject);
                Send(() =>
                {
                    if (local.room != room) return;
                    Call(c => c.OnPlayerLeftRoom(client.player));
                    if (room.MasterClient != master) Call(c => c.OnMasterClientSwitched(room.MasterClient));
                });
            }
            ListRooms();
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) =>
            Spawn(prefabName, position, LocalPlayer, LocalPlayer, rotation);

        /// <summary>Only the master client makes room objects; elsewhere the answer is null.</summary>
        public static GameObject InstantiateRoomObject(string prefabName, Vector3 position, Quaternion rotation) =>
            IsMasterClient ? Spawn(prefabName, position, LocalPlayer, null, rotation) : null;

        internal static GameObject Spawn(string prefabName, Vector3 position, Player owner, Player creator, Quaternion rotation = default)
        {
            var go = Prefabs[prefabName]();
            go.transform.position = position;
            go.transform.rotation = rotation;
            var view = go.GetComponent<PhotonView>();
            view.Owner = owner;
            view.creator = creator;
            return go;
        }

        public static void Destroy(GameObject targetGo) => Object.Destroy(targetGo);

        /// <summary>Loads the scene here; with AutomaticallySyncScene the master's load reaches the others in the room.</summary>
        public static void LoadLevel(string levelName)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
            var room = CurrentRoom;
            if (AutomaticallySyncScene && IsMasterClient) Send(() =>
            {
                foreach (var c in others.Values.Where(c => c.room == room)) Debug.Log($"Photon: {c.player.NickName} loads scene '{levelName}'");
            });
        }
    }
}
