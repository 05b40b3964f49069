// Stand-in for UNet (UnityEngine.Networking), host mode in one process: the server and the host's
// client share every object, commands and RPCs are plain calls, and another client's player joins
// on a connection of its own. Not Unity's code; see README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Networking
{
    /// <summary>
    /// These attributes do nothing in this stub: methods marked Command, ClientRpc, TargetRpc,
    /// Server or Client run as plain calls wherever they are called, and SyncVar fields are never
    /// watched; in UNet the weaver turns them into network messages, makes Server and Client
    /// methods return early on the wrong side, and syncs SyncVars to clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)] public class SyncVarAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class TargetRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class ClientAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.All)] public class ServerCallbackAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        internal NetworkInstanceId(uint value) { Value = value; }
        internal uint Value { get; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
        public override bool Equals(object obj) => obj is NetworkInstanceId o && o.Value == Value;
        public override int GetHashCode() => (int)Value;
        public override string ToString() => Value.ToString();
    }

    public class NetworkConnection
    {
        internal NetworkConnection(int connectionId) { this.connectionId = connectionId; }
        internal int connectionId { get; }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        internal NetworkConnection owner;
        internal bool isPlayer, spawned;
        public NetworkInstanceId netId { get; internal set; }
        // The host's client has authority over what its own connection owns.
        public bool hasAuthority => owner != null && owner == NetworkServer.localConnection;
        internal bool isLocalPlayer => isPlayer && hasAuthority;
        internal bool isServer => spawned && NetworkServer.active;
        internal bool isClient => spawned;
        internal NetworkConnection connectionToClient => owner;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity identity => GetComponent<NetworkIdentity>();
        public bool isServer => identity != null && identity.isServer;
        public bool isClient => identity != null && identity.isClient;
        public bool isLocalPlayer => identity != null && identity.isLocalPlayer;
        public bool hasAuthority => identity != null && identity.hasAuthority;
        public NetworkConnection connectionToClient => identity?.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStartLocalPlayer() { }
    }

    public static class NetworkServer
    {
        static uint lastId;
        static readonly Dictionary<NetworkInstanceId, GameObject> spawned = new Dictionary<NetworkInstanceId, GameObject>();
        internal static NetworkConnection localConnection;
        public static bool active { get; internal set; }

        internal static void Reset()
        {
            spawned.Clear();
            active = false;
            localConnection = null;
        }

        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn) => Spawn(obj, conn, false);
        /// <summary>
        /// playerControllerId is ignored here; UNet uses it to tell several local players on one
        /// connection apart.
        /// </summary>
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId) => Spawn(player, conn, true);

        // OnStartServer, OnStartClient, then OnStartLocalPlayer and OnStartAuthority where they apply:
        // the local player starts first, as in UNet, where the reply to a command sent from
        // OnStartAuthority reaches the host's client only on a later frame.
        internal static bool Spawn(GameObject obj, NetworkConnection owner, bool player)
        {
            NetworkIdentity id = obj.GetComponent<NetworkIdentity>();
            if (id == null) return false;
            id.netId = new NetworkInstanceId(++lastId);
            id.owner = owner;
            id.isPlayer = player;
            id.spawned = true;
            spawned[id.netId] = obj;
            obj.SetActive(true);
            NetworkBehaviour[] behaviours = obj.GetComponents<NetworkBehaviour>();
            foreach (NetworkBehaviour b in behaviours) b.OnStartServer();
            foreach (NetworkBehaviour b in behaviours) b.OnStartClient();
            if (id.isLocalPlayer) foreach (NetworkBehaviour b in behaviours) b.OnStartLocalPlayer();
            if (id.hasAuthority) foreach (NetworkBehaviour b in behaviours) b.OnStartAuthority();
            return true;
        }

        public static void Destroy(GameObject obj)
        {
            spawned.Remove(obj.GetComponent<NetworkIdentity>().netId);
            Object.Destroy(obj);
        }

        public static GameObject FindLocalObject(NetworkInstanceId netId) => spawned.TryGetValue(netId, out GameObject g) && g != null ? g : null;

        internal static void SpawnSceneObjects()
        {
            foreach (GameObject g in Engine.objects.Where(g => g.GetComponent<NetworkIdentity>() is NetworkIdentity id && !id.spawned).ToList())
            {
                Spawn(g, null, false);
            }
        }
    }

    public static class ClientScene
    {
        public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkServer.FindLocalObject(netId);
    }

    public class NetworkManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        int lastConnection;

        // The server, the scene's networked objects, then the host's own player.
        public void StartHost()
        {
            NetworkServer.active = true;
            NetworkServer.localConnection = new NetworkConnection(0);
            OnStartServer();
            NetworkServer.SpawnSceneObjects();
            OnServerAddPlayer(NetworkServer.localConnection, 0);
        }

        // Stand-in only: another client connects and asks for its player.
        public void JoinClient() => OnServerAddPlayer(new NetworkConnection(++lastConnection), 0);

        public virtual void OnStartServer() { }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab), playerControllerId);
        }
    }
}

namespace UnityEngine.Networking.Match
{
    // Stand-in: the game only imports this namespace.
    internal class NetworkMatch { }
}
