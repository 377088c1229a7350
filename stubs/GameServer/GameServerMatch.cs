// Game server stand-in: a match of a game group, as the game's server runs it for a client. When the players in
// the group's teams are ready (the server's own players always are) or force play is on, it loads the group's
// level on the client, spawns its teams and cycles, steers its own players plainly (turns now and then, a crash at
// last), answers the client's turns and crashes, and ends the level when one team is left.
using System.Collections.Generic;
using UnityEngine;

namespace GameServer
{
    public sealed partial class GameServerStandIn
    {
        /// <summary>A cycle in the match: its player, team and view, and the server's idea of its heading.</summary>
        private sealed class Rider
        {
            public ServerData.User user;
            public int teamSlot;
            public NetworkViewID view;
            public float heading;
            public bool alive = true;
            public ServerData.RiderPlan plan;
            public float nextTurn;
        }

        private sealed class Match
        {
            public ServerData.Group group;
            public IEnumerator<float> script;
            public float wakeTime;
            public bool riding;
            public float startTime;
            public readonly List<Rider> riders = new List<Rider>();
            /// <summary>The walls and joints whose view IDs the server gave, with their owner, oldest first.</summary>
            public readonly List<KeyValuePair<NetworkViewID, Rider>> walls = new List<KeyValuePair<NetworkViewID, Rider>>();
        }

        // The client's MoveCycleDigitally.Direction values.
        private const int Right = -1;

        private Match match;
        private readonly List<string> matchLog = new List<string>();

        /// <summary>
        /// What the server saw and did in its matches: "load Level01_Arena", "spawn Ann", "Ann turns Right",
        /// "Ann's turn finished", "Ann crashed", "end".
        /// </summary>
        public IList<string> MatchLog { get { return matchLog.AsReadOnly(); } }

        /// <summary>
        /// The client's player is ready: the match starts when every player in the group's teams is ready (the
        /// server's own players always are) and two teams have players, or at once when force play is on.
        /// </summary>
        private void PlayerReady(ServerData.Group group, bool wantsForcePlay)
        {
            if (match != null || clientUser.team == null) return;
            int teamsWithPlayers = group.teams.FindAll(t => t.members.Count > 0).Count;
            if (teamsWithPlayers < 2 && !wantsForcePlay) return;
            match = new Match { group = group };
            match.script = RunLevel(match);
            match.wakeTime = Time.realtimeSinceStartup + 0.5f;
        }

        /// <summary>Steps the match's script when its wait is over, and steers the riders.</summary>
        private void RunMatch()
        {
            if (match == null || !hasClient) return;
            if (match.riding) Steer(match);
            if (Time.realtimeSinceStartup < match.wakeTime) return;
            Match running = match;
            if (!running.script.MoveNext()) {
                if (match == running) match = null;
                return;
            }
            running.wakeTime = Time.realtimeSinceStartup + running.script.Current;
        }

        private IEnumerator<float> RunLevel(Match m)
        {
            ServerData.Group group = m.group;
            ServerData.Level level = data.levels.Find(l => l.id == clientUser.votedLevel) ?? data.levels[0];
            Log("{0}: loading {1}", group.name, level.sceneName);
            matchLog.Add("load " + level.sceneName);
            ToGroup(group, "RPCSetCurrentLevel", level.id);
            ToGroup(group, "RPCLoadLevel", data.levels.IndexOf(level));
            ToGroup(group, "RPCSetIsPlaying", true);
            yield return data.loadSeconds;

            ToGroup(group, "RPCSpawnTeamsInit");
            int slot = 0;
            for (int teamIndex = 0; teamIndex < group.teams.Count; teamIndex++) {
                ServerData.Team team = group.teams[teamIndex];
                if (team.members.Count == 0) continue;
                Vector3 position = level.spawnPositions[slot];
                Quaternion rotation = Quaternion.Euler(0f, level.spawnHeadings[slot], 0f);
                NetworkViewID teamView = Network.AllocateViewID(serverPlayer);
                ToGroup(group, "RPCSpawnTeam", group.id, teamView, 1, position, rotation);
                ToView(teamView, "RPCPullTeamInformation", group.id, teamIndex);
                ToView(teamView, "RPCTeamCameraActivation", true, 0);
                for (int cycleIndex = 0; cycleIndex < team.members.Count; cycleIndex++) {
                    ServerData.User user = team.members[cycleIndex];
                    var rider = new Rider {
                        user = user, teamSlot = slot, view = Network.AllocateViewID(serverPlayer),
                        heading = level.spawnHeadings[slot]
                    };
                    if (user != clientUser) data.riders.TryGetValue(user.id, out rider.plan);
                    m.riders.Add(rider);
                    Vector3 cyclePosition = position + rotation * new Vector3((cycleIndex - 2) * data.cycleSpacing, 0f, 0f);
                    ToView(teamView, "RPCSpawnCycle", rider.view, cyclePosition, rotation, group.id, teamIndex, cycleIndex);
                    ToView(rider.view, "RPCPullCycleInformation", group.id, teamIndex, cycleIndex);
                    ToView(teamView, "RPCCameraSpawnEffect", group.id);
                    matchLog.Add("spawn " + user.playerName);
                    yield return data.spawnSecondsPerCycle;
                }
                ToView(teamView, "RPCTeamCameraActivation", false, 0);
                ToView(teamView, "RPCFinishSpawning");
                slot++;
            }
            ToGroup(group, "RPCSpawnTeamsFinish");
            m.riding = true;
            m.startTime = Time.realtimeSinceStartup;
            foreach (Rider r in m.riders) {
                if (r.plan != null) r.nextTurn = m.startTime + r.plan.firstTurn;
            }

            while (TeamsLeft(m) > 1) yield return 0f;

            // One team is left: bullet time for the group, then the level ends.
            m.riding = false;
            Log("{0}: one team left - the level ends", group.name);
            ToGroup(group, "RPCClientStartBulletTime");
            yield return data.endSeconds;
            ToGroup(group, "RPCClientEndBulletTime");
            ToGroup(group, "RPCSetIsPlaying", false);
            matchLog.Add("end");
            foreach (ServerData.User u in data.Members(group)) u.votedLevel = -1;
        }

