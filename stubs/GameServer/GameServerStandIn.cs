// Game server stand-in: the game's dedicated multiplayer server and the master server's entry for it, in process.
// Plugged in as Network.remote and MasterServer.hostSource, it takes the RPCs a client sends to the server
// and answers with the RPCs of the client's scripts (by name, with the arguments their [RPC] methods take),
// computed from what it is sent and from its data file: login, lobby, chat, player data changes, dropping,
// and the matches of a game group (GameServerMatch.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace GameServer
{
    public sealed partial class GameServerStandIn : INetworkPeer
    {
        /// <summary>The data file shipped next to the assembly.</summary>
        public const string DataFileName = "GameServerData.txt";

        // The client's GUIChatManager.MessageType values.
        private const int ChatPrivate = 1, ChatTeam = 2, ChatGameGroup = 3, ChatGlobal = 4, MsgNetwork = 7, MsgServer = 8;

        private static readonly NetworkPlayer serverPlayer = new NetworkPlayer(0, "127.0.0.1", 0);

        private readonly ServerData data;
        private readonly List<Action> outbox = new List<Action>();
        private bool hasClient;
        private NetworkPlayer client;
        private ServerData.User clientUser;
        private float lastHeard;
        private int nextPlayerNumber = 1;

        public GameServerStandIn(string dataFile)
        {
            data = ServerData.Load(dataFile);
        }

        /// <summary>The installed server, or null.</summary>
        public static GameServerStandIn Current { get; private set; }

        public static string DefaultDataFile {
            get { return Path.Combine(Path.GetDirectoryName(typeof(GameServerStandIn).Assembly.Location), DataFileName); }
        }

        public static GameServerStandIn Install() { return Install(DefaultDataFile); }

        /// <summary>
        /// Starts a server on the data file: clients reach it through Network.Connect, the master
        /// server lists it, and its messages go out at the end of each frame.
        /// </summary>
        public static GameServerStandIn Install(string dataFile)
        {
            Uninstall();
            var server = new GameServerStandIn(dataFile);
            Network.remote = server;
            MasterServer.hostSource = server.HostsOfType;
            EngineDriver.FrameEnd += server.OnFrameEnd;
            Current = server;
            return server;
        }

        public static void Uninstall()
        {
            if (Current == null) return;
            EngineDriver.FrameEnd -= Current.OnFrameEnd;
            if (Network.remote == Current) Network.remote = null;
            MasterServer.hostSource = null;
            Current = null;
        }

        /// <summary>
        /// For a test's own call only: the security level the user gets at its next login. The data
        /// file gives every user RegisteredUser, no paid level.
        /// </summary>
        public void SetUserSecurityLevel(string userName, int securityLevel)
        {
            data.FindUser(userName).securityLevel = securityLevel;
        }

        /// <summary>The server ends the client's connection: OnDisconnectedFromServer on the client.</summary>
        public void DropClient() { DropClient("The game server has closed the connection."); }

        #region master server

        private HostData[] HostsOfType(string gameType)
        {
            if (gameType != data.gameType) return new HostData[0];
            var host = new HostData();
            host.gameType = data.gameType;
            host.gameName = data.gameName;
            host.comment = data.version;
            host.connectedPlayers = data.Online.Count;
            host.playerLimit = data.playerLimit;
            host.useNat = data.useNat;
            host.ip = new[] { "127.0.0.1" };
            host.port = data.port;
            host.guid = "1";
            return new[] { host };
        }

        #endregion

        #region connection

        /// <summary>
        /// Only the port and the player limit decide whether the connection is refused; the
        /// password and the IP are not checked. With Unity's Network.Connect, a server that has an
        /// incoming password set refuses a wrong one with InvalidPassword.
        /// </summary>
        public NetworkConnectionError Connect(string ip, int port, string password, out NetworkPlayer player)
        {
            player = serverPlayer;
            if (port != data.port) return NetworkConnectionError.ConnectionFailed;
            if (data.Online.Count >= data.playerLimit) return NetworkConnectionError.TooManyConnectedPlayers;
            player = new NetworkPlayer(nextPlayerNumber++, ip, port);
            client = player;
            hasClient = true;
            clientUser = null;
            lastHeard = Time.realtimeSinceStartup;
            Log("client {0} connected from {1}", player, ip);
            // the number this server gave the connection
            ToClient("RPCStartAssigningPlayerID", nextPlayerNumber - 1);
            return NetworkConnectionError.NoError;
        }

        public void Disconnect(NetworkPlayer player)
        {
            if (hasClient && player == client) Leave();
        }

        private void DropClient(string reason)
        {
            if (!hasClient) return;
            if (clientUser != null) ToClient("RPCReceiveSystemMsg", reason, MsgServer);
            Flush();
            Leave();
            Network.CloseFromRemote(NetworkDisconnection.Disconnected);
        }

        /// <summary>The client's player goes offline: out of its team and game group.</summary>
        private void Leave()
        {
            outbox.Clear();
            match = null;
            hasClient = false;
            ServerData.User user = clientUser;
            clientUser = null;
            if (user == null) return;
            Log("{0} has left", user.playerName);
            ServerData.Group group = user.group;
            if (user.team != null) user.team.members.Remove(user);
            user.team = null;
            user.group = null;
            user.online = false;
            if (group != null && group.createdByPlayer && data.Members(group).Count == 0) data.groups.Remove(group);
        }

        private void OnFrameEnd()
        {
            RunMatch();
            Flush();
            if (hasClient && clientUser != null && data.idleSeconds > 0
                && Time.realtimeSinceStartup - lastHeard > data.idleSeconds) {
                DropClient(string.Format("You have been disconnected - idle for more than {0} seconds.", data.idleSeconds));
            }
        }

        /// <summary>Hands the queued messages to the client (what arrives while doing so goes out too).</summary>
        private void Flush()
        {
            while (outbox.Count > 0) {
                Action send = outbox[0];
                outbox.RemoveAt(0);
                if (Network.isClient) send();
            }
        }

        #endregion

        #region received RPCs

        public void ReceiveRPC(NetworkViewID viewID, string name, RPCMode mode, NetworkPlayer sender, object[] args)
        {
            if (!hasClient || sender != client) return;
            lastHeard = Time.realtimeSinceStartup;
            if (clientUser == null) {
                if (name == "RPCRegisterUserServer") Register((string)args[0], (string)args[1]);
                return;
            }
            ServerData.Group group = data.FindGroup(viewID);
            switch (name) {
                case "RPCServerChangePlayerData":
                    ChangePlayerData((string)args[1], (float)args[2], (float)args[3], (float)args[4], (int)args[5]);
                    break;
                case "RPCPlayerChangedVehicleServer":
                    ChangeVehicle((int)args[0]);
                    break;
                case "RPCServerDistributeChatMsg":
                    DistributeChat((string)args[1], (int)args[2], (int)args[3]);
                    break;
                case "RPCCreateGameGroupServer":
                    ServerData.Group created = data.AddGroup((string)args[1]);
                    Announce(created);
                    JoinGameGroup(clientUser, created);
                    break;
                case "RPCJoinGameGroupServer":
                    JoinGameGroup(clientUser, group);
                    break;
                case "RPCRenameGameGroupServer":
                    group.name = (string)args[0];
                    ToGroup(group, "RPCRenameGameGroup", group.name);
                    break;
                case "RPCCreateTeamServer":
                    ServerData.Team team = data.AddTeam(group, (string)args[0]);
                    ToGroup(group, "RPCCreateTeam", team.id, team.name);
                    break;
                case "RPCJoinTeamServer":
                    JoinTeam(group, (int)args[0]);
                    break;
                case "RPCDeleteTeamServer":
                    DeleteTeam(group, group.teams.Find(t => t.id == (int)args[0]));
                    break;
                case "RPCRenameTeamServer":
                    ServerData.Team renamed = group.teams.Find(t => t.id == (int)args[0]);
                    renamed.name = (string)args[1];
                    ToGroup(group, "RPCRenameTeam", renamed.id, renamed.name);
                    break;
                case "RPCRegisterLevelVoteServer":
                    clientUser.votedLevel = (int)args[1];
                    ToGroup(group, "RPCRegisterLevelVote", clientUser.id, (int)args[1]);
                    break;
                case "RPCPlayerReadyServer":
                    ToGroup(group, "RPCPlayerReady", clientUser.id, (bool)args[1]);
                    PlayerReady(group, (bool)args[1]);
                    break;
                default:
                    if (ReceiveMatchRPC(viewID, name, args)) break;
                    Log("{0} ({1}) is not answered by this stand-in", name, mode);
                    break;
            }
        }

        #endregion

        #region login

        private void Register(string userName, string password)
        {
            ServerData.User user = data.FindUser(userName);
            string refusal = null;
            if (user == null || user.password != password) {
                refusal = "Authentication failed - unknown user name or wrong password!";
            } else if (user.online) {
                refusal = string.Format("Authentication failed - {0} is already logged in!", user.userName);
            }
            if (refusal != null) {
                Log("login of '{0}' refused", userName);
                ToClient("RPCAuthenticationFailed", refusal);
                return;
            }

            clientUser = user;
            user.online = true;
            Log("{0} logged in as {1}", userName, user.playerName);
            ToClient("RPCAssignPlayerUniqueID", user.id, user.playerName, user.r, user.g, user.b,
                user.maxLevel, user.maxVehicle, user.securityLevel, false);
            List<ServerData.User> online = data.Online;
            foreach (ServerData.User u in online) {
                ToClient("RPCRegisterUser", u.id, u.playerName, u.r, u.g, u.b, u == user, u.securityLevel);
            }
            foreach (ServerData.User u in online) {
                var args = new List<object> { u.id };
                args.AddRange(u.stats);
                ToClient("RPCUpdatePlayerStats", args.ToArray());
            }
            foreach (ServerData.Group g in data.groups) Announce(g);
            JoinGameGroup(user, data.groups[0]);
            ToClient("RPCPlayerFullyRegistered", user.id);
            SystemMessage(string.Format("{0} has joined the game server - {1} players online.", user.playerName, online.Count),
                MsgNetwork);
        }

        /// <summary>The game group with its teams and the players in them, as the client shows them.</summary>
        private void Announce(ServerData.Group g)
        {
            if (g.viewID == NetworkViewID.unassigned) g.viewID = Network.AllocateViewID(serverPlayer);
            ToClient("RPCCreateGameGroup", g.id, g.name, g.viewID, data.groups.IndexOf(g) + 1);
            foreach (ServerData.Team t in g.teams) ToGroup(g, "RPCCreateTeam", t.id, t.name);
            foreach (ServerData.User u in data.Members(g)) ToGroup(g, "RPCJoinGameGroup", u.id);
            foreach (ServerData.Team t in g.teams) {
                foreach (ServerData.User u in t.members) ToGroup(g, "RPCJoinTeam", t.id, u.id);
            }
        }

        #endregion

        #region lobby

        private void JoinGameGroup(ServerData.User user, ServerData.Group group)
        {
            ServerData.Group old = user.group;
            if (old != null && old != group) {
                if (user.team != null) user.team.members.Remove(user);
                user.team = null;
                ToGroup(old, "RPCLeaveGameGroup", user.id);
            }
            user.group = group;
            ToGroup(group, "RPCJoinGameGroup", user.id);
            if (old != group) {
                SystemMessage(string.Format("{0} has joined game group {1}.", user.playerName, group.name), MsgNetwork);
            }
            if (old != null && old.createdByPlayer && data.Members(old).Count == 0) {
                data.groups.Remove(old);
                ToClient("RPCDeleteGameGroup", old.id);
            }
        }

        /// <summary>Team ID -1 leaves the team.</summary>
        private void JoinTeam(ServerData.Group group, int teamID)
        {
            ServerData.Team team = teamID < 0 ? null : group.teams.Find(t => t.id == teamID);
            if (teamID >= 0 && team == null) return;
            if (clientUser.group != group) JoinGameGroup(clientUser, group);
            if (clientUser.team != null) clientUser.team.members.Remove(clientUser);
            clientUser.team = team;
            if (team != null) team.members.Add(clientUser);
            ToGroup(group, "RPCJoinTeam", team == null ? -1 : team.id, clientUser.id);
        }

        private void DeleteTeam(ServerData.Group group, ServerData.Team team)
        {
            if (team == null) return;
            foreach (ServerData.User u in team.members) u.team = null;
            group.teams.Remove(team);
            ToGroup(group, "RPCDeleteTeam", team.id);
        }

        #endregion

        #region chat

        /// <summary>
        /// The receivers the mode names: the whispered player, the team, the game group or everyone
        /// online; the sender has already shown its own message, so it only gets a whisper to itself.
        /// </summary>
        private void DistributeChat(string msg, int type, int receiver)
        {
            var receivers = new List<ServerData.User>();
            string mode;
            switch (type) {
                case ChatPrivate:
                    mode = "whisper";
                    ServerData.User to = data.FindUser(receiver);
                    if (to != null && to.online) receivers.Add(to);
                    break;
                case ChatTeam:
                    mode = "team";
                    ServerData.Team team = data.FindTeam(receiver);
                    if (team != null) receivers.AddRange(team.members);
                    break;
                case ChatGameGroup:
                    mode = "game group";
                    ServerData.Group group = data.FindGroup(receiver);
                    if (group != null) receivers.AddRange(data.Members(group));
                    break;
                case ChatGlobal:
                    mode = "all";
                    receivers.AddRange(data.Online);
                    break;
                default:
                    Log("chat message of type {0} not distributed", type);
                    return;
            }
            foreach (ServerData.User u in receivers) {
                if (u == clientUser && type != ChatPrivate) continue;
                string line = string.Format("{0} -> {1} ({2}): {3}", clientUser.playerName, u.playerName, mode, msg);
                Log(line);
                if (u == clientUser) ToClient("RPCReceiveChatMsg", msg, type, clientUser.id);
            }
        }

        /// <summary>A system message to everyone online: only the client shows it.</summary>
        private void SystemMessage(string msg, int type)
        {
            Log(msg);
            if (clientUser != null) ToClient("RPCReceiveSystemMsg", msg, type);
        }

        #endregion

        #region player data

        /// <summary>
        /// Operation 1 stores the name and colour, refused (status -1) for a name another user
        /// has; 0 cancels: the player gets its stored data back.
        /// </summary>
        private void ChangePlayerData(string playerName, float r, float g, float b, int operationCode)
        {
            ServerData.User user = clientUser;
            if (operationCode == 1) {
                if (data.NameInUse(playerName, user)) {
                    Log("name '{0}' refused for {1}: in use", playerName, user.playerName);
                    ToClient("RPCChangePlayerDataStatus", -1);
                    return;
                }
                string oldName = user.playerName;
                user.playerName = playerName;
                user.r = r;
                user.g = g;
                user.b = b;
                if (oldName != playerName) SystemMessage(string.Format("{0} is now called {1}.", oldName, playerName), MsgNetwork);
            }
            ToClient("RPCChangePlayerData", user.id, user.playerName, user.r, user.g, user.b);
            ToClient("RPCChangePlayerDataStatus", 0);
        }

        private void ChangeVehicle(int vehicle)
        {
            if (vehicle > clientUser.maxVehicle) {
                Log("vehicle {0} refused for {1}: qualified up to {2}", vehicle, clientUser.playerName, clientUser.maxVehicle);
                ToClient("RPCPlayerChangedVehicleFailed");
                return;
            }
            clientUser.vehicle = vehicle;
            ToClient("RPCPlayerChangedVehicle", clientUser.id, vehicle);
        }

        #endregion

        #region sending

        /// <summary>
        /// To the client's object that has the [RPC] method: scene views carry the same IDs on
        /// every peer, so the server names the view by the RPC it calls.
        /// </summary>
        private void ToClient(string rpc, params object[] args)
        {
            outbox.Add(() => {
                NetworkView view = ViewWith(rpc);
                if (view == null) {
                    Debug.LogWarning(string.Format("[game server] no view on the client has {0}", rpc));
                    return;
                }
                Network.DeliverRPC(view.viewID, rpc, args, serverPlayer);
            });
        }

        /// <summary>To the client's object of the game group (the view ID sent with RPCCreateGameGroup).</summary>
        private void ToGroup(ServerData.Group group, string rpc, params object[] args)
        {
            outbox.Add(() => Network.DeliverRPC(group.viewID, rpc, args, serverPlayer));
        }

        private static NetworkView ViewWith(string rpc)
        {
            foreach (NetworkView view in UnityEngine.Object.FindObjectsOfType(typeof(NetworkView))) {
                foreach (Component c in view.gameObject.GetComponents(typeof(MonoBehaviour))) {
                    foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                        if (m.Name == rpc && m.IsDefined(typeof(RPC), true)) return view;
                    }
                }
            }
            return null;
        }

        private static void Log(string format, params object[] args)
        {
            Debug.Log("[game server] " + string.Format(format, args));
        }

        #endregion
    }
}
