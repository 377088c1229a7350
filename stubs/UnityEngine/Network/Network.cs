// Unity engine stand-in: Network, the in-process client: connection state and its messages, RPC routing to the local views and to a pluggable remote end (Network.remote).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Network
    {
        /// The remote end (the game server stand-in). Null: connecting fails.
        public static INetworkPeer remote;
        public static int minimumAllocatableViewIDs = 100;

        internal static readonly NetworkPlayer ServerPlayer = new NetworkPlayer(0, "127.0.0.1", 0);
        private static NetworkPlayer self = ServerPlayer;
        private static NetworkPlayer server = ServerPlayer;
        private static int nextViewID = 1;
        private static List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
        private static readonly Dictionary<string, MethodInfo[]> rpcCache = new Dictionary<string, MethodInfo[]>();

        static Network() { EngineDriver.FrameEnd += Pump; }

        internal static void Reset() {
            peerType = NetworkPeerType.Disconnected;
            self = ServerPlayer;
            server = ServerPlayer;
            nextViewID = 1;
            pending = new List<KeyValuePair<int, Action>>();
            levelPrefix = 0;
            MasterServer.ClearHostList();
        }

        public static NetworkPeerType peerType { get; private set; }

        public static bool isClient { get { return peerType == NetworkPeerType.Client; } }

        public static bool isServer { get { return peerType == NetworkPeerType.Server; } }

        /// The server while connected.
        public static NetworkPlayer[] connections { get { return isClient ? new[] { server } : new NetworkPlayer[0]; } }

        /// Seconds since start (unscaled simulated time).
        public static double time { get { return Time.realtimeSinceStartup; } }

        /// What SetLevelPrefix last set (the remote end may read it).
        public static int levelPrefix { get; private set; }

        public static void SetLevelPrefix(int prefix) { levelPrefix = prefix; }

        /// In process the ping is 0 for this peer and the server while connected; -1 for anyone else.
        public static int GetLastPing(NetworkPlayer player) {
            return player == self || (isClient && player == server) ? 0 : -1;
        }

        public static int GetAveragePing(NetworkPlayer player) { return GetLastPing(player); }

        /// For the remote end: a fresh view ID owned by the given player.
        public static NetworkViewID AllocateViewID(NetworkPlayer owner) { return new NetworkViewID(nextViewID++, owner); }

        public static NetworkConnectionError Connect(HostData hostData) {
            return Connect(hostData.ip.Length > 0 ? hostData.ip[0] : "", hostData.port, "");
        }

        public static NetworkConnectionError Connect(string IP, int remotePort) { return Connect(IP, remotePort, ""); }

        /// Starts connecting; on the next frame OnConnectedToServer or OnFailedToConnect goes to all behaviours.
        public static NetworkConnectionError Connect(string IP, int remotePort, string password) {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            peerType = NetworkPeerType.Connecting;
            NextFrame(() => FinishConnect(IP, remotePort, password));
            return NetworkConnectionError.NoError;
        }

        private static void FinishConnect(string ip, int port, string password) {
            if (peerType != NetworkPeerType.Connecting) return;
            NetworkPlayer given = ServerPlayer;
            NetworkConnectionError error = remote == null
                ? NetworkConnectionError.ConnectionFailed
                : remote.Connect(ip, port, password, out given);
            if (error != NetworkConnectionError.NoError) {
                peerType = NetworkPeerType.Disconnected;
                SendToAll("OnFailedToConnect", error);
                return;
            }
            self = given;
            server = new NetworkPlayer(0, ip, port);
            peerType = NetworkPeerType.Client;
            SendToAll("OnConnectedToServer", null);
        }

        public static void Disconnect() { Disconnect(200); }

        /// Leaves the server; OnDisconnectedFromServer(Disconnected) goes to all behaviours at once.
        public static void Disconnect(int timeout) {
            bool wasClient = isClient;
            NetworkPlayer me = self;
            peerType = NetworkPeerType.Disconnected;
            self = ServerPlayer;
            if (!wasClient) return;
            if (remote != null) remote.Disconnect(me);
            SendToAll("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }

        /// For the remote end: it ended the connection; OnDisconnectedFromServer(reason) goes to all behaviours.
        public static void CloseFromRemote(NetworkDisconnection reason) {
            if (!isClient) return;
            peerType = NetworkPeerType.Disconnected;
            self = ServerPlayer;
            SendToAll("OnDisconnectedFromServer", reason);
        }

        /// For the remote end: calls a message (OnPlayerConnected, ...) on all running behaviours of the scene.
        public static void SendToAll(string message, object arg) { Lifecycle.Broadcast(message, arg); }

        /// For the remote end: runs an RPC on the local view with the id, sent by the given player.
        public static void DeliverRPC(NetworkViewID viewID, string name, object[] args, NetworkPlayer sender) {
            NetworkView view = NetworkView.Find(viewID);
            if (view == null) {
                Debug.LogWarning(string.Format("View ID {0} not found during lookup. Strange behaviour may occur", viewID));
                return;
            }
            Invoke(view, name, args ?? new object[0], sender);
        }

        /// All and AllBuffered run here at once; everything but a local-only call also goes to the remote end.
        internal static void Send(NetworkView view, string name, RPCMode mode, object[] args) {
            if (mode == RPCMode.All || mode == RPCMode.AllBuffered) Invoke(view, name, args, self);
            if (isClient) {
                remote.ReceiveRPC(view.viewID, name, mode, self, args);
            } else if (mode == RPCMode.Server) {
                Debug.LogError("Can't send RPC function since no connection was started");
            }
        }

        /// To this peer: runs here at once; to anyone else: goes to the server.
        internal static void Send(NetworkView view, string name, NetworkPlayer target, object[] args) {
            if (target == self) Invoke(view, name, args, self);
            else if (isClient) remote.ReceiveRPC(view.viewID, name, RPCMode.Server, self, args);
        }

        /// Calls the [RPC] methods of that name on the view's object, adding a NetworkMessageInfo where the method takes one.
        private static void Invoke(NetworkView view, string name, object[] args, NetworkPlayer sender) {
            var info = new NetworkMessageInfo(time, sender, view);
            bool found = false;
            foreach (Component c in view.gameObject.components.ToArray()) {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.isDestroyed) continue;
                foreach (MethodInfo m in FindRPCs(mb.GetType(), name)) {
                    ParameterInfo[] ps = m.GetParameters();
                    object[] callArgs = args;
                    if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo)) {
                        callArgs = new object[args.Length + 1];
                        args.CopyTo(callArgs, 0);
                        callArgs[args.Length] = info;
                    } else if (ps.Length != args.Length) {
                        continue;
                    }
                    found = true;
                    try {
                        object result = m.Invoke(mb, callArgs);
                        if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
                    } catch (TargetInvocationException e) {
                        Debug.LogException(e.InnerException);
                    } catch (ArgumentException e) {
                        Debug.LogError(string.Format("RPC {0} on {1}: wrong arguments ({2})", name, view.gameObject.name, e.Message));
                    }
                    break;
                }
            }
            if (!found) {
                Debug.LogError(string.Format("RPC call failed because the function '{0}' does not exist in any script attached to'{1}'", name, view.gameObject.name));
            }
        }

        private static MethodInfo[] FindRPCs(Type type, string name) {
            string key = type.FullName + "::" + name;
            MethodInfo[] found;
            if (rpcCache.TryGetValue(key, out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.IsDefined(typeof(RPC), true)) list.Add(m);
                }
            }
            found = list.ToArray();
            rpcCache[key] = found;
            return found;
        }

        /// Runs the action at the end of a later frame (the next one).
        internal static void NextFrame(Action action) { pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action)); }

        private static void Pump() {
            foreach (var p in pending.ToArray()) {
                if (Time.frameCount <= p.Key) continue;
                pending.Remove(p);
                p.Value();
            }
        }
    }
}