        private static int TeamsLeft(Match m)
        {
            var slots = new HashSet<int>();
            foreach (Rider r in m.riders) {
                if (r.alive) slots.Add(r.teamSlot);
            }
            return slots.Count;
        }

        /// <summary>The server's own players turn when their plan says, and crash when their ride is over.</summary>
        private void Steer(Match m)
        {
            float now = Time.realtimeSinceStartup;
            foreach (Rider r in m.riders) {
                if (r.plan == null || !r.alive) continue;
                if (now - m.startTime >= r.plan.rideSeconds) {
                    // into the newest wall of another rider, or into itself when there is none
                    NetworkViewID crashedInto = r.view;
                    foreach (KeyValuePair<NetworkViewID, Rider> wall in m.walls) {
                        if (wall.Value != r) crashedInto = wall.Key;
                    }
                    Crash(m, r, crashedInto);
                    continue;
                }
                if (now < r.nextTurn) continue;
                r.nextTurn += r.plan.turnInterval;
                r.heading -= r.plan.direction * 90f;
                ToView(r.view, "RPCTurn", r.plan.direction, Quaternion.Euler(0f, r.heading, 0f));
                AssignWall(m, r);
                matchLog.Add(string.Format("{0} turns {1}", r.user.playerName, r.plan.direction == Right ? "Right" : "Left"));
            }
        }

        /// <summary>The server names the new wall and joint of the rider's turn.</summary>
        private void AssignWall(Match m, Rider r)
        {
            NetworkViewID wall = Network.AllocateViewID(serverPlayer);
            NetworkViewID joint = Network.AllocateViewID(serverPlayer);
            m.walls.Add(new KeyValuePair<NetworkViewID, Rider>(wall, r));
            m.walls.Add(new KeyValuePair<NetworkViewID, Rider>(joint, r));
            ToView(r.view, "RPCAfterWallInstantiation", wall, joint);
        }

        private void Crash(Match m, Rider r, NetworkViewID crashedInto)
        {
            r.alive = false;
            Log("{0} crashed", r.user.playerName);
            matchLog.Add(r.user.playerName + " crashed");
            ToView(r.view, "RPCCycleCrashed", crashedInto, r.user.id);
        }

        /// <summary>The client's cycle: its turns and its crash. False for an RPC that is not a match's.</summary>
        private bool ReceiveMatchRPC(NetworkViewID viewID, string name, object[] args)
        {
            Rider rider = match == null ? null : match.riders.Find(r => r.view == viewID);
            switch (name) {
                case "RPCReceiveDelayedTurnServer":
                case "RPCStartNetworkTurnServer":
                case "RPCTurnServer":
                case "RPCFinishTurnServer":
                case "RPCAfterWallInstantiationServer":
                case "RPCCycleCrashed":
                    break;
                default:
                    return false;
            }
            if (rider == null) {
                Log("{0} for no cycle of a running match", name);
                return true;
            }
            switch (name) {
                case "RPCReceiveDelayedTurnServer":
                    TurnSeen(rider, (int)args[6]);
                    break;
                case "RPCTurnServer":
                    TurnSeen(rider, (int)args[0]);
                    break;
                case "RPCAfterWallInstantiationServer":
                    AssignWall(match, rider);
                    break;
                case "RPCFinishTurnServer":
                    matchLog.Add(rider.user.playerName + "'s turn finished");
                    ToView(rider.view, "RPCServerHasFinishedTurn");
                    break;
                case "RPCCycleCrashed":
                    // A crash counts while the round runs and the rider is alive; otherwise it is denied.
                    if (match.riding && rider.alive) {
                        Crash(match, rider, (NetworkViewID)args[0]);
                    } else {
                        Log("crash of {0} denied", rider.user.playerName);
                        ToView(rider.view, "RPCServerHasDeniedCrash");
                    }
                    break;
            }
            return true;
        }

        private void TurnSeen(Rider rider, int direction)
        {
            string turn = direction == Right ? "Right" : direction == 1 ? "Left" : "direction " + direction;
            Log("{0} turns {1}", rider.user.playerName, turn);
            matchLog.Add(rider.user.playerName + " turns " + turn);
        }

        /// <summary>To a view the server named in the match; skipped once the client has left the level.</summary>
        private void ToView(NetworkViewID view, string rpc, params object[] args)
        {
            outbox.Add(() => {
                if (NetworkView.Find(view) != null) Network.DeliverRPC(view, rpc, args, serverPlayer);
            });
        }
    }
}
